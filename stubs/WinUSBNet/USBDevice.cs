// Stands in for WinUSBNet (namespace MadWizard.WinUSBNet): finding WinUSB devices, opening one, and
// bulk transfers on its pipes. The only device it finds is the stand-in adapter (StandInAdapter.cs);
// transfers go to and come from that stand-in. Completion callbacks run on thread-pool threads, one
// BeginRead completing per transfer.
using System;
using System.Threading;

namespace MadWizard.WinUSBNet
{
	/// <summary>A failed USB operation.</summary>
	internal class USBException : Exception
	{
		public USBException(string message)
			: base(message)
		{
		}
	}

	/// <summary>A device found by GetDevices, before it is opened.</summary>
	public class USBDeviceInfo
	{
		internal USBDeviceInfo(string devicePath, int vid, int pid, int bcdDevice)
		{
			DevicePath = devicePath;
			VID = vid;
			PID = pid;
			BcdDevice = bcdDevice;
		}

		public string DevicePath { get; private set; }

		public int VID { get; private set; }

		public int PID { get; private set; }

		/// <summary>The device's release number (bcdDevice of its USB descriptor).</summary>
		public int BcdDevice { get; private set; }
	}

	public class USBDeviceDescriptor
	{
		internal USBDeviceDescriptor(string pathName)
		{
			PathName = pathName;
		}

		/// <summary>The device path the device was opened with.</summary>
		public string PathName { get; private set; }
	}

	/// <summary>An opened device. Only one USBDevice can hold a device at a time.</summary>
	public class USBDevice : IDisposable
	{
		private readonly StandInAdapter adapter;

		/// <summary>
		/// Lists the attached devices of a device interface GUID. The stand-in adapter is listed
		/// whatever the GUID: the program's GUID is a hidden string that is not decoded here.
		/// </summary>
		public static USBDeviceInfo[] GetDevices(string guid)
		{
			return new USBDeviceInfo[] { StandInAdapter.Instance.CreateInfo() };
		}

		public USBDevice(USBDeviceInfo deviceInfo)
		{
			if (deviceInfo == null || !string.Equals(deviceInfo.DevicePath, StandInAdapter.DevicePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new USBException("No device at this path.");
			}
			adapter = StandInAdapter.Instance;
			adapter.Open();
			Descriptor = new USBDeviceDescriptor(deviceInfo.DevicePath);
			USBPipe[] pipes = new USBPipe[]
			{
				new USBPipe(this, 0x02, null),
				new USBPipe(this, 0x82, adapter.Replies),
				new USBPipe(this, 0x83, adapter.Stream)
			};
			Interfaces = new USBInterfaceCollection(new USBInterface[] { new USBInterface(new USBPipeCollection(pipes)) });
		}

		public USBDeviceDescriptor Descriptor { get; private set; }

		public USBInterfaceCollection Interfaces { get; private set; }

		internal bool IsDisposed { get; private set; }

		internal StandInAdapter Adapter
		{
			get { return adapter; }
		}

		/// <summary>Closes the device; transfers still pending end with an error.</summary>
		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			IsDisposed = true;
			adapter.Close();
		}
	}

	public class USBInterfaceCollection
	{
		private readonly USBInterface[] interfaces;

		internal USBInterfaceCollection(USBInterface[] interfaces)
		{
			this.interfaces = interfaces;
		}

		public USBInterface this[int index]
		{
			get { return interfaces[index]; }
		}
	}

	public class USBInterface
	{
		internal USBInterface(USBPipeCollection pipes)
		{
			Pipes = pipes;
		}

		public USBPipeCollection Pipes { get; private set; }
	}

	/// <summary>The pipes of an interface, by endpoint address.</summary>
	public class USBPipeCollection
	{
		private readonly USBPipe[] pipes;

		internal USBPipeCollection(USBPipe[] pipes)
		{
			this.pipes = pipes;
		}

		public USBPipe this[byte address]
		{
			get
			{
				foreach (USBPipe pipe in pipes)
				{
					if (pipe.Address == address)
					{
						return pipe;
					}
				}
				throw new IndexOutOfRangeException("No pipe with address " + address + ".");
			}
		}
	}

