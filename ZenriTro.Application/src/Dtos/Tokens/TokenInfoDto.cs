/*
 * Plain data holder describing a token: icon, issuer, name, capitalization, token count, holder
 * and trustline counts, and a KYC flag.
 */
namespace ZenriTro.Application.Dtos.Tokens;

public sealed class TokenInfoDto
{
    public string Icon { get; set; }
    public string Issuer { get; set; }
    public string Name { get; set; }
    public double Capitalization { get; set; }
    public double NumberOfTokens { get; set; }
    public int Holders { get; set; }
    public int Trustlines { get; set; }
    public bool Kyc { get; set; }
}
