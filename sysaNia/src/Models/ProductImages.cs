/*
 * Keeps product pictures in the product_image table, each row holding a full image, a resized
 * preview in the prevew column and the requested preview width and height. Adding decodes the
 * uploaded bytes, resizes a preview and stores both. Replacing first trims a border off the
 * decoded image, then stores that trimmed copy and a preview made from it. Listing returns light
 * metadata, while the blobs are read separately by image id or by product. Every method opens and
 * disposes its own connection.
 */
using System.Data;
using System.Windows;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using sysaNia.Utils.Helper;

namespace sysaNia.Models;

public partial class ProductImages: ObservableObject
{
    [ObservableProperty] public int m_Id;

    [ObservableProperty] public int m_ProductId;

    [ObservableProperty] public int m_DisplayOrder;

    [ObservableProperty] public string m_FileName;

    [ObservableProperty] public int m_PreviewWidth;

    [ObservableProperty] public int m_PreviewHeight;

    /// <summary>
    /// A NULL product_id becomes 0, so images without a product still load.
    /// </summary>
    private static ProductImages FromDataReader(IDataReader dr)
    {
        return new ProductImages
        {
            Id = dr.GetInt32(0),
            ProductId = dr.IsDBNull(1) ? 0 : dr.GetInt32(1),
            FileName = dr.GetString(2),
            PreviewWidth = dr.IsDBNull(3) ? 0 : dr.GetInt32(3),
            PreviewHeight = dr.IsDBNull(4) ? 0 : dr.GetInt32(4)
        };
    }

    /// <summary>
    /// A given id lists that product's images, and null lists every image. As an iterator, it holds
    /// the connection open only while the caller enumerates.
    /// </summary>
    public static IEnumerable<ProductImages> GetList(int? id = null)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        if (id != null)
        {
            cmd.CommandText = "SELECT [id],[product_id],[fname],[preview_w],[preview_h] FROM [product_image] WHERE [product_id]=@pId";
            Db.SetParam(cmd, "@pId", id);
        }
        else
        {
            cmd.CommandText = "SELECT [id],[product_id],[fname],[preview_w],[preview_h] FROM [product_image]";
        }
        using var dr = cmd.ExecuteReader();
        while (dr.Read())
        {
            yield return FromDataReader(dr);
        }
    }

    /// <summary>
    /// The WHERE clause matches product_id, so every image row of that product gets the same new
    /// name, bytes and preview.
    /// </summary>
    public static void UpdateFotoProduct(int productId, string fileName, byte[] data, int previewWidth, int previewHeight)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        var bitmap = ImageHelper.FromBytes(data);
        // Trims 7 pixels from the left and top and 5 from the right and bottom. For an 800x600
        // image the rectangle is (7, 7, 788, 588), so it ends at x=795 and y=595.
        var cropped = CropImage(bitmap, 7, 7, bitmap.PixelWidth - 12, bitmap.PixelHeight - 12);
        // The preview comes from the trimmed image, so it matches the stored full image.
        var previewImage = ImageHelper.Resize(cropped, previewWidth, previewHeight);
        cmd.CommandText = "UPDATE [product_image] SET [fname]=@fileName, [data]=@data, " +
                          "[prevew]=@preview, [preview_w]=@previewWidth, [preview_h]=@previewHeight WHERE [product_id]=@productId";
        Db.SetParam(cmd, "@productId", productId);
        Db.SetParam(cmd, "@fileName", fileName);
        Db.SetParam(cmd, "@data", cropped.ToBytes());
        Db.SetParam(cmd, "@preview", previewImage.ToBytes());
        Db.SetParam(cmd, "@previewWidth", previewWidth);
        Db.SetParam(cmd, "@previewHeight", previewHeight);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Freeze makes the cropped bitmap immutable, so it can be encoded or shared across threads.
    /// </summary>
    public static BitmapSource CropImage(BitmapSource img, int cropX, int cropY, int width, int height)
    {
        var toRect = new Int32Rect(cropX, cropY, width, height);
        var cb = new CroppedBitmap(img, toRect);
        cb.Freeze();
        return cb;
    }

    /// <summary>
    /// Unlike UpdateFotoProduct, this stores the decoded image untrimmed and resizes the preview
    /// from the whole picture.
    /// </summary>
    public static void Add(int productId, string fileName, byte[] data, int previewWidth, int previewHeight)
    {
        var image = ImageHelper.FromBytes(data);
        var previewImage = ImageHelper.Resize(image, previewWidth, previewHeight);
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("INSERT INTO [product_image] ([product_id], [fname], [data], [prevew], [preview_w], [preview_h]) " +
                              "VALUES (@productId, @fileName, @data, @preview, @preview_w, @preview_h)");
        Db.SetParam(cmd, "@productId", productId);
        Db.SetParam(cmd, "@fileName", fileName);
        Db.SetParam(cmd, "@data", image.ToBytes());
        Db.SetParam(cmd, "@preview", previewImage.ToBytes());
        Db.SetParam(cmd, "@preview_w", previewWidth);
        Db.SetParam(cmd, "@preview_h", previewHeight);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Takes an image id, not a product id.
    /// </summary>
    public static void Delete(int id)
    {
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("DELETE FROM [product_image] WHERE [id]=@fileId");
            Db.SetParam(cmd, "@fileId", id);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Reads the preview blob. GetFilefull reads the full image. Both return null for a missing row
    /// or a NULL column.
    /// </summary>
    public static IEnumerable<byte> GetFile(int id)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT [prevew] FROM [product_image] WHERE [id]=@id");
        Db.SetParam(cmd, "@id", id);
        var ds = cmd.ExecuteScalar();
        if (ds == null || ds == DBNull.Value) return null;
        return (byte[]) ds;
    }

    public static IEnumerable<byte> GetFilefull(int id)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT [data] FROM [product_image] WHERE [id]=@id");
        Db.SetParam(cmd, "@id", id);
        var ds = cmd.ExecuteScalar();
        if (ds == null || ds == DBNull.Value) return null;
        return (byte[]) ds;
    }

    /// <summary>
    /// Collects one product's full images into a list, skipping NULL data, so the connection is
    /// already closed when the caller receives them. An unknown product gives an empty list.
    /// </summary>
    public static IEnumerable<byte[]> GetFileProduct(int prodId)
    {
        List<byte[]> bytes = new List<byte[]>();
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [data] FROM [product_image] WHERE [product_id]=@id");
            Db.SetParam(cmd, "@id", prodId);
            using var dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                if (dr["data"] != DBNull.Value) bytes.Add((byte[])dr["data"]);
            }
        }
        return bytes;
    }
}
