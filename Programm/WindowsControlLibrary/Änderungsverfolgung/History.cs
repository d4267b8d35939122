/*
 * Records change history for a single database record and reads that history back. Callers log
 * field and item changes through the Log methods and OnUpdateValue. AddEntry keeps each entry in a
 * per-object session list and, unless it is saved at once, in a pending list that Save writes out
 * and Reject discards. History rows are tied to the record through a mapping table whose two
 * foreign-key columns the subclass passes in. The static members build module-wide history
 * listings and purge old rows.
 */
using System;
using System.Collections;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Dal;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Fenvito.Dal.Schema;

namespace WindowsControlLibrary.Änderungsverfolgung;

public class History
{
	/// <summary>
	/// Entries logged through this object, saved or not. FindEntry searches this list so that
	/// repeated LogUpdate calls for the same field reuse one entry. Only DeleteEntries and Delete
	/// shrink it; Reject and Save leave it untouched.
	/// </summary>
	private ArrayList sessionEntries = new ArrayList();

	/// <summary>
	/// Entries still waiting for Save. They normally sit at the tail of sessionEntries, because
	/// AddEntry appends them to both lists in the same call.
	/// </summary>
	private ArrayList unsavedEntries = new ArrayList();

	private bool enabled = true;

	private IDatensatz parent;

	private TableColumn datensatzFK;

	private TableColumn historyFK;

	/// <summary>
	/// The mapping table is taken from the record-side foreign-key column, so both FK columns
	/// passed to the constructor must belong to the same table.
	/// </summary>
	private DatabaseLibrary.Dal.Table Zuordnungstabelle => datensatzFK.Table;

	internal TableColumn DatensatzFK => datensatzFK;

	internal TableColumn HistoryFK => historyFK;

	internal TableDefinition TableDefinition { get; private set; }

	internal IDatensatz Parent => parent;

	/// <summary>
	/// When false, AddEntry drops new entries entirely, including those that would have been saved
	/// instantly. Entries already queued are not affected.
	/// </summary>
	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	/// <summary>
	/// Counts session entries, so entries already saved or discarded by Reject are still included.
	/// </summary>
	public int Count => sessionEntries.Count;

	/// <summary>
	/// Takes the table definition from the record itself. The other constructor lets callers supply
	/// it for records that are only IDatensatz.
	/// </summary>
	protected History(Datensatz Parent, TableColumn ZwischenTabelleDatensatzFK, TableColumn ZwischenTabelleHistoryFK)
		: this(Parent, Parent.TableDefinition, ZwischenTabelleDatensatzFK, ZwischenTabelleHistoryFK)
	{
	}

	protected History(IDatensatz Parent, TableDefinition TableDefinition, TableColumn ZwischenTabelleDatensatzFK, TableColumn ZwischenTabelleHistoryFK)
	{
		parent = Parent;
		this.TableDefinition = TableDefinition;
		datensatzFK = ZwischenTabelleDatensatzFK;
		historyFK = ZwischenTabelleHistoryFK;
	}

	/// <summary>
	/// Adds the entry to the session list once. It then either saves it immediately or queues it
	/// once in the pending list. Because the checks use Contains, an entry reused through FindEntry
	/// is never duplicated in either list.
	/// </summary>
	private void AddEntry(HistoryEntry Entry, bool InstantSave)
	{
		if (Enabled)
		{
			if (!sessionEntries.Contains(Entry))
			{
				sessionEntries.Add(Entry);
			}
			if (InstantSave)
			{
				Entry.Save();
			}
			else if (!unsavedEntries.Contains(Entry))
			{
				unsavedEntries.Add(Entry);
			}
		}
	}

	/// <summary>
	/// Uses the parent's string form as the logged value, following the same conversion rules as
	/// any other logged object.
	/// </summary>
	public void Delete()
	{
		Delete(ObjectToString(parent));
	}

