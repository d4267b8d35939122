/*
 * A Windows Forms control that shows the documents stored for a database record as a folder tree
 * (DTV) beside a file list (lvDateien). Activate checks the server path and picks the record's
 * folder, or a per-station "tmp_" folder when that folder does not exist yet. Selecting a tree
 * node sets akt_dir and subdir, loads that folder's rows through Dokumente into DocDataTable, and
 * GetValues turns each row into a list item. The add, copy, move, drop, delete and rename handlers
 * first call DoIt or DoItWithoutDocID, which move a temporary folder into the record folder, then
 * store the change and reload the list. Files opened from the list are tracked in a static process
 * map, so that when the viewer exits the row is refreshed on the UI thread. Most handlers share
 * the fields akt_dir, subdir, rootdir, DateiNamen and kvpDokumente, so a tree selection must come
 * before add, copy or move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Tools;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Logik.Basis.Dms;
using Def = WindowsControlLibrary.BaseControls.ListViewControl.ZephirColumnTypes;
using VerweisManager = Daten.VerweisManager;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Document panel that implements the protect and empty contracts. Its state lives in instance
	/// fields that the event handlers read and overwrite in turn.
	/// </summary>
	public class DokControl : ZephirUserControl, IProtectableControl, IEmptyableControl
	{
		/// <summary>
		/// Bit values follow the KeyState bits of a drag event: 1 left button, 2 right button, 4
		/// Shift, 8 Ctrl, 16 middle button, 32 Alt.
		/// </summary>
		[Flags]
		public enum DragKeyState
		{
			None = 0, 
			MouseLeft = 1, 
			MouseRight = 2, 
			KeyShift = 4, 
			KeyCtrl = 8, 
			MouseMiddle = 0x10, 
			KeyAlt = 0x20
		}

		public delegate void ContentChangedHandler(object sender, EventArgs e);

		/// <summary>
		/// Lets prozess_Exited, which runs on the exited process's thread, marshal
		/// UpdateListViewItem onto the control's thread through Control.Invoke.
		/// </summary>
		private delegate void UpdateListViewItemMethod(DocHolder dokHolder);

		/// <summary>
		/// One record root of a tree that shows several roots (IsNächsterKnoten). dtv_AfterSelect
		/// uses it to switch table, record ID and server path to match the root the selected node
		/// belongs to.
		/// </summary>
		private class DatenFürAnzeigeFertigungArtikel
		{
			public int DokumentID { get; set; }

			public string RootName { get; set; }

			public string Serverpfad { get; set; }

			public string Tabelle { get; set; }

			public DatenFürAnzeigeFertigungArtikel(string Tabelle, string Rootname, int Dokumentid, string Serverpfad)
			{
				this.Tabelle = Tabelle;
				RootName = Rootname;
				DokumentID = Dokumentid;
				// Trailing backslashes are removed so that the "{Serverpfad}\\{DokumentID}"
				// strings built in the folder handlers have a single separator.
				this.Serverpfad = Serverpfad.TrimEnd('\\');
			}
		}

		/// <summary>
		/// Gets two entries for each successful add, copy or move, in this order: the document ID,
		/// then the document's source path. Readers take them in pairs.
		/// </summary>
		public ArrayList arrNeueDateien = new ArrayList();

		private readonly FileIcons icons = new FileIcons();

		private readonly MenuItem MenuOpen;

		private readonly MenuItem MenuCopy;

		/// <summary>
		/// Backing field of the Dokumente property. Handlers point it at the selected row's Tag
		/// before they edit, delete or open a file, so it always means "the document being worked
		/// on".
		/// </summary>
		private Dokumente dokumente;

		/// <summary>
		/// Paths waiting to be copied or moved, each paired with an optional Dokumente that carries
		/// metadata. A null value means a plain file with no stored description or validity.
		/// </summary>
		private KeyValuePair<string, Dokumente>[] kvpDokumente;

		/// <summary>
		/// The documents that were selected in the list when a drop onto the tree began. They serve
		/// as templates for description and validity, and after a successful local move the
		/// originals are deleted from their old folder.
		/// </summary>
		private List<Dokumente> dokList;

		/// <summary>
		/// Source paths of the pending copy or move, filled by the drop handlers. When it is null
		/// or empty, miKopieren_Click and miVerschieben_Click return at once.
		/// </summary>
		public string[] DateiNamen;

		/// <summary>
		/// Roots registered by the five-argument Activate, with no duplicates. They are read when
		/// the tree is rebuilt and when a node is selected.
		/// </summary>
		private readonly List<DatenFürAnzeigeFertigungArtikel> arrdfafa = new List<DatenFürAnzeigeFertigungArtikel>();

		/// <summary>
		/// When true, the tree holds several record roots and a node selection can switch table and
		/// record ID.
		/// </summary>
		private bool IsNächsterKnoten;

		/// <summary>
		/// Reset to true at the start of a move and set to false after any file fails. dtv_OnDrop
		/// then keeps the originals instead of deleting them.
		/// </summary>
		private bool verschiebenOK = true;

		/// <summary>
		/// True from the start of a drag in this list until the next mouse-down or the end of a
		/// local drop.
		/// </summary>
		private bool lokalDrop;

		/// <summary>
		/// Tree width restored when TreeViewVisible is set back to true. dtv_SizeChanged updates it
		/// on every size change.
		/// </summary>
		private int oldDtvWidth;

		/// <summary>
		/// The default record ID. KillColumn never deletes documents for this ID.
		/// </summary>
		private int standardId;

		/// <summary>
		/// Show command for ShellExecuteA. Execute passes the literal 1u, which has the same value.
		/// </summary>
		private const int SW_SHOWNORMAL = 1;

		/// <summary>
		/// Folder currently shown, normally as a full path. Null means no folder is selected, and
		/// copy, move and add then return without doing anything.
		/// </summary>
		private string akt_dir;

		/// <summary>
		/// Path of the file chosen in the list. Opening and "copy to" both use it.
		/// </summary>
		private string akt_dateiname;

		/// <summary>
		/// Record folder relative to the server path: the record ID, with "_T" added for
		/// TechnologieDokumente; "tmp_&lt;station&gt;\\" while that folder does not exist; or empty
		/// for records without an ID.
		/// </summary>
		private string rootdir;

		/// <summary>
		/// Holds the intended record folder name while rootdir points at the temporary folder,
		/// otherwise null. dtv_AfterSelect reads rows for it when the temporary folder has none.
		/// </summary>
		private string rootdir_org;

		/// <summary>
		/// Raw base path as it was set. The ServerPfad property returns it without trailing
		/// backslashes.
		/// </summary>
		public string serverpfad;

		/// <summary>
		/// Folder of the default record, built as path plus ID with no separator added, so a base
		/// ending in "\\" with ID 5 gives "...\\5". CheckServerPfad sets it to "" when the base
		/// path is unusable.
		/// </summary>
		private string standardpfad;

		/// <summary>
		/// Part of the selected node's FullPath from its first backslash on, so "Root\\A\\B" gives
		/// "\\A\\B" and a root node gives "". It is always appended to RootDir.
		/// </summary>
		private string subdir;

		/// <summary>
		/// Static, so all instances share it. It holds the creation date of the document opened
		/// last, and prozess_Exited writes it as the file's last access time.
		/// </summary>
		private static ZephirDate originalErstellt;

		/// <summary>
		/// Static map from started viewer processes to the document they show. An entry is added
		/// only when the process has a non-zero Id, and prozess_Exited removes it.
		/// </summary>
		private static readonly Dictionary<Process, DocHolder> anwendungen;

		private IContainer components;

		private ColumnHeader typ;

		private ColumnHeader create;

		private ColumnHeader size;

		private ColumnHeader dir;

		private ColumnHeader fn;

		private ColumnHeader change;

		private ColumnHeader move;

		private ColumnHeader source;

		private ColumnHeader gültigAb;

		private ColumnHeader gültigBis;

		private ColumnHeader path;

		private ColumnHeader dis;

		private ColumnHeader pcname;

		private ColumnHeader destinationpath;

		private Panel panel1;

		public BaseEditableListView lvDateien;

		public ZephirSplitter splDokView;

		public OrdnerTreeView DTV;

		private ToolTip toolTip1;

		/// <summary>
		/// Both are expanded once in the static constructor and used to build the image viewer
		/// command line in lvDateien_ItemActivate.
		/// </summary>
		private static readonly string systemRoot;

		private static readonly string programDateien;

		/// <summary>
		/// With no logged-in user the constructor stops right after InitializeComponent, so the
		/// extra menu items, the column types and the saved tree width stay unset.
		/// </summary>
		public DokControl()
		{
			InitializeComponent();
			if (User.Current == null)
			{
				return;
			}
			arrNeueDateien.Clear();
			MenuOpen = new MenuItem(Sprachtools.Translate("Datei öffnen"), lvDateien_ItemActivate);
			// "Open" goes in at menu position 1 and "copy to" at position 2, between the entries
			// the list already provides.
			lvDateien.ContextMenu.MenuItems.Add(1, MenuOpen);
			lvDateien.ContextMenu.Popup += ContextMenu_Popup;
			MenuCopy = new MenuItem(Sprachtools.Translate("Datei kopieren nach"), open_Klick);
			lvDateien.ContextMenu.MenuItems.Add(2, MenuCopy);
			lvDateien.ContextMenu.Popup += ContextMenu_Popup;
			// The array is indexed by ColumnHeader.Index, which follows the AddRange order in
			// InitializeComponent (fn is 0, dir is 1, size is 2 ...), not the order of the field
			// declarations.
			Def[] spaltenTypen = new Def[lvDateien.Columns.Count];
			spaltenTypen[typ.Index] = Def.String;
			spaltenTypen[create.Index] = Def.Date;
			spaltenTypen[size.Index] = Def.FileSize;
			spaltenTypen[dir.Index] = Def.String;
			spaltenTypen[fn.Index] = Def.String;
			spaltenTypen[change.Index] = Def.Date;
			spaltenTypen[move.Index] = Def.String;
			spaltenTypen[source.Index] = Def.String;
			spaltenTypen[gültigAb.Index] = Def.Date;
			spaltenTypen[gültigBis.Index] = Def.Date;
			spaltenTypen[path.Index] = Def.String;
			spaltenTypen[dis.Index] = Def.String;
			spaltenTypen[pcname.Index] = Def.String;
			spaltenTypen[destinationpath.Index] = Def.String;
			lvDateien.SetColumnTypes(spaltenTypen);
			oldDtvWidth = DTV.Width;
			DTV.Visible = true;
		}

		public DatabaseLibrary.ZephirDataTable DocDataTable { get; set; }

		/// <summary>
		/// Created on first read from TabellenName and DatensatzID, so both must be set before the
		/// first access. Otherwise the object is built with their values at that moment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Dokumente Dokumente
		{
			get
			{
				Dokumente obj = dokumente;
				if (obj == null)
				{
					obj = dokumente = new Dokumente(TabellenName, DatensatzID);
				}
				return obj;
			}
			set
			{
				dokumente = value;
			}
		}

		public bool Activated { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DatensatzID { get; set; }

		/// <summary>
		/// True locks the file list but leaves the tree editable and renamable. False does the
		/// opposite: files can be edited and folders cannot.
		/// </summary>
		public bool HalfProtected
		{
			get
			{
				return lvDateien.Protected;
			}
			set
			{
				lvDateien.Protected = value;
				DTV.Protected = !value;
				DTV.LabelEdit = !value;
				if (DTV.TopNode != null)
				{
					DTV.Select();
				}
			}
		}

		public bool ListViewInit { get; set; }

		/// <summary>
		/// Also keeps DTV.LokalGelöscht in step, so the tree can tell its own list's drags from
		/// outside drops.
		/// </summary>
		private bool LokalDrop
		{
			get
			{
				return lokalDrop;
			}
			set
			{
				lokalDrop = value;
				DTV.LokalGelöscht = value;
			}
		}

		/// <summary>
		/// Protecting always applies and deselects the list's new-entry row. Unprotecting is
		/// ignored while ProtectedSperre is set, which CheckServerPfad does when the path is
		/// unusable.
		/// </summary>
		public bool Protected
		{
			get
			{
				return lvDateien.Protected;
			}
			set
			{
				if (value || !ProtectedSperre)
				{
					lvDateien.Protected = value;
					DTV.Protected = value;
					DTV.LabelEdit = !value;
					if (DTV.TopNode != null)
					{
						DTV.Select();
					}
					if (value)
					{
						lvDateien.NeuItem.Selected = false;
					}
				}
			}
		}

		/// <summary>
		/// The tree is hidden by setting its width to 0, not its Visible flag, and the getter
		/// reports visibility as a non-zero width.
		/// </summary>
		[DefaultValue(true)]
		public bool TreeViewVisible
		{
			get
			{
				return DTV.Width != 0;
			}
			set
			{
				DTV.Width = ((!value) ? (DTV.Width = 0) : oldDtvWidth);
				splDokView.Visible = value;
			}
		}

		/// <summary>
		/// Stores the trimmed value back, so "tmp_7\\" becomes "tmp_7" for all later path building.
		/// Null gives "".
		/// </summary>
		public string RootDir
		{
			get
			{
				if (rootdir == null)
				{
					return "";
				}
				rootdir = rootdir.TrimEnd('\\');
				return rootdir;
			}
		}

		public string RootName { get; set; }

		/// <summary>
		/// Like RootDir: returns "" for null and writes the trimmed value back into serverpfad.
		/// </summary>
		private string ServerPfad
		{
			get
			{
				if (serverpfad == null)
				{
					return "";
				}
				serverpfad = serverpfad.TrimEnd('\\');
				return serverpfad;
			}
		}

		public string Subdir => subdir;

		public string TabellenName { get; set; }

		[DllImport("USER32.DLL")]
		private static extern uint GetDesktopWindow();

		/// <summary>
		/// ANSI shell call used by Execute. It returns a code, and Execute treats 31 as "no
		/// application is associated with this file type".
		/// </summary>
		[DllImport("SHELL32.DLL")]
		private static extern uint ShellExecuteA(uint parentHandle, string operation, string fileName, string parameters, string defaultDirectory, uint flags);

		/// <summary>
		/// Raised after each file successfully copied or moved, and after the add dialog closes
		/// with any result.
		/// </summary>
		public event ContentChangedHandler contentchangedhandler;

		/// <summary>
		/// For tables without a record ID. The folder is the server root itself, and the state is
		/// rebuilt only when the control is inactive or the root name changed.
		/// </summary>
		public void Activate(string RootName)
		{
			if (CheckServerPfad(ServerPfad))
			{
				if (!Activated || this.RootName != RootName)
				{
					lvDateien.Empty();
					this.RootName = RootName;
					if (Directory.Exists(serverpfad + "\\"))
					{
						rootdir_org = null;
					}
					else
					{
						rootdir_org = rootdir;
						rootdir = "tmp_" + User.Current.StationKey + "\\";
						string path = ServerPfad + "\\" + rootdir;
						try
						{
							if (!Directory.Exists(path))
							{
								Directory.CreateDirectory(path);
							}
						}
						catch
						{
						}
					}
					dokumente = new Dokumente(TabellenName);
					DTV.GesetztesVerzeichnis = serverpfad + "\\";
					DTV.GesetzterWurzelName = this.RootName;
				}
				DTV.GetDirs(IsNächsterKnoten);
				// Clearing SelectedNode first makes the next assignment raise AfterSelect even
				// when node 0 was already selected, which loads the list. Forms named
				// FertigungsauftragFormular keep their own selection.
				if (DTV.Nodes.Count != 0 && (base.ParentForm == null || base.ParentForm.Name != "FertigungsauftragFormular"))
				{
					DTV.SelectedNode = null;
					DTV.SelectedNode = DTV.Nodes[0];
				}
				Activated = true;
			}
		}

		/// <summary>
		/// Example: DID 42 in TechnologieDokumente gives rootdir "42_T". If "&lt;server&gt;\\42_T"
		/// is missing, rootdir becomes "tmp_&lt;station&gt;\\" and that folder is created, with
		/// errors ignored. Files gather there until DoIt renames the folder to the record folder.
		/// </summary>
		public void Activate(int DID, string RootName)
		{
			if (CheckServerPfad(ServerPfad))
			{
				if (!Activated || DatensatzID != DID || this.RootName != RootName)
				{
					lvDateien.Empty();
					DatensatzID = DID;
					rootdir = ((TabellenName == "TechnologieDokumente") ? (DID.ToString() + "_T") : DID.ToString());
					this.RootName = RootName;
					if (Directory.Exists(serverpfad + "\\" + rootdir))
					{
						rootdir_org = null;
					}
					else
					{
						rootdir_org = rootdir;
						rootdir = "tmp_" + User.Current.StationKey + "\\";
						string path = ServerPfad + "\\" + rootdir;
						try
						{
							if (!Directory.Exists(path))
							{
								Directory.CreateDirectory(path);
							}
						}
						catch
						{
						}
					}
					dokumente = new Dokumente(TabellenName, DID);
					DTV.GesetztesVerzeichnis = serverpfad + "\\" + rootdir;
					DTV.GesetzterWurzelName = this.RootName;
				}
				// The tree is reloaded on every call, even when the record is unchanged, so
				// folders created elsewhere show up. The selection rule is the same as in the
				// first overload.
				DTV.GetDirs(IsNächsterKnoten);
				if (DTV.Nodes.Count != 0 && (base.ParentForm == null || base.ParentForm.Name != "FertigungsauftragFormular"))
				{
					DTV.SelectedNode = null;
					DTV.SelectedNode = DTV.Nodes[0];
				}
				Activated = true;
			}
		}

		/// <summary>
		/// Sets the base path and makes sure the default record's folder exists before delegating.
		/// An error from CreateDirectory here reaches the caller.
		/// </summary>
		public void Activate(int DID, string RootName, string Serverpfad, int Defaultid)
		{
			if (CheckServerPfad(Serverpfad))
			{
				serverpfad = Serverpfad;
				standardpfad = Serverpfad + Defaultid.ToString();
				if (!Directory.Exists(standardpfad))
				{
					Directory.CreateDirectory(standardpfad);
				}
				Activate(DID, RootName);
				standardId = Defaultid;
				Activated = true;
			}
		}

		/// <summary>
		/// Registers the root in arrdfafa, comparing by value so repeated calls add nothing, before
		/// the normal activation.
		/// </summary>
		public void Activate(int DID, string RootName, string Serverpfad, int Defaultid, bool IsNächsterKnoten)
		{
			DatenFürAnzeigeFertigungArtikel item = new DatenFürAnzeigeFertigungArtikel(TabellenName, RootName, DID, Serverpfad);
			// Entries are compared by their values, so repeated calls for the same record add no
			// duplicate entries.
			if (!arrdfafa.Any(d => d.Tabelle == item.Tabelle && d.RootName == item.RootName && d.DokumentID == item.DokumentID && d.Serverpfad == item.Serverpfad))
			{
				arrdfafa.Add(item);
			}
			this.IsNächsterKnoten = IsNächsterKnoten;
			Activate(DID, RootName, Serverpfad, Defaultid);
		}

		/// <summary>
		/// Appends one row for the current dokumente. When the file exists, its dates and size are
		/// refreshed from disk. Rows are orange when GültigBis is before today (MinValue means no
		/// end date), black otherwise, and red when the file is missing.
		/// </summary>
		private void AddItems()
		{
			ListViewItem listViewItem = new ListViewItem(Dokumente.Dateiname);
			listViewItem.Tag = Dokumente;
			if (TabellenName == "ArtikelDokumente" && IsNächsterKnoten)
			{
				listViewItem.Font = new Font(listViewItem.Font, FontStyle.Italic);
			}
			lvDateien.Items.Add(listViewItem);
			// The file lies under the server path plus the row's relative ZielVerzeichnis, for
			// example "<server>\\42\\A\\plan.pdf".
			string text = ServerPfad + "\\" + Dokumente.ZielVerzeichnis + "\\" + Dokumente.Dateiname;
			if (File.Exists(text))
			{
				FileInfo fileInfo = new FileInfo(text);
				fileInfo.Refresh();
				Dokumente.Erstellt = new ZephirDate(fileInfo.CreationTime);
				Dokumente.Geändert = new ZephirDate(fileInfo.LastWriteTime);
				Dokumente.Größe = fileInfo.Length;
				LviAdd(listViewItem, Dokumente);
				if (Dokumente.GültigBis.Datum < DateTime.Today && Dokumente.GültigBis.Datum != DateTime.MinValue)
				{
					lvDateien.Items[lvDateien.Items.Count - 1].ForeColor = Color.Orange;
					// The tooltip belongs to the whole list, not to the row, so the text set for
					// the last row added is the one shown.
					toolTip1.SetToolTip(lvDateien, Sprachtools.Translate("Gültigkeit der Datei Überschritten!!!"));
				}
				else
				{
					lvDateien.Items[lvDateien.Items.Count - 1].ForeColor = Color.Black;
					toolTip1.SetToolTip(lvDateien, RootName + "\\" + Dokumente.Dateiname);
				}
			}
			else
			{
				LviAdd(listViewItem, Dokumente);
				lvDateien.Items[lvDateien.Items.Count - 1].ForeColor = Color.Red;
				toolTip1.SetToolTip(lvDateien, Sprachtools.Translate("Datei nicht vorhanden"));
			}
		}

		/// <summary>
		/// Directory.Exists runs on a task with a 5 second limit so that an unreachable share
		/// cannot block the UI, and a timeout counts as "missing". A missing path is then created.
		/// If that fails, the control is locked for good, the tree shows a single error node, and
		/// standardpfad is cleared.
		/// </summary>
		private bool CheckServerPfad(string Pfad)
		{
			bool flag = false;
			Task<bool> task = new Task<bool>(() => Directory.Exists(Pfad));
			TimeSpan timeSpan = TimeSpan.FromMilliseconds(5000.0);
			using (DatabaseLibrary.Tools.Measure.UsingSpan("CheckServerPath"))
			{
				task.Start();
				if (task.Wait(timeSpan))
				{
					flag = task.Result;
				}
				else
				{
					flag = false;
				}
			}
			if (flag)
			{
				return true;
			}
			try
			{
				Directory.CreateDirectory(Pfad);
				return true;
			}
			catch
			{
			}
			Protected = true;
			ProtectedSperre = true;
			if (DTV.Nodes.Count > 0)
			{
				DTV.Nodes.Clear();
			}
			DTV.Nodes.Add(Sprachtools.Translate("[PFAD IST UNGÜLTIG]"));
			standardpfad = "";
			return false;
		}

		/// <summary>
		/// After this, the next Activate call finds a different ID or root name and rebuilds its
		/// state instead of reusing it.
		/// </summary>
		public void DocidUndPfadZurücksetzen()
		{
			DatensatzID = 0;
			RootName = "";
		}

		/// <summary>
		/// Moves a temporary record folder to its final name before a change is stored. Example: ID
		/// 42 with rootdir "tmp_7" moves "&lt;server&gt;\\tmp_7" to "&lt;server&gt;\\42" and points
		/// rootdir and the tree there. Directory.Move throws if the target already exists, and that
		/// exception reaches the caller.
		/// </summary>
		public void DoIt()
		{
			if (!Activated)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("DocControl nicht initialisiert"));
			}
			string text = ServerPfad + "\\" + DatensatzID.ToString();
			if (TabellenName == "TechnologieDokumente")
			{
				text += "_T";
			}
			if (!Directory.Exists(standardpfad))
			{
				Directory.CreateDirectory(standardpfad);
			}
			// No move happens when the current folder already is the record folder, or when the
			// record folder is the default record's folder.
			if (ServerPfad + "\\" + RootDir != text && text != standardpfad)
			{
				Directory.Move(ServerPfad + "\\" + RootDir, text);
				rootdir = DatensatzID.ToString();
				if (TabellenName == "TechnologieDokumente")
				{
					rootdir += "_T";
				}
				DTV.GesetztesVerzeichnis = ServerPfad + "\\" + RootDir;
			}
			akt_dir = ServerPfad + "\\" + RootDir;
		}

		/// <summary>
		/// Variant for records without an ID, whose target is the server root. If the root does not
		/// exist, the whole folder is renamed. Otherwise each file at the top level is moved on its
		/// own, failures are ignored, and subfolders stay where they were.
		/// </summary>
		public void DoItWithoutDocID()
		{
			if (!Activated)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("DocControl nicht initialisiert"));
			}
			string zielVerzeichnis = ServerPfad + "\\";
			// Returns when the current folder already is the root, or when the root equals the
			// default folder (the second test is "equal").
			if (ServerPfad + "\\" + RootDir == zielVerzeichnis || !(zielVerzeichnis != standardpfad))
			{
				return;
			}
			if (!Directory.Exists(zielVerzeichnis))
			{
				Directory.Move(ServerPfad + "\\" + RootDir, zielVerzeichnis);
			}
			else
			{
				string[] files = Directory.GetFiles(ServerPfad + "\\" + RootDir);
				for (int i = 0; i < files.Length; i++)
				{
					string ziel = zielVerzeichnis + Path.GetFileName(files[i]);
					string quelle = files[i];
					if (quelle != ziel)
					{
						try
						{
							File.Move(quelle, ziel);
						}
						catch
						{
						}
					}
				}
			}
			// With DatensatzID 0 the files lie directly in the server root, so rootdir stays empty.
			rootdir = (DatensatzID == 0) ? "" : (DatensatzID).ToString();
			if (DatensatzID != 0 && TabellenName == "TechnologieDokumente")
			{
				rootdir += "_T";
			}
			akt_dir = ServerPfad + "\\" + RootDir;
			DTV.GesetztesVerzeichnis = akt_dir;
		}

		/// <summary>
		/// The tree is kept only when standardpfad is "", which is the state CheckServerPfad leaves
		/// together with its error node.
		/// </summary>
		public void Empty()
		{
			lvDateien.Empty();
			if (standardpfad != "")
			{
				DTV.Nodes.Clear();
			}
			DatensatzID = 0;
		}

		/// <summary>
		/// Fallback opener through the shell. On code 31 the user may pick a program, which is
		/// started with the file as its argument and tracked like lvDateien_ItemActivate does.
		/// Returns 0 when the user declines or the start fails, and the shell code otherwise,
		/// including when the file dialog is cancelled.
		/// </summary>
		internal uint Execute(string Command, int DocID)
		{
			uint num = ShellExecuteA(GetDesktopWindow(), null, Command, null, null, 1u);
			if (num == 31)
			{
				if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Datei, welche geöffnet werden soll, ist keine Anwendung zugeordnet.\rMöchten sie diesem Dateityp eine Anwendung zugeordnen?"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return 0u;
				}
				using (OpenFileDialog openFileDialog = new OpenFileDialog())
				{
					if (openFileDialog.ShowDialog(this) == DialogResult.OK)
					{
						Process process = new Process();
						process.StartInfo.Arguments = Command;
						process.StartInfo.FileName = openFileDialog.FileName;
						process.EnableRaisingEvents = true;
						process.Exited += prozess_Exited;
						try
						{
							process.Start();
							if (process.Id != 0)
							{
								anwendungen.Add(process, new DocHolder(this, TabellenName, Command, DocID));
							}
						}
						catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException)
						{
							VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Unbekannter Dateityp: Bitte hinterlegen Sie in Windows eine Standardanwendung für diesen Dateityp"), Sprachtools.Translate("Unbekannter Dateityp"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							return 0u;
						}
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Returns null when there is no record ID or when akt_dir does not exist. Otherwise
		/// returns one entry per file, from subfolders too when MitUnterordnern is set.
		/// </summary>
		public List<DokControlDatensatz> GetAktuellenDocControlInhalt(bool MitUnterordnern)
		{
			if (DatensatzID == 0)
			{
				return null;
			}
			List<DokControlDatensatz> result = null;
			if (Directory.Exists(akt_dir))
			{
				FileInfo[] files = new DirectoryInfo(akt_dir).GetFiles("*", MitUnterordnern ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
				result = new List<DokControlDatensatz>(files.Length);
				result.AddRange(from FileInfo d in files
								select new DokControlDatensatz(d));
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the list from DocDataTable starting at its first row, creating a new dokumente
		/// for each row, then restores the saved sort column. BeginUpdate and EndUpdate keep the
		/// list from redrawing for every row.
		/// </summary>
		private void GetValues()
		{
			lvDateien.BeginUpdate();
			lvDateien.Empty();
			DocDataTable.First();
			if (!DocDataTable.EOF)
			{
				while (!DocDataTable.EOF)
				{
					dokumente = new Dokumente();
					// The number of "=" signs in the query text decides which columns are read.
					// Two or more (as in "a=1 AND b=2") read the ID and the target folder. Exactly
					// one reads only the target folder. None reads neither.
					if (DocDataTable.Query.LastIndexOf("=") - DocDataTable.Query.IndexOf("=") > 0)
					{
						dokumente.Did = DocDataTable.GetInt32("Dokumentenid");
						// Forward slashes become backslashes so the stored folder joins with
						// ServerPfad to a valid Windows path.
						dokumente.ZielVerzeichnis = DocDataTable.GetString("aZielVerzeichnis")?.Replace("/", "\\");
					}
					else if (DocDataTable.Query.Contains("="))
					{
						dokumente.ZielVerzeichnis = DocDataTable.GetString("aZielVerzeichnis").Replace("/", "\\");
					}
					dokumente.Pfad = DocDataTable.GetString("aPfad");
					dokumente.Dateiname = DocDataTable.GetString("aDateiName");
					dokumente.Verzeichnis = DocDataTable.GetString("aVerzeichnis");
					dokumente.Typ = DocDataTable.GetString("aTyp");
					dokumente.Erstellt = DocDataTable.GetZephirDate("DateErstellt");
					dokumente.Geändert = DocDataTable.GetZephirDate("DateGeaendert");
					dokumente.Größe = DocDataTable.GetInt32("fpGroesse");
					dokumente.Bewegen = DocDataTable.GetBoolean("bMove");
					dokumente.Quelle = DocDataTable.GetString("aQuelle");
					dokumente.Beschreibung = DocDataTable.GetString("aBeschreibung");
					dokumente.GültigAb = DocDataTable.GetZephirDate("dateRunAt");
					dokumente.GültigBis = DocDataTable.GetZephirDate("dateRunTo");
					dokumente.PcName = DocDataTable.GetString("aPcName");
					dokumente.ID = DocDataTable.GetInt32("id");
					dokumente.DBTable = TabellenName;
					AddItems();
					DocDataTable.Next();
				}
			}
			SetColumnHeader();
			if (User.Current != null)
			{
				lvDateien.Load_CustomSortColumn(DbConnection.Current, true);
			}
			lvDateien.EndUpdate();
		}

		public void Initialize(string TableName)
		{
			TabellenName = TableName;
		}

		/// <summary>
		/// Any exception, including one from the path check, leaves the control protected instead
		/// of reaching the caller. ListViewInit becomes true only after the saved sort column has
		/// loaded.
		/// </summary>
		public void Initialize(string TableName, string Pfad)
		{
			try
			{
				Initialize(TableName);
				serverpfad = Pfad;
				if (CheckServerPfad(Pfad))
				{
					standardpfad = Pfad;
					if (!Directory.Exists(standardpfad))
					{
						Directory.CreateDirectory(standardpfad);
					}
					if (User.Current != null)
					{
						lvDateien.Laden_CustomSortierSpalte(DbConnection.Current);
						ListViewInit = true;
					}
				}
			}
			catch
			{
				Protected = true;
			}
		}

		/// <summary>
		/// When DmsManager.EcoDMSEingestellt is set, the path is neither checked nor created, the
		/// default folder stays unset and ListViewInit stays false.
		/// </summary>
		public void Initialize(string TableName, int Defaultid, string Pfad)
		{
			try
			{
				Initialize(TableName);
				serverpfad = Pfad;
				if (!DmsManager.EcoDMSEingestellt && CheckServerPfad(Pfad))
				{
					standardpfad = Pfad + Defaultid.ToString();
					if (!Directory.Exists(standardpfad))
					{
						Directory.CreateDirectory(standardpfad);
					}
					standardId = Defaultid;
					if (User.Current != null)
					{
						lvDateien.Laden_CustomSortierSpalte(DbConnection.Current);
						ListViewInit = true;
					}
				}
			}
			catch
			{
				Protected = true;
			}
		}

		/// <summary>
		/// Deletes a record's documents below the current record folder. The default record ID is
		/// skipped.
		/// </summary>
		public void KillColumn(int DID)
		{
			if (DID != standardId)
			{
				Dokumente.KillDid(DID, TabellenName, ServerPfad + "\\" + RootDir, true);
			}
		}

		/// <summary>
		/// Sub-items must follow the column order from InitializeComponent (dir, size, typ,
		/// created, changed, status, source, valid from, valid to, path, description, pc, target).
		/// UpdateListViewItem writes to indexes 2, 4 and 5 of this layout.
		/// </summary>
		private void LviAdd(ListViewItem LVI, Dokumente D)
		{
			lvDateien.SmallImageList = icons.SmallImageList;
			// The icon comes from the file itself when it can be found, otherwise from its type
			// through the pattern "*.<Typ>", for example "*.pdf".
			LVI.ImageIndex = ((!File.Exists(D.ZielVerzeichnis + "\\" + D.Dateiname)) ? icons.GetIconIndex("*." + D.Typ) : icons.GetIconIndex(D.ZielVerzeichnis + "\\" + D.Dateiname));
			LVI.SubItems.Add(D.Verzeichnis);
			LVI.SubItems.Add(D.LadeGröße(D.ZielVerzeichnis + "\\" + D.Dateiname));
			LVI.SubItems.Add(D.Typ);
			LVI.SubItems.Add(D.Erstellt.Datum.ToShortDateString());
			LVI.SubItems.Add(D.Geändert.Datum.ToShortDateString());
			LVI.SubItems.Add(D.LadeStatus());
			LVI.SubItems.Add(D.Quelle);
			LVI.SubItems.Add(D.GültigAb.Datum.ToShortDateString());
			// A valid-until date that is null or MinValue shows as an empty cell instead of the
			// minimum date.
			LVI.SubItems.Add((!(D.GültigBis == null) && !(D.GültigBis == DateTime.MinValue)) ? D.GültigBis.Datum.ToShortDateString() : "");
			LVI.SubItems.Add(D.Pfad);
			LVI.SubItems.Add(D.Beschreibung);
			LVI.SubItems.Add(D.PcName + " (" + D.Erstellt.Datum.ToShortDateString() + " / " + D.Geändert.Datum.ToShortDateString() + ")");
			LVI.SubItems.Add(ServerPfad + "\\" + D.ZielVerzeichnis);
		}

		private void SetColumnHeader()
		{
		}

		/// <summary>
		/// Runs on the UI thread after a tracked viewer exits. The timer thread is paused while it
		/// resets the file's holder, writes the file's new values, updates size and dates in the
		/// selected row and then reloads the whole list. EnableTimer sits in finally so the timer
		/// restarts even when an update fails.
		/// </summary>
		private void UpdateListViewItem(DocHolder DocHolder)
		{
			lock (lvDateien)
			{
				try
				{
					TimerThreadManager.DisableTimer();
					Dokumente.SetzeUser(Dokumente.ID, TabellenName, true);
					Dokumente.AktualisiereDateiWerte(DocDataTable, DocHolder);
					if (lvDateien.SelectedItems.Count > 0)
					{
						ListViewItem listViewItem = lvDateien.SelectedItems[0];
						listViewItem.SubItems[2].Text = Dokumente.LadeGröße(DocHolder.Filename);
						listViewItem.SubItems[4].Text = Dokumente.Erstellt.Datum.ToShortDateString();
						listViewItem.SubItems[5].Text = Dokumente.Geändert.Datum.ToShortDateString();
					}
					GetValues();
				}
				finally
				{
					TimerThreadManager.EnableTimer();
				}
			}
		}

		/// <summary>
		/// Follows Parent links up to the top node of a tree. Null gives null.
		/// </summary>
		private TreeNode Wurzelausgabe(TreeNode AktuellerKnoten)
		{
			if (AktuellerKnoten == null)
			{
				return null;
			}
			return (AktuellerKnoten.Parent == null) ? AktuellerKnoten : Wurzelausgabe(AktuellerKnoten.Parent);
		}

		static DokControl()
		{
			anwendungen = new Dictionary<Process, DocHolder>();
			systemRoot = Environment.ExpandEnvironmentVariables("%SystemRoot%");
			programDateien = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
		}

		/// <summary>
		/// The new-entry row disables both items. Otherwise "open" needs exactly one selected row,
		/// while "copy to" works on any selection.
		/// </summary>
		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			if (lvDateien.NeuItem.Selected)
			{
				MenuOpen.Enabled = false;
				MenuCopy.Enabled = false;
			}
			else
			{
				MenuOpen.Enabled = (lvDateien.SelectedItems.Count == 1);
				MenuCopy.Enabled = true;
			}
		}

		private void DocControl_Load(object sender, EventArgs e)
		{
			SetColumnHeader();
		}

		/// <summary>
		/// Commits a folder rename. Example: RootDir "42", subdir "\\A\\B", label "C": num = 3,
		/// Remove gives "\\A\\", so text = "42\\A\\C". After ÄndereVerzeichnis succeeds, subdir
		/// becomes "\\A\\C". A null label means the edit was aborted, and names with path or
		/// wildcard characters are refused.
		/// </summary>
		private void dtv_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			try
			{
				if (e.Label == null)
				{
					e.CancelEdit = true;
					return;
				}
				if (e.Label.IndexOfAny(new char[9]
				{
					'\\',
					'/',
					':',
					'<',
					'>',
					'|',
					'*',
					'?',
					'"'
				}) != -1)
				{
					VerweisManager.SendeNachricht(Sprachtools.Translate("Folgende Zeichen dürfen nicht in Verzeichnissnamen verwendet werden:\n\\ / : < > | * ? \" "), null, null, null, null, MessageOutput.MessageBox);
					e.CancelEdit = true;
					return;
				}
				int num = subdir.LastIndexOf("\\") + 1;
				string text = RootDir + subdir.Remove(num, subdir.Length - num) + e.Label;
				if (Directory.Exists(ServerPfad + "\\" + text))
				{
					VerweisManager.SendeNachricht(Sprachtools.Translate("Das angegebene Verzeichnis existiert bereits!"), null, null, null, null, MessageOutput.MessageBox);
					e.CancelEdit = true;
				}
				else
				{
					if (!(text == akt_dir) && text != null && akt_dir != null && e.Label != null)
					{
						if (e.Label == "")
						{
							e.CancelEdit = true;
						}
						// ÄndereVerzeichnis returns null on failure. The edit is then cancelled
						// and akt_dir and subdir keep their old values.
						DocDataTable = Dokumente.ÄndereVerzeichnis(RootDir + subdir, text, DocDataTable, serverpfad);
						if (DocDataTable == null)
						{
							e.CancelEdit = true;
						}
						else
						{
							akt_dir = text;
							Dokumente.ZielVerzeichnis = text;
							DocDataTable = Dokumente.SetzeDatenTabelle(akt_dir);
							GetValues();
							akt_dir = ServerPfad + "\\" + text;
							num = RootDir.Length;
							subdir = text.Remove(0, num);
						}
					}
				}
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Loads the list for the selected node. Only non-root nodes may be renamed. On a
		/// multi-root tree, the entry matching the node's root switches table, record ID and server
		/// path, and the parent form's name decides which parts stay editable.
		/// </summary>
		private void dtv_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				// A root node is the record root and may not be renamed.
				DTV.LabelEdit = DTV.SelectedNode.Parent != null;
				if (IsNächsterKnoten)
				{
					foreach (DatenFürAnzeigeFertigungArtikel item in arrdfafa)
					{
						if (DTV.SelectedNode.Parent == null)
						{
							if (item.RootName != DTV.SelectedNode.Text)
							{
								continue;
							}
						}
						else
						{
							TreeNode treeNode = Wurzelausgabe(DTV.SelectedNode);
							// For a child node, an entry matches when either the node's own text
							// or its root node's text equals the entry's RootName.
							if (item.RootName != DTV.SelectedNode.Text && item.RootName != treeNode?.Text)
							{
								continue;
							}
						}
						RootName = item.RootName;
						rootdir = item.DokumentID.ToString();
						TabellenName = item.Tabelle;
						if (TabellenName == "TechnologieDokumente")
						{
							rootdir += "_T";
						}
						DatensatzID = item.DokumentID;
						serverpfad = item.Serverpfad;
						dokumente = new Dokumente(item.Tabelle, item.DokumentID);
					}
					if (base.ParentForm != null)
					{
						// Article documents are read-only inside the production-order and
						// technology edit forms, and technology documents inside the
						// production-order form. Other tables are unlocked again in those two
						// forms.
						if (TabellenName == "ArtikelDokumente" && (base.ParentForm.Name == "FertigungsauftragEditForm" || base.ParentForm.Name == "TechnologieEditForm") || (TabellenName == "TechnologieDokumente" && base.ParentForm.Name == "FertigungsauftragEditForm"))
						{
							lvDateien.Protected = true;
							DTV.Protected = true;
						}
						else
						{
							string name = base.ParentForm.Name;
							if (name == "FertigungsauftragEditForm" || name == "TechnologieEditForm")
							{
								lvDateien.Protected = false;
								DTV.Protected = false;
							}
						}
					}
				}
				// Example: FullPath "Root\\A" gives num 4 and subdir "\\A". A root node has no
				// backslash and shows the record folder itself.
				int num = DTV.SelectedNode.FullPath.IndexOf("\\");
				if (num == -1)
				{
					akt_dir = ServerPfad + "\\" + RootDir;
					subdir = "";
				}
				else
				{
					subdir = DTV.SelectedNode.FullPath.Remove(0, num);
					akt_dir = ServerPfad + "\\" + RootDir + subdir;
				}
				// With no record folder (RootDir empty), the "Leer" variant is used. If a
				// temporary folder has no rows, the rows stored for the intended folder in
				// rootdir_org are shown instead.
				DocDataTable = ((!(RootDir == "")) ? Dokumente.SetzeDatenTabelle(RootDir + subdir) : Dokumente.SetzeDatenTabelleLeer(RootDir + subdir));
				if (DocDataTable.RowCount == 0 && !string.IsNullOrEmpty(rootdir_org))
				{
					DocDataTable = Dokumente.SetzeDatenTabelle(rootdir_org + subdir);
				}
				GetValues();
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Selects the clicked node for any mouse button, so tree context actions work on the node
		/// under the cursor.
		/// </summary>
		private void dtv_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			DTV.SelectedNode = e.Node;
		}

		/// <summary>
		/// Files dropped on a tree node. The list selection is saved before the selection changes,
		/// because changing SelectedNode reloads the list. Outside files are copied. A local drag
		/// is moved, and only when every move succeeded is the original node reselected and each
		/// original deleted from there.
		/// </summary>
		private void dtv_OnDrop(object sender, TreeViewDropEventArgs e)
		{
			try
			{
				verschiebenOK = true;
				TreeNode selectedNode = DTV.SelectedNode;
				dokList = new List<Dokumente>();
				foreach (ListViewItem selectedItem in lvDateien.SelectedItems)
				{
					if (selectedItem.Tag is Dokumente item)
					{
						dokList.Add(item);
					}
				}
				DTV.SelectedNode = e.Knoten;
				kvpDokumente = e.KvpDoks;
				DateiNamen = new string[kvpDokumente.Length];
				for (int i = 0; i < kvpDokumente.Length; i++)
				{
					DateiNamen[i] = kvpDokumente[i].Key;
				}
				if (!LokalDrop)
				{
					miKopieren_Click(null, EventArgs.Empty);
					return;
				}
				// Only the first file's folder is compared. A local drag always comes from the
				// single folder shown in the list.
				string directoryName = Path.GetDirectoryName(DateiNamen[0]);
				string text = akt_dir;
				if (string.Compare(directoryName, text, ignoreCase: true) == 0)
				{
					VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Dateien können nicht auf sich selbst verschoben werden."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				miVerschieben_Click(null, EventArgs.Empty);
				LokalDrop = false;
				if (!verschiebenOK)
				{
					return;
				}
				// Going back to the source node makes akt_dir and DocDataTable refer to the old
				// folder while the originals are deleted. The target node is selected again at the
				// end.
				DTV.SelectedNode = selectedNode;
				foreach (Dokumente dokument in dokList)
				{
					Dokumente = dokument;
					akt_dateiname = Path.Combine(akt_dir, Dokumente.Dateiname);
					Dokumente.KillDatei(Dokumente.ID, akt_dateiname, DocDataTable, Meldung: false);
				}
				GetValues();
				DTV.SelectedNode = e.Knoten;
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex);
			}
		}

		/// <summary>
		/// Deletes a folder after confirmation. The record folder is finalized first, then akt_dir
		/// gets the folder's path relative to the server. After the delete, akt_dir is null, so
		/// copy and move wait for a new selection, and the tree is rebuilt.
		/// </summary>
		private void dtv_OnLoeschen(object sender, TreeViewEditEventArgs e)
		{
			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie diesen Ordner und seinen Inhalt wirklich löschen?"), Sprachtools.Translate("Löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				try
				{
					if (DatensatzID == 0)
					{
						DoItWithoutDocID();
					}
					else
					{
						DoIt();
					}
					int num = e.Pfad.IndexOf("\\");
					akt_dir = RootDir;
					if (num != -1)
					{
						akt_dir += e.Pfad.Remove(0, num);
					}
					DocDataTable = Dokumente.KillOrdner(akt_dir, ServerPfad + "\\" + akt_dir, DocDataTable);
					lvDateien.Empty();
					akt_dir = null;
					// Roots are reloaded in a fixed order: production, then technology, then
					// article. Technology roots pass true to GetDirs only when a production root
					// was loaded first. Article roots always pass true.
					if (IsNächsterKnoten)
					{
						bool fertigungGeladen = false;
						foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
						{
							if (daten.Tabelle == "FertigungsDokumente")
							{
								DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
								DTV.GesetzterWurzelName = daten.RootName;
								DTV.GetDirs(IsNächsterKnoten: false);
								fertigungGeladen = true;
							}
						}
						foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
						{
							if (daten.Tabelle == "TechnologieDokumente")
							{
								DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}_T";
								DTV.GesetzterWurzelName = daten.RootName;
								DTV.GetDirs(fertigungGeladen);
							}
						}
						foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
						{
							if (daten.Tabelle == "ArtikelDokumente")
							{
								DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
								DTV.GesetzterWurzelName = daten.RootName;
								DTV.GetDirs(IsNächsterKnoten: true);
							}
						}
					}
					else
					{
						DTV.GetDirs(IsNächsterKnoten: false);
					}
					DTV.SelectedNode = DTV.TopNode;
				}
				catch (Exception value)
				{
					VerweisManager.SendeAusnahme(value, null, null, null, null, null, ign: false, MessageOutput.MessageBox);
				}
			}
		}

		/// <summary>
		/// Creates a child folder of the node the event names. An empty name gets a numbered
		/// default: the count of existing subfolders whose name contains the translated word, plus
		/// one, raised until no folder of that name exists. Example: names 1 and 3 present give 3,
		/// which exists, so 4.
		/// </summary>
		private void dtv_OnUnterverzeichnisErstellen(object sender, TreeViewEditEventArgs e)
		{
			string pfad;
			if (DatensatzID == 0)
			{
				DoItWithoutDocID();
			}
			else
			{
				DoIt();
			}
			int num = e.Pfad.IndexOf("\\");
			akt_dir = ((num == -1) ? (ServerPfad + "\\" + RootDir) : (ServerPfad + "\\" + RootDir + e.Pfad.Remove(0, num)));
			DirectoryInfo directoryInfo = new DirectoryInfo(akt_dir);
			using (ZephirTextEingabeDialog zephirTextEingabeDialog = new ZephirTextEingabeDialog(Sprachtools.Translate("Geben Sie einen Verzeichnisnamen an."), "Eingabe", ""))
			{
				if (zephirTextEingabeDialog.ShowDialog() == DialogResult.OK)
				{
					if (string.IsNullOrEmpty(zephirTextEingabeDialog.Verzeichnis))
					{
						string verzeichnisString = Sprachtools.Translate("Verzeichnis");
						int nummer = directoryInfo.GetDirectories().Select((DirectoryInfo d) => d.Name).Where((string s) => s.Contains(verzeichnisString))
							.Count();
						nummer++;
						pfad = $"{directoryInfo.FullName}\\{verzeichnisString}{nummer}";
						while (Directory.Exists(pfad))
						{
							nummer++;
							pfad = $"{directoryInfo.FullName}\\{verzeichnisString}{nummer}";
						}
						pfad = $"{directoryInfo.FullName}\\{verzeichnisString}{nummer}";
					}
					else
					{
						pfad = directoryInfo.FullName + "\\" + zephirTextEingabeDialog.Verzeichnis;
					}
				}
				else
				{
					return;
				}
			}
			// Cancelling the dialog has already returned, so pfad is always set here. The tree is
			// rebuilt in the same order as in dtv_OnLoeschen.
			Directory.CreateDirectory(pfad);
			if (IsNächsterKnoten)
			{
				bool fertigungGeladen = false;
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "FertigungsDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(IsNächsterKnoten: false);
						fertigungGeladen = true;
					}
				}
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "TechnologieDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}_T";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(fertigungGeladen);
					}
				}
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "ArtikelDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(IsNächsterKnoten: true);
					}
				}
			}
			else
			{
				DTV.GetDirs(IsNächsterKnoten: false);
			}
			DTV.SelectedNode = DTV.TopNode;
		}

		/// <summary>
		/// Creates a sibling folder: it goes into the parent of akt_dir unless the root is
		/// selected, and into akt_dir itself when there is no parent. Naming and tree rebuild work
		/// as in dtv_OnUnterverzeichnisErstellen.
		/// </summary>
		private void dtv_OnVerzeichnisErstellen(object sender, TreeViewEditEventArgs e)
		{
			string pfad;
			if (DatensatzID == 0)
			{
				DoItWithoutDocID();
			}
			else
			{
				DoIt();
			}
			DirectoryInfo directoryInfo = new DirectoryInfo(akt_dir);
			DirectoryInfo directoryInfo2 = ((DTV.SelectedNode != DTV.Root) ? (directoryInfo.Parent ?? directoryInfo) : directoryInfo);
			using (ZephirTextEingabeDialog zephirTextEingabeDialog = new ZephirTextEingabeDialog(Sprachtools.Translate("Geben Sie einen Verzeichnisnamen an."), "Eingabe", ""))
			{
				if (zephirTextEingabeDialog.ShowDialog() == DialogResult.OK)
				{
					if (string.IsNullOrEmpty(zephirTextEingabeDialog.Verzeichnis))
					{
						string verzeichnisString = Sprachtools.Translate("Verzeichnis");
						int num = (from d in directoryInfo2.GetDirectories()
								   select d.Name).Where((string s) => s.Contains(verzeichnisString)).Count();
						num++;
						pfad = $"{directoryInfo2.FullName}\\{verzeichnisString}{num}";
						while (Directory.Exists(pfad))
						{
							num++;
							pfad = $"{directoryInfo2.FullName}\\{verzeichnisString}{num}";
						}
						pfad = $"{directoryInfo2.FullName}\\{verzeichnisString}{num}";
					}
					else
					{
						pfad = directoryInfo2.FullName + "\\" + zephirTextEingabeDialog.Verzeichnis;
					}
				}
				else
				{
					return;
				}
			}
			Directory.CreateDirectory(pfad);
			if (IsNächsterKnoten)
			{
				bool fertigungGeladen = false;
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "FertigungsDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(IsNächsterKnoten: false);
						fertigungGeladen = true;
					}
				}
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "TechnologieDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}_T";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(fertigungGeladen);
					}
				}
				foreach (DatenFürAnzeigeFertigungArtikel daten in arrdfafa)
				{
					if (daten.Tabelle == "ArtikelDokumente")
					{
						DTV.GesetztesVerzeichnis = $"{daten.Serverpfad}\\{daten.DokumentID}";
						DTV.GesetzterWurzelName = daten.RootName;
						DTV.GetDirs(IsNächsterKnoten: true);
					}
				}
			}
			else
			{
				DTV.GetDirs(IsNächsterKnoten: false);
			}
			DTV.SelectedNode = DTV.TopNode;
		}

		/// <summary>
		/// Points akt_dir at the node's folder and starts label editing. The rename itself happens
		/// in dtv_AfterLabelEdit.
		/// </summary>
		private void dtv_OnVerzeichnisUmbenennen(object sender, TreeViewEditEventArgs e)
		{
			if (DatensatzID == 0)
			{
				DoItWithoutDocID();
			}
			else
			{
				DoIt();
			}
			int num = e.Pfad.IndexOf("\\");
			akt_dir = ((num == -1) ? (ServerPfad + "\\" + RootDir) : (ServerPfad + "\\" + RootDir + e.Pfad.Remove(0, num)));
			DTV.SelectedNode = e.Knoten;
			DTV.SelectedNode.BeginEdit();
		}

		private void dtv_SizeChanged(object sender, EventArgs e)
		{
			oldDtvWidth = DTV.Width;
		}

		/// <summary>
		/// Starts a file drag of the selected rows, using full paths under the current folder.
		/// LokalDrop is set so that this list refuses its own drop and the tree treats the drop as
		/// a move. Nothing happens when the control is disabled or protected, the new-entry row is
		/// selected or no row is selected.
		/// </summary>
		private void lvDateien_Drag(object sender, ItemDragEventArgs e)
		{
			if (!Enabled || lvDateien.Protected || lvDateien.NeuItem.Selected || lvDateien.SelectedIndices.Count <= 0)
			{
				return;
			}
			List<string> pfade = new List<string>();
			foreach (ListViewItem item in lvDateien.SelectedItems)
			{
				if (item.Tag is Dokumente dokumente)
				{
					string pfad = ServerPfad + "\\" + RootDir + subdir + "\\" + dokumente.Dateiname;
					pfade.Add(pfad);
				}
			}
			LokalDrop = true;
			DataObject data = new DataObject(DataFormats.FileDrop, pfade.ToArray());
			DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
		}

		private void lvDateien_DragEnter(object sender, DragEventArgs e)
		{
			// Accepts only outside files, and only while the left or right button is down
			// (KeyState bits 1 or 2, mask 3). Holding Shift (bit 4) chooses Move, otherwise Copy.
			if (e.Data.GetDataPresent(DataFormats.FileDrop) && Enabled && !lvDateien.Protected && !LokalDrop && (e.KeyState & 3) != 0)
			{
				e.Effect = (((e.KeyState & 4) != 4) ? DragDropEffects.Copy : DragDropEffects.Move);
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Accepts either plain path arrays or arrays of path/document pairs. A Move drop opens a
		/// small menu at the drop point to choose copy or move, and any other effect copies at
		/// once.
		/// </summary>
		public void lvDateien_DragDrop(object sender, DragEventArgs e)
		{
			DateiNamen = null;
			if (e.Data.GetDataPresent(DataFormats.FileDrop) && Enabled && !lvDateien.Protected)
			{
				object data = e.Data.GetData(DataFormats.FileDrop);
				if (data.GetType() == typeof(string[]))
				{
					DateiNamen = (string[])data;
					kvpDokumente = new KeyValuePair<string, Dokumente>[DateiNamen.Length];
					for (int k = 0; k < DateiNamen.Length; k++)
					{
						kvpDokumente[k] = new KeyValuePair<string, Dokumente>(DateiNamen[k], null);
					}
				}
				else if (data is KeyValuePair<string, Dokumente>[] array)
				{
					kvpDokumente = array;
					DateiNamen = new string[array.Length];
					for (int i = 0; i < array.Length; i++)
					{
						DateiNamen[i] = array[i].Key;
					}
				}
				if (DateiNamen == null || DateiNamen.Length == 0)
				{
					return;
				}
				if (e.Effect == DragDropEffects.Move)
				{
					// The menu handlers run later and read DateiNamen and kvpDokumente, so both
					// must stay set until the user picks an item.
					new ContextMenu(new MenuItem[2]
					{
						new MenuItem(Sprachtools.Translate("Kopieren"), miKopieren_Click),
						new MenuItem(Sprachtools.Translate("Verschieben"), miVerschieben_Click)
					}).Show(this, PointToClient(new Point(e.X, e.Y)));
				}
				else
				{
					miKopieren_Click(null, null);
				}
			}
		}

		/// <summary>
		/// Opens the selected file when nobody else holds it (holder 0 or the current user). Images
		/// start through rundll32 with the photo viewer DLL, and other files start through their
		/// shell association. A tracked process sets the holder, and its exit refreshes the row.
		/// </summary>
		private void lvDateien_ItemActivate(object sender, EventArgs e)
		{
			if ((lvDateien.NeuItem.Selected && !lvDateien.Protected) || akt_dateiname == null || lvDateien.SelectedItems.Count == 0)
			{
				return;
			}
			string dateipfad = akt_dateiname = Path.Combine(akt_dir, lvDateien.SelectedItems[0].SubItems[0].Text);
			if (!File.Exists(dateipfad))
			{
				return;
			}
			int num = Dokumente.LadeUser(TabellenName, Dokumente.ID);
			if (num == User.Current.ID || num == 0)
			{
				try
				{
					// Saved in the static field before the viewer starts. prozess_Exited writes it
					// back as the file's last access time.
					originalErstellt = dokumente.Erstellt;
					string path = dateipfad;
					string extension = Path.GetExtension(path);
					string fileName = "";
					string arguments = "";
					if (extension.IstIn(".png", ".jpg", ".jpeg", ".gif"))
					{
						fileName = systemRoot + "\\System32\\rundll32.exe";
						arguments = $"\"{programDateien}\\Windows Photo Viewer\\PhotoViewer.dll\", ImageView_Fullscreen {path}";
					}
					else
					{
						fileName = path;
					}
					Process process = new Process();
					process.StartInfo.Arguments = arguments;
					process.StartInfo.FileName = fileName;
					process.EnableRaisingEvents = true;
					process.Exited += prozess_Exited;
					process.Start();
					try
					{
						// A file without an extension is not tracked, so no exit handling or
						// holder update happens for it.
						if (string.IsNullOrEmpty(extension))
						{
							process.Exited -= prozess_Exited;
							process.Dispose();
						}
						else
						{
							if (process.Id != 0)
							{
								anwendungen.Add(process, new DocHolder(this, TabellenName, akt_dateiname, Dokumente.ID));
								// The holder is set only when nobody held the file, and not for
								// the two viewer process names that prozess_Exited treats as
								// hand-offs.
								if (num == 0 && process.ProcessName != "AcroRd32" && process.ProcessName != "Acrobat")
								{
									Dokumente.SetzeUser(Dokumente.ID, TabellenName, Tonull: false);
								}
							}
						}
					}
					catch (InvalidOperationException ex)
					{
						VerweisManager.SendeAusnahme(ex, null, null, null, null, null, ign: false, MessageOutput.Log);
						process.Exited -= prozess_Exited;
						process.Dispose();
						// An InvalidOperationException with this HResult is only logged. Any other
						// one is rethrown to the general handler below, which also only logs it.
						if (ExceptionHelper.GetHResult(ex) != -2146233079)
						{
							throw;
						}
					}
				}
				catch (System.ComponentModel.Win32Exception ex2)
				{
					VerweisManager.SendeAusnahme(ex2, null, null, null, null, null, ign: false, MessageOutput.Log);
					// Start throws Win32Exception when Windows has no program for the file.
					// Execute then retries through the shell and may let the user choose one.
					Execute(akt_dateiname, Dokumente.ID);
				}
				catch (Exception ex3)
				{
					try
					{
						VerweisManager.SendeAusnahme(ex3, null, null, null, null, null, ign: false, MessageOutput.Log);
					}
					catch (Exception ex4)
					{
						VerweisManager.SendeAusnahme(ex4, null, null, null, null, null, ign: false, MessageOutput.MessageBox);
					}
				}
				return;
			}
			try
			{
				// The holder is another user. If that user ID has no row in the user table, the
				// holder is reset and the method runs again, this time taking the open branch.
				using (DataReaderEx zephirDataReader = DbConnection.Current.getResultReaderEx("SELECT aUserName FROM user WHERE UserID=" + num))
				{
					if (zephirDataReader.Rows > 0)
					{
						zephirDataReader.Read();
						VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Datei wird gerade von '{0}' bearbeitet.", zephirDataReader[0]), Sprachtools.Translate("Datei kann nicht geöffnet werden"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						Dokumente.SetzeUser(Dokumente.ID, TabellenName, Tonull: true);
						lvDateien_ItemActivate(sender, e);
					}
				}
			}
			catch (Exception ex5)
			{
				VerweisManager.SendeNachricht_OBSOLETE(ex5.Message, Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Opens the edit dialog for the first selected row. Only OK writes the columns back and
		/// reloads the list.
		/// </summary>
		private void lvDateien_ItemBearbeiten(object sender, ListViewEditEventArgs e)
		{
			try
			{
				Dokumente = (lvDateien.SelectedItems[0].Tag as Dokumente);
				using (DokDialog dokDialog = new DokDialog(Dokumente, IsNew: false, ServerPfad))
				{
					dokDialog.ShowDialog(this);
					if (dokDialog.DialogResult == DialogResult.OK)
					{
						Dokumente.AktualisiereSpaltenWerte(DocDataTable);
						GetValues();
					}
				}
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, ign: false, MessageOutput.MessageBox);
			}
		}

		/// <summary>
		/// Adds a file to the selected folder through DokDialog. The target starts as a relative
		/// path. After OK, DoIt or DoItWithoutDocID has run, so it is rebuilt as
		/// "&lt;id&gt;[_T]&lt;subdir&gt;", for example ID 42 with subdir "\\A" gives "42\\A".
		/// </summary>
		private void lvDateien_ItemHinzufügen(object sender, ListViewEditEventArgs e)
		{
			if (DTV.SelectedNode == null)
			{
				DTV.SelectedNode = DTV.TopNode;
			}
			if (akt_dir == null || DTV.SelectedNode == null || string.IsNullOrEmpty(DTV.SelectedNode.FullPath))
			{
				return;
			}
			try
			{
				int num = DTV.SelectedNode.FullPath.IndexOf("\\");
				subdir = ((num == -1) ? "" : DTV.SelectedNode.FullPath.Remove(0, num));
				Dokumente.ZielVerzeichnis = ((DatensatzID == 0) ? subdir : (RootDir + subdir));
				using (DokDialog dokDialog = new DokDialog(Dokumente, IsNew: true, ServerPfad))
				{
					dokDialog.ShowDialog(this);
					if (dokDialog.DialogResult == DialogResult.OK)
					{
						if (DatensatzID == 0)
						{
							DoItWithoutDocID();
							Dokumente.ZielVerzeichnis = subdir;
						}
						else
						{
							DoIt();
							Dokumente.ZielVerzeichnis = string.Format("{0}{1}{2}", DatensatzID, (TabellenName == "TechnologieDokumente") ? "_T" : "", subdir);
						}
						Dokumente.Hinzufügen(DocDataTable);
						GetValues();
						arrNeueDateien.Add(Dokumente.ID);
						arrNeueDateien.Add(Dokumente.Pfad);
					}
					else if (dokDialog.DialogResult == DialogResult.Cancel)
					{
						Dokumente.ZielVerzeichnis = RootDir + subdir;
					}
				}
				// Raised after the dialog whatever its result.
				contentchangedhandler?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, ign: false, MessageOutput.MessageBox);
			}
		}

		/// <summary>
		/// Deletes every selected row's file and database entry after confirmation. Each path is
		/// the server path plus the row's ZielVerzeichnis (null counts as "") plus the file name.
		/// e.Fertig is set even when the user says no.
		/// </summary>
		private void lvDateien_ItemLöschen(object sender, ListViewEditEventArgs e)
		{
			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie die Datei(en) wirklich löschen?"), Sprachtools.Translate("Löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				try
				{
					foreach (ListViewItem selectedItem in lvDateien.SelectedItems)
					{
						Dokumente = (selectedItem.Tag as Dokumente);
						string text = ((dokumente == null || dokumente.ZielVerzeichnis == null) ? "" : dokumente.ZielVerzeichnis);
						akt_dateiname = Path.Combine(ServerPfad, text, dokumente.Dateiname);
						Dokumente.KillDatei(Dokumente.ID, akt_dateiname, DocDataTable, Meldung: true);
					}
					GetValues();
				}
				catch (Exception ex)
				{
					VerweisManager.SendeAusnahme(ex, null, null, null, null, null, ign: false, MessageOutput.MessageBox);
				}
			}
			e.Fertig = true;
		}

		/// <summary>
		/// A new mouse press ends any earlier local drag state. lvDateien_Drag sets it again if a
		/// drag really starts.
		/// </summary>
		private void lvDateien_MouseDown(object sender, MouseEventArgs e)
		{
			LokalDrop = false;
		}

		private void lvDateien_Leave(object sender, EventArgs e)
		{
			lvDateien.SaveListViewColumns();
		}

		/// <summary>
		/// Keeps Dokumente and akt_dateiname on the first selected row so that opening and "copy
		/// to" use it.
		/// </summary>
		private void lvDateien_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!lvDateien.NeuItem.Selected && lvDateien.SelectedIndices.Count > 0)
			{
				Dokumente = (lvDateien.SelectedItems[0].Tag as Dokumente);
				if (Dokumente != null)
				{
					akt_dateiname = ServerPfad + "\\" + RootDir + subdir + "\\" + Dokumente.Dateiname;
				}
			}
		}

		/// <summary>
		/// Copies each pending path into the selected folder. kvpDokumente is rebuilt from
		/// DateiNamen with null values, so every file takes the value == null branch below. Folders
		/// and offline files are refused, and a dokList entry whose file name appears in the path
		/// supplies description, validity and size.
		/// </summary>
		public void miKopieren_Click(object sender, EventArgs e)
		{
			if (DateiNamen == null || DateiNamen.Length == 0)
			{
				return;
			}
			string text = "";
			if (DTV.SelectedNode == null)
			{
				DTV.SelectedNode = DTV.TopNode;
			}
			if (akt_dir == null)
			{
				return;
			}
			kvpDokumente = new KeyValuePair<string, Dokumente>[DateiNamen.Length];
			for (int j = 0; j < DateiNamen.Length; j++)
			{
				kvpDokumente[j] = new KeyValuePair<string, Dokumente>(DateiNamen[j], null);
			}
			int num;
			if ((num = DTV.SelectedNode.FullPath.IndexOf("\\")) == -1)
			{
				subdir = "";
			}
			else
			{
				subdir = DTV.SelectedNode.FullPath.Remove(0, num);
			}
			Dokumente.ZielVerzeichnis = RootDir + subdir;
			for (int i = 0; i < kvpDokumente.Length; i++)
			{
				string key = kvpDokumente[i].Key;
				Dokumente value = kvpDokumente[i].Value;
				try
				{
					FileAttributes attributes = File.GetAttributes(key.Trim());
					if ((attributes & FileAttributes.Directory) != 0)
					{
						throw new ZephirException("Directory");
					}
					if ((attributes & FileAttributes.Offline) != 0)
					{
						throw new ZephirException("Offline");
					}
					dokumente.Pfad = key.Trim();
					dokumente.SetzeDateiInformation();
					dokumente.Bewegen = false;
					Dokumente vorlage = null;
					if (dokList != null)
					{
						foreach (Dokumente item in dokList)
						{
							// This is a substring test, so "a.pdf" also matches a path ending in
							// "data.pdf". The first match wins.
							if (key.Contains(item.Dateiname))
							{
								vorlage = item;
								break;
							}
						}
					}
					if (value == null)
					{
						dokumente.Quelle = dokumente.Pfad;
						dokumente.GültigAb = DateTime.Now;
						dokumente.PcName = "";
						if (vorlage != null)
						{
							dokumente.Beschreibung = vorlage.Beschreibung;
							dokumente.GültigBis = vorlage.GültigBis;
							dokumente.Größe = vorlage.Größe;
						}
						else
						{
							dokumente.Beschreibung = "";
							dokumente.GültigBis = DateTime.MinValue;
							dokumente.Größe = 0L;
						}
					}
					else
					{
						dokumente.Quelle = value.Quelle;
						dokumente.Beschreibung = value.Beschreibung;
						dokumente.Größe = value.Größe;
						dokumente.PcName = value.PcName;
						dokumente.GültigAb = value.GültigAb;
						dokumente.GültigBis = value.GültigBis;
					}
					if (!dokumente.Kopieren(serverpfad))
					{
						throw new ApplicationException();
					}
					// Clearing DateiNamen does not stop the loop, which runs over kvpDokumente. It
					// only keeps a later call from copying the same files again.
					DateiNamen = null;
					if (DatensatzID == 0)
					{
						DoItWithoutDocID();
						dokumente.ZielVerzeichnis = subdir;
					}
					else
					{
						DoIt();
						dokumente.ZielVerzeichnis = string.Format("{0}{1}{2}", DatensatzID, (TabellenName == "TechnologieDokumente") ? "_T" : "", subdir);
					}
					dokumente.Hinzufügen(DocDataTable);
					GetValues();
					arrNeueDateien.Add(dokumente.ID);
					arrNeueDateien.Add(dokumente.Pfad);
					contentchangedhandler?.Invoke(this, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					if (ex is ZephirException)
					{
						if (ex.Message == "Directory")
						{
							text += Sprachtools.Translate("Verzeichnisse können nicht kopiert werden: {0}", key) + "\r\n";
						}
						else if (ex.Message == "Offline")
						{
							text += Sprachtools.Translate("Datei aus Netzwerk kann nicht kopiert werden: {0}", key) + "\r\n";
						}
					}
					else
					{
						text = text + Sprachtools.Translate("Datei {0} konnte nicht kopiert werden.", key) + "\r\n" + Sprachtools.Translate("Sie besitzen eventuell keine Rechte für diese Datei oder die Datei ist schreibgeschützt. Bitte wenden Sie sich an Ihren Systemadministrator.");
					}
				}
				// This check is inside the loop and text is never reset, so after the first error
				// the dialog appears after every later file, listing all messages so far.
				if (text != "")
				{
					using (ProtokollDialog protokollDialog = new ProtokollDialog(text, Sprachtools.Translate("Kopieren - aufgetretene Fehler"), MessageBoxButtons.OK))
					{
						protokollDialog.ShowDialog(this);
					}
				}
			}
		}

		/// <summary>
		/// Moves each pending path into the selected folder. It works like miKopieren_Click, but
		/// also refuses read-only and system files, marks the document as moved (Bewegen), keeps
		/// metadata from kvpDokumente and sets verschiebenOK to false on any error.
		/// </summary>
		private void miVerschieben_Click(object sender, EventArgs e)
		{
			if (DateiNamen == null || DateiNamen.Length == 0)
			{
				return;
			}
			verschiebenOK = true;
			string text = "";
			if (DTV.SelectedNode == null)
			{
				DTV.SelectedNode = DTV.TopNode;
			}
			if (akt_dir == null)
			{
				return;
			}
			int num;
			if ((num = DTV.SelectedNode.FullPath.IndexOf("\\")) == -1)
			{
				subdir = "";
			}
			else
			{
				subdir = DTV.SelectedNode.FullPath.Remove(0, num);
			}
			Dokumente.ZielVerzeichnis = RootDir + subdir;
			if (kvpDokumente == null)
			{
				return;
			}
			for (int i = 0; i < kvpDokumente.Length; i++)
			{
				string key = kvpDokumente[i].Key;
				Dokumente value = kvpDokumente[i].Value;
				try
				{
					FileAttributes attributes = File.GetAttributes(key.Trim());
					if ((attributes & FileAttributes.Directory) != 0)
					{
						throw new ZephirException("Directory");
					}
					if ((attributes & FileAttributes.Offline) != 0)
					{
						throw new ZephirException("Offline");
					}
					if ((attributes & FileAttributes.ReadOnly) != 0)
					{
						throw new ZephirException("ReadOnly");
					}
					if ((attributes & FileAttributes.System) != 0)
					{
						throw new ZephirException("System");
					}
					dokumente.Pfad = key.Trim();
					dokumente.SetzeDateiInformation();
					dokumente.Bewegen = true;
					Dokumente vorlage = null;
					foreach (Dokumente dokList in this.dokList ?? new List<Dokumente>())
					{
						if (key.Contains(dokList.Dateiname))
						{
							vorlage = dokList;
							break;
						}
					}
					if (value == null)
					{
						dokumente.PcName = "";
						dokumente.Quelle = dokumente.Pfad;
						dokumente.GültigAb = DateTime.Now;
						if (vorlage == null)
						{
							dokumente.Beschreibung = "";
							dokumente.GültigBis = DateTime.MinValue;
							dokumente.Größe = 0L;
						}
						else
						{
							dokumente.Beschreibung = vorlage.Beschreibung;
							dokumente.GültigBis = vorlage.GültigBis;
							dokumente.Größe = vorlage.Größe;
						}
					}
					else
					{
						dokumente.Quelle = value.Quelle;
						dokumente.Beschreibung = value.Beschreibung;
						dokumente.Größe = value.Größe;
						dokumente.PcName = value.PcName;
						dokumente.GültigAb = value.GültigAb;
						dokumente.GültigBis = value.GültigBis;
					}
					if (!dokumente.Kopieren(serverpfad))
					{
						throw new ApplicationException();
					}
					if (DatensatzID == 0)
					{
						DoItWithoutDocID();
						dokumente.ZielVerzeichnis = subdir;
					}
					else
					{
						DoIt();
						dokumente.ZielVerzeichnis = DatensatzID.ToString() + ((TabellenName == "TechnologieDokumente") ? "_T" : "") + subdir;
					}
					dokumente.Hinzufügen(DocDataTable);
					GetValues();
					arrNeueDateien.Add(dokumente.ID);
					arrNeueDateien.Add(dokumente.Pfad);
					contentchangedhandler?.Invoke(this, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					if (ex is ZephirException)
					{
						if (ex.Message == "Directory")
						{
							text += Sprachtools.Translate("Verzeichnisse können nicht verschoben werden: {0}", key) + "\r\n";
						}
						else if (ex.Message == "Offline")
						{
							text += Sprachtools.Translate("Datei aus Netzwerk kann nicht verschoben werden: {0}", key) + "\r\n";
						}
						else if (ex.Message == "ReadOnly")
						{
							text += Sprachtools.Translate("Schreibgeschützte Datei wurde nicht verschoben: {0}", key) + "\r\n";
						}
						else if (ex.Message == "System")
						{
							text += Sprachtools.Translate("Systemdatei wurde nicht verschoben: {0}", key) + "\r\n";
						}
					}
					else
					{
						text += Sprachtools.Translate("Datei konnte nicht verschoben werden: {0}",key) + "\r\n";
					}
				}
				if (text != "")
				{
					using (ProtokollDialog protokollDialog = new ProtokollDialog(text, Sprachtools.Translate("Verschieben - aufgetretene Fehler"), MessageBoxButtons.OK))
					{
						protokollDialog.ShowDialog(this);
					}
					verschiebenOK = false;
				}
			}
			DateiNamen = null;
		}

		/// <summary>
		/// "Copy to" for the selected file. The filter starts with the file's own extension, for
		/// example ".pdf" gives "pdf-Dateien (*.pdf)|*.pdf|" followed by "all files". An existing
		/// target is overwritten.
		/// </summary>
		private void open_Klick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(akt_dir))
			{
				return;
			}
			string fileName = Path.GetFileName(akt_dateiname);
			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}
			using (SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				AddExtension = true,
				FileName = fileName,
				DefaultExt = Path.GetExtension(fileName)
			})
			{
				string text = Path.GetExtension(fileName);
				string str = "";
				if (!string.IsNullOrEmpty(text))
				{
					text = text.Trim('.');
					if (!string.IsNullOrEmpty(text))
					{
						str = $"{text}-Dateien (*.{text})|*.{text}|";
					}
				}
				saveFileDialog.Filter = str + "Alle Dateien (*.*)|*.*";
				if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						File.Copy(akt_dateiname.Trim(), saveFileDialog.FileName.Trim(), overwrite: true);
					}
					catch (Exception ex)
					{
						VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Datei '{0}' kann nicht kopiert werden: {1}", akt_dateiname, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		/// <summary>
		/// Static, runs on the process's thread. Two viewer names ending within one second of their
		/// start count as a hand-off to another instance, and their entry stays in the map.
		/// Otherwise the entry is removed, the stored date is written to the file, and the row is
		/// refreshed on the UI thread, or through DocHolder when the control has been disposed.
		/// </summary>
		private static void prozess_Exited(object sender, EventArgs e)
		{
			try
			{
				if (sender is Process process && anwendungen.ContainsKey(process))
				{
					bool übergabe;
					try
					{
						// StartTime and ExitTime throw InvalidOperationException when the process
						// data cannot be read. That case is treated as no hand-off.
						übergabe = (process.ProcessName == "Acrobat" || process.ProcessName == "AcroRd32") && Math.Abs((process.StartTime - process.ExitTime).TotalSeconds) <= 1.0;
					}
					catch (InvalidOperationException)
					{
						übergabe = false;
					}
					if (übergabe)
					{
						return;
					}
					DocHolder docHolder = anwendungen[process];
					anwendungen.Remove(process);
					process.Dispose();
					if (docHolder.Filename.Length > 0)
					{
						if (docHolder.DocControl != null && !docHolder.DocControl.IsDisposed)
						{
							try
							{
								File.SetLastAccessTime(docHolder.Filename, originalErstellt.Datum);
								docHolder.DocControl.Invoke(new UpdateListViewItemMethod(((DokControl)docHolder.DocControl).UpdateListViewItem), docHolder);
							}
							catch (Exception ex)
							{
								VerweisManager.SendeAusnahme(ex, null, null, null, null, null, ign: false, MessageOutput.Log);
							}
						}
						else
						{
							try
							{
								File.SetLastAccessTime(docHolder.Filename, originalErstellt.Datum);
								docHolder.UpdateAndClose();
							}
							catch (IOException ex2)
							{
								VerweisManager.SendeAusnahme(ex2, null, null, null, null, null, ign: false, MessageOutput.Log);
							}
						}
					}
				}
			}
			catch (IOException ex3)
			{
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Beim Öffnen der Datei ist ein Fehler aufgetreten:") + "\r\n\r\n" + ex3.Message, Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// On a bounds change, while the tree is narrower than the splitter's MinExtra (80), the
		/// list is placed right of tree and splitter and fills the rest. Example: tree 0, splitter
		/// 15, client 576 gives x = 15 and width 561. This is skipped for a maximized parent
		/// narrower than 580.
		/// </summary>
		private void DocControl_Layout(object sender, LayoutEventArgs e)
		{
			if (User.Current == null || base.IsDisposed)
			{
				return;
			}
			if (e.AffectedControl != null && e.AffectedProperty != null && string.Equals(e.AffectedProperty.ToString(), "Bounds"))
			{
				if (DTV.Width < splDokView.MinExtra)
				{
					if (base.ParentForm != null && base.ParentForm.WindowState == FormWindowState.Maximized && base.Size.Width < 580)
					{
						return;
					}
					int num = DTV.Width + splDokView.Width;
					int width = base.ClientSize.Width - DTV.Width - splDokView.Width;
					lvDateien.Location = new Point(num, lvDateien.Location.Y);
					lvDateien.Width = width;
				}
			}
		}

		/// <summary>
		/// Detaches this control from open documents under a lock, so prozess_Exited takes the
		/// DocHolder path instead of invoking on a disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			lock (anwendungen)
			{
				foreach (DocHolder value in anwendungen.Values)
				{
					if (value.DocControl == this)
					{
						value.DocControl = null;
					}
				}
			}
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				toolTip1.Dispose();
				toolTip1 = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The AddRange order of the columns sets the sub-item indexes that LviAdd
		/// and UpdateListViewItem depend on.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			typ = new System.Windows.Forms.ColumnHeader();
			create = new System.Windows.Forms.ColumnHeader();
			size = new System.Windows.Forms.ColumnHeader();
			dir = new System.Windows.Forms.ColumnHeader();
			fn = new System.Windows.Forms.ColumnHeader();
			change = new System.Windows.Forms.ColumnHeader();
			move = new System.Windows.Forms.ColumnHeader();
			source = new System.Windows.Forms.ColumnHeader();
			gültigAb = new System.Windows.Forms.ColumnHeader();
			gültigBis = new System.Windows.Forms.ColumnHeader();
			path = new System.Windows.Forms.ColumnHeader();
			dis = new System.Windows.Forms.ColumnHeader();
			pcname = new System.Windows.Forms.ColumnHeader();
			destinationpath = new System.Windows.Forms.ColumnHeader();
			panel1 = new System.Windows.Forms.Panel();
			DTV = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.OrdnerTreeView(components);
			splDokView = new WindowsControlLibrary.BaseControls.ZephirSplitter();
			lvDateien = new WindowsControlLibrary.SpecialControls.BaseEditableListView();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			panel1.SuspendLayout();
			SuspendLayout();
			typ.Text = "Typ";
			create.Text = "Erstellt am";
			size.Text = "Größe";
			dir.Text = "Verzeichnis";
			fn.Text = "Dateiname";
			change.Text = "Geändert am";
			move.Text = "Status";
			source.Text = "Quelle";
			gültigAb.Text = "Gültig ab";
			gültigBis.Text = "Gültig bis";
			path.Text = "Pfad";
			dis.Text = "Beschreibung";
			pcname.Text = "Computername (Datum_Hochgeladen/Überschrieben)";
			destinationpath.Text = "Zielverzeichnis";
			panel1.Controls.Add(DTV);
			panel1.Controls.Add(splDokView);
			panel1.Controls.Add(lvDateien);
			panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			panel1.Location = new System.Drawing.Point(0, 0);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(576, 328);
			panel1.TabIndex = 10;
			DTV.AllowDrop = true;
			DTV.BackColor = System.Drawing.SystemColors.Window;
			DTV.Dock = System.Windows.Forms.DockStyle.Fill;
			DTV.ForeColor = System.Drawing.SystemColors.ControlText;
			DTV.GesetzterWurzelName = null;
			DTV.GesetztesVerzeichnis = null;
			DTV.HideSelection = false;
			DTV.Location = new System.Drawing.Point(0, 0);
			DTV.MinimumSize = new System.Drawing.Size(80, 0);
			DTV.Name = "DTV";
			DTV.Protected = false;
			DTV.Size = new System.Drawing.Size(80, 328);
			DTV.TabIndex = 1;
			DTV.OnDrop += new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.TreeViewDropEventHandler(dtv_OnDrop);
			DTV.OnUnterverzeichnisErstellen += new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.TreeViewEditEventHandler(dtv_OnUnterverzeichnisErstellen);
			DTV.OnVerzeichnisErstellen += new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.TreeViewEditEventHandler(dtv_OnVerzeichnisErstellen);
			DTV.OnVerzeichnisLöschen += new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.TreeViewEditEventHandler(dtv_OnLoeschen);
			DTV.OnVerzeichnisUmbenennen += new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.TreeViewEditEventHandler(dtv_OnVerzeichnisUmbenennen);
			DTV.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(dtv_AfterLabelEdit);
			DTV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(dtv_AfterSelect);
			DTV.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(dtv_NodeMouseClick);
			DTV.SizeChanged += new System.EventHandler(dtv_SizeChanged);
			splDokView.Dock = System.Windows.Forms.DockStyle.Right;
			splDokView.IsMainSplitter = false;
			splDokView.Location = new System.Drawing.Point(80, 0);
			splDokView.MinExtra = 80;
			splDokView.MinSize = 100;
			splDokView.Name = "splDokView";
			splDokView.Size = new System.Drawing.Size(15, 328);
			splDokView.TabIndex = 9;
			splDokView.TabStop = false;
			lvDateien.AllowColumnReorder = true;
			lvDateien.AllowDrop = true;
			lvDateien.BackColor = System.Drawing.SystemColors.Window;
			lvDateien.Columns.AddRange(new System.Windows.Forms.ColumnHeader[14] { fn, dir, size, typ, create, change, move, source, gültigAb, gültigBis, path, dis, pcname, destinationpath });
			lvDateien.Dock = System.Windows.Forms.DockStyle.Right;
			lvDateien.ForeColor = System.Drawing.SystemColors.ControlText;
			lvDateien.FullRowSelect = true;
			lvDateien.GridLines = true;
			lvDateien.HideSelection = false;
			lvDateien.ItemBearbeitenAktion = WindowsControlLibrary.SpecialControls.ItemBearbeitenAktion.None;
			lvDateien.Location = new System.Drawing.Point(95, 0);
			lvDateien.MultiSelect = true;
			lvDateien.Name = "lvDateien";
			lvDateien.Size = new System.Drawing.Size(481, 328);
			lvDateien.SpalteAnpassen = true;
			lvDateien.TabIndex = 2;
			lvDateien.UseCompatibleStateImageBehavior = false;
			lvDateien.View = System.Windows.Forms.View.Details;
			lvDateien.ItemLöschen += new WindowsControlLibrary.SpecialControls.ListViewEditEventHandler(lvDateien_ItemLöschen);
			lvDateien.ItemBearbeiten += new WindowsControlLibrary.SpecialControls.ListViewEditEventHandler(lvDateien_ItemBearbeiten);
			lvDateien.ItemHinzufügen += new WindowsControlLibrary.SpecialControls.ListViewEditEventHandler(lvDateien_ItemHinzufügen);
			lvDateien.ItemActivate += new System.EventHandler(lvDateien_ItemActivate);
			lvDateien.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(lvDateien_Drag);
			lvDateien.SelectedIndexChanged += new System.EventHandler(lvDateien_SelectedIndexChanged);
			lvDateien.DragDrop += new System.Windows.Forms.DragEventHandler(lvDateien_DragDrop);
			lvDateien.DragEnter += new System.Windows.Forms.DragEventHandler(lvDateien_DragEnter);
			lvDateien.Leave += new System.EventHandler(lvDateien_Leave);
			lvDateien.MouseDown += new System.Windows.Forms.MouseEventHandler(lvDateien_MouseDown);
			Controls.Add(panel1);
			Name = "DokControl";
			Size = new System.Drawing.Size(576, 328);
			Load += new System.EventHandler(DocControl_Load);
			Layout += new System.Windows.Forms.LayoutEventHandler(DocControl_Layout);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
