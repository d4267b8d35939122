/*
 * Holds per-user settings for the project plan board, stored as one row of table
 * projektplanEinstellungen keyed by UserID. The constructor picks one of three paths. A null user
 * gets in-memory defaults that are never written. A user without a row gets defaults that are
 * inserted at once. A user with a row is read through Load, which ends in LoadFieldsRaw.
 * GetSaveParameter and LoadFieldsRaw describe the same column layout in both directions, so a
 * column added to one must also be added to the other.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PersonalModul;
using ProjektModul;
using ProjektModul.Aufgaben;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;

namespace Daten.Mgmt.Projekt
{
    public class ProjektplanEinstellungen : Datensatz, IPlantafelEinstellungen
    {
        private bool standardeinstellungen = false;


        public int TageZurück { get; set; } = 30;
        public int TageVor { get; set; } = 100;
        public bool SucheBeimStart { get; set; } = true;
        public int BreitePixelPerDay { get; set; } = Zeitanzeigemodus.Tag_klein.MinPixelPerDay;


        public override TableDefinition TableDefinition { get; } = new TableDefinition("projektplanEinstellungen", "UserID", Sprachtools.Translate("Projektplan-Einstellungen"), null, null);


        public ProjektplanEinstellungen(int? UserID) : base(null)
        {
            // A null user ID becomes ID -3 and marks the instance as standard settings; these are
            // never inserted, and Save skips them.
            base.ID = UserID.GetValueOrDefault(-3);
            standardeinstellungen = UserID == null;

            // The || short-circuits, so standard settings never query the database; for a real
            // user a row count of zero selects the default path.
            if (standardeinstellungen || DbTools.ToNullsafeInt(DbConnection.Current.getScalar($"SELECT COUNT(*) FROM projektplanEinstellungen WHERE UserID = {base.ID}", new Parameter[] { }), 0) == 0) {
                //Neue / Standardeinstellungen werden gesetzt, falls diese nicht geladen werden können.

                ZeilenDimension = PlantafelDimension.ProjektplanAufgabe;
                // Takes the bit field that EnumWrapper builds for AnsichtFilterung and clears the
                // Aufgaben bit, so that bit is off in new settings.
                AnsichtFilterung = EnumWrapper.GetBitfeld<Daten.Mgmt.Projekt.AnsichtFilterung>() & ~Daten.Mgmt.Projekt.AnsichtFilterung.Aufgaben.Bit;
                // Every status ID currently in the status cache is put into the set.
                AufgabenStatusFilterung = Aufgabenstatus.Cache.LoadAll().Select(s => s.ID).ToHashSet();
                AufgabenPrioritätFilterung = EnumWrapper.GetBitfeld<AufgabenPriorität>();
                PersonalartFilterung = EnumWrapper.GetBitfeld<PersonalArt>();
                MeldungTypFilterung = 0;
                MeldungPrioritätFilterung = EnumWrapper.GetBitfeld<WindowsControlLibrary.BaseControls.PlantafelControl.MeldungPriorität>();
                // The day window comes from MarketingEinrichtung here, replacing the 30 and 100
                // property initializers.
                TageZurück = ProjektModul.MarketingEinrichtung.GetEinrichtung().ProjektplanTageZurück;
                TageVor = ProjektModul.MarketingEinrichtung.GetEinrichtung().ProjektplanTageVor;

                if (!standardeinstellungen) {
                    // Inserted right away, so the next construction for this user finds the row
                    // and takes the Load path.
                    DbConnection.Current.InsertValues("projektplanEinstellungen", GetSaveParameter());
                }
            }
            else {
                Load();
            }
        }


        public PlantafelDimension ZeilenDimension { get; set; }
        public int AnsichtFilterung { get; set; }
        public int AufgabenPrioritätFilterung { get; set; }
        public int PersonalartFilterung { get; set; }
        public HashSet<int> AufgabenStatusFilterung { get; set; }
        public string ZeilenTextFilter { get; set; }
        public Kategorie KategorieFilter { get; set; }
        public int? OberaufgabeIDFilter { get; set; }
        public (PersonalTable, int)? VerantwortlichFilter { get; set; }
        public (PersonalTable, int)? RessourceFilter { get; set; }

        public int MeldungPrioritätFilterung { get; set; }
        public int MeldungTypFilterung { get; set; }


        protected override Parameter[] GetSaveParameter()
        {
            int Optionen = 0;
            // SucheBeimStart is stored as bit 0x02 of eOptionen; no other bit is set here.
            Optionen |= (SucheBeimStart) ? 0x02 : 0;

            // Each person filter is split over two nullable columns by its table. For example,
            // (Leiharbeiter, 7) writes null to VerantwortlichMitarbeiterID and 7 to
            // VerantwortlichLeiharbeiterID, and a null filter writes null to both. The status set
            // is joined with '|', so {1, 3} becomes "1|3".
            return new[]
            {
                new Parameter("UserID", ID),
                new Parameter("eOptionen", Optionen),
                new Parameter("TageVor", TageVor),
                new Parameter("TageZurueck", TageZurück),
                new Parameter("eZeilenDimension", ZeilenDimension),
                new Parameter("AnsichtBreite", BreitePixelPerDay),
                new Parameter("KategorieID", KategorieFilter),
                new Parameter("UeberaufgabeIDFilter", OberaufgabeIDFilter),
                new Parameter("VerantwortlichMitarbeiterID", (VerantwortlichFilter?.Item1 == PersonalTable.Mitarbeiter) ? VerantwortlichFilter?.Item2 : null),
                new Parameter("VerantwortlichLeiharbeiterID", (VerantwortlichFilter?.Item1 == PersonalTable.Leiharbeiter) ? VerantwortlichFilter?.Item2 : null),
                new Parameter("RessourceMitarbeiterID", (RessourceFilter?.Item1 == PersonalTable.Mitarbeiter) ? RessourceFilter?.Item2 : null),
                new Parameter("RessourceLeiharbeiterID", (RessourceFilter?.Item1 == PersonalTable.Leiharbeiter) ? RessourceFilter?.Item2 : null),
                new Parameter("eAnsichtFilterung", AnsichtFilterung),
                new Parameter("eAufgabenPrioritaetFilterung", AufgabenPrioritätFilterung),
                new Parameter("AufgabenStatusFilterung", string.Join("|", AufgabenStatusFilterung)),
                new Parameter("ePersonalartFilterung", PersonalartFilterung),
                new Parameter("eMeldungPrioritaetFilterung", MeldungPrioritätFilterung),
                new Parameter("eMeldungTypFilterung", MeldungTypFilterung)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            int Optionen = RD.GetInt32("eOptionen");

            TageVor = RD.GetInt32("TageVor");
            TageZurück = RD.GetInt32("TageZurueck");
            SucheBeimStart = true;

            // eZeilenDimension is read as a byte and mapped back to the dimension by its ID.
            ZeilenDimension = EnumWrapper.GetByID<PlantafelDimension>(RD.GetByte("eZeilenDimension"));

            BreitePixelPerDay = RD.GetInt32("AnsichtBreite");

            KategorieFilter = RD.IsDBNull("KategorieID") ? null : new Kategorie(RD.GetInt32("KategorieID"));
            OberaufgabeIDFilter = RD.GetNullableInt("UeberaufgabeIDFilter");
            // Reverses the two-column encoding. Both columns null gives no filter, and a null
            // Leiharbeiter column gives a Mitarbeiter filter. Otherwise the Leiharbeiter column is
            // used, even if the Mitarbeiter column also holds a value.
            VerantwortlichFilter = (RD.IsDBNull("VerantwortlichMitarbeiterID") && RD.IsDBNull("VerantwortlichLeiharbeiterID")) ? null : ((RD.IsDBNull("VerantwortlichLeiharbeiterID")) ? (PersonalTable.Mitarbeiter, RD.GetInt32("VerantwortlichMitarbeiterID")) : (PersonalTable.Leiharbeiter, RD.GetInt32("VerantwortlichLeiharbeiterID")));
            RessourceFilter = (RD.IsDBNull("RessourceMitarbeiterID") && RD.IsDBNull("RessourceLeiharbeiterID")) ? null : ((RD.IsDBNull("RessourceLeiharbeiterID")) ? (PersonalTable.Mitarbeiter, RD.GetInt32("RessourceMitarbeiterID")) : (PersonalTable.Leiharbeiter, RD.GetInt32("RessourceLeiharbeiterID")));
            AnsichtFilterung = RD.GetInt32("eAnsichtFilterung");
            AufgabenPrioritätFilterung = RD.GetInt32("eAufgabenPrioritaetFilterung");
            // Splits a stored "1|3" back into {1, 3}; any piece that is not an integer becomes -1,
            // and duplicate values collapse in the set.
            AufgabenStatusFilterung = RD.GetString("AufgabenStatusFilterung").Split('|').Select(s => int.TryParse(s, out int r) ? r : -1).ToHashSet();
            PersonalartFilterung = RD.GetInt32("ePersonalartFilterung");
            MeldungPrioritätFilterung = RD.GetInt32("eMeldungPrioritaetFilterung");
            MeldungTypFilterung = RD.GetInt32("eMeldungTypFilterung");
        }


        public override void Save()
        {
            // Standard settings were never inserted, so saving them does nothing.
            if (standardeinstellungen) return;
            base.Save();
        }
    }
}
