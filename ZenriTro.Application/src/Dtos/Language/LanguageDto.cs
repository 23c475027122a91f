/*
 * Pairs a language code with its display name, both set through the constructor.
 */
namespace ZenriTro.Application.Dtos.Language
{
    public sealed class LanguageDto
    {
        public LanguageDto(
            string code,
            string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; set; }
        public string Name { get; set; }
    }
}
