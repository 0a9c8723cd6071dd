using System.Data.Common;
using System.Text.Json;
using System.Xml.Linq;
using SqlServerStandIn;

namespace ServicesStandIn
{
    /// <summary>
    /// The language service: IInfoService answers from the language_data rows of the language
    /// database (SYSANIA_LANG_DB, on the SQL Server stand-in) and from each software's language
    /// list (data/software-languages.json, changed by AddSoftwareLang and RemoveSoftwareLang while
    /// it runs); IEditorService keeps the processes it is sent.
    /// </summary>
    public class LanguageService
    {
        static readonly XNamespace Ns = "http://translate.cyvotro.example/";

        readonly Dictionary<string, List<Guid>> m_SoftwareLanguages;
        readonly Dictionary<Guid, (Guid Group, string Value, string Extended)> m_Processes = new();

        public LanguageService(string dataDir)
        {
            m_SoftwareLanguages = JsonSerializer.Deserialize<Dictionary<string, List<Guid>>>(File.ReadAllText(Path.Combine(dataDir, "software-languages.json")));
        }

        /// <summary>The language database: SYSANIA_LANG_DB, else a file beside the stand-in, made from language.sql.</summary>
        public static string ConnectionString
            => Environment.GetEnvironmentVariable("SYSANIA_LANG_DB")
               ?? $"Data Source={Path.Combine(AppContext.BaseDirectory, "language.db")};Schema={Path.Combine(AppContext.BaseDirectory, "language.sql")}";

        public XElement Answer(XElement request)
        {
            string op = request.Name.LocalName;
            string Arg(string name) => (string)request.Element(Ns + name);
            Guid GuidArg(string name) => Guid.Parse(Arg(name));
            lock (this)
            {
                object result = op switch
                {
                    "GetSoftwareLanguageList" => LanguageList(Arg("softwareName")),
                    "GetLanguage" => Language(GuidArg("projectId"), GuidArg("langId")),
                    "AddSoftwareLang" => AddSoftwareLang(GuidArg("langId"), Arg("softwareName")),
                    "RemoveSoftwareLang" => m_SoftwareLanguages.TryGetValue(Arg("softwareName"), out var list) && list.Remove(GuidArg("langId")),
                    "AddProcess" => m_Processes.TryAdd(GuidArg("processId"), (GuidArg("processGroup"), Arg("value"), Arg("extended"))),
                    "EditProcessGroup" => EditProcessGroup(GuidArg("processGroup"), GuidArg("processId")),
                    "RemoveProcess" => m_Processes.Remove(GuidArg("processId")),
                    _ => throw new SoapFault($"Unknown operation {op}")
                };
                return new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result"), result is bool b ? (b ? "true" : "false") : result));
            }
        }

        IEnumerable<XElement> LanguageList(string software)
            => (m_SoftwareLanguages.GetValueOrDefault(software) ?? new()).Select(id => new XElement(Ns + "Language", new XElement(Ns + "Id", id)));

        bool AddSoftwareLang(Guid langId, string software)
        {
            var list = m_SoftwareLanguages.TryGetValue(software, out var l) ? l : m_SoftwareLanguages[software] = new();
            if (list.Contains(langId))
                return false;
            list.Add(langId);
            return true;
        }

        bool EditProcessGroup(Guid group, Guid processId)
        {
            if (!m_Processes.TryGetValue(processId, out var process))
                return false;
            m_Processes[processId] = (group, process.Value, process.Extended);
            return true;
        }

        /// <summary>The project's items in one language, as AddLangItem wrote them.</summary>
        XElement Language(Guid projectId, Guid langId)
        {
            using DbConnection conn = SqlServerStandInFactory.Instance.CreateConnection();
            conn.ConnectionString = ConnectionString;
            conn.Open();
            using DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [string_key], [value], [extended] FROM [language_data] WHERE [project_id]=@pId AND [lang_id]=@lId";
            AddParam(cmd, "@pId", projectId);
            AddParam(cmd, "@lId", langId);
            var data = new XElement(Ns + "Data");
            using DbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
                data.Add(new XElement(Ns + "ProjectItem",
                    new XElement(Ns + "Key", dr.GetString(0)),
                    new XElement(Ns + "Value", dr.GetString(1)),
                    new XElement(Ns + "ExtendedData", dr.GetString(2))));
            return data;
        }

        static void AddParam(DbCommand cmd, string name, object value)
        {
            DbParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value;
            cmd.Parameters.Add(p);
        }
    }
}
