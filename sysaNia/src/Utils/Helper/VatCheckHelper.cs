/*
 * Checks an account's billing VAT number with the checkVat SOAP service and returns a VatInfo with
 * the result. A FaultException still returns a VatInfo, marked as service-unavailable and not
 * valid. Any other exception sends an email alert and returns null, so callers must handle null.
 */
using sysaNia.Models;
using sysaNia.Utils.VatCheckServiceReference;
using System.ServiceModel;

namespace sysaNia.Utils.Helper
{
    public static class VatCheckHelper
    {
        public static VatInfo WebCheckClient(Account acc)
        {
            checkVatPortTypeClient vatClient = new();

            Country countryModel = Country.Get(acc.BillCountry);
            string countryCode = countryModel.Code;
            string vatNumber = acc.BillDic;
            // These defaults are what a FaultException leaves in the result: service unavailable,
            // not valid, and empty name and address.
            bool isServiceAvailable = true;
            bool isEuCountry = countryModel.IsEU;
            bool isVatValid = false;
            string vatRegisteredName = string.Empty;
            string vatRegisteredAddress = string.Empty;

            try
            {
                // The country code and number are passed by ref, so VatInfo carries whatever
                // values the service hands back.
                vatClient.checkVat(ref countryCode, ref vatNumber, out isVatValid, out vatRegisteredName, out vatRegisteredAddress);
            }
            catch (FaultException)
            {
                // The request failed with a SOAP fault, so the account gets no VAT verdict, but a
                // result is still returned.
                isServiceAvailable = false;
            }
            catch (Exception ex)
            {
                EmailHelper.Send("admin@prirolia.example", $"Prirolia: Vat check failed",
                    $"Vat check failed\r\nDateTime: {DateTime.Now}\r\n{ex.Message}");
                // Returning null here, not a VatInfo, tells the caller the check could not run at
                // all.
                return null;
            }

            return new VatInfo()
            {
                ClientIdCode = acc.IdCode,
                ClientIdNumber = acc.IdNumber,
                CountryCode = countryCode,
                IsServiceAvailable = isServiceAvailable,
                IsEuroCountry = isEuCountry,
                IsVatValid = isVatValid,
                VatNumber = vatNumber,
                VatRegisteredName = vatRegisteredName,
                VatRegisteredAddress = vatRegisteredAddress
            };
        }

        /// <summary>
        /// Plain result record: the client's identifiers, the EU flag taken from the Country model,
        /// and the service's verdict, registered name and address.
        /// </summary>
        public class VatInfo
        {
            public string ClientIdCode { get; set; }
            public string ClientIdNumber { get; set; }
            public string CountryCode { get; set; }
            public string VatNumber { get; set; }
            public bool IsEuroCountry { get; set; }
            public bool IsVatValid { get; set; }
            public bool IsServiceAvailable { get; set; }
            public string VatRegisteredName { get; set; }
            public string VatRegisteredAddress { get; set; }
        }
    }
}
