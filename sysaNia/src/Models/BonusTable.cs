/*
 * Holds a fixed in-memory table of level thresholds and percentages for levels 0 to 18, keyed by
 * level and read through Get. BonusHistory.ApplyBonuses reads BonusPercent from it for each
 * leader's level.
 */
namespace sysaNia.Models {
	public class BonusTable {
		public int Level { get; set; }
		/// <summary>
		/// For every level EuSumm is CzSumm divided by 25, for example 10000 and 400 at level 2.
		/// </summary>
		public decimal CzSumm { get; set; }
		public decimal EuSumm { get; set; }
		/// <summary>
		/// Grows by 3 per level, from 3 at level 2 to 51 at level 18, and is 0 for levels 0 and 1.
		/// </summary>
		public int TeamCount { get; set; }
		/// <summary>
		/// Rises by 0.03 per level, from 0.15 at level 1 to 0.66 at level 18, and is 0 at level 0.
		/// </summary>
		public decimal SalePercent { get; set; }
		/// <summary>
		/// Given in percent, not as a fraction: it is 0 for levels 0 and 1, then rises by 0.2 per
		/// level from 0.5 at level 2 to 3.7 at level 18.
		/// </summary>
		public decimal BonusPercent { get; set; }
		/// <summary>
		/// From level 2 to 15 CzSumm steps by 10000 and EuSumm by 400; from 16 to 18 both steps
		/// double, to 20000 and 800.
		/// </summary>
		private static IDictionary<int, BonusTable> Cache { get; set; } = new Dictionary<int, BonusTable> {
			{
				0,
				new BonusTable {
					Level = 0,
					CzSumm = 0,
					EuSumm = 0,
					TeamCount = 0,
					SalePercent = 0.0m,
					BonusPercent = 0.00m,
				}
			},
			{
				1,
				new BonusTable {
					Level = 1,
					CzSumm = 0,
					EuSumm = 0,
					TeamCount = 0,
					SalePercent = 0.15m,
					BonusPercent = 0.00m,
				}
			},
			{
				2,
				new BonusTable {
					Level = 2,
					CzSumm = 10000,
					EuSumm = 400,
					TeamCount = 3,
					SalePercent = 0.18m,
					BonusPercent = 0.5m,
				}
			},
			{
				3,
				new BonusTable {
					Level = 3,
					CzSumm = 20000,
					EuSumm = 800,
					TeamCount = 6,
					SalePercent = 0.21m,
					BonusPercent = 0.7m,
				}
			},
			{
				4,
				new BonusTable {
					Level = 4,
					CzSumm = 30000,
					EuSumm = 1200,
					TeamCount = 9,
					SalePercent = 0.24m,
					BonusPercent = 0.9m,
				}
			},
			{
				5,
				new BonusTable {
					Level = 5,
					CzSumm = 40000,
					EuSumm = 1600,
					TeamCount = 12,
					SalePercent = 0.27m,
					BonusPercent = 1.1m,
				}
			},
			{
				6,
				new BonusTable {
					Level = 6,
					CzSumm = 50000,
					EuSumm = 2000,
					TeamCount = 15,
					SalePercent = 0.30m,
					BonusPercent = 1.3m,
				}
			},
			{
				7,
				new BonusTable {
					Level = 7,
					CzSumm = 60000,
					EuSumm = 2400,
					TeamCount = 18,
					SalePercent = 0.33m,
					BonusPercent = 1.5m,
				}
			},
			{
				8,
				new BonusTable {
					Level = 8,
					CzSumm = 70000,
					EuSumm = 2800,
					TeamCount = 21,
					SalePercent = 0.36m,
					BonusPercent = 1.7m,
				}
			},
			{
				9,
				new BonusTable {
					Level = 9,
					CzSumm = 80000,
					EuSumm = 3200,
					TeamCount = 24,
					SalePercent = 0.39m,
					BonusPercent = 1.9m,
				}
			},
			{
				10,
				new BonusTable {
					Level = 10,
					CzSumm = 90000,
					EuSumm = 3600,
					TeamCount = 27,
					SalePercent = 0.42m,
					BonusPercent = 2.1m,
				}
			},
			{
				11,
				new BonusTable {
					Level = 11,
					CzSumm = 100000,
					EuSumm = 4000,
					TeamCount = 30,
					SalePercent = 0.45m,
					BonusPercent = 2.3m,
				}
			},
			{
				12,
				new BonusTable {
					Level = 12,
					CzSumm = 110000,
					EuSumm = 4400,
					TeamCount = 33,
					SalePercent = 0.48m,
					BonusPercent = 2.5m,
				}
			},
			{
				13,
				new BonusTable {
					Level = 13,
					CzSumm = 120000,
					EuSumm = 4800,
					TeamCount = 36,
					SalePercent = 0.51m,
					BonusPercent = 2.7m,
				}
			},
			{
				14,
				new BonusTable {
					Level = 14,
					CzSumm = 130000,
					EuSumm = 5200,
					TeamCount = 39,
					SalePercent = 0.54m,
					BonusPercent = 2.9m,
				}
			},
			{
				15,
				new BonusTable {
					Level = 15,
					CzSumm = 140000,
					EuSumm = 5600,
					TeamCount = 42,
					SalePercent = 0.57m,
					BonusPercent = 3.1m,
				}
			},
			{
				16,
				new BonusTable {
					Level = 16,
					CzSumm = 160000,
					EuSumm = 6400,
					TeamCount = 45,
					SalePercent = 0.60m,
					BonusPercent = 3.3m,
				}
			},
			{
				17,
				new BonusTable {
					Level = 17,
					CzSumm = 180000,
					EuSumm = 7200,
					TeamCount = 48,
					SalePercent = 0.63m,
					BonusPercent = 3.5m,
				}
			},
			{
				18,
				new BonusTable {
					Level = 18,
					CzSumm = 200000,
					EuSumm = 8000,
					TeamCount = 51,
					SalePercent = 0.66m,
					BonusPercent = 3.7m,
				}
			},
		};
		/// <summary>
		/// Returns null for any level outside 0 to 18 instead of throwing; callers get the shared
		/// cached instance, so changing its properties changes it for every later caller.
		/// </summary>
		public static BonusTable Get(int level) {
			if (!Cache.ContainsKey(level)) {
				return null;
			}
			return Cache[level];
		}
	}
}
