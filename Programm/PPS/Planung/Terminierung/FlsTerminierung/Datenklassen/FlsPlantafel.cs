/*
 * Represents one planning board stored as a row of table flsplantafel, together with four
 * dimensions: production orders, resources, operations and technologies. The constructor builds
 * each dimension against the matching dimension of the parent's history board and then initialises
 * them. Changes are only allowed in edit mode, which a DataRowLocker grants for existing rows; new
 * boards need no lock. Load fills the header from a reader and, when recursive, reads the orders
 * from the same reader. Save writes header, orders, element settings and queued SQL inside one
 * transaction, and restores ID and locker if anything fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge;
using PPS.Ressourcen;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public class FlsPlantafel : ILockableDatensatz
    {
        #region Privates

        /// <summary>
        /// Taken once from User.Current in the constructor; dbConn and the lock are both derived
        /// from it.
        /// </summary>
        private readonly User currentUser;

        /// <summary>
        /// Stays null for a new board until Save inserts the row and creates it, which is why
        /// Editiermodus treats null as editable.
        /// </summary>
        private WindowsControlLibrary.Base.Helper.DataRowLocker rowVersionInfo;

        private DbConnection dbConn => currentUser.Datenbankverbindung;

        /// <summary>
        /// Starts at 0, so NextNegativUniqueID hands out -1, -2, -3 and so on per board instance.
        /// </summary>
        private int uniqueID;

        #endregion Privates

        public string Bezeichnung { get; set; } = String.Empty;

        public string Nummer { get; set; } = String.Empty;

        public string Kommentar { get; set; } = String.Empty;

        public PlantafelTyp PlantafelTyp { get; set; } = PlantafelTyp.PlanungVariante;
        public DateTime ZeitErstellung { get; set; } = DateTime.Now;

        public DateTime ZeitBearbeitung { get; set; } = DateTime.Now;

        /// <summary>
        /// Queued SQL statements, run and emptied by Save only for boards that are not a
        /// PlanungVariante or when ClearBinList is passed; Save executes only the SQL part.
        /// </summary>
        public List<(int Bearbeiter, string SQL)> Bin { get; } = new List<(int, string)>();

        public List<Meldung> Meldungen { get; } = new List<Meldung>();

        /// <inheritdoc cref="FlsPlantafel(FlsHistorie)"/>
        public FlsPlantafel(FlsHistorie Parent, int ID)
        {
            // Without a current user the constructor stops at once, leaving ID, Parent and all
            // four dimensions unset.
            currentUser = User.Current;

            if (currentUser is null)
            {
                return;
            }

            this.ID = ID;
            this.Parent = Parent;

            // A new board is marked modified at once; this cannot throw because rowVersionInfo is
            // still null and Editiermodus is therefore true. Existing boards get their row lock
            // instead.
            if (IsNew)
            {
                SetModifiedThis();
            }
            else
            {
                try
                {
                    CreateDataRowLocker();
                }
                catch (ZephirRecordNotFoundException)
                {
                    throw;
                }
            }

            // Each dimension is linked to the same dimension of the parent's history board, or to
            // null when the parent has none; the factory lambda creates the element type for a
            // key.
            FlsFaDimension = new FlsDimension<FlsFertigungsauftrag, int, Fertigungsauftrag>
                (this,
                 Parent.FlsPlantafelHistorie?.FlsFaDimension,
                 PlantafelDimension.FlsFertigungsauftrag,
                 (key, wrappedElement, historie) => new FlsFertigungsauftrag(FlsFaDimension, key, historie, wrappedElement)
                );

            FlsRessourceDimension = new FlsDimension<FlsRessource, int, Ressource>(this,
                                                                                   Parent.FlsPlantafelHistorie?.FlsRessourceDimension,
                                                                                   PlantafelDimension.FlsRessourceBeauftragt,
                                                                                   (key, wrappedElement, historie) => new FlsRessource(FlsRessourceDimension, key, historie, wrappedElement));

            FlsAgDimension = new FlsDimension<FlsArbeitsgang, string, object>(this,
                                                                              Parent.FlsPlantafelHistorie?.FlsAgDimension,
                                                                              PlantafelDimension.FlsArbeitsgang,
                                                                              (key, wrappedElement, historie) => new FlsArbeitsgang(FlsAgDimension, key, historie)
                                                                             );

            FlsTechnologieDimension = new FlsDimension<FlsTechnologie, string, object>(this,
                                                                                       Parent.FlsPlantafelHistorie?.FlsTechnologieDimension,
                                                                                       PlantafelDimension.FlsTechnologie,
                                                                                       (key, wrappedElement, historie) => new FlsTechnologie(FlsTechnologieDimension, key, historie)
                                                                                      );

            // The factory lambdas read the dimension properties when invoked, so Init, which may
            // create elements, runs only after all four properties have been assigned.
            FlsTechnologieDimension.Init();
            FlsFaDimension.Init();
            FlsRessourceDimension.Init();
            FlsAgDimension.Init();
        }

        /// <inheritdoc cref="FlsPlantafel(FlsHistorie, int)"/>
        public FlsPlantafel(FlsHistorie Parent)
            : this(Parent, -2)
        {
            // Only a board created through this constructor gets its creator and a creation time
            // taken from the database clock; ID -2 makes IsNew true.
            Ersteller = currentUser;
            ZeitErstellung = currentUser.Datenbankverbindung.GetDateTime();
        }

        public int ID { get; set; }

        public User Ersteller { get; set; }

        public User Bearbeiter { get; set; }

        public DateTime? ZeitEinchecken { get; set; }

        public FlsDimension<FlsFertigungsauftrag, int, Fertigungsauftrag> FlsFaDimension { get; }

        public FlsDimension<FlsRessource, int, Ressource> FlsRessourceDimension { get; }

        public FlsDimension<FlsArbeitsgang, string, object> FlsAgDimension { get; }

        public FlsDimension<FlsTechnologie, string, object> FlsTechnologieDimension { get; }

        public FlsHistorie Parent { get; }

        /// <summary>
        /// True when no lock exists (new board) or when the lock has granted edit mode.
        /// </summary>
        public bool Editiermodus => rowVersionInfo == null || rowVersionInfo.Editiermodus;

        public bool VersionChanged => rowVersionInfo?.VersionChanged == true;

        /// <summary>
        /// IDs below -1 mark unsaved boards, since -1 is the fixed ID of the history board returned
        /// by GetPlantafelID.
        /// </summary>
        public bool IsNew => ID < -1;
        public bool IsHistorie => ID == GetPlantafelID(PlantafelTyp.Historie);
        public bool Modified => ModifiedThis || ModifiedRekursiv;

        public bool ModifiedThis { get; set; }

        public bool ModifiedRekursiv { get; set; }

        public bool IsTerminiert { get; set; }

        public event EventHandler ModifiedRekursivChanged;

        #region Load/Save/Delete

        /// <summary>
        /// Writes to the history board (ID -1) are refused unless the running service is the
        /// FlsService. A new board is always editable; otherwise the lock decides, and a lock held
        /// by another user becomes a translated ApplicationException naming that user.
        /// </summary>
        public bool QueryEditmode()
        {
            if (ID == GetPlantafelID(PlantafelTyp.Historie) && CurrentAnwendung.ZephirServiceTyp != ZephirServiceTyp.FlsService)
            {
                throw new ApplicationException(message: $"Auf die Historie-Plantafel darf nur der {ZephirServiceTyp.FlsService.Bezeichnung} schreibend zugreifen.");
            }

            try
            {
                if (IsNew)
                {
                    return true;
                }

                return rowVersionInfo.QueryEditmode();
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
            {
                throw new ApplicationException(Sprachtools.Translate(
                                                   "Die Plantafel kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.",
                                                   ex.User.VollName), ex);
            }
        }

        public void LeaveEditmode() => rowVersionInfo?.LeaveEditmode();

        /// <summary>
        /// Discarding reloads only the header from the database, overwriting unsaved header values.
        /// </summary>
        void IDatensatz.Discard()
        {
            Load(Rekursiv: false);
        }

        /// <summary>Lädt den Datensatz frisch aus der Datenbank.</summary>
        /// <param name="Rekursiv">Ist dieses Element recursiv, so wird auch die direkt untergeordnete Hierachiestufe, ggf. rekursiv zu allen unteren Stufen, geladen.</param>
        public void Load(bool Rekursiv, string Where = null)
        {
            // Nothing is read for a new board. An extra condition is appended in brackets, e.g. ID
            // 5 and Where "x=1" give " WHERE pt.FlsPlantafelID = 5 AND (x=1)". A non-recursive
            // load needs only one row, so the query is limited to one.
            using (DatabaseLibrary.Tools.Measure.UsingSpan("FlsPlantafel.Reject",
                                 () => $"FlsPlantafelID: {ID}{(Rekursiv ? ", " + nameof(Rekursiv) : null)}"))
            {
                if (IsNew)
                {
                    return;
                }

                Where = Where == null ? null : " AND (" + Where + ')';

                using (var DR = FlsLoader.Query($" WHERE pt.FlsPlantafelID = {ID}{Where}", LimitToOne: !Rekursiv))
                {
                    if (DR.Read())
                    {
                        Load(DR, Rekursiv);
                    }
                    else
                    {
                        // When the row no longer exists the board is deleted, which throws for
                        // boards that are not a PlanungVariante or not in edit mode.
                        Delete();
                    }
                }
            }
        }

        public void Load(IDataReaderEx DR, bool Rekursiv)
        {
            // After loading, only a new board counts as modified.
            ModifiedThis = IsNew;

            Nummer = DR.GetString("aNummer");
            Bezeichnung = DR.GetString("aBezeichnung");
            Kommentar = DR.GetString("aKommentar");
            PlantafelTyp = PlantafelTyp.GetByID<PlantafelTyp>(DR.GetByte("ePlantafelTyp"));
            // A failure reading either user ID is swallowed, so Ersteller and Bearbeiter keep
            // their previous values in that case.
            try
            {
                Ersteller = new User(DR.GetInt32("ErstellerUserID"), false);
                Bearbeiter = new User(DR.GetInt32("BearbeiterUserID"), false);
            }
            catch
            {
                // ignored
            }

            ZeitErstellung = DR.GetDateTime("dtErstellung");
            ZeitBearbeitung = DR.GetDateTime("dtBearbeitung");
            ZeitEinchecken = DR.IsDBNull("dtEinchecken") ? null : DR.GetDateTime("dtEinchecken");
            Bin.Clear();

            // Orders are only read when recursive and at least one FLS_Server license exists; all
            // current orders are first discarded.
            if (Rekursiv && CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.FLS_Server) > 0)
            {
                ModifiedRekursiv = false;
                foreach (FlsFertigungsauftrag f in FlsFaDimension.Elemente)
                {
                    f.Discard();
                }

                // A null FlsAuftragID on the current row means the board has no orders to read.
                if (!DR.IsDBNull("FlsAuftragID"))
                {
                    bool Ende;
                    do
                    {
                        // Each FlsAuftrag.Load consumes its own rows and reports the end of the
                        // reader; if creating or loading fails, one row is skipped. The loop ends
                        // at the end of the reader or at the first row of another board (a null
                        // board ID counts as 0).
                        try
                        {
                            FlsAuftrag A = new FlsAuftrag(this, DR.GetInt64("FlsAuftragID"), DR.GetInt32("FaID"));
                            A.Load(DR, Rekursiv, out Ende);
                        }
                        catch
                        {
                            Ende = !DR.Read();
                        }
                    } while (!Ende && DR.GetNullsafeInt("FlsPlantafelID", 0) == ID);
                }
            }
        }

        /// <summary>
        /// Requires edit mode. With This the header texts are copied; with Rekursiv every own order
        /// is marked deleted and a new order is created and filled for each template production
        /// order that has one.
        /// </summary>
        public void SetVonVorlage(FlsPlantafel Vorlage, bool This, bool Rekursiv)
        {
            using (DatabaseLibrary.Tools.Measure.UsingSpan("FlsPlantafel.SetVonVorlage",
                                 () => $"FlsPlantafelID: {ID}, {nameof(Rekursiv)}: {Rekursiv}"))
            {
                SetModifiedThis();

                if (This)
                {
                    Nummer = Vorlage.Nummer;
                    Bezeichnung = Vorlage.Bezeichnung;
                    Kommentar = Vorlage.Kommentar;
                }

                if (Rekursiv)
                {
                    foreach (FlsFertigungsauftrag f in FlsFaDimension.Elemente)
                    {
                        f.FlsAuftrag?.SetDeleted();
                    }

                    foreach (FlsFertigungsauftrag f in Vorlage.FlsFaDimension.Elemente.Where(x => x.FlsAuftrag != null))
                    {
                        FlsAuftrag A = new FlsAuftrag(this, f.FaID);
                        A.SetVonVorlage(f.FlsAuftrag, Rekursiv, null);
                    }
                }
            }
        }

        /// <inheritdoc cref="WindowsControlLibrary.BaseControls.PlantafelControl.Plantafel.SetModifiedThis"/>
        public void SetModifiedThis()
        {
            // Both flag setters refuse to work outside edit mode.
            if (!Editiermodus)
            {
                throw new InvalidOperationException(Sprachtools.Translate("Die Planungsvariante befindet sich nicht im Bearbeitungsmodus."));
            }

            ModifiedThis = true;
        }

        /// <inheritdoc cref="WindowsControlLibrary.BaseControls.PlantafelControl.Plantafel.SetModifiedRekursiv"/>
        public void SetModifiedRekursiv()
        {
            if (!Editiermodus)
            {
                throw new InvalidOperationException(Sprachtools.Translate("Die Planungsvariante befindet sich nicht im Bearbeitungsmodus."));
            }

            // Any deep change invalidates the scheduling result, even if the flag is already set;
            // the change event is raised only on the step from false to true.
            IsTerminiert = false;

            if (ModifiedRekursiv)
            {
                return;
            }

            ModifiedRekursiv = true;
            ModifiedRekursivChanged?.Invoke(this, new EventArgs());
        }

        public void Save()
        {
            Save(false, false);
        }

        /// <summary>
        /// ClearBinList forces the queued SQL to run even for a PlanungVariante.
        /// </summary>
        public void Save(bool Rekursiv, bool ClearBinList)
        {
            using (DatabaseLibrary.Tools.Measure.UsingSpan("FlsPlantafel.Save",
                                 () => $"FlsPlantafelID: {ID}, {nameof(Rekursiv)}: {Rekursiv}"))
            {
                // Saved so that a rollback can undo the ID and lock that an insert assigns.
                int bisherigeID = ID;
                var bisherigerLocker = rowVersionInfo;
                using (Transaction t = Transaction.Wrap(dbConn))
                {
                    try
                    {
                        // Whenever something will be written, the editor and a database timestamp
                        // are recorded; SetModifiedThis also throws here if the board is not in
                        // edit mode.
                        if (IsNew || ModifiedThis || (Rekursiv && ModifiedRekursiv))
                        {
                            SetModifiedThis();
                            Bearbeiter = currentUser;
                            ZeitBearbeitung = dbConn.GetDateTime();
                        }

                        if (IsNew)
                        {
                            // The new ID comes from the insert; the lock is created and edit mode
                            // taken at once, so the saved board remains editable.
                            ID = dbConn.InsertValues_ID("flsplantafel", GetSaveParameter());
                            CreateDataRowLocker();
                            rowVersionInfo.QueryEditmode();
                        }
                        else if (ModifiedThis)
                        {
                            dbConn.UpdateValues("flsplantafel",
                                                $"FlsPlantafelID={ID}",
                                                GetSaveParameter());
                        }

                        if (Rekursiv && ModifiedRekursiv)
                        {
                            // For each production order the deleted orders are saved before the
                            // current one; ToList iterates over copies of the collections.
                            foreach (FlsFertigungsauftrag Dim in FlsFaDimension.Elemente.ToList())
                            {
                                foreach (FlsAuftrag A in Dim.FlsAufträgeDeleted.ToList())
                                {
                                    A.Save(Rekursiv);
                                }

                                Dim.FlsAuftrag?.Save(Rekursiv);
                            }

                            // Settings are saved only for elements of the four dimensions whose
                            // settings were loaded.
                            foreach (IDimensionElement E in FlsRessourceDimension.Elemente.Cast<IDimensionElement>()
                                                                                 .Concat(FlsFaDimension.Elemente)
                                                                                 .Concat(FlsAgDimension.Elemente)
                                                                                 .Concat(FlsTechnologieDimension.Elemente))
                            {
                                if (E.EinstellungenGeladen)
                                {
                                    E.Einstellungen.Save();
                                }
                            }

                            ModifiedRekursiv = false;
                            ModifiedRekursivChanged?.Invoke(this, new EventArgs());
                        }

                        if (PlantafelTyp != PlantafelTyp.PlanungVariante || ClearBinList)
                        {
                            foreach ((int Bearbeiter, string SQL) QV in Bin)
                            {
                                try
                                {
                                    // Each queued statement runs on its own; a failing one is
                                    // ignored and does not abort the save.
                                    dbConn.nonquery(QV.SQL);
                                }
                                catch
                                {
                                    //ignore
                                }
                            }

                            Bin.Clear();
                        }

                        // Runs on every successful save, even when nothing was written.
                        rowVersionInfo.Modify();
                        ModifiedThis = false;
                    }
                    catch (Exception)
                    {
                        // ModifiedThis stays set on failure, so a later Save will try again.
                        t.Rollback();
                        ID = bisherigeID;
                        rowVersionInfo = bisherigerLocker;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Only a PlanungVariante can be deleted, and only in edit mode; an unsaved board has no
        /// row to delete.
        /// </summary>
        public void Delete()
        {
            if (PlantafelTyp != PlantafelTyp.PlanungVariante)
            {
                throw new InvalidOperationException(Sprachtools
                                                   .Translate("Nur Planungsvarianten können gelöscht werden!."));
            }

            SetModifiedThis();
            if (!IsNew)
            {
                dbConn.DeleteRow("flsplantafel", $"FlsPlantafelID = {ID}");
            }
        }

        #endregion Load/Save/Delete

        #region Dimensionen vergleichen

        /// <summary>
        /// Both lookups use RessourcenHeaderID as the key; the second passes the wrapped resource
        /// only when it is already loaded, otherwise null.
        /// </summary>
        public FlsRessource GetFlsRessource(Ressource Ressource) => FlsRessourceDimension.GetDimensionElement(Ressource.RessourcenHeaderID, Ressource, false);

        public FlsRessource GetFlsRessource(FlsRessource FlsRessource) => FlsRessourceDimension.GetDimensionElement(FlsRessource.RessourcenHeaderID, FlsRessource.WrappedElementLoaded ? FlsRessource.WrappedElement : null, false);
        #endregion
        #region Lokale Methoden

        public int NextNegativUniqueID() => --uniqueID;

        private void CreateDataRowLocker()
        {
            rowVersionInfo = new WindowsControlLibrary.Base.Helper.DataRowLocker(currentUser, "flsplantafel", "FlsPlantafelID", ID);
        }

        #endregion Lokale Methoden

        /// <summary>
        /// Null texts are saved as empty strings and a missing user as 0; dtEinchecken may be saved
        /// as null.
        /// </summary>
        private DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            return new[]
            {
                new DatabaseLibrary.Parameter("aNummer", Nummer ?? String.Empty),
                new DatabaseLibrary.Parameter("aBezeichnung", Bezeichnung ?? String.Empty),
                new DatabaseLibrary.Parameter("aKommentar", Kommentar ?? String.Empty),
                new DatabaseLibrary.Parameter("ePlantafelTyp", PlantafelTyp.ID),
                new DatabaseLibrary.Parameter("ErstellerUserID", Ersteller?.ID ?? 0),
                new DatabaseLibrary.Parameter("BearbeiterUserID", Bearbeiter?.ID ?? 0),
                new DatabaseLibrary.Parameter("dtErstellung", ZeitErstellung),
                new DatabaseLibrary.Parameter("dtBearbeitung", ZeitBearbeitung),
                new DatabaseLibrary.Parameter("dtEinchecken", ZeitEinchecken)
            };
        }

        public override string ToString() => $"FlsPlantafelID {ID}";

        void IDatensatz.SetModified() => SetModifiedThis();

        #region static

        /// <summary>
        /// The history board always has ID -1 and is resolved without a database query; the
        /// productive board is looked up by its type. Every other type may occur more than once, so
        /// no single ID exists and the call throws.
        /// </summary>
        public static int GetPlantafelID(PlantafelTyp PlantafelTyp)
        {
            if (PlantafelTyp == PlantafelTyp.Historie)
            {
                return -1;
            }

            if (PlantafelTyp == PlantafelTyp.PlanungProduktiv)
            {
                return Convert.ToInt32(DbConnection.Current
                                                   .getScalar(
                                                       "SELECT FlsPlantafelID FROM flsplantafel "
                                                     + "WHERE ePlantafelTyp = " +
                                                       PlantafelTyp.PlanungProduktiv.ID));
            }

            throw new InvalidOperationException("Dieser PlantafelTyp kann mehrmals vorkommen.");
        }

        /// <summary>
        /// Returns the board number for the given ID as read from flsplantafel.
        /// </summary>
        public static string GetNummer(int FlsPlantafelID) => (string) DbConnection.Current
                                                                                   .getScalar(
                                                                                       "SELECT aNummer FROM flsplantafel "
                                                                                     + "WHERE FlsPlantafelID = " + FlsPlantafelID);

        #endregion
    }
}
