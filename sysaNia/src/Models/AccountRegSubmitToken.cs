/*
 * Stores one-time registration-submit tokens in the account_regsubmit_token table. Create
 * upper-cases the account and leader code and number, adds a new Guid and the current local time,
 * and inserts the row. GetByToken reads a row back by that Guid. Update later writes only the
 * completion fields Done and Ip for that token. The public properties used throughout are
 * generated by the toolkit from the m_ fields.
 */
using System.Data;

using CommunityToolkit.Mvvm.ComponentModel;

#pragma warning disable CS8602

namespace sysaNia.Models
{
    public partial class AccountRegSubmitToken : ObservableObject
    {
        [ObservableProperty] public string m_AccCode;
        [ObservableProperty] public string m_AccNumber;
        [ObservableProperty] public string m_LeaderCode;
        [ObservableProperty] public string m_LeaderNumber;
        [ObservableProperty] public Guid m_Token;
        [ObservableProperty] public DateTime m_Created;
        [ObservableProperty] public DateTime? m_Done;
        [ObservableProperty] public string m_Ip;

        /// <summary>
        /// Reads by column position, so ordinals 0–7 must follow the table's column order, because
        /// GetByToken uses SELECT *; done and ip are the only columns read as nullable.
        /// </summary>
        static AccountRegSubmitToken FromDataReader(IDataReader dr) => new AccountRegSubmitToken
        {
            AccCode = dr.GetString(0),
            AccNumber = dr.GetString(1),
            LeaderCode = dr.GetString(2),
            LeaderNumber = dr.GetString(3),
            Token = dr.GetGuid(4),
            Created = dr.GetDateTime(5),
            Done = dr.IsDBNull(6) ? null : dr.GetDateTime(6),
            Ip = dr.IsDBNull(7) ? null : dr.GetString(7)
        };

        public static AccountRegSubmitToken Create(string accCode, string accNumber, string leaderCode, string leaderNumber)
        {
            // Any exception, including a null argument reaching ToUpper or a failed insert, makes
            // Create return null instead of throwing, so callers must check the result.
            try
            {
                // Done and Ip stay null here, and the insert leaves those columns out, so a fresh
                // token counts as not yet used.
                var res = new AccountRegSubmitToken
                {
                    AccCode = accCode.ToUpper(),
                    AccNumber = accNumber.ToUpper(),
                    LeaderCode = leaderCode.ToUpper(),
                    LeaderNumber = leaderNumber.ToUpper(),
                    Token = Guid.NewGuid(),
                    Created = DateTime.Now
                };

                using var db = Db.Get();

                using var cmd = db.CreateCommand();

                cmd.CommandText = Db.SQL("INSERT INTO [account_regsubmit_token] ([acc_code], [acc_number], [leader_code], [leader_number], [token], [created]) VALUES (@accCode, @accNumber, @leaderCode, @leaderNumber, @token, @created)");

                Db.SetParam(cmd, "@accCode", res.AccCode);
                Db.SetParam(cmd, "@accNumber", res.AccNumber);
                Db.SetParam(cmd, "@leaderCode", res.LeaderCode);
                Db.SetParam(cmd, "@leaderNumber", res.LeaderNumber);
                Db.SetParam(cmd, "@token", res.Token);
                Db.SetParam(cmd, "@created", res.Created);

                cmd.ExecuteNonQuery();

                // Reached only after ExecuteNonQuery succeeds, so a returned token always has a
                // stored row.
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static AccountRegSubmitToken GetByToken(Guid token)
        {
            using var db = Db.Get();

            using var cmd = db.CreateCommand();

            cmd.CommandText = Db.SQL("SELECT * FROM [account_regsubmit_token] WHERE [token]=@token");

            Db.SetParam(cmd, "@token", token);

            using var dr = cmd.ExecuteReader();

            // Only the first matching row is used; no match gives null.
            return dr.Read() ? FromDataReader(dr) : null;
        }

        /// <summary>
        /// Only done and ip are written, keyed by Token; changes to the code, number or Created
        /// properties are never saved.
        /// </summary>
        public void Update()
        {
            using var db = Db.Get();

            using var cmd = db.CreateCommand();

            cmd.CommandText = Db.SQL("UPDATE [account_regsubmit_token] SET [done]=@done, [ip]=@ip WHERE [token]=@token");
            Db.SetParam(cmd, "@token", Token);
            Db.SetParam(cmd, "@done", Done);
            Db.SetParam(cmd, "@ip", Ip);

            cmd.ExecuteNonQuery();
        }
    }
}
