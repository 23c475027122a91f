/*
 * Holds one captured log entry: its UTC time, level, logger category, formatted text and
 * exception.
 */
using Microsoft.Extensions.Logging;

namespace AlvaRia.Logging;

public sealed class AppLogMessage
{
    public DateTime Date { get; set; }
    public LogLevel LogLevel { get; set; }
    public string Location { get; set; }
    public string Message { get; set; }
    public Exception Exception { get; set; }
}
