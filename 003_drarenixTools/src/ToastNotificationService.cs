using System;
using System.Collections.Generic;

namespace drarenix.Tools;

/// <summary>
/// Singleton service that manages non-blocking toast notifications.
/// Toasts are stored in a thread-safe in-memory list and the <see cref="ToastsChanged"/>
/// event is raised after every mutation.
/// UI binds to the event (or polls <see cref="Current"/>) to refresh the display.
/// </summary>
public static class ToastNotificationService
{
    /// <summary>
    /// Every read and write of the list happens under this lock. ToastsChanged is raised only after
    /// the lock is released, so handlers can call back into the service without deadlocking.
    /// </summary>
    private static readonly object _lock = new();
    private static readonly List<ToastEntry> _toasts = [];

    /// <summary>
    /// Controls where new toasts appear in the stack.
    /// Default is <see cref="ToastPosition.BottomRight"/>.
    /// Can be changed at any time; subsequent posts use the new position.
    /// </summary>
    public static ToastPosition Position { get; set; } = ToastPosition.BottomRight;

    /// <summary>
    /// Raised after any change to <see cref="Current"/>.
    /// Handlers must marshal to the UI thread if they touch WPF elements.
    /// </summary>
    public static event System.Action? ToastsChanged;

    /// <summary>
    /// Returns a read-only snapshot of the current toasts.  Oldest first.
    /// </summary>
    public static IReadOnlyList<ToastEntry> Current
    {
        get { lock (_lock) { return _toasts.ToArray(); } }
    }

    /// <summary>
    /// Auto-expire duration applied to new and resolved toasts when no explicit value is supplied.
    /// Defaults to <c>null</c> (no auto-expire).
    /// Set to <see cref="TimeSpan.Zero"/> to disable timed expiry.
    /// </summary>
    public static TimeSpan? DefaultAutoExpire { get; set; }

    // ——— Post / dismiss API ———

    /// <summary>
    /// Posts a new toast that remains until dismissed, unless an auto-expire duration applies.
    /// </summary>
    public static ToastEntry Post(string title, string message, ToastSeverity severity = ToastSeverity.Info, TimeSpan? autoExpire = null)
    {
        var effectiveAutoExpire = ResolveAutoExpire(autoExpire);
        var entry = new ToastEntry(title, message, severity) { AutoExpire = effectiveAutoExpire };
        lock (_lock) { _toasts.Add(entry); }
        ToastsChanged?.Invoke();
        return entry;
    }

    /// <summary>
    /// Posts an indeterminate progress toast that remains until completed, dismissed, or explicitly removed.
    /// </summary>
    public static ToastEntry PostProgress(string title, string message = "", Action? cancellationAction = null)
    {
        var entry = new ToastEntry(title, message, ToastSeverity.Info, isProgress: true)
        {
            IsIndeterminate = true,
            CancellationAction = cancellationAction
        };
        lock (_lock) { _toasts.Add(entry); }
        ToastsChanged?.Invoke();
        return entry;
    }

    /// <summary>
    /// Updates the detail text for an existing progress toast.
    /// </summary>
    public static void UpdateProgress(ToastEntry entry, string message)
        => UpdateProgress(entry, message, null, null, true);

    /// <summary>
    /// Updates the progress value and detail text for an existing progress toast.
    /// Pass <c>null</c> for <paramref name="progressValue"/> to show an indeterminate progress bar.
    /// </summary>
    public static void UpdateProgress(ToastEntry entry, string message, double? progressValue, string? progressLabel = null, bool isIndeterminate = false)
    {
        lock (_lock)
        {
            // Entries that were already dismissed are ignored, so late updates from background
            // work neither throw nor bring a toast back.
            if (!_toasts.Contains(entry)) return;
            entry.Message = message;
            // Progress is kept as a fraction from 0 to 1. For example, 1.4 is stored as 1 and -0.2
            // is stored as 0.
            entry.ProgressValue = progressValue is null ? null : Math.Clamp(progressValue.Value, 0d, 1d);
            entry.ProgressLabel = progressLabel;
            // A null value always forces the indeterminate bar, whatever flag is passed.
            entry.IsIndeterminate = isIndeterminate || progressValue is null;
        }

        ToastsChanged?.Invoke();
    }

    /// <summary>
    /// Attaches or clears a cancellation action for an existing progress toast.
    /// </summary>
    public static void SetCancellationAction(ToastEntry entry, Action? cancellationAction)
    {
        lock (_lock)
        {
            if (!_toasts.Contains(entry)) return;
            entry.CancellationAction = cancellationAction;
        }

        ToastsChanged?.Invoke();
    }

    /// <summary>
    /// Invokes the cancellation action currently attached to a toast.
    /// </summary>
    public static void Cancel(ToastEntry entry)
    {
        Action? action;
        lock (_lock)
        {
            if (!_toasts.Contains(entry)) return;
            // The action is copied under the lock and invoked outside it, so a callback that
            // updates or dismisses this toast does not run while the lock is held.
            action = entry.CancellationAction;
        }

        action?.Invoke();
    }

    /// <summary>
    /// Resolves an existing toast entry in-place (contract: progressive update).
    /// The entry keeps its position in the stack; severity and message are replaced.
    /// </summary>
    public static void Complete(ToastEntry entry, string message, ToastSeverity severity = ToastSeverity.Success, TimeSpan? autoExpire = null)
    {
        var effectiveAutoExpire = ResolveAutoExpire(autoExpire);
        lock (_lock)
        {
            // Only entries still in the list are resolved, so completing a dismissed toast raises
            // no event.
            if (!_toasts.Contains(entry)) return; // already removed — silently ignore
            entry.Resolve(message, severity, effectiveAutoExpire);
        }
        ToastsChanged?.Invoke();
    }

    /// <summary>
    /// Removes a toast by its id.
    /// Silently ignored if the toast is no longer present.
    /// </summary>
    public static void Dismiss(int id)
    {
        bool removed;
        lock (_lock) { removed = _toasts.RemoveAll(t => t.Id == id) > 0; }
        // The event is raised only when something was actually removed. DismissAll raises it every
        // time, even when the list is already empty.
        if (removed) ToastsChanged?.Invoke();
    }

    /// <summary>
    /// Removes all toasts.
    /// </summary>
    public static void DismissAll()
    {
        lock (_lock) { _toasts.Clear(); }
        ToastsChanged?.Invoke();
    }

    /// <summary>
    /// An explicit value takes precedence over DefaultAutoExpire. A result of zero or a negative
    /// duration becomes null, meaning no expiry, so 5s stays 5s and -1s becomes null.
    /// </summary>
    private static TimeSpan? ResolveAutoExpire(TimeSpan? autoExpire)
        => (autoExpire ?? DefaultAutoExpire) is { } effective && effective > TimeSpan.Zero ? effective : null;
}
