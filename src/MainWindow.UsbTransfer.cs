public partial class MainWindow : System.Windows.Window
{
	/// <summary>
	/// Builds the frame as: header byte, device id, a zero byte, message id, the payload length as
	/// two bytes with the low byte first, then the payload. A null payload gives a length of zero,
	/// and a 300-byte payload gives length bytes 0x2C then 0x01. The frame is built before the
	/// state checks, so a disconnected or busy state simply discards it.
	/// </summary>
	private SendResult SendCommand(publicType.device_id_enum deviceId, byte msgId, byte[] payload)
	{
		SendResult result = SendResult.RetOK;
		System.Collections.Generic.List<byte> packet = new System.Collections.Generic.List<byte>();
		packet.Add(FrameHeader);
		packet.Add((byte)deviceId);
		packet.Add(0);
		packet.Add(msgId);
		if (payload != null)
		{
			packet.Add((byte)payload.Length);
			packet.Add((byte)(payload.Length >> 8));
			packet.AddRange(payload);
		}
		else
		{
			packet.Add(0);
			packet.Add(0);
		}
		if (!State.OpenStatus)
		{
			return SendResult.RetDisconnect;
		}
		if (!State.EP2WritePrepare)
		{
			return SendResult.RetBusy;
		}
		// Clearing this allows only one write in flight. A later call returns RetBusy until
		// OnWriteCompleted sets the flag again.
		State.EP2WritePrepare = false;
		try
		{
			// Posts the endpoint 2 read before the write is sent, so a reply that comes right
			// after the write already has a pending read.
			StartReading(UsbEndpoint.UsbEp2);
			usbDevice.Interfaces[0].Pipes[2].BeginWrite(packet.ToArray(), 0, packet.Count, new System.AsyncCallback(OnWriteCompleted), null);
		}
		catch
		{
			result = SendResult.RetDisconnect;
		}
		return result;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnWriteCompleted(System.IAsyncResult asyncResult)
	{
		MadWizard.WinUSBNet.USBAsyncResult usbResult = asyncResult as MadWizard.WinUSBNet.USBAsyncResult;
		if (usbResult.Error != null)
		{
			Placeholder();
			return;
		}
		if (!usbResult.IsCompleted)
		{
			return;
		}
		// A transfer that is an exact multiple of the pipe's maximum packet size is followed by a
		// zero-length write, the usual USB way to mark the end of a transfer. For example, with
		// 64-byte packets, a 128-byte write gets one.
		if (usbResult.BytesTransferred % usbDevice.Interfaces[0].Pipes[2].MaximumPacketSize == 0 && usbResult.BytesTransferred != 0)
		{
			try
			{
				usbDevice.Interfaces[0].Pipes[2].Write(new byte[0]);
			}
			catch
			{
				ShowPrompt(Module.eg<string>(-861674873), Module.ek<string>(-1138466944));
			}
		}
		// Re-arms SendCommand and wakes whatever waits on waitHandles[1].
		State.EP2WritePrepare = true;
		waitHandles[1].Set();
	}

	private void OnReadCompleted(System.IAsyncResult asyncResult)
	{
		MadWizard.WinUSBNet.USBAsyncResult usbResult = asyncResult as MadWizard.WinUSBNet.USBAsyncResult;
		if (usbResult.Error != null)
		{
			Placeholder();
			return;
		}
		if (usbResult.IsCompleted)
		{
			ParseResponse(usbResult.BytesTransferred);
		}
	}

	private void ParseResponse(int length)
	{
		byte[] buffer = State.MediumDataBuffer;
		if (length < 6)
		{
			return;
		}
		publicType.msg_struct header = (publicType.msg_struct)StructMarshal.BytesToStructure(buffer, typeof(publicType.msg_struct));
		// A frame is kept only if its declared payload length plus the 6 header bytes equals the
		// bytes received. For example, 10 bytes received requires payload_len 4.
		if (header.fix_code != FrameHeader || header.trasc_dir != 1 || header.payload_len + 6 != length)
		{
			return;
		}
		// Frames that do not match the awaited device and message id are dropped.
		if (State.IsWaitingResponse && State.WaitingDeviceType == (publicType.device_id_enum)header.device_id && header.msg_id == State.WaitingResponseType)
		{
			receiveBuffer = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(buffer, 6), header.payload_len));
			waitHandles[0].Set();
		}
	}

	private void OnInterruptCompleted(System.IAsyncResult asyncResult)
	{
		MadWizard.WinUSBNet.USBAsyncResult usbResult = asyncResult as MadWizard.WinUSBNet.USBAsyncResult;
		if (usbResult.Error != null)
		{
			Placeholder();
			return;
		}
		if (usbResult.IsCompleted)
		{
			try
			{
				// The flag flips before the next endpoint 3 read is posted, and ReceiveFrame
				// chooses its buffer from the flipped value.
				State.IsConnected = !State.IsConnected;
				StartReading(UsbEndpoint.UsbEp3);
			}
			catch
			{
			}
			ReceiveFrame(usbResult.BytesTransferred);
		}
	}

	private void ReceiveFrame(int length)
	{
		byte[] buffer = State.IsConnected ? State.RxDataBuffer : State.TxDataBuffer;
		if (length < 6)
		{
			return;
		}
		publicType.msg_struct header = (publicType.msg_struct)StructMarshal.BytesToStructure(buffer, typeof(publicType.msg_struct));
		if (header.fix_code != FrameHeader || header.trasc_dir != 1 || header.payload_len + 6 != length)
		{
			return;
		}
		// Only frames with device id 5 and message id 255 are queued.
		if (header.device_id != 5 || header.msg_id != 255)
		{
			return;
		}
		lock (receiveQueue)
		{
			for (int i = 6; i < header.payload_len + 6; i++)
			{
				receiveQueue.Enqueue(buffer[i]);
			}
		}
		receiveDoneEvent.Set();
	}

	private void ResetFrameState()
	{
		byteList.Clear();
		frameFlag = 0;
		frameIndex = 0;
	}

	private byte DecodeSizeCode(byte code)
	{
		// Only the low nibble counts. Values 0 to 8 are returned unchanged, and 9 to 15 map to 12
		// to 64. For example, 0x2B gives 11, which returns 20.
		code &= 0xF;
		switch (code)
		{
		case 9:
			return 12;
		case 10:
			return 16;
		case 11:
			return 20;
		case 12:
			return 24;
		case 13:
			return 32;
		case 14:
			return 48;
		case 15:
			return 64;
		default:
			return code;
		}
	}
}
