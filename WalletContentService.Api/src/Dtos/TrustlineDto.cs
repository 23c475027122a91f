/*
 * Describes a trustline: issuer and token, display metadata, holder, offer and trustline counts,
 * verification and KYC flags, and links.
 */
namespace WalletContentService.Api.Dtos;

public class TrustlineDto
{
    /// <summary>
    /// Issuer and Token start as null despite non-nullable types, so populating code must assign
    /// both.
    /// </summary>
    public string Issuer { get; set; } = null!;

    public string Token { get; set; } = null!;

    public string? Name { get; set; }

    public string? Image { get; set; }

    public double Amount { get; set; }

    public int Holders { get; set; }

    public int Offers { get; set; }

    public int Trustlines { get; set; }

    public bool Verified { get; set; }

    public bool Kyc { get; set; }

    public string? Domain { get; set; }

    public string? Twitter { get; set; }

    public DateTime? CreateDate { get; set; }
}
