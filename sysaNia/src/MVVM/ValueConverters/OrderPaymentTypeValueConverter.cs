/*
 * Maps payment-type codes 1 to 3 to short labels and back for WPF bindings.
 */
using System.Globalization;
using System.Windows.Data;


namespace sysaNia.MVVM.ValueConverters
{
    public class OrderPaymentTypeValueConverter : IValueConverter
    {
        /// <summary>
        /// These keys match the codes that TelegramHelper.NewOrderMessage spells out in full.
        /// </summary>
        public static readonly Dictionary<int, string> Values = new()
        {
            { 1, "Dobirka"}, { 2, "Card"}, { 3, "Bank"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int paymentType = (int)value;
            // Any code outside 1 to 3, such as 0 or 4, shows "NA".
            return Values.ContainsKey(paymentType) ? Values[paymentType] : "NA";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse lookup by label: "Card" gives 2, while "NA" or any unknown label gives 0.
            return !Values.Where(x => x.Value == (string)value).Any() ? 0 : Values.Where(x => x.Value == (string)value).First().Key;
        }
    }
}
