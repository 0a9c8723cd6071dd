/*
 * Maps rows of the subs table into observable IngredientSub objects, either every row or only
 * those linked to one ingredient through ing2sub, where the join adds mass and weight id columns.
 * GetList opens a connection, runs the query and yields one object per row through FromDataReader,
 * so the connection and reader stay open until enumeration finishes or the enumerator is disposed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Data;

namespace sysaNia.Models;

public partial class IngredientSub : ObservableObject
{
    [ObservableProperty]
    private int m_Id;

    [ObservableProperty]
    private string m_Name;

    [ObservableProperty]
    private string m_NameSp;

    [ObservableProperty]
    private string m_Comment;

    [ObservableProperty]
    private double? m_Mass;

    [ObservableProperty]
    private int? m_WeightId;

    /// <summary>
    /// Columns are read by position, so the first four columns must be the id, two name strings and
    /// the comment, in that order; a null comment becomes an empty string.
    /// </summary>
    static IngredientSub FromDataReader(IDataReader dr)
    {
        var x = new IngredientSub();
        x.Id = dr.GetInt32(0);
        x.Name = dr.GetString(1);
        x.NameSp = dr.GetString(2);
        x.Comment = dr.IsDBNull(3) ? string.Empty : dr.GetString(3);

        // The extra columns come from the ing2sub join, which appends mass and weight_id after the
        // subs columns, so they are read at positions 4 and 5.
        if (dr.FieldCount > 4)
        {
            x.Mass = dr.GetDouble(4);
            x.WeightId = dr.GetInt32(5);
        }

        return x;
    }

    public static IEnumerable<IngredientSub> GetList(int? ingId = null)
    {
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();

            // Without an ingredient id every substitute is returned, and Mass and WeightId stay
            // null.
            if (!ingId.HasValue)
            {
                cmd.CommandText = Db.SQL($"SELECT * FROM [subs]");
            }
            else
            {
                cmd.CommandText = Db.SQL($"SELECT t1.*, t2.[mass], t2.[weight_id] FROM [subs] AS t1 INNER JOIN [ing2sub] AS t2 ON t1.[id]=t2.[sub_id] WHERE t2.[ing_id]=@ingId");
                Db.SetParam(cmd, "@ingId", ingId);
            }

            using (var dr = cmd.ExecuteReader()) while (dr.Read())
                yield return FromDataReader(dr);
        }
    }
}
