/*
 * A base for observable objects. Derived classes get their raise callback from
 * CreatePropertyChangedAction to pass to the SetProperty helpers, and override DisposeCore for
 * cleanup that Dispose runs.
 */
using System;
using System.ComponentModel;

public class ObservableObject : INotifyPropertyChanged, IDisposable
{
    protected ObservableObject()
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected Action<PropertyChangedEventArgs> CreatePropertyChangedAction()
    {
        return RaisePropertyChanged;
    }

    public void Dispose()
    {
        DisposeCore();
    }

    protected virtual void DisposeCore()
    {
    }

    private void RaisePropertyChanged(PropertyChangedEventArgs e)
    {
        // The sender is always this object; nothing happens without subscribers.
        PropertyChanged?.Invoke(this, e);
    }
}
