/*
 * Persists received bot updates in the [telegram_updates] table and reads back the newest one.
 * Create writes every field of an update under its own id and reports any failure as null instead
 * of throwing. GetLast returns the row with the highest id, or null when the table is empty.
 * TelegramSubscriber.Add takes the sender and chat details from these same objects.
 */
using System;
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;

namespace sysaNia.Models;

// https://core.telegram.org/bots/api#chatmemberupdated
// https://core.telegram.org/bots/api#update

public partial class TelegramUpdate : ObservableObject
{
    [ObservableProperty]
    public int m_Id;

    [ObservableProperty]
    public DateTime m_TelegramTimestamp;

    [ObservableProperty]
    public DateTime m_OurTimestamp;

    [ObservableProperty]
    public long m_ChatId;

    [ObservableProperty]
    public long m_FromId;

    [ObservableProperty]
    public string m_FromUsername;

    [ObservableProperty]
    public string m_FromLang;

    [ObservableProperty]
    public int m_MessageId;

    [ObservableProperty]
    public string m_MessageText;

    /// <summary>
    /// Maps by ordinal in the order id, t_ts, s_ts, chat_id, from_id, from_name, from_lang, msg_id,
    /// text. A NULL name, language or text becomes an empty string, so an update read back never
    /// carries null in those properties.
    /// </summary>
    private static TelegramUpdate FromDataReader(IDataReader dr)
    {
        var update = new TelegramUpdate();
        update.Id = dr.GetInt32(0); //id
        update.TelegramTimestamp = dr.GetDateTime(1); //t_ts
        update.OurTimestamp = dr.GetDateTime(2); //s_ts
        update.ChatId = dr.GetInt64(3); //chat_id
        update.FromId = dr.GetInt64(4); //from_id
        update.FromUsername = dr.IsDBNull(5) ? string.Empty : dr.GetString(5); //from_name
        update.FromLang = dr.IsDBNull(6) ? string.Empty : dr.GetString(6); //from_lang
        update.MessageId = dr.GetInt32(7); //msg_id
        update.MessageText = dr.IsDBNull(8) ? string.Empty : dr.GetString(8); //text

        return update;
    }

    public static TelegramUpdate GetLast()
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        // Ordering by id descending and taking one row gives the update with the largest id; for
        // example, ids 7, 12 and 9 yield 12.
        cmd.CommandText = Db.SQL("SELECT TOP 1 * FROM [telegram_updates] ORDER BY [id] DESC");

        using var dr = cmd.ExecuteReader();
        if (dr.Read() == false)
            return null;

        return FromDataReader(dr);
    }

    public static TelegramUpdate Create(TelegramUpdate upd)
    {
        // Any exception from opening the connection, setting parameters or running the insert is
        // swallowed and turned into a null result, so callers test for null rather than catching.
        try
        {
            using var db = Db.Get();
            var cmd = db.CreateCommand();

            cmd.CommandText = Db.SQL("INSERT INTO [telegram_updates] ([id], [t_ts], [s_ts], [chat_id], [from_id], [from_name], [from_lang], [msg_id], [text]) VALUES (@id, @tTs, @sTs, @chatId, @fromId, @fromName, @fromLang, @msgId, @text)");
            // The id is inserted explicitly, so the stored row keeps the id the update arrived
            // with.
            Db.SetParam(cmd, "@id", upd.Id);
            Db.SetParam(cmd, "@tTs", upd.TelegramTimestamp);
            Db.SetParam(cmd, "@sTs", upd.OurTimestamp);
            Db.SetParam(cmd, "@chatId", upd.ChatId);
            Db.SetParam(cmd, "@fromId", upd.FromId);
            // An empty sender name or language goes in as NULL.
            Db.SetParam(cmd, "@fromName", string.IsNullOrEmpty(upd.FromUsername) ? DBNull.Value : upd.FromUsername);
            Db.SetParam(cmd, "@fromLang", string.IsNullOrEmpty(upd.FromLang) ? DBNull.Value : upd.FromLang);
            Db.SetParam(cmd, "@msgId", upd.MessageId);
            Db.SetParam(cmd, "@text", upd.MessageText);
            cmd.ExecuteNonQuery();

            // On success, the same instance that was passed in is returned.
            return upd;
        }
        catch
        {
            return null;
        }
    }
}
