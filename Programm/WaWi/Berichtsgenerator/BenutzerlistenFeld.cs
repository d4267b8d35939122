using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
	/// <summary>
	/// Ein Feld, welches in einem Bericht verwendet werden kann.
	/// </summary>
	/// <remarks>
	/// Diese Datenstruktur wird beim Erstellen, Bearbeiten und Ausführen von Berichten verwendet.
	/// </remarks>
	public class BenutzerlistenFeld : IDatabaseRow
	{
		private int id;
		private FeldTyp feldTyp = FeldTyp.Unbekannt;
		/// <summary>
		/// Die Tabellenspalte die in Berichten verwendet wird.
		/// </summary>
		protected TableColumn column;
		/// <summary>
		/// Die Friendlyname für ein Benutzerlistenfeld.
		/// </summary>
		protected string friendlyName;
		#region Konstruktoren

		/// <summary>
		/// Erzeugt ein neues, leeres Benutzerlistenfeld.
		/// </summary>
		public BenutzerlistenFeld()
		{

		}
		#endregion

		#region Properties
		/// <summary>
		/// Der Datentyp von diesem Benutzerlistenfeld.
		/// </summary>
		public FeldTyp Typ
		{
			get
			{
				return feldTyp;
			}
		}
		#endregion

		/// <summary>
		/// Der Datenbank-Tabellen-Spaltennamen dieses Feldes (c_Spaltenname)
		/// </summary>
		public TableColumn TableColumn
		{
			get
			{
				return column;
			}
		}

		/// <summary>
		/// Die Definition der Tabelle zu diesem Benutzerlistenfeld.
		/// </summary>
		public BenutzerlistenTabelle Tabelle
		{
			get
			{
				return BenutzerlistenTabelle.GetBenutzerlistenTabelle(column.Table);
			}
		}

		/// <summary>
		/// Die ID des Feldes in der Datenbank.
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		/// <summary>
		/// Der Anzeigename des Benutzerlistenfeldes
		/// </summary>
		public string FriendlyName
		{
			get
			{
				return friendlyName;
			}
		}

		/// <summary>
		/// Der Anzeigename des Benutzerlistenfeldes übersetzt in die darstellungssprache des benutzenden Bedieners
		/// </summary>
		public string FriendlyNameÜbersetzt
		{
			get
			{
				return BoundBenutzerlistenFeld.Übersetzen(friendlyName);
			}
		}

		#region Overriden Methoden Object

		/// <summary>
		/// Prüft, ob zwei Felder die selben Eigenschaften haben (ID_Column)
		/// </summary>
		/// <param name="Obj">Ein anderes BenutzerlistenFeld</param>
		/// <returns>Wahr, wenn beide Felder die gleichen Eigenschaften haben</returns>
		public override bool Equals(object Obj)
		{
			BenutzerlistenFeld field = Obj as BenutzerlistenFeld;
			if (field == null) return false;
			// Two fields count as equal when the IDs match and either column name ends with the
			// other. This lets an alias-qualified name such as "a.Menge" match "Menge".
			// GetHashCode uses only the ID, so equal fields share a hash code.
			return (((ID == field.ID) && ((column.ColumnName.EndsWith(field.column.ColumnName)) || (field.column.ColumnName.EndsWith(column.ColumnName)))));
		}

		/// <summary>
		/// Liefert den Hashcode; zur Kompatibilität zu Equals notwendig.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Only the ID is hashed, because Equals matches column names by suffix.
			return id.GetHashCode();
		}

		/// <summary>
		/// Das Feld als übersetzt lesbaren string zurückgeben.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Sprachtools.TranslateVar(friendlyName);
		}
		#endregion

		#region internal

		/// <summary>
		/// The column is looked up on the table object by reflection, ignoring case. If no member
		/// exists, a free TableColumn with that name is built, so a null result comes only from a
		/// member that is not a TableColumn.
		/// </summary>
		internal static TableColumn GetField(Table Table, string Fieldname)
		{
			FieldInfo Finfo = Table.GetType().GetField(Fieldname, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (Finfo == null) return new TableColumn(Table, Fieldname);
			return Finfo?.GetValue(Table) as TableColumn;
		}

		internal static string GetFriendlyName(BenutzerlistenTabelle Tabelle, TableColumn Spalte)
		{
			// object.Equals is used here so that a user-defined == operator on TableColumn is not
			// called with null.
			if ((Tabelle == null) || (object.Equals(Spalte, null))) return "";
			string Spaltenname = Spalte.ColumnName;

			try
			{
				DbConnection DB = DbConnection.Current;
				object o = DB.getScalar("SELECT " + DB.Functions.SQL_Cache.ExpressionString + " aBezeichnung FROM datenbankfelder" +
										" WHERE TabelleID=? AND aFeld=? LIMIT 1",
										new Parameter("TabelleID", Tabelle.ID),
										new Parameter("aFeld", Spaltenname));
				// If there is no label row, the raw column name is translated instead. If the
				// query throws, the untranslated name is returned, so this method never throws.
				if (o == null) return Sprachtools.TranslateVar(Spaltenname);
				else return Sprachtools.TranslateVar(o.ToString());
			}
			catch
			{
				return Spaltenname;
			}
		}

		/// <summary>
		/// Liste alle Felder einer Tabelle
		/// </summary>
		/// <param name="TableJoin">Der TableJoin der Tabelle</param>
		/// <returns></returns>
		public static BenutzerlistenFeld[] ListBoundFields(TableJoin TableJoin)
		{
			return ListFields(TableJoin.Tabelle, TableJoin);
		}

		/// <summary>
		/// Liste alle Felder einer Tabelle auf.
		/// </summary>
		/// <param name="Tabelle">Eine definierte Tabelle.</param>
		/// <returns></returns>
		public static BenutzerlistenFeld[] ListFields(BenutzerlistenTabelle Tabelle)
		{
			return ListFields(Tabelle, null);
		}

		/// <summary>
		/// Listet alle Felder einer Tabelle auf.
		/// </summary>
		/// <param name="Tabelle">Eine Tabelle.</param>
		/// <param name="TableJoin">Der TableJoin zur Tabelle. Kann null sein.</param>
		/// <returns></returns>
		static BenutzerlistenFeld[] ListFields(BenutzerlistenTabelle Tabelle, TableJoin TableJoin)
		{
			var liste = new List<BenutzerlistenFeld>();
			DatenbankfelderTable dbFelder = Tables.Datenbankfelder;
			SelectQuery SQL = new SelectQuery();
			SQL.SQL_Cache().Select(dbFelder.All).From(dbFelder).Where(dbFelder.TabelleID == Tabelle.ID);
			string s_Typ = dbFelder.eTyp.ColumnName;
			string s_Spalte = dbFelder.aFeld.ColumnName;
			string s_Bezeichnung = dbFelder.aBezeichnung.ColumnName;
			string s_ID = dbFelder.DatenbankfeldID.ColumnName;
			IsoCode isocode = User.Current.IsoCode;
			var lookup = new SortedList<string, string>();
			// Each row becomes one field. Rows whose column cannot be resolved, or whose data
			// fails to read, are skipped so that one stale definition does not break the whole
			// list.
			using (IDataReaderEx daten = DbConnection.Current.getResultReaderEx(SQL.QueryString))
				while (daten.Read())
				{
					BenutzerlistenFeld F;
					// When a join is given, the field is bound to it. Otherwise it stands alone.
					if (TableJoin == null) F = new BenutzerlistenFeld();
					else F = new BoundBenutzerlistenFeld(TableJoin);

					try
					{
						F.id = daten.GetInt32(s_ID);
						TableColumn Col = GetField(Tabelle.Table, daten.GetString(s_Spalte));
						if (Col == null) continue;
						F.column = Col;
						F.feldTyp = FeldTyp.GetByID(daten.GetInt32(s_Typ));
						F.friendlyName = new ZJson(isocode, daten.GetString(s_Bezeichnung)).ToString();
						try
						{
							// The key is TabelleID plus "$" plus the column name. A second row for
							// the same column makes Add throw, the catch swallows it, and only the
							// first occurrence ends up in the list.
							lookup.Add(daten.GetString(dbFelder.TabelleID.ColumnName) + "$" + daten.GetString(s_Spalte), null);
							liste.Add(F);
						}
						catch
						{

						}
					}
					catch
					{
						// The outer catch logs fields that are no longer defined and moves on to
						// the next row.
						Trace.WriteLine("Feld '" + daten.GetString(s_Spalte) + "' für Tabelle '" + Tabelle.Table.TableName + "' nicht mehr definiert!", "Benutzerlisten");
						continue;
					}
				}
			return liste.ToArray();
		}
		#endregion // internal static
	}
}
