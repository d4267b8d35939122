using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
	/// <summary>
	/// Eine Liste mit Tabellen, die vom Benutzerlistengenerator verwendet werden können.
	/// </summary>
	public class BenutzerlistenTabelle : IDatabaseRow
	{
		// --------------------------[ Felder ]----------------------------------------------

		private Table tabelle = null;
		private BenutzerlistenFeld[] fields = null;

		// --------------------------[ Statische Felder ]------------------------------------

		// SchemaTable
		private static Dictionary<string, BenutzerlistenTabelle> tabellen = null;

		// -------------------------[ Instanz-Felder ]------------------------
		private int id = 0;
		private string alias = null;
		private string friendlyName = null;

		// --------------------------[ Konstruktor ]-----------------------------------------

		private BenutzerlistenTabelle() { }


		// --------------------------[ Properties ]------------------------------------------

		/// <summary>
		/// Gibt die Tabelle selber wieder.
		/// </summary>
		public Table Table
		{ get { return tabelle; } }

		/// <summary>
		/// Gibt die Felder dieser Tabelle (welche benutzt werden können) wieder.
		/// </summary>
		public BenutzerlistenFeld[] Fields
		{
			get
			{
				// Fields are loaded lazily on first access and then cached for the lifetime of
				// this instance.
				if (fields == null)
					fields = BenutzerlistenFeld.ListFields(this);
				return fields;
			}
		}

		/// <summary>
		/// Gibt die ID des Tabelle wieder.
		/// </summary>
		public int ID
		{ get { return id; } }

		/// <summary>
		/// Gibt den Alias der Tabelle wieder.
		/// </summary>
		public string DefaultAlias
		{ get { return alias; } }

		/// <summary>
		/// Gibt den Anzeigenamen der Tabelle wieder.
		/// </summary>
		public string FriendlyName
		{ get { return friendlyName; } }

		#region Methoden
		/// <summary>
		/// Erstellt eine Kopie dieser Tabelle mit einem anderen Alias.
		/// </summary>
		/// <param name="Alias">Der neue Alias</param>
		/// <returns>Eine Kopie von dieser Tabelle</returns>
		public BenutzerlistenTabelle CreateAlias(string Alias)
		{
			// The copy takes its ID and display name from this table but leaves alias and fields
			// unset. Fields are loaded again on first use.
			return new BenutzerlistenTabelle()
			{
				id = this.id,
				friendlyName = this.friendlyName,
				tabelle = this.tabelle.CreateAlias(Alias)
			};
		}

		/// <summary>
		/// Prüft, ob zwei Tabellen als selbe Tabellen angesehen werden können.
		/// </summary>
		/// <param name="Obj">Die anderen Tabelle, die geprüft wird.</param>
		/// <returns>Wenn wahr, sind beide Tabellen vom Prinzip her die selben.</returns>
		public override bool Equals(object Obj)
		{
			BenutzerlistenTabelle t2 = Obj as BenutzerlistenTabelle;
			if (t2 == null) return false;
			// Tables are equal when their TableName matches. A copy made with CreateAlias
			// therefore equals the original, provided Table.CreateAlias keeps the TableName.
			return tabelle.TableName == t2.Table.TableName;
		}


		/// <summary>
		/// Das BenutzerlistenField zu einer Spalte dieser Tabelle holen
		/// </summary>
		/// <param name="Col"></param>
		/// <returns></returns>
		public BenutzerlistenFeld GetBenutzerlistenFeld(TableColumn Col)
		{
			foreach (var Feld in Fields)
			{
				// Matching is by exact column name. If nothing matches,
				// ZephirRecordNotFoundException is thrown instead of returning null.
				if (Feld.TableColumn.ColumnName == Col.ColumnName) return Feld;
			}
			throw new DatabaseLibrary.ZephirRecordNotFoundException();
		}

		/// <summary>
		/// Liefert den Hashcode; zur Kompatibilität zu Equals notwendig.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return tabelle.TableName?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// Ist diese Tabelle eine temporäre Tabelle?
		/// </summary>
		public bool IsTemporär
		{
			get
			{
				return tabelle is TmpTable;
			}
		}
		#endregion
		#region Overrides
		public override string ToString()
		{
			return Sprachtools.TranslateVar(friendlyName);
		}
		#endregion
		#region internals
		/// <summary>
		/// Liste alle erlaubten Tabellen auf. Wenn diese NULL ist sind alle Tabellen erlaubt.
		/// </summary>
		/// <returns></returns>
		public static string[] AllowedTables()
		{
			var List = new List<string>();
			bool EinLager = User.Current.RollePermission(Rolle.WaWi_Einkauf_Berichte, RolleAccess.Schreiben);
			bool VerLager = User.Current.RollePermission(Rolle.WaWi_Verkauf_Berichte, RolleAccess.Schreiben);
			bool LagLager = User.Current.RollePermission(Rolle.WaWi_Lager_Berichte, RolleAccess.Schreiben);
			bool LogLager = User.Current.RollePermission(Rolle.Logistik_Berichte, RolleAccess.Schreiben);
			bool LagFibu = User.Current.RollePermission(Rolle.Fibu_Berichte, RolleAccess.Schreiben);
			bool LagPers = User.Current.RollePermission(Rolle.Personal_Berichte, RolleAccess.Schreiben);
			bool LagMana = User.Current.RollePermission(Rolle.Management_Berichte, RolleAccess.Schreiben);
			bool LagPPS = User.Current.RollePermission(Rolle.PPS_Berichte, RolleAccess.Schreiben);

			// A user with write access to every report role gets null, which callers read as "all
			// tables allowed". The list is built only when at least one role is missing.
			if (EinLager && VerLager && LagLager && LogLager && LagFibu && LagPers && LagMana && LagPPS) return null;

			// Each table gated here appears only if at least one of the listed roles is granted.
			// Tables added without a condition are visible to every user.
			if (EinLager || VerLager || LogLager || LagLager || LagPPS || LagFibu) // Zugriff erlaubt wenn jeweilig zu berechtigt
				List.Add(Tables.Angebotablehnungsgrund.TableName);

			List.Add(Tables.Anrede.TableName);
			List.Add(Tables.Anschrift.TableName);
			List.Add(Tables.Ansprechpartner.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagFibu)
				List.Add(Tables.Ansprechpartnerkategorienzuordnung.TableName);
			List.Add(Tables.Artikelkategorienzuordnung.TableName);
			List.Add(Tables.Basisartikel.TableName);
			List.Add(Tables.BasisartikelBilder.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagPPS || LagFibu) // Zugriff erlaubt wenn jeweilig zu berechtigt
				List.Add(Tables.Bestellungartikelpositionen.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagPPS || LagFibu) // Zugriff erlaubt wenn jeweilig zu berechtigt
				List.Add(Tables.Bestellunglieferanschriften.TableName);
			if (LagFibu)
				List.Add(Tables.Buchung.TableName);
			if (LagFibu)
				List.Add(Tables.Buchungsperiode.TableName);
			if (LagFibu)
				List.Add(Tables.Buchungsvorgang.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagPPS || LagFibu) // Zugriff erlaubt wenn jeweilig zu berechtigt
				List.Add(Tables.Einkaufartikelpositionen.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagPPS || LagFibu) // Zugriff erlaubt wenn jeweilig zu berechtigt
				List.Add(Tables.Einkaufbeleg.TableName);
			List.Add(Tables.Einkauffaktor.TableName);
			List.Add(Tables.Kategorien.TableName);
			List.Add(Tables.Kostenstelle.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagFibu)
				List.Add(Tables.Kunden.TableName);
			if (EinLager || VerLager || LogLager || LagLager || LagFibu)
				List.Add(Tables.Kundenkategorienzuordnung.TableName);
			List.Add(Tables.Lagerbereich.TableName);
			List.Add(Tables.Lagereinrichtung.TableName);
			List.Add(Tables.Lagereinzelobjekte.TableName);
			List.Add(Tables.Lagerort.TableName);
			List.Add(Tables.Lagerplanung.TableName);
			List.Add(Tables.Lagerplatz.TableName);
			List.Add(Tables.Lagervariante.TableName);
			List.Add(Tables.Land.TableName);
			List.Add(Tables.Lieferantenartikelkategorienzuordnung.TableName);
			List.Add(Tables.Lieferantenartikelstamm.TableName);
			if (LogLager || LagLager || LagFibu || LagMana)
				List.Add(Tables.Personal.TableName);
			List.Add(Tables.Ppseinheit.TableName);
			List.Add(Tables.Projekte.TableName);
			if (EinLager || VerLager || LagFibu || LagFibu || LagMana || LagPers)
				List.Add(Tables.Steuerschluessel.TableName);
			List.Add(Tables.Rabatte.TableName);
			List.Add(Tables.Sprachtext.TableName);
			List.Add(Tables.Technologie.TableName);
			List.Add(Tables.Techposition.TableName);
			List.Add(Tables.Techposmatzuordnung.TableName);
			List.Add(Tables.Textzuordnung.TableName);
			List.Add(Tables.Titel.TableName);
			List.Add(Tables.User.TableName);
			List.Add(Tables.Bereiche.TableName);
			List.Add(Tables.Varianten.TableName);
			if (EinLager || VerLager || LagFibu || LagFibu || LagMana || LagPers)
				List.Add(Tables.Vertreter.TableName);
			List.Add(Tables.Zahlungsbedingungen.TableName);
			// The temporary quote and order tables are offered only to users with purchasing or
			// sales report rights.
			if (EinLager || VerLager)
			{
				List.Add(TmpTables.TMPSummenAnAu.TableName);
				List.Add(TmpTables.TMPBelegeAnAu.TableName);
				List.Add(TmpTables.TMPVertrKunden.TableName);
				List.Add(TmpTables.TMPKundenErstkontakt.TableName);
				List.Add(TmpTables.TMPKundenLetzterBeleg.TableName);
				List.Add(TmpTables.TMPKundenLetzterKontakt.TableName);
			}

			return List.ToArray();
		}

		/// <summary>
		/// Findet die dazu legigitme EinzelfeldListe zu einer Tabelle.
		/// </summary>
		/// <param name="Table">Die Tabelle.</param>
		/// <returns>Die Benutzerferne Liegitime EinzelfeldListe zur der Tabelle.</returns>
		public static BenutzerlistenTabelle GetBenutzerlistenTabelle(Table Table)
		{
			if (Table == null) return null;
			// Korodieren records that the operation mode was changed, so the original mode can be
			// restored before returning.
			bool Korodieren = false;
			OpMode om = OpMode.Design;
			if (Table is TmpTable TabTmp && (TabTmp.opmode != OpMode.Design))
			{
				// Wir zwingen eine Tabelle in den Deisgin Mode, die beim erstellen OpMode != design ist. 
				// Demit umegehen wir im wesentlichen die Meldung -> {Duplicate field nmae: xxx} die beim Erzeugen
				// einer Tabelle im SQL kommt.
				Korodieren = true;
				om = TabTmp.opmode;
				TabTmp.opmode = OpMode.Design;
			}
			// The cache is filled on first use from all tables, without a permission check, and is
			// shared for the life of the process. An empty cache triggers a reload. A duplicate
			// TableName would make Add throw.
			if (tabellen == null || tabellen.Count == 0)
			{
				tabellen = new Dictionary<string, BenutzerlistenTabelle>();
				foreach (BenutzerlistenTabelle T in ListTables(false))
				{
					tabellen.Add(T.Table.TableName, T);
				}
			}
			// An unknown table name returns null, not an exception.
			var Back = tabellen.ContainsKey(Table.TableName) ? tabellen[Table.TableName] : null;

			// The mode is restored only if it was changed above, so the TmpTable leaves this
			// method in its original mode.
			if ((Table is TmpTable TTable) && (Korodieren)) TTable.opmode = om;
			return Back;
		}

		/// <summary>
		/// Findet die zu einer Tabellenid legitime EinzelfeldListe.
		/// </summary>
		/// <param name="ID">Die gegebene ID</param>
		/// <returns>Die Benutzerferne Liegitime EinzelfeldListe mit der ID.</returns>
		public static BenutzerlistenTabelle GetBenutzerlistenTabelle(int ID)
		{
			// Unlike the Table overload, this one queries the database on every call and throws
			// ZephirRecordNotFoundException when the ID is unknown.
			foreach (BenutzerlistenTabelle T in ListTables(false))
			{
				if (T.id == ID) return T;
			}
			throw new DatabaseLibrary.ZephirRecordNotFoundException();
		}

		internal static Table GetTable(string Tablename)
		{
			FieldInfo Finfo;
			// Names are matched to static members by removing the underscores and ignoring case.
			// For example, "tmp_x_y" is looked up as member "tmpxy" on TmpTables.
			if (Tablename.StartsWith("tmp_"))
				Finfo = typeof(TmpTables).GetField(Tablename.Replace("_", ""), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Static);
			else
				Finfo = typeof(Tables).GetField(Tablename.Replace("_", ""), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Static);
			try
			{
				if (Finfo != null) return Finfo.GetValue(null) as Table;
			}
			catch
			{
				// Tabelle existiert durch ein Entwickler-Update nicht mehr, oder der Entwickler hat dessen Name verändert
			}
			return null;
		}

		/// <summary>
		/// When PrüfeRollenRechte is true, only the tables allowed by AllowedTables are listed. A
		/// null result means no filter is applied.
		/// </summary>
		public static BenutzerlistenTabelle[] ListTables(bool PrüfeRollenRechte)
		{
			var  Con = DbConnection.Current;
			var  Back = new List<BenutzerlistenTabelle>();
			var  Parameters = new List<Parameter>();
			string[] Allowed = null;
			IsoCode IC = User.Current.IsoCode;
			if (PrüfeRollenRechte) Allowed = AllowedTables();
			TabelleTable btabelle = Tables.Tabelle;
			string SQL = "SELECT " + Con.Functions.SQL_Cache.ExpressionString + " * FROM " + btabelle.TableName;
			// An empty allowed list becomes WHERE FALSE so that no rows are returned. A bare IN()
			// would be invalid SQL.
			if (Allowed != null)
			{
				if (Allowed.Length > 0)
				{
					SQL += " WHERE " + btabelle.aTabellenName.ColumnName + " IN(?";
					Parameters.Add(new Parameter("Tabelle0", Allowed[0]));
					// Each allowed name gets its own positional parameter, so the count of
					// placeholders always matches Allowed.Length.
					for (int Index = 1; Index < Allowed.Length; Index++)
					{
						SQL += ",?";
						Parameters.Add(new Parameter("Tabelle" + Index, Allowed[Index]));
					}
					SQL += ")";
				}
				else
				{
					SQL += " WHERE FALSE";
				}
			}
			string sq_Alias = btabelle.aAlias.ColumnName;
			string sq_ID = btabelle.TabelleID.ColumnName;
			string sq_Bezeichnung = btabelle.aBezeichnung.ColumnName;
			string sq_TabelleN = btabelle.aTabellenName.ColumnName;
			using (IDataReaderEx dat = Con.getResultReaderEx(SQL, Parameters.ToArray()))
				while (dat.Read())
				{
					string ta = dat.GetString(sq_TabelleN);
					if (ta == "ppseinheitsprachtext")
					{
						// Wir dürfen keine Text hinzu tun. (ppseinheitstext wird nie angezeigt, und die Tabelle gibt es seit 53.12.3 nicht mehr
						continue;
					}
					BenutzerlistenTabelle Tbl = new BenutzerlistenTabelle();
					Tbl.tabelle = GetTable(ta);
					// Database rows with no matching table definition in code are skipped.
					if (Tbl.tabelle == null) continue; // Tabelle nicht gefunden. Also ignorieren wir diese
					Tbl.id = dat.GetInt32(sq_ID);
					Tbl.alias = dat.GetString(sq_Alias);
					Tbl.friendlyName = new ZJson(IC, dat.GetString(sq_Bezeichnung)).ToString();

					Back.Add(Tbl);
				}
			// The tables are sorted by display name.
			Back.Sort(new BenutzerlistenTabelleComparer());
			return Back.ToArray();
		}
		#endregion // internals
	}

	/// <summary>
	/// Ein Vergleicher von Tabellen.
	/// </summary>
	public class BenutzerlistenTabelleComparer : IComparer<BenutzerlistenTabelle>
	{
		/// <summary>
		/// Vergleicht zwei Tabellen.
		/// </summary>
		/// <param name="x">Die erste Tabelle.</param>
		/// <param name="y">Die zweite Tabelle.</param>
		/// <returns>-1, 0 or 1</returns>
		public int Compare(BenutzerlistenTabelle x, BenutzerlistenTabelle y)
		{
			// The result is clamped to -1, 0 or 1. A null FriendlyName on x throws.
			return Math.Max(-1, Math.Min(1, x.FriendlyName.CompareTo(y.FriendlyName)));
		}
	}

}
