/*
 * Shows an OrderStatusEnum as a Russian label and maps a label back to its enum value for WPF
 * bindings.
 */
using sysaNia.Models;
using System.Globalization;
using System.Windows.Data;


namespace sysaNia.MVVM.ValueConverters
{
    public class OrderStatusValueConverter : IValueConverter
    {
        /// <summary>
        /// Each label is unique, so the reverse lookup in ConvertBack finds at most one key.
        /// </summary>
        public static readonly Dictionary<OrderStatusEnum, string> Values = new()
        {
            { OrderStatusEnum.Created, "Создан"}, { OrderStatusEnum.Processed, "Обработан"}, { OrderStatusEnum.Sended, "Отправлен"},
            { OrderStatusEnum.Received, "Получен"}, { OrderStatusEnum.Canceled, "Отменен"}, { OrderStatusEnum.NotPayed, "Не оплачен"},
            { OrderStatusEnum.ReturnedSelf, "Возврат МЫ"}, { OrderStatusEnum.ReturnedClient, "Возврат КЛИЕНТ"}, { OrderStatusEnum.WaitPayment, "Ожидает оплаты"},
            { OrderStatusEnum.Payed, "Оплачен"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OrderStatusEnum orderStatusEnum = (OrderStatusEnum)value;
            // A status missing from the table is shown with the Canceled label ("Отменен"), not an
            // error or "NA".
            return Values.ContainsKey(orderStatusEnum) ? Values[orderStatusEnum] : Values[OrderStatusEnum.Canceled];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The (object) cast lets both branches share a type, so an unknown label returns a
            // boxed int 0 rather than an OrderStatusEnum; "Оплачен", for example, returns
            // OrderStatusEnum.Payed.
            return !Values.Where(x => x.Value == (string)value).Any() ? (object)0 : Values.Where(x => x.Value == (string)value).First().Key;
        }
    }
}
