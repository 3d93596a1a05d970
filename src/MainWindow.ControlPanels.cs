/*
 * Builds the start-up and cyclic control panels of the main window from the send lists of the
 * selected packet group, and sends the packet sender's frame when its button is clicked.
 * BuildControls first unhooks ProcessPacket from every existing child and clears their bindings,
 * then empties the panel and adds one control for each field whose CreateControl chooses a kind.
 * Each control's value is bound to the field's HexData through a converter, and its change or send
 * event is wired to ProcessPacket. The shared state it reads is State.GroupSelectIndex and
 * packetGroups, and a thin border marks any enabled message that got no control.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

public partial class MainWindow : Window
{
	/// <summary>
	/// Rebuilds the cyclic panel when panelKind is Cycle and the start-up panel for any other value, from
	/// the send list of the selected group. Each editable field of an enabled message gets its own
	/// control, and every control of that message holds the same Packet.
	/// </summary>
	private void BuildControls(publicType.ControlPannel panelKind)
	{
		// The panel and its send list are chosen together, so a panel is never filled from the
		// other side's list; any kind other than Cycle takes the start-up pair.
		WrapPanel panel;
		ObservableCollection<publicType.PacketSendL1> sendList;
		if (panelKind != publicType.ControlPannel.Cycle)
		{
			panel = this.InitButtonPanel;
			// GroupSelectIndex must be a valid index into packetGroups, or this indexing throws
			// before anything is cleared.
			sendList = this.packetGroups[this.State.GroupSelectIndex].InitSendList;
		}
		else
		{
			panel = this.CycleButtonPanel;
			sendList = this.packetGroups[this.State.GroupSelectIndex].CycleSendList;
		}
		// Old children are unhooked before removal, so controls taken off the panel no longer call
		// ProcessPacket or keep reading and writing the fields they were bound to.
		foreach (UIElement child in panel.Children)
		{
			// GetType is compared exactly, so a subclass of these controls, or a Border separator,
			// matches no branch and is only dropped by Clear below.
			Type elementType = child.GetType();
			if (elementType == typeof(TextFieldControl))
			{
				TextFieldControl textFieldControl = (TextFieldControl)child;
				textFieldControl.ValueChanged -= this.ProcessPacket;
				BindingOperations.ClearAllBindings(textFieldControl.ValueBox);
				BindingOperations.ClearAllBindings(textFieldControl.HeaderText);
			}
			else if (elementType == typeof(BitFlagsControl))
			{
				BitFlagsControl bitFlagsControl = (BitFlagsControl)child;
				bitFlagsControl.PacketSent -= this.ProcessPacket;
				BindingOperations.ClearAllBindings(bitFlagsControl.HeaderText);
				BindingOperations.ClearAllBindings(bitFlagsControl.ValueBox);
			}
			else if (elementType == typeof(ValueSliderControl))
			{
				ValueSliderControl valueSliderControl = (ValueSliderControl)child;
				valueSliderControl.ValueChanged -= this.ProcessPacket;
				BindingOperations.ClearAllBindings(valueSliderControl.ValueSlider);
				BindingOperations.ClearAllBindings(valueSliderControl.ValueLabel);
			}
			else if (elementType == typeof(PacketSenderView))
			{
				PacketSenderView packetSenderView = (PacketSenderView)child;
				packetSenderView.PacketSent -= this.ProcessPacket;
				BindingOperations.ClearAllBindings(packetSenderView.ValueNameBox);
				BindingOperations.ClearAllBindings(packetSenderView.HeaderText);
				BindingOperations.ClearAllBindings(packetSenderView.ValueBox);
			}
			else if (elementType == typeof(HexFieldEditor))
			{
				HexFieldEditor hexFieldEditor = (HexFieldEditor)child;
				hexFieldEditor.PacketNotified -= this.ProcessPacket;
				BindingOperations.ClearAllBindings(hexFieldEditor.BitList);
				BindingOperations.ClearAllBindings(hexFieldEditor.HeaderText);
			}
		}
		// Clearing comes after the loop because removing children while enumerating Children would
		// break the enumeration.
		panel.Children.Clear();
		for (int i = 0; i < sendList.Count; i++)
		{
			// A disabled message gets neither controls nor a separator, so it leaves no trace on
			// the panel.
			if (!sendList[i].Enable)
			{
				continue;
			}
			// FindResource throws if the key is absent, and the as cast yields null when the
			// resource is not a SolidColorBrush.
			SolidColorBrush solidColorBrush = Application.Current.FindResource("SecondaryBrush") as SolidColorBrush;
			// Records whether any field of this message produced a control, and so whether the
			// separator is added after the field loop.
			bool hasControl = false;
			for (int j = 0; j < sendList[i].hexFieldContent.Count; j++)
			{
				publicType.HexFieldContentL2 field = sendList[i].hexFieldContent[j];
				// Fields without a CreateControl, and those set to None, add nothing and leave
				// hasControl unchanged.
				if (field.CreateControl == null)
				{
					continue;
				}
				// Each case ends in continue, which moves on to the next field. The break under
				// None has the same effect, since nothing follows the switch inside the loop.
				switch (field.CreateControl.SelectItem)
				{
				case publicType.CreateControlTypeDef.None:
					break;
				case publicType.CreateControlTypeDef.Int:
				case publicType.CreateControlTypeDef.UInt:
				case publicType.CreateControlTypeDef.Float:
				case publicType.CreateControlTypeDef.Double:
				{
					ValueSliderControl valueSliderControl = new ValueSliderControl();
					valueSliderControl.ContainerBorder.Background = solidColorBrush;
					// Packet is the message object sendList[i] itself, which is how ProcessPacket
					// can tell from any of these controls which message changed.
					valueSliderControl.Packet = sendList[i];
					panel.Children.Add(valueSliderControl);
					hasControl = true;
					// With an Explicit trigger, slider moves are written back to HexData only when
					// the control calls UpdateSource. The converter receives the whole field as
					// its parameter, alongside HexData.
					valueSliderControl.ValueSlider.SetBinding(Slider.ValueProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new HexValueConverter(),
						ConverterParameter = field,
						Delay = 16,
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					});
					// Range and tick spacing come from field.CreateControl.Slider rather than from
					// the field, so they follow the slider settings and not the data.
					valueSliderControl.ValueSlider.SetBinding(Slider.MaximumProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderMax")
					});
					valueSliderControl.ValueSlider.SetBinding(Slider.MinimumProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderMin")
					});
					valueSliderControl.ValueSlider.SetBinding(Slider.TickFrequencyProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderTick")
					});
					// Every control's header shows the name given to its control.
					valueSliderControl.ValueLabel.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					// The handler is attached only after all bindings are set.
					valueSliderControl.ValueChanged += this.ProcessPacket;
					continue;
				}
				case publicType.CreateControlTypeDef.Checkbox:
				{
					// A Checkbox field is shown as a TextFieldControl, and the field's CntLimit is
					// passed to its constructor.
					TextFieldControl textFieldControl = new TextFieldControl(field.CntLimit);
					textFieldControl.ContentBorder.Background = solidColorBrush;
					textFieldControl.HeaderText.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					// With the PropertyChanged trigger, every edit in the text box writes back to
					// HexData straight away, and each write passes through the converter.
					textFieldControl.ValueBox.SetBinding(TextBox.TextProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new HexStringConverter(),
						ConverterParameter = field,
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
					});
					textFieldControl.ValueChanged += this.ProcessPacket;
					textFieldControl.Packet = sendList[i];
					panel.Children.Add(textFieldControl);
					hasControl = true;
					continue;
				}
				case publicType.CreateControlTypeDef.Radiobox:
				{
					// Radiobox fields use a BitFlagsControl with the same HexData text binding as
					// the text field, but it notifies through PacketSent instead of ValueChanged.
					BitFlagsControl bitFlagsControl = new BitFlagsControl(field.CntLimit);
					bitFlagsControl.ContentBorder.Background = solidColorBrush;
					bitFlagsControl.HeaderText.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					bitFlagsControl.ValueBox.SetBinding(TextBox.TextProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new HexStringConverter(),
						ConverterParameter = field,
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
					});
					bitFlagsControl.PacketSent += this.ProcessPacket;
					bitFlagsControl.Packet = sendList[i];
					panel.Children.Add(bitFlagsControl);
					hasControl = true;
					continue;
				}
				case publicType.CreateControlTypeDef.Switch:
				{
					// Switch fields use a HexFieldEditor, the only control here that also receives
					// the field itself in its constructor.
					HexFieldEditor hexFieldEditor = new HexFieldEditor(field, field.CntLimit);
					hexFieldEditor.RowBorder.Background = solidColorBrush;
					hexFieldEditor.Packet = sendList[i];
					hexFieldEditor.HeaderText.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					// The bit list is rebuilt from HexData, HasBigEndian and IsBigEndian together,
					// so a change to any one of them regenerates the switches.
					MultiBinding multiBinding = new MultiBinding();
					multiBinding.Converter = new HexBytesConverter2();
					multiBinding.Bindings.Add(new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData")
					});
					multiBinding.Bindings.Add(new Binding
					{
						Source = field,
						Path = new PropertyPath("HasBigEndian")
					});
					multiBinding.Bindings.Add(new Binding
					{
						Source = field,
						Path = new PropertyPath("IsBigEndian")
					});
					// The HexBytesConverter2 receives the three values in the order they were
					// added: HexData, HasBigEndian, IsBigEndian.
					hexFieldEditor.BitList.SetBinding(ItemsControl.ItemsSourceProperty, multiBinding);
					hexFieldEditor.PacketNotified += this.ProcessPacket;
					panel.Children.Add(hexFieldEditor);
					hasControl = true;
					// Bindings on BitList that give no Source resolve against the field, because
					// the field is set as its own DataContext.
					hexFieldEditor.BitList.DataContext = field;
					continue;
				}
				case publicType.CreateControlTypeDef.Enum:
				{
					// Enum fields use a PacketSenderView, which pairs a drop-down of named values
					// with a text box for the raw value.
					PacketSenderView packetSenderView = new PacketSenderView(field.CntLimit);
					packetSenderView.ContainerBorder.Background = solidColorBrush;
					packetSenderView.HeaderText.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					// Here the handler is attached before the bindings, unlike the slider cases;
					// both orders end with the same subscriptions.
					packetSenderView.PacketSent += this.ProcessPacket;
					// The drop-down items come from the VNEnum list and are never written back.
					packetSenderView.ValueNameBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("VNEnum"),
						Mode = BindingMode.OneWay
					});
					// HexStringConverter is the same converter used by the text-box fields above,
					// so raw values are edited the same way across control kinds.
					packetSenderView.ValueBox.SetBinding(TextBox.TextProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new HexStringConverter(),
						ConverterParameter = field,
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
					});
					// The text box and the drop-down selection are both bound two-way to the same
					// HexData, so picking an entry updates the text and typing a value moves the
					// selection.
					packetSenderView.ValueNameBox.SetBinding(Selector.SelectedValueProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new BytesToIntegerConverter(),
						ConverterParameter = field
					});
					// Packet is set after the bindings here, and every control of the message gets
					// the same sendList[i].
					packetSenderView.Packet = sendList[i];
					panel.Children.Add(packetSenderView);
					hasControl = true;
					continue;
				}
				case publicType.CreateControlTypeDef.BCD:
				{
					// Same slider control as the numeric types, but HexData passes through
					// BcdConverter, so slider positions map to BCD-coded bytes.
					ValueSliderControl bcdSliderControl = new ValueSliderControl();
					bcdSliderControl.ContainerBorder.Background = solidColorBrush;
					// The Packet is assigned and the control added to the panel before its
					// bindings are set, the reverse of most other cases, but the bindings still
					// apply once they are set.
					bcdSliderControl.Packet = sendList[i];
					panel.Children.Add(bcdSliderControl);
					bcdSliderControl.ValueSlider.SetBinding(Slider.ValueProperty, new Binding
					{
						Source = field,
						Path = new PropertyPath("HexData"),
						Mode = BindingMode.TwoWay,
						Converter = new BcdConverter(),
						ConverterParameter = field,
						Delay = 16,
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					});
					bcdSliderControl.ValueSlider.SetBinding(Slider.MaximumProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderMax")
					});
					bcdSliderControl.ValueSlider.SetBinding(Slider.MinimumProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderMin")
					});
					bcdSliderControl.ValueSlider.SetBinding(Slider.TickFrequencyProperty, new Binding
					{
						Source = field.CreateControl.Slider,
						Path = new PropertyPath("SliderTick")
					});
					bcdSliderControl.ValueLabel.SetBinding(TextBlock.TextProperty, new Binding
					{
						Source = field.CreateControl,
						Path = new PropertyPath("Name")
					});
					bcdSliderControl.ValueChanged += this.ProcessPacket;
					// hasControl is set here only after all bindings; the value seen after the
					// loop is the same.
					hasControl = true;
					continue;
				}
				}
			}
			// For example, an enabled message whose fields all have a null CreateControl or None
			// gets a 2 by 20 rounded border as a separator in place of controls.
			if (!hasControl)
			{
				Border border = new Border();
				border.Width = 2.0;
				border.Height = 20.0;
				border.CornerRadius = new CornerRadius(1.0);
				panel.Children.Add(border);
				// The brush is looked up again here rather than reused from solidColorBrush, so
				// the same missing-key or null-cast cases apply.
				border.Background = Application.Current.FindResource("SecondaryBrush") as SolidColorBrush;
			}
		}
	}

	/// <summary>
	/// The send button passes the current packet sender together with its own FD and BRS flags, so
	/// the frame goes out with the flags shown for it, and the last argument is null.
	/// </summary>
	private void OnSenderSendClick(object sender, RoutedEventArgs e)
	{
		this.SendCanPacket(this.State.PacketSender, this.State.PacketSender.FD, this.State.PacketSender.BRS, null);
	}
}
