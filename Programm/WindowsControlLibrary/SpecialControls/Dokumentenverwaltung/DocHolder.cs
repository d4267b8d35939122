using System;
using System.Windows.Forms;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary;
using Daten;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>
    /// Klasse für Objekt das Dokumente zur Anzeige bereithält.
    /// </summary>
    internal class DocHolder
    {
        private System.Windows.Forms.Control dokControl;
        private string tablename;

        /// <summary>
        /// Konstruktor der Klasse DocHolder.
        /// </summary>
        /// <param name="DocControl">Ein von Control abgeleitetes Steuerelement welches der Anzeige dient</param>
        /// <param name="TableName">Der Datenbanktabellenname in welchem die Dateien gespeichert werden.</param>
        /// <param name="Filename">Der tatsächliche Dateiname der Datei.</param>
        /// <param name="DocID">Die ID des Datensatzes, in dem diese Datei gelistet wird</param>
        internal DocHolder(System.Windows.Forms.Control DocControl, String TableName, String Filename, int DocID)
        {
            this.ID = DocID;
            this.dokControl = DocControl;
            // Null becomes an empty string, so FileInfo later fails with an exception instead of
            // this constructor failing.
            this.Filename = Filename == null ? "" : Filename;
            this.tablename = TableName;
        }

        /// <summary>
        /// Gibt das verwendete Control des Containers mit dem Dokumentenobjekt zurück.
        /// </summary>
        internal System.Windows.Forms.Control DocControl
        {
            get
            {
                return dokControl;
            }
            // Only null is accepted; any other value is silently ignored, so the control can be
            // detached but never swapped.
            set
            {
                // Einzige erlaubte Übergabe:
                // Alle Docholder mit DokControl-Value NULL dazu verwenden die Documents selber zu schließen
                if (value == null)
                {
                    this.dokControl = null;
                }            
            }
        }

        /// <summary>
        /// Gibt die ID des Satzes zurück, in welchen das Dokument referenziert sein soll.
        /// </summary>
        internal int ID
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt den Dateinamen des dargestellten Dokumentes zurück.
        /// </summary>
        internal string Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Fügt die Eigenschaften den Dokumententabellen hinzu.
        /// </summary>
        internal void UpdateAndClose()
        {
            // Temp-Datei Updaten:
            try
            {
                // Reads size and timestamps from the file on disk. A missing file throws, and no
                // row is updated.
                System.IO.FileInfo fi = new System.IO.FileInfo(Filename);
                // Updates only the row with this ID. aUser is set to NULL, clearing the value
                // stored in that column.
                DbConnection.Current.UpdateValues(tablename, "ID=" + ID.ToString(), 
                    new Parameter("fpGroesse", fi.Length),
                    new Parameter("dateErstellt", new ZephirDate(fi.CreationTime)),
                    new Parameter("dateGeaendert", new ZephirDate(fi.LastWriteTime)),
                    new Parameter("aUser", System.DBNull.Value)
                    );
            }
            catch (Exception ufe)
            {
                // Errors are passed to VerweisManager as user information rather than rethrown, so
                // callers cannot tell whether the update succeeded.
                VerweisManager.SendeAusnahme(ufe, null, null, null, null, null, false, MessageOutput.Userinfo);
            }
        }
    }
}
