/*
 * Groups three observable packet lists under a name and keeps each item's Number equal to its
 * current index in its list. The Init and Cycle send lists also forward changes to
 * GroupControlCreateEvent, tagged with the matching ControlPannel value. They do this in two
 * cases: when the list itself changes, and when a contained item raises its own
 * ControlCreateEvent. The receive list is only renumbered. Subscriptions to the group event go
 * through a compare-exchange loop, so concurrent adds and removes do not overwrite each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Threading;

namespace publicType;

public class PacketGroupL0 : ObservableObject
{
	/// <summary>
	/// Handlers receive which panel, Init or Cycle, the change belongs to.
	/// </summary>
	public delegate void GroupControlCreate(ControlPannel locate);

	private string _GroupName = "Test";

	private GroupControlCreate _GroupControlCreateEvent;

	public string GroupName
	{
		get
		{
			return _GroupName;
		}
		set
		{
			this.SetProperty(ref _GroupName, value, CreatePropertyChangedAction());
		}
	}

	/// <summary>
	/// These are public fields, and their handlers are attached once in the constructor, so
	/// assigning a new collection would leave it without renumbering or event forwarding.
	/// </summary>
	public ObservableCollection<PacketSendL1> InitSendList = new ObservableCollection<PacketSendL1>();

	public ObservableCollection<PacketSendL1> CycleSendList = new ObservableCollection<PacketSendL1>();

	public ObservableCollection<PacketRecvL1> RecvHexList = new ObservableCollection<PacketRecvL1>();

	public event GroupControlCreate GroupControlCreateEvent
	{
		add
		{
			GroupControlCreate expected; GroupControlCreate updated;
	// The loop combines the new handler with the delegate last read and publishes it only if the
	// field still holds that value. If another thread changed the field in between,
	// CompareExchange returns the newer delegate and the loop retries with it.
	GroupControlCreate handler = _GroupControlCreateEvent;
			do
			{
				expected = handler;
				updated = (GroupControlCreate)Delegate.Combine(expected, value);
				handler = Interlocked.CompareExchange(ref _GroupControlCreateEvent, updated, expected);
			}
			while (handler != expected);
		}
		remove
		{
			GroupControlCreate expected;
	// Same retry loop as add. Delegate.Remove returns the delegate unchanged when the handler is
	// not in it, so removing an unknown handler leaves the field unchanged.
	GroupControlCreate handler = _GroupControlCreateEvent;
			do
			{
				expected = handler;
				GroupControlCreate updated = (GroupControlCreate)Delegate.Remove(expected, value);
				handler = Interlocked.CompareExchange(ref _GroupControlCreateEvent, updated, expected);
			}
			while (handler != expected);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public PacketGroupL0()
	{
		InitSendList.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
		{
			using IEnumerator<PacketSendL1> enumerator = InitSendList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				PacketSendL1 current = enumerator.Current;
				// IndexOf returns the first match. For example, after removing A from [A,B,C], B
				// gets 0 and C gets 1; an instance listed twice gets its first index at both
				// positions.
				current.Number = InitSendList.IndexOf(current);
			}
			// Removed or replaced packets no longer in the list stop asking for rebuilds.
			if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (PacketSendL1 old in args.OldItems)
				{
					// The Contains check keeps the subscription while the same instance still
					// appears elsewhere in the list.
					if (!InitSendList.Contains(old)) old.ControlCreateEvent -= InitControlCreateChanged;
				}
			}
			// Only added or replacing items are subscribed, once each even when listed again. Reset
			// carries no NewItems, so enumerating it would fail.
			if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
			{
				IEnumerator newItemEnumerator = args.NewItems.GetEnumerator();
				try
				{
					while (newItemEnumerator.MoveNext())
					{
						((PacketSendL1)newItemEnumerator.Current).ControlCreateEvent -= InitControlCreateChanged;
						((PacketSendL1)newItemEnumerator.Current).ControlCreateEvent += InitControlCreateChanged;
					}
				}
				finally
				{
					(newItemEnumerator as IDisposable)?.Dispose();
				}
			}
			// Add, Move, Remove and Reset raise the Init panel event here; Replace does not.
			if ((args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Move || args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Reset) && _GroupControlCreateEvent != null)
			{
				_GroupControlCreateEvent(ControlPannel.Init);
			}
		};
		// Mirrors the Init handler, but subscribes CycleControlCreateChanged and raises
		// ControlPannel.Cycle.
		CycleSendList.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
		{
			using IEnumerator<PacketSendL1> enumerator = CycleSendList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				PacketSendL1 current = enumerator.Current;
				current.Number = CycleSendList.IndexOf(current);
			}
			if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (PacketSendL1 old in args.OldItems)
				{
					if (!CycleSendList.Contains(old)) old.ControlCreateEvent -= CycleControlCreateChanged;
				}
			}
			if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
			{
				IEnumerator newItemEnumerator = args.NewItems.GetEnumerator();
				try
				{
					while (newItemEnumerator.MoveNext())
					{
						((PacketSendL1)newItemEnumerator.Current).ControlCreateEvent -= CycleControlCreateChanged;
						((PacketSendL1)newItemEnumerator.Current).ControlCreateEvent += CycleControlCreateChanged;
					}
				}
				finally
				{
					(newItemEnumerator as IDisposable)?.Dispose();
				}
			}
			if ((args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Move || args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Reset) && _GroupControlCreateEvent != null)
			{
				_GroupControlCreateEvent(ControlPannel.Cycle);
			}
		};
		// Receive items are only renumbered; none of their events are subscribed and no group
		// event is raised.
		RecvHexList.CollectionChanged += delegate
		{
			using IEnumerator<PacketRecvL1> enumerator = RecvHexList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				PacketRecvL1 current = enumerator.Current;
				current.Number = RecvHexList.IndexOf(current);
			}
		};
	}

	/// <summary>
	/// Relays an Init list item's ControlCreateEvent to group subscribers, if any.
	/// </summary>
	private void InitControlCreateChanged()
	{
		if (_GroupControlCreateEvent != null)
		{
			_GroupControlCreateEvent(ControlPannel.Init);
		}
	}

	/// <summary>
	/// Relays a Cycle list item's ControlCreateEvent to group subscribers, if any.
	/// </summary>
	private void CycleControlCreateChanged()
	{
		if (_GroupControlCreateEvent != null)
		{
			_GroupControlCreateEvent(ControlPannel.Cycle);
		}
	}
}
