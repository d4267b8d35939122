/*
 * Holds printer control-code sets and helpers for sending raw jobs to Windows printers. CC_ESC_P2
 * and CC_DPL24C_PLUS fill the inherited string fields with fixed command strings and build byte
 * commands for absolute horizontal and relative vertical moves. CC_Custom either starts a new
 * database row or loads a named record from table "steuerbefehle", picks one of the built-in sets
 * as its base, copies that set's fields and then overrides them from a line-based text blob.
 * SaveConfig writes the same line format back, and moves are handed to the base set.
 * PrinterSupport declares spooler and GDI entry points, filters installed printers against a
 * newline-separated assignment list, and reads device capabilities from a page's graphics handle.
 */
using System;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace FormularModul.CRXI_PrintLib
{
	// ============================================= I M P L E M E N T A T I O N ===========================================================================================================
	// ---------- ESC/P2 ---------------------
	public class CC_ESC_P2 : CC
	{
		/// <summary>
		/// Empty strings leave that command slot without output; every font gets scale -0.5 and
		/// offset 0 as defaults.
		/// </summary>
		public CC_ESC_P2()
		{
			Name = "ESC/P2";
			Italic_On = esc + "4";
			Italic_Off = esc + "5";
			Bold_On = esc + "E";
			Bold_Off = esc + "F";
			Underline_On = esc + "-" + "<1>";
			Underline_Off = esc + "-" + "<0>";
			DraftQ = esc + "x" + "<0>";
			LetterQ = esc + "x" + "<1>";
			Prolog = "";
			Epilog = "";
			Unidir = esc + "U" + "<1>";
			Bidir = esc + "U" + "<0>";
			Paper1 = "";
			Paper2 = "";
			Paper3 = "";
			Font1 = "";
			Font2 = "";
			Font3 = "";
			Font4 = "";
			Font5 = "";
			Font1_Scale = -0.5F;
			Font2_Scale = -0.5F;
			Font3_Scale = -0.5F;
			Font4_Scale = -0.5F;
			Font5_Scale = -0.5F;
			Font1_Offset = 0.0F;
			Font2_Offset = 0.0F;
			Font3_Offset = 0.0F;
			Font4_Offset = 0.0F;
			Font5_Offset = 0.0F;
			Slot1 = esc + "^Y1";
			Slot2 = esc + "^Y2";
			Slot3 = "";
			Cust1 = "";
			Cust2 = "";
			Cust3 = "";
			Cust4 = "";
			Cust5 = "";
			Cust6 = "";
		}

		/// <summary>
		/// Positions below 1 are raised to 1, then split into a low byte and a high byte masked to
		/// 7 bits, e.g. 300 gives 1B 24 2C 01. Positions from 32768 up lose their top bits through
		/// that mask.
		/// </summary>
		public override byte[] MoveAbs_X(int XPos)
		{
			if (XPos < 1) XPos = 1;
			return new byte[] { 0x1B, 0x24, ((byte)(XPos % 256)), ((byte)((XPos >> 8) & 127)) };
		}

		/// <summary>
		/// Distances below 1 become 1; larger ones are emitted as several commands of at most 32767
		/// units each. Example: 40000 gives one command with bytes 255,127 (32767), then one with
		/// 65,28 (7233).
		/// </summary>
		public override byte[] MoveRel_Y(int YPos)
		{
			if (YPos < 1) YPos = 1;
			// Prefix reused for every chunk; the trailing 0x02 0x00 is the little-endian count of
			// the two parameter bytes written after it.
			byte[] index = new byte[] { 0x1B, 0x28, 0x76, 0x02, 0x00 };
			MemoryStream bs = new MemoryStream();
			while (YPos > 0)
			{
				int value;
				if (YPos > 32767)
				{
					value = 32767;
					YPos -= 32767;
				}
				else
				{
					value = YPos;
					YPos = 0;
				}

				bs.Write(index, 0, 5);
				bs.WriteByte((byte)(value % 256));
				bs.WriteByte((byte)((value >> 8) & 127));
			}
			return bs.ToArray();
		}
	}

	// ========================= DPL 24C PLUS
	public class CC_DPL24C_PLUS : CC
	{
		public CC_DPL24C_PLUS()
		{
			Name = "DPL24C PLUS";
			Italic_On = esc + "4";
			Italic_Off = esc + "5";
			Bold_On = esc + "G";
			Bold_Off = esc + "H";
			Underline_On = esc + "-" + "<1>";
			Underline_Off = esc + "-" + "<0>";
			DraftQ = esc + "eq" + "<2>";
			LetterQ = esc + "eq" + "<0>";
			Prolog = "";
			Epilog = "";
			Unidir = esc + "U" + "<1>";
			Bidir = esc + "U" + "<0>";
			Paper1 = "";
			Paper2 = "";
			Paper3 = "";
			Font1 = "";
			Font2 = "";
			Font3 = "";
			Font4 = "";
			Font5 = "";
			Font1_Scale = -0.5F;
			Font2_Scale = -0.5F;
			Font3_Scale = -0.5F;
			Font4_Scale = -0.5F;
			Font5_Scale = -0.5F;
			Font1_Offset = 0.0F;
			Font2_Offset = 0.0F;
			Font3_Offset = 0.0F;
			Font4_Offset = 0.0F;
			Font5_Offset = 0.0F;
			Slot1 = esc + "^Y1";
			Slot2 = esc + "^Y2";
			Slot3 = esc + "^YE";
			Cust1 = "";
			Cust2 = "";
			Cust3 = "";
			Cust4 = "";
			Cust5 = "";
			Cust6 = "";
		}

		/// <summary>
		/// Same byte layout as the ESC/P2 variant, but the high byte is not masked to 7 bits, so
		/// positions up to 65535 keep their full value.
		/// </summary>
		public override byte[] MoveAbs_X(int XPos)
		{
			if (XPos < 1) XPos = 1;
			return new byte[] { 0x1B, 0x24, ((byte)(XPos % 256)), ((byte)((XPos >> 8))) };
		}

		/// <summary>
		/// Splits the distance into chunks of at most 999. Each chunk is sent as 1B 65 4A plus its
		/// hundreds, tens and units digits as raw byte values, not ASCII digits. Example: 1234
		/// gives digits 9,9,9 and then 2,3,5 for the remaining 235.
		/// </summary>
		public override byte[] MoveRel_Y(int YPos)
		{
			if (YPos < 1) YPos = 1;
			MemoryStream bs = new MemoryStream();
			while (YPos > 0)
			{
				int value;

				if (YPos > 999)
				{
					value = 999;
					YPos -= 999;
				}
				else
				{
					value = YPos;
					YPos = 0;
				}
				int i0 = value / 100;
				value %= 100;
				int i1 = value / 10;
				value %= 10;
				int i2 = value;

				bs.WriteByte(0x1B);
				bs.WriteByte(0x65);
				bs.WriteByte(0x4A);
				bs.WriteByte((byte)i0);
				bs.WriteByte((byte)i1);
				bs.WriteByte((byte)i2);

			}
			return bs.ToArray();
		}
	}

	// ============================================ benutzerdefinierte Codes =============================================================
	public class CC_Custom : CC
	{
		/// <summary>
		/// With BLoad false, a blank code is prepared and both is_new and modified are set. With
		/// BLoad true, Name may have the form "name;base". With a current user, the record is read
		/// by the whole Name string. Without one, the base comes from the text after ';', or from
		/// the whole name if there is no ';'. In both cases this.Name ends up as the part before
		/// ';'.
		/// </summary>
		public CC_Custom(string Name, bool BLoad)
		{
			Trace.WriteLine(Name, "CC_Custom");
			if (!BLoad) // neuer Code
			{
				is_new = true;
				modified = true;
				this.Name = Name;
				// The always-false WHERE returns no rows, giving only the table schema, with CCID
				// as key column; AddRow provides the single row that SaveConfig later fills.
				zdt = new ZephirDataTable(DbConnection.Current, "steuerbefehle", "SELECT * FROM steuerbefehle WHERE FALSE", null, new string[] { "CCID" });
				zdt.AddRow();
			}
			else
			{ // lade vorhandenen Code
				// ermittle Codebasis
				string baseName = "";
				// The split count of 2 keeps any further ';' inside T[1]; "Custom A; ESC/P2" gives
				// "Custom A" and " ESC/P2".
				string[] T = Name.Trim().Split(new char[] { ';' }, 2);
				if (User.Current != null)
				{
					// Single quotes are doubled so the name stays inside the SQL string literal.
					zdt = new ZephirDataTable(DbConnection.Current, "steuerbefehle", "SELECT * FROM steuerbefehle WHERE aName='" + Name.Replace("'", "''") + "'", null, new string[] { "CCID" });
					if (zdt.RowCount == 0)
					{
						throw new Exception("ZFormatEngine: Es wurde kein gültiger DruckerCode gefunden #1 (" + Name + ")");
					}
					Comment = zdt.GetString("tBeschreibung");
					baseName = zdt.GetString("aBaseCC");
					AsgPrinter = zdt.GetString("tDruckerzuordnung");
					// Only a stored codepage of exactly 850 sets CP850; any other value clears it.
					CP850 = zdt.GetInt32("Codepage") == 850;
				}
				else if (T.Length == 1)
				{
					baseName = T[0];
				}
				else if (T.Length > 1)
				{
					baseName = T[1].Trim();
				}

				// A two-part name with an empty base, e.g. "X;", passes this check but is rejected
				// by the switch default below.
				if (baseName == "" && T.Length < 2)
				{
					throw new Exception(Sprachtools.Translate("ZFormatEngine: Es wurde kein gültiger DruckerCode gefunden #2"));
				}

				this.Name = T[0];

				// Matching ignores case through ToUpper; only these four base names are accepted,
				// and any other name throws.
				switch (baseName.ToUpper())
				{
					case "DPL24C PLUS":
						BaseCC = new CC_DPL24C_PLUS();
						break;
					case "EPSON FX/LX":
						BaseCC = new CC_Epson_FX_LX();
						break;
					case "PCL III":
						BaseCC = new CC_PCL_III();
						break;
					case "ESC/P2":
						BaseCC = new CC_ESC_P2();
						break;
					default: throw new System.Exception(Sprachtools.Translate("ZFormatEngine: Es wurde kein gültiger DruckerCode gefunden #3"));
				}
				// Copies every command field from the base so that LoadConfig only has to override
				// keys present in the blob; Prolog and Epilog are reset to empty instead of
				// copied, and OffsetX/OffsetY are not taken over.
				DpiX = BaseCC.DpiX;
				DpiY = BaseCC.DpiY;
				Bold_On = BaseCC.Bold_On;
				Bold_Off = BaseCC.Bold_Off;
				Italic_On = BaseCC.Italic_On;
				Italic_Off = BaseCC.Italic_Off;
				Underline_On = BaseCC.Underline_On;
				Underline_Off = BaseCC.Underline_Off;
				LetterQ = BaseCC.LetterQ;
				DraftQ = BaseCC.DraftQ;
				Prolog = "";
				Epilog = "";
				Unidir = BaseCC.Unidir;
				Bidir = BaseCC.Bidir;
				Font1 = BaseCC.Font1;
				Font2 = BaseCC.Font2;
				Font3 = BaseCC.Font3;
				Font4 = BaseCC.Font4;
				Font5 = BaseCC.Font5;
				Paper1 = BaseCC.Paper1;
				Paper2 = BaseCC.Paper2;
				Paper3 = BaseCC.Paper3;
				Font1_Scale = BaseCC.Font1_Scale;
				Font2_Scale = BaseCC.Font2_Scale;
				Font3_Scale = BaseCC.Font3_Scale;
				Font4_Scale = BaseCC.Font4_Scale;
				Font5_Scale = BaseCC.Font5_Scale;
				Font1_Offset = BaseCC.Font1_Offset;
				Font2_Offset = BaseCC.Font2_Offset;
				Font3_Offset = BaseCC.Font3_Offset;
				Font4_Offset = BaseCC.Font4_Offset;
				Font5_Offset = BaseCC.Font5_Offset;
				Slot1 = BaseCC.Slot1;
				Slot2 = BaseCC.Slot2;
				Slot3 = BaseCC.Slot3;
				Cust1 = BaseCC.Cust1;
				Cust2 = BaseCC.Cust2;
				Cust3 = BaseCC.Cust3;
				Cust4 = BaseCC.Cust4;
				Cust5 = BaseCC.Cust5;
				Cust6 = BaseCC.Cust6;
				// zdt only exists when the user branch above ran, so the blob is read only in that
				// case.
				if (User.Current != null)
				{
					LoadConfig(this.Name);
				}
			}
		}

		/// <summary>
		/// Reads the "tCodes" blob line by line. The first two characters are the key, one
		/// separator character is skipped, and the rest is the value. Lines shorter than 4
		/// characters are ignored, so "S1 " with no value keeps the base value. Unknown keys are
		/// ignored, and a repeated key overwrites the earlier one.
		/// </summary>
		public void LoadConfig(string Name)
		{
			MemoryStream ms = zdt.GetStream("tCodes");
			StreamReader S = new StreamReader(ms, System.Text.Encoding.Default);
			while (true)
			{
				string L = S.ReadLine();
				if (L == null) break;
				if (L.Length >= 4)
				{
					string Zeilenkopf = L.Substring(0, 2);
					// Removes the key and whatever character follows it, whether or not that
					// character is a space.
					string Zeilenkoerper = L.Remove(0, 3);
					switch (Zeilenkopf)
					{
						case "S1": Font1 = Zeilenkoerper; break;
						case "S2": Font2 = Zeilenkoerper; break;
						case "S3": Font3 = Zeilenkoerper; break;
						case "S4": Font4 = Zeilenkoerper; break;
						case "S5": Font5 = Zeilenkoerper; break;
						// The value holds a scale and an optional offset separated by a space; a
						// missing offset becomes 0, while an empty part from a double space parses
						// to 3.0 through To_Float.
						case "C1":
							string[] PP1 = Zeilenkoerper.Split(' ');
							Font1_Scale = To_Float(PP1[0]);
							Font1_Offset = (PP1.Length > 1) ? To_Float(PP1[1]) : 0.0F;
							break;
						case "C2":
							string[] PP2 = Zeilenkoerper.Split(' ');
							Font2_Scale = To_Float(PP2[0]);
							Font2_Offset = (PP2.Length > 1) ? To_Float(PP2[1]) : 0.0F;
							break;
						case "C3":
							string[] PP3 = Zeilenkoerper.Split(' ');
							Font3_Scale = To_Float(PP3[0]);
							Font3_Offset = (PP3.Length > 1) ? To_Float(PP3[1]) : 0.0F;
							break;
						case "C4":
							string[] PP4 = Zeilenkoerper.Split(' ');
							Font4_Scale = To_Float(PP4[0]);
							Font4_Offset = (PP4.Length > 1) ? To_Float(PP4[1]) : 0.0F;
							break;
						case "C5":
							string[] PP5 = Zeilenkoerper.Split(' ');
							Font5_Scale = To_Float(PP5[0]);
							Font5_Offset = (PP5.Length > 1) ? To_Float(PP5[1]) : 0.0F;
							break;
						case "B1": Cust1 = Zeilenkoerper; break;
						case "B2": Cust2 = Zeilenkoerper; break;
						case "B3": Cust3 = Zeilenkoerper; break;
						case "B4": Cust4 = Zeilenkoerper; break;
						case "B5": Cust5 = Zeilenkoerper; break;
						case "B6": Cust6 = Zeilenkoerper; break;
						case "P1": Paper1 = Zeilenkoerper; break;
						case "P2": Paper2 = Zeilenkoerper; break;
						case "P3": Paper3 = Zeilenkoerper; break;
						case "PR": Prolog = Zeilenkoerper; break;
						case "EP": Epilog = Zeilenkoerper; break;
						// Numeric keys go through To_Int32, so unparsable values become 0.
						case "OX": OffsetX = To_Int32(Zeilenkoerper); break;
						case "OY": OffsetY = To_Int32(Zeilenkoerper); break;
						case "DX": DpiX = To_Int32(Zeilenkoerper); break;
						case "DY": DpiY = To_Int32(Zeilenkoerper); break;
						case "F1": Bold_On = Zeilenkoerper; break;
						case "F0": Bold_Off = Zeilenkoerper; break;
						case "K1": Italic_On = Zeilenkoerper; break;
						case "K0": Italic_Off = Zeilenkoerper; break;
						case "U1": Underline_On = Zeilenkoerper; break;
						case "U0": Underline_Off = Zeilenkoerper; break;
						case "BQ": LetterQ = Zeilenkoerper; break;
						case "EQ": DraftQ = Zeilenkoerper; break;
						case "UD": Unidir = Zeilenkoerper; break;
						case "BD": Bidir = Zeilenkoerper; break;
						case "E1": Slot1 = Zeilenkoerper; break;
						case "E2": Slot2 = Zeilenkoerper; break;
						case "E3": Slot3 = Zeilenkoerper; break;
					}
				}
			}
			ms.Close();
			S.Close();
		}

		public override byte[] MoveAbs_X(int XPos)
		{
			return BaseCC.MoveAbs_X(XPos);
		}

		public override byte[] MoveRel_Y(int YPos)
		{
			return BaseCC.MoveRel_Y(YPos);
		}

		/// <summary>
		/// Saving a custom set always goes through SaveConfig.
		/// </summary>
		public override void Save()
		{
			SaveConfig();
		}

		/// <summary>
		/// Writes the name and, when a base exists, the base name, then serialises every field with
		/// the same two-letter keys LoadConfig reads, so a save followed by a load restores the
		/// fields. Scale and offset are rounded to two decimals using the current culture's format,
		/// which is also the culture used by To_Float on reading.
		/// </summary>
		public void SaveConfig()
		{
			zdt["aName"] = Name;
			if (BaseCC != null)
			{
				zdt["aBaseCC"] = BaseCC.Name;
			}
			MemoryStream ms = new MemoryStream();
			StreamWriter S = new StreamWriter(ms, System.Text.Encoding.Default);
			S.WriteLine("S1 " + Font1);
			S.WriteLine("S2 " + Font2);
			S.WriteLine("S3 " + Font3);
			S.WriteLine("S4 " + Font4);
			S.WriteLine("S5 " + Font5);
			S.WriteLine("C1 " + Font1_Scale.ToString("N2") + " " + Font1_Offset.ToString("N2"));
			S.WriteLine("C2 " + Font2_Scale.ToString("N2") + " " + Font2_Offset.ToString("N2"));
			S.WriteLine("C3 " + Font3_Scale.ToString("N2") + " " + Font3_Offset.ToString("N2"));
			S.WriteLine("C4 " + Font4_Scale.ToString("N2") + " " + Font4_Offset.ToString("N2"));
			S.WriteLine("C5 " + Font5_Scale.ToString("N2") + " " + Font5_Offset.ToString("N2"));
			S.WriteLine("B1 " + Cust1);
			S.WriteLine("B2 " + Cust2);
			S.WriteLine("B3 " + Cust3);
			S.WriteLine("B4 " + Cust4);
			S.WriteLine("B5 " + Cust5);
			S.WriteLine("B6 " + Cust6);
			S.WriteLine("P1 " + Paper1);
			S.WriteLine("P2 " + Paper2);
			S.WriteLine("P3 " + Paper3);
			S.WriteLine("PR " + Prolog);
			S.WriteLine("EP " + Epilog);
			S.WriteLine("OX " + OffsetX.ToString());
			S.WriteLine("OY " + OffsetY.ToString());
			S.WriteLine("DX " + DpiX.ToString());
			S.WriteLine("DY " + DpiY.ToString());
			S.WriteLine("F1 " + Bold_On);
			S.WriteLine("F0 " + Bold_Off);
			S.WriteLine("K1 " + Italic_On);
			S.WriteLine("K0 " + Italic_Off);
			S.WriteLine("U1 " + Underline_On);
			S.WriteLine("U0 " + Underline_Off);
			S.WriteLine("BQ " + LetterQ);
			S.WriteLine("EQ " + DraftQ);
			S.WriteLine("UD " + Unidir);
			S.WriteLine("BD " + Bidir);
			S.WriteLine("E1 " + Slot1);
			S.WriteLine("E2 " + Slot2);
			S.WriteLine("E3 " + Slot3);

			// The description and printer assignment are written to the row only when they differ
			// from the stored values.
			if (zdt.GetString("tBeschreibung") != Comment)
			{
				zdt["tBeschreibung"] = Comment;
			}

			if (zdt.GetString("tDruckerzuordnung") != AsgPrinter)
			{
				zdt["tDruckerzuordnung"] = AsgPrinter;
			}

			// Closing the writer flushes its buffered text into ms; ToArray still works on a
			// closed MemoryStream, so the blob is complete at this point.
			S.Close();
			zdt["tCodes"] = ms.ToArray();
			// The codepage is stored as 850 when CP850 is set and as 8859 otherwise, matching the
			// 850 test in the constructor.
			zdt["Codepage"] = CP850 ? 850 : 8859;
			zdt.Update();
			// The flags are cleared only after Update returns; if Update throws, they keep their
			// previous values.
			is_new = false;
			modified = false;
		}

		/// <summary>
		/// Clamps parsed values to the range -10 to 10, e.g. "-15" gives -10. Text that cannot be
		/// converted yields 3.0 instead of throwing.
		/// </summary>
		private float To_Float(string S)
		{
			try
			{
				float temp = System.Convert.ToSingle(S);
				if (temp < -10)
				{
					return -10;
				}
				else if (temp > 10)
				{
					return 10;
				}
				else
				{
					return temp;
				}
			}
			catch
			{
				return (float)3.0;
			}
		}

		/// <summary>
		/// Any conversion failure, including overflow, yields 0.
		/// </summary>
		private int To_Int32(string S)
		{
			try
			{
				return System.Convert.ToInt32(S);
			}
			catch
			{
				return 0;
			}
		}
	}

	// ============================= PrinterSupport ============================
	public class PrinterSupport
	{

		/// <summary>
		/// Layout passed by reference to StartDocPrinter; the three strings are marshalled as
		/// wide-character pointers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DOC_INFO_1
		{

			[MarshalAs(UnmanagedType.LPWStr)]
			public string pDocName;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string pOutputFile;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string pDataType;
		}

		/// <summary>
		/// Passed by reference to the second OpenPrinter overload; the first overload takes a plain
		/// int in its place.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct PRINTER_DEFAULTS
		{

			public int pDatatype;

			public int pDevMode;

			public int DesiredAccess;
		}


		/// <summary>
		/// Capability indices passed to GetDeviceCaps in GetPrinterCaps.
		/// </summary>
		const int LOGPIXELSX = 88;
		const int LOGPIXELSY = 90;
		const int PHYSICALHEIGHT = 111;
		const int PHYSICALOFFSETX = 112;
		const int PHYSICALOFFSETY = 113;
		const int PHYSICALWIDTH = 110;
		// ================================ externe Funktionsdeklarationen ======
		[DllImport("gdi32.dll")]
		//Für den GetPrinterResoulution-Aufruf
		private static extern int GetDeviceCaps(IntPtr hdc, int capindex);

		// This imports the Spooler API of WINDOWS 
		[DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		internal static extern bool OpenPrinter(
			[MarshalAs(UnmanagedType.LPWStr)] string szPrinter,
			out IntPtr hPrinter,
			int pDefaults
			);

		[DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		static extern bool OpenPrinter(
			[MarshalAs(UnmanagedType.LPWStr)] string szPrinter,
			out IntPtr hPrinter,
			ref PRINTER_DEFAULTS pDefaults
			);

		[DllImport("winspool.drv", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		internal static extern bool ClosePrinter(IntPtr hPrinter);

		[DllImport("winspool.drv", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		internal static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter,
			 int dwBuf, out int dwNeeded);

		[DllImport("winspool.drv", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern UInt32 StartDocPrinter(IntPtr hPrinter, Int32 level, ref DOC_INFO_1 pDocInfo);

		[DllImport("winspool.drv", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern bool EndDocPrinter(IntPtr hPrinter);


		[DllImport("winspool.drv", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern bool StartPagePrinter(IntPtr hPrinter);

		[DllImport("winspool.drv", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern bool EndPagePrinter(IntPtr hPrinter);

		[DllImport("winspool.drv", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

		[DllImport("winspool.drv", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		internal static extern bool AbortPrinter(IntPtr hPrinter);

		// ======================== statische Funktionen ==========================================

		public static System.Collections.ArrayList GetAvailablePrinters(CC CC)
		{
			// The assignment text is split on line feeds into printer names. The result contains
			// installed printers whose name exactly matches an entry, in installed order.
			// Duplicate entries add nothing extra, and an entry that still ends in a carriage
			// return never matches.
			string[] SS = CC.AsgPrinter.Split(Convert.ToChar(System.Convert.ToChar(10)));
			System.Collections.ArrayList R = new System.Collections.ArrayList();
			// zunächst alle bekannten Drucker
			System.Drawing.Printing.PrinterSettings.StringCollection n2 = System.Drawing.Printing.PrinterSettings.InstalledPrinters;

			// Prüfe die aktuelle Liste gegen SS
			System.Collections.ArrayList X = new System.Collections.ArrayList(SS);
			foreach (string N in n2)
			{
				if (X.Contains(N))
				{
					R.Add(N);
				}
			}

			return R;
		}


		// ========================================================
		/// <summary>
		/// Benutzt die GetDeviceCaps-Api
		/// </summary>
		public static PRINTER_CAPS GetPrinterCaps(System.Drawing.Printing.PrintPageEventArgs E)
		{
			// Takes the device context from the page's Graphics, reads resolution, physical size
			// and printable offset, and releases the context in finally even if a query throws.
			// While the context is held, the Graphics object must not be drawn on.
			IntPtr hdc = IntPtr.Zero;
			PRINTER_CAPS result = new PRINTER_CAPS();
			try
			{
				hdc = E.Graphics.GetHdc();
				result.DpiX = GetDeviceCaps(hdc, LOGPIXELSX);
				result.DpiY = GetDeviceCaps(hdc, LOGPIXELSY);
				result.PhysWidth = GetDeviceCaps(hdc, PHYSICALWIDTH);
				result.PhysHeigth = GetDeviceCaps(hdc, PHYSICALHEIGHT);
				result.PhysOffsX = GetDeviceCaps(hdc, PHYSICALOFFSETX);
				result.PhysOffsY = GetDeviceCaps(hdc, PHYSICALOFFSETY);
			}
			finally
			{
				// hdc stays zero if GetHdc itself failed, and in that case there is nothing to
				// release.
				if (!hdc.Equals(IntPtr.Zero)) E.Graphics.ReleaseHdc(hdc);
			}
			return result;
		}
	}
}
