/*
 * Supplies the Windows Forms side of the form-handling base class: each override either creates a
 * Formularansicht2 preview or shows a modal dialog and hands its outcome back to the caller. The
 * print dialogs write the chosen page range and copy count into the passed PRINTER_PARAMS2 object,
 * and return false on cancel without touching it. The print dialogs and the notice dialog go
 * through InvokeHelper so that they run on the UI thread and are owned by the main window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using Daten;
using Daten.Basis.Formulare;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FormularModul;
using FormularModul.CRXI_R2;
using FormularModul.SyncPDF;
using MapiSupport.SmtpMail;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Forms.Basis.Formulare
{
    public class VerweisManager : Daten.Basis.Formulare.VerweisManager
    {
        public override IPreviewForm LadeFormularAnsicht2()
        {
            return new Formularansicht2();
        }

        /// <summary>
        /// Forwards every argument unchanged and in the same order to the matching Formularansicht2
        /// constructor.
        /// </summary>
        public override IPreviewForm LadeFormularAnsicht2(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, Int32 Variante, ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader, Boolean KomplettesDataset, Boolean BDirect, Boolean Wawischnelldruck, ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen, string CSVAktSprache, string CSVAltSprache, params SubreportDataSource[] Parms)
        {
            return new Formularansicht2( User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, Parameter, DS, EMHeader, KomplettesDataset, BDirect, Wawischnelldruck, ReportDocumentErzeugt, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, CSVAktSprache, CSVAltSprache, Parms);
        }

        public override Boolean ShowFormularDruckKernel(PRINTER_PARAMS2 PP, Int32 MaxSeite, Int32 AktSeite, Boolean Fax)
        {
            return WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, () =>
            {
                using (FormularDruck Form = new FormularDruck(1, MaxSeite, AktSeite, MaxSeite, PP.Druckername, PP.Sortieren, PP.Kopien))
                {
                    if (Fax)
                    {
                        Form.Text          = "Faxen".Translate();
                        Form.btOK.Text     = "Faxen".Translate();
                    }

                    if (Form.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK) return false;
                    // A range of 0 to 0 marks all pages. Otherwise the selected bounds are copied,
                    // so choosing pages 2 to 4 gives SeiteAnfang 2 and SeiteEnde 4.
                    if (Form.allPages)
                    {
                        PP.SeiteAnfang = 0;
                        PP.SeiteEnde   = 0;
                    }
                    else
                    {
                        PP.SeiteAnfang = Form.firstPageSel;
                        PP.SeiteEnde   = Form.lastPageSel;
                    }

                    PP.Kopien = Form.copies;
                }

                return true;
            }, true);
        }

        /// <summary>
        /// Differs from ShowFormularDruckKernel by also setting PP.AlleSeiten. For fax it shows a
        /// fax number field prefilled from the mail header and writes the edited number back.
        /// </summary>
        public override Boolean ShowFormularDruckKernelBase(ZephirMailMessage EmailHeader, PRINTER_PARAMS2 PP, Int32 MaxSeite, Int32 AktSeite, Boolean Fax)
        {
            return WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, () =>
            {
                using (FormularDruck Form = new FormularDruck(1, MaxSeite, AktSeite, MaxSeite, PP.Druckername, PP.Sortieren, PP.Kopien))
                {
                    if (Fax)
                    {
                        String Titel = "Faxen".Translate();
                        Form.Text = Titel;
                        Form.btOK.Text = Titel;
                        Form.ShowFaxnummer();
                        // For fax, the copies field cannot be set above 1.
                        Form.nudExemplare.Maximum = 1;
                        if (EmailHeader != null && EmailHeader.Fax != null) Form.Faxnummer = EmailHeader.Fax;
                    }

                    if (Form.ShowDialog(MainWindowHelper.MainWindow) != DialogResult.OK) return false;
                    // The edited fax number is copied back only after OK, so a cancelled dialog
                    // leaves EmailHeader.Fax unchanged.
                    if (Fax && EmailHeader != null) EmailHeader.Fax = Form.Faxnummer;
                    if (Form.allPages)
                    {
                        PP.SeiteEnde   = 0;
                        PP.SeiteAnfang = 0;
                        PP.AlleSeiten = true;
                    }
                    else
                    {
                        PP.SeiteEnde   = Form.lastPageSel;
                        PP.SeiteAnfang = Form.firstPageSel;
                        PP.AlleSeiten  = false;
                    }

                    PP.Kopien = Form.copies;
                }

                return true;
            }, true);
        }

        public override MessageResult<string> ShowSyncProgressForm(Int32 Modus, String Dateiname)
        {
            using (SyncProgressForm Form = new SyncProgressForm())
            {
                // Modus arrives as an integer and is cast directly to SyncModus before the dialog
                // opens.
                Form.Modus    = (SyncModus)Modus;
                Form.Filename = Dateiname;
                // The result pairs the dialog outcome, converted by ZuNachrichtOption, with the
                // form's SyncError text.
                return new MessageResult<string>(Form.ShowDialog(MainWindowHelper.MainParent).ZuNachrichtOption(), Form.SyncError);
            }
        }

        public override void ShowZephirCustomButtonDlg(Boolean Alle)
        {
            String meldung = "";
            // Alle selects the wording: false means the client-language forms are loaded as a
            // fallback, and true means every available form is loaded.
            if (Alle == false) meldung = "Für die Zielsprache wurde kein Formular gefunden. Es werden die Formulare der Mandantensprache geladen.".Translate();
            else               meldung = "Für die Ziel- sowie Mandantensprache wurde kein Formular gefunden. Es werden alle verfügbaren Formulare geladen.".Translate();
            WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() =>
            {
                // The checkbox starts out from the user's MeldungDruckbeleganzeige setting.
                using (ZephirCustomButtonDlg Form = new ZephirCustomButtonDlg(false, meldung, Sprachtools.S_Hinweis, MessageBoxButtons.OK, "Dialog nicht mehr anzeigen".Translate(), User.Current.MeldungDruckbeleganzeige))
                {
                    // If that setting already ticks the box, the dialog is not shown. Once the
                    // user ticks it, the setting is stored as true, so later calls skip the
                    // notice.
                    if (Form.IsCheckboxChecked == false)
                    {
                        Form.ShowDialog(MainWindowHelper.MainWindow);
                        if (Form.IsCheckboxChecked == true) User.Current.MeldungDruckbeleganzeige = true;
                    }
                }
            }, true);
        }
    }
}
