/*
 * Stores machine reports as an absence kind (Abwesenheit) for machine resources, using the
 * maschinenmeldung table through the base record's load and save hooks. A report has a start, an
 * optional end (it is open while the end is null), a type, a remark and an editing person. The
 * static Load overloads start from one SQL query that returns a resource's reports ordered by
 * start. They then filter by type or date range in memory. SaveNewMeldung and UpdateMeldung use
 * those filters to refuse overlapping maintenance or repair reports before writing, and
 * AktuelleMeldungAbschließen ends the running report at the current database time.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using Mgmt.EinsatzPlanung;
using PPS.Enumerations;
using static WindowsControlLibrary.Globalization.Sprachtools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;

namespace PPS.Ressourcen.Meldungen
{
    public class Maschinenmeldung : Abwesenheit
    {
        /// <summary>
        /// Binds the class to the maschinenmeldung table with key column MeldungsID; the factory
        /// lambda lets Definition.Load create each row's object through the (ID, Load) constructor.
        /// </summary>
        public static TableDefinition<Maschinenmeldung> Definition { get; } = new TableDefinition<Maschinenmeldung>("maschinenmeldung", "MeldungsID", (id, load) => new Maschinenmeldung(id, load), Translate("Maschinenmeldung"));

        /// <summary>
        /// Cache for BearbeiterVollname; null means the name has not been read yet.
        /// </summary>
        private string bearbeiterVollname;

        public Maschinenmeldung()
        {
            // New reports default to the current user as editor; SaveNewMeldung overwrites this
            // with its PersID argument.
            BearbeiterID = user.ID;
        }

        /// <summary>
        /// The current user is set only when not loading, so the stored PersID read by
        /// LoadFieldsRaw is kept when loading.
        /// </summary>
        public Maschinenmeldung(int ID, bool Load)
          : base(ID, Load)
        {
            if (!Load) this.BearbeiterID = this.user.ID;
        }

        #region Maschinenmeldung - Felder
        public MaschinenmeldungTyp MaschinenmeldungTyp { get; set; }
        public DateTime Von { get; set; }
        /// <summary>
        /// Null means the report is still open; SaveNewMeldung, GetLastMeldung and
        /// AktuelleMeldungAbschließen treat such entries as running.
        /// </summary>
        public DateTime? Bis { get; set; }
        /// <summary>
        /// Personnel ID, stored in the PersID column and used to look up BearbeiterVollname.
        /// </summary>
        public int BearbeiterID { get; set; }
        /// <summary>
        /// ID of the machine resource the report belongs to; every Load overload filters by it.
        /// </summary>
        public int RessourcenHeaderID { get; set; }
        #endregion

        #region implementierung abstrakte Member
        public override AbwesenheitTyp AbwesenheitTyp => AbwesenheitTyp.Maschinenmeldung;
        public override string ArtBezeichnung => MaschinenmeldungTyp.Bezeichnung;

        public override int RessourceID
        {
            get => RessourcenHeaderID;
        }

        public override RessourceTyp RessourceTyp => RessourceTyp.Maschine;

        /// <summary>
        /// The getter drops the time of day while the setter keeps whatever time is passed, so
        /// setting 10.03 08:30 reads back as 10.03 00:00.
        /// </summary>
        public override DateTime VonDatum
        {
            get => Von.Date;
            set => Von = value;
        }

        /// <summary>
        /// Works like VonDatum for the optional end; null passes through in both directions.
        /// </summary>
        public override DateTime? BisDatum
        {
            get => Bis?.Date;
            set => Bis = value;
        }
        #endregion


        /// <summary>
        /// Liest den Namen des Bearbeiters aus.
        /// Wird nur beim ersten Aufruf aus der Datenbank gelesen.
        /// </summary>
        public string BearbeiterVollname
        {
            get
            {
                if (bearbeiterVollname != null) return bearbeiterVollname;

                // The first non-null result is cached, so a later change of BearbeiterID keeps
                // returning the name read first; if the query yields null, nothing is cached and
                // the next call queries again.
                return bearbeiterVollname = dbConn.gettext(" SELECT CONCAT(aVName, ' ', aName) FROM personal WHERE PersID=" + BearbeiterID);
            }
        }

        public override TableDefinition TableDefinition => Definition;

        protected override Parameter[] GetSaveParameter()
        {
            // BearbeiterID goes to PersID and Bemerkungen to aBeschreibung, and Bis is written as
            // null for an open report; LoadFieldsRaw must read the same columns.
            return new[]
            {
                new Parameter("RessourcenHeaderID", RessourcenHeaderID),
                new Parameter("PersID", BearbeiterID),
                new Parameter("datetimeVon", this.Von),
                new Parameter("datetimeBis", this.Bis),
                new Parameter("aBeschreibung", this.Bemerkungen),
                new Parameter("eTyp", this.MaschinenmeldungTyp)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            // Reads the columns GetSaveParameter writes; RessourcenHeaderID and PersID are read
            // null-safe, while datetimeVon and eTyp are expected to be present.
            this.RessourcenHeaderID = RD.GetNullsafeInt("RessourcenHeaderID");
            this.BearbeiterID = RD.GetNullsafeInt("PersID");
            this.Von = RD.GetDateTime("datetimeVon");
            this.Bis = RD.GetNullableDateTime("datetimeBis");
            this.Bemerkungen = RD.GetString("aBeschreibung");
            // eTyp holds the type's ID, which GetByID turns back into the MaschinenmeldungTyp
            // instance.
            this.MaschinenmeldungTyp = MaschinenmeldungTyp.GetByID(RD.GetInt32("eTyp"));
        }

        public void AktuelleMeldungAbschließen()
        {
            // Walks all reports of this report's resource in start order and ends the first one
            // that has already started and is open or ends in the future, by setting its end to
            // the current database time.
            List<Maschinenmeldung> meldungen = Load(this.RessourcenHeaderID);
            if (meldungen.Count == 0) return;

            foreach (Maschinenmeldung melden in meldungen)
            {
                if (melden.Von < DbConnection.Current.GetDateTime())
                {
                    if (melden.Bis == null 
                        || melden.Bis > DbConnection.Current.GetDateTime())
                    {
                        melden.Bis = DbConnection.Current.GetDateTime();
                        // Only one report is closed per call, because the method returns right
                        // after the first match is updated.
                        melden.Update();
                        Load(this.RessourcenHeaderID);
                        return;
                    }
                }
            }
        }

        public void UpdateMeldung(Maschinenmeldung Meld, int BearbeiterID,
                           DateTime? Bis, DateTime Von, string Bemerkung,
                           MaschinenmeldungTyp MeldungsTyp)
        {
            // Meld is changed in memory before the overlap check, so if an ArgumentException is
            // thrown the object keeps the new values although nothing is written.
            Meld.BearbeiterID = BearbeiterID;
            Meld.Von = Von;
            Meld.Bis = Bis;
            Meld.Bemerkungen = Bemerkung;
            Meld.MaschinenmeldungTyp = MeldungsTyp;

            // Only maintenance and repair reports are checked for overlap here; other types are
            // written without a check.
            if (Meld.MaschinenmeldungTyp == MaschinenmeldungTyp.Wartung
                || Meld.MaschinenmeldungTyp == MaschinenmeldungTyp.Reparatur)
            {
                string msg = Translate("Meldung konnte nicht angelegt werden, da in diesem Zeitraum bereits eine andere Aktion liegt.");
                List<Maschinenmeldung> geladeneMeldungen = new List<Maschinenmeldung>();

                // Von and Bis go to the ZephirDate range overload; a hit only conflicts when it is
                // a different record than Meld, so a report never collides with its own stored
                // range.
                geladeneMeldungen = Load(MaschinenmeldungTyp.Wartung, Von, Bis, Meld.RessourcenHeaderID);
                if (geladeneMeldungen.Count > 0)
                {
                    foreach (Maschinenmeldung meldung in geladeneMeldungen)
                    {
                        if (meldung.ID != Meld.ID)
                        {
                            throw new ArgumentException(msg);
                        }
                    }
                }

                // Repair reports get the same test, so maintenance and repair may not overlap each
                // other either.
                geladeneMeldungen = Load(MaschinenmeldungTyp.Reparatur, Von, Bis, Meld.RessourcenHeaderID);
                if (geladeneMeldungen.Count > 0)
                {
                    foreach (Maschinenmeldung meldung in geladeneMeldungen)
                    {
                        if (meldung.ID != Meld.ID)
                        {
                            throw new ArgumentException(msg);
                        }
                    }
                }
            }

            Meld.Update();
        }

        /// <summary>
        /// Gibt die Zeitspanne als String im Format DD.MM.YY - DD.MM.YY zurück
        /// </summary>
        /// <returns>Zeitspanne (von bis) als String</returns>
        public string GetZeitspanneString()
        {
            return Zeitspanne.GetZeitspanneString(Von, Bis);
        }

        public static List<Maschinenmeldung> Load(
            int? RessourcenHeaderID = null,
            DateTime? VonDatum = null,
            DateTime? BisDatum = null)
        {
            // WHERE 1=1 lets each optional filter be appended with AND. The date filters keep
            // reports whose calendar days touch the range: with VonDatum 10.03 and BisDatum 12.03,
            // a report from 09.03 to 10.03 stays and one ending 09.03 is dropped. A NULL
            // datetimeBis makes the VonDatum comparison not true in SQL, so open reports are
            // excluded once VonDatum is given.
            string sql = " WHERE 1=1"
                       + (!RessourcenHeaderID.HasValue ? null : " AND RessourcenHeaderID=" + RessourcenHeaderID)
                       + (!VonDatum.HasValue ? null : " AND " + DbTools.ValueToDBValue(VonDatum) + "<=DATE(datetimeBis)")
                       + (!BisDatum.HasValue ? null : " AND " + DbTools.ValueToDBValue(BisDatum) + ">=DATE(datetimeVon)")
                       + " ORDER BY datetimeVon";
            // Results come back ordered by datetimeVon, which is the order GetLastMeldung and
            // AktuelleMeldungAbschließen walk through.
            return Definition.Load(sql);
        }

        public static List<Maschinenmeldung> Load(ZephirDate Von, int RessourcenHeaderID)
        {
            // Keeps the resource's reports that start at or after Von; a null Von keeps all of
            // them, in start order.
            List<Maschinenmeldung> geladeneMeldungen = Load(RessourcenHeaderID);

            List<Maschinenmeldung> rückgabeListe = new List<Maschinenmeldung>();
            foreach (Maschinenmeldung meldungen in geladeneMeldungen)
            {
                if (Von != null) //Abfrage ob Von leer
                {
                    if (Von <= meldungen.Von)
                    {
                        rückgabeListe.Add(meldungen);
                    }
                }
                else
                {
                    rückgabeListe.Add(meldungen);
                }
            }
            return rückgabeListe;
        }

        public static Maschinenmeldung GetLastMeldung(MaschinenmeldungTyp MeldTyp, int RessID)
        {
            // Returns the first open report of MeldTyp in start order. Without one, the first
            // matching report becomes the candidate whatever its end, and a later one replaces it
            // only if it ends later and its end date is not after today's database date. Example:
            // ends 05.03 then 10.03 with today 08.03 keeps 05.03; with today 11.03 it yields
            // 10.03. Returns null if no report has that type.
            Maschinenmeldung rückgabe = null;
            foreach (Maschinenmeldung mel in Load(RessID))
            {
                if (mel.MaschinenmeldungTyp == MeldTyp)
                {
                    if (mel.Bis == null) return mel;

                    if (rückgabe == null)
                        rückgabe = mel;
                    else
                    {
                        if (mel.Bis > rückgabe.Bis)
                        {
                            if (mel.Bis.Value.Date <= DbConnection.Current.GetDate())
                                rückgabe = mel;
                        }
                    }
                }
            }
            return rückgabe;
        }

        public static List<Maschinenmeldung> Load(MaschinenmeldungTyp MeldTyp, int RessID)
        {
            List<Maschinenmeldung> rückgabe = new List<Maschinenmeldung>();

            // A null type means no type filter.
            if (MeldTyp == null)
            {
                return Load(RessID);
            }

            foreach (Maschinenmeldung mel in Load(RessID))
            {
                if (mel.MaschinenmeldungTyp == MeldTyp)
                {
                    rückgabe.Add(mel);
                }
            }
            return rückgabe;
        }

        public static List<Maschinenmeldung> Load(MaschinenmeldungTyp MeldTyp, ZephirDate PVon, ZephirDate PBis, int RessID)
        {
            // Without any bound this falls back to the type-only overload, so a null MeldTyp then
            // returns every report of the resource.
            if (PVon == null &&
                PBis == null)
            {
                return Load(MeldTyp, RessID);
            }

            List<Maschinenmeldung> rückgabe = new List<Maschinenmeldung>();
            // Both branches run the same range test; the else branch additionally keeps only
            // reports of MeldTyp.
            if (MeldTyp == null)
            {
                foreach (Maschinenmeldung mel in Load(RessID))
                {
                    // With both bounds, a report matches when the range's end or start lies inside
                    // it or the range encloses it. Range 10.03–12.03 matches report 11.03–15.03
                    // because 12.03 lies inside it, and it matches none of the three tests for
                    // report 13.03–15.03.
                    ZephirDate melVon = mel.Von;
                    ZephirDate melBis = mel.Bis;

                    // wenn beide Datumswerte existieren vergleiche innerhalb
                    if (PVon != null && PBis != null)
                    {
                        // prüfen ob innerhalb von melVon und melBis
                        if (PBis >= melVon && PBis <= melBis ||
                            PVon >= melVon && PVon <= melBis ||
                            PVon <= melVon && PBis >= melBis)
                        {
                            rückgabe.Add(mel);
                            // Skips the one-bound checks below, which only apply when one bound is
                            // null.
                            continue;
                        }
                    }

                    // wenn ein Datum NULL ist nur Von bzw. Bis prüfen
                    if (PBis == null && melBis >= PVon)
                    {
                        // Only PVon given: keeps reports that have not ended before PVon.
                        rückgabe.Add(mel);
                    }
                    else if (PVon == null && melVon <= PBis)
                    {
                        // Only PBis given: keeps reports that started no later than PBis.
                        rückgabe.Add(mel);
                    }
                }
            }
            else
            {
                foreach (Maschinenmeldung mel in Load(RessID))
                {
                    if (mel.MaschinenmeldungTyp == MeldTyp)
                    {
                        ZephirDate melVon = mel.Von;
                        ZephirDate melBis = mel.Bis;

                        // wenn beide Datumswerte existieren vergleiche innerhalb
                        if (PVon != null && PBis != null)
                        {
                            // prüfen ob innerhalb von melVon und melBis
                            if (PBis >= melVon && PBis <= melBis ||
                                PVon >= melVon && PVon <= melBis ||
                                PVon <= melVon && PBis >= melBis)
                            {
                                rückgabe.Add(mel);
                                continue;
                            }
                        }

                        // wenn ein Datum NULL ist nur Von bzw. Bis prüfen
                        if (PBis == null && melBis >= PVon)
                        {
                            rückgabe.Add(mel);
                        }
                        else if (PVon == null && melVon <= PBis)
                        {
                            rückgabe.Add(mel);
                        }
                    }
                }
            }
            return rückgabe;
        }

        public static void SaveNewMeldung(int RessID, int PersID, DateTime Von, DateTime? Bis, string Bemerkung, MaschinenmeldungTyp MeldTyp)
        {
            // The editor default set by the parameterless constructor is replaced by PersID here.
            Maschinenmeldung meld = new Maschinenmeldung
            {
                RessourcenHeaderID = RessID,
                BearbeiterID = PersID,
                Von = Von,
                Bis = Bis,
                Bemerkungen = Bemerkung,
                MaschinenmeldungTyp = MeldTyp
            };

            string msg;
            // Maintenance and repair reports are refused if any maintenance or repair report of
            // the resource overlaps Von–Bis; no ID exclusion is needed because meld is not stored
            // yet.
            if (meld.MaschinenmeldungTyp == MaschinenmeldungTyp.Wartung
                || meld.MaschinenmeldungTyp == MaschinenmeldungTyp.Reparatur)
            {
                msg = Translate("Meldung konnte nicht angelegt werden, da in diesem Zeitraum bereits eine andere Aktion liegt.");
                if (Load(MaschinenmeldungTyp.Wartung, Von, Bis, RessID).Count > 0)
                {
                    throw new ArgumentException(msg);
                }

                if (Load(MaschinenmeldungTyp.Reparatur, Von, Bis, RessID).Count > 0)
                {
                    throw new ArgumentException(msg);
                }
            }
            else
            {
                // Any other type is refused while any report of the resource, of any type, is
                // still open.
                foreach (Maschinenmeldung maschinenmeldung in Load(RessID))
                {
                    if (maschinenmeldung.Bis == null)
                        throw new Exception(Translate("Meldung konnte nicht angelegt werden da eine andere Meldung noch nicht abgeschlossen wurde."));
                }
            }
            // Save runs only after all checks have passed, so a thrown exception leaves the
            // database unchanged.
            meld.Save();
        }
    }
}
