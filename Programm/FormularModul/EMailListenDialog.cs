/*
 * Presents a searchable, filterable list of e-mail addresses gathered from four database tables
 * and lets the user pick one or more of them. InitEmailList runs one UNION query and turns each
 * row into an EmailListInfo record kept in emailListInfos. FilterEmailList then narrows that
 * cached list by search text, search field, record type and archive state, and hands the result to
 * lvEmail. Each filter control calls FilterEmailList when it changes, so the isLoading flag blocks
 * filtering while the constructor sets up controls and loads saved settings. Settings are saved on
 * closing, and callers read the picked addresses through SelectedEmails.
 */
using DatabaseLibrary;
using Daten;
using MapiSupport.SmtpMail;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{
    public partial class EMailListenDialog : Form
    {
        /// <summary>
        /// One list row; EmailAdressen holds every address split from a single database field, so
        /// one row can carry several addresses.
        /// </summary>
        private record EmailListInfo(string Name, string FirmenBezeichnung, IEnumerable<EMailAdresse> EmailAdressen,
            string AnsprechpartnerTyp, int AnsprechpartnerID, string Archiviert)
        {
            /// <summary>
            /// Joins the addresses for display and text search, e.g. addresses "a@x" and "b@y" give
            /// "a@x; b@y".
            /// </summary>
            public string AdressenString => string.Join("; ", EmailAdressen.Select(adresse => adresse.Address));
        }

        /// <summary>
        /// Full, unfiltered result of the last database load; FilterEmailList only reads it and
        /// builds new lists.
        /// </summary>
        private readonly List<EmailListInfo> emailListInfos = new();
        /// <summary>
        /// True while the constructor fills controls, so their change events don't filter a
        /// half-initialized dialog.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Set after focus first selects row 0, so later focus gains don't reselect; cleared on
        /// focus loss.
        /// </summary>
        private bool gotFocus;
        /// <summary>
        /// Row position last used by the keyboard handling in ProcessCmdKey.
        /// </summary>
        private int index;

        /// <summary>
        /// The typ column tells the reader the source: 1 contact persons (with AnspID), 2
        /// customers, 3 staff, 4 temporary workers. Rows with an empty address are dropped. For
        /// staff and temporary workers, Archiv is 0 while the active flag is non-zero and 1
        /// otherwise, so all four parts yield the same 0/1 meaning.
        /// </summary>
        private const string emailListQuery = @"SELECT 1 as typ, a.aEMail as EMail, aFirmBez1,CONCAT(aVName,' ',aName) AS aName, AnspID, bArchiviert AS Archiv FROM ansprechpartner a  where a.aEMail != ''  
			  UNION ALL 
			  SELECT 2 as typ, k.aEMail as EMail, aFirm1 as Bez,'' AS aName, null, bArchiv AS Archiv FROM kunden k where k.aEMail != '' 
			  UNION ALL 
			  SELECT 3 AS typ, p.aEmail AS Email, '', CONCAT(aVName,' ',aName) AS aName, null, if(bMitarbeiternochaktiv<>0,0,1) AS Archiv  FROM personal p WHERE p.aEmail !=''
		      UNION ALL 
			  SELECT 4 AS typ, l.aEmail AS Email, '', CONCAT(aVName,' ',aName) AS aName, null, if(bNochaktiv<>0,0,1) AS Archiv  FROM leiharbeiter l WHERE l.aEmail !=''";

        private const string SortArrowAscending = "▲";
        private const string SortArrowDescending = "▼";

        public EMailListenDialog(string Suchtext = "")
        {
            InitializeComponent();
            // Without a current user the dialog stays empty: no columns, no data, no saved
            // settings, since those steps need User.Current.
            if (User.Current == null)
            {
                return;
            }

            // Setting the combo index, search text and check boxes below raises FilterEmailList;
            // the flag turns those calls into no-ops until one final filter at the end.
            isLoading = true;
            SprachtoolsHelper.ControlÜbersetzen(this);

            // Filtering compares the combo's text with these same translated strings, so the
            // entries and the comparisons in FilterEmailList must stay in step.
            cbSuchTyp.Items.AddRange(new[]
            {
                Sprachtools.Translate("Alle Felder"), Sprachtools.Translate("Name"), Sprachtools.Translate("Firma"),
                Sprachtools.Translate("E-Mail")
            });

            // Each column gets a selector from the record; the name is trimmed because the query
            // concatenates first name, a space and last name.
            lvEmail.InitSpalte(chBezeichnung, ColumnType.String, (EmailListInfo info) => info.Name.Trim());
            lvEmail.InitSpalte(chFirma, ColumnType.String, (EmailListInfo info) => info.FirmenBezeichnung);
            lvEmail.InitSpalte(chEmail, ColumnType.String, (EmailListInfo info) => info.AdressenString);
            lvEmail.InitSpalte(chTyp, ColumnType.String, (EmailListInfo info) => info.AnsprechpartnerTyp);
            lvEmail.InitSpalte(chArchiv, ColumnType.String, (EmailListInfo info) => info.Archiviert);
            // The tag of each row is its record's address list.
            lvEmail.InitTag<EmailListInfo>(item => item.Datensatz.EmailAdressen);

            cbSuchTyp.SelectedIndex = 0;

            InitEmailList();

            // Assigned after loading so that a passed search term replaces the designer default
            // "*"; an empty term still shows everything.
            tbSuche.Text = Suchtext;
            tbSuche.Select();

            // Saved choices override the defaults set above, including the search field index 0.
            BenutzereinstellungenLaden();

            // Only after loading ends does one filter pass run, applying search text, saved field
            // choice and check boxes together.
            isLoading = false;
            FilterEmailList(null, null);
        }

        /// <summary>
        /// Flattens the selected rows into their addresses, so a row with two addresses contributes
        /// two entries.
        /// </summary>
        public IEnumerable<EMailAdresse> SelectedEmails =>
            lvEmail.SelectedDatensätze.Cast<EmailListInfo>().SelectMany(s => s.EmailAdressen);
        public string Suchtext => tbSuche.Text;



        /// <summary>
        /// Reads User.Current without a null check; the constructor calls this only after
        /// confirming a user exists.
        /// </summary>
        public void BenutzereinstellungenLaden()
        {
            cbSuchTyp.SelectedIndex = User.Current.GetIntValue(GetType(), nameof(cbSuchTyp), 0);
            cbAnsprechpartner.Checked = User.Current.GetBoolValue(GetType(), nameof(cbAnsprechpartner), true);
            cbGeschäftspartner.Checked = User.Current.GetBoolValue(GetType(), nameof(cbGeschäftspartner), true);
            cbMitarbeiter.Checked = User.Current.GetBoolValue(GetType(), nameof(cbMitarbeiter), true);
            cbArchiv.Checked = User.Current.GetBoolValue(GetType(), nameof(cbArchiv), false);
        }

        /// <summary>
        /// Called from OnClosing, which also runs for a dialog created without a user, hence the
        /// check.
        /// </summary>
        public void BenutzereinstellungenSpeichern()
        {
            if (User.Current == null)
            {
                return;
            }

            User.Current.SetIntValue(GetType(), nameof(cbSuchTyp), cbSuchTyp.SelectedIndex);
            User.Current.SetBoolValue(GetType(), nameof(cbAnsprechpartner), cbAnsprechpartner.Checked);
            User.Current.SetBoolValue(GetType(), nameof(cbGeschäftspartner), cbGeschäftspartner.Checked);
            User.Current.SetBoolValue(GetType(), nameof(cbMitarbeiter), cbMitarbeiter.Checked);
            User.Current.SetBoolValue(GetType(), nameof(cbArchiv), cbArchiv.Checked);
        }

        /// <summary>
        /// Works in two stages: text search over the cached records, then selection by record type
        /// and archive state.
        /// </summary>
        private void FilterEmailList(object sender, EventArgs e)
        {
            // Suppresses the many change events raised during construction.
            if (isLoading)
            {
                return;
            }

            var liste = new List<EmailListInfo>();
            var infos = new List<EmailListInfo>();

            string suchtext = tbSuche.Text;
            // "*" and an empty box both mean no text filter.
            if (suchtext == "*" || suchtext == "")
            {
                infos.AddRange(emailListInfos);
            }
            else if (cbSuchTyp.Text == Sprachtools.Translate("Alle Felder"))
            {
                // Case-insensitive substring match on any of the three fields, e.g. "nord" matches
                // a firm "Nord GmbH". If the combo text matches none of the four translated
                // entries, infos stays empty.
                infos = emailListInfos.Where(i =>
                    i.Name.ToLower().Contains(suchtext.ToLower()) ||
                    i.FirmenBezeichnung.ToLower().Contains(suchtext.ToLower()) ||
                    i.AdressenString.ToLower().Contains(suchtext.ToLower())).ToList();
            }
            else if (cbSuchTyp.Text == Sprachtools.Translate("Name"))
            {
                infos = emailListInfos.Where(i => i.Name.ToLower().Contains(suchtext.ToLower())).ToList();
            }
            else if (cbSuchTyp.Text == Sprachtools.Translate("Firma"))
            {
                infos = emailListInfos.Where(i => i.FirmenBezeichnung.ToLower().Contains(suchtext.ToLower())).ToList();
            }
            else if (cbSuchTyp.Text == Sprachtools.Translate("E-Mail"))
            {
                infos = emailListInfos.Where(i => i.AdressenString.ToLower().Contains(suchtext.ToLower())).ToList();
            }

            // Groups are appended in the order contact persons, business partners, staff, so the
            // list is built group by group.
            if (cbAnsprechpartner.Checked)
            {
                // Unless the archive box is checked, only rows marked "Nein" pass.
                if (!cbArchiv.Checked)
                {
                    liste.AddRange(infos.Where(i =>
                        i.AnsprechpartnerTyp == "Ansprechpartner" & i.Archiviert == "Nein"));
                }
                else
                {
                    liste.AddRange(infos.Where(i => i.AnsprechpartnerTyp == "Ansprechpartner"));
                }
            }

            if (cbGeschäftspartner.Checked)
            {
                if (!cbArchiv.Checked)
                {
                    liste.AddRange(infos.Where(i =>
                        i.AnsprechpartnerTyp == "Geschäftspartner" & i.Archiviert == "Nein"));
                }
                else
                {
                    liste.AddRange(infos.Where(i => i.AnsprechpartnerTyp == "Geschäftspartner"));
                }
            }

            // Staff and temporary workers share one check box.
            if (cbMitarbeiter.Checked)
            {
                if (!cbArchiv.Checked)
                {
                    liste.AddRange(infos.Where(i =>
                        i.AnsprechpartnerTyp.IstIn("Personal", "Fremdpersonal") & i.Archiviert == "Nein"));
                }
                else
                {
                    liste.AddRange(infos.Where(i => i.AnsprechpartnerTyp.IstIn("Personal", "Fremdpersonal")));
                }
            }

            // Replaces the list view's content with the filtered records.
            lvEmail.InitDatensätze(liste);
        }

        /// <summary>
        /// Reloads everything from the database; called once from the constructor.
        /// </summary>
        private void InitEmailList()
        {
            // Empties the previous load so repeated calls don't duplicate rows.
            emailListInfos?.Clear();
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(emailListQuery))
            {
                while (reader.Read())
                {
                    var aName = string.Empty;
                    var aFirmBez1 = string.Empty;
                    var aArt = string.Empty;
                    var aArchiviert = string.Empty;
                    var ansprechPartnerId = 0;
                    ICollection<EMailAdresse> adressen = new List<EMailAdresse>();
                    // A failure while reading or building one row skips just that row and
                    // continues with the next.
                    try
                    {
                        var aEMail = reader.GetString("EMail");
                        var typ = reader.GetInt16("typ");
                        // 1 means archived; any other value counts as not archived.
                        var a_Archiv = reader.GetInt16("Archiv");

                        if (typ == 1)
                        {
                            aName = reader.GetString("aName");
                            aFirmBez1 = reader.GetString("aFirmBez1");
                            aArt = "Ansprechpartner";
                            ansprechPartnerId = reader.GetInt32("AnspID");
                        }
                        else if (typ == 2)
                        {
                            // Customers have no person name, so "-" is shown and the contact ID
                            // stays 0.
                            aName = "-";
                            aFirmBez1 = reader.GetString("aFirmBez1");
                            aArt = "Geschäftspartner";
                        }
                        else if (typ == 3)
                        {
                            aName = reader.GetString("aName");
                            // Staff and temporary workers get the company name of the current
                            // client.
                            aFirmBez1 = Mandant.Current.Firma1;
                            aArt = "Personal";
                        }
                        else if (typ == 4)
                        {
                            aName = reader.GetString("aName");
                            aFirmBez1 = Mandant.Current.Firma1;
                            aArt = "Fremdpersonal";
                        }

                        if (a_Archiv == 1)
                        {
                            aArchiviert = "Ja";
                        }
                        else
                        {
                            aArchiviert = "Nein";
                        }

                        // A field such as "a@x;b@y" gives two addresses, both carrying the same
                        // name and contact ID.
                        foreach (var mailAdresse in aEMail.Split(';'))
                        {
                            var eMailAdresse = new EMailAdresse(aName, mailAdresse) { AnspID = ansprechPartnerId };
                            adressen.Add(eMailAdresse);
                        }

                        var info = new EmailListInfo(Name: aName, FirmenBezeichnung: aFirmBez1, EmailAdressen: adressen,
                            AnsprechpartnerTyp: aArt, AnsprechpartnerID: ansprechPartnerId, Archiviert: aArchiviert);
                        emailListInfos.Add(info);
                    }
                    catch (Exception)
                    {
                        // Lists the addresses built so far for the failing row, which may be none.
                        Trace.WriteLine(
                            $"E-Mail-Adresse(n) {string.Join(";", adressen)} sind ungültig.");
                    }
                }

                // Shows the full list at once; the constructor's final filter pass replaces it.
                lvEmail.InitDatensätze(emailListInfos);
            }
        }

        /// <summary>
        /// Cancel closes without a selection, so OnClosing still saves the settings.
        /// </summary>
        private void buAbbrechen_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buOK_Click(object sender, EventArgs e)
        {
            // The dialog stays open until at least one row is selected; Enter, F2 and item
            // activation also arrive here.
            if (lvEmail.SelectedIndices.Count == 0)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Bitte wählen Sie eine E-Mail-Adresse aus!"),
                    Sprachtools.S_Hinweis);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void lvEmail_GotFocus(object sender, EventArgs e)
        {
            // Selects the first row when the list gains focus with nothing selected, but only once
            // until focus is lost again.
            if (lvEmail.SelectedIndices.Count == 0 && lvEmail.VirtuelleItems.Count > 0 && !gotFocus)
            {
                lvEmail.SelectedIndices.Clear();
                lvEmail.SelectedIndices.Add(0);
                gotFocus = true;
            }
        }

        private void lvEmail_LostFocus(object sender, EventArgs e)
        {
            gotFocus = false;
        }

        /// <summary>
        /// Settings are saved on every close, whether by OK, cancel, Escape or the window frame.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            BenutzereinstellungenSpeichern();
            base.OnClosing(e);
        }

        /// <summary>
        /// Every key except the swallowed boundary cases below still goes to the base handler, so
        /// its return value decides the final result.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F8 toggles focus between the search box and the list, selecting the first row when
            // entering an unselected, non-empty list.
            if (keyData == Keys.F8)
            {
                if (!lvEmail.Focused)
                {
                    if (lvEmail.SelectedIndices.Count == 0 && lvEmail.VirtuelleItems.Count > 0)
                    {
                        lvEmail.SelectedIndices.Add(0);
                    }

                    lvEmail.Focus();
                    index = 0;
                }
                else if (lvEmail.Focused)
                {
                    tbSuche.Select();
                }
            }
            else if (keyData == Keys.F3)
            {
                tbSuche.Select();
            }
            else if (keyData == Keys.Up && lvEmail.SelectedIndices.Count > 0)
            {
                // Moves from the first selected row up one; on the top row the key is swallowed.
                index = lvEmail.SelectedIndices[0];
                index--;
                if (index < 0)
                {
                    return true;
                }

                // Marks the row above as selected, then the base handler still sees the key.
                lvEmail.Items[index].Selected = true;
            }
            else if (keyData == Keys.Down && lvEmail.SelectedIndices.Count > 0)
            {
                index = lvEmail.SelectedIndices[0];
                // On the last row the Down key is swallowed, so the selection can't leave the
                // list.
                if (index >= lvEmail.VirtuelleItems.Count - 1)
                {
                    return true;
                }

                lvEmail.SelectedIndices.Add(index);
            }
            else if (keyData == Keys.Return || keyData == Keys.F2)
            {
                // Enter and F2 act like the OK button, including its no-selection message.
                buOK_Click(this, new EventArgs());
            }
            else if (keyData == Keys.Escape)
            {
                // Escape closes as canceled, like the Abbrechen button.
                DialogResult = DialogResult.Cancel;
                Close();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
