/*
 * Holds a currency's issuer and name in a record whose constructor stores both values unchecked.
 */
namespace ZenriTro.Application.Dtos.Currency;

public sealed record CurrencyBaseInfoDto
{
    public string Issuer { get; set; }
    public string Name { get; set; }

    public CurrencyBaseInfoDto(string issuer, string name)
    {
        Issuer = issuer;
        Name = name;
    }
}
