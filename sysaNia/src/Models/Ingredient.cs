/*
 * Loads ingredients and the per-product ingredient amounts. GetDict reads each ingredient's id and
 * name once into a dictionary keyed by id. GetByProduct and GetByProductAll both load that
 * dictionary and the MetricUnit dictionary first, then read product_ingredient rows. For every row
 * whose ingredient and unit are both known, they build a fresh Ingredient that copies the shared
 * name fields and adds that row's weight, unit and RHP value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace sysaNia.Models
{
    public partial class Ingredient : ObservableObject
    {
        [ObservableProperty]
        public int m_Id;
        [ObservableProperty]
        public string m_NameInternal;
        [ObservableProperty]
        public string m_Name;
        [ObservableProperty]
        public string m_Description;
        [ObservableProperty]
        public double m_Weight;
        [ObservableProperty]
        public MetricUnit m_WeightUnit;
        [ObservableProperty]
        public double m_RHP;

        /// <summary>
        /// The database name goes into NameInternal, with an empty string for a NULL name. Name and
        /// Description are built from the id, so id 5 gives "Name_5" and "Desc_5". A duplicate id
        /// would make dict.Add throw.
        /// </summary>
        public static IDictionary<int, Ingredient> GetDict()
        {
            Dictionary<int, Ingredient> dict = new();
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [id], [name] FROM [ingredient]");
            using var dr = com.ExecuteReader();
            while (dr.Read())
            {
                var item = new Ingredient()
                {
                    Id = dr.GetInt32(0),
                    NameInternal = dr.IsDBNull(1) ? string.Empty : dr.GetString(1),

                    Name = $"Name_{dr.GetInt32(0)}",
                    Description = $"Desc_{dr.GetInt32(0)}",
                };
                dict.Add(item.Id, item);
            }
            return dict;
        }

        /// <summary>
        /// Column indexes are 0 product_id, 1 ingredient_id, 2 weight, 3 unit_id and 4 rhp. Both
        /// lookup dictionaries are fully loaded before the reader opens.
        /// </summary>
        public static IEnumerable<Ingredient> GetByProduct(int id)
        {
            var metricDict = MetricUnit.GetDict();
            var ingredDict = Ingredient.GetDict();
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [product_id], [ingredient_id], [weight], [unit_id], [rhp]" +
                " FROM [product_ingredient]" +
                " WHERE [product_id]=@pId");
            Db.SetParam(com, "pId", id);

            using var dr = com.ExecuteReader();
            while (dr.Read())
            {
                // Rows that point to a unit or ingredient missing from the dictionaries are
                // silently skipped.
                if (metricDict.ContainsKey(dr.GetInt32(3)) && ingredDict.ContainsKey(dr.GetInt32(1)))
                {
                    var metric = metricDict[dr.GetInt32(3)];
                    var ing = ingredDict[dr.GetInt32(1)];
                    // A new object is created for each row instead of reusing the dictionary
                    // entry, so the same ingredient can appear in several products with different
                    // weights.
                    yield return new Ingredient()
                    {
                        Id = ing.Id,
                        NameInternal = ing.NameInternal,
                        Name = ing.Name,
                        Description = ing.Description,
                        Weight = dr.GetDouble(2),
                        WeightUnit = metric,
                        RHP = dr.GetDouble(4),
                    };
                }
            }
        }

        /// <summary>
        /// Returns the ingredients of every product, keyed by product_id. A product whose rows were
        /// all skipped has no key at all, rather than an empty list.
        /// </summary>
        public static IDictionary<int, IList<Ingredient>> GetByProductAll()
        {
            Dictionary<int, IList<Ingredient>> res = new();

            var metricDict = MetricUnit.GetDict();
            var ingredDict = Ingredient.GetDict();
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [product_id], [ingredient_id], [weight], [unit_id], [rhp]" +
                " FROM [product_ingredient]");

            using var dr = com.ExecuteReader();
            while (dr.Read())
            {
                if (metricDict.ContainsKey(dr.GetInt32(3)) && ingredDict.ContainsKey(dr.GetInt32(1)))
                {
                    // The list for a product is created on its first valid row. Later rows for the
                    // same product append to it in reader order.
                    if (!res.ContainsKey(dr.GetInt32(0)))
                        res.Add(dr.GetInt32(0), new List<Ingredient>());

                    var metric = metricDict[dr.GetInt32(3)];
                    var ing = ingredDict[dr.GetInt32(1)];
                    var item = new Ingredient()
                    {
                        Id = ing.Id,
                        NameInternal = ing.NameInternal,
                        Name = ing.Name,
                        Description = ing.Description,
                        Weight = dr.GetDouble(2),
                        WeightUnit = metric,
                        RHP = dr.GetDouble(4),
                    };
                    res[dr.GetInt32(0)].Add(item);
                }
            }

            return res;
        }
    }
}
