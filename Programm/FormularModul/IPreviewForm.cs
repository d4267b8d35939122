/*
 * Describes what a report preview window offers. Callers set data, mail, archive and document
 * links through the settable properties. They then fill the window with one of the three Laden
 * overloads and show it either modelessly or as a dialog. The two events let other code follow the
 * window from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Daten.Basis.Dms;
using MapiSupport.SmtpMail;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;

namespace FormularModul
{
    /// <summary>
    /// Contract for report preview windows, which are filled through one of the Laden overloads.
    /// </summary>
    public interface IPreviewForm : INativeForm
    {

        System.Data.DataSet DataSet { get; set; }
                
        EMailAdresse EMailAbsender { get; set; }
        
        EMailAdresse EMailEmpfänger { get; set; }

        ZephirMailMessage MailMessage { get; set; }

        IToolbarBase ToolbarBase { get; }

        System.Collections.Generic.List<int> VorgängerbelegIds { get; set; }
        System.Collections.Generic.List<int> FolgebelegIds { get; set; }

        BelegTyp UrsprungsBelegtyp { get; set; }
        DmsOrdnerEnum DmsOrdner { get; set; }

        WindowsControlLibrary.Interfaces.IEcoDmsDokument EcoDmsDokument { get; set; }


        /// <summary>
        /// Ausgedruckt and Schnelldruck have only getters here, so code holding this interface can
        /// read them but not change them.
        /// </summary>
        bool Ausgedruckt { get; }

        bool DatenbankAnmeldung { get; set; }

        bool EmailModalÖffnen { get; set; }

        bool IsEmail { get; set; }

        bool KomplettesDataSet { get; set; }

        bool NurAnsichtMöglich { get; set; }

        bool Schnelldruck { get; }

        bool TempdateienLöschen { get; set; }

        int FormularID { get; set; }

        int UrsprungsbelegID { get; set; }

        string Caption { get; set; }

        string Parameter { get; set; }

        void Dispose();

        bool ExportToDisk( ExportFormatType FormatType, string FileName );
        
        /// <summary>
        /// This overload and the next one take the same values in a different order; the next one
        /// also takes a SelectedIndex and moves DocParams forward.
        /// </summary>
        void Laden(ModulNummer modulnummer,
            Formularmasken.Maske MaskeID,
            Formularmasken.SubMaske SubMaskeID,
            int Variante, System.Collections.Generic.List<int> Orte, int SprachID,
            int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen, ArrayList DocParams);

        /// <summary>
        /// Because the argument lists differ in order as well as in length, a call that passes the
        /// arguments in the other overload's order will not compile.
        /// </summary>
        void Laden(
            ModulNummer modulnummer,
            Formularmasken.Maske MaskeID,
            Formularmasken.SubMaske SubMaskeID,
            int Variante,
            ArrayList DocParams, List<int> Orte, int SprachID, int SelectedIndex, int FormularID,
            bool EmailModalÖffnen, bool TempdateienLöschen);
        
        /// <summary>
        /// This overload also takes a dataset, a mail header, subreport sources and a callback that
        /// is raised once the report document has been created.
        /// </summary>
        void Laden(
            User user, ModulNummer ModulID,
            Formularmasken.Maske MaskeID,
            Formularmasken.SubMaske SubMaskeID,
            int Variante, ArrayList DocParams, DataSet ds, ZephirMailMessage EMHeader,
            bool komplettesDataset, ReportDocumentErzeugtHandler reportDocumentErzeugt,
            System.Collections.Generic.List<int> Orte, int SprachID,
            int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen,
            params SubreportDataSource[] parms);

        void Show();

        DialogResult ShowDialog();
        DialogResult ShowDialog(object owner);

        void Faxen();

        event EventHandler PreviewClosed;

        /// <summary>
        /// This event uses the same delegate type as the callback passed to the third Laden
        /// overload, so one handler method can serve for either.
        /// </summary>
        event ReportDocumentErzeugtHandler ReportDocumentErzeugt;

    } // FormularModul.Preview Interface
}
