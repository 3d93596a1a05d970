/*
 * Sends one request to a device, blocks until two wait handles are signalled or time out, and then
 * reads receiveBuffer as the reply for the given device and message id. A lock on the window and
 * State.IsWaitingResponse allow only one exchange at a time, and the expected device and message
 * type go into State before SendCommand is called. After a successful CAN send, the frame is
 * rebuilt from the request payload and logged. For common messages, the reply is parsed into a
 * name list or a HardParam, or its status byte is checked. Disconnect, busy, waiting and timeout
 * results each show a message before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

public partial class MainWindow : System.Windows.Window
{
	/// <summary>
	/// param is the output object. GET_PNAMES uses it as a List&lt;string&gt; and GET_PARAM as a
	/// HardParam, and both fill it in place.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public unsafe MainWindow.SendResult SendRequest(object param, publicType.device_id_enum deviceId, byte messageId, byte[] payload, publicType.PacketGroupL0 group = null)
	{
		MainWindow.SendResult result = MainWindow.SendResult.RetNone;
		// Starts true so that the &= over both handles is false if either wait times out. It is
		// only read when sent is true.
		bool received = true;
		bool sent = false;
		lock (this)
		{
			if (!State.IsWaitingResponse)
			{
				// Both handles are reset before sending so that signals left from an earlier
				// exchange cannot satisfy this wait.
				waitHandles[0].Reset();
				waitHandles[1].Reset();
				// These are set before SendCommand, so State already names the expected device and
				// reply while the wait runs.
				State.IsWaitingResponse = true;
				State.WaitingDeviceType = deviceId;
				State.WaitingResponseType = messageId;
				result = SendCommand(deviceId, messageId, payload);
				if (result == MainWindow.SendResult.RetOK)
				{
					sent = true;
					foreach (EventWaitHandle handle in waitHandles)
					{
						// The handles are waited on in turn, each for up to 1500 ms, so the worst
						// case is about 3000 ms, and the lock is held the whole time.
						received &= handle.WaitOne(1500, false);
					}
				}
				// Cleared whether or not the send succeeded, so a failed send does not block later
				// requests.
				State.IsWaitingResponse = false;
			}
			else
			{
				result = MainWindow.SendResult.RetWaiting;
				State.IsWaitingResponse = false;
			}
		}

		// Reply handling runs only if the command went out. Otherwise result keeps the value set
		// inside the lock.
		if (sent)
		{
			if (!received)
			{
				result = MainWindow.SendResult.RetTimeout;
			}
			else
			{
				// For CAN sends, the log line describes the frame taken from the request payload,
				// not the reply.
				if (deviceId == publicType.device_id_enum.DEVICE_CAN)
				{
					string text = "";
					publicType.msg_outsend_struct frame = default(publicType.msg_outsend_struct);
					publicType.msgid_can_out_enum canMessage = (publicType.msgid_can_out_enum)messageId;
					if (canMessage == publicType.msgid_can_out_enum.MSG_CAN_SEND)
					{
						StructMarshal.BytesToStructure(receiveBuffer, typeof(publicType.msg_inresult_ack_struct));
						frame = (publicType.msg_outsend_struct)StructMarshal.BytesToStructure(payload, typeof(publicType.msg_outsend_struct));
						if (State.IsWrite2Log)
						{
							// frame.len bytes are copied out of the struct's fixed buffer into a
							// 64-byte array, so len must not exceed 64.
							byte[] data = new byte[64];
							Marshal.Copy((IntPtr)frame.data, data, 0, frame.len);
							text = ConcatStrings(text, Module.ek<string>(-538327563));
							if (State.ShowDetail)
							{
								// Detail mode adds the can_type and brs flags (each chosen by zero
								// or non-zero) and the data length.
								text = ConcatFour(text, Module.ek<string>(1081130611), (frame.can_type == 0) ? Module.ei<string>(-2140907198) : Module.ej<string>(981066559), Module.eg<string>(-1848971506));
								text = ConcatFour(text, Module.ej<string>(1213605683), (frame.brs == 0) ? Module.ei<string>(-2140907198) : Module.ej<string>(981066559), Module.eg<string>(-1848971506));
								text = ConcatFour(text, Module.ei<string>(-928337721), frame.len.ToString(), Module.ei<string>(-1387253371));
							}
							text = ConcatStrings(text, Module.ek<string>(2066418055));
							// id_type 0 formats the id as standard, and any other value formats it
							// as extended.
							text = ConcatStrings(text, Lengths.FormatTypeId((frame.id_type == 0) ? publicType.IDTypeDef.Standard : publicType.IDTypeDef.Extended, frame.id));
							text = ConcatStrings(text, Module.ek<string>(126631162));
							text = ConcatStrings(text, Module.eg<string>(1218617283));
							// A remote frame carries no data, so a fixed string is written in
							// place of hex bytes.
							if (frame.remote == 1)
							{
								text = ConcatStrings(text, Module.eh<string>(-1179360408));
							}
							else
							{
								// Only the first len bytes are hex-formatted, and one fixed
								// substring in the result is replaced.
								text = ConcatStrings(text, Lengths.ToHexString(data.Take(frame.len).ToArray()).Replace(Module.ei<string>(1472256958), Module.eh<string>(500310110)));
							}
							LogRx(text);
						}
					}
					else if (canMessage == publicType.msgid_can_out_enum.MSG_CAN_SENDN)
					{
						StructMarshal.BytesToStructure(receiveBuffer, typeof(publicType.msg_inresult_ack_struct));
						publicType.msg_outsendn_struct frameN = (publicType.msg_outsendn_struct)StructMarshal.BytesToStructure(payload, typeof(publicType.msg_outsendn_struct));
						if (State.IsWrite2Log)
						{
							byte[] data = new byte[64];
							Marshal.Copy((IntPtr)frameN.data, data, 0, frameN.len);
							text = ConcatStrings(text, Module.eg<string>(314805523));
							if (State.ShowDetail)
							{
								text = ConcatFour(text, Module.ek<string>(1081130611), (frameN.can_type == 0) ? Module.ek<string>(-45683841) : Module.eg<string>(1343356759), Module.eh<string>(795037727));
								text = ConcatFour(text, Module.eg<string>(-1923059301), (frameN.brs == 0) ? Module.ej<string>(-1610949327) : Module.eh<string>(210421858), Module.eh<string>(795037727));
								// When datasin is 1, detail mode reports a length of 8 instead of
								// frameN.len.
								if (frameN.datasin == 1)
								{
									text = ConcatFour(text, Module.ek<string>(-1911463876), 8.ToString(), Module.ei<string>(-1387253371));
								}
								else
								{
									text = ConcatFour(text, Module.eg<string>(-592179668), frameN.len.ToString(), Module.ei<string>(-1387253371));
								}
							}
							text = ConcatStrings(text, Module.ek<string>(2066418055));
							text = ConcatStrings(text, Lengths.FormatTypeId((frameN.id_type == 0) ? publicType.IDTypeDef.Standard : publicType.IDTypeDef.Extended, frameN.id));
							text = ConcatStrings(text, Module.eg<string>(-1848971506));
							text = ConcatStrings(text, Module.eh<string>(-547847866));
							// Hex data is printed only for frames that are neither remote nor
							// datasin. Each of those two cases gets its own fixed string.
							if (frameN.remote != 1)
							{
								if (frameN.datasin != 1)
								{
									text = ConcatStrings(text, Lengths.ToHexString(data.Take(frameN.len).ToArray()).Replace(Module.eg<string>(771533157), Module.ej<string>(1461104771)));
								}
								else
								{
									text = ConcatStrings(text, Module.eg<string>(613960489));
								}
							}
							else
							{
								text = ConcatStrings(text, Module.eg<string>(-414590747));
							}
							text = ConcatStrings(text, Module.ej<string>(399718749));
							LogRx(text);
						}
					}
				}
				else if (deviceId == publicType.device_id_enum.DEVICE_COMMON)
				{
					publicType.msgid_common_out_enum commonMessage = (publicType.msgid_common_out_enum)messageId;
					switch (commonMessage)
					{
					// Names are zero-terminated. For example, bytes 'A',0,'B','C',0 give "A" and
					// "BC". Bytes after the last zero are dropped, and two zeros in a row add an
					// empty string.
					case publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PNAMES:
					{
						// The names go into the caller's list when one is passed as param.
						List<string> names = (param as List<string>) ?? new List<string>();
						// start marks the first byte of the current name and moves past each
						// terminator.
						int start = 0;
						for (int index = 0; index < receiveBuffer.Length; index++)
						{
							if (receiveBuffer[index] == 0)
							{
								names.Add(GetTextEncoding().GetString(receiveBuffer.Skip(start).Take(index - start).ToArray()));
								start = index + 1;
							}
						}
						break;
					}
					case publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM:
						// param must be a HardParam here, or the cast throws.
						if (param != null)
						{
							publicType.HardParam hardParam = (publicType.HardParam)param;
							List<byte> bytes = receiveBuffer.ToList();
							int stage = 0;
							int size;
							// Each stage consumes its part from the front of the list. The loop
							// ends when the bytes run out or an error is recorded.
							while (bytes.Count != 0)
							{
								switch (stage)
								{
								case 0:
									// The first byte is a status flag. Zero marks the read as
									// failed, and any other value is consumed.
									if (bytes[0] == 0)
									{
										hardParam.ErrorType = publicType.ParamReadError.ParamReadFail;
									}
									else
									{
										stage = 1;
										bytes.RemoveAt(0);
									}
									break;
								case 1:
									size = Marshal.SizeOf(typeof(publicType.param_desc_struct));
									// The check is <= rather than <, so at least one byte must
									// follow the descriptor.
									if (bytes.Count <= size)
									{
										hardParam.ErrorType = publicType.ParamReadError.FixDescLenErr;
									}
									else
									{
										hardParam.ParamDesc = (publicType.param_desc_struct)StructMarshal.BytesToStructure(bytes.Take(size).ToArray(), typeof(publicType.param_desc_struct));
										bytes.RemoveRange(0, size);
										stage = 2;
									}
									break;
								case 2:
									// A content size of 0 consumes nothing and leaves ParamContent
									// as it was. A non-zero size also needs at least one byte
									// after the content.
									size = hardParam.ParamDesc.param_contentsize;
									if (bytes.Count <= size)
									{
										hardParam.ErrorType = publicType.ParamReadError.ParamContentLenErr;
									}
									else
									{
										if (size != 0)
										{
											hardParam.ParamContent = bytes.Take(size).ToArray();
											bytes.RemoveRange(0, size);
										}
										stage = 3;
									}
									break;
								case 3:
									size = hardParam.ParamDesc.param_namesize;
									// Unlike the earlier stages, >= lets the name end exactly at
									// the end of the buffer. One fixed string is then removed from
									// the decoded name.
									if (bytes.Count >= size)
									{
										hardParam.ParamName = GetTextEncoding().GetString(bytes.Take(size).ToArray()).Replace(Module.ej<string>(-71419029), "");
										bytes.RemoveRange(0, size);
										stage = 4;
									}
									else
									{
										hardParam.ErrorType = publicType.ParamReadError.ParamNameLenErr;
									}
									break;
								case 4:
									// A range address of zero means the reply carries no range
									// block.
									if (hardParam.ParamDesc.param_rangeaddr == 0u)
									{
										stage = 5;
									}
									else
									{
										hardParam.IsRange = true;
										size = Marshal.SizeOf(typeof(publicType.param_range_struct));
										if (bytes.Count >= size)
										{
											hardParam.Range = (publicType.param_range_struct)StructMarshal.BytesToStructure(bytes.Take(size).ToArray(), typeof(publicType.param_range_struct));
											bytes.RemoveRange(0, size);
											stage = 5;
										}
										else
										{
											hardParam.ErrorType = publicType.ParamReadError.ParamRangeLenErr;
										}
									}
									break;
								case 5:
									if (hardParam.ParamDesc.param_enumaddr != 0u)
									{
										hardParam.IsEnum = true;
										size = Marshal.SizeOf(typeof(publicType.param_enum_struct));
										if (bytes.Count <= size)
										{
											hardParam.ErrorType = publicType.ParamReadError.ParamEnumLenErr;
										}
										else
										{
											hardParam.EnumDesc = (publicType.param_enum_struct)StructMarshal.BytesToStructure(bytes.Take(size).ToArray(), typeof(publicType.param_enum_struct));
											bytes.RemoveRange(0, size);
											// enum_size must equal the bytes left after the enum
											// header exactly. Any extra or missing bytes are an
											// error.
											if (hardParam.EnumDesc.enum_size != bytes.Count)
											{
												hardParam.ErrorType = publicType.ParamReadError.ParamEnumLenErr;
											}
											else
											{
												hardParam.EnumList.Clear();
												// Each entry is a 4-byte value in BitConverter's
												// machine byte order followed by zero-terminated
												// text. For example, 01 00 00 00 'O' 'N' 00 consumes
												// 4 bytes and then 3, because size counts the
												// terminator.
												for (int enumIndex = 0; enumIndex < hardParam.EnumDesc.enum_cnt; enumIndex++)
												{
													size = 4;
													if (bytes.Count < size)
													{
														hardParam.ErrorType = publicType.ParamReadError.ParamEnumLenErr;
														break;
													}
													uint enumValue = BitConverter.ToUInt32(bytes.Take(size).ToArray(), 0);
													bytes.RemoveRange(0, size);
													size = bytes.IndexOf((byte)0) + 1;
													// IndexOf returns -1 when no terminator is left,
													// which makes size 0 and signals an error.
													if (size <= 0)
													{
														hardParam.ErrorType = publicType.ParamReadError.ParamEnumLenErr;
														break;
													}
													string enumText = GetTextEncoding().GetString(bytes.ToArray(), 0, size).Replace(Module.ek<string>(-48927195), "");
													bytes.RemoveRange(0, size);
													hardParam.EnumList.Add(new publicType.ParamEnumUnit { EnumVal = enumValue, EnumStr = enumText });
												}
												// Stage 6 is set even after an error break, but the
												// error check below ends the loop first.
												stage = 6;
											}
										}
									}
									else
									{
										stage = 6;
									}
									break;
								case 6:
									// Reaching stage 6 with bytes still left means the reply had
									// trailing data. If the bytes were consumed exactly, the loop
									// ends with no error.
									hardParam.ErrorType = publicType.ParamReadError.ParamEndLenErr;
									break;
								}
								// The first error stops parsing, so HardParam keeps only the
								// fields filled before it.
								if (hardParam.ErrorType != publicType.ParamReadError.NoError)
								{
									break;
								}
							}
						}
						break;
					case publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM:
						// A zero status byte logs a fixed message, and the result stays RetOK.
						if (receiveBuffer[0] == 0)
						{
							LogRx(Module.ej<string>(2044535378));
						}
						break;
					case publicType.msgid_common_out_enum.MSG_COMMON_OUT_REBOOT:
						if (receiveBuffer[0] == 0)
						{
							LogRx(Module.ek<string>(376196377));
						}
						break;
					}
				}
				// Any reply that arrives counts as RetOK, even if parsing recorded an error in the
				// HardParam.
				result = MainWindow.SendResult.RetOK;
			}
		}

		// Only these four results show a message. RetOK and any other result return silently.
		if (result == MainWindow.SendResult.RetDisconnect)
		{
			ShowMessage(Module.ei<string>(10518651));
		}
		else if (result == MainWindow.SendResult.RetBusy)
		{
			ShowMessage(Module.ei<string>(-300582376));
		}
		else if (result == MainWindow.SendResult.RetWaiting)
		{
			ShowMessage(Module.ei<string>(911987101));
		}
		else if (result == MainWindow.SendResult.RetTimeout)
		{
			ShowMessage(Module.eh<string>(-611794799));
		}
		return result;
	}
}
