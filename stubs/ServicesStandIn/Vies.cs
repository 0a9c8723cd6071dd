using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ServicesStandIn
{
    /// <summary>
    /// Stand-in for the EU's VIES VAT number check (checkVatService, SOAP 1.1): checkVat answers from
    /// the registry file data/vies-registry.json, which holds the registered VAT numbers of each
    /// country it serves (without the country prefix, as VIES takes them) with the trader's name and
    /// address. A registered number is valid with its name and address; any other number of a served
    /// country is not valid; a country it doesn't serve or a number VIES would not take (empty, not
    /// 2 to 12 of its characters) is answered with the INVALID_INPUT fault, as VIES does.
    /// </summary>
    public class Vies
    {
        static readonly XNamespace Ns = "urn:ec.europa.eu:taxud:vies:services:checkVat:types";
        static readonly Regex VatNumberPattern = new(@"^[0-9A-Za-z\+\*\.]{2,12}$");

        public record Trader(string Name, string Address);

        readonly Dictionary<string, Dictionary<string, Trader>> m_Registry;

        public Vies(string dataDir)
        {
            m_Registry = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Trader>>>(
                File.ReadAllText(Path.Combine(dataDir, "vies-registry.json")), JsonSerializerOptions.Web);
        }

        public XElement Answer(XElement request)
        {
            if (request.Name != Ns + "checkVat")
                throw new SoapFault($"Unknown operation {request.Name.LocalName}");
            string countryCode = ((string)request.Element(Ns + "countryCode"))?.Trim() ?? "";
            string vatNumber = ((string)request.Element(Ns + "vatNumber"))?.Trim() ?? "";
            if (!m_Registry.TryGetValue(countryCode, out var numbers) || !VatNumberPattern.IsMatch(vatNumber))
                throw new SoapFault("INVALID_INPUT");

            Trader trader = numbers.GetValueOrDefault(vatNumber);
            return new XElement(Ns + "checkVatResponse",
                new XElement(Ns + "countryCode", countryCode),
                new XElement(Ns + "vatNumber", vatNumber),
                new XElement(Ns + "requestDate", DateTimeOffset.Now.ToString("yyyy-MM-ddzzz")),
                new XElement(Ns + "valid", trader != null ? "true" : "false"),
                new XElement(Ns + "name", trader?.Name ?? "---"),
                new XElement(Ns + "address", trader?.Address ?? "---"));
        }
    }
}
