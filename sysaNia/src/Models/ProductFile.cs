/*
 * Reads and writes rows of the product_file table, where each row holds one attached document's
 * product id, name, content type and raw bytes. Metadata queries select the same four columns in a
 * fixed order so one row mapper can read them by position. The bytes are fetched only on demand by
 * a separate scalar query. Each call opens and disposes its own connection from Db.Get.
 */
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using sysaNia.Utils.Helper;

namespace sysaNia.Models;

public partial class ProductFile: ObservableObject
{
    [ObservableProperty] public int m_Id;

    [ObservableProperty] public int m_ProductId;

    [ObservableProperty] public string m_Filename;

    [ObservableProperty] public string m_ContentType;

    /// <summary>
    /// Reads by ordinal, so every query feeding it must select id, product_id, filename and
    /// content_type in that order.
    /// </summary>
    private static ProductFile FromDataReader(IDataReader dr)
    {
        return new ProductFile
        {
            Id = dr.GetInt32(0),
            ProductId = dr.GetInt32(1),
            Filename = dr.GetString(2),
            ContentType = dr.GetString(3)
        };
    }

    public static ProductFile GetById(int id)
    {
        ProductFile result;
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [product_id], [filename], [content_type] FROM [product_file] WHERE [id]=@id");
            Db.SetParam(cmd, "@id", id);
            using var dr = cmd.ExecuteReader();
            // An unknown id gives null rather than an exception.
            if (!dr.Read()) return null;
            result = FromDataReader(dr);
        }
        return result;
    }


    /// <summary>
    /// Iterator method: the query runs only when enumeration starts, and the connection stays open
    /// until the caller finishes or disposes the enumerator.
    /// </summary>
    public static IEnumerable<ProductFile> GetByProductId(int id)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT [id], [product_id], [filename], [content_type] FROM [product_file] WHERE [product_id]=@pId");
        Db.SetParam(cmd, "@pId", id);
        using var dr = cmd.ExecuteReader();
        while (dr.Read())
        {
            yield return FromDataReader(dr);
        }
    }

    /// <summary>
    /// Groups all file metadata by product id in one query. Products without files get no key, so
    /// look them up with TryGetValue.
    /// </summary>
    public static IDictionary<int, IList<ProductFile>> GetByProductAll()
    {
        var dict = new Dictionary<int, IList<ProductFile>>();
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [product_id], [filename], [content_type] FROM [product_file]");
            using var dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                if (!dict.ContainsKey(dr.GetInt32(1))) dict.Add(dr.GetInt32(1), new List<ProductFile>());
                dict[dr.GetInt32(1)].Add(FromDataReader(dr));
            }
        }
        return dict;
    }

    /// <summary>
    /// Returns the byte array typed as IEnumerable&lt;byte&gt;, or null when the id has no row or
    /// its data is NULL.
    /// </summary>
    public static IEnumerable<byte> GetFile(int id)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT [data] FROM [product_file] WHERE [id]=@id");
        Db.SetParam(cmd, "@id", id);
        var ds = cmd.ExecuteScalar();
        if (ds == null || ds == DBNull.Value) return null;
        return (byte[]) ds;
    }

    public static void AddProductFile(int productId, string fileName, string contentType, byte[] data)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("INSERT INTO [product_file] ([product_id], [filename], [content_type], [data]) VALUES (@productId, @fileName, @contentType, @data)");
        Db.SetParam(cmd, "@productId", productId);
        Db.SetParam(cmd, "@fileName", fileName);
        Db.SetParam(cmd, "@contentType", contentType);
        Db.SetParam(cmd, "@data", data);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// A missing id affects no rows and raises no error.
    /// </summary>
    public static void DeleteProductFile(int fileId)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("DELETE FROM [product_file] WHERE [id]=@fileId");
        Db.SetParam(cmd, "@fileId", fileId);
        cmd.ExecuteNonQuery();
    }
}