	/// <summary>
	/// Removes every history row and mapping row for this record's ID in one multi-table DELETE. It
	/// then logs a single "record deleted" entry carrying Wert.
	/// </summary>
	public void Delete(string Wert)
	{
		User.Current.Datenbankverbindung.nonquery("DELETE h, z FROM history h, " + Zuordnungstabelle.TableName + " z WHERE h.HistoryID=z." + historyFK.ColumnName + " AND z." + datensatzFK.ColumnName + "=" + ((IDatabaseRow)parent).ID);
		// Both lists are cleared so that earlier entries are neither saved nor found again after
		// the record's history has been wiped.
		sessionEntries.Clear();
		unsavedEntries.Clear();
		// Created with a null parent, because the record it would point to is being deleted. The
		// empty field marks the entry as applying to the whole record.
		HistoryEntry historyEntry2 = new HistoryEntry(null, this, Wert)
		{
			Feld = "",
			ÄnderungsStatus = ÄnderungsStatus.DatensatzGelöscht
		};
		AddEntry(historyEntry2, InstantSave: false);
		// After the clear, the deletion entry is the only pending entry, so this Save writes just
		// that row.
		Save();
	}

	/// <summary>
	/// Undoes the last Anzahl pending entries by trimming the same number from the end of both
	/// lists. The count is capped by the pending list. Example: 5 session entries, 2 pending,
	/// Anzahl 3 gives num 2; both lists lose their last 2 entries and the method returns 2.
	/// </summary>
	public int DeleteEntries(int Anzahl)
	{
		int num = Math.Min(unsavedEntries.Count, Anzahl);
		if (num > 0)
		{
			sessionEntries.RemoveRange(sessionEntries.Count - num, num);
			unsavedEntries.RemoveRange(unsavedEntries.Count - num, num);
		}
		return num;
	}

	/// <summary>
	/// Returns the session entry for the field if one exists. Otherwise it returns a fresh,
	/// unregistered entry that AddEntry adds afterwards.
	/// </summary>
	private HistoryEntry FindEntry(string Feld)
	{
		foreach (HistoryEntry sessionEntry in sessionEntries)
		{
			if (sessionEntry.Feld == Feld)
			{
				return sessionEntry;
			}
		}
		return new HistoryEntry(parent, this);
	}

