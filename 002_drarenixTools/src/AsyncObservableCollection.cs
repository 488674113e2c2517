using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading;

namespace drarenix.Tools;

/// <summary>
/// An implementation of ObservableCollection which allows for updates to occur
/// on non-UI threads.  The CollectionChanged and PropertyChanged events are
/// only raised on the UI thread.
/// </summary>
public class AsyncObservableCollection<T> : ObservableCollection<T>
{
    /// <summary>
    /// The SynchronizationContext from the thread the object was
    /// created on.
    /// </summary>
    private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

    /// <summary>
    /// Both constructors capture SynchronizationContext.Current through the field initializer.
    /// Create the collection on the thread whose context should raise events.
    /// </summary>
    public AsyncObservableCollection()
    {
    }

    public AsyncObservableCollection(IEnumerable<T> list)
        : base(list)
    {
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // The comparison is by reference. Posted events run after the changing method has
        // returned, so handlers may see a collection that has changed again. If the field is null,
        // threads that also lack a context raise inline, and on other threads the ?. skips Post,
        // so the event is not raised.
        if (SynchronizationContext.Current == _synchronizationContext)
        {
            // Execute the CollectionChanged event on the current thread
            RaiseCollectionChanged(e);
        }
        else
        {
            // Raises the CollectionChanged event on the creator thread
            _synchronizationContext?.Post(RaiseCollectionChanged, e);
        }
    }

    private void RaiseCollectionChanged(object param)
    {
        // We are in the creator thread, call the base implementation directly
        base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (SynchronizationContext.Current == _synchronizationContext)
        {
            // Execute the PropertyChanged event on the current thread
            RaisePropertyChanged(e);
        }
        else
        {
            // Raises the PropertyChanged event on the creator thread
            _synchronizationContext?.Post(RaisePropertyChanged, e);
        }
    }

    private void RaisePropertyChanged(object param)
    {
        // We are in the creator thread, call the base implementation directly
        base.OnPropertyChanged((PropertyChangedEventArgs)param);
    }
}
