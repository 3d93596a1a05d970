// Part of the WinUSBNet stand-in (see USBDevice.cs): the device's side of an IN pipe. It holds the
// data the stand-in adapter has queued and the reads the program has posted, and completes one read
// per transfer. Completions of one pipe run one after another on a pool thread, in the order the
// reads were posted.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MadWizard.WinUSBNet
{
	internal sealed class InEndpoint
	{
		// Queued data: each item is one reply, or one sub-packet of the stream.
		private readonly LinkedList<byte[]> items = new LinkedList<byte[]>();

		private readonly Queue<PendingRead> reads = new Queue<PendingRead>();

		// On the stream pipe a transfer carries as many queued sub-packets as fit, after a header
		// built by this function from the payload length; on the reply pipe it carries one reply.
		private readonly Func<int, byte[]> streamHeader;

		// Bytes at most held for a stream that is not read, as a device's FIFO would.
		private const int StreamLimit = 1 << 20;

		private int queuedBytes;

		private bool delivering;

		public InEndpoint(Func<int, byte[]> streamHeader)
		{
			this.streamHeader = streamHeader;
		}

		public void Enqueue(byte[] item)
		{
			lock (items)
			{
				if (streamHeader != null && queuedBytes + item.Length > StreamLimit)
				{
					return;
				}
				items.AddLast(item);
				queuedBytes += item.Length;
			}
			Deliver();
		}

		public void PostRead(byte[] buffer, int offset, int length, USBAsyncResult result)
		{
			lock (items)
			{
				reads.Enqueue(new PendingRead { Buffer = buffer, Offset = offset, Length = length, Result = result });
			}
			Deliver();
		}

		/// <summary>Ends every pending read with an error.</summary>
		public void AbortReads()
		{
			List<PendingRead> aborted;
			lock (items)
			{
				aborted = new List<PendingRead>(reads);
				reads.Clear();
			}
			foreach (PendingRead read in aborted)
			{
				PendingRead pending = read;
				ThreadPool.QueueUserWorkItem(delegate
				{
					pending.Result.Complete(0, new USBException("Transfer aborted."));
				});
			}
		}

		/// <summary>Drops the queued data (the device was closed).</summary>
		public void Clear()
		{
			lock (items)
			{
				items.Clear();
				queuedBytes = 0;
			}
		}

		private void Deliver()
		{
			lock (items)
			{
				if (delivering || reads.Count == 0 || items.Count == 0)
				{
					return;
				}
				delivering = true;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				while (true)
				{
					PendingRead read;
					byte[] transfer;
					lock (items)
					{
						if (reads.Count == 0 || items.Count == 0)
						{
							delivering = false;
							return;
						}
						read = reads.Dequeue();
						transfer = TakeTransfer(read.Length);
					}
					Buffer.BlockCopy(transfer, 0, read.Buffer, read.Offset, transfer.Length);
					read.Result.Complete(transfer.Length, null);
				}
			});
		}

		// Called with the lock held and at least one item queued.
		private byte[] TakeTransfer(int length)
		{
			List<byte> transfer = new List<byte>();
			int room = (streamHeader != null) ? length - streamHeader(0).Length : length;
			if (room <= 0)
			{
				return new byte[0];
			}
			do
			{
				byte[] item = items.First.Value;
				if (item.Length > room - transfer.Count)
				{
					if (transfer.Count == 0)
					{
						// An item larger than the read is split: the rest comes with the next read.
						byte[] rest = new byte[item.Length - room];
						Buffer.BlockCopy(item, room, rest, 0, rest.Length);
						items.First.Value = rest;
						queuedBytes -= room;
						transfer.AddRange(new ArraySegment<byte>(item, 0, room));
					}
					break;
				}
				items.RemoveFirst();
				queuedBytes -= item.Length;
				transfer.AddRange(item);
			}
			while (streamHeader != null && items.Count != 0);
			if (streamHeader != null)
			{
				transfer.InsertRange(0, streamHeader(transfer.Count));
			}
			return transfer.ToArray();
		}

		private sealed class PendingRead
		{
			public byte[] Buffer;

			public int Offset;

			public int Length;

			public USBAsyncResult Result;
		}
	}
}
