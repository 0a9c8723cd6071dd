/*
 * Stores and reads chat-bot subscribers in the [telegram_subscribers] table. GetList streams every
 * row through FromDataReader. Add inserts a row built from an incoming TelegramUpdate unless that
 * user already has one. Remove deletes the sender's rows. Each method opens its own connection
 * through Db.Get and disposes it when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;

namespace sysaNia.Models;

public partial class TelegramSubscriber : ObservableObject
{
    /// <summary>
    /// The toolkit generates a public property named without the m_ prefix (UserId here, and
    /// likewise for the other fields) that raises change notifications. The rest of the class
    /// writes through those properties.
    /// </summary>
    [ObservableProperty]
    public long m_UserId;

    [ObservableProperty]
    public string m_UserName;

    [ObservableProperty]
    public string m_UserLang;

    [ObservableProperty]
    public long m_ChatId;

    [ObservableProperty]
    public int m_ByUpdateId;

    /// <summary>
    /// Reads by ordinal, so it relies on SELECT * returning user_id, user_name, user_lang, chat_id
    /// and by_upd_id in that order. A NULL name or language becomes an empty string.
    /// </summary>
    private static TelegramSubscriber FromDataReader(IDataReader dr)
    {
        var subscriber = new TelegramSubscriber();
        subscriber.UserId = dr.GetInt64(0); //user_id
        subscriber.UserName = dr.IsDBNull(1) ? string.Empty : dr.GetString(1);
        subscriber.UserLang = dr.IsDBNull(2) ? string.Empty : dr.GetString(2);
        subscriber.ChatId = dr.GetInt64(3); //chat_id
        subscriber.ByUpdateId = dr.GetInt32(4); //by_upd_id

        return subscriber;
    }

    /// <summary>
    /// This is a lazy iterator: nothing is queried until the first MoveNext, and the connection and
    /// reader stay open until the caller finishes or disposes the enumeration.
    /// </summary>
    public static IEnumerable<TelegramSubscriber> GetList()
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT * FROM [telegram_subscribers]");
        using var dr = cmd.ExecuteReader();
        while (dr.Read())
            yield return FromDataReader(dr);
    }

    public static void Add(TelegramUpdate upd)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();

        cmd.CommandText = Db.SQL("SELECT COUNT(*) FROM [telegram_subscribers] WHERE [user_id]=@uId");
        Db.SetParam(cmd, "@uId", upd.FromId);
        object res = cmd.ExecuteScalar();
        // A sender who already has a row makes Add a no-op, so repeated updates from the same user
        // never create a second row. The COUNT result is unboxed as int, the type SQL Server
        // returns for COUNT(*).
        if (res != null && res != DBNull.Value && (int)res > 0)
            return;

        cmd.CommandText = Db.SQL("INSERT INTO [telegram_subscribers] ([user_id], [user_name], [user_lang], [chat_id], [by_upd_id]) VALUES (@uId, @uName, @uLang, @cId, @updId)");
        Db.SetParam(cmd, "@uId", upd.FromId);
        // An empty or null name or language is stored as NULL, which FromDataReader turns back
        // into an empty string.
        Db.SetParam(cmd, "@uName", string.IsNullOrEmpty(upd.FromUsername) ? DBNull.Value : upd.FromUsername);
        Db.SetParam(cmd, "@uLang", string.IsNullOrEmpty(upd.FromLang) ? DBNull.Value : upd.FromLang);
        Db.SetParam(cmd, "@cId", upd.ChatId);
        Db.SetParam(cmd, "@updId", upd.Id);
        cmd.ExecuteNonQuery();
    }

    public static void Remove(TelegramUpdate upd)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();

        // Deletes every row for the sender. If there is none, the statement simply affects zero
        // rows.
        cmd.CommandText = Db.SQL("DELETE FROM [telegram_subscribers] WHERE [user_id]=@uId");
        Db.SetParam(cmd, "@uId", upd.FromId);
        cmd.ExecuteNonQuery();
    }
}
