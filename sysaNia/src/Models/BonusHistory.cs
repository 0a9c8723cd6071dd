/*
 * Records bonus balance changes per account in the balance_history table and spreads order bonuses
 * up a chain of leaders. ApplyBonuses converts an order's net sum using its currency rate, then
 * walks upward from the buyer's leader. For each leader whose level has a positive bonus percent,
 * it calls Create to insert a history row and then adds the same amount to that leader's balance.
 * GetList streams an account's rows back through FromDataReader, and ReasonAsString turns a stored
 * reason into translated text.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System.Data;

using static sysaNia.Db;

namespace sysaNia.Models {
	public partial class BonusHistory: ObservableObject {
		/// <summary>
		/// Each m_ field backs a generated observable property without the prefix (Id, IdCode and
		/// so on), and the rest of the class uses those properties.
		/// </summary>
		[ObservableProperty]
		public int m_Id;
		[ObservableProperty]
		public string m_IdCode;
		[ObservableProperty]
		public string m_IdNumber;
		[ObservableProperty]
		public int m_OrderId;
		[ObservableProperty]
		public decimal m_Value;
		[ObservableProperty]
		public DateTime m_Timestamp;
		[ObservableProperty]
		public BonusHistoryReasonEnum m_Reason;
		/// <summary>
		/// Reads columns by position, so it relies on SELECT * returning id, account code, account
		/// number, order id, value, timestamp and reason in that order.
		/// </summary>
		private static BonusHistory FromDataReader(IDataReader dr) {
			return new BonusHistory {
				Id = dr.GetInt32(0),
				IdCode = dr.GetString(1),
				IdNumber = dr.GetString(2),
				OrderId = dr.GetInt32(3),
				Value = dr.GetDecimal(4),
				Timestamp = dr.GetDateTime(5),
				Reason = (BonusHistoryReasonEnum)dr.GetInt32(6),
			};
		}
		/// <summary>
		/// The connection opens only when enumeration starts and closes when it ends or the
		/// enumerator is disposed; an account with no rows yields an empty sequence.
		/// </summary>
		public static IEnumerable<BonusHistory> GetList(string idCode, string idNumber) {
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("SELECT * FROM [balance_history] WHERE [account_code]=@code AND [account_number]=@number");
				SetParam(cmd, "@code", idCode);
				SetParam(cmd, "@number", idNumber);
				using (IDataReader dr = cmd.ExecuteReader()) {
					while (dr.Read()) { yield return FromDataReader(dr); }
				}
			}
		}
		/// <summary>
		/// Returns null without writing when the account is unknown, and also returns null when the
		/// insert yields no id; otherwise the result carries the new database id and the same UTC
		/// timestamp that was stored.
		/// </summary>
		public static BonusHistory Create(string accCode, string accNumber, int orderId, decimal value, BonusHistoryReasonEnum reason) {
			// если нет такого аккаунта - ничего не делаем
			if (Account.GetById(accCode, accNumber) is null) { return null; }
			DateTime now = DateTime.UtcNow;
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("INSERT INTO [balance_history] ([account_code], [account_number], [order_id], [value], [ts], [reason]) OUTPUT INSERTED.Id VALUES (@accCode, @accNumber, @orderId, @value, @ts, @reason)");
				SetParam(cmd, "@accCode", accCode);
				SetParam(cmd, "@accNumber", accNumber);
				SetParam(cmd, "@orderId", orderId);
				SetParam(cmd, "@value", value);
				SetParam(cmd, "@ts", now);
				// The reason is sent as a byte, so the stored values are the enum numbers 1 to 6.
				SetParam(cmd, "@reason", (byte)reason);
				object o = cmd.ExecuteScalar();
				if (o is null || Equals(o, DBNull.Value)) {
					return null;
				}
				return new BonusHistory {
					Id = (int)o,
					IdCode = accCode,
					IdNumber = accNumber,
					OrderId = orderId,
					Value = value,
					Timestamp = now,
					Reason = reason
				};
			}
		}
		/// <summary>
		/// Returns false only when the buyer's account is missing, and true otherwise, even if no
		/// leader received a bonus.
		/// </summary>
		public static bool ApplyBonuses(Order order) {
			Account account = Account.GetById(order.ClientCode, order.ClientNumber);
			if (account is null) {
				return false;
			}
			Currency currency = Currency.Get(order.CurrencyId);
			// Example: products 1200, discount 200 and currency value 25 give (1200 - 200) / 25 =
			// 40.00.
			decimal summ = Math.Round(((order.ProductsSumm - order.Discount) / currency.Value), 2);
			// Starts at the buyer's leader, not the buyer, and keeps climbing until a leader
			// lookup returns null.
			for (Account acc = Account.GetById(account.IdLeaderCode, account.IdLeaderNumber); acc is not null; acc = Account.GetById(acc.IdLeaderCode, acc.IdLeaderNumber)) {
				BonusTable table = BonusTable.Get(acc.Level);
				if (table is not null) {
					// BonusPercent is a percent, so level 2 with 0.5 gives 0.005, and 40.00 *
					// 0.005 = 0.20; levels 0 and 1 have 0 and so yield no bonus.
					decimal percent = table.BonusPercent / 100;
					decimal bonus = Math.Round(summ * percent, 2);
					if (bonus > 0) {
						// The history row is written before the balance update, and the two are
						// separate calls.
						Create(acc.IdCode, acc.IdNumber, order.Id, bonus, BonusHistoryReasonEnum.Add);
						acc.BonusBalance += bonus;
						acc.Update();
					}
				}
			}
			return true;
		}
		public string ReasonAsString(Guid langId) {
			switch (Reason) {
				case BonusHistoryReasonEnum.Add: return Translate.Get(langId, "Layout_Bonus_Add");
				case BonusHistoryReasonEnum.Cash: return Translate.Get(langId, "Layout_Bonus_Cash");
				case BonusHistoryReasonEnum.Discount: return Translate.Get(langId, "Layout_Bonus_Discount");
				case BonusHistoryReasonEnum.Reset: return Translate.Get(langId, "Layout_Bonus_Reset");
				case BonusHistoryReasonEnum.Refund: return Translate.Get(langId, "Layout_Bonus_Refund");
				case BonusHistoryReasonEnum.Gift: return Translate.Get(langId, "Layout_Bonus_Gift");
				// Any number outside 1 to 6 falls through to the enum's ToString, which yields the
				// plain number.
				default: return Reason.ToString();
			}
		}
		public enum BonusHistoryReasonEnum: int {
			Add = 1,
			Cash = 2,
			Discount = 3,
			Reset = 4,
			Refund = 5,
			Gift = 6,
		}
	}
}