	/// <summary>
	/// Returns pending entries first, in reverse order of logging, followed by the stored rows for
	/// this record ordered by time and then by HistoryID. Stored field names and values are passed
	/// through translation.
	/// </summary>
	public HistoryEntry[] GetHistoryEntries()
	{
		HistoryTable history = Tables.History;
		UserTable user = Tables.User;
		SelectQuery sq = new SelectQuery();
		// Username is first name, a space and last name, trimmed so that a missing first name
		// leaves no leading space.
		sq.Select(history.All, new AliasedExpression(sq.Functions.Trim(sq.Functions.Concat(user.aVName, " ", user.aName)), "Username"));
		sq.From(history);
		// The chain is history to mapping table through historyFK, mapping table to the record's
		// table through datensatzFK, and the filter on the record's primary key.
		sq.Join(historyFK.Table, (Expression)historyFK == history.PrimaryKey);
		sq.Join(TableDefinition.Table, (Expression)datensatzFK == TableDefinition.Table.PrimaryKey);
		sq.Join(user, (Expression)user.UserID == history.UserID);
		sq.Where((Expression)TableDefinition.Table.PrimaryKey == ((IDatabaseRow)parent).ID);
		sq.OrderBy(history.dateZeit);
		sq.OrderBy(history.HistoryID);
		System.Collections.Generic.List<HistoryEntry> list = new System.Collections.Generic.List<HistoryEntry>();
		string text;
		foreach (HistoryEntry unsavedEntry in unsavedEntries)
		{
			// Inserting each entry at index 0 reverses the pending order, so the newest unsaved
			// entry comes first.
			list.Insert(0, unsavedEntry);
		}
		using (IDataReaderEx reader = User.Current.Datenbankverbindung.getResultReaderEx(sq.QueryString))
		{
			while (reader.Read())
			{
				HistoryEntry historyEntry2 = new HistoryEntry(parent, reader, this);
				// For the two spellings of this field name, only the first 22 characters are
				// translated and the rest is appended after a space. Example: "Keine Preise
				// speichern VK" becomes the translation of "Keine Preise speichern", then " ",
				// then " VK". Any other name is translated whole.
				text = ((!(historyEntry2.Feld == "Keine Preise speichern VK") && !(historyEntry2.Feld == "Keine Preise Speichern VK")) ? Sprachtools.TranslateVar(historyEntry2.Feld) : (Sprachtools.TranslateVar(historyEntry2.Feld.Substring(0, 22)) + " " + historyEntry2.Feld.Substring(22, historyEntry2.Feld.Length - 22)));
				historyEntry2.Feld = text;
				historyEntry2.Wert = Sprachtools.TranslateVar(historyEntry2.Wert);
				list.Add(historyEntry2);
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// Logs that the record was copied, with the value converted by ObjectToString.
	/// </summary>
	public void LogCopy(object Wert)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this, ObjectToString(Wert));
		historyEntry.ÄnderungsStatus = ÄnderungsStatus.DatensatzKopiert;
		AddEntry(historyEntry, InstantSave: false);
	}

	public void LogCreation()
	{
		LogCreation(null);
	}

	/// <summary>
	/// UrsprungsDatensatz is stored as the entry's value; the parameterless overload passes null.
	/// </summary>
	public void LogCreation(string UrsprungsDatensatz)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this, UrsprungsDatensatz);
		historyEntry.ÄnderungsStatus = ÄnderungsStatus.DatensatzErstellt;
		AddEntry(historyEntry, InstantSave: false);
	}

	public void LogItemGeändert(string Itemtyp, string Wert)
	{
		LogItemGeändert(Itemtyp, Wert, InstantSave: false);
	}

	/// <summary>
	/// The three Item methods differ only in status. They always create a new entry, so several
	/// changes to the same item type are kept as separate entries.
	/// </summary>
	public void LogItemGeändert(string Itemtyp, string Wert, bool InstantSave)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this)
		{
			Feld = Itemtyp,
			Wert = Wert,
			ÄnderungsStatus = ÄnderungsStatus.ItemGeändert
		};
		AddEntry(historyEntry, InstantSave);
	}

	public void LogItemGelöscht(string Itemtyp, string Wert)
	{
		LogItemGelöscht(Itemtyp, Wert, InstantSave: false);
	}

	public void LogItemGelöscht(string Itemtyp, string Wert, bool InstantSave)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this)
		{
			Feld = Itemtyp,
			Wert = Wert,
			ÄnderungsStatus = ÄnderungsStatus.ItemGelöscht
		};
		AddEntry(historyEntry, InstantSave);
	}

	public void LogItemHinzugefügt(string Itemtyp, string Wert)
	{
		LogItemHinzugefügt(Itemtyp, Wert, InstantSave: false);
	}

	public void LogItemHinzugefügt(string Itemtyp, string Wert, bool InstantSave)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this)
		{
			Feld = Itemtyp,
			Wert = Wert,
			ÄnderungsStatus = ÄnderungsStatus.ItemHinzugefügt
		};
		AddEntry(historyEntry, InstantSave);
	}

	/// <summary>
	/// Unlike LogUpdate, this always creates a new entry, so each change of the field is kept with
	/// its own value.
	/// </summary>
	public void LogItemNeu(string Feld, object Wert)
	{
		HistoryEntry historyEntry = new HistoryEntry(parent, this, ObjectToString(Wert), Feld);
		historyEntry.ÄnderungsStatus = ÄnderungsStatus.FeldGeändert;
		AddEntry(historyEntry, InstantSave: false);
	}

	public void LogUpdate(string Feld)
	{
		LogUpdate(Feld, InstantSave: false);
	}

	/// <summary>
	/// Reuses the session entry for the field if there is one, so only the latest value for that
	/// field stays pending.
	/// </summary>
	public void LogUpdate(string Feld, object Wert)
	{
		HistoryEntry historyEntry = FindEntry(Feld);
		historyEntry.Feld = Feld;
		historyEntry.Wert = ObjectToString(Wert);
		historyEntry.ÄnderungsStatus = ÄnderungsStatus.FeldGeändert;
		AddEntry(historyEntry, InstantSave: false);
	}

	/// <summary>
	/// Records that the field changed without storing a value, marked as an unknown change.
	/// </summary>
	public void LogUpdate(string Feld, bool InstantSave)
	{
		HistoryEntry historyEntry = FindEntry(Feld);
		historyEntry.Feld = Feld;
		historyEntry.ÄnderungsStatus = ÄnderungsStatus.UnbekannteÄnderung;
		AddEntry(historyEntry, InstantSave);
	}

	/// <summary>
	/// Decides whether a field change is worth logging and how. Equal database rows, two nulls and
	/// equal objects are ignored. Long or rich-text strings and arrays are logged without their
	/// value; everything else is logged with the new value.
	/// </summary>
	public void OnUpdateValue(string Feld, object OldValue, object NewValue)
	{
		// Two row objects count as unchanged when DatensatzToolkit.Vergleich reports them equal,
		// even if they are different instances.
		if (OldValue is DatabaseLibrary.IDatabaseRow && NewValue is DatabaseLibrary.IDatabaseRow && DatabaseLibrary.Base.DatensatzToolkit.Vergleich(OldValue as DatabaseLibrary.IDatabaseRow, NewValue as DatabaseLibrary.IDatabaseRow))
		{
			return;
		}
		if (OldValue == null && NewValue == null)
		{
			return;
		}
		if (object.Equals(OldValue, NewValue))
		{
			return;
		}
		// Both sides are normalised before comparing: JSON values use GetString, and null or "{}"
		// become "". Example: old null and new "{}" both become "", so nothing is logged.
		string obj = ((OldValue is ZJson) ? ((ZJson)OldValue).GetString() : ((OldValue == null || OldValue.ToString() == "{}") ? "" : OldValue.ToString()));
		string text = ((NewValue is ZJson) ? ((ZJson)NewValue).GetString() : ((NewValue == null || NewValue.ToString() == "{}") ? "" : NewValue.ToString()));
		if (!object.Equals(obj, text))
		{
			// Strings over 200 characters, rich text and arrays go through LogUpdate(Feld), which
			// stores the field name only.
			if ((NewValue is string && (RichTextConverter.IsRichText(NewValue as string) || (NewValue as string).Length > 200)) || NewValue is Array)
			{
				LogUpdate(Feld);
			}
			else
			{
				LogItemNeu(Feld, NewValue);
			}
		}
	}

	/// <summary>
	/// Builds a COUNT query of this record type's history rows for one field whose value matches
	/// the search terms. The mapping FK is compared to AliasedHauptTabelle's primary key, so the
	/// outer query must provide that alias.
	/// </summary>
	public string QueryFürHistorySuche(string Feldname, string Suchbegriffe, DatabaseLibrary.Dal.Table AliasedHauptTabelle)
	{
		HistoryTable history = Tables.History;
		SelectQuery selectQuery = new SelectQuery();
		selectQuery.Select(User.Current.Datenbankverbindung.Functions.Count());
		selectQuery.From(history, Zuordnungstabelle);
		selectQuery.Where((Expression)DatensatzFK == AliasedHauptTabelle.PrimaryKey & (Expression)history.PrimaryKey == HistoryFK & (Expression)history.aFeld == Feldname);
		// The search condition is appended as raw text after the generated WHERE clause, joined
		// with " and ".
		return selectQuery.QueryString + " and " + SucheToolkit.GetSuchString(new string[] { history.aWert.QualifiedName }, Suchbegriffe);
	}

	/// <summary>
	/// Drops pending entries without saving them. They stay in the session list and in Count.
	/// </summary>
	public void Reject()
	{
		unsavedEntries.Clear();
	}

	/// <summary>
	/// Writes every pending entry in logging order and then empties the queue.
	/// </summary>
	public void Save()
	{
		foreach (HistoryEntry unsavedEntry in unsavedEntries)
		{
			unsavedEntry.Save();
		}
		unsavedEntries.Clear();
	}

	/// <summary>
	/// Deletes history rows older than Upto, either across all records or only those referenced by
	/// the module's mapping table. Mapping rows are not touched here.
	/// </summary>
	public static void CleanHistory(DateTime Upto, HistoryModul Modul)
	{
		if (Modul == null)
		{
			User.Current.Datenbankverbindung.nonquery("DELETE FROM history WHERE dateZeit<?", new Parameter("dateZeit", Upto));
		}
		else
		{
			User.Current.Datenbankverbindung.nonquery("DELETE FROM history WHERE dateZeit<? AND HistoryID IN (SELECT HistoryID FROM " + Modul.Table.TableName + ")", new Parameter("dateZeit", Upto));
		}
	}

	/// <summary>
	/// Base query shared by all module branches: history joined to user, with each filter added
	/// only when its argument is non-null.
	/// </summary>
	private static SelectQuery GetQuery(User User, ZephirDate Von, ZephirDate Bis, ÄnderungsStatus Änderung, HistoryModul Modul)
	{
		HistoryTable hist = Tables.History;
		UserTable user = Tables.User;
		SelectQuery selectQuery = new SelectQuery();
		selectQuery.From(hist);
		selectQuery.Join(user, (Expression)user.UserID == hist.UserID);
		if (User != null)
		{
			selectQuery.Where((Expression)hist.UserID == User.ID);
		}
		if (Von != null)
		{
			selectQuery.Where((Expression)hist.dateZeit >= Von);
		}
		if (Bis != null)
		{
			selectQuery.Where((Expression)hist.dateZeit <= Bis);
		}
		if (Änderung != null)
		{
			selectQuery.Where((Expression)hist.eStatus == Änderung);
		}
		return selectQuery;
	}

	/// <summary>
	/// Builds the SQL for the global history view. With Modul null, one query per module is
	/// combined with UNION; with a specific module, only that module's query is returned. Every
	/// branch yields the columns Modul, Bezeichnung, Datum, Änderung, Username and then history.*,
	/// in that order, which UNION depends on.
	/// </summary>
	public static string GetHistoryQuery(User User, ZephirDate Von, ZephirDate Bis, ÄnderungsStatus Änderung, HistoryModul Modul)
	{
		string text = "";
		HistoryTable hist = Tables.History;
		UserTable user = Tables.User;

		// Adds the common columns. Callers add Modul and Bezeichnung first so that the column
		// order matches in every branch.
		void select(SelectQuery sq2)
		{
			sq2.Select(new AliasedExpression(hist.dateZeit, "Datum"));
			sq2.Select(new AliasedExpression(hist.aFeld, "Änderung"));
			sq2.Select(new AliasedExpression(sq2.Functions.Concat(user.aVName, " ", user.aName), "Username"));
			sq2.Select(hist.All);
		}
		SelectQuery selectQuery = null;
		// Bezeichnung uses the record's identifying number when the left join finds the record and
		// falls back to history.aWert otherwise.
		if (Modul == null || Modul == HistoryModul.Artikel)
		{
			ArtikelhistoryzuordnungTable artikelhistoryzuordnung = Tables.Artikelhistoryzuordnung;
			VariantenTable variante = Tables.Varianten;
			selectQuery = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery.Join(artikelhistoryzuordnung, (Expression)artikelhistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery.LeftJoin(variante, (Expression)artikelhistoryzuordnung.ArtikelID == variante.VariantenID);
			// The module name is embedded as a quoted literal so each unioned row shows which
			// module it came from.
			selectQuery.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Artikel?.ToString() + "'"), "Modul"));
			selectQuery.Select(new AliasedExpression(selectQuery.Functions.Coalesce(variante.aArtikelNummer, hist.aWert), "Bezeichnung"));
			select(selectQuery);
			text = selectQuery.QueryString;
		}
		SelectQuery selectQuery2 = null;
		if (Modul == null || Modul == HistoryModul.Lieferantenkatalog)
		{
			LieferantenartikelhistoryzuordnungTable lieferantenartikelhistoryzuordnung = Tables.Lieferantenartikelhistoryzuordnung;
			VariantenTable variante2 = Tables.Varianten;
			LieferantenartikelstammTable lieferantenartikel = Tables.Lieferantenartikelstamm;
			selectQuery2 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery2.Join(lieferantenartikelhistoryzuordnung, (Expression)lieferantenartikelhistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery2.Join(lieferantenartikel, (Expression)lieferantenartikel.LieferantenArtikelstammID == lieferantenartikelhistoryzuordnung.LieferantenartikelID);
			selectQuery2.LeftJoin(variante2, (Expression)lieferantenartikel.VariantenID == variante2.VariantenID);
			selectQuery2.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Lieferantenkatalog?.ToString() + "'"), "Modul"));
			selectQuery2.Select(new AliasedExpression(lieferantenartikel.aBestellnummer, "Bezeichnung"));
			select(selectQuery2);
			text = selectQuery2.QueryString;
		}
		SelectQuery selectQuery3 = null;
		if (Modul == null || Modul == HistoryModul.Belege)
		{
			BeleghistoryzuordnungTable beleghistoryzuordnung = Tables.Beleghistoryzuordnung;
			EinkaufbelegTable einkaufbeleg = Tables.Einkaufbeleg;
			selectQuery3 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery3.Join(beleghistoryzuordnung, (Expression)beleghistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery3.LeftJoin(einkaufbeleg, (Expression)beleghistoryzuordnung.BelegID == einkaufbeleg.BelegID);
			selectQuery3.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Belege?.ToString() + "'"), "Modul"));
			selectQuery3.Select(new AliasedExpression(selectQuery3.Functions.Coalesce(einkaufbeleg.BelegNummer, hist.aWert), "Bezeichnung"));
			select(selectQuery3);
			text = selectQuery3.QueryString;
		}
		SelectQuery selectQuery4 = null;
		if (Modul == null || Modul == HistoryModul.Währung)
		{
			WaehrunghistoryzuordnungTable waehrunghistoryzuordnung = Tables.Waehrunghistoryzuordnung;
			WaehrungTable waehrung = Tables.Waehrung;
			selectQuery4 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery4.Join(waehrunghistoryzuordnung, (Expression)waehrunghistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery4.LeftJoin(waehrung, (Expression)waehrunghistoryzuordnung.WaehrungID == waehrung.WaehrungID);
			selectQuery4.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Währung?.ToString() + "'"), "Modul"));
			selectQuery4.Select(new AliasedExpression(selectQuery4.Functions.Coalesce(waehrung.aKuerzel, hist.aWert), "Bezeichnung"));
			select(selectQuery4);
			text = selectQuery4.QueryString;
		}
		SelectQuery selectQuery5 = null;
		if (Modul == null || Modul == HistoryModul.Aufgaben)
		{
			AufgabenhistoryzuordnungTable aufgabenhistoryzuordnung = Tables.Aufgabenhistoryzuordnung;
			AufgabenTable aufgaben = Tables.Aufgaben;
			selectQuery5 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery5.Join(aufgabenhistoryzuordnung, (Expression)aufgabenhistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery5.LeftJoin(aufgaben, (Expression)aufgabenhistoryzuordnung.AufgabenID == aufgaben.AufgabenID);
			selectQuery5.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Aufgaben?.ToString() + "'"), "Modul"));
			selectQuery5.Select(new AliasedExpression(selectQuery5.Functions.Coalesce(aufgaben.AufgabenNummer, hist.aWert), "Bezeichnung"));
			select(selectQuery5);
			text = selectQuery5.QueryString;
		}
		SelectQuery selectQuery6 = null;
		if (Modul == null || Modul == HistoryModul.Geschäftspartner)
		{
			GeschaeftspartnerhistoriezuordnungTable geschaeftspartnerhistoriezuordnung = Tables.Geschaeftspartnerhistoriezuordnung;
			KundenTable kunden = Tables.Kunden;
			selectQuery6 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery6.Join(geschaeftspartnerhistoriezuordnung, (Expression)geschaeftspartnerhistoriezuordnung.HistoryID == hist.HistoryID);
			selectQuery6.LeftJoin(kunden, (Expression)geschaeftspartnerhistoriezuordnung.GeschaeftspartnerID == kunden.KundenID);
			selectQuery6.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Geschäftspartner?.ToString() + "'"), "Modul"));
			selectQuery6.Select(new AliasedExpression(selectQuery6.Functions.Coalesce(kunden.Nummer, hist.aWert), "Bezeichnung"));
			select(selectQuery6);
			text = selectQuery6.QueryString;
		}
		SelectQuery selectQuery7 = null;
		if (Modul == null || Modul == HistoryModul.Stückliste)
		{
			StuecklistenhistoryzuordnungTable stuecklistenhistoryzuordnung = Tables.Stuecklistenhistoryzuordnung;
			StuecklistenTable stueckliste = Tables.Stuecklisten;
			selectQuery7 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery7.Join(stuecklistenhistoryzuordnung, (Expression)stuecklistenhistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery7.LeftJoin(stueckliste, (Expression)stuecklistenhistoryzuordnung.StuecklisteID == stueckliste.StuecklistenID);
			selectQuery7.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Stückliste?.ToString() + "'"), "Modul"));
			selectQuery7.Select(new AliasedExpression(selectQuery7.Functions.Coalesce(stueckliste.aNummer, hist.aWert), "Bezeichnung"));
			select(selectQuery7);
			text = selectQuery7.QueryString;
		}
		SelectQuery selectQuery8 = null;
		if (Modul == null || Modul == HistoryModul.Inventur)
		{
			InventurhistoryzuordnungTable inventurhistoryzuordnung = Tables.Inventurhistoryzuordnung;
			InventurTable inventur = new InventurTable("Inventur");
			selectQuery8 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery8.Join(inventurhistoryzuordnung, (Expression)inventurhistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery8.LeftJoin(inventur, (Expression)inventurhistoryzuordnung.InventurID == inventur.InventurID);
			selectQuery8.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Inventur?.ToString() + "'"), "Modul"));
			selectQuery8.Select(new AliasedExpression(selectQuery8.Functions.Coalesce(inventur.InventurID, hist.aWert), "Bezeichnung"));
			select(selectQuery8);
			text = selectQuery8.QueryString;
		}
		SelectQuery selectQuery9 = null;
		if (Modul == null || Modul == HistoryModul.Versand)
		{
			SendunghistoryzuordnungTable sendunghistoryzuordnung = Tables.Sendunghistoryzuordnung;
			SendungTable sendung = new SendungTable("Sendung");
			selectQuery9 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery9.Join(sendunghistoryzuordnung, (Expression)sendunghistoryzuordnung.HistoryID == hist.HistoryID);
			selectQuery9.LeftJoin(sendung, (Expression)sendunghistoryzuordnung.SendungID == sendung.SendungID);
			selectQuery9.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Versand?.ToString() + "'"), "Modul"));
			selectQuery9.Select(new AliasedExpression(selectQuery9.Functions.Coalesce(sendung.SendungID, hist.aWert), "Bezeichnung"));
			select(selectQuery9);
			text = selectQuery9.QueryString;
		}
		string einheitenSql = null;
		if (Modul == null || Modul == HistoryModul.Einheit)
		{
			// Written as plain SQL, but it produces the same column order as the generated
			// branches. Each "(1=1)" lets the next condition always start with AND, and the dates
			// are inserted as quoted text from their ToString.
			einheitenSql = "SELECT 'Einheiten' AS Modul,COALESCE(einheit.aBez,history.aWert) AS Bezeichnung,history.dateZeit AS Datum,history.aFeld AS Änderung,CONCAT(user.aVName,\" \",user.aName) AS Username,history.*  FROM history JOIN " + User.Current.table + " ON user.UserID=history.UserID JOIN einheithistoryzuordnung ON einheithistoryzuordnung.HistoryID=history.HistoryID LEFT JOIN ppseinheit einheit ON einheithistoryzuordnung.EinheitID=einheit.EinheitID WHERE " + ((Von == null) ? "(1=1)" : ("history.dateZeit>='" + Von?.ToString() + "'")) + ((Bis == null) ? " AND (1=1)" : (" AND history.dateZeit<='" + Bis?.ToString() + "'")) + ((Änderung != null) ? (" AND history.eStatus=" + Änderung.ID) : " AND (1=1)");
			if (User != null)
			{
				einheitenSql = einheitenSql + " AND history.UserID=" + User.ID;
			}
			text = einheitenSql;
		}
		SelectQuery selectQuery10 = null;
		if (Modul == null || Modul == HistoryModul.Projekt)
		{
			ProjekthistoriezuordnungTable projekthistoriezuordnung = Tables.Projekthistoriezuordnung;
			ProjekteTable projekt = new ProjekteTable("Projekte");
			selectQuery10 = GetQuery(User, Von, Bis, Änderung, Modul);
			selectQuery10.Join(projekthistoriezuordnung, (Expression)projekthistoriezuordnung.HistoryID == hist.HistoryID);
			selectQuery10.LeftJoin(projekt, (Expression)projekthistoriezuordnung.ProjektID == projekt.ProjektID);
			selectQuery10.Select(new AliasedExpression(new ComplexExpression("'" + HistoryModul.Projekt?.ToString() + "'"), "Modul"));
			selectQuery10.Select(new AliasedExpression(selectQuery10.Functions.Coalesce(projekt.aBezeichnung, hist.aWert), "Bezeichnung"));
			select(selectQuery10);
			text = selectQuery10.QueryString;
		}
		// When a single module was requested, text already holds its query from the matching
		// branch and is kept.
		if (!(text != "") || Modul == null)
		{
			// Every part except the last ends with " UNION ". With Modul null all parts are
			// present, so the string ends with the Lieferantenkatalog query.
			text = ((einheitenSql == null) ? "" : (einheitenSql + " UNION ")) + ((selectQuery3 == null) ? "" : (selectQuery3.QueryString + " UNION ")) + ((selectQuery10 == null) ? "" : (selectQuery10.QueryString + " UNION ")) + ((selectQuery == null) ? "" : (selectQuery.QueryString + " UNION ")) + ((selectQuery9 == null) ? "" : (selectQuery9.QueryString + " UNION ")) + ((selectQuery4 == null) ? "" : (selectQuery4.QueryString + " UNION ")) + ((selectQuery5 == null) ? "" : (selectQuery5.QueryString + " UNION ")) + ((selectQuery8 == null) ? "" : (selectQuery8.QueryString + " UNION ")) + ((selectQuery7 == null) ? "" : (selectQuery7.QueryString + " UNION ")) + ((selectQuery6 == null) ? "" : (selectQuery6.QueryString + " UNION ")) + ((selectQuery2 == null) ? "" : selectQuery2.QueryString);
		}
		// The ORDER BY applies to the whole union, newest HistoryID first, and uses the bare
		// column name because the unioned columns have no table prefix.
		text = text + " ORDER BY " + hist.HistoryID.ColumnName + " DESC";
		return text;
	}

	/// <summary>
	/// Converts a logged value to text. Null becomes "", dates are formatted, bools become
	/// "Ja"/"Nein", and anything else uses ToString.
	/// </summary>
	private static string ObjectToString(object Obj)
	{
		string result;
		if (Obj == null)
		{
			result = string.Empty;
		}
		else if (Obj is DateTime)
		{
			result = Format.Date((DateTime)Obj);
		}
		else if (Obj is ZephirDate)
		{
			result = Format.Date((ZephirDate)Obj);
		}
		else if (Obj is bool)
		{
			result = ((bool)Obj ? "Ja" : "Nein");
		}
		else
		{
			// Objects of this exact runtime type are logged by their type name instead of their
			// ToString result.
			result = ((Obj.GetType().ToString() == "ArtikelModul.BasisArtikel") ? Obj.GetType().ToString() : Obj.ToString());
		}
		return result;
	}
}
