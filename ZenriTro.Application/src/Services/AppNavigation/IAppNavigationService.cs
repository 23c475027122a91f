/*
 * Navigation contract that keeps a page history with optional context objects and per-page
 * PageFlags. Its members cover going back, editing the history, checking the current or last page,
 * and clearing all entries or all but the last.
 */
namespace ZenriTro.Application.Services.AppNavigation
{
    public interface IAppNavigationService
    {
        void Back();

        object GetContext();

        void GoTo(string url);

        void GoTo(string url, object context);

        void AddPageToHistory(string url, bool withCheck);

        void RemoveCurrentPageFromHistory();

        bool LastPageIs(string url);

        bool CurrentPageIs(string url);

        void SetFlagsForCurrentPage(Enums.PageFlags flags);

        void Clear();

        void ClearWithoutLast();
    }
}
