using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace drarenix.Tools;
/// <summary>
/// Process-wide logger. All writer access goes through FileLock so that Setup, Pause and Continue
/// can swap the writer without interleaving with writes.
/// </summary>
public static class Logger
{
  private static readonly object FileLock = new();
  private static StreamWriter? _writer;
  private static MemoryStream? _pauseBuffer;

  public static LogLevel LoggingLevel { get; set; } = LogLevel.Normal;
  public static string LogFilePath { get; private set; } = string.Empty;

  /// <summary>Fires for every line logged at Error level (including Logexception).</summary>
  public static event Action<string>? ErrorLogged;

  public static void Setup(string logname)
  {
    var logDir = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      "DrareNix",
      logname,
      "logs"
    );
    Setup(logname, Path.Combine(logDir, logname + ".log"));
  }

  public static void Setup(string logname, string customLogPath, long maxSizeBytes = 6_144_000)
  {
    lock (FileLock)
    {
      try
      {
        // StreamWriter fails if the directory does not exist, so it is created first. A bare file
        // name lies in the working folder.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(customLogPath))!);

        // An oversized file is deleted only at setup and only when the level is above Trace, so a
        // trace session keeps its whole history.
        if (maxSizeBytes > 0 && (int)LoggingLevel > (int)LogLevel.Trace)
        {
          try
          {
            var info = new FileInfo(customLogPath);
            if (info.Exists && info.Length > maxSizeBytes)
              info.Delete();
          }
          catch { /* best-effort */ }
        }

        // Calling Setup again closes the earlier writer, and later lines go to the new path.
        _writer?.Dispose();
        _writer = new StreamWriter(customLogPath, append: true, System.Text.Encoding.UTF8) { AutoFlush = true };
        LogFilePath = customLogPath;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debug.WriteLine("Logger.Setup failed: " + ex.Message);
      }
    }
    // The banner is written after the lock is released; Log takes FileLock itself.
    Log("************** " + logname + " running!");
    Log("Log file: " + LogFilePath);
    Log("");
  }

  /// <summary>
  /// Releases the file and buffers lines in memory until Continue. Calling it again while already
  /// paused, or before Setup, does nothing.
  /// </summary>
  public static void Pause()
  {
    lock (FileLock)
    {
      if (_writer == null || _pauseBuffer != null)
        return;

      _writer.Flush();
      _writer.Dispose();

      _pauseBuffer = new MemoryStream();
      // Written without a BOM so the buffered text can be appended mid-file without a stray
      // marker.
      _writer = new StreamWriter(_pauseBuffer, new UTF8Encoding(false)) { AutoFlush = true };
    }
  }

  /// <summary>
  /// Reopens the file and appends the buffered lines in order. If reopening fails, those lines are
  /// lost and _writer stays null, so logging stops.
  /// </summary>
  public static void Continue()
  {
    lock (FileLock)
    {
      if (_pauseBuffer == null)
        return;

      string capturedText = string.Empty;
      try
      {
        _writer?.Flush();
        capturedText = Encoding.UTF8.GetString(_pauseBuffer.ToArray());
      }
      catch { /* best-effort */ }

      _writer?.Dispose();
      _pauseBuffer = null;

      _writer = null;
      try
      {
        _writer = new StreamWriter(LogFilePath, append: true, Encoding.UTF8) { AutoFlush = true };
        if (!string.IsNullOrEmpty(capturedText))
          _writer.Write(capturedText);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debug.WriteLine("Logger.Continue failed: " + ex.Message);
      }
    }
  }

  /// <summary>
  /// Lines buffered during a pause are dropped, not written.
  /// </summary>
  public static void Quit()
  {
    lock (FileLock)
    {
      _writer?.Flush();
      _writer?.Dispose();
      _writer = null;
      _pauseBuffer = null;
    }
  }

  public static void Log(string line, LogLevel level = LogLevel.Normal)
  {
    if (level < LoggingLevel)
      return;

    var thr = Thread.CurrentThread;
    // Each line holds a timestamp, a four-digit thread id, the thread name (empty when unnamed)
    // and the level.
    var line2 = $"{DateTime.Now:yyyyMMdd HH:mm:ss.fff} ({thr.ManagedThreadId:0000}-{thr.Name}) [{level}] {line}";

    lock (FileLock)
    {
      try
      {
        _writer?.WriteLine(line2);
      }
      catch { /* best-effort */ }
    }

    // Listeners run outside the lock and receive the text without the timestamp prefix.
    if (level == LogLevel.Error)
    {
      try { ErrorLogged?.Invoke(line); } catch { /* never let a listener throw into the caller */ }
    }
  }

  public static void Log(ReadOnlySpan<char> line, LogLevel level = LogLevel.Normal)
  {
    if (level < LoggingLevel)
      return;

    Log(line.ToString(), level);
  }
  
  /// <summary>
  /// Writes a trace message annotated with the calling method name and line number.
  /// </summary>
  /// <param name="add">Optional extra context appended to the trace message.</param>
  /// <param name="memberName">Automatically populated with the name of the calling method.</param>
  /// <param name="lineNumber">Automatically populated with the source line of the call site.</param>
  public static void Trace(string? add = null, [CallerMemberName] string? memberName = null, [System.Runtime.CompilerServices.CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0)
  {
    if (LoggingLevel > LogLevel.Trace) { return; }
    Log($"Trace: {add} ({ShortenPath(filePath)}.{memberName} Line {lineNumber})", LogLevel.Trace);
  }
  
  /// <summary>
  /// Accepts a debug text together with its call site; writes nothing.
  /// </summary>
  /// <param name="text">The debug text</param>
  /// <param name="memberName"> Called by the compiler with the current caller method's name </param>
  /// <param name="filePath"> Called by the compiler with the source file path instead of supplying it by hand </param>
  /// <param name="lineNumber"> Called by the compiler with the requester's line </param>
  public static void DebugPrint(string text, [CallerMemberName] string? memberName = null, [System.Runtime.CompilerServices.CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0)
  {
  }
  
  /// <summary>
  /// Strips everything up to and including "Visual Studio Projects" and the separator after it;
  /// other paths come back unchanged.
  /// </summary>
  private static string? ShortenPath(string? filePath)
  {
    var worksp = filePath?.IndexOf("Visual Studio Projects", StringComparison.OrdinalIgnoreCase);
    if (worksp is >= 0) return filePath!.Substring(worksp!.Value + "Visual Studio Projects".Length + 1);
    return filePath;
  }

  /// <summary>Compatibility overload for Logexception("label", exception) call pattern.</summary>
  public static void Logexception(string text, Exception? e) => Logexception(e, text);

  /// <summary>
  /// Only one level of inner exception is logged. A null exception still produces an Error line and
  /// raises ErrorLogged.
  /// </summary>
  public static void Logexception(Exception? e, string text = "")
  {
    if (e != null)
    {
      Log("Exception: " + text + "\r\n" + e.Message + "\r\n" + e.StackTrace, LogLevel.Error);
      if (e.InnerException != null)
        Log("Inner-Exception: " + text + "\r\n" + e.InnerException.Message + "\r\n" + e.InnerException.StackTrace, LogLevel.Error);
    }
    else
    {
      Log("Null-Exception: " + text, LogLevel.Error);
    }
  }
}
