/*
 * Shows the toasts held by the static ToastNotificationService as a stack of cards in one corner
 * of this control. While the control is loaded it listens to the service's ToastsChanged event and
 * queues Rebuild on its own dispatcher. Rebuild compares the service's current list with the cards
 * it keeps by toast id. Cards whose ids have gone are dropped along with their timers, existing
 * cards are updated in place or get new content, new cards are built and slide in, and the
 * ItemsControl is reordered to match the service. Toasts with an expiry get a dispatcher timer
 * that dismisses them, and clicks, close buttons and cancel buttons pass the id stored in each
 * element's Tag back to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace drarenix.Tools.Controls;

/// <summary>
/// Rendert <see cref="ToastNotificationService"/>-Toasts an eine der vier Seitenecken.
/// In jedem Fenster einmalig einbetten.
/// </summary>
public sealed class ToastHost : UserControl
{
    /// <summary>
    /// BuildCardContent indexes this map directly, so a severity with no entry here would throw
    /// KeyNotFoundException. The colour is used for the icon or spinner and for the progress bar.
    /// </summary>
    private static readonly Dictionary<ToastSeverity, Color> AccentColors = new()
    {
        [ToastSeverity.Info] = Color.FromRgb(76, 194, 255),
        [ToastSeverity.Success] = Color.FromRgb(96, 211, 148),
        [ToastSeverity.Warning] = Color.FromRgb(255, 192, 87),
        [ToastSeverity.Error] = Color.FromRgb(255, 95, 87),
    };

    /// <summary>
    /// Glyphs are drawn with the Segoe MDL2 Assets font. Only non-progress toasts read this map,
    /// and they index it directly, the same as AccentColors.
    /// </summary>
    private static readonly Dictionary<ToastSeverity, string> SeverityIcons = new()
    {
        [ToastSeverity.Info] = "\uE946",       // ℹ
        [ToastSeverity.Success] = "\uE73E",    // ✓
        [ToastSeverity.Warning] = "\uE7BA",    // ⚠
        [ToastSeverity.Error] = "\uEA39",      // ✕
    };

    /// <summary>
    /// Holds the card Borders themselves as items, in the same order as the service's Current list.
    /// </summary>
    private readonly ItemsControl _list;
    /// <summary>
    /// Cards are kept by toast id across rebuilds, so an updated toast keeps its element, its
    /// handlers and its entrance state. An entry is removed only when its id leaves the service
    /// list.
    /// </summary>
    private readonly Dictionary<int, Border> _cards = [];
    /// <summary>
    /// Holds at most one timer per toast id. An entry is removed when its timer fires, when the
    /// toast disappears, or when the toast no longer qualifies for expiry.
    /// </summary>
    private readonly Dictionary<int, System.Windows.Threading.DispatcherTimer> _expireTimers = [];

    public ToastHost()
    {
        Grid root = new();
        _list = new ItemsControl
        {
            IsHitTestVisible = true,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(0, 0, 16, 16),
            MaxWidth = 360,
        };
        root.Children.Add(_list);
        Content = root;

        // Subscribed only while loaded, so the static event does not keep a closed window's host,
        // cards and timers alive; a reload catches up on the changes it missed.
        Loaded += (_, _) => { ToastNotificationService.ToastsChanged += OnToastsChanged; Rebuild(); };
        Unloaded += (_, _) => ToastNotificationService.ToastsChanged -= OnToastsChanged;

        // Applied here so the placement is correct before the first load. Rebuild applies it
        // again, so a changed position takes effect on the next change notification.
        ApplyPosition(ToastNotificationService.Position);
    }

    /// <summary>
    /// BeginInvoke queues the rebuild on this control's UI thread instead of running it on the
    /// raising thread. Each queued Rebuild reads the service state as it is when that Rebuild runs.
    /// </summary>
    private void OnToastsChanged() =>
        Dispatcher.BeginInvoke(Rebuild);

    /// <summary>
    /// Brings _cards, _expireTimers and _list.Items in line with the service's Current list, keyed
    /// by toast id.
    /// </summary>
    private void Rebuild()
    {
        ApplyPosition(ToastNotificationService.Position);

        // The copy gives the rest of the method one fixed list to work on.
        ToastEntry[] current = [.. ToastNotificationService.Current];
        HashSet<int> currentIds = [.. current.Select(t => t.Id)];

        // ToArray collects the ids first, because removing from _cards while enumerating its Keys
        // would throw. Removed cards stay in _list.Items for now; the reordering below pushes them
        // to the end, and the trim at the end removes them.
        foreach (int removedId in _cards.Keys.Where(id => !currentIds.Contains(id)).ToArray())
        {
            _cards.Remove(removedId);
            if (_expireTimers.Remove(removedId, out System.Windows.Threading.DispatcherTimer? timer))
            {
                timer.Stop();
            }
        }

        // Example: the service holds ids [5,7] and the list holds cards [3,5,7]. At i=0, card 5 is
        // at index 1, so it is removed and inserted at 0, giving [5,3,7]. At i=1, card 7 is at
        // index 2, so it is removed and inserted at 1, giving [5,7,3]. The trim then drops card 3.
        for (int i = 0; i < current.Length; i++)
        {
            ToastEntry toast = current[i];
            if (!_cards.TryGetValue(toast.Id, out Border? card))
            {
                card = BuildCard(toast);
                _cards[toast.Id] = card;
            }
            else
            {
                UpdateCard(card, toast);
            }

            // This runs on every rebuild, so a toast that becomes a progress toast or loses its
            // AutoExpire has its timer stopped.
            EnsureAutoExpireTimer(toast);

            // Einordnen nach aktueller Reihenfolge
            int currentIndex = _list.Items.IndexOf(card);
            if (currentIndex != i)
            {
                if (currentIndex >= 0)
                {
                    _list.Items.RemoveAt(currentIndex);
                }
                if (i >= _list.Items.Count)
                {
                    _list.Items.Add(card);
                }
                else
                {
                    _list.Items.Insert(i, card);
                }
            }
        }

        // Überschüssige Karten am Ende entfernen
        while (_list.Items.Count > current.Length)
        {
            // After the loop, every current card is at indexes 0 to n-1, so anything past that
            // point is a stale card.
            _list.Items.RemoveAt(_list.Items.Count - 1);
        }
    }

    /// <summary>
    /// Richtet für Toasts mit Ablaufzeit einen Dispatcher-Timer ein, der den Toast nach
    /// Ablauf schließt. Fortschritts-Toasts und Toasts ohne Ablaufzeit bekommen keinen
    /// Timer; ein bestehender wird dann gestoppt.
    /// </summary>
    private void EnsureAutoExpireTimer(ToastEntry toast)
    {
        // The type pattern also catches a null AutoExpire, since a null nullable value does not
        // match TimeSpan.
        if (toast.IsProgress || toast.AutoExpire is not TimeSpan timeout)
        {
            if (_expireTimers.Remove(toast.Id, out System.Windows.Threading.DispatcherTimer? existing))
            {
                existing.Stop();
            }
            return;
        }

        // An existing timer is kept as it is, so repeated rebuilds do not restart the countdown,
        // and a changed AutoExpire on a running toast does not change its interval.
        if (_expireTimers.ContainsKey(toast.Id))
        {
            return;
        }

        // The id is copied so the Tick lambda captures only the int, not the toast entry.
        int id = toast.Id;
        // Binding the timer to this control's Dispatcher makes Tick run on the UI thread, the same
        // thread that touches _expireTimers in Rebuild.
        System.Windows.Threading.DispatcherTimer timer = new(System.Windows.Threading.DispatcherPriority.Normal, Dispatcher)
        {
            Interval = timeout,
        };
        // The timer stops on its first tick, so each toast is dismissed once. It removes its own
        // entry before Dismiss, so the dictionary never holds a stopped timer.
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            _expireTimers.Remove(id);
            ToastNotificationService.Dismiss(id);
        };
        _expireTimers[id] = timer;
        timer.Start();
    }

    private Border BuildCard(ToastEntry toast)
    {
        // The Tag carries the toast id for Card_MouseLeftButtonUp.
        Border card = new()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xEE, 0x14, 0x14, 0x28)), // ~93 % Alpha, dunkel
            BorderBrush = new SolidColorBrush(Color.FromArgb(0x44, 0xFF, 0xFF, 0xFF)),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(14, 10, 14, 12),
            MinWidth = 260,
            MaxWidth = 360,
            Margin = new Thickness(0, 0, 0, 8),
            Tag = toast.Id,
        };
        card.MouseLeftButtonUp += Card_MouseLeftButtonUp;
        // Card_Loaded unhooks itself on first use, so any later Loaded on the same card does not
        // replay the entrance animation.
        card.Loaded += Card_Loaded;

        UpdateCard(card, toast);
        return card;
    }

    private static void Card_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            element.Loaded -= Card_Loaded;
            AnimateIn(element);
        }
    }

    /// <summary>
    /// When in-place update is not possible, only the Border's Child is replaced. The Border, its
    /// handlers and its id Tag survive, and so does its place in _cards.
    /// </summary>
    private static void UpdateCard(Border card, ToastEntry toast)
    {
        if (TryUpdateCardContent(card, toast))
        {
            return;
        }

        card.Child = BuildCardContent(toast);
    }

    /// <summary>
    /// Aktualisiert die bestehende Karte inplace (Titel, Text + Progress-Werte), wenn sich die
    /// strukturelle Form nicht aendert (gleiches IsProgress, gleiche Abbrechen-Option,
    /// gleiche Severity, Titel vorhanden oder nicht). Andernfalls wird <c>false</c> geliefert
    /// und die Karte neu gebaut.
    /// </summary>
    private static bool TryUpdateCardContent(Border card, ToastEntry toast)
    {
        // The state comes from the Grid's Tag, which BuildCardContent sets. Any other content
        // forces a rebuild.
        if (card.Child is not Grid grid || grid.Tag is not ToastCardState state)
        {
            return false;
        }

        bool hasCancellation = toast.CancellationAction != null;
        // These values decide which controls exist (spinner or icon, title, progress bar, cancel or
        // close button) and the accent colour, so any change needs fresh content rather than a
        // text update.
        if (state.IsProgress != toast.IsProgress ||
            state.HasCancellation != hasCancellation ||
            state.Severity != toast.Severity ||
            (state.TitleText is null) != string.IsNullOrWhiteSpace(toast.Title))
        {
            return false;
        }

        if (state.TitleText is not null)
        {
            state.TitleText.Text = toast.Title;
        }

        state.MessageText.Text = toast.Message;
        state.MessageText.Visibility = string.IsNullOrWhiteSpace(toast.Message) ? Visibility.Collapsed : Visibility.Visible;

        if (state.ProgressBar is not null)
        {
            state.ProgressBar.IsIndeterminate = toast.IsIndeterminate;
            // A null ProgressValue keeps the bar's last value. BuildCardContent starts such a bar
            // at 0 instead.
            state.ProgressBar.Value = toast.ProgressValue ?? state.ProgressBar.Value;
        }
        if (state.ProgressLabelText is not null)
        {
            state.ProgressLabelText.Text = toast.ProgressLabel ?? "";
            state.ProgressLabelText.Visibility = string.IsNullOrWhiteSpace(toast.ProgressLabel) ? Visibility.Collapsed : Visibility.Visible;
        }

        return true;
    }

    /// <summary>
    /// Baut den strukturellen Inhalt einer Karte neu auf: Severity-Slot (unbestimmte
    /// Fortschrittsanzeige fuer IsProgress, MDL2-Icon sonst), Titel, Meldung, optional
    /// Progress-Bar + Anzeige, Abbrechen oder Schließen.
    /// </summary>
    private static UIElement BuildCardContent(ToastEntry toast)
    {
        Color accent = AccentColors[toast.Severity];

        Grid layout = new();
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        // A progress toast shows an indeterminate spinner in the icon slot and a separate,
        // possibly determinate bar under its text.
        FrameworkElement severityGlyph = toast.IsProgress
            ? new ProgressBar
            {
                IsIndeterminate = true,
                Width = 18,
                Height = 18,
                Foreground = new SolidColorBrush(accent),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center,
            }
            : new TextBlock
            {
                Text = SeverityIcons[toast.Severity],
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 16,
                Foreground = new SolidColorBrush(accent),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
        Grid.SetColumn(severityGlyph, 0);
        layout.Children.Add(severityGlyph);

        StackPanel text = new();
        Grid.SetColumn(text, 1);

        TextBlock? titleText = null;
        if (!string.IsNullOrWhiteSpace(toast.Title))
        {
            titleText = new TextBlock
            {
                Text = toast.Title,
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Foreground = Brushes.White,
                TextWrapping = TextWrapping.Wrap,
            };
            text.Children.Add(titleText);
        }

        TextBlock messageText = new()
        {
            Text = toast.Message,
            FontSize = 12,
            Foreground = Brushes.White,
            TextWrapping = TextWrapping.Wrap,
            Visibility = string.IsNullOrWhiteSpace(toast.Message) ? Visibility.Collapsed : Visibility.Visible,
        };
        text.Children.Add(messageText);

        ProgressBar? progressBar = null;
        TextBlock? progressLabel = null;
        if (toast.IsProgress)
        {
            progressBar = new ProgressBar
            {
                Minimum = 0,
                Maximum = 1,
                Height = 4,
                Margin = new Thickness(0, 8, 0, 0),
                IsIndeterminate = toast.IsIndeterminate,
                Value = toast.ProgressValue ?? 0,
                Foreground = new SolidColorBrush(accent),
                Background = new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF)),
            };
            text.Children.Add(progressBar);

            progressLabel = new TextBlock
            {
                Text = toast.ProgressLabel ?? "",
                FontSize = 11,
                Foreground = new SolidColorBrush(Color.FromArgb(0xCC, 0xFF, 0xFF, 0xFF)),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 2, 0, 0),
                Visibility = string.IsNullOrWhiteSpace(toast.ProgressLabel) ? Visibility.Collapsed : Visibility.Visible,
            };
            text.Children.Add(progressLabel);
        }
        layout.Children.Add(text);

        // A progress toast without a cancellation action gets no button. Card_MouseLeftButtonUp
        // also ignores it, so this control offers no way to close it.
        if (toast.IsProgress && toast.CancellationAction != null)
        {
            Button cancelButton = BuildActionButton(toast.Id);
            ToolTipService.SetToolTip(cancelButton, "Abbrechen");
            cancelButton.Click += CancelButton_Click;
            Grid.SetColumn(cancelButton, 2);
            layout.Children.Add(cancelButton);
        }
        else if (!toast.IsProgress)
        {
            Button closeButton = BuildActionButton(toast.Id);
            closeButton.Click += CloseButton_Click;
            Grid.SetColumn(closeButton, 2);
            layout.Children.Add(closeButton);
        }

        // The Tag stores the structural flags and control references that TryUpdateCardContent
        // checks and updates later.
        layout.Tag = new ToastCardState(
            toast.IsProgress,
            toast.CancellationAction != null,
            toast.Severity,
            titleText,
            messageText,
            progressBar,
            progressLabel);

        return layout;
    }

    /// <summary>
    /// The first four values fix which controls a card contains. The rest are references to the
    /// controls whose text and values can change in place.
    /// </summary>
    private sealed record ToastCardState(
        bool IsProgress,
        bool HasCancellation,
        ToastSeverity Severity,
        TextBlock? TitleText,
        TextBlock MessageText,
        ProgressBar? ProgressBar,
        TextBlock? ProgressLabelText);

    /// <summary>
    /// The close button and the cancel button share this glyph. They differ only in the tooltip and
    /// the Click handler that the caller attaches. The Tag carries the toast id.
    /// </summary>
    private static Button BuildActionButton(int toastId)
    {
        Button button = new()
        {
            Content = new TextBlock
            {
                Text = "\uE711", // ✕
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 11,
            },
            Background = Brushes.Transparent,
            Foreground = new SolidColorBrush(Color.FromArgb(0xCC, 0xFF, 0xFF, 0xFF)),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(4),
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(8, 0, 0, 0),
            Tag = toastId,
        };
        return button;
    }

    /// <summary>
    /// A click on the card body dismisses it. If the toast is no longer in Current,
    /// toast?.IsProgress is null rather than true, so Dismiss is still called with the id.
    /// </summary>
    private static void Card_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is Border card && card.Tag is int id)
        {
            // Fortschritts-Toasts nicht per Mausklick schließen
            ToastEntry? toast = ToastNotificationService.Current.FirstOrDefault(t => t.Id == id);
            if (toast?.IsProgress != true)
            {
                ToastNotificationService.Dismiss(id);
            }
        }
    }

    private static void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button && button.Tag is int id)
        {
            ToastNotificationService.Dismiss(id);
        }
    }

    /// <summary>
    /// The entry is looked up again because Cancel takes the entry rather than the id. Nothing
    /// happens if the toast has already gone.
    /// </summary>
    private static void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button && button.Tag is int id)
        {
            ToastEntry? toast = ToastNotificationService.Current.FirstOrDefault(t => t.Id == id);
            if (toast != null)
            {
                ToastNotificationService.Cancel(toast);
            }
        }
    }

    /// <summary>
    /// The transform and opacity are set before the animations start, so the card never appears at
    /// its final position for a frame. The slide from 20 px below takes 220 ms with an ease-out,
    /// and the fade takes 180 ms.
    /// </summary>
    private static void AnimateIn(UIElement element)
    {
        element.RenderTransform = new TranslateTransform(0, 20);
        element.Opacity = 0;

        const double Distance = 20;
        DoubleAnimation slide = new()
        {
            From = Distance,
            To = 0,
            Duration = TimeSpan.FromMilliseconds(220),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
        };
        ((TranslateTransform)element.RenderTransform).BeginAnimation(TranslateTransform.YProperty, slide);

        DoubleAnimation fade = new()
        {
            From = 0,
            To = 1,
            Duration = TimeSpan.FromMilliseconds(180),
        };
        element.BeginAnimation(OpacityProperty, fade);
    }

    /// <summary>
    /// The switch maps three named positions. Any other value, including BottomRight, falls back to
    /// bottom-right. The 16 px margin is applied only on the two edges that meet at the chosen
    /// corner.
    /// </summary>
    private void ApplyPosition(ToastPosition pos)
    {
        (HorizontalAlignment h, VerticalAlignment v, Thickness margin) = pos switch
        {
            ToastPosition.BottomLeft => (HorizontalAlignment.Left, VerticalAlignment.Bottom, new Thickness(16, 0, 0, 16)),
            ToastPosition.TopRight => (HorizontalAlignment.Right, VerticalAlignment.Top, new Thickness(0, 16, 16, 0)),
            ToastPosition.TopLeft => (HorizontalAlignment.Left, VerticalAlignment.Top, new Thickness(16, 16, 0, 0)),
            _ => (HorizontalAlignment.Right, VerticalAlignment.Bottom, new Thickness(0, 0, 16, 16)),
        };
        _list.HorizontalAlignment = h;
        _list.VerticalAlignment = v;
        _list.Margin = margin;
    }
}
