/*
 * Builds and decodes packed form IDs and picks which stored form a caller gets. One int holds a
 * module, mask, submask and variant in separate bit fields. EncodeID, DecodeID and the GetMinMax
 * helpers turn one ID into the range of sibling IDs that a query searches. FormularIDAusgeben runs
 * the lookup: it encodes the ID, takes a range, builds the base query in AbfrageZusammenbauen1,
 * lets PrefSprachID choose a language by counting forms against that query, adds the language
 * filter in AbfrageZusammenbauen2, then tries the user's saved preference before falling back to
 * the first query row. Registry flags are read once, in the static constructor.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using Microsoft.Win32;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

using Daten.Basis.Formulare;


#endregion Usings

namespace FormularModul
{
	public class Tools
	{
		/// <summary>
		/// True only when the registry value ExportDataSets is "1" and DSExportPath names a
		/// directory that exists.
		/// </summary>
		public static readonly bool bExportDataSets;
		/// <summary>
		/// Set only when VendorForms holds one specific string other than "1", so it and
		/// bVendorForms are never both true.
		/// </summary>
		public static readonly bool bOverrideForms;
		public static readonly bool bVendorForms;

		/// <summary>
		/// Layout of a form ID: bits 24-30 module (0-127), bits 16-23 mask (0-255), bits 10-15
		/// submask (0-63), bits 0-9 variant (0-1023); bit 31 stays clear, so IDs are positive.
		/// FormularBits is every field except the variant.
		/// </summary>
		public const int FormularBits = 0x7FFF_FC00; //alle Bits für alle IDs des Formulars (Variante+SubMaske+Maske)
		public const int MaskeBits = 0x00FF_0000;
		public const int ModulBits = 0x7F00_0000;
		public const int SubMaskeBits = 0x0000_FC00;
		public const int VarianteBits = 0x0000_03FF;
		/// <summary>
		/// Bit 9 is the top variant bit. Variants 1-511 (VendorVarBits) form the vendor half and
		/// 512-1023 the other half, as the ref overload of GetMinMaxVariante splits them.
		/// </summary>
		public const int VendorMask = 0x0000_200;
		public const int VendorVarBits = 0x001FF;

		/// <summary>
		/// Stays empty unless export was enabled and the path was checked.
		/// </summary>
		public static readonly string DSExportPath;

		/// <summary>
		/// Sets defaults first, so any registry failure below leaves every flag false and the path
		/// empty.
		/// </summary>
		static Tools()
		{
			bExportDataSets = false;
			bOverrideForms = false;
			bVendorForms = false;
			DSExportPath = "";
			try
			{
				// CreateSubKey opens the key under the current user, or creates it if it is
				// missing; the empty catch swallows any exception.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
				{
					// This value is compared untrimmed, while ExportDataSets below is trimmed.
					string s = key.GetValue("VendorForms", "0").ToString();
					bVendorForms = s == "1";
					bOverrideForms = s == "OvErRiDe_FoRmS";

					s = key.GetValue("ExportDataSets", "0").ToString().Trim();
					bExportDataSets = s == "1";
					if (bExportDataSets)
					{
						s = key.GetValue("DSExportPath", "").ToString().Trim();
						// Export is switched back off when the path is blank or not an existing
						// directory.
						if (s == "" || !Directory.Exists(s))
							bExportDataSets = false;
						else
						{
							DSExportPath = s;
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Doubles backslashes and single quotes so text can sit inside a quoted SQL literal, e.g.
		/// a'b\c becomes a''b\\c; null passes through as null.
		/// </summary>
		private static string SqlMaskieren(string Text)
		{
			return Text?.Replace(@"\", @"\\").Replace("'", "''");
		}

		#region AbfrageZusammenbauen1
		/// <summary>
		/// Returns a SELECT over formulare for IDs in [Min_id, Max_id] that are not locked and
		/// whose GueltigAb/GueltigBis window contains the current application version as an int.
		/// The result always ends in its WHERE clause and its first "FROM" is the main FROM.
		/// PrefSprachID and AbfrageZusammenbauen2 rely on both when they append conditions.
		/// </summary>
		public static string AbfrageZusammenbauen1(int Min_id, int Max_id, List<int> Orte)
		{
			string Abfrage = "";

			// Without locations, no joins are built. With locations, the query left-joins areas,
			// addresses and places that share a place name with Orte[0]. Left joins keep every
			// matching form row whatever the join finds.
			if (Orte != null && Orte.Count > 0)
			{
				Abfrage = "SELECT DISTINCT f.FormularID,f.aName,f.Timestamp,f.aFormCodes,f.Version,aFilialdateiXML,f.SpracheID \n" +
					" FROM formulare f \n" +
					" LEFT JOIN bereiche b ON b.BereicheID=f.BereicheID \n" +
					" LEFT JOIN anschrift a ON a.AnschriftID=b.AnschriftID \n" +
					" LEFT JOIN ort o ON o.aOrt=a.aOrt AND o.OrtID IN( \n" +
					"SELECT OrtID  \n" +
					"FROM ort \n" +
					"WHERE aOrt=( \n" +
					"SELECT aOrt \n" +
					"FROM ort \n" +
					$"WHERE OrtID={Orte[0]})) \n" +
					$" WHERE f.FormularID BETWEEN {Min_id} AND {Max_id} AND f.bGesperrt<>1" +
					$" AND (GueltigAb IS NULL OR GueltigAb<={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})" +
					$" AND (GueltigBis IS NULL OR GueltigBis>={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})";

				// A second, different location wins only if an inner-join count finds at least one
				// form tied to that place name; otherwise the Orte[0] query stays.
				if (Orte.Count >= 2)
					if (Convert.ToInt32(Orte[0]) != Convert.ToInt32(Orte[1]))
					{
						string Abfrage2 =
							"SELECT COUNT(DISTINCT f.FormularID) " +
							"\nFROM formulare f " +
							"\nJOIN bereiche b ON b.BereicheID=f.BereicheID " +
							"\nJOIN anschrift a ON a.AnschriftID=b.AnschriftID " +
							"\nJOIN ort o ON o.aOrt=a.aOrt AND o.OrtID IN( " +
							"\nSELECT OrtID " +
							"\nFROM ort " +
							"\nWHERE aOrt=( " +
							"\nSELECT aOrt \n" +
							"FROM ort \n" +
							$"WHERE OrtID={Orte[1]}))" +
							$" WHERE f.FormularID BETWEEN {Min_id} AND {Max_id} AND f.bGesperrt<>1" +
							$" AND (GueltigAb IS NULL OR GueltigAb<={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})" +
							$" AND (GueltigBis IS NULL OR GueltigBis>={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})";

						// The count returns one row; any other shape leaves the first query in
						// place.
						IList Liste = User.Current.Datenbankverbindung.getSingleColumn_Int32(Abfrage2);
						if (Liste != null && Liste.Count == 1)
							if (Convert.ToInt32(Liste[0]) > 0)
								Abfrage =
									"SELECT DISTINCT f.FormularID,f.aName,f.Timestamp,f.aFormCodes,f.Version,aFilialdateiXML,f.SpracheID " +
									"\nFROM formulare f " +
									"\nJOIN bereiche b ON b.BereicheID=f.BereicheID " +
									"\nJOIN anschrift a ON a.AnschriftID=b.AnschriftID " +
									"\nJOIN ort o ON o.aOrt=a.aOrt AND o.OrtID IN( " +
									"\nSELECT OrtID " +
									"\nFROM ort " +
									"\nWHERE aOrt=( " +
									"\nSELECT aOrt \n" +
									"FROM ort \n" +
									$"WHERE OrtID={Orte[1]})) \n" +
									$"WHERE f.FormularID BETWEEN {Min_id} AND {Max_id} AND f.bGesperrt<>1" +
									$" AND (GueltigAb IS NULL OR GueltigAb<={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})" +
									$" AND (GueltigBis IS NULL OR GueltigBis>={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})";

					}
			}
			else
				Abfrage = "SELECT DISTINCT f.FormularID,f.aName,f.Timestamp,f.aFormCodes,f.Version,aFilialdateiXML,f.SpracheID " +
					"\nFROM formulare f " +
					$"\nWHERE f.FormularID BETWEEN {Min_id} AND {Max_id} AND f.bGesperrt<>1" +
					$" AND (GueltigAb IS NULL OR GueltigAb<={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})" +
					$" AND (GueltigBis IS NULL OR GueltigBis>={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})";

			return Abfrage;
		}
		#endregion AbfrageZusammenbauen1

		#region AbfrageZusammenbauen2
		/// <summary>
		/// null limits the query to forms with no language, a nonzero ID allows that language or
		/// none, and 0 adds nothing. The text is appended directly after the query's last
		/// character.
		/// </summary>
		public static string AbfrageZusammenbauen2(string Abfrage, int? PrefSprachID)
		{
			if (!PrefSprachID.HasValue)
				Abfrage += "AND f.SpracheID IS NULL";
			else if (PrefSprachID != 0)
				Abfrage += $"AND (f.SpracheID={PrefSprachID} OR f.SpracheID IS NULL)";
			return Abfrage;
		}
		#endregion AbfrageZusammenbauen2

		/// <summary>
		/// Reverses EncodeID by masking and shifting each field. E.g. 0x05020403 gives module 5,
		/// mask 2, submask 1, variant 3. The module number is looked up through
		/// ModulNummer.GetByID.
		/// </summary>
		public static void DecodeID(int id, out ModulNummer ModulID, out Formularmasken.Maske Maske, out Formularmasken.SubMaske SubMaske, out int Variante)
		{
			ModulID = ModulNummer.GetByID((id & ModulBits) >> 24);
			Maske = (Formularmasken.Maske)((id & MaskeBits) >> 16);
			SubMaske = (Formularmasken.SubMaske)((id & SubMaskeBits) >> 10);
			Variante = id & VarianteBits;
		}
		/// <summary>
		/// Variant bits stay 0, so the result is the base ID whose variant range GetMinMaxVariante
		/// searches. Each part is masked to its field, so an oversized value loses its high bits
		/// instead of spilling into the next field.
		/// </summary>
		public static int EncodeID(ModulNummer ModulID, Formularmasken.Maske Maske, Formularmasken.SubMaske SubMaske)
		{
			return ((int)ModulID << 24 & ModulBits) +
					((int)Maske << 16 & MaskeBits) +
					((int)SubMaske << 10 & SubMaskeBits);
		}
		/// <summary>
		/// E.g. module 5, mask 2, submask 1, variant 3: 0x05000000 + 0x00020000 + 0x0400 + 3 =
		/// 0x05020403.
		/// </summary>
		public static int EncodeID(ModulNummer ModulID, Formularmasken.Maske Maske, Formularmasken.SubMaske SubMaske, int Variante)
		{
			return ((int)ModulID << 24 & ModulBits) +
					((int)Maske << 16 & MaskeBits) +
					((int)SubMaske << 10 & SubMaskeBits) +
					(Variante & VarianteBits);
		}

		#region FormularIDAusgeben
		/// <summary>
		/// Returns the chosen form ID, or 0 when no form matches. A user preference for the range
		/// comes first, then the first row of the language-filtered query.
		/// </summary>
		public static int FormularIDAusgeben(ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante,
					List<int> Orte, int SprachID, string Parameter)
		{
			int Id = 0;
			// An empty parameter is turned into null, so both ask PrefFormID for "aParamName IS
			// NULL".
			string Param = string.IsNullOrEmpty(Parameter) ? null : Parameter;

			int id = EncodeID(ModulID, MaskeID, SubMaskeID, Variante);
			ColumnDescriptor[] Spalten = new ColumnDescriptor[] {
				new ColumnDescriptor("BlobGeladen", "tinyint"),
				new ColumnDescriptor("blobDaten", "medium blob") };

			// A nonzero variant searches only that exact ID. Variant 0 searches variants 1-1023 of
			// the same module, mask and submask.
			GetMinMaxVariante(id, out int Min_id, out int Max_id, Variante != 0);
			string Abfrage = AbfrageZusammenbauen1(Min_id, Max_id, Orte);
			// Must run before AbfrageZusammenbauen2, because it derives its count queries from the
			// unfiltered text.
			int? BevorzugteSprachID = PrefSprachID(SprachID, Abfrage);
			Abfrage = AbfrageZusammenbauen2(Abfrage, BevorzugteSprachID);

			// Passing 0 makes PrefFormID skip its shortcut and query formular_pref.
			Id = PrefFormID(0, Min_id, Max_id, Param, BevorzugteSprachID);
			if (!DatensatzToolkit.IsValidID(Id))
			{
				ZephirDataTable Formulare = new ZephirDataTable(User.Current.Datenbankverbindung, Abfrage, Spalten);
				// Only the first row is read. The query has no ORDER BY, so which form is first is
				// up to the database.
				while (!Formulare.EOF)
				{
					Id = Formulare.GetInt32("FormularID");
					break;
				}
			}
			return Id;
		}

		#endregion FormularIDAusgeben

		/// <summary>
		/// Range covers every submask and variant under one module and mask, skipping the all-zero
		/// one. E.g. base 0x05020000 gives 0x05020001 to 0x0502FFFF.
		/// </summary>
		public static void GetMinMaxSubmaske(int id, out int MinSubmaske, out int MaxSubmaske)
		{
			int IDOhneSubmaske = id & (ModulBits | MaskeBits);
			MinSubmaske = IDOhneSubmaske + 1;
			MaxSubmaske = IDOhneSubmaske + (SubMaskeBits | VarianteBits);
		}

		/// <summary>
		/// With Gleichheit the range is the ID itself. Otherwise, e.g. 0x05020403 gives 0x05020401
		/// to 0x050207FF, i.e. variants 1-1023, with variant 0 excluded.
		/// </summary>
		public static void GetMinMaxVariante(int id, out int MinVariante, out int MaxVariante, bool Gleichheit)
		{
			if (Gleichheit)
			{
				MinVariante = MaxVariante = id;
				return;
			}
			else
			{
				int IDOhneVariante = id & FormularBits;

				MinVariante = IDOhneVariante + 1;
				MaxVariante = IDOhneVariante + VarianteBits;
			}

		}
		/// <summary>
		/// Vendor mode clears bit 9 in the caller's id and searches variants 1-511; otherwise it
		/// searches 512-1023. E.g. base 0x05020400 gives 0x05020401-0x050205FF or
		/// 0x05020600-0x050207FF.
		/// </summary>
		public static void GetMinMaxVariante(ref int id, bool bVendor, out int MinVariante, out int MaxVariante)
		{
			int IDOhneVariante = id & FormularBits;
			if (bVendor)
			{
				IDOhneVariante = IDOhneVariante & ~VendorMask;
				id = id & ~VendorMask;
				MinVariante = IDOhneVariante + 1;
				MaxVariante = IDOhneVariante + VendorVarBits;
			}
			else
			{
				MinVariante = IDOhneVariante + VendorVarBits + 1;
				MaxVariante = IDOhneVariante + VarianteBits;
			}
		}

		#region GetPrefForm
		/// <summary>
		/// Unlike PrefFormID, this path uses the given connection and applies no language or
		/// version-window filter. Any exception ends in the return of 0.
		/// </summary>
		public static int GetPrefForm(DbConnection dbConn, int ID, string Parameter)
		{
			GetMinMaxVariante(ID, out int Min_ID, out int Max_ID, false);
			IList liste;
			try
			{
				//bevorzugte Forminstanz
				dbConn.EnableExceptions();
				// The first lookup is the current user's saved form for this parameter within the
				// variant range, skipping locked forms.
				liste = dbConn.getSingleColumn_Raw($"SELECT p.FormularID " +
					$"FROM formular_pref p " +
					$"JOIN formulare f ON p.FormularID=f.FormularID " +
					$"WHERE p.UserID={User.Current.ID}" +
					$" AND p.aParamName" + (Parameter == null || Parameter == "" ? " IS NULL" : $"='{SqlMaskieren(Parameter)}'") +
					$" AND f.FormularID BETWEEN {Min_ID} AND {Max_ID}" +
					$" AND f.bGesperrt != 1" +
					$" LIMIT 1");
				if (liste != null && liste.Count > 0)
				{
					int id = Convert.ToInt32(liste[0]);
					Trace.WriteLine(id, "Pref. Form=");
					return id;
				}
				//erste Forminstanz, außer Gesperrt
				dbConn.EnableExceptions();
				// The fallback is the alphabetically first unlocked form by aName in the same
				// range.
				liste = dbConn.getSingleColumn_Raw("SELECT FormularID FROM formulare" +
					" WHERE FormularID BETWEEN " +
					Min_ID + " AND " + Max_ID +
					" AND bGesperrt != 1" +
					" ORDER BY aName" +
					" LIMIT 1");
				if (liste != null && liste.Count > 0)
				{
					int id = Convert.ToInt32(liste[0]);
					Trace.WriteLine(id, "Altn. Form=");
					return id;
				}
			}
			catch
			{
			}

			// Reached when both lookups are empty or either one throws.
			return 0;
		}
		#endregion GetPrefForm

		#region PrefSprachID

		#region Grundsprache ermitteln
		/// <summary>
		/// Ermittelt die Sprach-ID zur Sprech- oder Muttersprache der Prä-ISO639-Änderung
		/// </summary>
		private static int GrundSprache(string SprachkürzelISO, string csvDefaultCultureNames)
		{
			// Only the part before the first "-" is used, e.g. "de-CH" gives "de". The match needs
			// the same ISO code and a culture list equal to that part. If the scalar comes back
			// null, Convert.ToInt32 yields 0.
			string[] separator = new string[] { "-" };
			string[] CSV = csvDefaultCultureNames.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			if (CSV.Length > 0 && CSV[0] != null)
				return Convert.ToInt32(DbConnection.Current.getScalar(
					$"SELECT {DbConnection.Current.Functions.SQL_Cache.ExpressionString} glSprachID FROM sprache" +
					$" WHERE ISO639_2B='{SqlMaskieren(SprachkürzelISO)}'" +
					$" AND csvDefaultCultureNames='{SqlMaskieren(CSV[0])}'"));
			return 0;
		}

		/// <summary>
		/// Ermittelt die Sprechsprache zur Muttersprache der Prä-ISO639-Änderung
		/// </summary>
		private static List<int> NachsteSprache(string SprachkürzelISO, string csvDefaultCultureNames)
		{
			// Can return several IDs, in reader order, or an empty list when nothing matches.
			List<int> SprachIDs = new List<int>();
			string[] separator = new string[] { "-" };
			string[] CSV = csvDefaultCultureNames.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			if (CSV.Length > 0 && CSV[0] != null)
			{
				string s = CSV[0];
				int id;
				// Matches languages whose culture list starts with the leading part, e.g. "de"
				// also matches "de-CH".
				using (IDataReaderEx rdrNachste = DbConnection.Current.getResultReaderEx(
				$"SELECT glSprachID FROM sprache WHERE ISO639_2B='{SqlMaskieren(SprachkürzelISO)}' AND csvDefaultCultureNames LIKE '{SqlMaskieren(s)}%'"))
				{
					while (rdrNachste.Read())
					{
						id = rdrNachste.GetNullsafeInt("glSprachID", 0);
						SprachIDs.Add(id);
					}
				}
			}
			return SprachIDs;
		}
		#endregion Grundsprache ermitteln

		/// <summary>
		/// A valid FormularID is returned unchanged. Otherwise returns the current user's saved
		/// form, or 0.
		/// </summary>
		public static int PrefFormID(int FormularID, int Min_ID, int Max_ID, string Parameter, int? PrefSprachID)
		{
			int ID = 0;
			// The preference must match the parameter, the ID range, the language (IS NULL for
			// null, equality otherwise, including 0), an unlocked form, the version window, and a
			// form language that is null or equal to the saved one. LIMIT 1 has no ORDER BY.
			if (DatensatzToolkit.IsValidID(FormularID))
				ID = FormularID;
			else
			{
				//bevorzugte Forminstanz
				object SingleVal = User.Current.Datenbankverbindung.getScalar(
					"SELECT p.FormularID \n" +
					"FROM formular_pref p \n" +
					"JOIN formulare f ON p.FormularID=f.FormularID " +
						"AND (f.SpracheID IS NULL OR p.SpracheID=f.SpracheID) \n" +
					$"WHERE UserID={User.Current.ID}" +
					" AND aParamName " + (Parameter == null || Parameter == "" ? " IS NULL" : $"='{SqlMaskieren(Parameter)}'") +
					$" AND p.FormularID BETWEEN {Min_ID} AND {Max_ID}" +
					" AND p.SpracheID " + (!PrefSprachID.HasValue ? "IS NULL" : "= " + PrefSprachID.Value.ToString()) +
					" AND f.bGesperrt<>1" +
					$" AND (GueltigAb IS NULL OR GueltigAb<={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))})" +
					$" AND (GueltigBis IS NULL OR GueltigBis>={(global::Tools.VersionHelper.ConvertToInt(global::Tools.CurrentAnwendung.Version, true))}) \n" +
					$"LIMIT 1");
				if (SingleVal != null)
					ID = Convert.ToInt32(SingleVal);
			}
			return ID;
		}

		/// <summary>
		/// Returns the language to filter by: a language ID, null for forms without a language, or
		/// 0 for no filter. Each fallback step counts matching forms with the base query turned
		/// into a COUNT.
		/// </summary>
		public static int? PrefSprachID(int SprachID, string Abfrage)
		{
			int? PrefSprachID = 0;

			// An invalid ID is replaced by the user's base language before its ISO code and
			// culture list are read.
			SprachID = DatensatzToolkit.IsValidID(SprachID) ? SprachID : User.Current.Sprache.BasisSprachID;
			IList Kürzel = User.Current.Datenbankverbindung.getSingleRow_Raw(
				$"SELECT ISO639_2B, csvDefaultCultureNames FROM sprache WHERE glSprachID={SprachID}");

			string s = Convert.ToString(Kürzel[0]);
			string csv = Convert.ToString(Kürzel[1]);
			// Swaps the column list for COUNT(DISTINCT ...) by cutting at the first "FROM".
			// Appended conditions land in the query's trailing WHERE clause.
			string SQL_Var_1_2_3 =
			"SELECT COUNT(DISTINCT f.FormularID) " + Abfrage.Substring(Abfrage.IndexOf("FROM"), Abfrage.Length - Abfrage.IndexOf("FROM"));

			//ist die eingestellte Sprache vorhanden
			if (DbTools.ToNullsafeInt(
				User.Current.Datenbankverbindung.getScalar(SQL_Var_1_2_3 +
				$" AND f.SpracheID={SprachID}"), 0) > 0)
				PrefSprachID = SprachID;
			// Second step: the exact base language from GrundSprache.
			if (PrefSprachID == 0)
			{
				//nein, dann ist die Grundsprache zu nehmen
				int Grundsprache = GrundSprache(s, csv);
				if (DbTools.ToNullsafeInt(
					User.Current.Datenbankverbindung.getScalar(SQL_Var_1_2_3 +
					$" AND f.SpracheID={Grundsprache}"), 0) > 0)
					PrefSprachID = Grundsprache;
			}
			// Third step: the first related language, in reader order, that has forms.
			if (PrefSprachID == 0)
			{
				//nein, nicht Grundsprache
				//dann ist der nächste Bereich des Grundsprache zu nehmen (für Briefs aus History
				//nach mehrfacher Sprachänderung, bei denen ggf. Formulare fehlen hier: Deutsche der Schweiz)
				List<int> Nachste = NachsteSprache(s, csv);
				foreach (int SpracheID in Nachste)
				{
					if (DbTools.ToNullsafeInt(
						User.Current.Datenbankverbindung.getScalar(SQL_Var_1_2_3 +
						$" AND f.SpracheID={SpracheID}"), 0) > 0)
					{
						PrefSprachID = SpracheID;
						break;
					}
				}
			}
			// Fourth step: legacy forms without a language give null, which AbfrageZusammenbauen2
			// turns into "IS NULL".
			if (PrefSprachID == 0)
			{
				//nein, dann Alt-Formulare ohne Sprach-Bezug
				if (DbTools.ToNullsafeInt(
					User.Current.Datenbankverbindung.getScalar(
					SQL_Var_1_2_3 +
					$" AND f.SpracheID IS NULL"), 0) > 0)
					PrefSprachID = null;
			}
			// Fifth step: the company language; picking it also shows the dialog with false.
			if (PrefSprachID == 0)
			{
				//nein, dann eine fremde Sprache, möglichst aber die Firmensprache
				if (DbTools.ToNullsafeInt(
					User.Current.Datenbankverbindung.getScalar(
					SQL_Var_1_2_3 +
					$" AND f.SpracheID={Mandant.Current.SprachID}"), 0) > 0)
				{
					PrefSprachID = Mandant.Current.SprachID;
					VerweisManager.Instanz.ShowZephirCustomButtonDlg(false);
				}
			}
			// No step matched, but some forms exist: the dialog is shown with true and 0 is
			// returned, so no language filter is applied.
			if (PrefSprachID == 0 &&
				DbTools.ToNullsafeInt(
				User.Current.Datenbankverbindung.getScalar(SQL_Var_1_2_3), 0) > 0)
			{
				VerweisManager.Instanz.ShowZephirCustomButtonDlg(true);
			}
			return PrefSprachID;
		}

		#endregion PrefSprachID
	}
	/// <summary>
	/// Named module numbers used as the top field of a form ID. The private constructor means only
	/// the static instances below exist, each numbered and named through translation.
	/// </summary>
	public class ModulNummer : EnumWrapper
	{
		private ModulNummer(int id, string bez)
			: base(id, bez, null) { }

		/// <summary>
		/// Looks the value up among this type's registered instances and casts the base result back
		/// to ModulNummer.
		/// </summary>
		public static new ModulNummer GetByID(int val)
		{
			return (ModulNummer)EnumWrapper.GetByID(typeof(ModulNummer), val);
		}

		public static new ModulNummer[] GetValues()
		{
			return (ModulNummer[])EnumWrapper.GetValues(typeof(ModulNummer));
		}

		/// <summary>
		/// Numbers must fit the 7-bit module field, i.e. at most 127.
		/// </summary>
		public static readonly ModulNummer WindowsControlLibrary = new ModulNummer(1, Sprachtools.Translate("System"));
		public static readonly ModulNummer StücklistenModul = new ModulNummer(2, Sprachtools.Translate("Stücklisten"));
		public static readonly ModulNummer InventurModul = new ModulNummer(3, Sprachtools.Translate("Inventur"));
		public static readonly ModulNummer LagerModul = new ModulNummer(4, Sprachtools.Translate("Lager"));
		public static readonly ModulNummer FormularModul = new ModulNummer(5, Sprachtools.Translate("Formulare"));
		public static readonly ModulNummer ProvisionsgruppenModul = new ModulNummer(6, Sprachtools.Translate("Provisionsgruppen"));
		public static readonly ModulNummer WaWiBelegeModul = new ModulNummer(7, Sprachtools.Translate("WaWi-Belege"));
		public static readonly ModulNummer WaWi_Marketing = new ModulNummer(8, Sprachtools.Translate("WaWi-Marketing"));
		public static readonly ModulNummer MahnwesenModul = new ModulNummer(9, Sprachtools.Translate("Mahnwesen"));
		public static readonly ModulNummer AuswertungsModul = new ModulNummer(10, Sprachtools.Translate("Auswertungen"));
		public static readonly ModulNummer Zahlungsverkehr = new ModulNummer(11, Sprachtools.Translate("Zahlungsverkehr"));
		public static readonly ModulNummer PersonalModul = new ModulNummer(12, Sprachtools.Translate("Personal"));
		public static readonly ModulNummer PPSModul = new ModulNummer(13, Sprachtools.Translate("PPS"));
		public static readonly ModulNummer ProjektModul = new ModulNummer(14, Sprachtools.Translate("Projekte"));
		public static readonly ModulNummer LogistikModul = new ModulNummer(15, Sprachtools.Translate("Logistik"));
		public static readonly ModulNummer Mehrsprachigkeit = new ModulNummer(16, Sprachtools.Translate("Mehrsprachigkeit"));
		public static readonly ModulNummer QMS = new ModulNummer(17, Sprachtools.Translate("QMS"));
		public static readonly ModulNummer MyAvenue = new ModulNummer(18, Sprachtools.Translate("MyAvenue"));
		public static readonly ModulNummer Einsatzplanung = new ModulNummer(19, Sprachtools.Translate("Einsatzplanung"));

		/// <summary>
		/// E.g. 101 shifted by 24 gives 0x65000000, still inside ModulBits.
		/// </summary>
		public static readonly ModulNummer Benutzerlisten = new ModulNummer(100, Sprachtools.Translate("Benutzerlisten"));
		public static readonly ModulNummer Rechnungswesen = new ModulNummer(101, Sprachtools.Translate("Rechnungswesen"));
	}

	public class Formularmasken
	{
		/// <summary>
		/// Mask numbers restart at 1 in each module, so the aliases below share values across
		/// modules; only the module field of the ID tells them apart.
		/// </summary>
		public enum Maske
		{
			m1 = 1,
			m2,
			m3,
			m4,
			m5,
			m6,
			m7,
			m8,
			m9,
			m10,
			m11,
			m12,
			m18 = 18,
			m1000 = 1000,
			m1001,

			// Masken der Module (je Modul fortlaufend; gleiche Nummer in verschiedenen Modulen)
			ListViewDruck = m1,                                 // WindowsControlLibrary
			Differenzliste = m1, Umlagerungsbeleg = m2, Zählliste = m3,   // InventurModul
			Artikel = m1, Mandantenstammdaten = m2,              // LagerModul
			Belegdruck = m1, Vorstufe = m2, LesezeichenBelegArtikelPositionDruckvorlage = m3, // WaWiBelegeModul
			Aktionsadressen = m1, Geschaeftspartner_Suche = m2,  // WaWi_Marketing
			Ausstattung = m1,                                    // PersonalModul
			Schnelldruck = m1, PPSDruckvorschauMaske = m2,       // PPSModul
			Projektdruck = m1,                                   // ProjektModul
			Wawi = m1, VDA_Lieferschein = m2, Warenanhänger = m3, Sendung = m4, Versand = m5, // LogistikModul
			Benutzerlisten_Etiketten = m1,                       // Benutzerlisten
			Rechnungswesen = m1, AnlagenSpiegelRechnungswesen = m2, Abschreibungsplan = m3 // Rechnungswesen
		}

		/// <summary>
		/// Submasks fill the 6-bit field, 0-63, and restart at s0 for each mask.
		/// </summary>
		public enum SubMaske
		{
			s0,
			s1,
			s2,
			s3,
			s4,
			s5,
			s6,
			s7,
			s8,
			s9,
			s10,
			s11,
			s12,
			s13,
			s14,
			s15,
			s16,
			s17,
			s18,
			s19,
			s20,
			s21,
			s22,
			s23,
			s24,
			s25,
			s26,
			s27,
			s28,
			s29,
			s30,
			s31,
			s32,
			s33,
			s34,
			s35,
			s36,
			s37,
			s38,
			s39,
			s40,
			s41,
			s42,
			//43-47 reserviert für Abrechnungssätze, nächster: 48
			//4 weitere reserviert im November 2024
			s48 = 48, //Abrechnungssätze Automobil
			s49, //Abrechnungssätze Tischler
			//+ 8 reserviert im November 2024
			s59 = 59, //jetzt Lizenzkontrolle
			s60 = 60, //Jugendliche bis 15 Jahre

			// Untermasken je Maske fortlaufend ab s0 (Ziffern im Namen sind die Nummer)
			Spalten = s0,                                        // ListViewDruck
			Differenzliste_DifferenzListe = s0,                  // Differenzliste
			Umlagerungsbeleg_Druckbeleg = s0, Umlagerungsbeleg_Druckbeleg_1 = s1, Umlagerungsbeleg_Druckbeleg_2 = s2,
			Umlagerungsbeleg_Druckbeleg_3 = s3, Umlagerungsbeleg_Druckbeleg_4 = s4, Umlagerungsbeleg_Druckbeleg_5 = s5,
			Umlagerungsbeleg_Druckbeleg_6 = s6, Umlagerungsbeleg_Druckbeleg_7 = s7, // Umlagerungsbeleg
			Zählliste_ZählListe = s0, Zählliste_ZählListe_mP = s1, // Zählliste
			Artikel_Label = s0, Artikel_Einzeldruck = s1,        // Artikel
			bla_Mandantenstammdatenmaske = s0,                   // Mandantenstammdaten
			Belegdruck = s0, Kassenbon = s1, Aufkleberdruck = s2, Zolldokument = s3, // Belegdruck
			WaWi_BeleglisteGesamt = s0,                          // Vorstufe
			PlatzhalterVertrag = s0,                             // LesezeichenBelegArtikelPositionDruckvorlage
			Aktionsadressaten = s0,                              // Aktionsadressen
			Druck = s0,                                          // Geschaeftspartner_Suche
			Union = s0,                                          // Ausstattung
			PPSTechDrafNeu = s0, PPSKalkulationDraf = s1,        // Schnelldruck
			Mask = s0,                                           // PPSDruckvorschauMaske
			Projektdruck = s0,                                   // Projektdruck
			Frachtbrief = s0,                                    // Wawi
			Normal = s0,                                         // VDA_Lieferschein
			Warenanhänger = s0,                                  // Warenanhänger
			Warenbegleitschein = s0,                             // Sendung
			Htmlkopfzeile = s0,                                  // Versand
			Benutzerlisten_Etiketten1 = s1, Benutzerlisten_Etiketten2 = s2, // Benutzerlisten_Etiketten
			Anlagenbuchhaltung = s0,                             // Rechnungswesen
			formNormal = s0,                                     // AnlagenSpiegelRechnungswesen
			AbschreibungsplanMonatlich = s0, AbschreibungsplanJährlich = s1, // Abschreibungsplan
		}
	}
}
