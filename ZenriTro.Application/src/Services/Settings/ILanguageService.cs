using ZenriTro.Application.Dtos.Language;

namespace ZenriTro.Application.Services.Settings
{
    /// <summary>
    /// Предоставляет методы для работы с языками
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// Возвращает все доступные языки
        /// </summary>
        List<LanguageDto> GetAll();

        /// <summary>
        /// Возвращает код текущего языка
        /// </summary>
        Task<string> GetCurrent();

        /// <summary>
        /// Установить язык
        /// </summary>
        Task SetAsync(string code);
    }
}
