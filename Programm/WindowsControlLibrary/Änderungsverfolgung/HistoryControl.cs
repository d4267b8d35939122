/*
 * Displays a change history in a list view. Laden shows the field-level entries of one record, and
 * DatehistoryLaden shows the delivery-date changes of a document's positions, read straight from
 * the database. Each path reshapes the designer-built columns, and the isLoading flag keeps the
 * filter combo's handler quiet while controls are filled. In delivery-date mode, each row carries
 * an (ID, relevant) tuple tag, and only rows not marked relevant can be deleted through the
 * context menu or the remove key.
 */
using DatabaseLibrary;
using Daten;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Änderungsverfolgung
{
	public class HistoryControl : ZephirUserControl
	{
		private DatensatzHistory history;

		private bool isTerminHistory;

		/// <summary>
		/// Starts true so the filter handler stays inactive until a load method has run.
		/// </summary>
		private bool isLoading = true;

		private IContainer components;

		private ColumnHeader chDate;

		private ColumnHeader chUser;

		private ColumnHeader chChange;

		private BaseListView lvHistory;

		private ZephirLabel label1;

		private ZephirComboBox cobFeld;

		private ColumnHeader chÄnderungstyp;

		private Panel panel1;

		private ColumnHeader chArtikelnummer;

		private ColumnHeader chArtikelbezeichnung;

		private ColumnHeader chPosition;

		private ColumnHeader chPositionAlt;

		private ColumnHeader chKundenpositionsnummer;

		private MenuItem miLöschen;

		public HistoryControl()
		{
			InitializeComponent();
			User current = User.Current;
		}

		public void Clear()
		{
			isLoading = true;
			cobFeld.Items.Clear();
			lvHistory.Items.Clear();
			isLoading = false;
		}

		private void FillCombo(List<HistoryEntry> Entries)
		{
			// Keyed by field name, so each field appears once in the filter however many entries
			// it has. Entries with an empty field are listed under the translated "Datensatz".
			Hashtable hashtable = new Hashtable();
			foreach (HistoryEntry Entry in Entries)
			{
				if (Entry.Feld == "")
				{
					hashtable[Entry.Feld] = Sprachtools.Translate("Datensatz");
				}
				else
				{
					hashtable[Entry.Feld] = Entry.Feld;
				}
			}
			// The leading empty item means no filter, and selecting it here makes FillListView
			// show every entry.
			cobFeld.Items.Add("");
			foreach (object value in hashtable.Values)
			{
				cobFeld.Items.Add(value);
			}
			cobFeld.SelectedIndex = 0;
		}

		private void FillListView(List<HistoryEntry> Entries)
		{
			List<ListViewItem> list = new List<ListViewItem>();
			foreach (HistoryEntry Entry in Entries)
			{
				// Keeps an entry when no filter is chosen, when its field matches the selected
				// text, or when it has no field and "Datensatz" is selected.
				if (cobFeld.SelectedIndex == 0 || Entry.Feld == cobFeld.Text || (Entry.Feld == "" && cobFeld.Text == Sprachtools.Translate("Datensatz")))
				{
					ListViewItem listViewItem = new ListViewItem(new string[lvHistory.Columns.Count]);
					listViewItem.SubItems[chDate.Index].Text = Entry.Zeit.ToString("G");
					listViewItem.SubItems[chChange.Index].Text = Entry.Änderungsgrund;
					listViewItem.SubItems[chUser.Index].Text = Entry.UserName;
					listViewItem.SubItems[chÄnderungstyp.Index].Text = Entry.Änderungsstatus.Bezeichnung;
					list.Add(listViewItem);
				}
			}
			lvHistory.Items.Clear();
			lvHistory.Items.AddRange(list.ToArray());
		}

		private void FillListViewDatehistory(int belegID)
		{
			try
			{
				List<ListViewItem> list = new List<ListViewItem>();
				// istRelevant is true when the row is the newest history entry of its position and
				// its date equals the position's current dateFaellig2. The BestellungID condition
				// limits the rows to the given document.
				using (IDataReaderEx dataReaderEx = User.Current.Datenbankverbindung.getResultReaderEx(string.Concat("SELECT dh.dateZeit AS date, dh.datefaellig AS faellig, pos.aBelegPositionsNummer as position, pos.aBelegPositionsNummerAlternativ as positionAlt, pos.aKundenpositionsnummer as Kundenpos, pos.aArtikelNummer AS nummer, pos.aBez1 AS bez, dh.HistoryID AS id, IF(pos.dateFaellig2 = dh.datefaellig AND dh.HistoryID = (\t\t\tSELECT MAX(dh2.HistoryID) FROM datehistory dh2 WHERE dh2.PositionsID = dh.PositionsID),TRUE,FALSE) AS istRelevant FROM datehistory dh LEFT JOIN bestellungartikelpositionen pos ON pos.BestellungArtikelPositionenID=dh.PositionsID", $" WHERE pos.BestellungID={belegID}")))
				{
					while (dataReaderEx.Read())
					{
						ListViewItem listViewItem = new ListViewItem(new string[lvHistory.Columns.Count]);
						listViewItem.SubItems[chDate.Index].Text = dataReaderEx.GetDateTime("date").ToString();
						// Removes nine characters from index 10 of the formatted timestamp. For a
						// value formatted as dd.MM.yyyy HH:mm:ss, this leaves only dd.MM.yyyy.
						listViewItem.SubItems[chChange.Index].Text = Sprachtools.Translate("Lieferdatum geändert auf ") + dataReaderEx.GetDateTime("faellig").ToString().Remove(10, 9);
						listViewItem.SubItems[chPosition.Index].Text = dataReaderEx.GetString("position");
						listViewItem.SubItems[chPositionAlt.Index].Text = dataReaderEx.GetString("positionAlt");
						// Drops the last two characters, so 1200 becomes 12. Math.Max keeps the
						// length non-negative, so values shorter than two characters become empty.
						listViewItem.SubItems[chKundenpositionsnummer.Index].Text = dataReaderEx.GetString("Kundenpos").Substring(0, Math.Max(0, dataReaderEx.GetString("Kundenpos").Length - 2));
						listViewItem.SubItems[chArtikelnummer.Index].Text = dataReaderEx.GetString("nummer");
						listViewItem.SubItems[chArtikelbezeichnung.Index].Text = dataReaderEx.GetString("bez");
						// The delete paths check this tag: it holds the history ID to delete and
						// whether the row is protected.
						listViewItem.Tag = (dataReaderEx.GetNullsafeInt("id", 0), dataReaderEx.GetBoolean("istRelevant"));
						list.Add(listViewItem);
					}
				}
				lvHistory.Items.Clear();
				lvHistory.Items.AddRange(list.ToArray());
			}
			catch (Exception ex)
			{
				// If reading fails before the list is replaced, the view keeps its previous items
				// and only the message is shown.
				VerweisManager.SendeNachricht(ex.Message);
			}
		}

		public void Laden(DatensatzHistory History)
		{
			isLoading = true;
			history = History;
			List<HistoryEntry> list = history.LoadHistoryEntries();
			// Disposing these headers removes the position columns, which only apply to the
			// delivery-date history. The column-type array is therefore sized and indexed after
			// the removal.
			lvHistory.Columns[chArtikelnummer.Index].Dispose();
			lvHistory.Columns[chArtikelbezeichnung.Index].Dispose();
			lvHistory.Columns[chPosition.Index].Dispose();
			lvHistory.Columns[chPositionAlt.Index].Dispose();
			lvHistory.Columns[chKundenpositionsnummer.Index].Dispose();
			ZephirColumnTypes[] types = new ZephirColumnTypes[lvHistory.Columns.Count];
			types[chDate.Index] = ZephirColumnTypes.DATE;
			lvHistory.SetColumnTypes(types);
			// FillCombo must run first, because FillListView filters on the combo selection that
			// FillCombo sets.
			FillCombo(list);
			FillListView(list);
			isLoading = false;
		}

		public void DatehistoryLaden(int belegID)
		{
			isTerminHistory = true;
			isLoading = true;
			List<MenuItem> list = new List<MenuItem>();
			// Existing context menu entries are kept but moved behind the new delete item and a
			// separator.
			list.AddRange(lvHistory.contextMenu.MenuItems.ZuListe<MenuItem>());
			lvHistory.contextMenu.MenuItems.Clear();
			lvHistory.contextMenu.MenuItems.Add(miLöschen);
			lvHistory.contextMenu.MenuItems.Add(new MenuItem("-"));
			lvHistory.contextMenu.MenuItems.AddRange(list.ToArray());
			lvHistory.contextMenu.Popup += delegate
			{
				// Delete is enabled only when something is selected and every selected row has a
				// tuple tag not marked relevant.
				miLöschen.Enabled = lvHistory.SelectedItems.Count > 0 && lvHistory.SelectedItems.Cast<ListViewItem>().All(delegate (ListViewItem lvi)
				{
					if (lvi.Tag is ValueTuple<int, bool> valueTuple)
					{
						bool istRelevant = valueTuple.Item2;
						return !istRelevant;
					}
					return false;
				});
			};
			lvHistory.MultiSelect = true;
			// The columns are rebuilt in display order without the user and change-type columns,
			// so each header's Index matches its position in the new set.
			lvHistory.Columns.Clear();
			lvHistory.Columns.Add(chDate);
			lvHistory.Columns.Add(chChange);
			lvHistory.Columns.Add(chPosition);
			lvHistory.Columns.Add(chPositionAlt);
			lvHistory.Columns.Add(chKundenpositionsnummer);
			lvHistory.Columns.Add(chArtikelnummer);
			lvHistory.Columns.Add(chArtikelbezeichnung);
			ZephirColumnTypes[] array = new ZephirColumnTypes[lvHistory.Columns.Count];
			array[chDate.Index] = ZephirColumnTypes.DATE;
			array[chChange.Index] = ZephirColumnTypes.Nummer;
			array[chPosition.Index] = ZephirColumnTypes.INT;
			array[chPositionAlt.Index] = ZephirColumnTypes.INT;
			array[chKundenpositionsnummer.Index] = ZephirColumnTypes.INT;
			array[chArtikelnummer.Index] = ZephirColumnTypes.STRING;
			array[chArtikelbezeichnung.Index] = ZephirColumnTypes.Nummer;
			lvHistory.SetColumnTypes(array);
			cobFeld.Items.Add(Sprachtools.Translate("Bestätigtes Lieferdatum"));
			// Setting the index while isLoading is true keeps the change handler from reloading
			// through history, which this path never assigns.
			cobFeld.SelectedIndex = 0;
			FillListViewDatehistory(belegID);
			isLoading = false;
		}

		private void EinträgeLöschen(List<ListViewItem> items)
		{
			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sollen die ausgewählten Einträge endgültig gelöscht werden?"), Sprachtools.S_Frage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			// Callers pass a copied list, so removing rows from the view inside this loop doesn't
			// disturb the enumeration. Untagged rows, ID 0 and protected rows are skipped.
			foreach (ListViewItem item in items)
			{
				if (!(item.Tag is ValueTuple<int, bool> valueTuple))
				{
					continue;
				}
				int historyID = valueTuple.Item1;
				bool istRelevant = valueTuple.Item2;
				if (historyID == 0 || istRelevant)
				{
					continue;
				}
				// Each row is deleted on its own, so a failure leaves that row in the list and the
				// loop goes on with the rest.
				try
				{
					User.Current.Datenbankverbindung.nonquery(string.Format("DELETE FROM datehistory WHERE HistoryID={0}", historyID));
					item.Remove();
				}
				catch (Exception ex)
				{
					VerweisManager.SendeNachricht(ex.Message);
				}
			}
		}

		private void cobFeld_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!isLoading)
			{
				List<HistoryEntry> entries = history.LoadHistoryEntries();
				FillListView(entries);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The remove key deletes only in delivery-date mode and only when all selected rows
			// are deletable. Returning true consumes the key; otherwise normal key handling
			// continues.
			if (isTerminHistory && keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Entfernen) && lvHistory.SelectedItems.Count > 0)
			{
				if (lvHistory.SelectedItems.Cast<ListViewItem>().All(delegate (ListViewItem lvi)
				{
					if (lvi.Tag is ValueTuple<int, bool> valueTuple)
					{
						bool istRelevant = valueTuple.Item2;
						return !istRelevant;
					}
					return false;
				}))
				{
					EinträgeLöschen(lvHistory.SelectedItems.Cast<ListViewItem>().ToList());
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void miLöschen_Click(object sender, EventArgs e)
		{
			EinträgeLöschen(lvHistory.SelectedItems.Cast<ListViewItem>().ToList());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			lvHistory = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
			chDate = new System.Windows.Forms.ColumnHeader();
			chChange = new System.Windows.Forms.ColumnHeader();
			chUser = new System.Windows.Forms.ColumnHeader();
			chÄnderungstyp = new System.Windows.Forms.ColumnHeader();
			chPosition = new System.Windows.Forms.ColumnHeader();
			chPositionAlt = new System.Windows.Forms.ColumnHeader();
			chArtikelnummer = new System.Windows.Forms.ColumnHeader();
			chArtikelbezeichnung = new System.Windows.Forms.ColumnHeader();
			label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			cobFeld = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			panel1 = new System.Windows.Forms.Panel();
			chKundenpositionsnummer = new System.Windows.Forms.ColumnHeader();
			miLöschen = new System.Windows.Forms.MenuItem();
			panel1.SuspendLayout();
			SuspendLayout();
			lvHistory.AllowColumnReorder = true;
			lvHistory.BackColor = System.Drawing.SystemColors.Window;
			lvHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[9] { chDate, chChange, chUser, chÄnderungstyp, chPosition, chPositionAlt, chKundenpositionsnummer, chArtikelnummer, chArtikelbezeichnung });
			lvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			lvHistory.ForeColor = System.Drawing.SystemColors.WindowText;
			lvHistory.FullRowSelect = true;
			lvHistory.GridLines = true;
			lvHistory.HideSelection = false;
			lvHistory.Location = new System.Drawing.Point(0, 44);
			lvHistory.Name = "lvHistory";
			lvHistory.Size = new System.Drawing.Size(726, 268);
			lvHistory.SpalteAnpassen = true;
			lvHistory.TabIndex = 0;
			lvHistory.UseCompatibleStateImageBehavior = false;
			lvHistory.View = System.Windows.Forms.View.Details;
			chDate.Text = "Zeit";
			chDate.Width = 119;
			chChange.Text = "Änderung";
			chChange.Width = 282;
			chUser.Text = "Bearbeiter";
			chUser.Width = 133;
			chÄnderungstyp.Text = "Änderungstyp";
			chÄnderungstyp.Width = 181;
			chPosition.Text = "Position";
			chPosition.Width = 80;
			chPositionAlt.Text = "Alternative Position";
			chArtikelnummer.Text = "Artikelnummer";
			chArtikelnummer.Width = 80;
			chArtikelbezeichnung.Text = "Artikelbezeichnung";
			chArtikelbezeichnung.Width = 180;
			miLöschen.Text = "Löschen";
			miLöschen.Click += new System.EventHandler(miLöschen_Click);
			label1.Location = new System.Drawing.Point(15, 11);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(108, 23);
			label1.TabIndex = 1;
			label1.Text = "Anzeigefilter";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			cobFeld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cobFeld.Location = new System.Drawing.Point(129, 11);
			cobFeld.Name = "cobFeld";
			cobFeld.SelectedID = 0;
			cobFeld.Size = new System.Drawing.Size(328, 23);
			cobFeld.Tabelle = null;
			cobFeld.TabIndex = 2;
			cobFeld.SelectedIndexChanged += new System.EventHandler(cobFeld_SelectedIndexChanged);
			panel1.Controls.Add(cobFeld);
			panel1.Controls.Add(label1);
			panel1.Dock = System.Windows.Forms.DockStyle.Top;
			panel1.Location = new System.Drawing.Point(0, 0);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(726, 44);
			panel1.TabIndex = 3;
			chKundenpositionsnummer.Text = "Kundenpositionsnummer";
			chKundenpositionsnummer.Width = 120;
			Controls.Add(lvHistory);
			Controls.Add(panel1);
			Name = "HistoryControl";
			Size = new System.Drawing.Size(726, 312);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
