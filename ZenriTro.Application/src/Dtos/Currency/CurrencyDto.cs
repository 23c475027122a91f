/*
 * Pairs a currency code with its name, both stored as given by the constructor.
 */
namespace ZenriTro.Application.Dtos.Currency;

public sealed record CurrencyDto
{
    public string Code { get; set; }
    public string Name { get; set; }

    public CurrencyDto(string code, string name)
    {
        Code = code;
        Name = name;
    }
}
