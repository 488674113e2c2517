using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace drarenix.Tools;

/// <summary>
/// Represents a single toast notification.
/// </summary>
public sealed class ToastEntry
{
    /// <summary>
    /// Ids come from an atomic increment, so they stay unique across threads. The first id is 1.
    /// </summary>
    internal static int _nextId;

    public string Title { get; }
    /// <summary>
    /// Severity can only change through Resolve, which keeps a toast's progress state and its
    /// outcome consistent.
    /// </summary>
    public ToastSeverity Severity { get; private set; }
    public bool IsProgress { get; internal set; }
    public double? ProgressValue { get; internal set; }
    public string? ProgressLabel { get; internal set; }
    public bool IsIndeterminate { get; internal set; }
    public Action? CancellationAction { get; internal set; }

    /// <summary>
    /// When set, the toast auto-expires after this duration.
    /// Null means the toast stays until manually dismissed.
    /// </summary>
    public TimeSpan? AutoExpire { get; internal set; }

    private string _message;
    public string Message
    {
        get => _message;
        internal set => _message = value;
    }

    /// <summary>Unique, stable identifier for this toast instance.</summary>
    public int Id { get; } = Interlocked.Increment(ref _nextId);

    /// <summary>Time the toast was created (UTC).</summary>
    public DateTime CreatedAt { get; } = DateTime.UtcNow;

    /// <summary>
    /// The constructor is internal, so entries are only created through ToastNotificationService,
    /// which adds each new entry to the list.
    /// </summary>
    internal ToastEntry(string title, string message, ToastSeverity severity, bool isProgress = false)
    {
        Title = title;
        _message = message;
        Severity = severity;
        IsProgress = isProgress;
    }

    /// <summary>
    /// Overwrites severity and message on an existing progress toast (progressive update contract).
    /// Applies the given auto-expire duration after completion.
    /// </summary>
    internal void Resolve(string message, ToastSeverity severity, TimeSpan? autoExpire)
    {
        // Resolve turns a progress toast into a plain result. It clears every progress field and
        // the cancellation action, so a completed toast can no longer be cancelled.
        _message = message;
        Severity = severity;
        IsProgress = false;
        ProgressValue = null;
        ProgressLabel = null;
        IsIndeterminate = false;
        CancellationAction = null;
        AutoExpire = autoExpire;
    }
}
