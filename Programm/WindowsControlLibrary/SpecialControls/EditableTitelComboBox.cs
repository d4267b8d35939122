using System;
using System.Linq;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using System.Data;
using Daten;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Zephir ComboBox mit situationsabhängigem Edit möglich.
	/// </summary>
	public class EditableTitelComboBox : EditableComboBox
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Bearbeiten aufgerufen.
		/// </summary>
		public event EventHandler Bearbeiten;

		/// <summary>
		/// Es wurde nach einem neuen Eintrag gefragt.
		/// </summary>
		public event NeuerEintragEventHandler NeuerEintrag;

		#region Konstruktoren

		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="EditableTitelComboBox"/> Klasse.
		/// </summary>
		public EditableTitelComboBox() : base()
		{

			InitializeComponent();
			// Without a current user the control stays in its designer state.
			if(User.Current == null)
				return;
		}


		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="EditableTitelComboBox"/> Klasse.
		/// </summary>
		/// <param name="Container">Der Container, dem dieses Element hinzugefügt werden soll.</param>
        public EditableTitelComboBox(System.ComponentModel.IContainer Container)
            : base()
        {
			InitializeComponent();
			// Without a current user the control is not added to the container either.
			if(User.Current == null)
				return;

			Container.Add(this);
		}
		#endregion

		#region Funktionale Methoden

		/// <summary>
		/// Fügt einen Text ein, prüft nicht auf doppelte Einträge.
		/// </summary>
		/// <param name="NewText">Der neue Eintrag.</param>
		/// <returns>True, wenn der Eintrag hinzugefügt wurde.</returns>
		public override bool FügehinzuText(string NewText)
		{
			try 
			{
				// A NeuerEintrag handler takes over storing the entry completely; the control only
				// reloads its list afterwards.
				if(NeuerEintrag != null)
				{
					NeuerEintragEventArgs ev = new NeuerEintragEventArgs(NewText);
					NeuerEintrag(this, ev);
					FülleComboBox();
				}
				else
				{
					// Without a NeuerEintrag handler the text is compared against the shown items
					// first, so an exact match is rejected before any database write.
					if(DoppelteEinträgePrüfenItems(NewText))
					{
						VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Feld '{0}' existiert schon.", NewText),
							Sprachtools.Translate("Achtung - Doppelter Eintrag"),
							System.Windows.Forms.MessageBoxButtons.OK);
						return false;
					}
					else
					{
						// The new row gets the next free ID of the table and is stored with
						// bAnzeigen set to false; the list is then reloaded from the database.
						int NextItemID = dbConn.NextAvailableID(this.Tabelle,this.AbfrageID);
						dbConn.InsertValues(this.Tabelle, new Parameter[] { new Parameter(this.AbfrageID, NextItemID),
                            new Parameter(this.Abfragespalte, NewText),
                            new Parameter("bAnzeigen", false)});
						FülleComboBox();
					}
					
				}
			}
			catch(ZephirDuplicateEntryException)
			{
				// A duplicate reported by the database still ends as false, so callers see the
				// same result as for a duplicate found in the items.
				Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Es existiert bereits ein Eintrag mit diesem Namen."));
				return false;
			}
			return true;
		}


		/// <summary>
		/// Öffnet den Dialog zum Bearbeiten der Liste.
		/// </summary>
		public override void ShowEditDialog()
		{
			// A Bearbeiten handler replaces the built-in dialog; the list is reloaded and no
			// reselection is attempted.
			if(this.Bearbeiten != null)
			{
				this.Bearbeiten(this, new EventArgs());
				this.FülleComboBox();
				return;
			}
		    {
		        // Count, index and text are taken before the dialog so the same entry can be
		        // reselected after the list is reloaded.
		        int oldCount = Items.Count;
				int Index = base.SelectedIndex;
				string itemString = SelectedItem?.ToString() ?? "";
				if (SelectedItem != null)
					itemString = SelectedItem.ToString();

				using (TitelComboContentEdit dlg = new TitelComboContentEdit(this))
				{
					dlg.ShowDialog(FindForm());
				}


				this.FülleComboBox();

				if(Index != -1)
				{
					// Dirty notification stays off while the selection is restored, so restoring
					// alone does not mark the control as changed.
					this.FireDirtyOn = false;
					// Sobald eine Position gesichert und nicht -1 ist, will man versuchen danach wieder wählen zu können:
					// Wenn sich die Anzahl Elemente verändert, wandert der Index nach unten mit:
					if(oldCount != Items.Count)
					{
					    // The index is moved by the change in item count, for example 5 items
					    // before and 4 after moves index 3 to 2; the text check below corrects a
					    // wrong guess.
					    Index -= oldCount - Items.Count;
					    Index = Math.Max(Index, Items.Count > 0 ? 0 : -1);
					}
                    base.SelectedIndex = Index;
					bool Gefunden = Items.Cast<object>().Any(item => item.ToString() == itemString);
					// If the shifted index lands on a different entry while the old text still
					// exists, the items are scanned from the start until the text matches.
					if(SelectedItem != null && Gefunden && SelectedItem.ToString() != itemString)
					{
						// Es muss das gleiche Objekt selektiert werden.
					    Index = 0;
						bool FoundIt = false;
						while(!FoundIt && Index < Items.Count)
						{
						    base.SelectedIndex = Index;
							if (SelectedItem.ToString() == itemString)
							{
							    FoundIt = true;
							}
						    Index++;
						}
					}
					else if(!Gefunden)
					{
						// Der selektierte Typ gibt es nicht mehr - Selektion aufheben
					    base.SelectedIndex = -1;
					}

				    this.FireDirtyOn = true;
				}
			}
		}
		#endregion

		#region Hilfsmethoden

		#region Feuern von Events

		/// <summary>
		/// Prüft, ob der angegebene Text als Eintrag bereits vorhanden ist.
		/// </summary>
		/// <param name="Text">Der Text, der geprüft werden soll.</param>
		/// <returns>True, wenn der Text bereits vorhanden ist.</returns>
		private bool DoppelteEinträgePrüfenItems(string Text)
		{
			foreach(var item in this.Items)
			{
				// Comparison is by ToString and is case sensitive, so "Herr" and "herr" count as
				// different entries.
				if(item.ToString() == Text)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#endregion

        #region IDisposable-Member

        /// <summary>Bereinigt alle verwendeten Ressourcen.</summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null) 
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            //
            // EditableTitelComboBox
            //
            this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