	/// <summary>A bulk pipe: addresses with bit 7 set are IN (device to host), the others OUT.</summary>
	public class USBPipe
	{
		private readonly USBDevice device;

		// The stand-in's side of an IN pipe; null for the OUT pipe.
		private readonly InEndpoint endpoint;

		internal USBPipe(USBDevice device, byte address, InEndpoint endpoint)
		{
			this.device = device;
			this.endpoint = endpoint;
			Address = address;
		}

		internal byte Address { get; private set; }

		public int MaximumPacketSize
		{
			get { return 64; }
		}

		private bool IsIn
		{
			get { return (Address & 0x80) != 0; }
		}

		public IAsyncResult BeginRead(byte[] buffer, int offset, int length, AsyncCallback userCallback, object stateObject)
		{
			CheckTransfer(buffer, offset, length, true);
			USBAsyncResult result = new USBAsyncResult(userCallback, stateObject);
			endpoint.PostRead(buffer, offset, length, result);
			return result;
		}

		public IAsyncResult BeginWrite(byte[] buffer, int offset, int length, AsyncCallback userCallback, object stateObject)
		{
			CheckTransfer(buffer, offset, length, false);
			byte[] data = new byte[length];
			Buffer.BlockCopy(buffer, offset, data, 0, length);
			// The stand-in takes the bytes at once, in the order they are written; the completion
			// is reported on a pool thread.
			device.Adapter.Receive(data);
			USBAsyncResult result = new USBAsyncResult(userCallback, stateObject);
			ThreadPool.QueueUserWorkItem(delegate
			{
				result.Complete(length, null);
			});
			return result;
		}

		public void Write(byte[] buffer)
		{
			CheckTransfer(buffer, 0, buffer.Length, false);
			device.Adapter.Receive((byte[])buffer.Clone());
		}

		/// <summary>Ends the pipe's pending transfers with an error.</summary>
		public void Abort()
		{
			if (device.IsDisposed)
			{
				throw new ObjectDisposedException("USBDevice");
			}
			if (endpoint != null)
			{
				endpoint.AbortReads();
			}
		}

		private void CheckTransfer(byte[] buffer, int offset, int length, bool read)
		{
			if (device.IsDisposed)
			{
				throw new ObjectDisposedException("USBDevice");
			}
			if (read != IsIn)
			{
				throw new USBException(read ? "Cannot read from an OUT pipe." : "Cannot write to an IN pipe.");
			}
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (offset < 0 || length < 0 || offset + length > buffer.Length)
			{
				throw new ArgumentOutOfRangeException("length");
			}
		}
	}

	/// <summary>The state of a BeginRead or BeginWrite.</summary>
	public class USBAsyncResult : IAsyncResult
	{
		private readonly AsyncCallback callback;

		private readonly ManualResetEvent waitHandle = new ManualResetEvent(false);

		internal USBAsyncResult(AsyncCallback callback, object state)
		{
			this.callback = callback;
			AsyncState = state;
		}

		public object AsyncState { get; private set; }

		public WaitHandle AsyncWaitHandle
		{
			get { return waitHandle; }
		}

		public bool CompletedSynchronously
		{
			get { return false; }
		}

		public bool IsCompleted { get; private set; }

		/// <summary>The exception that ended the transfer, or null when it succeeded.</summary>
		public Exception Error { get; private set; }

		public int BytesTransferred { get; private set; }

		internal void Complete(int bytesTransferred, Exception error)
		{
			BytesTransferred = bytesTransferred;
			Error = error;
			IsCompleted = true;
			waitHandle.Set();
			if (callback != null)
			{
				callback(this);
			}
		}
	}

	public enum USBEventType
	{
		DeviceArrival,
		DeviceRemoval
	}

	public class USBEvent : EventArgs
	{
		public USBEventType Type { get; private set; }

		public string DevicePath { get; private set; }
	}

	public delegate void USBEventHandler(object sender, USBEvent e);

	/// <summary>
	/// Reports devices of an interface GUID being attached and removed. The stand-in adapter is
	/// attached for the whole run, so neither event comes.
	/// </summary>
	public class USBNotifier
	{
		public USBNotifier(string guid)
		{
		}

#pragma warning disable 0067
		public event USBEventHandler Arrival;

		public event USBEventHandler Removal;
#pragma warning restore 0067
	}
}
