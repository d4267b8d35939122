using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Daten;
using FormularModul;
using FormularModul.CRXI_R2;
using MapiSupport.SmtpMail;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Daten.Basis.Formulare
{
    /// <summary>
    /// Verweise der Formular-Schicht auf die Oberfläche (Vorschaufenster, Druck- und Sync-Dialoge).
    /// Die Oberfläche setzt beim Start ihre Umsetzung (Forms.Basis.Formulare.VerweisManager) in <see cref="Instanz"/>.
    /// </summary>
    public abstract class VerweisManager
    {
        public static VerweisManager Instanz { get; set; }

        public abstract IPreviewForm LadeFormularAnsicht2();

        public abstract IPreviewForm LadeFormularAnsicht2(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, Int32 Variante, ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader, Boolean KomplettesDataset, Boolean BDirect, Boolean Wawischnelldruck, ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen, string CSVAktSprache, string CSVAltSprache, params SubreportDataSource[] Parms);

        /// <summary>Seitenbereich und Exemplare für den Druck abfragen; false bei Abbruch.</summary>
        public abstract Boolean ShowFormularDruckKernel(PRINTER_PARAMS2 PP, Int32 MaxSeite, Int32 AktSeite, Boolean Fax);

        /// <summary>Wie <see cref="ShowFormularDruckKernel"/>, beim Fax zusätzlich mit der Faxnummer aus dem Mail-Kopf.</summary>
        public abstract Boolean ShowFormularDruckKernelBase(ZephirMailMessage EmailHeader, PRINTER_PARAMS2 PP, Int32 MaxSeite, Int32 AktSeite, Boolean Fax);

        public abstract MessageResult<string> ShowSyncProgressForm(Int32 Modus, String Dateiname);

        /// <summary>Hinweis, dass für die Ziel- (und Mandanten-)Sprache kein Formular gefunden wurde.</summary>
        public abstract void ShowZephirCustomButtonDlg(Boolean Alle);
    }
}
