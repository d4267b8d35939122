/*
 * Represents a comment on a task, both as a database record and as a notification entry. A new
 * comment takes its author from the current user and its recipient bitmask from the task status's
 * KommentarBenachrichtigungAn. A loaded comment reads the same data plus task and user names from
 * the joined query in Definition. When UpdateBenachrichtigungenOnSave holds a task, SavePost
 * replaces this comment's rows in kommentarbenachrichtigung with one row per recipient user, and
 * LoadKommentarBenachrichtigungen reads those rows back for the current user. Priority, deadline
 * and sound of the notification come from the task's node.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PersonalModul;
using PIMModul;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace ProjektModul.Aufgaben
{
    public class Aufgabenkommentar : Datensatz, IBenachrichtigung
    {
        public Aufgabenkommentar(Aufgabe Aufgabe) : base(null)
        {
            ErstellerUserID = User.Current.ID;
            // Falls back to the login name when the full name is empty or whitespace;
            // LoadFieldsRaw applies the same rule to the joined user columns.
            ErstellerName = string.IsNullOrWhiteSpace(User.Current.VollName) ? User.Current.Username : User.Current.VollName;
            Erstellt = DateTime.Now;
            // The recipient bitmask is copied as an int, so later edits to the status object do
            // not change it for this comment.
            BenachrichtigungAn = Aufgabe.Status.KommentarBenachrichtigungAn;

            AufgabenID = Aufgabe.ID;
            AufgabenNummer = Aufgabe.Nummer;
            AufgabenBezeichnung = Aufgabe.Bezeichnung;
        }

        public Aufgabenkommentar(int ID, bool Load = true)
            : base(ID, Load, null)
        {
            
        }

        public int? ErstellerUserID { get; private set; }
        public string ErstellerName { get; private set; }
        public DateTime Erstellt { get; private set; }
        public string Text { get; set; }
        public int BenachrichtigungAn { get; set; }

        public int AufgabenID { get; private set; }
        public string AufgabenNummer { get; private set; }
        public string AufgabenBezeichnung { get; private set; }

        /// <summary>
        /// The query joins the task for its number and designation and the user for login and
        /// trimmed full name. LEFT JOINs keep comments whose task or user row is missing, and these
        /// joined columns are read in LoadFieldsRaw but never saved.
        /// </summary>
        public static TableDefinition<Aufgabenkommentar> Definition { get; } = new TableDefinition<Aufgabenkommentar>("aufgabenkommentar", "AufgabenkommentarID", (id, load) => new Aufgabenkommentar(id, load),
            Sprachtools.Translate("Aufgabenkommentar"), "k", 
            " SELECT k.*, a.AufgabenNummer, a.aBezeichnung, u.aUsername, TRIM(CONCAT(u.aVName, ' ', u.aName)) AS UserVorNachname " +
            " FROM aufgabenkommentar k " +
            " LEFT JOIN aufgaben a ON a.AufgabenID = k.AufgabenID " +
            " LEFT JOIN user u ON u.UserID = k.ErstellerUserID "
            );

        /// <summary>
        /// Set this to the task before saving to have SavePost rebuild the notification rows. It is
        /// cleared after that and on load, so only the next save after setting it does the rebuild.
        /// </summary>
        public Aufgabe UpdateBenachrichtigungenOnSave { get; set; }
        private Aufgabe aufgabe;
        /// <summary>
        /// Loads the task by AufgabenID on first access and reuses that instance afterwards.
        /// </summary>
        public Aufgabe Aufgabe => aufgabe ?? (aufgabe = new Aufgabe(AufgabenID));
        public override TableDefinition TableDefinition => Definition;

        Benachrichtigungstyp IBenachrichtigung.Benachrichtigungstyp => Benachrichtigungstyp.Kommentar;
        /// <summary>
        /// Priority, deadline and sound are those of the commented task's node, which loads the
        /// task on first use.
        /// </summary>
        WaWi.Geschäftspartner.TermineControl.Priorität IBenachrichtigung.Priorität => ((IBenachrichtigung)Aufgabe.Node).Priorität;
        DateTime IBenachrichtigung.Termin => ((IBenachrichtigung)Aufgabe.Node).Termin;
        bool IBenachrichtigung.Sound => ((IBenachrichtigung)Aufgabe.Node).Sound;
        string IBenachrichtigung.Titel => Sprachtools.Translate("Kommentiert von {0}", ErstellerName + ", " + Format.Date((DateTime?)Erstellt, true));
                
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            ErstellerUserID = rd.GetNullableInt("ErstellerUserID");
            ErstellerName = string.IsNullOrWhiteSpace(rd.GetString("UserVorNachname")) ? rd.GetString("aUsername") : rd.GetString("UserVorNachname");
            Erstellt = rd.GetDateTime("dtErstellt");
            BenachrichtigungAn = rd.GetInt32("eBenachrichtigungAn");
            Text = rd.GetString("aText");

            AufgabenID = rd.GetInt32("AufgabenID");
            AufgabenNummer = rd.GetString("AufgabenNummer");
            AufgabenBezeichnung = rd.GetString("aBezeichnung");
            // A freshly loaded comment does not rewrite notifications on its next save unless a
            // task is assigned again.
            UpdateBenachrichtigungenOnSave = null;
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Only the stored columns are written; task number, designation and author name come
            // from the joins. A null text is saved as an empty string.
            return new Parameter[]
            {
                new Parameter("ErstellerUserID", ErstellerUserID),
                new Parameter("dtErstellt", Erstellt),
                new Parameter("aText", Text ?? string.Empty),
                new Parameter("AufgabenID", AufgabenID),
                new Parameter("eBenachrichtigungAn", BenachrichtigungAn),
            };
        }

        protected override void SavePost(bool OnlyIfModified)
        {
            base.SavePost(OnlyIfModified);

            var aufgabe = UpdateBenachrichtigungenOnSave;
            if (aufgabe != null)
            {
                // Existing rows for this comment are removed first, so the inserted set replaces
                // them instead of adding to them.
                DbConnection.Current.DeleteMultipleRows("kommentarbenachrichtigung", $"AufgabenkommentarID={ID}");

                // Each recipient is a (table, person ID) pair. The same person can be added by
                // several flags, and Distinct below collapses the duplicates.
                var zielgruppen = new List<(PersonalTable, int)>();

                if (WindowsControlLibrary.Misc.Util.HasFlag(BenachrichtigungAn, Zielgruppe.Verantwortlicher.Bit))
                {
                    zielgruppen.Add((aufgabe.VerantwortlicherLight.Item1, aufgabe.VerantwortlicherLight.Item2));
                }

                // Parent and project recipients are skipped when the task has no parent node or no
                // project element.
                if (WindowsControlLibrary.Misc.Util.HasFlag(BenachrichtigungAn, Zielgruppe.OberaufgabeVerantwortlicher.Bit) && aufgabe.Node.Parent != null)
                {
                    zielgruppen.Add((aufgabe.Node.Parent.Aufgabe.VerantwortlicherLight.Item1, aufgabe.Node.Parent.Aufgabe.VerantwortlicherLight.Item2));
                }

                if (WindowsControlLibrary.Misc.Util.HasFlag(BenachrichtigungAn, Zielgruppe.ProjektVerantwortlicher.Bit) && aufgabe.Node.ProjektElement != null)
                {
                    zielgruppen.Add((aufgabe.Node.ProjektElement.Aufgabe.VerantwortlicherLight.Item1, aufgabe.Node.ProjektElement.Aufgabe.VerantwortlicherLight.Item2));
                }

                // Walks up from the direct parent to the root and adds the responsible person of
                // every ancestor.
                if (WindowsControlLibrary.Misc.Util.HasFlag(BenachrichtigungAn, Zielgruppe.AlleÜbergeordneteVerantwortliche.Bit))
                {
                    var parent = aufgabe.Node.Parent;
                    while (parent != null)
                    {
                        zielgruppen.Add((parent.Aufgabe.VerantwortlicherLight.Item1, parent.Aufgabe.VerantwortlicherLight.Item2));
                        parent = parent.Parent;
                    }
                }

                if (WindowsControlLibrary.Misc.Util.HasFlag(BenachrichtigungAn, Zielgruppe.Ressourcen.Bit))
                {
                    // Resources without a linked person are ignored.
                    zielgruppen.AddRange(aufgabe.Ressourcen.Where(r => r.PersonalLight != null).Select(s => (s.PersonalLight.Value.Item1, s.PersonalLight.Value.Item2)));
                }

                // The current user is removed when they are an employee or temporary worker,
                // matched by person table and PersonID.
                if (User.Current.Benutzertyp == Benutzertyp.Mitarbeiter || User.Current.Benutzertyp == Benutzertyp.Leiharbeiter)
                {
                    zielgruppen.RemoveAll(r => r.Item1 == (User.Current.Benutzertyp == Benutzertyp.Mitarbeiter ? PersonalTable.Mitarbeiter : PersonalTable.Leiharbeiter) && r.Item2 == User.Current.PersonID);
                }

                // No insert runs when nobody is left, so the IN list is never empty.
                if (zielgruppen.Count > 0)
                {
                    // Employees are encoded as positive IDs and all other person tables as
                    // negative IDs, so both share one IN list; for example, employee 12 and
                    // temporary worker 7 give "12,-7". The CASE below gives user rows the same
                    // sign by eTyp, and users of any other type yield 0.
                    var userIdSql = string.Join(",", zielgruppen.Distinct().Select(s => s.Item1 == PersonalTable.Mitarbeiter ? s.Item2 : -s.Item2));

                    DbConnection.Current.nonquery(
                        " INSERT INTO kommentarbenachrichtigung(AufgabenkommentarID, UserID)" +
                        $" SELECT {ID}, UserID" +
                        " FROM user WHERE" +
                        $" CASE eTyp WHEN {Benutzertyp.Mitarbeiter.ID} THEN PersID WHEN {Benutzertyp.Leiharbeiter.ID} THEN -PersID ELSE 0 END" +
                        $" IN ({userIdSql})");
                }

                // Cleared so a further save of the same object does not rebuild the rows again.
                UpdateBenachrichtigungenOnSave = null;
            }
        }

        /// <summary>
        /// Returns the comments that have a notification row for the current user's ID.
        /// </summary>
        public static List<Aufgabenkommentar> LoadKommentarBenachrichtigungen()
        {
            var ids = DbConnection.Current.getSingleColumn_Int32(" SELECT AufgabenkommentarID FROM kommentarbenachrichtigung WHERE UserID = " + User.Current.ID);
            // Returning early avoids building an empty IN () clause.
            if (ids.Count == 0) return new List<Aufgabenkommentar>();

            var result = Definition.Load("WHERE AufgabenkommentarID IN (" + string.Join(",", ids) + ")");
            return result;
        }
    }
}
