/*
 * An ObservableCollection that hooks PropertyChanged on items as they enter and unhooks it as they
 * leave. Each item change is re-raised through one ItemPropertyChanged event that carries the
 * collection, the item and the original args. Subscriptions follow the actions passed to
 * OnCollectionChanged. ClearItems unhooks the current items itself, because the Reset notification
 * that clearing produces carries no old items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

public class NotifyingCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    /// <summary>
    /// listsender is the collection that re-raises the change; sender is the item whose property
    /// changed.
    /// </summary>
    public delegate void ItemPropertyChangedHandler(object listsender, object sender, PropertyChangedEventArgs e);

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // Add, Remove and Replace change subscriptions (Replace drops the old item and takes the
        // new one); other actions reach listeners without subscribing or unsubscribing any item.
        if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
        {
            UnsubscribeItems(e.OldItems);
        }
        if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
        {
            SubscribeItems(e.NewItems);
        }

        base.OnCollectionChanged(e);
    }

    protected override void ClearItems()
    {
        // This must run before base.ClearItems, while the items are still present; after clearing,
        // the enumeration is empty and every handler would stay attached.
        UnsubscribeItems(this);
        base.ClearItems();
    }

    private void SubscribeItems(IList items)
    {
        // The enumerator is driven by hand and disposed in finally, as foreach would do. Items
        // that are not INotifyPropertyChanged are skipped. An item held twice is subscribed twice,
        // so each of its changes is raised twice.
        IEnumerator enumerator = items.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                INotifyPropertyChanged notifyPropertyChanged =
                    enumerator.Current as INotifyPropertyChanged;
                if (notifyPropertyChanged != null)
                {
                    notifyPropertyChanged.PropertyChanged +=
                        OnItemPropertyChanged;
                }
            }
        }
        finally
        {
            IDisposable disposable =
                enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    private void UnsubscribeItems(IList items)
    {
        // Removing one copy of a duplicated item detaches only one of its handlers.
        IEnumerator enumerator = items.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                INotifyPropertyChanged notifyPropertyChanged =
                    enumerator.Current as INotifyPropertyChanged;
                if (notifyPropertyChanged != null)
                {
                    notifyPropertyChanged.PropertyChanged -=
                        OnItemPropertyChanged;
                }
            }
        }
        finally
        {
            IDisposable disposable =
                enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Raised for every property change of any item currently subscribed.
    /// </summary>
    public event ItemPropertyChangedHandler ItemPropertyChanged;

    // 包装一下这个
    private
        void
        OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // With no listener attached, the item change is dropped.
        if (ItemPropertyChanged == null)
        {
            return;
        }

        ItemPropertyChanged(this, sender, e);
    }
}
