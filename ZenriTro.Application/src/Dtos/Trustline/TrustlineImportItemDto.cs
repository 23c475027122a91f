/*
 * Plain data holder for one trustline candidate in an import: token identity and balance, issuer
 * metadata such as domain, social handle, verified and KYC flags, usage counts, and an optional
 * creation date.
 */
namespace ZenriTro.Application.Dtos.Trustline;

public class TrustlineImportItemDto
{
    public string Icon { get; set; }
    public double Balance { get; set; }
    public string Issuer { get; set; }
    public string Token { get; set; }
    public string Name { get; set; }
    public bool NoRipplePeer { get; set; }

    public int Trustlines { get; set; }
    public int Holders { get; set; }
    public string Domain { get; set; }
    public string Twitter { get; set; }
    public bool Verified { get; set; }
    public bool Kyc { get; set; }
    public DateTime? CreateDate { get; set; }
}
