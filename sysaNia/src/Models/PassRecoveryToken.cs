/*
 * Issues and redeems password recovery tokens stored as email and GUID pairs in
 * pass_recovery_token. Set creates a token for an address, GetEmailByToken resolves a token back
 * to its address, and Clear removes a token once it has been used.
 */
using System;

namespace sysaNia.Models
{
    public static class PassRecoveryToken
    {
        public static string GetEmailByToken(Guid token)
        {
            using var conn = Db.Get();

            var cmd = conn.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [email] FROM [pass_recovery_token] WHERE [token]=@token");
            Db.SetParam(cmd, "@token", token);
            var result = cmd.ExecuteScalar();
            // Both a missing row and a NULL email yield null.
            if (result != null && result != DBNull.Value)
                return (string)result;
            return null;
        }

        public static Guid Set(string email)
        {
            // The stored address is trimmed and lower case; a null email throws here, before any
            // database work.
            email = email.Trim().ToLower();
            var newToken = Guid.NewGuid();

            using var conn = Db.Get();
            var cmd = conn.CreateCommand();
            // Parameters are bound once and the same command runs both statements; the DELETE
            // simply ignores @token.
            Db.SetParam(cmd, "@email", email);
            Db.SetParam(cmd, "@token", newToken);

            // delete old ones, if any
            cmd.CommandText = Db.SQL("DELETE FROM [pass_recovery_token] WHERE [email]=@email");
            // Removing earlier rows first means Set leaves only the new token for this address.
            cmd.ExecuteNonQuery();

            // insert new token
            cmd.CommandText = Db.SQL("INSERT INTO [pass_recovery_token] ([email], [token]) VALUES (@email, @token)");
            cmd.ExecuteNonQuery();

            return newToken;
        }
        public static void Clear(Guid token)
        {
            using var conn = Db.Get();
            var cmd = conn.CreateCommand();
            Db.SetParam(cmd, "@token", token);
            cmd.CommandText = Db.SQL("DELETE FROM [pass_recovery_token] WHERE [token]=@token");
            cmd.ExecuteNonQuery();
        }
    }
}
