using System.Text.Json;
using System.Xml.Linq;

namespace ServicesStandIn
{
    /// <summary>
    /// Stand-in for DPD CZ's product_api (Iproduct_api, SOAP 1.1): GetParcelStatus answers each asked
    /// parcel from data/dpd-parcels.json (its Parcel_Status fields), and a parcel the file doesn't hold
    /// with its number and a "not found" scan text; GetValidRestrictionsForProduct answers the
    /// restrictions of data/dpd-restrictions.json with the asked service code and product name. The
    /// XML is what the client's XmlSerializerFormat contract reads: every element in http://dpdcz.cz/,
    /// named as the Status_response, Parcel_Status and Restriction properties.
    /// </summary>
    public class Dpd
    {
        static readonly XNamespace Ns = "http://dpdcz.cz/";

        readonly Dictionary<string, Dictionary<string, JsonElement>> m_Parcels;
        readonly List<Dictionary<string, JsonElement>> m_Restrictions;

        public Dpd(string dataDir)
        {
            m_Parcels = Read(dataDir, "dpd-parcels.json").ToDictionary(p => p["parcelno"].GetString());
            m_Restrictions = Read(dataDir, "dpd-restrictions.json");
        }

        static List<Dictionary<string, JsonElement>> Read(string dataDir, string file)
            => JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(File.ReadAllText(Path.Combine(dataDir, file)));

        public XElement Answer(XElement request)
        {
            string op = request.Name.LocalName;
            string Arg(string name) => (string)request.Element(Ns + name);
            XElement result = op switch
            {
                "GetParcelStatus" => ParcelStatus(request.Element(Ns + "parcels")?.Elements(Ns + "string").Select(e => e.Value) ?? []),
                "GetValidRestrictionsForProduct" => new XElement(Ns + "GetValidRestrictionsForProductResult",
                    m_Restrictions.Where(r => Text(r, "service_code") == Arg("service_code") && Text(r, "product_name") == Arg("product_name"))
                        .Select(r => Fields("Restriction", r))),
                _ => throw new SoapFault($"Unknown operation {op}")
            };
            return new XElement(Ns + (op + "Response"), result);
        }

        XElement ParcelStatus(IEnumerable<string> parcels)
            => new XElement(Ns + "GetParcelStatusResult",
                new XElement(Ns + "Response_code", "0"),
                new XElement(Ns + "Response_status", "OK"),
                new XElement(Ns + "parcel_status", parcels.Select(no => m_Parcels.TryGetValue(no, out var parcel)
                    ? Fields("Parcel_Status", parcel)
                    : new XElement(Ns + "Parcel_Status",
                        new XElement(Ns + "last_scan_text", "Zásilka nenalezena"),
                        new XElement(Ns + "last_scan_text_EN", "Parcel not found"),
                        new XElement(Ns + "parcelno", no)))));

        static string Text(Dictionary<string, JsonElement> item, string field)
            => item.TryGetValue(field, out var value) ? value.ToString() : null;

        /// <summary>One data file item as an element whose children are its fields (null fields left out).</summary>
        static XElement Fields(string name, Dictionary<string, JsonElement> item)
            => new(Ns + name, item.Where(f => f.Value.ValueKind != JsonValueKind.Null).Select(f => new XElement(Ns + f.Key, f.Value.ToString())));
    }
}
