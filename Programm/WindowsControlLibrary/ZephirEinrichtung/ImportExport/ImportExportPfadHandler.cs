/*
 * Keeps the stored export paths and the single import path of the ImportExportPfad table in
 * memory, in one shared instance. LadePfade replaces that state from the database, the add, update
 * and set methods change it, and the save methods write it back. ExportPfade hands out copies, so
 * edits to them reach the table only through SetzeUndSpeichereExportPfade.
 */
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;

namespace WindowsControlLibrary.ZephirEinrichtung.ImportExport;

public class ImportExportPfadHandler
{
	public const string DBCN_BEZEICHNUNG = "aBezeichnung";

	public const string DBCN_ID = "ImportExportPfadID";

	public const string DBCN_PFAD = "aPfad";

	public const string DBCN_PFAD_TYP = "ePfadTyp";

	public const string TABELLEN_NAME = "ImportExportPfad";

	private List<ImportExportPfad> mExportPfade = new List<ImportExportPfad>();

	/// <summary>
	/// Null until loaded or set; SpeichereImportPfad needs it non-null.
	/// </summary>
	private ImportExportPfad mImportPfad;

	private static ImportExportPfadHandler sInstance;

	public static ImportExportPfadHandler Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new ImportExportPfadHandler();
			}
			return sInstance;
		}
	}

	public List<ImportExportPfad> ExportPfade
	{
		get
		{
			List<ImportExportPfad> list = new List<ImportExportPfad>();
			foreach (ImportExportPfad mExportPfad in mExportPfade)
			{
				list.Add(mExportPfad.Copy());
			}
			return list;
		}
	}

	public string ImportPfad
	{
		get
		{
			if (mImportPfad != null)
			{
				return mImportPfad.Pfad;
			}
			return string.Empty;
		}
	}

	private ImportExportPfadHandler()
	{
	}

	/// <summary>
	/// The entry is added with ID 0, so the next save inserts it.
	/// </summary>
	public void FügeHinzuExportPfad(string Pfad, string Bezeichnung)
	{
		ImportExportPfad item = new ImportExportPfad(PfadTyp.Export, Pfad, Bezeichnung);
		mExportPfade.Add(item);
	}

	/// <summary>
	/// If several rows have type Import, the last one read wins; rows of other types are ignored.
	/// Returns the handler so calls can be chained.
	/// </summary>
	public ImportExportPfadHandler LadePfade()
	{
		mExportPfade.Clear();
		mImportPfad = null;
		using IDataReaderEx dataReaderEx = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT * FROM ImportExportPfad");
		while (dataReaderEx.Read())
		{
			PfadTyp pfadTyp = (PfadTyp)dataReaderEx.GetInt32("ePfadTyp");
			ImportExportPfad importExportPfad = new ImportExportPfad(dataReaderEx.GetInt32("ImportExportPfadID"), pfadTyp, dataReaderEx.GetString("aPfad"), dataReaderEx.GetString("aBezeichnung"));
			switch (pfadTyp)
			{
			case PfadTyp.Export:
				mExportPfade.Add(importExportPfad);
				break;
			case PfadTyp.Import:
				mImportPfad = importExportPfad;
				break;
			}
		}
		return this;
	}

	private void LöschePfade(List<ImportExportPfad> Pfade)
	{
		foreach (ImportExportPfad Pfad in Pfade)
		{
			Pfad.Delete();
		}
	}

	private void SpeichereExportPfade()
	{
		foreach (ImportExportPfad mExportPfad in mExportPfade)
		{
			mExportPfad.Save();
		}
	}

	private void SpeichereImportPfad()
	{
		mImportPfad.Save();
	}

	public void SpeicherePfade()
	{
		SpeichereExportPfade();
		// Without a loaded or set import path only the export paths are saved.
		mImportPfad?.Save();
	}

	/// <summary>
	/// Stored rows whose IDs are missing from the new list are deleted. For example, stored IDs 1,
	/// 2 and 3 with a list holding IDs 1, 3 and a new 0 delete row 2, update rows 1 and 3, and
	/// insert the new entry.
	/// </summary>
	public void SetzeUndSpeichereExportPfade(List<ImportExportPfad> ExportPfade)
	{
		foreach (ImportExportPfad item in ExportPfade)
		{
			foreach (ImportExportPfad mExportPfad in mExportPfade)
			{
				if (item.ID == mExportPfad.ID)
				{
					mExportPfade.Remove(mExportPfad);
					break;
				}
			}
		}
		LöschePfade(mExportPfade);
		mExportPfade.Clear();
		mExportPfade.AddRange(ExportPfade);
		SpeichereExportPfade();
	}

	/// <summary>
	/// Saves right away in both cases; a newly created import path has an empty label.
	/// </summary>
	public void SetzeUndSpeichereImportPfad(string ImportPfad)
	{
		if (mImportPfad == null)
		{
			mImportPfad = new ImportExportPfad(PfadTyp.Import, ImportPfad);
		}
		else
		{
			mImportPfad.Pfad = ImportPfad;
		}
		SpeichereImportPfad();
	}

	/// <summary>
	/// Changes only the in-memory entry, which the next SpeicherePfade writes. Entries with ID 0
	/// are not looked up.
	/// </summary>
	public void UpdateExportPfad(int ID, string Pfad, string Bezeichnung)
	{
		if (ID == 0)
		{
			return;
		}
		foreach (ImportExportPfad mExportPfad in mExportPfade)
		{
			if (mExportPfad.ID == ID)
			{
				mExportPfad.Pfad = Pfad;
				mExportPfad.Bezeichnung = Bezeichnung;
				break;
			}
		}
	}
}
