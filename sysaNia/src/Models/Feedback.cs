/*
 * Stores user feedback messages in the feedback table and maps rows to observable objects. Create
 * inserts a new message with its creation time. GetList and GetById read rows back through
 * FromDataReader. Update records a response and stamps Done, and that stamp is what removes an
 * item from the default GetList result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace sysaNia.Models
{
    public partial class Feedback : ObservableObject
    {
        [ObservableProperty]
        private int m_Id;

        [ObservableProperty]
        private string m_Email;

        [ObservableProperty]
        private string m_Message;

        [ObservableProperty]
        private string m_Response;

        [ObservableProperty]
        private DateTime m_Created;

        [ObservableProperty]
        private DateTime? m_Done;

        /// <summary>
        /// Reads columns by position, so it depends on the table's column order: id, email,
        /// message, response, created, done. Both GetById and GetList pass it rows from SELECT *.
        /// </summary>
        public static Feedback FromDataReader(IDataReader dr)
        {
            var item = new Feedback()
            {
                Id = dr.GetInt32(0),
                Email = dr.GetString(1),
                Message = dr.GetString(2),
            };
            // Response and Done stay null until Update has run for this row, so both are checked
            // with IsDBNull before reading.
            item.Response = dr.IsDBNull(3) ? null : dr.GetString(3);
            item.Created = dr.GetDateTime(4);
            item.Done = dr.IsDBNull(5) ? null : dr.GetDateTime(5);

            return item;
        }

        public static Feedback? GetById(int id)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT * FROM [feedback] WHERE [id]=@id");
            Db.SetParam(com, "@id", id);
            using var dr = com.ExecuteReader();
            if (!dr.Read())
                return null;

            return FromDataReader(dr);
        }
        /// <summary>
        /// The reader is consumed lazily, so the connection stays open until the caller finishes or
        /// disposes the enumeration.
        /// </summary>
        public static IEnumerable<Feedback> GetList(bool loadDone = false)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT * FROM [feedback] WHERE [done] IS NULL");

            // With loadDone true, the whole query is replaced so that rows already answered are
            // returned as well.
            if (loadDone)
                com.CommandText = Db.SQL("SELECT * FROM [feedback]");

            using var dr = com.ExecuteReader();
            while (dr.Read())
                yield return FromDataReader(dr);
        }
        public static Feedback? Create(string email, string message)
        {
            // The time is taken once so that the stored row and the returned object carry the same
            // Created value.
            DateTime now = DateTime.Now;

            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("INSERT INTO [feedback] ([email], [message], [created])" +
                " OUTPUT INSERTED.id" +
                " VALUES (@email, @msg, @created)");
            Db.SetParam(com, "@email", email);
            Db.SetParam(com, "@msg", message);
            Db.SetParam(com, "@created", now);
            var res = com.ExecuteScalar();
            if (res == null)
                return null;

            // Response and Done are left unset here, matching the NULL columns of a freshly
            // inserted row.
            return new Feedback()
            {
                Id = (int)res,
                Email = email,
                Message = message,
                Created = now,
            };
        }

        public void Update()
        {
            // A null Response is written as an empty string.
            if (string.IsNullOrEmpty(Response))
                Response = string.Empty;

            // Setting Done marks the feedback as handled, and GetList with its default argument
            // then skips it.
            Done = DateTime.Now;

            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("UPDATE [feedback] SET [response]=@resp, [done]=@now" +
                " WHERE [id]=@id");
            Db.SetParam(com, "@id", Id);
            Db.SetParam(com, "@resp", Response);
            Db.SetParam(com, "@now", Done);
            com.ExecuteNonQuery();
        }
    }
}
