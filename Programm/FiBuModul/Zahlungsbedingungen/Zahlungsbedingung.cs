using System;
using System.Data;
using System.Linq;
using System.Text;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.SpecialControls;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Misc;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Mandanten;

namespace FiBuModul.Zahlungsbedingungen
{
    /// <summary>
    /// One row of the zahlungsbedingungen table. The constructors taking a User or an existing term
    /// insert a row at once, and the loading constructors throw ApplicationException when no row
    /// matches.
    /// </summary>
    public class Zahlungsbedingung : ILockableDatensatz, IDatabaseRow
    {
        [ZephirNonSerialisable()]
        public DbConnection dbConn;
        [ZephirNonSerialisable()]
        public readonly User User;

        private DataRowLocker rowVersionInfo = null;
        private LaufendeNummer lfdnr = null;
        private MehrsprachenText mehrsprachenText = null;

        private ZephirDate datumFällig = null;
        private ZephirDate datumSkonto1 = null;
        private ZephirDate datumSkonto2 = null;
        private bool datevsperre = false;
        private bool deleted = false;
        private bool fixeTermine = false;
        private bool folgemonat = false;
        private bool isnew = false;
        private bool modified = false;
        public decimal SkontoSatz = 0;
        public decimal SkontoSatz2 = 0;
        private int hidden = 0;
        private int mehrsprachenTextID = 0;
        private int nettoTage = 0;
        private int skontoTage = 0;
        private int skontoTage2 = 0;
        public int ZahlungsbedingungenID = 0;
        private string beschreibung;
        private string bezeichnung;
        public string Matchcode;

