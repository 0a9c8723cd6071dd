/*
 * Formats a currency's bank account, IBAN and SWIFT as three CRLF-separated lines for the invoice
 * supplier box.
 */
using sysaNia.Models;
using iText.IO.Image;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Kernel.Colors;


namespace sysaNia.Utils.Helper;

public static partial class PdfHelper
{
    #region Help

    private static string GetBankDetails(Currency currency)
    {
        return
            $"{currency.BankAccount}\r\n{currency.BankIban}\r\n{currency.BankSwift}";
    }

    #endregion
}
