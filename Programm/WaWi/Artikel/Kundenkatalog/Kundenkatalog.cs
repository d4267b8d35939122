using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Kundenkatalog
{
    /// <summary>
    /// Customer-specific article record in the kundenartikelstamm table. Modified is raised by the
    /// setters and cleared only by Save and Discard. RowLocker guards concurrent editing.
    /// </summary>
    public class Kundenkatalog : ILockableDatensatz
    {
        #region Kontruktoren
        /// <summary>
        /// Erzeugt einen neuen Kundenkatalog
        /// </summary>
        public Kundenkatalog()
        {
        }

        /// <summary>
        /// Erzeugt eine neue Instanz von <see cref="Kundenkatalog"/>
        /// </summary>
        /// <param name="ID">ID des <see cref="Kundenkatalog"/>s, der geladen werden soll</param>
        public Kundenkatalog(int ID)
        {
            // This throws ApplicationException if no row has this ID, because Load is given a
            // non-null Current and then checks for an empty result.
            Load(this, $"SELECT * FROM kundenartikelstamm WHERE KundenartikelStammID={ID}");
        }

        #endregion

        #region Felder
        private DataRowLocker rowLocker;
        private DbConnection dbConn = DbConnection.Current;

        private Variante variante;
        private Kunde kunde;
        private bool deleted;

        private bool einkaufkonsignation;
        /// <summary>
        /// New records default to being proposed in documents. Load overwrites this from
        /// bVorschlagen.
        /// </summary>
        private bool inBelegVorschlagen = true;
        private bool modified;
        private bool verkaufkonsignation;
        private int id;

        private int kundenID;
        private int variantenID;

        private string bezeichnung1 = string.Empty;
        private string bezeichnung2 = string.Empty;

        private string nummer = string.Empty;
        #endregion

        #region private Properties
        /// <summary>
        /// The locker is created lazily from the stored VersionHash. It stays null while the record
        /// is unsaved (id 0) or the row no longer exists, and Editiermodus treats that null as
        /// editable.
        /// </summary>
        private DataRowLocker RowLocker
        {
            get
            {
                if (rowLocker == null && id > 0)
                {
                    using (IDataReaderEx reader = dbConn.getResultReaderEx($"SELECT VersionHash FROM kundenartikelstamm WHERE KundenartikelStammID={id}"))
                        if (reader.Read())
                            rowLocker = CreateDataRowLocker(Convert.ToUInt64(reader.GetInt64("VersionHash")));
                }
                return rowLocker;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Die Variante
        /// </summary>
        public Variante Artikel
        {
            // The variant is loaded once and cached. Setting VariantenID directly does not clear
            // this cache.
            get
            {
                if (variante != null)
                    return variante;
                if (variantenID.IsValidID())
                    return variante = Variante.Load(variantenID);
                return null;
            }
            // Assigning null stores the null-safe ID of null. Assigning a different article marks
            // the record modified through the VariantenID setter.
            set
            {
                variante = value;
                VariantenID = value.GetNullSafeID();
            }

        }

        /// <summary>
        /// Der Kunde
        /// </summary>
        public Kunde Kunde
        {
            // The customer is cached after the first load, in the same way as Artikel. A changed
            // KundenID does not reset it.
            get
            {
                if (kunde != null)
                    return kunde;
                if (kundenID.IsValidID())
                    return kunde = new Kunde(kundenID);
                return null;
            }
            set
            {
                kunde = value;
                KundenID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Gibt an ob der Editiermodus aktiv ist
        /// </summary>
        public bool Editiermodus => RowLocker == null || rowLocker.Editiermodus;

        /// <summary>
        /// Gibt an, ob der Artikel beim ausgehenden EK-Konsi verwendet wird
        /// </summary>
        public bool EinkaufKonsignation
        {
            // Like the other setters, the two consignment flags call SetModified on a change.
            get => einkaufkonsignation;
            set
            {
                if (einkaufkonsignation != value)
                    SetModified();
                einkaufkonsignation = value;
            }
        }

        /// <summary>
        /// Gibt oder setzt einen Boolean Wert, welcher angeibt ob dieser Artikel vorgeschlagen werden soll
        /// </summary>
        public bool InBelegVorschlagen
        {
            get => inBelegVorschlagen;
            set
            {
                // Re-assigning the same value keeps an unchanged record unmodified.
                if (inBelegVorschlagen != value)
                {
                    SetModified();
                    inBelegVorschlagen = value;
                }
            }
        }

        /// <summary>
        /// Gibt an, ob der Datensatz neu ist
        /// </summary>
        public bool IsNew => id == 0;

        /// <summary>
        /// Gibt an, ob der Datensatz geändert wurde
        /// </summary>
        public bool Modified => !deleted && (modified || IsNew);

        /// <summary>
        /// Gibt an, ob der Artikel beim ausgehenden VK-Konsi verwendet wird
        /// </summary>
        public bool VerkaufKonsignation
        {
            get => verkaufkonsignation;
            set
            {
                if (verkaufkonsignation != value)
                    SetModified();
                verkaufkonsignation = value;
            }
        }

        /// <summary>
        /// Gibt die ID des Datensatzes zurück
        /// </summary>
        public int ID => id;

        /// <summary>
        /// Gibt die KundenID des Kundenartikelsatzes zurück bzw. setzt diese
        /// </summary>
        /// <remarks>
        /// Wird versucht die ID auf einen anderen Wert zu setzen, wird der Datensatz als geändert markiert, falls dies noch nicht der Fall ist 
        /// </remarks>    
        public int KundenID
        {
            get => kundenID;
            set
            {
                if (kundenID != value)
                    SetModified();
                kundenID = value;
            }
        }

        /// <summary>
        /// Gibt die VariantenID des Kundenartikelsatzes zurück bzw. setzt diese
        /// </summary>
        /// <remarks>
        /// Wird versucht die ID auf einen anderen Wert zu setzen, wird der Datensatz als geändert markiert, falls dies noch nicht der Fall ist 
        /// </remarks>
        public int VariantenID
        {
            get => variantenID;
            set
            {
                if (variantenID != value)
                    SetModified();
                variantenID = value;
            }
        }

        /// <summary>
        /// Gibt die Bezeichnung 1 des Kundenartikelsatzes zurück bzw. setzt diese
        /// </summary>
        /// <remarks>
        /// Wird versucht die Bezeichnung auf einen anderen Wert zu setzen, wird der Datensatz als geändert markiert, falls dies noch nicht der Fall ist 
        /// </remarks>    
        public string Bezeichnung1
        {
            get => bezeichnung1;
            set
            {
                // Null and empty both normalise to string.Empty. This keeps the field non-null for
                // the database parameters and avoids a spurious modification when "" replaces
                // null.
                if (string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(bezeichnung1))
                    {
                        bezeichnung1 = string.Empty;
                        SetModified();
                    }
                }
                else
                {
                    if (bezeichnung1 != value)
                        SetModified();
                    bezeichnung1 = value;
                }
            }
        }

        /// <summary>
        /// Gibt die Bezeichnung 2 des Kundenartikelsatzes zurück bzw. setzt diese
        /// </summary>
        /// <remarks>
        /// Wird versucht die Bezeichnung auf einen anderen Wert zu setzen, wird der Datensatz als geändert markiert, falls dies noch nicht der Fall ist 
        /// </remarks>    
        public string Bezeichnung2
        {
            get => bezeichnung2;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(bezeichnung2))
                    {
                        bezeichnung2 = string.Empty;
                        SetModified();
                    }
                }
                else
                {
                    if (bezeichnung2 != value)
                        SetModified();
                    bezeichnung2 = value;
                }
            }
        }

        /// <summary>
        /// Gibt die Artikelnummer des Kundenartikelsatzes zurück bzw. setzt diese
        /// </summary>
        /// <remarks>
        /// Wird versucht die Nummer auf einen anderen Wert zu setzen, wird der Datensatz als geändert markiert, falls dies noch nicht der Fall ist 
        /// </remarks>    
        public string Nummer
        {
            get => nummer;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(nummer))
                    {
                        nummer = string.Empty;
                        SetModified();
                    }
                }
                else
                {
                    // The number is compared and stored trimmed, matching Load, which also trims
                    // aNummer. Setting " 42 " on a record holding "42" does not mark it modified.
                    if (nummer != value.Trim())
                        SetModified();
                    nummer = value.Trim();
                }
            }
        }
        #endregion

        #region private Methoden
        /// <summary>
        /// Locks are keyed by table, key column, this ID and the row's VersionHash for the current
        /// user.
        /// </summary>
        private DataRowLocker CreateDataRowLocker(ulong VersionHash)
        {
            return new DataRowLocker(User.Current, "kundenartikelstamm", "KundenartikelStammID", ID, VersionHash);
        }


        #endregion

        #region Methoden
        /// <summary>
        /// Löscht den Datensatz aus der DB
        /// </summary>
        public void Delete()
        {
            // Only persisted rows are deleted from the database. Resetting id to 0 makes IsNew
            // true, but the deleted flag keeps Modified false.
            if (id > 0)
            {
                dbConn.nonquery($"DELETE FROM kundenartikelstamm WHERE KundenartikelStammID={id}");
                id = 0;
            }
            deleted = true;
        }

        /// <summary>
        /// Führt eine Kollisionsabfrage auf den Kundenartikelstamm durch
        /// </summary>
        /// <returns>Kollidierender <see cref="Kundenkatalog"/>, null wenn eine solcher nicht vorhanden ist</returns>
        public Kundenkatalog LadeKollision()
        {
            // Finds another row with the same customer and variant, excluding this one. For a new
            // record id is 0, so every matching row counts. Only the first hit is returned.
            List<Kundenkatalog> enumer = Load(null, $"SELECT * FROM kundenartikelstamm WHERE KundenID={kundenID} AND VariantenID={variantenID} AND NOT KundenartikelStammID={id}");

            if (enumer.Count != 0)
                return enumer[0];
            else return null;
        }

        /// <summary>
        /// Entfernt die Ressourcensperre 
        /// </summary>
        public void LeaveEditmode()
        {
            // Does nothing if no locker was ever created, for example on a new unsaved record.
            rowLocker?.LeaveEditmode();
        }

        /// <summary>
        /// Versetzt den <see cref="Datensatz"/> in den Editiermodus. Gibt wahr zurück wenn der Datensatz editiert werden kann.
        /// </summary>
        /// <returns>Ergebnis der Aktion</returns>
        public bool QueryEditmode()
        {
            // A record without a locker (unsaved or missing row) can never enter edit mode here.
            if (RowLocker == null) return false;

            try
            {
                return rowLocker.QueryEditmode();
            }
            catch (EditmodeFailedException ex)
            {
                // The lock conflict is rethrown as ApplicationException with the holder's name, so
                // callers see a user-facing message.
                throw new ApplicationException(Sprachtools.Translate("Der Kundenartikel kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird.", ex.User.VollName));
            }
        }

        /// <summary>
        /// Verwirft alle Änderungen, die am Datensatz vorgenommen wurden (modified = false)
        /// </summary>
        public void Discard()
        {
            // Discarding a never-saved record marks it deleted, so Modified becomes false and it
            // is not saved later by accident.
            modified = false;
            if (IsNew)
                deleted = true;
        }

        /// <summary>
        /// Speichert den Kundenartikelsatz
        /// </summary>
        public void Save()
        {
            // Customer and variant are mandatory. Save stops before any database write if either
            // ID is 0.
            if (kundenID == 0)
                throw new ApplicationException(Sprachtools.Translate("Es muss ein Kunde ausgewählt sein, um den Datensatz speichern zu können."));
            if (variantenID == 0)
                throw new ApplicationException(Sprachtools.Translate("Es muss ein Stammartikel ausgewählt sein, um den Datensatz speichern zu können."));


            Parameter[] kundenArtikelStammParameter = {  new Parameter("VariantenID", variantenID),
                                                         new Parameter("KundenID", kundenID),
                                                         new Parameter("aNummer", nummer),
                                                         new Parameter("aBez1", bezeichnung1),
                                                         new Parameter("aBez2", bezeichnung2),
                                                         new Parameter("bVorschlagen", inBelegVorschlagen?1:0),
                                                         new Parameter("bVerkaufKonsignation", verkaufkonsignation),
                                                         new Parameter("bEinkaufKonsignation", einkaufkonsignation)
            };

            if (id == 0)
            {
                id = dbConn.InsertValues_ID("kundenartikelstamm", kundenArtikelStammParameter);
                // A freshly inserted row gets a locker without a version hash and is locked at
                // once, so the creator keeps editing it. The lock result is ignored.
                rowLocker = new DataRowLocker(User.Current, "kundenartikelstamm", "KundenartikelStammID", ID);
                QueryEditmode();
            }
            else
                dbConn.UpdateValues("kundenartikelstamm", $"KundenartikelStammID={id}", kundenArtikelStammParameter);

            modified = false;
        }

        /// <summary>
        /// Setzt den Datensatz als zur Aktualisierung vorgemerkt (modified = true)
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// With Current set, every row is written into that same instance, so the last row wins.
        /// The method throws if no row was found. With null, a new instance is created per row.
        /// </summary>
        private static List<Kundenkatalog> Load(Kundenkatalog Current, string Query)
        {
            List<Kundenkatalog> retVal = new List<Kundenkatalog>();

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(Query))
            {
                while (reader.Read())
                {
                    Kundenkatalog current = (Current == null) ? new Kundenkatalog() : Current;

                    current.id = reader.GetInt32("KundenartikelStammID");
                    current.variantenID = reader.GetInt32("VariantenID");
                    current.kundenID = reader.GetInt32("KundenID");
                    current.nummer = reader.GetString("aNummer").Trim();
                    current.bezeichnung1 = reader.GetString("aBez1");
                    current.bezeichnung2 = reader.GetString("aBez2");
                    current.inBelegVorschlagen = reader.GetInt16("bVorschlagen") == 1;
                    current.verkaufkonsignation = reader.GetBoolean("bVerkaufKonsignation");
                    current.einkaufkonsignation = reader.GetBoolean("bEinkaufKonsignation");
                    // Each loaded record carries a locker built from the row version read in the
                    // same query.
                    current.rowLocker = current.CreateDataRowLocker(Convert.ToUInt64(reader.GetInt64("VersionHash")));
                    retVal.Add(current);
                }
            }
            if (Current != null && retVal.Count == 0) throw new ApplicationException(Sprachtools.Translate("Der Katalogartikel wurde nicht gefunden."));
            return retVal;
        }
        /// <summary>
        /// Lädt einen Kundenartikelsatz anhand der angegebenen Parameter aus der Datenbank
        /// </summary>
        /// <param name="Kunde"></param>
        /// <param name="Variante"></param>
        /// <param name="Nummer"></param>
        /// <param name="NurVorzuschlagende"></param>
        /// <returns></returns>
        public static List<Kundenkatalog> LoadKundenkatalogartikel(Kunde Kunde, Variante Variante, string Nummer, bool NurVorzuschlagende)
        {
            // Each criterion is appended as " AND ..." and the first one is later turned into
            // WHERE. With no criteria all rows are returned.
            string Filter = string.Empty;

            if (Kunde != null)
                Filter += $" AND KundenID={Kunde.ID}";

            if (Variante != null)
                Filter += $" AND VariantenID={Variante.ID}";

            if (!string.IsNullOrEmpty(Nummer))
                Filter += $" AND aNummer='{DatabaseLibrary.DbTools.Escape(Nummer)}'";

            if (NurVorzuschlagende)
                Filter += " AND bVorschlagen=1";


            //Whereclause extrahierren
            if (Filter.StartsWith(" AND "))
                Filter = " WHERE " + Filter.Substring(5);

            return Load(null, $"SELECT * FROM kundenartikelstamm{Filter}");
        }
        #endregion
    }
}
