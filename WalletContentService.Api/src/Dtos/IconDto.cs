/*
 * Carries an icon's name with its content as a Base64 string.
 */
namespace WalletContentService.Api.Dtos;

public sealed class IconDto
{
    public string Name { get; set; } = null!;
    public string Base64 { get; set; } = null!;
}
