using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace PersonalModul.Projektstunden
{

    /// <summary>
    /// Beschreibt eine Projektressource einer person welche zur Bearbeitung einer Aufgabe benötigt wird. 
    /// </summary>
    public class Projektressource : Datensatz
    {

        /// <summary>
        /// Liefert die auf die Ressource gebuchten Projektstunden
        /// </summary>
        public List<Projektstunde> Projektstunden { get; } = new List<Projektstunde>();

        /// <summary>
        /// Liefert die Tabellendefinition der Datenbanktabelle auf welche die Datensatz-Klasse verweist.
        /// </summary>
        public override TableDefinition TableDefinition { get; } = new TableDefinition("Projektressourcen", "ProjektRessourcenID", Sprachtools.Translate("Ressource"), TableAlias: "r",
            SelectFromJoin: "SELECT r.*, a.AufgabenNummer, a.Bezeichnung as AufgabenBezeichnung,TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS PersonalName"
            + " FROM projektRessourcen r "
            + "LEFT JOIN personal p ON r.PersID=p.PersID  " + "LEFT JOIN Leiharbeiter l ON r.LeihArbID=l.LeihArbID  "
            + "JOIN aufgaben a ON a.AufgabenID = r.AufgabenID");

        /// <summary>
        /// Erstellt eine neue Instanz von Projektressource. 
        /// Es wird die Id und die Eigenschaften des übergebenen DataReaders verwendet (Aus der Datenbank).
        /// </summary>
        /// <param name="RD">Der DataReader aus der Datenbank.</param>
        internal Projektressource(IDataReaderEx RD) : base(RD, RD.GetInt32("ProjektRessourcenID")) { }

        /// <summary>
        /// Erstellt eine neue Instanz von Projektressource mit Angabe der zugrunde liegenden Aufgabe und des Personals.
        /// Es wird eine neue Id generiert.
        /// </summary>
        /// <param name="Aufgabe">Die Aufgabe</param>
        /// <param name="Personal">Das Personal</param>
        public Projektressource(IAufgabe Aufgabe, PersonalBase Personal) : base(null)
        {
            // Aufgabe may be null; Change then builds a split-off resource this way and fills in
            // the task afterwards in its initialiser.
            AufgabenID = Aufgabe?.ID;
            AufgabenNummer = Aufgabe?.Nummer;
            AufgabenBezeichnung = Aufgabe?.Bezeichnung;
            this.Personal = Personal;
        }

        /// <summary>
        /// Die PersonalID und die Tabelle für die Ressource Person
        /// </summary>
        public (PersonalTable PersonalTable, int PersonalID, string PersonalName)? PersonalLight { get; private set; }

        /// <summary>
        /// Liefert oder legt das Personal fest welches für das Projekt benötigt wird.
        /// </summary>
        public PersonalBase Personal
        {
            // The full person record is loaded lazily from PersonalLight on first access and then
            // cached; LoadFieldsRaw and Change clear the cache when the assignment changes.
            get => personal ??= PersonalLight is { } personalLight ? PersonalModul.Person.PersonalHelper.Laden(personalLight.PersonalTable, personalLight.PersonalID) : null;
            private set
            {
                personal = value;
                // PersonalLight is kept in step with the person, so saving and the duplicate check
                // only need the table, the ID and the name.
                PersonalLight = personal is null ? null : (personal.PersonalTable, personal.ID, personal.VollName);
            }
        }
        private PersonalBase personal;

        /// <summary>
        /// Liefert die bisher gebuchten Ist-Stunden
        /// </summary>
        public decimal IstStunden => Projektstunden.Sum(s => s.IstStunden);

        /// <summary>
        /// Liefert die für die Ressource in diesem Projekt geplanten Stunden.
        /// </summary>
        public decimal SollStunden
        {
            get => sollstunden; set
            {
                // Zero planned hours are allowed, unlike booked hours, which must be greater than
                // zero.
                if (value < 0) { throw new ArgumentException(Sprachtools.Translate("Sollstunden dürfen nicht negativ sein.")); }
                sollstunden = value;
            }
        }
        private decimal sollstunden;


        public int?    AufgabenID { get; private set; }
        public string AufgabenNummer { get; private set; }
        public string AufgabenBezeichnung { get; private set; }

        /// <summary>
        /// Liefert die SQL-Parameter mit denen die Daten des Datensatz an die DatabaseDataCollection übergeben werden.
        /// </summary>
        /// <returns>Ein Array mit SQL-Parametern</returns>
        protected override Parameter[] GetSaveParameter()
        {
            // SavePrä checks AufgabenID and PersonalLight before this runs, so the null-forgiving
            // accesses rely on that order.
            return [
                new Parameter("fpSollstunden", SollStunden),
                new Parameter("AufgabenID", AufgabenID!.Value),
                new Parameter("PersID"   , PersonalLight!.Value.PersonalTable == PersonalTable.Mitarbeiter   ? PersonalLight!.Value.PersonalID : null),
                new Parameter("LeihArbID", PersonalLight!.Value.PersonalTable == PersonalTable.Leiharbeiter ? PersonalLight!.Value.PersonalID : null)
                ];
        }
        /// <summary>
        /// Lädt die Felder des Datensatzes aus dem DataReader. Diese Methode wird vom Konstruktor aufgerufen.
        /// </summary>
        /// <param name="RD">Der DataReader aus der Datenbank.</param>
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            SollStunden = RD.GetDecimal("fpSollstunden");

            AufgabenID = RD.GetInt32("AufgabenID");
            // PersID takes precedence: LeihArbID is read only when PersID is null, and a row with
            // neither gets no person.
            PersonalLight = RD.IsDBNull("PersID") ? RD.IsDBNull("LeihArbID") ? null : (PersonalTable.Leiharbeiter, RD.GetInt32("LeihArbID"), RD.GetString("PersonalName")) : (PersonalTable.Mitarbeiter, RD.GetInt32("PersID"), RD.GetString("PersonalName"));
            AufgabenNummer = RD.GetString("AufgabenNummer");
            AufgabenBezeichnung = RD.GetString("AufgabenBezeichnung");
            // The cached person is dropped so the getter reloads it to match the PersonalLight
            // just read.
            personal = null;
        }

        protected override void SavePrä(bool OnlyIfModified)
        {
            if (AufgabenID == null) { throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Ressource muss einer Aufgabe zugeordnet werden.")); }
            if (PersonalLight == null) { throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Ressource muss einer Person zugeordnet werden.")); }
        }

        /// <summary>
        /// Ändert das Personal, die Aufgabe und/oder die Sollstunden der Ressource.
        /// Ist das Personal der Aufgabe bereits zugeordnet, wird eine Ausnahme ausgelöst. Sind bereits Ist-Stunden gebucht,
        /// kann stattdessen eine neue Ressource mit den verbleibenden Soll-Stunden abgespalten werden.
        /// </summary>
        /// <param name="AbgespalteneRessource">Die abgespaltene neue Projektressource oder null, wenn keine abgespalten wurde.</param>
        /// <param name="NeuesPersonal">Das neue Personal. Ohne Angabe bleibt das bisherige Personal bestehen.</param>
        /// <param name="NeueAufgabe">Die neue Aufgabe. Ohne Angabe bleibt die bisherige Aufgabe bestehen.</param>
        /// <param name="NeueSollstunden">Die neuen Sollstunden. Ohne Angabe bleiben die bisherigen Sollstunden bestehen.</param>
        /// <param name="AllAufgabenPersonalIDs">Die Zuordnungen von Aufgaben und Personal, gegen die auf Doubletten geprüft wird. Ohne Angabe wird in der Datenbank geprüft.</param>
        /// <returns>Gibt zurück ob die Änderung tatsächlich durchgeführt wurde.</returns>
        public bool Change(out Projektressource AbgespalteneRessource, (PersonalTable PersonalTable, int PersonalID, string PersonalName)? NeuesPersonal = null, IAufgabe NeueAufgabe = null, decimal? NeueSollstunden = null, List<(int, PersonalTable, int)> AllAufgabenPersonalIDs = null)
        {
            // Each value can come from either the current state or the arguments; at least one
            // source must exist for both person and task.
            if (!PersonalLight.HasValue &&  !NeuesPersonal.HasValue) { throw new ArgumentException("Kein Personal angegeben"); }
            if (!AufgabenID.HasValue    && NeueAufgabe == null      ) { throw new ArgumentException("Keine Aufgabe angegeben"); }

            AbgespalteneRessource = null;

            // Passing the same person or task as the current one does not count as a change.
            bool personalChanged   = NeuesPersonal.HasValue && PersonalLight != NeuesPersonal;
            bool aufgabenChanged   = NeueAufgabe         != null && AufgabenID != NeueAufgabe.ID;

            int doublettenCount;
              // In the list check, the resource's own current pairing is left out so it does not
              // count as its own duplicate; in the database check, its ID is left out instead.
              if (AllAufgabenPersonalIDs != null) { doublettenCount = AllAufgabenPersonalIDs.Where(w => w.Item1 == (NeueAufgabe?.ID ?? AufgabenID) && w.Item2 == (NeuesPersonal ?? PersonalLight ?? null).Value.PersonalTable && w.Item3 == (NeuesPersonal ?? PersonalLight ?? null).Value.PersonalID && !(w.Item1 == AufgabenID && w.Item2 == PersonalLight?.PersonalTable && w.Item3 == PersonalLight?.PersonalID)).Count(); }
              else                               { doublettenCount = DbTools.ToNullableInt(DbConnection.Current.getScalar(" SELECT COUNT(*) FROM projektressourcen WHERE " + ((NeuesPersonal??PersonalLight??null).Value.PersonalTable == PersonalTable.Mitarbeiter ? "PersID=" : "LeihArbID=") + (NeuesPersonal ?? PersonalLight ?? null).Value.PersonalID + " AND AufgabenID = " + (NeueAufgabe?.ID ?? AufgabenID) + " AND ProjektRessourcenID != " + ID)).GetValueOrDefault();}
            // This check runs even when only the planned hours change, so an existing duplicate
            // also blocks that.
            if (doublettenCount > 0) { throw new Exception(Sprachtools.Translate("Das Personal ist bereits der Aufgabe zugeordnet.")); }

            // Booking beyond the plan is clamped to zero. Example: 10 planned, 12 booked gives 0;
            // 40 planned, 15 booked gives 25.
            decimal verbleibendeStunden = Math.Max(0, (NeueSollstunden ?? SollStunden) - IstStunden);
            bool    neuRessource        = false;

            // The user is asked only when a saved resource with booked hours changes person or
            // task; new resources are changed in place.
            if (!IsNew && (personalChanged || aufgabenChanged) && IstStunden > 0)
            {
                var option = Daten.VerweisManager
                            .SendMessage(Sprachtools.Translate("Möchten Sie die bestehenden {0} Ist-Stunden beibehalten und eine neue Projektressource lediglich mit den verbleibenden {1} Soll-Stunden generieren?\n\nAnsonsten werden die Ist-Stunden ebenfalls auf die geänderte Aufgabe bzw. Personal umgeschrieben.", IstStunden.ToString("n2"), verbleibendeStunden.ToString("n2")),
                                         null, Daten.MessageType.Question, Daten.MessageOptions.YesNoCancel);
                // Cancel leaves everything as it was and returns false before SetModified.
                if (option == Daten.MessageOption.Cancel) { return false; }
                neuRessource = option == Daten.MessageOption.Yes;
            }

            SetModified();

            if (neuRessource)
            {
                // The split-off resource gets the new pairing and the remaining hours; this one
                // keeps the old pairing and its booked hours.
                AbgespalteneRessource = new Projektressource(null, null)
                {
                    AufgabenID        = NeueAufgabe?.ID ?? AufgabenID,
                    AufgabenNummer    = NeueAufgabe?.Nummer ?? AufgabenNummer,
                    AufgabenBezeichnung = NeueAufgabe?.Bezeichnung ?? AufgabenBezeichnung,
                    PersonalLight       = NeuesPersonal ?? PersonalLight,
                    SollStunden       = verbleibendeStunden
                };
                // Example: 40 planned, 15 booked gives 25 remaining; this resource keeps 15 and
                // the split-off one gets 25. With hours over plan, 0 is split off and this one
                // stays unchanged.
                SollStunden = Math.Min(SollStunden, IstStunden);
            }
            else
            {
                // Setting the person's cache to null forces the getter to reload the person for
                // the new PersonalLight.
                if (personalChanged) { PersonalLight = NeuesPersonal; personal = null;     };
                if (aufgabenChanged) { AufgabenID = NeueAufgabe.ID; AufgabenNummer = NeueAufgabe.Nummer; AufgabenBezeichnung = NeueAufgabe.Bezeichnung; }
                SollStunden = NeueSollstunden ?? SollStunden;
            }

            return true;
        }

        /// <summary>
        /// Lädt die Ressourcen der Personen aus der Datenbank.
        /// </summary>
        /// <param name="AufgabenIDs">Die Aufgaben für die die Ressourcen geladen werden sollen. Werden Aufgaben angegeben, werden nur Ressourcen dieser Aufgaben geladen.</param>
        /// <param name="MitarbeiterID">Die ID des Mitarbeiters für den die Ressourcen geladen werden sollen.</param>
        /// <param name="LeiharbeiterID">Die ID des Leiharbeiters für den die Ressourcen geladen werden sollen.</param>
        /// <param name="ProjektressourceID">Die ID der Ressource die geladen werden soll.</param>
        /// <returns>Die geladenen Ressourcen mit ihren Projektstunden.</returns>
        public static List<Projektressource> Load(IEnumerable<int> AufgabenIDs = null, int? MitarbeiterID = null, int? LeiharbeiterID = null, int? ProjektressourceID = null)
        {
            List<Projektressource> ressourceList = new List<Projektressource>();

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(" SELECT pr.*, a.AufgabenNummer, a.aBezeichnung AS AufgabenBezeichnung,TRIM(CONCAT(IFNULL(p.aVName,l.aVName), ' ', IFNULL(p.aName,l.aName))) AS PersonalName"
                           + " FROM projektRessourcen pr"
                           + " LEFT JOIN personal p ON pr.PersID=p.PersID "
                           + " LEFT JOIN Leiharbeiter l ON pr.LeihArbID=l.LeihArbID "
                           + " LEFT JOIN aufgaben a ON a.AufgabenID = pr.AufgabenID"
                           + " WHERE 1=1"
                           + ((AufgabenIDs?.Count() ?? 0) > 0 ? " AND a.AufgabenID IN (" + string.Join(",", AufgabenIDs) + ")" : "")
                           + (MitarbeiterID.HasValue         ? $@" AND pr.persID={MitarbeiterID}"                : "")
                           + (LeiharbeiterID.HasValue        ? $@" AND pr.leihArbID={LeiharbeiterID}"            : "")
                           + (ProjektressourceID.HasValue    ? $@" AND pr.ProjektRessourcenID={ProjektressourceID}" : ""))) {
                while (rd.Read())
                {
                    ressourceList.Add(new Projektressource(rd));
                }
            }

            // The hours query is skipped when there are no resources, since an empty IN list would
            // not be valid SQL.
            if (ressourceList.Count > 0)
            {
                using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx($@" SELECT * FROM projektstunden WHERE ProjektRessourcenID IN ({string.Join(",", ressourceList.Select(s => s.ID))})"))
                {
                    while (RD.Read())
                    {
                        int ressourceID = RD.GetInt32("ProjektRessourcenID");
                        Projektressource ressource = ressourceList.FirstOrDefault(w => w.ID == ressourceID);
                        // Hours whose resource is not in the list are skipped; the constructor
                        // attaches the rest to their resource.
                        if (ressource != null) { new Projektstunde(ressource, RD); }
                    }
                }
            }

            return ressourceList;
        }

    }

}
