/*
 * Edits one hardware parameter by showing one of three controls, picked from the parameter's type:
 * a checkbox for booleans, a combo box for enums, or a value editor for everything else. Assigning
 * Param fills the chosen control from the parameter's content bytes and attaches that control's
 * change handler. Each handler turns the control's state back into bytes and raises ParamChanged
 * with the parameter's name. A parameter whose ErrorType is not NoError is stored, but the
 * controls and handlers stay as they were.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using publicType;

public partial class ParamEditorView : UserControl
{
    private HardParam param;

    private ConfigValueType paramKind;

    public delegate void ParamChangedHandler(ParamEditorView sender, string name, byte[] content);

    public HardParam Param
    {
        get
        {
            return param;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            if (value != null)
            {
                param = value;
                // An errored parameter is still kept in param, so later handler calls use its name
                // and descriptor.
                if (value.ErrorType != ParamReadError.NoError)
                {
                    return;
                }

                ParamKind = (ConfigValueType)value.ParamDesc.param_type;

                // A zero unit size skips the division and keeps the previous ElementCount; for
                // example, a content size of 8 with a unit size of 2 gives 4 elements.
                if (value.ParamDesc.param_contentunitsize != 0)
                {
                    ElementCount = value.ParamDesc.param_contentsize / value.ParamDesc.param_contentunitsize;
                }

                NameLabel.Content = value.ParamName.Replace("-nullPerson", "");
                IsEnabled = !Convert.ToBoolean(value.ParamDesc.param_isreadonly);
                // Removing a handler that is not attached does nothing, so detaching all three is
                // harmless on the first assignment and stops handlers from stacking on later ones.
                editor.ValueBox.LostFocus -= OnValueLostFocus;
                BoolCheckBox.Click -= OnBoolClick;
                EnumComboBox.SelectionChanged -= OnEnumSelectionChanged;

                if (ParamKind == ConfigValueType.TYPE_BOOL)
                {
                    // Only the first content byte is read, and any nonzero value shows as checked.
                    BoolCheckBox.IsChecked = BitConverter.ToBoolean(value.ParamContent, 0);

                    BoolCheckBox.Click += OnBoolClick;
                    return;
                }

                if (ParamKind != ConfigValueType.TYPE_ENUM)
                {
                    editor.UnitLength = value.ParamDesc.param_contentunitsize;
                    editor.Data = value.ParamContent;
                    editor.ValueBox.LostFocus += OnValueLostFocus;
                    return;
                }

                EnumComboBox.ItemsSource = value.EnumList;
                EnumComboBox.DisplayMemberPath = "EnumStr";
                EnumComboBox.SelectedValuePath = "EnumVal";

                // Four zero bytes are appended so that content shorter than four bytes can still
                // be read as a uint; for example, a one-byte 0x02 becomes 02 00 00 00, which reads
                // as 2. Longer content uses only its first four bytes.
                EnumComboBox.SelectedValue = BitConverter.ToUInt32(value.ParamContent.Concat(new byte[4]).ToArray(), 0);

                EnumComboBox.SelectionChanged += OnEnumSelectionChanged;
            }
        }
    }

    public ConfigValueType ParamKind
    {
        get
        {
            return paramKind;
        }
        set
        {
            paramKind = value;
            // The boolean case returns before editor.Kind and RefreshHeight, so a boolean keeps
            // whatever height it had before.
            switch (value)
            {
                case ConfigValueType.TYPE_ENUM:
                    BoolCheckBox.Visibility = Visibility.Collapsed;
                    editor.Visibility = Visibility.Collapsed;
                    EnumComboBox.Visibility = Visibility.Visible;
                    break;
                case ConfigValueType.TYPE_BOOL:
                    EnumComboBox.Visibility = Visibility.Collapsed;
                    editor.Visibility = Visibility.Collapsed;
                    BoolCheckBox.Visibility = Visibility.Visible;
                    return;
                default:
                    EnumComboBox.Visibility = Visibility.Collapsed;
                    BoolCheckBox.Visibility = Visibility.Collapsed;
                    editor.Visibility = Visibility.Visible;
                    break;
            }

            // The cast maps by numeric value, so it relies on both enums sharing their numbering.
            editor.Kind = (ParamValueKind)value;
            RefreshHeight();
        }
    }

    public int ElementCount
    {
        get
        {
            return editor.Columns;
        }
        set
        {
            editor.Columns = value;
            RefreshHeight();
        }
    }

    /// <summary>
    /// Strings and multi-element values get the 88-unit layout, while a single scalar gets 26.
    /// </summary>
    private void RefreshHeight()
    {
        if (ParamKind == ConfigValueType.TYPE_STRING)
        {
            Height = 88.0;
            return;
        }

        if (ElementCount > 1)
        {
            Height = 88.0;
            return;
        }

        Height = 26.0;
    }

    public event ParamChangedHandler ParamChanged;

    public ParamEditorView()
    {
        InitializeComponent();
    }

    private void OnEnumSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ParamChanged != null)
        {
            if (EnumComboBox.SelectedIndex < 0)
            {
                return;
            }

            byte[] content = new byte[param.ParamDesc.param_contentsize];
            for (int i = 0; i < content.Length; i++)
            {
                content[i] = 0;
            }

            // The uint value is copied little-end first and cut to the content size; for example,
            // 5 in a 2-byte parameter becomes 05 00, and in an 8-byte parameter the four bytes
            // after 05 00 00 00 stay zero.
            byte[] valueBytes = BitConverter.GetBytes((uint)EnumComboBox.SelectedValue);

            for (int i = 0; i < content.Length; i++)
            {
                if (i >= valueBytes.Length)
                {
                    break;
                }

                content[i] = valueBytes[i];
            }

            ParamChanged(this, param.ParamName, content);
        }
    }

    private void OnBoolClick(object sender, RoutedEventArgs e)
    {
        if (ParamChanged != null)
        {
            // The boolean is encoded as 1 in the first byte, with every other byte zero.
            byte[] content = new byte[param.ParamDesc.param_contentsize];
            if (BoolCheckBox.IsChecked ?? false)
            {
                content[0] = 1;
            }

            ParamChanged(this, param.ParamName, content);
        }
    }

    private void OnValueLostFocus(object sender, RoutedEventArgs e)
    {
        if (ParamChanged != null)
        {
            // The editor's current Data is sent on every focus loss, whether or not the value
            // changed.
            ParamChanged(this, param.ParamName, editor.Data);
        }
    }
}
