/*
 * Extension helpers that store a new value in a backing field, then pass a
 * PropertyChangedEventArgs carrying the calling member's name to the supplied raise callback. A
 * null callback only skips the notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public static class NotifyPropertyExtensions
{
    public static void SetProperty<T>(this INotifyPropertyChanged source, ref T field, T value, Action<PropertyChangedEventArgs> raise,
        [CallerMemberName] string propertyName = null)
    {
        // Uses the type's default equality comparer, so an equal value leaves the field alone and
        // raises nothing; setting the same value twice notifies once.
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        if (raise != null)
        {
            raise(new PropertyChangedEventArgs(propertyName));
        }
    }

    public static void SetAndRaise<T>(this INotifyPropertyChanged source, ref T field, T value, Action<PropertyChangedEventArgs> raise,
        [CallerMemberName] string propertyName = null)
    {
        // Unlike SetProperty, this assigns and notifies even when the value is unchanged.
        field = value;
        if (raise != null)
        {
            raise(new PropertyChangedEventArgs(propertyName));
        }
    }
}
