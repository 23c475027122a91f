/*
 * Returns the FAQ entries synchronously, as a list.
 */
using ZenriTro.Application.Dtos.Help;

namespace ZenriTro.Application.Services.Help
{
    public interface IHelpService
    {
        List<FaqItemDto> GetFaq();
    }
}
