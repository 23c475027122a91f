using ZenriTro.Application.Dtos.Help;

namespace ZenriTro.Application.Services.Help;

/// <summary>
/// Сервис для страницы Помощь
/// </summary>
public sealed class HelpService : IHelpService
{
    /// <summary>
    /// Вопросы и ответы
    /// </summary>
    public List<FaqItemDto> GetFaq()
    {
        // Returns a new list on every call, so callers may modify it without affecting later
        // calls.
        return new List<FaqItemDto>
        {
            new FaqItemDto { Question = "question 1", Answer = "answer 1" },
            new FaqItemDto { Question = "question 2", Answer = "answer 2" }
        };
    }
}
