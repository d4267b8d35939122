/*
 * Holds the planning record of one production order on a planning board and maps it to a row of
 * the flsauftrag table. A record starts from a planning board and an FaID and registers itself
 * with the matching order element. From there it is filled in one of three ways: by Load from a
 * joined reader row, which also fills fields of the parent order and its technology and can build
 * booking children; by SetVonFa from the order itself; or by SetVonVorlage from another record.
 * Negative IDs mark rows not yet in the database, and the Modified and Deleted flags decide what
 * Save does. Save writes the row and, when recursive, its bookings in one transaction. To remove a
 * record, call SetDeleted and then Save, or call Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using DatabaseLibrary;
using DatabaseLibrary.Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

using Daten.Basis;

using PPS.Einrichtung;
using PPS.Fertigungsaufträge;

using System.Diagnostics.CodeAnalysis;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    /// <summary>
    /// Implements two row interfaces; the IDatabaseRow view exposes the long ID narrowed to int.
    /// </summary>
    public class FlsAuftrag : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow
    {
        /// <summary>
        /// Resolved on every access, so each operation uses whatever connection is current at call
        /// time, not one captured at construction.
        /// </summary>
        protected DbConnection dbConn => DbConnection.Current;

        #region Oberfläche

        /// <summary>
        /// Keyed by FapAgID and filled through GetArbeitsgang; each working step holds its own list
        /// of bookings.
        /// </summary>
        public Dictionary<int, FlsFapAg> FlsFapAgList { get; } = new Dictionary<int, FlsFapAg>();

        #endregion

        #region Datenstruktur

        /// <summary>
        /// Resolves the parent order element from the board's order dimension by FaID and registers
        /// with it before anything else, because FlsPlantafel and Load reach the board through
        /// Parent.
        /// </summary>
        public FlsAuftrag(FlsPlantafel FlsPlantafel, long FlsAuftragID, int FaID)
        {
            this.ID = FlsAuftragID;
            this.FaID = FaID;
            this.Parent = FlsPlantafel.FlsFaDimension.GetDimensionElement(this.FaID);
            this.Parent.SetFlsAuftrag(this);

            // When the order element has a previous version, a working step is created for each
            // earlier step that had bookings, and it is linked to that earlier step; Suche is
            // false, so no lookup is done before creating.
            if (Parent.Historie?.FlsAuftrag is FlsAuftrag FlsAuftragHistorie)
            {
                // Sollzustand der Vorversion des FAs wird angezeigt
                foreach (var FlsFapAgHistorie in FlsAuftragHistorie.FlsFapAgList.Values)
                {
                    if (FlsFapAgHistorie.FlsBelegungList.Count > 0)
                        GetArbeitsgang(FlsFapAgHistorie.FapAgID, FlsFapAgHistorie.TechPosID, false, true).Historie = FlsFapAgHistorie;
                }
            }

            // A new record has a negative ID, so it is marked modified at once; SetModified also
            // flags the board. Records built with a database ID stay unmodified here.
            if (this.IsNew)
                this.SetModified();
        }

        /// <summary>
        /// Takes a negative temporary ID from the board, which makes IsNew true; Save replaces it
        /// with the ID returned by the insert.
        /// </summary>
        public FlsAuftrag(FlsPlantafel FlsPlantafel, int FaID) : this(FlsPlantafel, FlsPlantafel.NextNegativUniqueID(), FaID)
        {
        }

        #endregion

        #region Datenbanken

        #region ID, und ähnliches

        /// <summary>
        /// Explicit interface member; code that uses the class directly sees the long ID.
        /// </summary>
        int DatabaseLibrary.IDatabaseRow.ID => (int)this.ID;

        /// <summary>
        /// FlsAuftragID der Datanbanktabelle
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// FaID der Datanbanktabelle (Mit Fremdschlüssel auf dem Fa)
        /// </summary>
        public int FaID { get; }

        #endregion

        #region Andere Spalten der Datenbank

        /// <summary>
        /// ePlanungModus der Datenbanktabelle
        /// </summary>
        public PlanungModus PlanungModus { get; set; }

        /// <summary>
        /// eMaterialplanungstyp der Datenbanktabelle
        /// </summary>
        public Materialplanungstyp Materialplanungstyp { get; set; }

        public bool MaterialplanungstypBerücksichtigen { get; set; }

        /// <summary>
        /// dtSynchronisation der Datenbanktabelle
        /// </summary>
        public DateTime ZeitSynchronisation { get; set; }

        /// <summary>
        /// FlsPrioritaetId1 der Datenbanktabelle (Aufgelöst)
        /// </summary>
        public FlsPriorität PrioritätLevel1 { get; set; }

        /// <summary>
        /// FlsPrioritaetId2 der Datenbanktabelle (Aufgelöst)
        /// </summary>
        public FlsPriorität PrioritätLevel3 { get; set; }

        /// <summary>
        /// Wunschende, ersatzweise der Liefertermin des Fertigungsauftrags
        /// </summary>
        public DateTime PrioritätLevel2 => WunschEnde ?? Parent.Liefertermin ?? DateTime.MaxValue;

        /// <summary>
        /// dtWunschStart der Datenbanktabelle
        /// </summary>
        public DateTime? WunschStart { get; set; }

        /// <summary>
        /// dtWunschEnde der Datenbanktabelle
        /// </summary>
        public DateTime? WunschEnde { get; set; }

        /// <summary>
        /// DispositionAktualisieren Option der Spalte Optionen der Datenbanktabelle
        /// </summary>
        public bool DispositionAktualisieren { get; set; }

        public bool Eingeplant { get; set; }

        #endregion

        /// <summary>
        /// Reached through three Parent levels rather than stored, so it only works once the
        /// constructor has set Parent.
        /// </summary>
        public FlsPlantafel FlsPlantafel => this.Parent.Parent.Parent;

        /// <summary>
        /// (Logische) Verweis auf den Fertigungsauftrag (ist ein DimensionElemente des Dimensionsfolder 'Fertigungsauftrag'). Nicht in der Datenbanktabelle vorhanden
        /// </summary>
        public FlsFertigungsauftrag Parent { get; }

        /// <summary>
        /// Zustand die Datenklasse gegenüber den Datenbank, wird in Save oder Load verwendet
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Zustand die Datenklasse gegenüber den Datenbank, wird in Save oder Load verwendet
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Existiert der Datensatz in der Datenbank. Wird beim erstell mit falschen ID auf true gesetzt.
        /// </summary>
        public bool IsNew => this.ID < 0;

        #endregion

        #region Operationen - oft mit der Datenbank zusammenhängend

        /// <summary>
        /// Discarding changes means reloading the row without bookings; a new record has no row and
        /// keeps its values.
        /// </summary>
        void DatabaseLibrary.Base.IDatensatz.Discard() => Load(false);

        /// <summary>
        /// A new record has nothing in the database, so it reports success without a query.
        /// Otherwise it queries this one FlsAuftragID and hands the reader to the overload below.
        /// </summary>
        public bool Load(bool Rekursiv)
        {
            if (this.IsNew)
                return true;

            using IDataReaderEx DR = FlsLoader.Query(" WHERE at.FlsAuftragID = " + this.ID.ToString(), !Rekursiv);
            // The overload works on the current row, so the reader must already be on the first
            // row.
            DR.Read();
            return Load(DR, Rekursiv, out _);
        }

        ///<summary>
        ///Alle Spalten zu diesen Datensatz von der akktuellen oder einen übergebenen Leseposition wird ausgewertet.
        ///eine übergebene Leseposition verhält siche wie ein Read() => Kann True bzw. False sein
        ///Wurde alle Datensätze ausgewertet wird DrBeendet auf True gesetzt.
        ///Der Aufrufende muss den folgend Datensatz mit einen .Read() einlesen.
        ///</summary>
        ///<param Name="DR">Lesezugriff der Datenbank (Datenbankabhängig)</param>
        ///<param Name="DrBeendet">Beim Lessen wurde das Dateiende erreicht</param>
        public bool Load(IDataReaderEx DR, bool Rekursiv, out bool DrBeendet)
        {
            // A loaded row counts as matching the database; only a new record stays modified.
            this.Modified = IsNew;

            // Any failure while reading these columns is treated as a broken row (see the catch
            // below).
            try
            {
                this.PlanungModus = EnumWrapper.GetByID<PlanungModus>(DR.GetByte("ePlanungModus"));
                this.Materialplanungstyp = EnumWrapper.GetByID<Materialplanungstyp>(DR.GetByte("eMaterialplanungstyp"));
                // A null FlsPrioritaetId1 reads as 0, and an ID missing from the list falls back
                // to entry 0; for example, ID 7 with no entry 7 yields FlsPrioritätList[0]. Level
                // 3 comes from column FlsPrioritaetId2, while level 2 is derived from dates.
                this.PrioritätLevel1 = this.FlsPlantafel.Parent.FlsPrioritätList.TryGetValue(DR.GetNullsafeInt("FlsPrioritaetId1", 0), out var PoL1) ? PoL1 : this.FlsPlantafel.Parent.FlsPrioritätList[0];
                this.PrioritätLevel3 = this.FlsPlantafel.Parent.FlsPrioritätList.TryGetValue(DR.GetNullsafeInt("FlsPrioritaetId2", 0), out var PoL3) ? PoL3 : this.FlsPlantafel.Parent.FlsPrioritätList[0];
                this.ZeitSynchronisation = DR.GetDateTime("dtSynchronisation");
                this.WunschStart = !DR.IsDBNull("dtWunschStart") ? DR.GetDateTime("dtWunschStart") : null;
                this.WunschEnde = !DR.IsDBNull("dtWunschEnde") ? DR.GetDateTime("dtWunschEnde") : null;

                var Optionen = DR.GetInt32("Optionen");
                // Only bit 0 is read; for example, Optionen 5 gives 5 & 1 = 1, so the flag is
                // true. GetSaveParameter writes back only this bit.
                this.DispositionAktualisieren = (Optionen & 1) == 1;

                // The joined row also carries the order's columns, which are written into the
                // parent element.
                this.Parent.FaNummer = DR.GetInt32("aauftragnummer");
                this.Parent.FaTyp = EnumWrapper.GetByID<FertigungsauftragTyp>(DR.GetInt32("bFertigungsauftragTyp"));
                this.Parent.FaArt = FertigungsauftragArt.GetByID(DR.GetInt32("eArt"));
                // A null status is read as Erstellt.
                this.Parent.FaStatus = DR.IsDBNull("eStatus") ? FertigungsauftragStatus.Erstellt : FertigungsauftragStatus.GetByID(DR.GetInt32("eStatus"));
                // Built from the type's Kürzel, a space and the number; for example, Kürzel K and
                // number 1234 give "K 1234".
                this.Parent.FaVolleNummer = this.Parent.FaArt.Kürzel + " " + this.Parent.FaNummer.ToString();
                this.Parent.FaWerkbereichID = DR.GetNullsafeInt("WerkbereichID", 0);
                this.Parent.FaZeichnungsnummer = DR.GetString("aZeichnungsNummer");
                this.Parent.Liefertermin = !DR.IsDBNull("dtLiefertermin") ? DR.GetDateTime("dtLiefertermin") : null;
                this.Parent.ParentFaID = !DR.IsDBNull("root") ? DR.GetInt32("root") : null;
                // Planned quantity is the sum of the target quantity and the additional quantity.
                this.Parent.FapSollmenge = DR.GetWertEinheit("fpSollmenge") + DR.GetWertEinheit("fpZusatzmenge");

                this.Parent.TechnologieID = DR.GetInt32("technologieid");
                // The technology element is looked up by its number in the board's technology
                // dimension; its description and work area are then filled from the same row, and
                // it is marked valid.
                this.Parent.FlsTechnologie = this.Parent.Parent.Parent.FlsTechnologieDimension.GetDimensionElement(DR.GetString("tech_aTechnologieNummer"));
                this.Parent.FlsTechnologie.TechnologieBezeichnung = DR.GetString("tech_aBezeichnung");
                this.Parent.FlsTechnologie.TechnologieWerkbereichID = DR.GetNullsafeInt("tech_WerkbereichID", 0);
                this.Parent.FlsTechnologie.SetValid();
                this.Parent.SetValid();
            }
            catch (Exception)
            {
                // Detaches the record from its order, queues a delete statement for this row in
                // the board's Bin together with the FaID, moves the reader past the row and
                // returns false.
                this.Parent.RemoveFlsAuftrag(this);
                this.Parent.Parent.Parent.Bin.Add((this.Parent.FaID, "DELETE FROM flsauftrag WHERE FlsAuftragID = " + this.ID.ToString()));
                DrBeendet = !DR.Read();
                return false;
            }

            // In recursive mode each reader row is one booking joined to its order; a null
            // FlsBelegungID means the order has no bookings and only one row.
            if (Rekursiv)
            {
                //Löscht bestehende Kindelemente
                if (!DR.IsDBNull("FlsBelegungID"))
                {
                    // Existing working steps are discarded first, so the bookings read below
                    // replace the in-memory state.
                    foreach(var FapAg in this.FlsFapAgList.Values)
                        FapAg.Discard();

                    // Each pass builds one booking and lets its Load advance the reader. The loop
                    // stops when the next row belongs to another FlsAuftragID; for example, rows
                    // with IDs 5, 5, 6 give two bookings and leave the reader on the row with ID 6
                    // for the caller.
                    do
                    {
                        try
                        {
                            // The booking joins the working step for FapAgID through this record
                            // and reads its own columns.
                            new FlsBelegung(this, DR.GetInt64("FlsBelegungID"), DR.GetInt32("FapAgID"), DR.GetInt32("TechPosID")).Load(DR, Rekursiv, out DrBeendet);
                        }
                        catch (Exception)
                        {
                            // A booking that fails to load is queued for deletion, and the reader
                            // is moved past it by hand so the loop can go on.
                            this.Parent.Parent.Parent.Bin.Add((this.Parent.FaID, "DELETE FROM flsbelegung WHERE FlsBelegungID = " + DR.GetInt64("FlsBelegungID").ToString()));
                            DrBeendet = !DR.Read();
                        }

                        // Nicht zur Abbruchbedingung, da die Datenbank DR.Read(false) nicht unterstützt
                        if (DrBeendet)
                            break;
                    } while (DR.GetNullsafeLong("FlsAuftragID", 0) == this.ID);
                }
                else
                    DrBeendet = !DR.Read();
            }
            else
                DrBeendet = !DR.Read();

            // Every path has already moved the reader past this order's last row; DrBeendet
            // reports whether that Read found no further row.
            return true;
        }

        /// <summary>
        /// Starts planning from the order itself. Priorities reset to entry 0, material planning
        /// type and disposition flag come from the PPS settings, and the wish dates keep only the
        /// date part. SetModified runs before the FaID check, so a mismatch still leaves the record
        /// flagged.
        /// </summary>
        public void SetVonFa(Fertigungsauftrag Fertigungsauftrag, PlanungModus PlanungModus, DateTime ZeitSynchronisation, bool? IsFixiert = null)
        {
            this.SetModified();

            // Guards against filling the record from a different production order.
            if (this.FaID != Fertigungsauftrag.ID)
                throw new InvalidOperationException($"Abweichende FaID {Fertigungsauftrag.ID} anstelle {this.FaID}");

            this.PlanungModus = PlanungModus;
            this.Materialplanungstyp = PPSEinrichtung.GetEinrichtung().DefaultMaterialplanungstyp;
            this.PrioritätLevel1 = this.FlsPlantafel.Parent.FlsPrioritätList[0];
            this.PrioritätLevel3 = this.FlsPlantafel.Parent.FlsPrioritätList[0];
            this.ZeitSynchronisation = ZeitSynchronisation;
            this.WunschStart = Fertigungsauftrag.WunschStart?.Datum;
            this.WunschEnde = Fertigungsauftrag.WunschEnde?.Datum;
            this.DispositionAktualisieren = PPSEinrichtung.GetEinrichtung().DefaultDispositionAktualisieren;

            this.Parent.WrappedElement = Fertigungsauftrag;
        }

        /// <summary>
        /// Copies another record of the same order, such as one from another board. Priorities are
        /// matched by their Priorität value into this board's list, so the copy references this
        /// board's objects, with entry 0 as fallback. The synchronisation time is taken only in
        /// recursive mode.
        /// </summary>
        public void SetVonVorlage(FlsAuftrag Vorlage, bool Rekursiv, bool? IsFixiert = null)
        {
            this.SetModified();

            if (this.FaID != Vorlage.FaID)
                throw new InvalidOperationException($"Abweichende FaID {Vorlage.FaID} anstelle {this.FaID}");

            this.PlanungModus = Vorlage.PlanungModus;
            this.Materialplanungstyp = Vorlage.Materialplanungstyp;
            this.PrioritätLevel1 = this.FlsPlantafel.Parent.FlsPrioritätList.TryGetValue(Vorlage.PrioritätLevel1?.Priorität ?? 0, out var PoL1) ? PoL1 : this.FlsPlantafel.Parent.FlsPrioritätList[0];
            this.PrioritätLevel3 = this.FlsPlantafel.Parent.FlsPrioritätList.TryGetValue(Vorlage.PrioritätLevel3?.Priorität ?? 0, out var PoL3) ? PoL3 : this.FlsPlantafel.Parent.FlsPrioritätList[0];
            this.ZeitSynchronisation = Rekursiv ? Vorlage.ZeitSynchronisation : this.ZeitSynchronisation;
            this.WunschStart = Vorlage.WunschStart;
            this.WunschEnde = Vorlage.WunschEnde;
            this.DispositionAktualisieren = Vorlage.DispositionAktualisieren;

            this.Parent.SetVonVorlage(Vorlage.Parent);

            if (Rekursiv)
            {
                // In recursive mode, all current bookings are marked deleted but stay in the lists
                // until Save; then every template booking that is not deleted is copied as a new
                // booking.
                foreach (FlsBelegung FlsBelegung in this.FlsFapAgList.Values.SelectMany(s => s.FlsBelegungList))
                    FlsBelegung.SetDeleted();
                foreach (FlsBelegung FlsBelegung in Vorlage.FlsFapAgList.Values.SelectMany(s => s.FlsBelegungList).Where(w => w.Deleted == false))
                {
                    // The new booking takes the template's FapAgID, TechPosID and working step
                    // number, then copies the template's values.
                    FlsBelegung Historie = new FlsBelegung(this, FlsBelegung.FapAgID, FlsBelegung.TechPosID, FlsBelegung.Parent.FlsArbeitsgang.AgNummer);
                    Historie.SetVonVorlage(FlsBelegung, Rekursiv, false);
                }
            }
        }

        /// <summary>
        /// SaveParameter aus Datenklase erstellen
        /// </summary>
        /// <returns></returns>
        Parameter[] GetSaveParameter()
        {
            // Only the disposition flag is packed into bit 0; the other bits are written as 0.
            var Optionen = 0;
            Optionen |= this.DispositionAktualisieren ? 1 : 0;

            // Parameter names match the columns Load reads. Enums are stored by their ID, and a
            // missing priority is passed as null.
            return new[]
            {
                new Parameter("FlsPlantafelID", this.FlsPlantafel.ID),
                new Parameter("FaID", this.FaID),
                new Parameter("ePlanungModus", this.PlanungModus.ID),
                new Parameter("eMaterialplanungstyp", this.Materialplanungstyp.ID),
                new Parameter("dtSynchronisation", this.ZeitSynchronisation),
                new Parameter("dtWunschStart", this.WunschStart),
                new Parameter("dtWunschEnde", this.WunschEnde),
                new Parameter("Optionen", Optionen),
                new Parameter("FlsPrioritaetId1", this.PrioritätLevel1?.Priorität),
                new Parameter("FlsPrioritaetId2", this.PrioritätLevel3?.Priorität)
            };
        }

        /// <summary>
        /// Saves this row only, without bookings.
        /// </summary>
        public void Save() => Save(false);

        /// <summary>
        /// Erstellt/updatet bzw. löscht den aktuellen Datensatz- ggf. auch die einhängenen Kindelement
        /// </summary>
        public void Save(bool Rekursiv)
        {
            // The timing span covers the whole save, including recursive booking saves.
            using var TM = Measure.UsingSpan("FlsAuftrag.Save", () => "FlsAuftragID: " + this.ID.ToString() + ", Rekursiv: " + Rekursiv.ToString());
            // The row and, in recursive mode, all booking saves share this transaction, so a
            // failure in any booking rolls back the order row as well.
            using var Transaktion = Transaction.Wrap(dbConn);
            // Kept so the catch block can restore the in-memory state after a rollback.
            var AltID = ID;
            var AltModified = Modified;
            try
            {
                // New and deleted: the row never reached the database, so it is only detached.
                // New: insert, and the returned ID replaces the negative one. Existing and
                // deleted: delete the row, detach, and clear the working steps. Existing and
                // modified: update. Otherwise: nothing is written.
                if (IsNew) // Local Elemente werden unterschieden is selbsterklärend
                {
                    if (Deleted)
                        Parent.RemoveFlsAuftrag(this);
                    else
                        ID = Convert.ToInt64(dbConn.InsertValues_ID64("flsauftrag", GetSaveParameter()));
                }
                else
                {
                    if (Deleted)
                    {
                        dbConn.DeleteRow("flsauftrag", string.Format("FlsAuftragID = {0}", this.ID));
                        Parent.RemoveFlsAuftrag(this);
                        this.FlsFapAgList.Clear();
                    }
                    else if (Modified)
                        dbConn.UpdateValues("flsauftrag", "FlsAuftragID = " + this.ID.ToString(), GetSaveParameter());
                }
                // Cleared in every branch, including for a new record that was only detached.
                this.Modified = false;

                if (Rekursiv)
                {
                    // Runs after this row's insert, so ID by then holds the database value. Both
                    // loops go over copies, so the collections may change while bookings save.
                    foreach (var FlsFapAg in this.FlsFapAgList.Values.ToList())
                    {
                        foreach (var FlsBelegung in FlsFapAg.FlsBelegungList.ToList())
                            FlsBelegung.Save(Rekursiv);
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure rolls back the whole transaction, including already saved bookings,
                // and is rethrown; duplicate key errors are also reported to the user. ID and
                // Modified are restored, so a new order counts as new again.
                Transaktion.Rollback();
                ID = AltID;
                Modified = AltModified;
                if (e is DatabaseLibrary.ZephirDuplicateEntryException)
                    Daten.VerweisManager.SendException(e, "Duplicate FlsAuftrag", null, null, null, null, false, Daten.MessageOutput.Report | Daten.MessageOutput.MessageBox);
                throw;
            }
        }

        /// <summary>
        /// Löscht den aktuellen Datensatz und speichert. Einhängenen Kindelemente werden rekursiv auch gelöscht.
        /// </summary>
        public void Delete()
        {
            // Marks this record and all its bookings deleted, then runs the recursive save.
            SetDeleted();
            Save(true);
        }

        /// <summary>
        /// Flags the whole board before flagging this record.
        /// </summary>
        public void SetModified()
        {
            this.FlsPlantafel.SetModifiedRekursiv();
            Modified = true;
        }

        /// <summary>
        /// Setzt die Datenklasse auf deleted, Save muss jedoch her noch aufgerufen werden.
        /// löscht einhängenen Kindelemente rekursiv.
        /// </summary>
        public void SetDeleted()
        {
            // Bookings are marked deleted before this record, and then the order element is told
            // about the deletion.
            SetModified();

            foreach (var FlsBelegung in this.FlsFapAgList.Values.SelectMany(s => s.FlsBelegungList))
                FlsBelegung.SetDeleted();

            Deleted = true;
            this.Parent.SetDeleted(this);
        }

        #endregion

        #region Operationen - Child-Collections

        /// <summary>
        /// With Suche true, an existing step for FapAgID is returned; otherwise one is created if
        /// Erstellen is set, or null is returned. TechPosID is used only when creating. With Suche
        /// false and an existing FapAgID, Dictionary.Add throws.
        /// </summary>
        public FlsFapAg GetArbeitsgang(int FapAgID, int TechPosID, bool Suche = true, bool Erstellen = true)
        {
            if (Suche && this.FlsFapAgList.TryGetValue(FapAgID, out var FlsFapAg))
                return FlsFapAg;
            else if (Erstellen)
            {
                var res = new FlsFapAg(this, FapAgID, TechPosID);
                this.FlsFapAgList.Add(FapAgID, res);
                return res;
            }
            else
                return null;
        }

        #endregion

        public override string ToString() => this.Parent.ToString() + " | FlsAuftrag - FlsAuftragID: " + this.ID.ToString();

        /// <summary>
        /// Counts this order's records on boards of type PlanungProduktiv through the given
        /// connection; true when there is at least one.
        /// </summary>
        public static bool IsFlsTerminiert(int FaID, DbConnection DBConnection)
            => Convert.ToInt32(DBConnection.getScalar
            (
@" SELECT COUNT(*) FROM flsauftrag at JOIN flsplantafel pt ON pt.FlsPlantafelID = at.FlsPlantafelID" +
string.Format(" WHERE pt.ePlantafelTyp = {0} AND at.FaID = {1}", PlantafelTyp.PlanungProduktiv.ID, FaID)
            )) > 0;
    }
}
