/*
 * Enumerations for toast severity levels and screen-corner placement.
 */
using System.Windows;

namespace drarenix.Tools;

public enum ToastSeverity { Info, Success, Warning, Error }

public enum ToastPosition { BottomRight, BottomLeft, TopRight, TopLeft }
