// Part of the WinUSBNet stand-in (see USBDevice.cs): a plain stand-in for the USB CAN / CAN-FD
// adapter, the one device GetDevices lists (VID 0xFFFF, PID 4), its bcdDevice the address it was
// last sent (0x0100 before that). It answers on bytes, in the layouts the program's wire structs
// (publicType) give:
// - pipe 0x02 takes requests: 0x4A, device id, direction 0, message id, u16 payload length (low byte
//   first), payload. Each request gets one reply on pipe 0x82 with the same header, direction 1.
// - Common device (0): GET_PARAM (1) answers status 1, the parameter descriptor, content, name;
//   SET_PARAM (2) stores the value (the bytes after the name) under its name; REBOOT (3) stops the
//   bus. It holds every parameter: one it has not been sent reads as four zero bytes.
// - CAN device (1): send (0) and cyclic send (3) are acknowledged with one result byte; bus start
//   (1) and stop (2), cycle stop (4) set its state.
// - While the bus is started, each frame the adapter sends comes back on pipe 0x83 as a received
//   frame: a transfer with header 0x4A, device 5, direction 1, message 255, u16 length, then
//   sub-packets 0xFF, type, body, CRC-8 (poly 0x07, init 0) over the sub-packet: 0xAA a received
//   frame, 0xB0 the count of frames sent, 0xAF the end of a cyclic send.
// - The activation parameter that the about window's verify step writes and reads back is
//   read-only here: writing it fails, and it always reads back as not set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace MadWizard.WinUSBNet
{
	internal sealed class StandInAdapter
	{
		public static readonly StandInAdapter Instance = new StandInAdapter();

		public const string DevicePath = @"\\?\usb#vid_ffff&pid_0004#standin0001#{00000000-0000-0000-0000-000000000000}";

		private const byte FixCode = 0x4A;

		private const byte DeviceCommon = 0;

		private const byte DeviceCan = 1;

		// The activation parameter of the verify step; the device never reports it as set.
		private const string ActivationName = "BINTRONIK";

		// The device address is set as 0x80, then the address (u16, low byte first).
		private const string AddressName = "\u0080";

		// Parameters by name; a name is kept as its bytes, one char per byte.
		private readonly Dictionary<string, byte[]> parameters = new Dictionary<string, byte[]>();

		private readonly List<byte> requestBytes = new List<byte>();

		private readonly Stopwatch busClock = new Stopwatch();

		private bool opened;

		private bool busStarted;

		// The cyclic send running, or null.
		private CycleJob cycle;

		private StandInAdapter()
		{
			Replies = new InEndpoint(null);
			Stream = new InEndpoint(StreamHeader);
		}

		public InEndpoint Replies { get; private set; }

		public InEndpoint Stream { get; private set; }

		public USBDeviceInfo CreateInfo()
		{
			byte[] address;
			lock (this)
			{
				return new USBDeviceInfo(DevicePath, 0xFFFF, 4, parameters.TryGetValue(AddressName, out address) ? BitConverter.ToUInt16(address, 0) : 0x0100);
			}
		}

		public void Open()
		{
			lock (this)
			{
				if (opened)
				{
					throw new USBException("The device is in use.");
				}
				opened = true;
				requestBytes.Clear();
			}
		}

		public void Close()
		{
			lock (this)
			{
				opened = false;
			}
			Replies.AbortReads();
			Stream.AbortReads();
			Replies.Clear();
			Stream.Clear();
		}

		/// <summary>Takes bytes written to pipe 0x02 and answers each complete request.</summary>
		public void Receive(byte[] data)
		{
			List<byte[]> replies = new List<byte[]>();
			lock (this)
			{
				requestBytes.AddRange(data);
				while (true)
				{
					// Bytes before a header code cannot start a request and are dropped.
					int start = requestBytes.IndexOf(FixCode);
					requestBytes.RemoveRange(0, (start < 0) ? requestBytes.Count : start);
					if (requestBytes.Count < 6)
					{
						break;
					}
					int length = requestBytes[4] | requestBytes[5] << 8;
					if (requestBytes.Count < 6 + length)
					{
						break;
					}
					byte deviceId = requestBytes[1];
					byte messageId = requestBytes[3];
					byte[] payload = requestBytes.GetRange(6, length).ToArray();
					requestBytes.RemoveRange(0, 6 + length);
					replies.Add(Frame(deviceId, messageId, Answer(deviceId, messageId, payload)));
				}
			}
			foreach (byte[] reply in replies)
			{
				Replies.Enqueue(reply);
			}
		}

		private static byte[] Frame(byte deviceId, byte messageId, byte[] payload)
		{
			byte[] frame = new byte[6 + payload.Length];
			frame[0] = FixCode;
			frame[1] = deviceId;
			frame[2] = 1;
			frame[3] = messageId;
			frame[4] = (byte)payload.Length;
			frame[5] = (byte)(payload.Length >> 8);
			Buffer.BlockCopy(payload, 0, frame, 6, payload.Length);
			return frame;
		}

		private static byte[] StreamHeader(int payloadLength)
		{
			return new byte[] { FixCode, 5, 1, 255, (byte)payloadLength, (byte)(payloadLength >> 8) };
		}

		// Called with the lock held.
		private byte[] Answer(byte deviceId, byte messageId, byte[] payload)
		{
			if (deviceId == DeviceCommon)
			{
				switch (messageId)
				{
				case 1:
					return GetParam(payload);
				case 2:
					return SetParam(payload);
				case 3:
					StopBus();
					return new byte[] { 1 };
				}
			}
			else if (deviceId == DeviceCan)
			{
				switch (messageId)
				{
				case 0:
					return SendFrame(payload);
				case 1:
					busStarted = true;
					busClock.Restart();
					return new byte[] { 1 };
				case 2:
					StopBus();
					return new byte[] { 1 };
				case 3:
					return StartCycle(payload);
				case 4:
					StopCycle();
					return new byte[] { 1 };
				}
			}
			return new byte[] { 0 };
		}

		private static string NameOf(byte[] bytes, int count)
		{
			return Encoding.Latin1.GetString(bytes, 0, count);
		}

		private byte[] GetParam(byte[] payload)
		{
			// The request is the name; zeros ending it are not part of it.
			int count = payload.Length;
			while (count > 0 && payload[count - 1] == 0)
			{
				count--;
			}
			string name = NameOf(payload, count);
			byte[] content;
			bool readOnly = name == ActivationName;
			if (readOnly)
			{
				content = new byte[] { 0 };
			}
			else if (!parameters.TryGetValue(name, out content))
			{
				content = new byte[4];
			}
			// Status, descriptor (type, read-only, content size, content unit size, name size, range
			// address, enum address: 16 bytes), content, name with its ending zero. No range or enum
			// block follows, so both addresses are 0.
			int nameSize = count + 1;
			List<byte> reply = new List<byte>();
			reply.Add(1);
			reply.Add(0);
			reply.Add((byte)(readOnly ? 1 : 0));
			reply.AddRange(BitConverter.GetBytes((ushort)content.Length));
			reply.AddRange(BitConverter.GetBytes((ushort)1));
			reply.AddRange(BitConverter.GetBytes((ushort)nameSize));
			reply.AddRange(BitConverter.GetBytes(0u));
			reply.AddRange(BitConverter.GetBytes(0u));
			reply.AddRange(content);
			reply.AddRange(new ArraySegment<byte>(payload, 0, count));
			reply.Add(0);
			return reply.ToArray();
		}

		private byte[] SetParam(byte[] payload)
		{
			// The value follows the name with no separator. A name the device already holds is
			// taken as the longest such prefix; otherwise the name is the leading run of letters,
			// digits and underscores.
			int nameLength = 0;
			List<string> known = new List<string>(parameters.Keys);
			known.Add(ActivationName);
			foreach (string name in known)
			{
				if (name.Length > nameLength && name.Length < payload.Length && NameOf(payload, name.Length) == name)
				{
					nameLength = name.Length;
				}
			}
			if (nameLength == 0)
			{
				while (nameLength < payload.Length && IsNameByte(payload[nameLength]))
				{
					nameLength++;
				}
				// A request that starts with no such run (the device address: 0x80, then the
				// address) names its parameter by its first byte.
				if (nameLength == 0)
				{
					nameLength = 1;
				}
			}
			if (nameLength >= payload.Length || NameOf(payload, nameLength) == ActivationName)
			{
				return new byte[] { 0 };
			}
			byte[] value = new byte[payload.Length - nameLength];
			Buffer.BlockCopy(payload, nameLength, value, 0, value.Length);
			parameters[NameOf(payload, nameLength)] = value;
			return new byte[] { 1 };
		}

		private static bool IsNameByte(byte b)
		{
			return (b >= (byte)'0' && b <= (byte)'9') || (b >= (byte)'A' && b <= (byte)'Z') || (b >= (byte)'a' && b <= (byte)'z') || b == (byte)'_';
		}

		private void StopBus()
		{
			StopCycle();
			busStarted = false;
			busClock.Reset();
		}

		// msg_outsend_struct: id (u32), id_type, can_type, remote, len (byte count), brs, data[64].
		private byte[] SendFrame(byte[] payload)
		{
			if (payload.Length < 9 || !busStarted)
			{
				return new byte[] { 0 };
			}
			byte[] data = new byte[Math.Min((int)payload[7], Math.Max(0, Math.Min(64, payload.Length - 9)))];
			Buffer.BlockCopy(payload, 9, data, 0, data.Length);
			Transmit(payload[4], BitConverter.ToUInt32(payload, 0), payload[5], payload[6], payload[8], data);
			Stream.Enqueue(SubPacket(0xB0, new byte[] { 1, 0 }));
			return new byte[] { 1 };
		}

		/// <summary>Queues a sent frame on the stream as a received frame (0xAA).</summary>
		private void Transmit(byte idType, uint id, byte canType, byte remote, byte brs, byte[] data)
		{
			// msg_inrecv_struct: can_type, remote, brs, id_type (one byte each), id (u32),
			// timestamp (u16, milliseconds since the bus started), len (size code). The data is
			// padded with zeros to the size the code stands for; a remote frame carries none.
			byte code = SizeCode(data.Length);
			List<byte> body = new List<byte>();
			body.Add((byte)(canType != 0 ? 1 : 0));
			body.Add((byte)(remote != 0 ? 1 : 0));
			body.Add((byte)(brs != 0 ? 1 : 0));
			body.Add((byte)(idType != 0 ? 1 : 0));
			body.AddRange(BitConverter.GetBytes(id));
			body.AddRange(BitConverter.GetBytes((ushort)busClock.ElapsedMilliseconds));
			body.Add(code);
			if (remote == 0)
			{
				body.AddRange(data);
				body.AddRange(new byte[CodeSize(code) - data.Length]);
			}
			Stream.Enqueue(SubPacket(0xAA, body.ToArray()));
		}

		private static readonly int[] codeSizes = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 12, 16, 20, 24, 32, 48, 64 };

		private static byte SizeCode(int count)
		{
			byte code = 0;
			while (codeSizes[code] < count)
			{
				code++;
			}
			return code;
		}

		private static int CodeSize(byte code)
		{
			return codeSizes[code];
		}

		private static byte[] SubPacket(byte type, byte[] body)
		{
			byte[] packet = new byte[body.Length + 3];
			packet[0] = 0xFF;
			packet[1] = type;
			Buffer.BlockCopy(body, 0, packet, 2, body.Length);
			packet[packet.Length - 1] = Crc8(packet, packet.Length - 1);
			return packet;
		}

		// CRC-8, polynomial 0x07, initial value 0, no reflection, no final XOR.
		private static byte Crc8(byte[] data, int count)
		{
			byte crc = 0;
			for (int i = 0; i < count; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (byte)(((crc & 0x80) != 0) ? (crc << 1) ^ 0x07 : crc << 1);
				}
			}
			return crc;
		}

		// msg_outsendn_struct: delay (u32, microseconds), datasin, datainc, cnts (u32, 0 = without
		// end), idinc, id_type, id (u32), can_type, remote, len, brs, data[64].
		private byte[] StartCycle(byte[] payload)
		{
			if (payload.Length < 20 || !busStarted)
			{
				return new byte[] { 0 };
			}
			CycleJob job = new CycleJob();
			job.Delay = BitConverter.ToUInt32(payload, 0);
			job.DataSin = payload[4] != 0;
			job.DataInc = payload[5] != 0;
			job.Count = BitConverter.ToUInt32(payload, 6);
			job.IdInc = payload[10] != 0;
			job.IdType = payload[11];
			job.Id = BitConverter.ToUInt32(payload, 12);
			job.CanType = payload[16];
			job.Remote = payload[17];
			job.Brs = payload[19];
			job.Data = new byte[Math.Min((int)payload[18], Math.Max(0, Math.Min(64, payload.Length - 20)))];
			Buffer.BlockCopy(payload, 20, job.Data, 0, job.Data.Length);
			if (cycle != null)
			{
				// A new cyclic send replaces the running one, which ends without an end report.
				cycle.Replaced = true;
			}
			cycle = job;
			Thread thread = new Thread(RunCycle);
			thread.IsBackground = true;
			thread.Start(job);
			return new byte[] { 1 };
		}

		// Called with the lock held: the running cyclic send ends at its next step.
		private void StopCycle()
		{
			cycle = null;
		}

		/// <summary>
		/// Sends the frame every Delay microseconds, Count times (0: until stopped), counting the ID
		/// up (idinc) and the data up as a little-endian number (datainc); with datasin the data is
		/// 8 bytes, a double holding the sine of the step (100 steps a period). The end is reported
		/// with 0xAF.
		/// </summary>
		private void RunCycle(object state)
		{
			CycleJob job = (CycleJob)state;
			Stopwatch clock = Stopwatch.StartNew();
			uint sent = 0;
			while (true)
			{
				Thread.Sleep(10);
				lock (this)
				{
					if (job != cycle || !busStarted)
					{
						break;
					}
					// The frames due by now, at most 100 per step (about what a busy bus carries).
					long due = (job.Delay == 0) ? sent + 100 : clock.ElapsedTicks * 1000000 / Stopwatch.Frequency / job.Delay + 1;
					int batch = 0;
					while (sent < due && batch < 100 && (job.Count == 0 || sent < job.Count))
					{
						byte[] data = job.Data;
						if (job.DataSin)
						{
							data = BitConverter.GetBytes(Math.Sin(2 * Math.PI * sent / 100));
						}
						Transmit(job.IdType, job.Id, job.CanType, job.Remote, job.Brs, data);
						sent++;
						batch++;
						if (job.IdInc)
						{
							job.Id = (job.Id + 1) & ((job.IdType != 0) ? 0x1FFFFFFFu : 0x7FFu);
						}
						if (job.DataInc)
						{
							for (int i = 0; i < job.Data.Length && ++job.Data[i] == 0; i++)
							{
							}
						}
					}
					if (batch != 0)
					{
						Stream.Enqueue(SubPacket(0xB0, BitConverter.GetBytes((ushort)batch)));
					}
					if (job.Count != 0 && sent >= job.Count)
					{
						cycle = null;
						break;
					}
				}
			}
			if (!job.Replaced)
			{
				Stream.Enqueue(SubPacket(0xAF, new byte[0]));
			}
		}

		private sealed class CycleJob
		{
			public uint Delay;

			public bool DataSin;

			public bool DataInc;

			public uint Count;

			public bool IdInc;

			public byte IdType;

			public uint Id;

			public byte CanType;

			public byte Remote;

			public byte Brs;

			public byte[] Data;

			public bool Replaced;
		}
	}
}
