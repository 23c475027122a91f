using QRCoder;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Wallet.Images.Ex.Enums;

namespace Wallet.Images.Ex.Services
{
    public partial class QrCodeService
    {
        private const int PixelsPerModule = 10;
        private static readonly Rgba32 Dark = new(0, 0, 0, 255);
        private static readonly Rgba32 Light = new(255, 255, 255, 255);
        private static readonly Rgba32 Clear = new(255, 255, 255, 0);

        /// <summary>
        /// Draws the modules (the matrix holds the quiet zone) and the frame of the style:
        /// Transparent leaves the light modules clear, WithBorder keeps the white quiet zone as the
        /// border, FilledBorder adds a dark frame around it and Round cuts the corners of the white
        /// quiet zone. The logo, when given, goes in the centre.
        /// </summary>
        private Image<Rgba32> FinalizeQr(QrStyle style, QRCodeData data)
        {
            var matrix = data.ModuleMatrix;
            var size = matrix.Count * PixelsPerModule;
            var image = new Image<Rgba32>(size, size);
            var radius = 3 * PixelsPerModule;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dark = matrix[y / PixelsPerModule][x / PixelsPerModule];
                    image[x, y] = dark ? Dark : style == QrStyle.Transparent ? Clear : Light;

                    if (style == QrStyle.Round && OutsideRoundCorner(x, y, size, radius))
                    {
                        image[x, y] = Clear;
                    }
                }
            }

            if (style == QrStyle.FilledBorder)
            {
                var frame = 2 * PixelsPerModule;
                image.Mutate(x => x.Pad(size + 2 * frame, size + 2 * frame, Color.Black));
            }

            if (_logo != null)
            {
                var side = size / 5;
                using var logo = _logo.Clone(x => x.Resize(new ResizeOptions { Size = new Size(side, side), Mode = ResizeMode.Max }));
                var location = new Point((image.Width - logo.Width) / 2, (image.Height - logo.Height) / 2);
                image.Mutate(x => x.DrawImage(logo, location, 1f));
            }

            return image;
        }

        private static bool OutsideRoundCorner(int x, int y, int size, int radius)
        {
            // Distance from the centre of the corner's circle, for pixels in a corner square only.
            var dx = x < radius ? radius - x : x >= size - radius ? x - (size - radius - 1) : 0;
            var dy = y < radius ? radius - y : y >= size - radius ? y - (size - radius - 1) : 0;

            return dx > 0 && dy > 0 && dx * dx + dy * dy > radius * radius;
        }
    }
}
