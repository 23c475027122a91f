using DRAROVIO.Application.Core.Services;

namespace DRAROVIO.Application.Core.Maui.Services
{
    /// <summary>
    /// Application storage service for .NET MAUI.
    /// </summary>
    /// <remarks>
    /// This service provides methods to store and retrieve application system settings using SecureStorage.
    /// </remarks>
    internal sealed class AppSysStorage : IAppSysStorage
    {
        /// <summary>
        /// Every read and write goes through this one key, so changing it makes previously stored
        /// migration names unreadable and migrations appear never to have run.
        /// </summary>
        private static string MIGRATION_STORAGE_KEY = "__migration_ver";

        public Task<string> GetLastMigrationNameAsync()
        {
            // SecureStorage returns null when nothing is stored under the key.
            return Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(MIGRATION_STORAGE_KEY);
        }

        public Task SetLastMigrationNameAsync(string name)
        {
            return Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(MIGRATION_STORAGE_KEY, name);
        }
    }
}
