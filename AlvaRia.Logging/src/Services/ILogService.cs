/*
 * Contract for reading captured log entries, in stored order or newest first, and for clearing
 * them.
 */
namespace AlvaRia.Logging.Services;

public interface ILogService
{
    List<AppLogMessage> GetAll();
    IEnumerable<AppLogMessage> GetAllNewestFirst();
    void Clear();
}
