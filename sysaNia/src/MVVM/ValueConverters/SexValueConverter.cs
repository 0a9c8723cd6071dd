/*
 * Maps a byte sex code to a label and back for WPF bindings.
 */
using System.Globalization;
using System.Windows.Data;


namespace sysaNia.MVVM.ValueConverters
{
    public class SexValueConverter : IValueConverter
    {
        public static readonly Dictionary<byte, string> Values = new()
        {
            { 0, "NA"}, { 1, "Мужской"}, { 2, "Женский"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs an exact boxed byte; a boxed int throws InvalidCastException.
            byte sex = (byte)value;
            // Codes 3 and above show "NA", the label of code 0.
            return Values.ContainsKey(sex) ? Values[sex] : Values[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unknown labels return a boxed int 0; known labels return their byte key.
            return !Values.Where(x => x.Value == (string)value).Any() ? (object)0 : Values.Where(x => x.Value == (string)value).First().Key;
        }
    }
}
