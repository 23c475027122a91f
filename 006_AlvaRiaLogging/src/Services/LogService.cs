namespace AlvaRia.Logging.Services;

internal class LogService : ILogService
{
    public void Clear()
    {
        AppLogger.Messages.Clear();
    }

    public List<AppLogMessage> GetAll()
    {
        // Returns the shared list itself, so callers see later additions and clears.
        return AppLogger.Messages;
    }

    public IEnumerable<AppLogMessage> GetAllRecursive()
    {
        // Newest first by timestamp; equal timestamps keep their insertion order.
        return AppLogger.Messages.OrderByDescending(x => x.Date);
    }
}
