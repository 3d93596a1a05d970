/*
 * WPF value converters that turn bound values into display text and, in some cases, back.
 * PageValueConverter takes an enabled flag, a text reading and an optional NCalc formula, and
 * shows either the formula's numeric result or the parsed reading. The equality, integer,
 * filter-mode and unsigned converters each map a single bound value. Every ConvertBack here
 * returns a clamped value, the converter parameter, or Binding.DoNothing, which leaves the source
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NCalc;
using publicType;

public class PageValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// The value array must hold a bool, a string and a string in that order; a wrong type at
        /// any index throws from the casts instead of returning empty text.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            bool enabled = (bool)value[0];
            string text = (string)value[1];
            string formula = (string)value[2];
            if (!enabled)
                return "";

            if (string.IsNullOrEmpty(text))
                return "";

            if (string.IsNullOrWhiteSpace(text))
                return "";

            text = text.Trim();
            double reading = 0;
            try
            {
                reading = System.Convert.ToDouble(text);
            }
            catch
            {
                return "";
            }
            // A blank or missing formula skips evaluation, and the raw reading is formatted at the
            // end.
            if (!string.IsNullOrWhiteSpace(formula))
            {
                try
                {
                    // IgnoreCase lets parameter and function names in the formula match regardless
                    // of case.
                    var expr = new Expression(formula, EvaluateOptions.IgnoreCase);
                    expr.Parameters[Module.ej<string>(383622956)] = reading;
                    if (!expr.HasErrors())
                    {
                        object result = expr.Evaluate();
                        // A non-numeric result, such as a boolean from a comparison, falls through
                        // to the raw reading; a NaN or infinite result is shown as 0.
                        if (Lengths.IsNumericType(result))
                        {
                            double evaluated = System.Convert.ToDouble(result);
                            if (double.IsNaN(evaluated) || double.IsInfinity(evaluated))
                                evaluated = 0;
                            return evaluated.ToString(Module.ej<string>(304468681));
                        }
                    }
                }
                catch
                {

                }
            }
            // Reached when the formula is blank, has errors, throws, or gives a non-numeric
            // result.
            return reading.ToString(Module.eg<string>(-343676383));
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };
        }
    }
    public class EqualityToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives a null bool?; otherwise the result is true only when the value
            // equals the converter parameter.
            return value == null ? default(bool?) : value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true writes the parameter back; false leaves the source unchanged rather than
            // clearing it.
            return ((bool)value) ? parameter : Binding.DoNothing;
        }
    }
    public class IntegerTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unparseable, overflowing or non-positive input becomes 1, so "abc" and "-3" both
            // give 1.
            string s = value.ToString();
            int i = 1;
            try
            {
                i = System.Convert.ToInt32(s);
            }
            catch
            {
                i = 1;
            }
            if (i < 1)
                i = 1;
            return i;
        }
    }
    public class FilterModeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            // The exact type check makes boxed integers or other enum types give empty text
            // instead of failing the cast.
            if (value.GetType() != typeof(FilterMode))
                return "";
            FilterMode mode = (FilterMode)value;
            if (mode == default(FilterMode))
                return Module.eh<string>(1366013388);
            if (mode == FilterMode.Mask)
                return Module.eh<string>(-1286793962);
            if (mode == FilterMode.DualID)
                return Module.eh<string>(-1918306504);
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

        public class UnsignedValueConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 1 must be a boxed uint; any other boxed type throws on the unbox. When
            // enabled, the number itself is returned unformatted.
            bool IsBHEnable = (bool)value[0];
            uint BlackId = (uint)value[1];

            if (!IsBHEnable)
                return "";

            return BlackId;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // One DoNothing per bound source, so edits change neither source.
            return new object[] { Binding.DoNothing, Binding.DoNothing};
        }
    }