        /// <summary>
        /// Erstellt eine neue Zahlungsbedingung und speichert sie direkt
        /// Die Eigenschaften müssen danach gesetzt und die Zahlungsbedingung über
        /// "Save()" abgespeichert werden. Ansonsten wird die Zahlungsbedingung wieder
        /// gelöscht.
        /// </summary>
        public Zahlungsbedingung(User User)
        {
            this.User = User;
            dbConn = this.User.Datenbankverbindung;

            try
            {
                // The row number and the insert share one transaction, so a failed insert rolls
                // back the reserved number as well.
                dbConn.BeginTransaction_OBSOLETE();

                modified = true;
                isnew = true;

                // Unlike the copy constructor, this passes true as the last argument. The number
                // is saved only in Save while IsNew is true.
                lfdnr = new LaufendeNummer(dbConn, false, "zahlungsbedingungen", "aMatchcode", " 1=1 ", true);
                Matchcode = lfdnr.Nummer;

                InsertNew();
             
                
                dbConn.Commit_OBSOLETE();

                // The locker is created only after the commit, so it refers to the committed ID.
                rowVersionInfo = CreateDataRowLocker();
            }
            catch (Exception e)
            {
                // The row is never committed here. Rethrowing with "throw e" resets the stack
                // trace to this line.
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        public Zahlungsbedingung(Zahlungsbedingung AktZahlungsbedingung)
        {
            this.User = AktZahlungsbedingung.User;
            this.dbConn = AktZahlungsbedingung.dbConn;


            try
            {
                modified = true;
                isnew = true;

                dbConn.BeginTransaction_OBSOLETE();

                lfdnr = new LaufendeNummer(dbConn, false, "zahlungsbedingungen", "aMatchcode", " 1=1 ", false);

                // Duplicating the text gives the copy its own translations. Sharing the source's
                // TextID would let an edit or delete of one term change the other.
                if (AktZahlungsbedingung.MehrsprachenTextID.IsValidID())               
                {
                    mehrsprachenTextID = MehrsprachenText.Duplicate(DbConnection.Current, AktZahlungsbedingung.MehrsprachenTextID);
                    mehrsprachenText = new MehrsprachenText(User.Current, mehrsprachenTextID, false);
                }
                Matchcode = lfdnr.Nummer;

                // The insert comes before the values are copied, so the new row holds only ID,
                // Matchcode and bHidden = 0 until Save is called.
                InsertNew();

                SkontoTage = AktZahlungsbedingung.SkontoTage;
                NettoTage = AktZahlungsbedingung.NettoTage;
                SkontoSatz = AktZahlungsbedingung.SkontoSatz;
                SkontoTage2 = AktZahlungsbedingung.SkontoTage2;
                SkontoSatz2 = AktZahlungsbedingung.SkontoSatz2;
                beschreibung = AktZahlungsbedingung.Beschreibung;
                // The plain text goes through the Bezeichnung setter, which turns it into RTF
                // again without writing the text table.
                Bezeichnung = RichTextConverter.ConvertToTextIfNot(AktZahlungsbedingung.Bezeichnung);//Konvertieren nicht direkt in die Texttabelle, sonst wird eine neue angelegt
                FixeTermine = AktZahlungsbedingung.FixeTermine;
                Folgemonat = AktZahlungsbedingung.Folgemonat;
                Datevsperre = AktZahlungsbedingung.Datevsperre;               

                rowVersionInfo = CreateDataRowLocker();

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }



        }

        /// <summary>
        /// Lädt die Zahlungsbedingung mit dem gegebenen Matchcode aus der DB
        /// </summary>
        public Zahlungsbedingung(User User,string Matchcode)
        {
            this.User = User;
            dbConn = this.User.Datenbankverbindung;

            // The Matchcode goes through DbTools.ValueToDBValue before it is added to the SQL
            // string.
            Load("amatchcode = " + DbTools.ValueToDBValue(Matchcode));

            rowVersionInfo = CreateDataRowLocker();
        }

        /// <summary>
        /// Creates the object without a row, locker or Matchcode. The LadenOderErstellen methods
        /// only use it to try Load. The bool only sets this overload apart.
        /// </summary>
        private Zahlungsbedingung(User User, bool Priv)
        {
            this.User = User;
            dbConn = this.User.Datenbankverbindung;
        }

        /// <summary>
        /// Lädt die Zahlungsbedingung aus der DB
        /// </summary>
        public Zahlungsbedingung(User User,int ZahlungsbedingungenID)
        {
            this.User = User;
            dbConn = this.User.Datenbankverbindung;
            Load("ZBEDID=" + ZahlungsbedingungenID.ToString());

            rowVersionInfo = CreateDataRowLocker();
        }


        /// <summary>
        /// Gibt den LaufendeNummer-Datensatz dieser Zahlungsbedingung zurück
        /// </summary>
        /// <returns></returns>
        public LaufendeNummer LaufendeNummer
        {
            get { return lfdnr; }
        }


        /// <summary>
        /// der Mehrsprachige Text
        /// </summary>
        public MehrsprachenText MehrsprachenText
        {
            // Loads the text the first time it is read, if an ID is set. Setting this to null
            // while the ID stays non-zero makes the next read load the text again.
            get
            {
                if (this.mehrsprachenText == null && mehrsprachenTextID != 0)//setzt die Variable in Abhängigkeit des Objektes nach
                {
                    this.mehrsprachenText = new MehrsprachenText(User.Current, mehrsprachenTextID, false);
                }
                return mehrsprachenText;
            }
            set
            {
                mehrsprachenText = value;
            }
        }


        public ZephirDate DatumFällig
        {
            get { return datumFällig; }
            set { datumFällig = value; }
        }

        public ZephirDate DatumSkonto1
        {
            get { return datumSkonto1; }
            set { datumSkonto1 = value; }
        }

        public ZephirDate DatumSkonto2
        {
            get { return datumSkonto2; }
            set { datumSkonto2 = value; }
        }


        public bool Deleted
        {
            get { return deleted; }
        }

        public bool Datevsperre
        {
            get { return datevsperre; }
            set { datevsperre = value; }
        }


        /// <summary>
        /// Gibt an, ob ein Datensatz im Editiermodus bearbeitet wird.
        /// </summary>
        public bool Editiermodus
        {
            // Throws NullReferenceException on an object from the private constructor, because no
            // locker is created there.
            get { return rowVersionInfo.Editiermodus; }
        }


        /// <summary>
        /// legt fest ob bei Netto- und Skontoberechnung die Ausstellungsdaturm auf
        /// fixe Termine gerundet werden soll
        /// </summary>
        public bool FixeTermine
        {
            get { return fixeTermine; }
            set { fixeTermine = value; }
        }

        /// <summary>
        /// legt fest ob beim runden auf fixe Termine noch ein zusätzlicher Monat auf den erechneten
        /// Termin hinzugerechnet werden soll
        /// </summary>
        public bool Folgemonat
        {
            get { return folgemonat; }
            set { folgemonat = value; }
        }


        /// <summary>
        /// gibt an, ob der Datensatz Hidden ist, was gleichbedeutend mit nicht verfügbar aber noch in der DB 
        /// vorhanden ist. Wird dieser Datensatz verändert oder soll geändert werden, so wird 
        /// er logisch gelöscht und ein neuer Datensatz erstellt.
        /// </summary>
        public bool Hidden
        {
            // Any non-zero value means hidden. Hide stores a fresh number and not 1, so that
            // several hidden rows can exist side by side.
            get { return hidden != 0; }
        }


        /// <summary>
        /// gibt an ob der Datensatz neu ist
        /// </summary>
        public bool IsNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// gibt an ob an dieser Zahlungsbedingung etwas geändert wurde
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }


        /// <summary>
        /// Gibt die ID des Datensatzes zurück
        /// </summary>
        /// <returns></returns>
        public int ID
        {
            get { return ZahlungsbedingungenID; }
        }

        public int MehrsprachenTextID
        {
            get { return mehrsprachenTextID; }
            set { mehrsprachenTextID = value; }
        }

        /// <summary>
        /// die Netto-Zahlungsfrist in Tagen
        /// </summary>
        public int NettoTage
        {
            get { return nettoTage; }
            set { nettoTage = value; }
        }


        /// <summary>
        /// Zahlungsfrist in Tagen für den ersten Skontosatz
        /// </summary>
        public int SkontoTage
        {
            get { return skontoTage; }
            set { skontoTage = value; }
        }


        /// <summary>
        /// Zahlungsfrist in Tagen für den zweiten Skontosatz
        /// </summary>
        public int SkontoTage2
        {
            get { return skontoTage2; }
            set { skontoTage2 = value; }
        }


        /// <summary>
        /// Beschreibungstext dieser Zahlungsbedingung
        /// </summary>
        public string Beschreibung
        {
            get { return beschreibung; }
            set { beschreibung = value; }
        }


        /// <summary>
        /// Der RichtText dieser Zahlungsbedingung
        /// </summary>
        public string Bezeichnung
        {
            get { return bezeichnung; }
            // Plain text is turned into RTF with the receipt text font. Afterwards Bezeichnung
            // always holds RTF unless the value set was already RTF.
            set { bezeichnung = RichTextConverter.IsRichText(value) ? value : RichTextConverter.ConvertToRTFIfNotundSetSchriftartAlsBelegTexteZeile(value); }
        }


        /// <summary>
        /// Gibt den Anzeigetext dieser Zahlungsbedingung zurück oder legt diesen fest (nur zur internen Verwendung)
        /// Setzt den RichTextBezeichnungsText auf null!!!!!!
        /// </summary>
        public string Bezeichnung_Text
        {
            get { return bezeichnung; }
            // Stores plain text and removes the link to the multilingual text. On the next Save no
            // text is created from it, because UpdateMehrsprachenTextAndSaveIt needs rich text for
            // that.
            set 
            {
                if (RichTextConverter.IsRichText(value))//falls der Text richtext ist, diesen zu Text konvertieren
                {
                    value = RichTextConverter.ConvertRtfToText(value);
                }
                bezeichnung = value;
                MehrsprachenTextID = 0;
                MehrsprachenText = null; }
        }


        /// <summary>
        /// die Übersetzte Bezeichnung als Text
        /// </summary>
        public string BezeichnungÜbersetzAlsText
        {
            // The translation for the user's base language comes first. If it is empty, the term's
            // own label is used. Only BezeichnungÜbersetzt differs, and only when no text matches.
            get
            {
                string ret = "";
                if (this.MehrsprachenText != null)
                {
                    bool gefunden = false;
                    foreach (SprachText cur in this.MehrsprachenText.Texte)
                    {
                        if (cur.SprachID == User.Sprache.BasisSprachID)
                        {
                            ret = RichTextConverter.ConvertRtfToText(cur.Rtf);
                            if (String.IsNullOrEmpty(ret) && !String.IsNullOrEmpty(Bezeichnung))
                            {
                                ret = RichTextConverter.ConvertRtfToText(Bezeichnung);
                            }
                            gefunden = true;
                            break;
                        }
                    }
                    if (!gefunden)
                    {
                        ret = RichTextConverter.ConvertToTextIfNot(Bezeichnung);
                    }
                }
                else
                {
                    ret = RichTextConverter.IsRichText(Bezeichnung) ? RichTextConverter.ConvertRtfToText(Bezeichnung) : Bezeichnung;
                }

                return ret;

            }
        }


        /// <summary>
        /// die Übersetzte Bezeichnung
        /// </summary>
        public string BezeichnungÜbersetzt
        {
            get
            {
                string ret = "";
                if (this.MehrsprachenText != null)
                {
                    bool gefunden = false;
                    foreach (SprachText cur in this.MehrsprachenText.Texte)
                    {
                        if (cur.SprachID == User.Sprache.BasisSprachID)
                        {
                            ret = RichTextConverter.ConvertRtfToText(cur.Rtf);
                            if (String.IsNullOrEmpty(ret) && !String.IsNullOrEmpty(Bezeichnung))
                            {
                                ret = RichTextConverter.ConvertRtfToText(Bezeichnung);
                            }
                            gefunden = true;
                            break;
                        }
                    }
                    if (!gefunden)
                    {
                        // Unlike BezeichnungÜbersetzAlsText, the label here goes to
                        // ConvertRtfToText even when it is plain text.
                        ret = RichTextConverter.ConvertRtfToText(Bezeichnung);
                    }
                }
                else
                {
                    ret = RichTextConverter.IsRichText(Bezeichnung) ? RichTextConverter.ConvertRtfToText(Bezeichnung) : Bezeichnung;
                }

                return ret;

            }
        }



        /// <summary>
        /// die Übersetzte Bezeichnung als RichText
        /// </summary>
        public string BezeichnungÜbersetztAlsRTF
        {
            get
            {
                string ret = "";
                if (this.MehrsprachenText != null)
                {
                    bool gefunden = false;
                    foreach (SprachText cur in this.MehrsprachenText.Texte)
                    {
                        if (cur.SprachID == User.Sprache.BasisSprachID)
                        {
                            ret = cur.Rtf;
                            // Falls back to the label when the translation is empty, or when its
                            // RTF has no visible text while the label has some.
                            if (String.IsNullOrEmpty(ret) && !String.IsNullOrEmpty(Bezeichnung) 
                                || ret != "" && String.IsNullOrEmpty(RichTextConverter.ConvertRtfToText(ret))
                                && !String.IsNullOrEmpty(RichTextConverter.ConvertRtfToText(Bezeichnung)))//ein umlaut hebt die Texteigenschaft hervor, Antwort = Bgl
                            {
                                ret = RichTextConverter.ConvertToRtfIfNot(Bezeichnung);
                            }
                            gefunden = true;
                            break;
                        }
                    }
                    if (!gefunden)
                    {
                        ret = RichTextConverter.ConvertToRtfIfNot(Bezeichnung);
                    }
                }
                else
                {
                    ret = RichTextConverter.ConvertToRtfIfNot(Bezeichnung);
                }

                return ret;

            }
        }




        /// <summary>
        /// Hängt "Tag/Tage" an die Zahl - abhängig von der Zahl bzw. übersetzt dies.
        /// </summary>
        private string AddTage(int Tage)
        {
            // Example: 1 gives "1 Tag", and 14 gives "14" plus the translated " Tage". 0 takes the
            // plural branch.
            if (Tage == 1)
            {
                return Sprachtools.Translate("1 Tag");
            }
            else
            {
                return Tage.ToString() + Sprachtools.Translate(" Tage");
            }
        }

        /// <summary>
        /// Setzt die Bezeichnung auf den formatierten Text, falls keine Bezeichnung vorhanden ist
        /// </summary>
        public void ApplyFormat()
        {
            // Only an empty string counts as missing. A null Bezeichnung is left as it is.
            if (Bezeichnung == "")
            {
                Bezeichnung = Format();
            }
        }

        /// <summary>
        /// Setzt den Datensatz in den Editiermodus. 
        /// Falls das Datensatzobjekt nicht mehr aktuell sein sollte wird der Datensatz neu geladen
        /// </summary>
        /// <returns>gibt an ob das Objekt neu geladen wurde</returns>
        public bool QueryEditmode()
        {
            try
            {
                // True means the row changed since the last load, so the fields are read again
                // before editing. A lock held by another user turns into an ApplicationException
                // naming that user.
                bool reload = this.rowVersionInfo.QueryEditmode();

                // Hole aktuelle Daten aus der DB falls nötig:
                if (reload)
                {
                    this.Load("ZBEDID=" + ID.ToString());
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException e)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Zahlungsbedingung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird.", e.User.VollName));
            }
        }

        /// <summary>
        /// gibt einen neu initialisierten DataRowLocker zurück
        /// </summary>
        /// <returns></returns>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User, "zahlungsbedingungen", "ZBEDID", ID);
        }

