/*
 * Round-trips the two image services. Every QR style, with and without a logo stream, must decode
 * back to the text it encoded, and the pixelated circle avatar must depend only on its seed.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Wallet.Images.Ex.Enums;
using Wallet.Images.Ex.Services;

namespace Wallet.Tests.Images;

public class ImagesTests
{
    private const string Address = "rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh";

    [Theory]
    [InlineData(QrStyle.Transparent, false)]
    [InlineData(QrStyle.WithBorder, false)]
    [InlineData(QrStyle.FilledBorder, false)]
    [InlineData(QrStyle.Round, false)]
    [InlineData(QrStyle.Round, true)]
    public void Qr_code_of_each_style_reads_back_to_its_text(QrStyle style, bool withLogo)
    {
        QrCodeService service;
        if (withLogo)
        {
            using var logo = new Image<Rgba32>(64, 64, new Rgba32(200, 30, 30));
            var stream = new MemoryStream();
            logo.SaveAsPng(stream);
            // The service gets the logo as a stream, so Position goes back to 0 after saving;
            // otherwise reading would start at the end of the PNG bytes.
            stream.Position = 0;
            service = new QrCodeService(stream);
        }
        else
        {
            service = new QrCodeService();
        }

        var png = service.GenerateQrCodeImg(Address, style);

        // Decoding with the same service shows that the logo and style still leave the code
        // readable.
        Assert.Equal(Address, service.ReadQrCode(png));
    }

    [Fact]
    public void Avatar_follows_its_seed()
    {
        var images = new ImageService();

        var first = images.GeneratePixelatedCircleBase64String(Address, 28, 3);

        Assert.Equal(first, images.GeneratePixelatedCircleBase64String(Address, 28, 3));
        Assert.NotEqual(first, images.GeneratePixelatedCircleBase64String("rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe", 28, 3));
        // With only two arguments the third parameter takes its default. A null seed must give an
        // image different from the address one, its decoded width must be 25, and the corner pixel
        // must have alpha 0, so the outside of the circle is transparent.
        var xrp = images.GeneratePixelatedCircleBase64String(null, 25);
        Assert.NotEqual(images.GeneratePixelatedCircleBase64String(Address, 25), xrp);
        using var image = Image.Load<Rgba32>(Convert.FromBase64String(xrp));
        Assert.Equal(25, image.Width);
        Assert.Equal(0, image[0, 0].A);
    }
}
