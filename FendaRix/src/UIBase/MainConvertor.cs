/*
 * Value converters between raw device codes and display values for WPF bindings. The gain
 * converters treat code 2000 as 0 dB in 0.1 dB steps and clamp in both directions; two of them
 * read a limit from an application resource on every call. The delay converters turn codes into
 * ms, cm or inch, taking the unit from the converter parameter or a second bound value. Pan, EQ
 * gain, EQ Q and an input-type joiner follow. GainValueToDB keeps shared converter instances so
 * code can convert gains without a binding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace ACME.UIBase
{
    [ValueConversion(typeof(uint), typeof(float))]
    public class TotalVolumnToDBConvetor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // TotalVolumnMax is read from application resources on each call; if it is missing or
            // not an integer, total stays 0.
            int total = 0;

            object res = Application.Current.TryFindResource("TotalVolumnMax");
            if (res != null)
                int.TryParse(res.ToString(), out total);

            if (targetType == typeof(float) ||
                targetType == typeof(float?) ||
                targetType == typeof(double) ||
                targetType == typeof(double?) ||
                targetType == typeof(string))
            {
                // Every accepted target type, string included, receives a boxed double; any other
                // target type or unparsable text gives null.
                string text = value == null ? null : value.ToString();

                int code = 0;
                if (!int.TryParse(text, out code))
                    return null;

                // The code is clamped to 0..2000, shifted by total, then floored at -60. Example:
                // with total 10, code 1500 gives (1500 - 2000) / 10 + 10 = -40, and code 0 gives
                // -190, which is raised to -60.
                if (code < 0) code = 0;
                else if (code > 2000) code = 2000;


                double dd = Math.Round((code - 2000f) / 10f, 1);

                dd += total;
                if (dd < -60) dd = -60;
                return dd;
            }
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            int total = 0;

            object res = Application.Current.TryFindResource("TotalVolumnMax");
            if (res != null)
                int.TryParse(res.ToString(), out total);

            string text = value == null ? null : value.ToString();

            float dd = 0;
            if (!float.TryParse(text, out dd))
                return null;

            // The offset is removed first and the result is kept between -60 - total and 0,
            // matching what Convert can produce. Example: with total 10, -40 gives -50 and code
            // 1500, while 25 gives 15, clamped to 0, and code 2000.
            dd -= total;
            if (dd < -60 - total) dd = -60 - total;
            else if (dd > 0) dd = 0;

            return (uint)Math.Round(10 * dd + 2000);
        }
    }


    [ValueConversion(typeof(uint), typeof(float))]
    public class GainValueToDBConvetor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // GainDBMax lifts the top of the range above 0 dB; it is 0 when the resource is
            // missing or not an integer.
            int max = 0;

            object res = Application.Current.TryFindResource("GainDBMax");
            if (res != null)
                int.TryParse(res.ToString(), out max);


            if (targetType == typeof(float) ||
                targetType == typeof(float?) ||
                targetType == typeof(double) ||
                targetType == typeof(double?) ||
                targetType == typeof(string))
            {
                string text = value == null ? null : value.ToString();

                int code = 0;
                if (!int.TryParse(text, out code))
                    return null;

                // Example: with max 12, codes above 2120 are clamped to 2120, which is 12 dB, and
                // code 1000 gives -100 dB, which is raised to -60.
                if (code < 0) code = 0;
                else if (code > 2000 + max*10) code = 2000 + max * 10;


                double dd = Math.Round((code - 2000f) / 10f, 1);
                if (dd < -60) dd = -60;
                return dd;
            }
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            int max = 0;

            object res = Application.Current.TryFindResource("GainDBMax");
            if (res != null)
                int.TryParse(res.ToString(), out max);

            string text = value == null ? null : value.ToString();

            float dd = 0;
            if (!float.TryParse(text, out dd))
                return null;

            // The display value is clamped to -60..max before encoding, so -60 gives code 1400
            // and, with max 12, 12 gives 2120.
            if (dd < -60) dd = -60;
            else if (dd > 0 + max) dd = 0 + max;


            return (uint)Math.Round(10 * dd + 2000);
        }
    }


    [ValueConversion(typeof(uint), typeof(float))]
    public class GainValueToDB_5Convetor : IValueConverter        //增益工程值和显示值转换, 耳放使用
    {
        /// <summary>
        /// Shows dB plus 5: the code is clamped to 0..2000 and floored at -65 dB before the offset,
        /// so the display runs -60..5. Example: code 1500 gives -50 + 5 = -45.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( targetType == typeof( float ) ||
                targetType == typeof( float? ) ||
                targetType == typeof( double ) ||
                targetType == typeof( double? ) ||
                targetType == typeof( string ) )
            {
                string text = value == null ? null : value.ToString();

                int code = 0;
                if ( !int.TryParse( text, out code ) )
                    return null;

                if ( code < 0 ) code = 0;
                else if ( code > 2000 ) code = 2000;


                double dd = Math.Round( ( code - 2000f ) / 10f, 1 );
                if ( dd < -65 ) dd = -65;

                return dd + 5;
            }
            else return null;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            string text = value == null ? null : value.ToString();

            float dd = 0;
            if ( !float.TryParse( text, out dd ) )
                return null;

            // Removes the offset and clamps to -65..0 dB before encoding, so display 5 gives code
            // 2000 and -45 gives 1500.
            dd -= 5;
            if ( dd < -65 ) dd = -65;
            else if ( dd > 0 ) dd = 0;

            return ( uint ) Math.Round( 10 * dd + 2000 );
        }
    }


    public class DelayConvetor : IValueConverter
    {
        public static string GlobalDelayUnit = "ms";
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(float) ||
                targetType == typeof(float?) ||
                targetType == typeof(double) ||
                targetType == typeof(double?) ||
                targetType == typeof(string))
            {
                string text = value == null ? null : value.ToString();

                int code = 0;
                if (!int.TryParse(text, out code))
                    return null;

                // Codes are clamped to 0..3000 before conversion.
                if ( code < 0 ) code = 0;
                else if ( code > 3000 ) code = 3000;
                
                // The unit comes from the parameter. A Binding whose Source is a MainViewModel, or
                // a MainViewModel itself, gives its DelayUnit; a string is used as the unit;
                // anything else leaves ms.
                string unit = "ms";

                if ( parameter is Binding && ( parameter as Binding ).Source is ViewModel.MainViewModel )
                {
                    unit = ( ( parameter as Binding ).Source as ViewModel.MainViewModel ).DelayUnit;
                }
                else if (parameter is ViewModel.MainViewModel vm)
                {
                    unit = vm.DelayUnit;
                }
                else if ( parameter is string )
                    unit = parameter.ToString();


                // Example: code 1000 gives 10 ms, 340 cm, or about 133.9 inch; any unit other than
                // ms or cm is treated as inch.
                // A double target (FloatUpDown's Value) takes a double; a float target a float.
                bool toDouble = targetType == typeof(double) || targetType == typeof(double?);
                if ( unit == "ms" ) return toDouble ? code / 100d : code / 100f;
                else if ( unit == "cm" ) return toDouble ? code * 0.34d : code * 0.34f;
                else return ( code * 0.34f / 2.54 );
                                
            }
            else return null;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a uint target is converted; other targets get null, as does text that does not
            // parse as a float.
            if (typeof(uint) != targetType)
                return null;

            string text = value == null ? null : value.ToString();

            float dd = 0;
            if (!float.TryParse(text, out dd))
                return null;

            uint code = 0;

            // The unit is resolved as in Convert. Example: 10 ms gives 1000, 340 cm gives 340 /
            // 0.34 = 1000, and 50 ms gives 5000, which is clamped to 3000.
            string unit = "ms";

            if ( parameter is Binding && ( parameter as Binding ).Source is ViewModel.MainViewModel )
            {
                unit = ( ( parameter as Binding ).Source as ViewModel.MainViewModel ).DelayUnit;
            }
            else if ( parameter is ViewModel.MainViewModel vm )
            {
                unit = vm.DelayUnit;
            }
            else if ( parameter is string )
                unit = parameter.ToString();
            
            // The code is clamped to 0..3000, as Convert clamps it.
            if (unit == "ms")
                code = (uint)Math.Clamp(Math.Round(dd * 100), 0, 3000);
            else if (unit == "cm")
                code = (uint)Math.Clamp(Math.Round(dd / 0.34f), 0, 3000);
            else
                code = (uint)Math.Clamp(Math.Round(( dd / 0.34f) * 2.54), 0, 3000);
            return code;            
        }
    }


    public class DelayMultiConvetor : IMultiValueConverter
    {
        public object Convert( object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // value[0] is the code and value[1] the unit name; fewer than two values, a null, or
            // an unparsable code gives null.
            if ( value == null || value.Length < 2 ) return null;


            if ( value[0] == null || value[1] == null ) return null;

            // A parameter of "true", in any letter case, appends the unit name to string results.
            bool withUnit = parameter != null && parameter.ToString().ToLower() == "true";

            string text = value[0].ToString();
            int code = 0;
            if ( !int.TryParse( text, out code ) )
                return null;

            string unit =  value[1].ToString();

            if ( targetType == typeof( float ) ||
                targetType == typeof( float? ) ||
                targetType == typeof( double ) ||
                targetType == typeof( double? ) ||
                targetType == typeof( string ) )
            {

                double dd = 0;

                switch ( unit )
                {
                case "ms":
                    // One code step is 1/48 ms. Example: code 100 as a string with unit gives
                    // "2.083 ms", while numeric targets get a boxed double.
                    dd = code / 48f;
                    if ( targetType == typeof( string ) )
                        return withUnit ? string.Format( "{0:N3} ms", dd ) : string.Format( "{0:N3}", dd );
                    else return dd;
                case "cm":
                    // Example: code 480 gives 10 ms, 340 cm, or about 133.9 inch; an unknown unit
                    // gives null.
                    dd = code / 48f * 34f;
                    if ( targetType == typeof( string ) )
                        return withUnit ? string.Format( "{0:N1} cm", dd ) : string.Format( "{0:N1}", dd );
                    else return dd;
                case "inch":
                    dd = code / 48f * 34f / 2.54;
                    if ( targetType == typeof( string ) )
                        return withUnit ? string.Format( "{0:N1} inch", dd ) : string.Format( "{0:N1}", dd );
                    else return dd;
                default: return null;
                }
            }
            else
                return null;
        }

        public object[] ConvertBack( object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Always returns null, so this converter works in one direction only.
            return null;
        }
    }



    [ValueConversion(typeof(int), typeof(Boolean))]
    public class PanConvertor : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed int. Boolean targets get true only for -1; string or object
        /// targets get the Text.Positive resource for 1 and Text.Neg for any other value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(Boolean) || targetType == typeof(Boolean?))
            {
                if (value == null) return null;
                else return (int)value == -1;
            }
            else if (targetType == typeof(string) || targetType == typeof(object))
            {
                if (value == null) return null;
                else return Application.Current.FindResource((int)value == 1 ? "Text.Positive" : "Text.Neg" );
            }
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // true maps to -1 and false to 1; a non-int target gets 1.
            if (targetType != typeof(int)) return 1;
            else return ((Boolean)value) ? -1 : 1;
        }
    }


    [ValueConversion(typeof(int), typeof(float))]
    public class EQ_GainValueToDBConvetor : IValueConverter
    {
        /// <summary>
        /// Codes are tenths of a dB clamped to -320..120, so the display runs -32..12 dB; string
        /// targets get null here, unlike the other gain converters.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (targetType == typeof(float) ||
                targetType == typeof(float?) ||
                targetType == typeof(double) ||
                targetType == typeof(double?))
            {
                string text = value == null ? null : value.ToString();

                int code = 0;
                if (!int.TryParse(text, out code))
                    return null;

                if (code < -320) code = -320;
                else if (code > 120) code = 120;


                float dd = code / 10f;

                // A double target (FloatUpDown's Value) takes a double; a float target a float.
                if (targetType == typeof(double) || targetType == typeof(double?)) return code / 10d;
                return dd;
            }
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (typeof(int) != targetType)
                return null;

            string text = value == null ? null : value.ToString();

            float db = 0;
            if (!float.TryParse(text, out db))
                return null;

            // Example: -4.5 gives -45, and 20 is clamped to 12, giving 120. Only int targets are
            // converted.
            if (db < -32) db = -32;
            else if (db > 12) db = 12;


            return (int)Math.Round(10f * db);
        }
    }


    [ValueConversion(typeof(uint), typeof(float))]
    public class EQ_QValueConvetor : IValueConverter
    {
        /// <summary>
        /// Codes are hundredths clamped to 27..1500, giving 0.27..15 rounded to two places as a
        /// boxed double for both float and double targets.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(float) ||
                targetType == typeof(float?) ||
                targetType == typeof(double) ||
                targetType == typeof(double?))
            {
                string text = value == null ? null : value.ToString();

                int code = 0;
                if (!int.TryParse(text, out code))
                    return null;

                if (code < 27) code = 27;
                else if (code > 1500) code = 1500;


                return Math.Round(code / 100d, 2);
            }
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (typeof(uint) != targetType)
                return null;

            string text = value == null ? null : value.ToString();

            float dd = 0;
            if (!float.TryParse(text, out dd))
                return null;

            // Example: 1.41 gives 141, and 0.1 is raised to 0.27, giving 27. Only uint targets are
            // converted.
            if (dd < 0.27) dd = 0.27f;
            else if (dd > 15) dd = 15;


            return (uint)Math.Round((100 * dd));
        }
    }


    /// <summary>
    /// An input channel's input types as one name, the types joined by "/", e.g. "HIGH_1/LOW_1".
    /// </summary>
    [ValueConversion(typeof(IEnumerable<ACME.Base.InputType>), typeof(string))]
    public class InputTypesToText : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var types = value as IEnumerable<ACME.Base.InputType>;
            // A null or non-enumerable value gives an empty string; each type is written by its
            // ToString.
            return types == null ? string.Empty : string.Join("/", types);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this must be one-way.
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Keeps one shared instance of each converter, neither holding state between calls, so gains
    /// convert in code without a binding. The dB1000 helpers read GainDBMax through
    /// Application.Current on each call, so they need a running WPF Application.
    /// </summary>
    public class GainValueToDB
    {
        static GainValueToDBConvetor convertor = new GainValueToDBConvetor();
        /// <summary>
        /// Primary to Std convert
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static float FromDB1000(uint db)
        {
            // The converter gives a boxed double, so it is unboxed as double first.
            return ( float )( double ) convertor.Convert( db, typeof(float), null, null );
        }

        /// <summary>
        /// Std to primary convert
        /// </summary>
        /// <param name="gain"></param>
        /// <returns></returns>
        public static UInt32 ToDB1000(float gain)
        {
            // ConvertBack returns a boxed uint. Example: with GainDBMax 12, gain 6.5 gives 2065,
            // and -70 is clamped to -60, giving 1400.
            return (UInt32)convertor.ConvertBack(gain, typeof(UInt32), null, null);
        }


        static EQ_GainValueToDBConvetor eqGainConvertor = new EQ_GainValueToDBConvetor();
        /// <summary>
        /// Primary to Std convert
        /// </summary>
        /// <param name="db">db * 10</param>
        /// <returns></returns>
        public static float FromEQDB(int db)
        {
            // A float target yields a boxed float. Example: -45 gives -4.5, and 200 is clamped to
            // 120, giving 12.
            return ( float ) eqGainConvertor.Convert( db, typeof(float), null, null );
        }

        /// <summary>
        /// Std to primary convert
        /// </summary>
        /// <param name="gain"></param>
        /// <returns>db * 10</returns>
        public static int ToEQDB(float gain)
        {
            // Example: 3 gives 30, and -40 is clamped to -32, giving -320.
            return (int)eqGainConvertor.ConvertBack(gain, typeof(int), null, null);
        }

    }
}
