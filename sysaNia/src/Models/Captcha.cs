/*
 * Issues and verifies numeric image challenges stored in the captcha table. Generate first purges
 * rows older than 30 minutes. It then draws a random six-digit code onto a noisy 110x36 bitmap,
 * saves it as BMP bytes with a local timestamp and returns the record. The caller shows Bmp and
 * later passes the Id and the user's answer to Check. Check passes only when the answer parses,
 * matches the stored code and the row is then deleted, so each challenge can succeed at most once.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

using static sysaNia.Db;

namespace sysaNia.Models {
	public partial class Captcha: ObservableObject {
		[ObservableProperty]
		public Guid m_Id;
		[ObservableProperty]
		public int m_Code;
		[ObservableProperty]
		public byte[] m_Bmp; // 110x36
		[ObservableProperty]
		public DateTime m_Timestamp;
		private static Captcha FromDataReader(IDataReader dr) {
			// GetBytes with a null buffer returns the field length, which sizes the array before
			// the second call copies the data; columns are read by position as id, code, bmp and
			// ts.
			byte[] bmp = new byte[dr.GetBytes(2, 0, null, 0, 0)];
			dr.GetBytes(2, 0, bmp, 0, bmp.Length);
			return new Captcha {
				Id = dr.GetGuid(0),
				Code = dr.GetInt32(1),
				Bmp = bmp,
				Timestamp = dr.GetDateTime(3),
			};
		}
		public static Captcha Generate() {
			ClearOld();
			Guid id = Guid.NewGuid();
			int code = GetCode();
			using Bitmap bitmap = GetBitmap(code);
			// Local time is used both here and in ClearOld, so the 30-minute age check compares
			// values on the same clock.
			DateTime now = DateTime.Now;
			byte[] bitmapBytes;
			using (MemoryStream ms = new()) {
				// Stored as uncompressed BMP, so each row holds the full pixel data.
				bitmap.Save(ms, ImageFormat.Bmp);
				ms.Seek(0, SeekOrigin.Begin);
				bitmapBytes = ms.ToArray();
			}
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("INSERT INTO [captcha] ([id], [code], [bmp], [ts]) VALUES (@id, @code, @bmp, @time)");
				SetParam(cmd, "@id", id);
				SetParam(cmd, "@code", code);
				SetParam(cmd, "@bmp", bitmapBytes);
				SetParam(cmd, "@time", now);
				cmd.ExecuteNonQuery();
			}
			return new Captcha {
				Id = id,
				Code = code,
				Bmp = bitmapBytes,
				Timestamp = now,
			};
		}
		public static bool Check(Guid id, string code) {
			// Non-numeric input fails before any database access.
			if (!Int32.TryParse(code, out int int_code)) {
				return false;
			}
			Captcha captcha = GetById(id);
			if (captcha is null) {
				return false;
			}
			// A wrong answer leaves the row in place, so the same challenge can be tried again
			// until it is solved or expires.
			if (captcha.Code != int_code) {
				return false;
			}
			// a solved captcha is used up: only the check that removes it passes
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("DELETE FROM [captcha] WHERE [id]=@id");
				SetParam(cmd, "@id", id);
				return cmd.ExecuteNonQuery() > 0;
			}
		}
		public static Captcha GetById(Guid id) {
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("SELECT * FROM [captcha] WHERE [id]=@id");
				SetParam(cmd, "@id", id);
				using (IDataReader dr = cmd.ExecuteReader()) {
					if (!dr.Read()) { return null; }
					return FromDataReader(dr);
				}
			}
		}
		/// <summary>
		/// Called from every Generate, so expired rows are removed only when a new challenge is
		/// issued.
		/// </summary>
		public static void ClearOld() {
			DateTime limitTime = DateTime.Now.AddMinutes(-30);
			using (IDbConnection db = Db.Get()) {
				IDbCommand cmd = db.CreateCommand();
				cmd.CommandText = SQL("DELETE FROM [captcha] WHERE [ts] < @time");
				SetParam(cmd, "@time", limitTime);
				cmd.ExecuteNonQuery();
			}
		}
		public static int GetCode() {
			// The upper bound is exclusive, so codes run from 100000 to 999998 and always have six
			// digits.
			return RandomNumberGenerator.GetInt32(100000, 999999);
		}
		public static Bitmap GetBitmap(int code) {
			Bitmap bitmap = new Bitmap(110, 36);
			// The font size is 36 * 0.6 = 21.6, truncated to 21.
			using (Font font = new Font(FontFamily.GenericSerif, (int)(bitmap.Height * 0.6))) {
				using (Graphics graphics = Graphics.FromImage(bitmap)) {
					graphics.CompositingQuality = CompositingQuality.HighQuality;
					graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
					// This generator only shapes colours and noise; the code itself comes from
					// RandomNumberGenerator in GetCode.
					Random rand = new Random(DateTime.Now.Millisecond);
					byte[] colors = new byte[6];
					rand.NextBytes(colors);
					Color color1 = Color.FromArgb(colors[0], colors[1], colors[2]);
					Color color2 = Color.FromArgb(colors[3], colors[4], colors[5]);
					// The angle is in degrees and lies between 0 and 1, so the gradient runs
					// almost left to right.
					using (var brush = new LinearGradientBrush(rect, color1, color2, (float)rand.NextDouble())) {
						graphics.FillRectangle(brush, rect);
					}
					// Draws 100 lines of width 3 between random points, each in a random colour at
					// alpha 128 so the background shows through.
					for (int i = 0; i < 100; i++) {
						PointF a = new PointF(
							(float)(rand.NextDouble() * bitmap.Width),
							(float)(rand.NextDouble() * bitmap.Height)
						);
						PointF b = new PointF(
							(float)(rand.NextDouble() * bitmap.Width),
							(float)(rand.NextDouble() * bitmap.Height)
						);
						byte[] colors2 = new byte[3];
						rand.NextBytes(colors2);
						using (Pen pen = new Pen(Color.FromArgb(128, colors2[0], colors2[1], colors2[2]), 3)) {
							graphics.DrawLine(pen, a, b);
						}
					}
					string code_str = code.ToString();
					SizeF size = graphics.MeasureString(code_str, font);
					// Centres the measured text; for example, a text width of 80 gives an x offset
					// of (110 - 80) / 2 = 15.
					PointF point = new PointF((bitmap.Width - size.Width) / 2, (bitmap.Height - size.Height) / 2);
					graphics.FillRectangle(Brushes.Transparent, 0, 0, bitmap.Width, bitmap.Height);
					graphics.DrawString(code_str, font, Brushes.Black, point);
				}
			}
			// The caller owns the returned bitmap and must dispose it, as Generate does with
			// using.
			return bitmap;
		}
	}
}
