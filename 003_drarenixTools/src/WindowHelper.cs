using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace drarenix.Tools;

/// <summary>
/// Provides helper utilities for creating and managing WPF Window instances, including window handle retrieval and tracking of active windows for custom window management scenarios.
/// </summary>
public class WindowHelper
{
    /// <summary>
    /// The list is not synchronized, so tracking must happen on the UI thread.
    /// </summary>
    private static readonly List<Window> _activeWindows = [];

    public static Window CreateWindow()
    {
        var window = new Window();
        TrackWindow(window);

        return window;
    }

    public static void TrackWindow(Window window)
    {
        // The Closed handler removes the window, so closed windows never stay in the list.
        // Tracking the same window twice adds it twice and adds two handlers.
        window.Closed += (sender, args) =>
        {
            _activeWindows.Remove(window);
        };

        _activeWindows.Add(window);
    }

    public static IntPtr GetWindowHandle(Window window)
    {
        // Before the window's source has been created, this handle is zero.
        return new WindowInteropHelper(window).Handle;
    }

    public static Window? GetWindowForElement(UIElement? element)
    {
        return Window.GetWindow(element);
    }

    /// <summary>
    /// The live list is exposed as it is, so callers can change the tracked set directly.
    /// </summary>
    public static List<Window> ActiveWindows => _activeWindows;

    /// <summary>
    /// Returns the effective DPI scale factor for the element's current rendering context.
    /// This includes system-level scaling and any per-monitor DPI adjustments.
    /// Returns <c>1d</c> when no presentation source is available.
    /// </summary>
    public static double GetRasterizationScaleForElement(UIElement? element)
    {
        // M11 is the horizontal device scale. At 150% scaling it is 1.5. A null element, or one
        // that is not connected to a presentation source, gets 1.
        return element is null ? 1d : System.Windows.PresentationSource.FromVisual(element)?.CompositionTarget?.TransformToDevice.M11 ?? 1d;
    }

    public static DirectoryInfo GetAppLocalFolder()
    {
        // This is the application's base directory, not a per-user data folder.
        return new(AppContext.BaseDirectory);
    }
}
