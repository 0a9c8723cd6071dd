/*
 * Maps a byte person-state code to a Russian label and back for WPF bindings.
 */
using System.Globalization;
using System.Windows.Data;


namespace sysaNia.MVVM.ValueConverters
{
    public class PersonStateValueConverter : IValueConverter
    {
        public static readonly Dictionary<byte, string> Values = new()
        {
            { 0, "NA"}, { 1, "Физик"}, { 2, "ИП"}, { 3, "Юрик"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply a boxed byte; a boxed int makes this unboxing cast throw.
            byte personState = (byte)value;
            // Codes outside 0 to 3 fall back to the "NA" label of key 0.
            return Values.ContainsKey(personState) ? Values[personState] : Values[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unknown label returns a boxed int 0, while a known one returns its byte key.
            return !Values.Where(x => x.Value == (string)value).Any() ? (object)0 : Values.Where(x => x.Value == (string)value).First().Key;
        }
    }
}
