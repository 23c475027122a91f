namespace AlvaRia.Logging.Services;

internal class LogService : ILogService
{
    public void Clear()
    {
        lock (AppLogger.Messages)
        {
            AppLogger.Messages.Clear();
        }
    }

    public List<AppLogMessage> GetAll()
    {
        // Returns the shared list itself, so callers see later additions and clears.
        return AppLogger.Messages;
    }

    public IEnumerable<AppLogMessage> GetAllNewestFirst()
    {
        // Newest first by timestamp; equal timestamps keep their insertion order. Sorted under the
        // loggers' lock, so an entry logged meanwhile can't break the enumeration.
        lock (AppLogger.Messages)
        {
            return AppLogger.Messages.OrderByDescending(x => x.Date).ToList();
        }
    }
}
