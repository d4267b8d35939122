using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Data;
using System.Linq;
using WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    /// <summary>
    /// Door record that keeps the tueren row, its room and its locking permission in step; several
    /// constructors write to the database straight away.
    /// </summary>
    public class Tür: IDatensatz, IDatabaseRow
    {
        private int türID;
        private int? berechtigungsID;
        private Schließberechtigung schließberechtigung;
        private string bezeichnung;
        private string kennzeichen;
        private Raum raum;
        private bool dirty=false;
        private bool deleted=false;
        private bool isNew = false;
        protected DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        /// <summary>
        /// Inserts a new door row at once: the door joins the room's list, gets the next free
        /// TuerID, a default permission is created, and the row is written with an empty label.
        /// </summary>
        public Tür(Raum raum):base()
        {
            // base ... neu einfügen
            SetModified();
            isNew = true;
            
            this.raum = raum;

            // der Raum zuübergeben, damit zB in DbHelperTür.HasDuplicate() korrekt abgefragt werden kann
            // ob es Duplikate gibt, die sich in demselben Raum befinden           
            raum.Türen.Add(this);

            // neue ID generieren anhand neue tür erstellen (mit leereren oder Standartwerten belegt)
            türID = dbConn.NextAvailableID("tueren", "TuerID");
            // eine (standart) Berechtigung erstellen und die dazu erforderlichen ID's generieren
            BerechtigungsID = new Schließberechtigung(this).ID;

           
            // ((leere) Tür) hinzufügen
            dbConn.InsertValues("tueren",
                       new Parameter("TuerID", türID),
                       new Parameter("RaumID", this.raum.ID),
                       new Parameter("aKennzeichen", ""),
                       new Parameter("BerechtigungsID", this.BerechtigungsID));          
            
        }

        
        
        // Konstruktor für LEERE Tür
        public Tür(Raum raum, bool isEmpty)
        {
            // With isEmpty false nothing is set, so the door keeps ID 0 and has no room.
            if (isEmpty==true)
            {
                // wenn alle attribute leer

                // base ... neu einfügen
                isNew = true;

                // raum
                this.raum = raum;

                // der Raum zuübergeben, damit zB in DbHelperTür.HasDuplicate() korrekt abgefragt werden kann
                // ob es Duplikate gibt, die sich in demselben Raum befinden           
                raum.Türen.Add(this);

                // neue ID generieren anhand neue tür erstellen (mit leereren oder Standartwerten belegt)                
                türID = dbConn.NextAvailableID("tueren", "TuerID");

                // eine (leere) Berechtigung erstellen und die dazu erforderlichen ID's generieren
                BerechtigungsID = new Schließberechtigung(this,true).ID;
                
                // Unlike the other constructor this row is flagged bLeer and dirty stays false.
                dbConn.InsertValues("tueren",
                                    new Parameter("TuerID", türID),
                                    new Parameter("aKennzeichen", ""),
                                    new Parameter("RaumID", this.raum.ID), 
                                    new Parameter("bLeer",true),
                                    new Parameter("BerechtigungsID", this.BerechtigungsID));         
            }
        }

        /// <summary>
        /// ohne oberbereich
        /// </summary>
        /// <param name="türID"></param>
        /// <param name="ohneOberbereich"></param>
        public Tür(int türID, bool ohneOberbereich = false)
        {
            this.türID = türID;
            if (ohneOberbereich)
            {
                LoadLightly();
            }
            else
            {
                // Existence check first, so an unknown ID gives an unloaded door rather than the
                // exception from Load.
                if (TürExistiert(türID))
                {
                    Load();
                }
            }
        }


        /// <summary>
        /// leere Tür 
        ///  
        /// nur türID wird zugewiesen
        /// </summary>
        /// <param name="türID"></param>
        /// <param name="isEmpty"></param>
        public Tür(int türID, bool isEmpty, bool ohneOberbereich = false)
        {
            if(isEmpty==true)
            {
                this.türID = türID;

                // Only the room is looked up; a missing door row gives RaumID 0 and a Raum(0).
                if (ohneOberbereich==false)
                {
                    int raumID = DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT RaumID FROM tueren where TuerID={0}", this.türID)), 0);

                    this.raum = new Raum(raumID);

                    // der Raum zuübergeben, damit zB in DbHelperTür.HasDuplicate() korrekt abgefragt werden kann
                    // ob es Duplikate gibt, die sich in demselben Raum befinden           
                    raum.Türen.Add(this);
                }
            }
        }

        public int ID
        {
            get
            {
                // Invalid IDs are reported as 0, never as the raw field value.
                return DatensatzToolkit.IsValidID(türID) ? türID : 0;
            }
        }


        public int? BerechtigungsID
        {
            get
            {
                // An invalid or null ID reads as 0, so callers see 0 rather than null.
                return DatensatzToolkit.IsValidID(berechtigungsID) ? berechtigungsID : 0;
            }
            set
            {
                this.berechtigungsID = value;
                // Null or non-positive IDs leave the previous Schließberechtigung object in place.
                if (value > 0)
                {
                    // isEmpty depends on kennzeichen and bezeichnung, so the label must be set
                    // before this setter to pick the empty permission variant.
                    if(!isEmpty)
                    this.schließberechtigung = new Schließberechtigung((int)berechtigungsID);
                    else
                        this.schließberechtigung = new Schließberechtigung((int)berechtigungsID,true);
                }
            }
        }

        public string Kennzeichen
        {
            get
            {
                return kennzeichen;
            }

            set
            {
                kennzeichen = value;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }

            set
            {
                bezeichnung = value;
            }
        }



        public Schließberechtigung Schließberechtigung
        {
            get
            {
                return schließberechtigung;
            }

            set
            {
                schließberechtigung = value;
                // Wert wird aber nicht in db geschrieben (wird nur als referenz gesetzt)
                berechtigungsID = (value == null ? 0 : value.ID);
            }
        }


        public bool isEmpty
        {
            get
            {
                // A label of a single space counts as empty, the same value Save writes for a null
                // label.
                return (string.IsNullOrEmpty(kennzeichen) | kennzeichen == " ") & string.IsNullOrEmpty(bezeichnung) ;
            }
        }


        public Raum Raum
        {
            get
            {
                return raum;
            }
            set
            {
                raum = value;
                
                // sorgt für keine Doppelungen in der Türenliste zu diesem Raum
                if (Raum.Türen.Where(t => t.ID == ID).Count() == 0)
                {
                    raum.Türen.Add(this);
                }
            }
        }

        public bool IsDuplikat
        {
            get
            {
                // Counts doors across the whole table with this label, not only in this room.
                int? doppeltesVorkommen = DbTools.ToNullsafeInt(dbConn.getScalar("SELECT COUNT(*) FROM tueren WHERE aKennzeichen='" + SqlText(kennzeichen) + "'"));
                // Needs more than one row, so the door itself counts; blank or single-space labels
                // are never duplicates.
                return DbTools.ToNullsafeInt(doppeltesVorkommen, 0) > 1 && !string.IsNullOrEmpty(kennzeichen) & kennzeichen != " ";
            }
        }


        public Tür Duplikat
        {
            get
            {
                if (IsDuplikat == false)
                {
                    return null;
                }

                // TuerID der anderen Tür mit demselben Kennzeichen ermitteln
                int? id = DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT TuerID FROM tueren WHERE aKennzeichen='{0}' AND TuerID<>{1}", SqlText(this.kennzeichen), this.ID)), 0);
                // When no other row matches, id is 0 and a door with ID 0 is built.
                return new Tür((int)id);
            }
        }


        public string DataString
        {
            get
            {
                // Leading 5 is a fixed prefix of this string.
                return string.Format("5 - {0}  - {1} - {2}",
                 this.ID, this.kennzeichen, this.bezeichnung);
            }
        }

        public string TürString
        {
            get
            {
                string text = kennzeichen;
                if (!string.IsNullOrEmpty(bezeichnung))
                {
                    // Example: label "T1" and name "Ost" give "T1 • Ost"; without a name only
                    // "T1".
                    text += " • " + bezeichnung;
                }
                return text;
            }
        }



        public string Anlagentyp
        {
            get
            {
                if (IsDuplikat == false)
                {
                    return Sprachtools.Translate("Tür");
                }
                return Sprachtools.Translate("Tür") + " (" + Sprachtools.Translate("Türduplikat") + ")";
            }
        }

        #region IDatensatz Members

        public bool Modified
        {
            get { return dirty; }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }


        /// <summary>
        /// Reads the row and its room. Any failure, including a missing row, surfaces as
        /// ZephirRecordNotFoundException with a load error text.
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx(string.Format("SELECT * FROM tueren WHERE TuerID={0}", this.ID)))
                {
                    if (!dr.Read())
                    {
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));
                    }
                    kennzeichen = dr.GetString("aKennzeichen");
                    bezeichnung = dr.GetString("aBezeichnung");
                    int value = dr.GetNullsafeInt("RaumID", 0);
                    raum = new Raum(value);
                    BerechtigungsID = dr.GetNullableInt("BerechtigungsID");

                    // der Raum zuübergeben, damit zB in DbHelperTür.HasDuplicate() korrekt abgefragt werden kann
                    // ob es Duplikate gibt, die sich in demselben Raum befinden           
                    if (raum != null && !raum.Türen.Contains(this))
                    {
                        raum.Türen.Add(this);
                    }

                }
            }
            catch(Exception)
            {
                // The original exception is dropped here, unlike Save which passes it on.
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden der Tür aufgetreten"));
            }
        }

        /// <summary>
        /// Tür ohne Oberbereich laden
        /// </summary>
        public void LoadLightly()
        {
            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx(string.Format("SELECT * FROM tueren WHERE TuerID={0}", this.ID)))
                {
                    if (dr.Read())
                    {
                        kennzeichen = dr.GetString("aKennzeichen");
                        bezeichnung = dr.GetString("aBezeichnung");
                        BerechtigungsID = dr.GetNullableInt("BerechtigungsID");
                    }
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden der Tür aufgetreten"));
            }
        }

        public void Save()
        {
            try
            {
                // A null label is stored as a single space; a permission ID of 0 becomes null; a
                // missing room is stored as RaumID 0.
                dbConn.UpdateValues("tueren", String.Format("TuerID={0}", this.ID),
                               new Parameter("aKennzeichen", kennzeichen ?? " "),
                               new Parameter("aBezeichnung", bezeichnung),
                               new Parameter("bLeer",this.isEmpty),
                               new Parameter("BerechtigungsID", (berechtigungsID == 0 ? null : berechtigungsID)),
                               new Parameter("RaumID",this.Raum!=null ?  this.Raum.ID : 0));

                // Schließberechtigung (=Berechtigungssatz) speichern
                if (this.schließberechtigung != null && this.schließberechtigung.ID > 0)
                {
                    // Saved after the door row, and only when the permission has a positive ID.
                    this.Schließberechtigung.Save();
                }

                isNew = false;
                dirty = false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Tür aufgetreten"), ex);
            }
        }

        /// <summary>
        /// A new door is deleted from the database. The permission is only discarded when no other
        /// door shares this label, since shared permissions would be lost for those doors as well.
        /// </summary>
        public void Discard()
        {
            dirty = false;
            if (isNew)
            {
                Delete();
            }
            // wenn das Schließberechtigungsobjekt noch nicht gelöscht ist
            if (this.Schließberechtigung != null && this.Schließberechtigung.Deleted == false)
            {
                // dann discarden.
                // wenn mehrere Türen auf eine identische Berechtigung verweisen, dann sind die anderen
                // Türen auch von dem Discard betroffen aufgrund der Löschung des 
                // zB IsNew() Objekts dieser Schließberechtigung!! 

                // deshalb löschen wir die Berechtigung auch dann nicht, wenn sie von mehr als einer Tür referenziert wird 
                // Discards von Objekten mit Business Logik sollten ihm eigenem Programmkontext stattfinden
                if (IsDuplikat == false)
                {
                    this.Schließberechtigung.Discard();
                }
            }
        }

        public void Delete()
        {
            try
            {
                dirty = false;
                // Set before the delete so the flag holds even if a later step throws.
                deleted = true;

                // Führt KEIN CONSTRAINT CHECK durch, es wird nur 'getroffen' gelöscht                               

                // diese Tür löschen     
                dbConn.nonquery(string.Format("DELETE FROM tueren WHERE TuerID={0}",this.ID));

                // diese Tür aus der Liste des Raums entfernen um wiederholtes id-löschen zu verhindern
                if (raum != null)
                {
                    // Removal before the room check below, so Türanzahl no longer counts this
                    // door.
                    raum.Türen.Remove(this);
                }

                // Counts the other doors with the same label after this row is gone; the name
                // reads true when exactly one remains.
                bool istKeinDuplikat = DbTools.ToNullsafeInt(dbConn.getScalar(String.Format("SELECT COUNT(*) FROM tueren WHERE aKennzeichen='{0}' AND TuerID<>{1}", SqlText(this.kennzeichen) ,this.ID))) == 1;

                // wenn die Schließberechtigung eine Id besitzt und demselben Kennzeichen zugewiesen ist aber keine Duplikat Türe ist ...
                if (this.Schließberechtigung != null && this.Schließberechtigung.Deleted == false && IsDuplikat == false & istKeinDuplikat==false)
                {
                    // ... so kann die Schließberichtung gelöscht werden
                    this.Schließberechtigung.Delete();
                }
               else if (IsDuplikat == false & istKeinDuplikat == false)
                {
                    // vorkehrung falls noch referenzen aus der berechtigungsschlussel Tabelle existieren (für den Fall vergessen der Löschung)
                    dbConn.nonquery(string.Format("DELETE FROM schliessberechtigungen WHERE AnlagenID={0} AND AnlagenTyp=4",this.ID));
                }

                // A room that is left empty with no doors is deleted with its last door.
                if (deleted && raum != null && raum.isEmpty && raum.Türanzahl==0)
                {
                    raum.Delete();
                }
            }
            catch (Exception)
            {
                // Every failure in Delete, including one from raum.Delete, becomes this message
                // without the inner exception.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Tür aufgetreten"));
            }

            
        }


        /// <summary>
        /// Kopie der Tür
        /// </summary>
        public void Copy(Tür kopie)
        {
            this.bezeichnung = kopie.bezeichnung;
            this.kennzeichen = kopie.Kennzeichen;
            
            // kennzeichen kopieren
            if (kennzeichen != null && kennzeichen.Length < 85 && dbConn.getScalar(
                string.Format("SELECT aKennzeichen FROM tueren WHERE aKennzeichen='{0}{1}'",
                    SqlText(this.kennzeichen),
                    SqlText(Sprachtools.Translate(" - Kopie")))) == null)
            {
                this.kennzeichen = this.kennzeichen + Sprachtools.Translate(" - Kopie");
            }
            else
            {
                this.kennzeichen = "";
            }

            // schließberechtigung kopieren
            if (kopie.schließberechtigung != null)
            {
                // Copies into this door's own permission, so this door must already have one or
                // this throws.
                this.Schließberechtigung.Copy(kopie.schließberechtigung);
            }
        }

        /// <summary>
        /// Duplikat des Tür
        ///   
        /// Argument: Tür kopie, die referenziert werden soll
        /// </summary>
        /// <param name="kopie"></param>
        public void Duplicate(Tür kopie)
        {          
            this.bezeichnung = kopie.bezeichnung;
            this.kennzeichen = kopie.Kennzeichen;
           
            // schließberechtigung referenzieren
            if (kopie.schließberechtigung != null)
            {
                this.Schließberechtigung = kopie.Schließberechtigung;
            }
        }

        public void SetModified()
        {
            this.dirty = true;
        }
        #endregion




        /// <summary>
        /// With a blank label checks by ID; otherwise checks by label alone and the ID is ignored.
        /// </summary>
        public static bool TürExistiert(int ID,string kennzeichen=null)
        {
            if(string.IsNullOrEmpty(kennzeichen) || kennzeichen==" ")
            {
                return DbConnection.Current.getScalar(string.Format("SELECT TuerID FROM tueren WHERE TuerID={0}", ID)) != null;
            }
            return DbConnection.Current.getScalar("SELECT TuerID FROM tueren WHERE aKennzeichen='" + SqlText(kennzeichen) + "'") != null;
        }

        public static bool TürDuplikatExistiert(string kennzeichen)
        {
            // count ergibt max 2 (tür und duplikat mit selben Kennzeichen)
            return (DbTools.ToNullableInt(DbConnection.Current.getScalar("SELECT COUNT(*) FROM tueren WHERE aKennzeichen='" + SqlText(kennzeichen) + "'"))??0) == 2;
        }

        private static string SqlText(string text)
        {
            // Doubles single quotes for use inside SQL string literals; null stays null.
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
