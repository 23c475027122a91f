using System.Security.Cryptography;
using System.Text;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Wallet.Images.Ex.Services
{
    /// <summary>
    /// Draws round pixel avatars from a seed text (an address or an issuer); the same seed always
    /// gives the same picture. Results are bare base64 PNG, without a data URI prefix.
    /// </summary>
    public class ImageService
    {
        private static readonly Rgba32 Clear = new(0, 0, 0, 0);

        /// <summary>
        /// size is the picture's side in pixels and blockSize the side of one pixel block. A null seed
        /// gives the XRP icon.
        /// </summary>
        public string GeneratePixelatedCircleBase64String(string? seed, int size = 25, int blockSize = 3)
        {
            using var image = seed == null ? DrawXrpIcon(size) : DrawPixelatedCircle(seed, size, blockSize);
            using var stream = new MemoryStream();
            image.SaveAsPng(stream);

            return Convert.ToBase64String(stream.ToArray());
        }

        /// <summary>
        /// The same picture, for icons that pages show as an image source (they add the prefix).
        /// </summary>
        public string GeneratePixelatedCircleBase64StringImageSource(string seed, int size, int blockSize) =>
            GeneratePixelatedCircleBase64String(seed, size, blockSize);

        private static Image<Rgba32> DrawPixelatedCircle(string seed, int size, int blockSize)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
            var fore = new Rgba32((byte)(hash[0] / 2 + 30), (byte)(hash[1] / 2 + 30), (byte)(hash[2] / 2 + 30));
            var back = new Rgba32((byte)(hash[3] / 4 + 180), (byte)(hash[4] / 4 + 180), (byte)(hash[5] / 4 + 180));
            var cells = (size + blockSize - 1) / blockSize;
            var image = new Image<Rgba32>(size, size);

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    // Blocks are mirrored left to right; each takes one bit of the hash.
                    var column = Math.Min(x / blockSize, cells - 1 - x / blockSize);
                    var bit = (8 * 6 + (y / blockSize) * cells + column) % (8 * hash.Length);
                    var on = (hash[bit / 8] >> (bit % 8) & 1) == 1;

                    image[x, y] = InCircle(x, y, size) ? (on ? fore : back) : Clear;
                }
            }

            return image;
        }

        private static Image<Rgba32> DrawXrpIcon(int size)
        {
            var dark = new Rgba32(35, 41, 47);
            var light = new Rgba32(255, 255, 255);
            var image = new Image<Rgba32>(size, size);

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    // An X of two crossing strokes inside the dark circle.
                    var u = Math.Abs((x + 0.5) / size - 0.5);
                    var v = Math.Abs((y + 0.5) / size - 0.5);
                    var stroke = u < 0.28 && v < 0.28 && Math.Abs(u - v) < 0.07;

                    image[x, y] = InCircle(x, y, size) ? (stroke ? light : dark) : Clear;
                }
            }

            return image;
        }

        private static bool InCircle(int x, int y, int size)
        {
            var r = size / 2.0;
            var dx = x + 0.5 - r;
            var dy = y + 0.5 - r;

            return dx * dx + dy * dy <= r * r;
        }
    }
}
