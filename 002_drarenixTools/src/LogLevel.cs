/*
 * Enumerates log levels in declared order from DeepTrace through Error, then None.
 */
namespace drarenix.Tools;

public enum LogLevel
{
    DeepTrace,
    Trace,
    Normal,
    Error,
    None
}
