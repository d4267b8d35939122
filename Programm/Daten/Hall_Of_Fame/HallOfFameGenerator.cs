/*
 * Lets the user pick an XML file, turns the rows of its first table into person records and writes
 * them as C# source for a List<HallOfFamePerson> initializer to a text file chosen in a save
 * dialog. The whole run starts in the constructor: CreateFile wraps it in a wait cursor and shows
 * any exception as a message, and LadeXML then calls LadePers and CreateCodeSets in that order,
 * passing the records between them through the hallOfFamePeople list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Daten.Hall_Of_Fame;

public class HallOfFameGenerator
{
	private readonly Form Parent;
	private readonly List<HallOfFamePersonXML> hallOfFamePeople = new List<HallOfFamePersonXML>();

	public HallOfFameGenerator(Form Parent)
	{
		this.Parent = Parent;
		CreateFile();
	}

	private void CreateFile()
	{
		try
		{
			Cursor.Current = Cursors.WaitCursor;
			LadeXML();
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
		finally { Cursor.Current = Cursors.Default; }
	}

	private void LadeXML()
	{
		var path = "";
		using var openFileDialog = new OpenFileDialog();
		openFileDialog.Title = WindowsControlLibrary.Globalization.Sprachtools.Translate("XML importieren");
		openFileDialog.Filter = "XML-Dateien (*.XML)|*xml|AlleDateien (*.*)|*.*";
		FileStream? fs = null;
		StreamReader sr = null!;
		try
		{
			// Cancelling the open dialog returns before anything is read, so the list stays empty
			// and no output file is written.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
				path = openFileDialog.FileName;
			else
				return;
			if (File.Exists(path))
			{
				var ds = new DataSet();
				fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(fs);
				ds.ReadXml(sr);
				LadePers(ds);
				CreateCodeSets();
			}
		}
		finally
		{
			if (sr != null)
			{
				sr.Close();
				sr.Dispose();
			}
			if (fs != null)
			{
				fs.Close();
				fs.Dispose();
			}
		}
	}

	private void LadePers(DataSet ds)
	{
		var table = ds.Tables[0];
		// Reads rows from the last one backwards and removes each row after reading it, so the
		// list ends up in reverse table order: rows A, B, C give C, B, A, and the table is empty
		// afterwards.
		if (table != null)
			while (table.Rows.Count > 0)
			{
				var person = new HallOfFamePersonXML(table, table.Rows.Count - 1);
				hallOfFamePeople.Add(person);
				table.Rows.RemoveAt(table.Rows.Count - 1);
			}
	}

	private void CreateCodeSets()
	{
		var path = string.Empty;

		// Spaces, dots and colons are stripped from the current time so the suggested file name
		// holds no separators.
		var Text = "HallOfFame-Code (" + DateTime.Now.ToString().Replace(" ", "").Replace(".", "").Replace(":", "") + ").txt";

		var dialog = new SaveFileDialog { FileName = Text, Title = WindowsControlLibrary.Globalization.Sprachtools.Translate("HallOfFame-Code Exportieren") };
		if (dialog.ShowDialog(Parent) == DialogResult.OK)
			path = dialog.FileName;
		else
			return;
		var sw = new StreamWriter(Path.Combine(Path.GetDirectoryName(path)!, Path.GetFileName(path)));
		sw.WriteLine("List<HallOfFamePerson> hallOfFamePeople = new List<HallOfFamePerson>()");
		sw.WriteLine("{");
		for (var i = 0; i < hallOfFamePeople.Count; i++)
		{
			var person = hallOfFamePeople[i];
			var line = "new HallOfFamePerson(\"" + person.Vorname + "\",\"" + person.Name + "\", " + person.Aktiv + ")";
			// A comma follows every entry except the last, so three people yield two commas.
			if (i < hallOfFamePeople.Count - 1) line += ",";
			sw.WriteLine(line);
		}
		sw.WriteLine("};");
		sw.Close();
		sw.Dispose();

		MessageBox.Show(WindowsControlLibrary.Globalization.Sprachtools.Translate("HallOfFame-Code wurde erfolgreich exportiert!"));
	}
}

class HallOfFamePersonXML
{
	public string Vorname = "";
	public string Name = "";
	public string Aktiv = "";

	public HallOfFamePersonXML(DataTable dt, int index)
	{
		Vorname = (string)dt.Rows[index][dt.Columns[0]]!;
		Name = (string)dt.Rows[index][dt.Columns[1]]!;
		// Only the exact string "1" in the fourth column maps to "true". This text is written
		// without quotes, so it becomes a bool literal in the generated code.
		Aktiv = "1" == (string)dt.Rows[index][dt.Columns[3]]! ? "true" : "false";
	}
}
