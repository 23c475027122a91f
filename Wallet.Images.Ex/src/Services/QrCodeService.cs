/*
 * Turns text or bytes into styled PNG QR codes and reads QR codes back from image bytes.
 * Generation encodes content at the highest error-correction level, hands the matrix and chosen
 * style to FinalizeQr, then saves the image as PNG bytes or a base64 data URI. Reading loads the
 * image as RGBA, turns its pixels into a ZXing luminance source and decodes it. An optional logo
 * image is loaded once, at construction.
 */
using QRCoder;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Wallet.Images.Ex.Enums;
using ZXing;

namespace Wallet.Images.Ex.Services
{
    public partial class QrCodeService
    {
        /// <summary>
        /// Level H keeps a code readable with about 30% of its codewords damaged.
        /// </summary>
        private const QRCodeGenerator.ECCLevel DefaultLevel = QRCodeGenerator.ECCLevel.H;
        private readonly Image? _logo;
        private string _appDataDirectory;
        public QrCodeService()
        {

        }

        public QrCodeService(Stream stream)
        {
            // A failed load leaves the logo null instead of failing construction.
            _logo = LoadLogo(stream);
        }       

        public string ReadQrCode(byte[] qrCodeImage)
        {
            try
            {
                using var img = Image.Load<Rgba32>(qrCodeImage);

                // Four bytes per pixel, so a 100×100 image needs 40,000 bytes.
                var pixels = new byte[img.Width * img.Height * 4];
                img.CopyPixelDataTo(pixels);
                // The BitmapFormat must match the Rgba32 byte order copied above.
                LuminanceSource source = new RGBLuminanceSource(pixels, img.Width, img.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                var reader = new BarcodeReaderGeneric();
                var result = reader.Decode(source);
                if (result != null) return result.Text;

                // This is thrown inside the try, so the catch below wraps it again with the
                // decoding prefix.
                throw new Exception("Не удалось прочитать QR код.");
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка при декодировании QR-кода: " + ex.Message, ex);
            }

        }

        public byte[] GenerateQrCodeImg(string qrCodeData, QrStyle style = QrStyle.WithBorder) =>
            GetImageByteArray(GenerateQrWithStyle(qrCodeData, style, DefaultLevel));

        public byte[] GenerateQrCodeImg(byte[] qrCodeData, QrStyle style = QrStyle.WithBorder) =>
            GetImageByteArray(GenerateQrWithStyle(qrCodeData, style, DefaultLevel));

        public string GenerateQrBase64(string qrCodeData, QrStyle style = QrStyle.WithBorder)
        {
            var byteImg = GenerateQrCodeImg(qrCodeData, style);

            // The data URI prefix lets the result be used directly as an image source.
            return $"data:image/png;base64,{Convert.ToBase64String(byteImg)}";
        }

        private Image<Rgba32> GenerateQrWithStyle(byte[] content, QrStyle style, QRCodeGenerator.ECCLevel level)
        {
            var data = new QRCodeGenerator().CreateQrCode(content, level);

            return FinalizeQr(style, data);
        }

        private Image<Rgba32> GenerateQrWithStyle(string content, QrStyle style, QRCodeGenerator.ECCLevel level)
        {
            // Forces UTF-8 with an ECI marker and no BOM, and -1 lets the version be chosen from
            // the content length.
            var data = new QRCodeGenerator().CreateQrCode(content, level, true, false, QRCodeGenerator.EciMode.Utf8, -1);

            return FinalizeQr(style, data);
        }

        private Image? LoadLogo(Stream stream)
        {
            try
            {
                return Image.Load(stream);
            }
            catch (Exception)
            {

            }

            return null;
        }

        private static byte[] GetImageByteArray(Image<Rgba32> image)
        {
            // Disposing the stream after copying leaves the returned array usable; the image, made
            // for this call alone, gives its pixel buffers back once saved.
            using var memoryStream = new MemoryStream();

            image.SaveAsPng(memoryStream);
            image.Dispose();

            return memoryStream.ToArray();
        }
    }
}
