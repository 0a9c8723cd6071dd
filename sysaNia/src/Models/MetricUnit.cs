/*
 * Loads every row of the units table into a new dictionary keyed by unit id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace sysaNia.Models {
    public partial class MetricUnit : ObservableObject {
        [ObservableProperty] public int m_Id;
        [ObservableProperty] public string m_Code;
        [ObservableProperty] public string m_USymbol;
        [ObservableProperty] public string m_UCode;
        [ObservableProperty] public string m_TSymbol;
        [ObservableProperty] public string m_TName;

        /// <summary>
        /// Runs the query on each call and keeps no cache. Dictionary.Add throws if two rows share
        /// an id.
        /// </summary>
        public static IDictionary<int, MetricUnit> GetDict() {
            Dictionary<int, MetricUnit> dict = new Dictionary<int,
            MetricUnit>();
            using (var db = Db.Get()) {
                var cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT [id], [code], [usymbol], [ucode] FROM [units]");
                using (var dr = cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        // TName and TSymbol take the same ucode and usymbol values as UCode and
                        // USymbol, because the query reads only four columns. A NULL in any column
                        // makes GetString throw.
                        var m = new MetricUnit() {
                            Id = dr.GetInt32(0), Code = dr.GetString(1), USymbol = dr.GetString(2), UCode = dr.GetString(3),
                            TName = dr.GetString(3), TSymbol = dr.GetString(2),
                        };
                        dict.Add(m.Id, m);
                    }
                }
            }
            return dict;
        }
    }
}
