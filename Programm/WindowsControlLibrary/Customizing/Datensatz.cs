/*
 * Reads and writes the custom columns of one base record, matched by that record's ID. LadeWert
 * queries a single column at once, while SetzeWert only queues name and value pairs, which
 * AktualisiereDatensatz later sends in one UPDATE call. SäuberetemWerte empties that queue.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.Customizing;

/// <summary>
/// Custom column values for a single base record. Column names always get the Custom_ prefix.
/// </summary>
public class Datensatz : IDaten
{
	private IDatenbankZeile basisDatensatz;

	private DatabaseLibrary.Dal.Table tabelle;

	private TableDefinition entitätsparameter;

	private List<ItemValue> itemwerte = new List<ItemValue>();

	[ZephirNonSerialisable]
	internal TableDefinition Entitätsparameter
	{
		get
		{
			// Built on first use and then reused, so the table name and primary key column are
			// looked up once per instance.
			if (entitätsparameter == null)
			{
				entitätsparameter = new TableDefinition(tabelle, tabelle.TableName);
			}
			return entitätsparameter;
		}
	}

	public Datensatz(IDatenbankZeile BasisDatensatz, DatabaseLibrary.Dal.Table Tabelle)
	{
		basisDatensatz = BasisDatensatz;
		tabelle = Tabelle;
	}

	internal void AktualisiereDatensatz()
	{
		Parameter[] array = new Parameter[itemwerte.Count];
		for (int i = 0; i < itemwerte.Count; i++)
		{
			array[i] = new Parameter(itemwerte[i].Spalte, itemwerte[i].Wert);
		}
		// With an empty queue nothing is sent. The filter compares the primary key column with the
		// base record's ID, so a key column ID and record 42 give ID=42.
		if (itemwerte.Count > 0)
		{
			DbConnection.Current.EnableExceptions();
			DbConnection.Current.UpdateValues(Entitätsparameter.TableName, Entitätsparameter.PrimaryColumnName + "=" + basisDatensatz.ID, array);
		}
	}

	public string LadeWert(string Spalte)
	{
		string text = "";
		Spalte = Spalte.Trim();
		text = Base.CustomColumnPrefix + Spalte;
		// The name is put straight into the SQL text, so only word characters are allowed.
		if (!Regex.IsMatch(text, "^\\w+$"))
		{
			throw new ArgumentOutOfRangeException(Spalte);
		}
		try
		{
			DbConnection.Current.EnableExceptions();
			using DataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT " + text + " FROM " + Entitätsparameter.TableName + " WHERE " + Entitätsparameter.PrimaryColumnName + "=" + basisDatensatz.ID);
			// If no row matches, or the database throws, the catch below reports the trimmed
			// column name as an ArgumentOutOfRangeException.
			if (dataReaderEx.Read())
			{
				return dataReaderEx.GetString(text);
			}
			throw new Exception();
		}
		catch
		{
			throw new ArgumentOutOfRangeException(Spalte);
		}
	}

	internal void SäuberetemWerte()
	{
		itemwerte.Clear();
	}

	public void SetzeWert(string Spalte, object Wert)
	{
		string text = "";
		Spalte = Spalte.Trim();
		text = Base.CustomColumnPrefix + Spalte;
		// Values are only collected here and are written later by AktualisiereDatensatz.
		if (basisDatensatz == null)
		{
			throw new ZephirIllegalOperationException(Sprachtools.Translate("SetValue(): Es steht kein Datenobjekt zur Verfügung."));
		}
		// Setting a column twice queues it twice, and both pairs are passed to UpdateValues.
		itemwerte.Add(new ItemValue(text, Wert));
	}
}
