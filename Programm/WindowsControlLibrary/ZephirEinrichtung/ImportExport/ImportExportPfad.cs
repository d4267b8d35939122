/*
 * Holds one row of the ImportExportPfad table, a path with its type and label, and tracks whether
 * it was changed. An ID of 0 means the row is not stored yet, so Save inserts it and keeps the new
 * ID. Otherwise Save updates the row by ID. Delete removes a stored row and sets the ID back to 0.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.ZephirEinrichtung.ImportExport;

public class ImportExportPfad : IDatensatz, IDatenbankZeile
{
	private bool isModified;

	private int mID;

	private PfadTyp mPfadTyp = PfadTyp.Export;

	private string mBezeichnung = string.Empty;

	private string mPfad = string.Empty;

	public PfadTyp PfadTyp => mPfadTyp;

	public bool IsNew => mID == 0;

	public bool Modified => isModified;

	public int ID => mID;

	public string Bezeichnung
	{
		get
		{
			return mBezeichnung;
		}
		set
		{
			// The flag is set only when the value actually differs, compared ordinally.
			if (!string.Equals(value, mBezeichnung))
			{
				mBezeichnung = value;
				isModified = true;
			}
		}
	}

	public string Pfad
	{
		get
		{
			return mPfad;
		}
		set
		{
			if (!string.Equals(value, mPfad))
			{
				mPfad = value;
				isModified = true;
			}
		}
	}

	/// <summary>
	/// The constructors leave the modified flag false.
	/// </summary>
	public ImportExportPfad(PfadTyp PfadTyp, string Pfad)
	{
		mPfadTyp = PfadTyp;
		mPfad = Pfad;
	}

	public ImportExportPfad(PfadTyp PfadTyp, string Pfad, string Bezeichnung)
		: this(PfadTyp, Pfad)
	{
		mBezeichnung = Bezeichnung;
	}

	public ImportExportPfad(int ID, PfadTyp PfadTyp, string Pfad, string Bezeichnung)
		: this(PfadTyp, Pfad)
	{
		mBezeichnung = Bezeichnung;
		mID = ID;
	}

	/// <summary>
	/// The copy keeps the ID, so saving it updates the same row, but it starts unmodified.
	/// </summary>
	public ImportExportPfad Copy()
	{
		return new ImportExportPfad(mID, mPfadTyp, mPfad, mBezeichnung);
	}

	public void Delete()
	{
		string text = "ImportExportPfadID=" + mID;
		if (mID != 0)
		{
			DbConnection.Current.DeleteRow("ImportExportPfad", text);
		}
		// A later Save inserts the entry again as a new row.
		mID = 0;
	}

	public void Discard()
	{
		isModified = false;
	}

	public void Save()
	{
		List<Parameter> list = new List<Parameter>();
		Parameter[] parameter = null;
		string where = "ImportExportPfadID=" + mID;
		list.Add(new Parameter("ePfadTyp", (int)mPfadTyp));
		list.Add(new Parameter("aPfad", mPfad));
		list.Add(new Parameter("aBezeichnung", mBezeichnung));
		parameter = new Parameter[list.Count];
		list.CopyTo(parameter);
		if (mID == 0)
		{
			// The insert returns the new key, after which IsNew reports false.
			mID = User.Current.Datenbankverbindung.InsertValues_ID("ImportExportPfad", parameter);
		}
		else
		{
			User.Current.Datenbankverbindung.UpdateValues("ImportExportPfad", where, parameter);
		}
		isModified = false;
	}

	public void SetModified()
	{
		isModified = true;
	}

	public override string ToString()
	{
		return mBezeichnung;
	}
}