        /// <summary>
        /// Markiert diese Zahlungsbedingung als gelöscht in der DB
        /// </summary>
        public void Delete()
        {
            // ID 1 is the standard term that GetStandardZBedingung loads, so it can never be
            // deleted.
            if (this.ZahlungsbedingungenID == 1)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Standardzahlungsbedingung darf nicht gelöscht werden."));
            }

            if (this.Deleted)
            {
                throw new ApplicationException(Sprachtools.Translate("Diese Zahlungsbedingung ist bereits gelöscht."));
            }

            // Beim ersten versuch steht der QueryEditmode auch im try-Block, er wurde hierausgenommen
            // um Editmodefehler von Refenrentialfehlern zu unterscheiden
            this.QueryEditmode();
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                //Löschen. Falls kein MAngel vorliegt
                Delete(ZahlungsbedingungenID);
                // Getting MehrsprachenText may load the text first. That text is deleted in the
                // same transaction as the row.
                if (MehrsprachenText != null)
                {
                    MehrsprachenText.Delete();
                }


                dbConn.Commit_OBSOLETE();

                deleted = true;
            }
            catch (ZephirConstraintException)
            {
                // Datensatz kann nicht gelöscht werden, deshalb unsichtbar machen
                dbConn.Rollback_OBSOLETE();
                // A constraint error means the row is still referenced, so it is hidden instead of
                // deleted. Deleted stays false, and the edit lock is released.
                this.Hide();
                this.LeaveEditmode();

            }
        }

        /// <summary>
        /// Falls neue Zahlungsbedingung: löscht diese Zahlungsbedingung, ansonsten wird nur darauf geachtet, dass dieser DS wieder 
        /// aktuell ist. (Falls im Editiermodus, wird dieser bleiben)  
        /// Die Zahlungsbedingung kann anschließend nicht mehr gespeichert werden
        /// </summary>
        public void Discard()
        {
            // A new row was already inserted by the constructor, so discarding it deletes the row.
            // An existing row is left unchanged in the DB.
            if (isnew)
            {
                this.Delete();
            }

            modified = false;
        }

        /// <summary>
        /// Erstellt einen formatierten Text aus den Zahlungskonditionen
        /// </summary>
        /// <returns></returns>
        private string Format()
        {
            // Example: FixeTermine off, 30 net, 10 days 2%, 0 days 0% gives "30 Tage Netto, 10
            // Tage 2% Skonto / 0 Tage 0% Skonto", before translation.
            return ((FixeTermine == true) ? Sprachtools.Translate("Fixe Termine") + ((Folgemonat == true) ? Sprachtools.Translate(" (Folgemonat),") : ",") : "") + AddTage(NettoTage) + Sprachtools.Translate(" Netto, ") + AddTage(SkontoTage) + " " + SkontoSatz.ToString() + Sprachtools.Translate("% Skonto / ") + AddTage(SkontoTage2) + " " + SkontoSatz2.ToString() + Sprachtools.Translate("% Skonto");
        }


        /// <summary>
        /// Macht die Zahlungsbedingung in der DB unsichtbar
        /// </summary>
        private void Hide()
        {
            dbConn.BeginTransaction_OBSOLETE();

            // Each hidden row gets its own next number in bHidden, which keeps hidden rows
            // distinct from visible ones (0).
            hidden = dbConn.NextAvailableID("Zahlungsbedingungen", "bhidden");
            // Save opens its own transaction inside this one, and Save also runs ApplyFormat.
            Save();

            dbConn.Commit_OBSOLETE();
        }


        /// <summary>
        /// Generiert die ID für diese Zahlungsbedingung und speichert sie in der DB
        /// </summary>
        private void InsertNew()
        {
            this.ZahlungsbedingungenID = dbConn.NextAvailableID( "zahlungsbedingungen", "ZBEDID");
            // Inserts a placeholder row so the ID and Matchcode exist at once. All other columns
            // are written by Save.
            dbConn.InsertValues("Zahlungsbedingungen", new Parameter("ZBEDID", this.ZahlungsbedingungenID), new Parameter("aMatchcode", Matchcode), new Parameter("bHidden", 0));
        }


        /// <summary>
        /// Verlässt den Editiermodus ohne Speichern
        /// </summary>
        public void LeaveEditmode()
        {
            if (rowVersionInfo != null)
            {
                rowVersionInfo.LeaveEditmode();
            }
        }
   

        private void Load(string Bedingung)
        {
            // Bedingung is added to the SQL as it is. Callers must pass values through
            // DbTools.ValueToDBValue or use numbers.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM zahlungsbedingungen WHERE " + Bedingung))
            {
                if (!reader.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Zahlungsbedingung konnte nicht gefunden werden"));
                }
                else
                {
                    Matchcode = reader["aMatchcode"].ToString();
                    SkontoTage = int.Parse(reader["SkontoTage"].ToString());
                    NettoTage = int.Parse(reader["NettoTage"].ToString());
                    SkontoSatz = decimal.Parse(reader["fpskonto"].ToString());
                    SkontoTage2 = int.Parse(reader["SkontoTage2"].ToString());
                    SkontoSatz2 = decimal.Parse(reader["fpskonto2"].ToString());
                    beschreibung = reader["aBeschreibung"].ToString();
                    ZahlungsbedingungenID = reader.GetInt32("ZBedID");
                    // Goes through the setter, so a plain label stored in the DB is held as RTF
                    // from here on.
                    Bezeichnung = reader.GetString("aBezeichnung");
                    FixeTermine = reader.GetBoolean("bFixTermine");
                    Datevsperre = reader.GetBoolean("bDatevsperre");
                    Folgemonat = reader.GetBoolean("bFolgemonat");
                    hidden = reader.GetInt32("bHidden");
                    // A NULL TextID gives 0, which means there is no multilingual text.
                    MehrsprachenTextID = reader.GetNullsafeInt("TextID", 0);
                }
            }

        }


        /// <summary>
        /// Speichert die Zahlungsbedingung in der DB
        /// </summary>
        public void Save()
        {
            try
            {
                // Fills an empty label before saving, so a saved term always has a label.
                this.ApplyFormat();

                dbConn.BeginTransaction_OBSOLETE();

                // The text row is saved first, so the TextID written next already exists.
                UpdateMehrsprachenTextAndSaveIt();

                dbConn.UpdateValues("zahlungsbedingungen", "ZBEDID=" + ZahlungsbedingungenID.ToString(),
                    new Parameter("aMatchcode", Matchcode),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("SkontoTage", SkontoTage),
                    new Parameter("NettoTage", NettoTage),
                    new Parameter("fpskonto", SkontoSatz),
                    new Parameter("SkontoTage2", SkontoTage2),
                    new Parameter("fpskonto2", SkontoSatz2),
                    new Parameter("TextID", MehrsprachenText),
                    new Parameter("aBeschreibung", beschreibung),
                    new Parameter("bFixTermine", FixeTermine),
                    new Parameter("bFolgemonat", Folgemonat),
                    new Parameter("bDatevsperre", Datevsperre),
                    new Parameter("bHidden", hidden)
                    );

                // The row number is saved only for the first save of a new term.
                if (IsNew)
                {
                    lfdnr.Save();
                }

                dbConn.Commit_OBSOLETE();

                isnew = false;
                modified = false;
            }
            catch (ZephirDuplicateEntryException e)
            {
                dbConn.Rollback_OBSOLETE();
                // The duplicate error is shown as a message that the number already exists, and
                // the original is kept as inner exception.
                throw new ApplicationException(Sprachtools.Translate("Die Nummer war schon vorhanden."), e);
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Markiert die Zahlungsbedingung als verändert, damit beim DbConnection.Dispose() 
        /// gewarnt wird.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }


        /// <summary>
        /// Gibt die den übersetzten Text zurück
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return RichTextConverter.ConvertToTextIfNot(BezeichnungÜbersetzt);
        }

        /// <summary>
        /// gibt den übersetzsten Text inkl. Matchcode
        /// </summary>
        /// <returns></returns>
        public string ToStringVoll()
        {
            return Matchcode + " " + ToString();
        }

        private void UpdateMehrsprachenTextAndSaveIt()
        {
            MehrsprachenText mt = MehrsprachenText;
            if (mt == null &&  RichTextConverter.IsRichText(Bezeichnung) && !String.IsNullOrEmpty(RichTextConverter.ConvertRtfToText(Bezeichnung)))
            {
                // Creates a text row for the client language and puts the rich label into its
                // first entry. This happens only if the label is RTF with visible text.
                this.mehrsprachenTextID = MehrsprachenText.Duplicate(DbConnection.Current, Mandant.Current.SprachID);
                MehrsprachenText = new MehrsprachenText(User.Current, mehrsprachenTextID, false);

                MehrsprachenText.Texte[0].Rtf = Bezeichnung;
                mt = MehrsprachenText;
                mt.Save();
            }
            else if (mt != null)
            {
                mt.Save();
            }
        }


        /// <summary>
        /// überträgt die Eigenschaften aus einer anderen Zahlungsbedingung auf diese Zahlungsbedingung
        /// Die ID, MehrsprachenText und aMatchcode verändert sich nicht.
        /// </summary>
        /// <param name="Zahlungsbedingung">Vollständig mit Informationen geladene Zahlungsbedingung</param>
        public void WerteÜbernehmen(Zahlungsbedingung Zahlungsbedingung)
        {
            // ID, Matchcode, text and Beschreibung keep their old values. Bezeichnung goes through
            // the setter and ends up as RTF.
            SkontoTage = Zahlungsbedingung.SkontoTage;
            SkontoSatz = Zahlungsbedingung.SkontoSatz;
            SkontoTage2 = Zahlungsbedingung.SkontoTage2;
            SkontoSatz2 = Zahlungsbedingung.SkontoSatz2;
            NettoTage = Zahlungsbedingung.NettoTage;
            Bezeichnung = Zahlungsbedingung.Bezeichnung;
            FixeTermine = Zahlungsbedingung.FixeTermine;
            Folgemonat = Zahlungsbedingung.Folgemonat;
            Datevsperre = Zahlungsbedingung.Datevsperre;
        }


        /// <summary>
        /// Löscht die Zahlungsbedingung mit der gegebenen ID aus der DB. Es findet 
        /// nur indirekt eine Editiermoduskontrolle statt.
        /// </summary>
        /// <param name="ZbedID">ID der Zahlungsbedingung</param>
        public static void Delete(int ZbedID)
        {
            // Deletes the row without any lock check. A referenced row raises a constraint error,
            // which the instance Delete handles.
            DbConnection.Current.nonquery("delete from Zahlungsbedingungen where ZBEDID=" + ZbedID.ToString());
        }


        /// <summary>
        /// Datum auf fixe Realzahlungstermine runden
        /// </summary>
        /// <param name="Ursprungsdatum">Datum der Rechnung usw.</param>
        /// <param name="Differenztage">Zu addierender Zeitraum von dem Ursprungsdatum in Tagen </param>
        /// <param name="Fixetermine">Gibt an ob das Datum auf einen bestimmten wiederkehrenden Tag gerundet oder nur addiert wird.</param>
        /// <param name="Folgemonat">Wenn ja wird der Zahlungstermin noch zusätzlich auf den Folgemonat gerundet, wenn das Differenzdatum in den aktuellen Monat fällt.</param>
        /// <returns>Die gerundete Zahlungsfrist</returns>
        public static ZephirDate Fälligkeitsdatumausrechnen(ZephirDate Ursprungsdatum, int Differenztage, bool Fixetermine, bool Folgemonat)
        {
            // Worked examples: without fixed dates, 10 Mar + 14 gives 24 Mar. With fixed dates and
            // 15, 10 Mar gives 15 Mar (15 Apr with Folgemonat), and 20 Mar gives 15 Apr. 0 days
            // always returns the start date.
            ZephirDate tempdate = Ursprungsdatum;
            ZephirDate tempdate2 = tempdate;
            if (Differenztage == 0)
            {
                return tempdate;
            }

            if (Fixetermine == false)
            {
                tempdate = tempdate.AddDays(Differenztage);
            }
            else
            {
                int tmpint;
                // Zahlungstermin tageweise
                if (Differenztage < 29)
                {
                    if (tempdate.Datum.Day < Differenztage)
                    {//wenn ausstellungsdat<tagezahl => Addieren
                        tmpint = (Differenztage - tempdate.Datum.Day);
                        tempdate = tempdate.AddDays(tmpint);
                        if (Folgemonat == true)
                        {
                            tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                        }
                    }
                    else if (tempdate.Datum.Day > Differenztage)
                    {//wenn ausstellungsdat>tagezahl => Subtrahieren
                        // Moving a month ahead first and then back keeps the target day. Example:
                        // 20 Mar with 15 gives 20 Apr minus 5 = 15 Apr.
                        tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                        tmpint = ((tempdate.Datum.Day - Differenztage) * -1);
                        tempdate = (ZephirDate)tempdate.Datum.AddDays(tmpint);
                    }
                    else if (Folgemonat == true)
                    {
                        tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                    }


                }

                else//zahlungstermin letzter Tag des Monats
                {
                    if (tempdate.Datum.Day < Differenztage)
                    {//wenn ausstellungsdat<tagezahl => Addieren
                        tmpint = (Differenztage - tempdate.Datum.Day);
                        tempdate = tempdate.AddDays(tmpint);

                        // The comparison uses month numbers only, so a December date running into
                        // January is not caught.
                        if (tempdate2.Datum.Month < tempdate.Datum.Month)
                        {//wenn beim addieren der übertrag in den nächsten monat gemacht wurde wieder zurücksetzen
                            if (Folgemonat == false)
                            {//vorherigen monat holen
                                // Moves back to the last day of the month before. Example: 10 Feb
                                // with 30 gives 2 Mar, then 28/29 Feb.
                                tempdate = tempdate.AddDays(tempdate.Datum.Day * -1);
                            }
                            else
                            {//diesen monat holen und die tageszahl setzen
                                //vorherigen monat holen
                                tempdate = tempdate.AddDays((tempdate.Datum.Day * -1) + 1);
                                //wichtigen teile vom Datum merken
                                int monat = tempdate.Datum.Month;
                                tempdate = tempdate.AddDays(Differenztage - 1);
                                if (monat < tempdate.Datum.Month)
                                {//wenn beim addieren der übertrag in den nächsten monat gemacht wurde wieder zurücksetzen
                                    tempdate = tempdate.AddDays(tempdate.Datum.Day * -1);
                                }
                            }
                        }
                        else if (Folgemonat == true)
                        {
                            tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                        }
                    }
                    else if (tempdate.Datum.Day > Differenztage)
                    {//wenn ausstellungsdat>tagezahl => Subtrahieren

                        tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                        tempdate2 = tempdate;
                        if (tempdate.Datum.Day > Differenztage)
                        {
                            tmpint = ((tempdate.Datum.Day - Differenztage) * -1);
                            tempdate = (ZephirDate)tempdate.Datum.AddDays(tmpint);
                        }
                        else if (tempdate.Datum.Day < Differenztage)
                        {
                            tmpint = (Differenztage - tempdate.Datum.Day);
                            tempdate = tempdate.AddDays(tmpint);

                            if (tempdate2.Datum.Month < tempdate.Datum.Month)
                            {//wenn beim addieren der übertrag in den nächsten monat gemacht wurde wieder zurücksetzen
                                tempdate = tempdate.AddDays(tempdate.Datum.Day * -1);
                            }
                        }

                    }
                    else if (Folgemonat == true)
                    {
                        tempdate = (ZephirDate)tempdate.Datum.AddMonths(1);
                    }
                }
            }



            return tempdate;
        }

        public static Zahlungsbedingung GetStandardZBedingung(User User)
        {
            return new Zahlungsbedingung(User, 1);
        }

        public static Zahlungsbedingung LadenOderErstellen(ZahlungsbedingungXML XML)
        {
            // The private constructor creates no row. A new one is inserted only when no term with
            // this label exists.
            Zahlungsbedingung ret = new Zahlungsbedingung(User.Current, true);

            try
            {
                // Compares the whole stored label, which may be RTF, with the plain text from the
                // transfer form.
                ret.Load("aBezeichnung = " + DbTools.ValueToDBValue(XML.aBezeichnung));
                ret.rowVersionInfo = ret.CreateDataRowLocker();
            }
            catch (ApplicationException e)
            {
                ret = new Zahlungsbedingung(User.Current);
                ret.SkontoTage = XML.SkontoTage;
                ret.SkontoSatz= XML.fpSkonto;
                ret.SkontoTage2 = XML.SkontoTage2;
                ret.SkontoSatz2 = XML.fpSkonto2;
                ret.NettoTage = XML.NettoTage;
                ret.Bezeichnung = XML.aBezeichnung;
                ret.beschreibung = XML.aBeschreibung;
                ret.FixeTermine = XML.bFixTermine;
                ret.Folgemonat = XML.bFolgemonat;
                ret.Datevsperre = XML.bDatevsperre;
                ret.Save();
            }
            return ret;
        }


        public static Zahlungsbedingung LadenOderErstellen(User User,string Bezeichnung, string Netto, 
            string Ssatz1, string Stage1, string Ssatz2, string Stage2, bool Vorkasse = false)
        {
            Zahlungsbedingung ret = new Zahlungsbedingung(User,true);

            try
            {
                ret.Load("aBezeichnung=" + DbTools.ValueToDBValue(Bezeichnung));
                ret.rowVersionInfo = ret.CreateDataRowLocker();
            }
            catch (ApplicationException e)
            {
                // Works out the decimal separator of the current culture. If "1.1" reads as 11,
                // then '.' groups digits and the swap turns the separators around.
                char komma = '.';
                char punkt = ',';
                decimal test = decimal.Parse("1.1");
                if (test > 10.9m && test < 11.1m)
                {
                    komma = ',';
                    punkt = '.';
                }


                int nettotage = 0;
                int skontotage1 = 0;
                int skontotage2 = 0;
                decimal skontosatz1 = 0m;
                decimal skontosatz2 = 0m;
                string bez = "";
                if (Vorkasse)
                {
                    bez = "Vorkasse";
                }
                else
                {
                    // A field that does not parse keeps 0 and adds nothing to the label. A null
                    // string raises ArgumentNullException instead, which is not caught.
                    try
                    {
                        nettotage = int.Parse(Netto);
                        bez += String.Format("{0} Tage netto", nettotage);
                    }
                    catch (FormatException fe) { }
                    try
                    {
                        skontotage1 = int.Parse(Stage1);
                        if (skontotage1 > 0)
                        {
                            bez += String.Format(", {0} Tage ", skontotage1);
                        }
                    }
                    catch (FormatException fe) { }
                    try
                    {
                        skontosatz1 = decimal.Parse(Ssatz1.Replace(punkt, komma));
                        if (skontosatz1 > 0)
                        {
                            string s = String.Format("{0}% Skonto ", skontosatz1);
                            if (!bez.EndsWith(" "))
                            {
                                bez += " ";
                            }
                            // Example: "2,0% Skonto " becomes "2% Skonto ". With '.' as the
                            // decimal separator nothing is replaced.
                            bez += s.Replace(",0%", "%");
                        }
                    }
                    catch (FormatException fe) { }
                    try
                    {
                        skontotage2 = int.Parse(Stage2);
                        if (skontotage2 > 0)
                        {
                            bez += String.Format(", {0} Tage ", skontotage2);
                        }
                    }
                    catch (FormatException fe) { }
                    try
                    {
                        skontosatz2 = decimal.Parse(Ssatz2.Replace(punkt, komma));
                        // The second rate is used in the label only if second-tier days are set,
                        // but it is stored either way.
                        if (skontosatz2 > 0 && skontotage2 > 0)
                        {
                            string s = String.Format("{0}% Skonto ", skontosatz2);
                            bez += s.Replace(",0%", "%");
                        }
                    }
                    catch (FormatException fe) { }
                    // Example: Netto "30", Stage1 "10", Ssatz1 "2" gives "30 Tage netto, 10 Tage
                    // 2% Skonto".
                    bez = bez.Trim().TrimEnd(',').Trim();
                }
                try
                {
                    // A second lookup by the label built here reuses a term that was created
                    // earlier from the same values.
                    ret.Load("aBezeichnung=" + DbTools.ValueToDBValue(bez));
                    ret.rowVersionInfo = ret.CreateDataRowLocker();
                }
                catch (ApplicationException e2)
                {
                    ret = null;
                }
                if (ret == null)
                {
                    ret = new Zahlungsbedingung(User);
                    ret.NettoTage = nettotage;
                    ret.SkontoTage = skontotage1;
                    ret.SkontoSatz = skontosatz1;
                    ret.SkontoTage2 = skontotage2;
                    ret.SkontoSatz2 = skontosatz2;
                    ret.Bezeichnung_Text = bez.Trim();
                    ret.Save();
                }
            }
            return ret;
        }

    }
}
