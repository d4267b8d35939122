/*
 * Represents one contact record of the kontakte table and moves it between object fields and the
 * database. A new instance either inserts a placeholder row at once (user constructor), clones a
 * stored row into a new row (copy constructor), or loads a row by ID through Laden. Save later
 * writes all fields back with an UPDATE, and Discard deletes a row that was inserted but never
 * saved. Before each save, Kontaktartwandeln turns the contact-type text into the ID written as
 * KontaktartID. Static helpers list contacts per contact person, business partner or project, and
 * keep the link to post book entries (posteintraege) in step.
 */
using System;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;

using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Postbuch;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using Benutzerverwaltung = WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;


namespace WaWi.Geschäftspartner.MarketingModul
{
  public class Kontakt : IDatensatz, WindowsControlLibrary.Interfaces.IKontakt
  {
    /// <summary>
    /// Public flag read by Save: while it is false and the record is not new, Save leaves the
    /// stored aBemerkungen untouched. Save never resets it.
    /// </summary>
    public bool Bemerkungen_change;
    private bool deleted;
    private bool gesendet;
    private bool isnew;
    private bool istausbriefdokumente;
    private bool modified;
    private int ansprechID=0;
    private int bearbeiterID=0;
    /// <summary>
    /// Starts at -1 and is only filled by Laden. Save does not read it; it resolves the ID again
    /// from the Kontaktart text.
    /// </summary>
    private int kontaktartID = -1;
    private int kontaktID;
    private int posteintragID;
    private int projektID;
    private int teilnehmerID=0;
    private int zjsonID = -1;
    private string anhang;
    private string ansprechName = "";
    private string beleg;
    private string bemerkungen;
    private string betreff;
    private string dauer;
    private string firma;
    private string kontaktart;
    /// <summary>
    /// Cached formatted time for Uhrzeit; null means the getter must rebuild it from tsUhrzeit.
    /// </summary>
    private string strUhrzeit;
    /// <summary>
    /// Contact-type ID as text. Kontaktartwandeln writes it, and Save reads it for the KontaktartID
    /// column.
    /// </summary>
    private string zwischenspKontaktart;
    private Benutzerverwaltung.User bearbeiter;
    private Benutzerverwaltung.User user;
    private DbConnection dbConn;
    private ZephirDate date;
    private TimeSpan tsUhrzeit;
    private TeilnehmerTyp teilnehmerTyp;
    private bool archiv;

    public Kontakt()
      : this(Benutzerverwaltung.User.Current) { }

    /// <summary>
    /// Creates a new contact. Date and time come from the database connection's clock, and a row is
    /// inserted immediately, so the object has a valid kontaktID from the start. The row gets
    /// KontaktartID 1, empty remarks and receipt, and bArchiv 0. isnew stays true, so Discard can
    /// delete the row again.
    /// </summary>
    public Kontakt(Benutzerverwaltung.User User)
    {
      this.user = User;
      dbConn = user.Datenbankverbindung;

      date = new ZephirDate(dbConn.GetDateTime(false));
      tsUhrzeit = Date.Datum.TimeOfDay;

      this.dauer = "00:00";
      teilnehmerID = 0;
      teilnehmerTyp = TeilnehmerTyp.Kein;
      firma = "";
      isnew = true;
      this.modified = true;
      this.istausbriefdokumente = false;
      // Bearbeiter is set to the current user, not to the User argument. Its setter fills
      // bearbeiterID, which the insert below reads, so this assignment must come first.
      Bearbeiter = Benutzerverwaltung.User.Current;
      this.kontaktID = dbConn.InsertValues_ID("Kontakte", new Parameter("BearbeiterID", DbConnection.NullsafeInt(this.bearbeiterID)), new Parameter("KontaktartID", 1), new Parameter("teilnehmerID", DbConnection.NullsafeInt(this.teilnehmerID)), new Parameter("eTeilnehmerTyp", this.teilnehmerTyp), new Parameter("ansprechID", null), new Parameter("aBemerkungen", ""), new Parameter("aBeleg", ""), new Parameter("bArchiv", 0));
    }

    /// <summary>
    /// Clones a contact into a new row inside one transaction. In-memory fields are copied from the
    /// source object, but the inserted row takes its values from the source's stored row. Unsaved
    /// changes on the source therefore reach this object, but they reach the new row only after a
    /// Save.
    /// </summary>
    public Kontakt(Kontakt Kontakt)
    {
      user = Benutzerverwaltung.User.Current;
      dbConn = DbConnection.Current;
      isnew = true;
      modified = true;
      int lid = 0;
      try
      {
        dbConn.BeginTransaction_OBSOLETE();
        this.bemerkungen = Kontakt.bemerkungen;
        this.beleg = Kontakt.beleg;
        this.betreff = Kontakt.betreff;
        this.kontaktart = Kontakt.kontaktart;
        Date = Kontakt.Date;
        Uhrzeit = Kontakt.Uhrzeit;
        this.teilnehmerID = Kontakt.teilnehmerID;
        teilnehmerTyp = Kontakt.teilnehmerTyp;
        this.ansprechID = Kontakt.ansprechID;
        bearbeiterID = Kontakt.bearbeiterID;
        this.firma = Kontakt.firma;
        this.dauer = Kontakt.dauer;
        this.projektID = Kontakt.projektID;
        this.anhang = Kontakt.anhang;
        this.gesendet = Kontakt.gesendet;
        this.archiv = Kontakt.archiv;

        // These locals shadow the fields of the same name, so the values read below only feed the
        // insert and leave the copied fields unchanged. ansprechName is not shadowed and so does
        // take the stored value.
        int kArtID = 0;
        string beleg = "";
        string betreff = "";
        string bemerkungen = "";
        int ansprechID = 0;
        string dauer = "00:00";
        int eTeilnehmerTyp = 0;
        int teilnehmerID = 0;
        int projektID = 0;
        string firma = "";

        using (DataReaderEx i2r = DbConnection.Current.getResultReaderEx("Select * from Kontakte where KontaktID =" + Kontakt.kontaktID.ToString()))
        {
          // Only the first row is read. If the source row is missing, the defaults above are
          // inserted (KontaktartID 0, duration 00:00).
          while (i2r.Read())
          {
            kArtID = i2r.GetNullsafeInt("KontaktartID", 0);
            beleg = i2r.GetString("aBeleg");
            betreff = i2r.GetString("aBetreff");
            bemerkungen = i2r.GetString("aBemerkungen");
            ansprechID = i2r.GetNullsafeInt("AnsprechID", 0);
           
            if (i2r.GetZephirDate("timeDauer") != null)
            {
              dauer = ShortTime(i2r.GetZephirDate("timeDauer"));
            }
            eTeilnehmerTyp = i2r.GetNullsafeInt("eTeilnehmerTyp", 0);
            teilnehmerID = i2r.GetNullsafeInt("TeilnehmerID", 0);
            projektID = i2r.GetNullsafeInt("ProjektID", 0);
            firma = i2r.GetString("aFirma");
            ansprechName = i2r.GetNullsafeString("aAnsprechpartner");

            break;
          }
        }

        // The new row gets the current server date and time, not the source's. The copied
        // in-memory Date still holds the source's date, so a later Save writes that date into the
        // new row.
        lid = DbConnection.Current.InsertValues_ID("Kontakte",
          new Parameter("KontaktartID", DbConnection.NullsafeInt(kArtID)),
          new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)),
          new Parameter("aBeleg", beleg),
          new Parameter("aBetreff", betreff),
          new Parameter("aBemerkungen", bemerkungen),
          new Parameter("dateDatum", dbConn.GetDate()),
            new Parameter("teilnehmerID", DbConnection.NullsafeInt(teilnehmerID)),
          new Parameter("eTeilnehmerTyp", DbConnection.NullsafeInt(eTeilnehmerTyp)),
          new Parameter("ansprechID", DbConnection.NullsafeInt(ansprechID)),
          new Parameter("projektID", DbConnection.NullsafeInt(projektID)),
          new Parameter("DateUhrzeit", dbConn.GetDateTime(false)),
          new Parameter("timeDauer", dauer),
          new Parameter("aFirma", firma),
           new Parameter("aAnsprechpartner",ansprechName));

        this.kontaktID = lid;

        dbConn.Commit_OBSOLETE();
      }
      catch (Exception e)
      {
        // Any failure rolls back the insert and is rethrown as an ApplicationException that
        // carries only the message.
        this.dbConn.Rollback_OBSOLETE();
        throw new ApplicationException(e.Message);
      }
    }

    /// <summary>
    /// Loads an existing contact. Laden throws when the ID is not found, so a constructed object
    /// reflects a stored row.
    /// </summary>
    public Kontakt(Benutzerverwaltung.User User, int ID)
    {
      user = User;
      dbConn = user.Datenbankverbindung;

      kontaktID = ID;
      Laden();
    }

    public ZephirDate Date
    {
      get { return this.date; }
      set { this.date = value; }
    }

    public TeilnehmerTyp TeilnehmerTyp
    {
      get { return teilnehmerTyp; }
      set { this.teilnehmerTyp = value; }
    }

    /// <summary>
    /// Loads the business partner anew on every read. It does so only for a valid participant ID of
    /// type customer/prospect or supplier/manufacturer; any other type gives null. The setter
    /// ignores its value, so change the partner through TeilnehmerID and TeilnehmerTyp.
    /// </summary>
    public Geschäftspartner Geschäftspartner
    {
      get
      {
        if (DatensatzToolkit.IsValidID(teilnehmerID))
          if (teilnehmerTyp == TeilnehmerTyp.KundeInteressent || teilnehmerTyp == TeilnehmerTyp.LieferantHersteller)
            return Geschäftspartner.GeschäftspartnerLaden(teilnehmerID);
        return null;
      }

      set { }
    }

    /// <summary>
    /// Builds a new Ansprechpartner object on every read, using the current user rather than
    /// this.user. ID 0 stands for no contact person.
    /// </summary>
    public Ansprechpartner.Ansprechpartner Ansprechpartner
    {
      get
      {
        if (this.ansprechID != 0)
          return new Ansprechpartner.Ansprechpartner(Benutzerverwaltung.User.Current, this.ansprechID);
        return null;
      }

      set { ansprechID = value == null ? 0 : value.ID; }
    }

    /// <summary>
    /// Loaded lazily from bearbeiterID and then cached; the setter keeps both fields in sync.
    /// </summary>
    public User Bearbeiter
    {
      get
      {
        if (null == this.bearbeiter && DatensatzToolkit.IsValidID(this.bearbeiterID))
        {
          bearbeiter = new User(this.bearbeiterID, false);
        }

        return bearbeiter;
      }
      set
      {
        this.bearbeiter = value;
        this.bearbeiterID = DatensatzToolkit.GetNullSafeID(value);
      }
    }

    public bool Deleted { get { return deleted; } }

    public bool Gesendet
    {
      get { return this.gesendet; }
      set { this.gesendet = value; }
    }

    public bool IsNew { get { return isnew; } }

    public bool IstausBriefdokumente
    {
      get { return this.istausbriefdokumente; }
      set { this.istausbriefdokumente = value; }
    }

    public bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    public int AnspID { set { this.ansprechID = value; } }

    /// <summary>
    /// Queries the first letter document linked to this contact on every read, and returns 0 when
    /// none is linked.
    /// </summary>
    public int BriefID 
    { 
      get    
      {
            string funcres = dbConn.gettext("SELECT BriefdokumentID FROM briefdokumente WHERE KontaktID=" + ID.ToString() + " LIMIT 1");

            if (funcres == null)
                return 0;
            return int.Parse(funcres);
            }
    }

    public int ID { get { return kontaktID; } }

    public int KontaktartID
    {
      get { return kontaktartID; }
      set { kontaktartID = value; }
    }

    public int PosteintragID
    {
      get { return this.posteintragID; }
      set { this.posteintragID = value; }
    }

    public int ProjektID
    {
      get { return this.projektID; }
      set { this.projektID = value; }
    }

    public int TeilnehmerID
    {
      get { return teilnehmerID; }
      set { teilnehmerID = value; }
    }

    public int ZJsonID
    {
      get { return zjsonID; }
      set { zjsonID = value; }
    }

    public string Anhang
    {
      get { return anhang; }
      set { anhang = value; }
    }

    /// <summary>
    /// Vom E-Mail-Formular gesetzt: die Anhänge stammen aus der gesendeten E-Mail.
    /// </summary>
    public bool AnhangVonEmailForm { get; set; }

    /// <summary>
    /// Lets code that only knows the IKontakt interface persist the record through Save.
    /// </summary>
    void WindowsControlLibrary.Interfaces.IKontakt.SpeichereDatensatz() => Save();

    public string AnsprechpartnerName
    {
      get { return ansprechName; }
      set { ansprechName = value; }
    }

    public string Beleg
    {
      get { return this.beleg; }
      set { this.beleg = value; }
    }

    public string Bemerkungen
    {
      get { return this.bemerkungen; }
      set { this.bemerkungen = value; }
    }

    public string Betreff
    {
      get { return this.betreff; }
      set { this.betreff = value; }
    }

    public string Dauer
    {
      get { return this.dauer; }
      set { this.dauer = value; }
    }

    public string Firma
    {
      get { return this.firma; }
      set { this.firma = value; }
    }

    public string Kontaktart
    {
      get { return kontaktart; }

      set { kontaktart = value; }
    }

    public bool Archiv
    {
      get { return this.archiv; }
      set { archiv = value; }
    }

    /// <summary>
    /// The getter formats tsUhrzeit once with the current culture's short time pattern and caches
    /// the result; for example, 14:05 gives "14:05" under a German culture. The setter parses the
    /// text through DbTools.SafeTimeString into tsUhrzeit and clears the cache, so the next read
    /// reformats it.
    /// </summary>
    public string Uhrzeit
    {
      get
      {
        if (strUhrzeit != null)
          return strUhrzeit;

        return strUhrzeit = (new DateTime(tsUhrzeit.Ticks)).ToShortTimeString();
      }
      set
      {
        tsUhrzeit = System.TimeSpan.Parse(DbTools.SafeTimeString(value));
        strUhrzeit = null;
      }
    }

    public string ZwSpArtID
    {
      get { return zwischenspKontaktart; }
      set { this.zwischenspKontaktart = value; }
    }

    /// <summary>
    /// Sets KontaktID to 0 on post book entries and letter documents (and bKontakte to false on
    /// letters) before deleting the row, so no rows still point at the deleted contact. All three
    /// steps run in one transaction. Constraint violations roll back and are rethrown as
    /// ApplicationException.
    /// </summary>
    public void Delete()
    {
      try
      {
        dbConn.BeginTransaction_OBSOLETE();

        dbConn.UpdateValues("posteintraege", "KontaktID=" + ID.ToString(), new Parameter("KontaktID", DbConnection.NullsafeInt(0)));
        dbConn.UpdateValues("briefdokumente", "KontaktID=" + ID.ToString(), new Parameter("KontaktID", DbConnection.NullsafeInt(0)), new Parameter("bKontakte", false));
        dbConn.DeleteRow("kontakte", "KontaktID=" + ID.ToString());

        dbConn.Commit_OBSOLETE();

        // Deleted is set only after a successful commit.
        deleted = true;
        modified = false;
      }
      catch (ZephirConstraintException ex)
      {
        dbConn.Rollback_OBSOLETE();
        throw new ApplicationException(ex.Message);
      }
    }

    /// <summary>
    /// Resolves the Kontaktart text to a contact-type ID and stores it in zwischenspKontaktart.
    /// Outside letter documents, the name is matched exactly or by LIKE patterns that
    /// ZJson.SubSearchString builds for the user's language and for German. A miss throws
    /// ZephirRecordNotFoundException.
    /// </summary>
    private void Kontaktartwandeln()
    {
      if (!IstausBriefdokumente)
      {
        using (IDataReaderEx k = dbConn.getResultReaderEx(@"SELECT a.KontaktartID,a.aKontaktart FROM kontaktart a WHERE  a.aKontaktart=? OR a.aKontaktart LIKE ? OR a.aKontaktart LIKE ?",
         new Parameter("Kontaktart", Kontaktart),
         new Parameter("Kontaktart", ZJson.SubSearchString(User.Current.IsoCode, Kontaktart)),
         new Parameter("Kontaktart", ZJson.SubSearchString(IsoCode.GER, Kontaktart))))
        {
          if (!k.Read())
            throw new ZephirRecordNotFoundException(Sprachtools.Translate("Kontaktart bitte eingeben!"));

          ZwSpArtID = k.GetString("KontaktartID");
        }
      }
      else
      {
        // For contacts from letter documents, only an exact text match is tried. A miss is not an
        // error here: the ID falls back to "1", the same type the user constructor inserts.
        using (IDataReaderEx kart = dbConn.getResultReaderEx("SELECT KontaktartID FROM kontaktart WHERE aKontaktArt=?", new Parameter("kontaktart", Kontaktart)))
        {
          if (kart.Read())
          {
            ZwSpArtID = kart.GetString("KontaktartID");
          }
          else
          {
            ZwSpArtID = "1";
          }
        }
      }
    }

    /// <summary>
    /// Reads the contact row together with its type name and any linked post book entry. Because of
    /// the inner join, a row whose KontaktartID has no kontaktart entry is reported as not found.
    /// The left join gives posteintragID 0 when no entry is linked. Every error, not-found
    /// included, is rethrown as ApplicationException with a translated message naming the ID.
    /// </summary>
    public void Laden()
    {
      try
      {
        string query =
          "SELECT k.*,ka.aKontaktart,p.PosteintragID FROM kontakte k JOIN kontaktart ka ON ka.KontaktartID=k.KontaktartID LEFT JOIN posteintraege p ON p.KontaktID=k.KontaktID WHERE k.KontaktID=" + kontaktID.ToString();
        using (IDataReaderEx r = dbConn.getResultReaderEx(query))
        {
          if (!r.Read())
            throw new ZephirRecordNotFoundException(Sprachtools.Translate("Kontakt wurde nicht gefunden!"));

          Beleg = r.GetString("aBeleg");
          Bemerkungen = r.GetString("aBemerkungen");
          Betreff = r.GetString("aBetreff");
          Date = r.GetZephirDate("dateDatum");
          // The stored type name is passed through ZJson with the loading user's language code,
          // and only the resulting text is kept.
          Kontaktart = new ZJson(this.user.IsoCode, r.GetString("aKontaktart")).GetString();
          kontaktartID = r.GetInt32("KontaktartID");
          bearbeiterID = r.GetNullsafeInt("BearbeiterID", 0);
          projektID = r.GetNullsafeInt("ProjektID", 0);
          posteintragID = r.GetNullsafeInt("PosteintragID", 0);
          teilnehmerID = r.GetNullsafeInt("teilnehmerID", 0);
          // Unlike the ID columns, eTeilnehmerTyp is read without a null default, so every row
          // must have it set.
          teilnehmerTyp = TeilnehmerTyp.GetByID(r.GetInt32("eTeilnehmerTyp"));
          ansprechID = r.GetNullsafeInt("AnsprechID", 0);
          Firma = r.GetString("aFirma");
          Gesendet = r.GetBoolean("bGesendet");
          Anhang = r.GetString("aAnhang");
          AnsprechpartnerName = r.GetNullsafeString("aAnsprechpartner");
          Archiv = r.GetBoolean("bArchiv");

          // Going through the Uhrzeit setter refreshes the cached string. Without a stored time,
          // tsUhrzeit keeps its prior value, which for a freshly loaded object is midnight.
          if (r.GetZephirDate("DateUhrzeit") != null)
          {
            DateTime Zeit = r.GetZephirDate("DateUhrzeit").Datum;
            Uhrzeit = Zeit.ToShortTimeString();
          }

          if (r.GetZephirDate("timeDauer") != null)
          {
            this.dauer = ShortTime(r.GetZephirDate("timeDauer"));
          }
        }
      }
      catch (Exception)
      {
        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Kontaktes #{0}\" aufgetreten!", kontaktID));
      }
    }

    /// <summary>
    /// Only a record still marked new is deleted, that is, a placeholder row a constructor inserted
    /// that was never saved. Saved records only lose their modified flag.
    /// </summary>
    public void Discard()
    {
      if (this.isnew)
      {
        Delete();
      }

      this.modified = false;
    }

    /// <summary>
    /// Writes all fields to the existing row in one transaction; the constructors always insert or
    /// load that row first. The branches differ mainly in that only the first writes aBemerkungen,
    /// which happens when the remarks changed or the record is new. Any exception, including one
    /// from Kontaktartwandeln, leaves success false, so the finally block rolls back. Duplicate
    /// keys are rethrown as ApplicationException.
    /// </summary>
    public void Save()
    {
      bool success = false;
      try
      {
        dbConn.BeginTransaction_OBSOLETE();

        if (Bemerkungen_change || IsNew)
        {
          ParameterArray pA = new ParameterArray();
          pA.Add(new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)));
          pA.Add(new Parameter("aBeleg", Beleg == null ? "" : Beleg));
          pA.Add(new Parameter("aBetreff", Betreff));
          pA.Add(new Parameter("aBemerkungen", Bemerkungen));
          pA.Add(new Parameter("dateDatum", Date));
          pA.Add(new Parameter("TeilnehmerID", DbConnection.NullsafeInt(teilnehmerID)));
          pA.Add(new Parameter("eTeilnehmerTyp", teilnehmerTyp));
          pA.Add(new Parameter("AnsprechID", DbConnection.NullsafeInt(ansprechID)));
          pA.Add(new Parameter("ProjektID", DbConnection.NullsafeInt(projektID)));
          // DateUhrzeit receives the formatted short time string, not a DateTime.
          pA.Add(new Parameter("DateUhrzeit", Uhrzeit));
          pA.Add(new Parameter("timeDauer", this.dauer));
          pA.Add(new Parameter("aFirma", Firma));
          pA.Add(new Parameter("bGesendet", Gesendet));
          pA.Add(new Parameter("aAnhang", Anhang == null ? "" : Anhang));
          pA.Add(new Parameter("aAnsprechpartner", ansprechName));
          pA.Add(new Parameter("bArchiv", Archiv));

          // Must run before KontaktartID is added, because it fills zwischenspKontaktart.
          Kontaktartwandeln();
          pA.Add(new Parameter("KontaktartID", zwischenspKontaktart));
          dbConn.UpdateValues("kontakte", "KontaktID=" + kontaktID.ToString(), pA);

          // Points the linked post book entry back to this contact. With posteintragID 0, the
          // condition targets PosteintragID=0.
          dbConn.UpdateValues("posteintraege", "PosteintragID=" + this.posteintragID.ToString(),
            new Parameter("KONTAKTID", DbConnection.NullsafeInt(this.kontaktID)));

        }
        else
        {
          ParameterArray pA = new ParameterArray();
          pA.Add(new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)));
          pA.Add(new Parameter("aBeleg", Beleg == null ? "" : Beleg));
          pA.Add(new Parameter("aBetreff", Betreff));
          pA.Add(new Parameter("dateDatum", Date));
          pA.Add(new Parameter("teilnehmerID", DbConnection.NullsafeInt(teilnehmerID)));
          pA.Add(new Parameter("eTeilnehmerTyp", teilnehmerTyp));
          pA.Add(new Parameter("ansprechID", DbConnection.NullsafeInt(ansprechID)));
          pA.Add(new Parameter("projektID", DbConnection.NullsafeInt(projektID)));
          pA.Add(new Parameter("DateUhrzeit", Uhrzeit));
          pA.Add(new Parameter("timeDauer", dauer));
          pA.Add(new Parameter("aFirma", Firma));
          pA.Add(new Parameter("bGesendet", Gesendet));
          pA.Add(new Parameter("aAnhang", anhang == null ? "" : anhang));
          pA.Add(new Parameter("aAnsprechpartner", ansprechName));
          pA.Add(new Parameter("bArchiv", Archiv));
         
          Kontaktartwandeln();
          pA.Add(new Parameter("KontaktartID", zwischenspKontaktart));
          dbConn.UpdateValues("kontakte", "KontaktID=" + kontaktID.ToString(), pA);
          dbConn.UpdateValues("posteintraege", "PosteintragID=" + posteintragID.ToString(), new Parameter("KONTAKTID", DbConnection.NullsafeInt(kontaktID)));
        }
       
        dbConn.Commit_OBSOLETE();
        // Flags are cleared only after the commit; Bemerkungen_change is not reset here.
        isnew = false;
        modified = false;
        success = true;
      }
      catch (ZephirDuplicateEntryException)
      {
        throw new ApplicationException(Sprachtools.Translate("KontaktID schon vergeben!?"));
      }
      finally
      {
        if (!success)
          this.dbConn.Rollback_OBSOLETE();
      }
    }

    /// <summary>
    /// Writes the post book link outside any transaction and leaves the contact row untouched.
    /// </summary>
    public void SavePostbuchEintragID()
    {
      this.dbConn.UpdateValues("posteintraege", "PosteintragID=" + DbConnection.NullsafeInt(this.posteintragID), new Parameter("KONTAKTID", kontaktID));
    }

    public void SetModified()
    {
      this.modified = true;
    }

    /// <summary>
    /// Returns the contacts of one contact person, optionally bounded by inclusive dates. DESC
    /// applies only to DATEUHRZEIT, so dates run oldest first, and within a date the latest time
    /// comes first. Each ID is loaded by its own constructor call, so there is one extra query per
    /// contact.
    /// </summary>
    public static Kontakt[] AnsprechpartnerKontakte(Ansprechpartner.Ansprechpartner Ansp, ZephirDate Von, ZephirDate Bis)
    {
      string Query = "SELECT KontaktID FROM kontakte WHERE AnsprechID=" + Ansp.ID.ToString();

      if (Von != null)
        Query += " AND dateDatum >=" + DbTools.ValueToDBValue(Von.Datum);

      if (Bis != null)
        Query += " AND dateDatum <=" + DbTools.ValueToDBValue(Bis.Datum);

      Query += " ORDER BY dateDatum,DATEUHRZEIT DESC";

      System.Collections.IList kIDs = DbConnection.Current.getSingleColumn_Raw(Query);
      Kontakt[] res = new Kontakt[kIDs.Count];

      int i = 0;
      // Each raw column value is unboxed to int; a value of another type would throw
      // InvalidCastException.
      foreach (int id in kIDs)
        res[i++] = new Kontakt(User.Current, id);

      return res;
    }

    /// <summary>
    /// Picks a default contact person. It takes the first non-archived person flagged for post,
    /// otherwise the first non-archived person in list order, otherwise null.
    /// </summary>
    public static Ansprechpartner.Ansprechpartner AnspVorauswahl(Geschäftspartner Firma)
    {
      // zuerst nach Postansprechpartner suchen. Nicht archivierte.
      foreach (Ansprechpartner.Ansprechpartner ansp in Firma.Ansprechpartner)
      {
        if (ansp.Post)
        {
          if (!ansp.Archiviert)
            return ansp;
        }
      }

      // alsodann den ersten nicht archivierten suchen.
      if (Firma.Ansprechpartner.Count > 0)
      {
        int i = 0;
        // Steps past archived entries; the break keeps i on the last index. With [archived,
        // active], the loop stops at i=1 and the active person is returned. With [archived,
        // archived], i stops at 1 and the check below returns null.
        for (; i < Firma.Ansprechpartner.Count && Firma.Ansprechpartner[i].Archiviert; i++)
        {
          if (i == Firma.Ansprechpartner.Count - 1)
            break;
        }

        if (i == Firma.Ansprechpartner.Count - 1 && Firma.Ansprechpartner[i].Archiviert)
            return null;  // kein Nicht-Archivierter Ansprechpartner da

        return Firma.Ansprechpartner[i];
      }
      return null;
    }

    /// <summary>
    /// Turns the contact linked to a post book entry from a customer or supplier participant into a
    /// manual one. The participant and contact-person IDs are cleared, and the names from Info are
    /// stored as plain text. Contacts of any other type are left unchanged.
    /// </summary>
    public static void AufManuellSetzenNachPosteintrag(PostbucheintragInfo Info)
    {
      string Query = "UPDATE kontakte SET eTeilnehmerTyp=" + TeilnehmerTyp.Manuell.ID.ToString()
        + ",AnsprechID=NULL" + ",aAnsprechpartner=?"
        + ",Teilnehmerid=NULL" + ",aFirma=?"
        + " WHERE eTeilnehmerTyp IN(" +
        TeilnehmerTyp.KundeInteressent.ID.ToString() + ","
        + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ")"
        + " AND KONTAKTID ='" + FuncKontaktID(Info.ID) + "';";

      DbConnection.Current.nonquery(Query,
        new Parameter("aAnsprechpartner", Info.AnsprechpartnerName),
        new Parameter("aFirma", Info.FirmaName));
    }

    /// <summary>
    /// Returns the KontaktID stored on the given post book entry; int.Parse throws if that value is
    /// not a number.
    /// </summary>
    public static int FuncKontaktID(int PosteintragIDLokal)
    {
      string Query = "SELECT KONTAKTID FROM posteintraege WHERE PosteintragID ='" + PosteintragIDLokal.ToString() + "';";
      return int.Parse(DbConnection.Current.getScalar(Query).ToString());
    }

    /// <summary>
    /// Returns a PosteintragID linked to the contact, or 0 when there is none. The scalar query
    /// runs twice when a value exists.
    /// </summary>
    public static int FuncPosteintragID(int KontaktIDLokal)
    {
      string Query = "SELECT PosteintragID FROM posteintraege WHERE KONTAKTID ="
        + KontaktIDLokal.ToString() + " ORDER BY KONTAKTID DESC LIMIT 1;";
      int res = 0;
      if (DbConnection.Current.getScalar(Query) != null)
        res = int.Parse(DbConnection.Current.getScalar(Query).ToString());

      return res;
    }

    /// <summary>
    /// Same pattern as AnsprechpartnerKontakte, limited to customer/prospect and
    /// supplier/manufacturer participants with the partner's ID.
    /// </summary>
    public static Kontakt[] GeschäftspartnerKontakte(Geschäftspartner GP, ZephirDate Von, ZephirDate Bis)
    {
      string Query = "SELECT KontaktID FROM kontakte k "
        + "WHERE (eTeilnehmerTyp=" + TeilnehmerTyp.KundeInteressent.ID.ToString()
        + " OR eTeilnehmerTyp=" + TeilnehmerTyp.LieferantHersteller.ID.ToString()
        + ") AND TeilnehmerID=" + GP.ID.ToString();

      if (Von != null)
        Query += " AND k.dateDatum>=" + DbTools.ValueToDBValue(Von.Datum);

      if (Bis != null)
        Query += " AND k.dateDatum<=" + DbTools.ValueToDBValue(Bis.Datum);

      Query += " ORDER BY k.dateDatum,k.DATEUHRZEIT DESC";

      System.Collections.IList kIDs = DbConnection.Current.getSingleColumn_Raw(Query);
      Kontakt[] res = new Kontakt[kIDs.Count];

      int i = 0;
      foreach (int id in kIDs)
        res[i++] = new Kontakt(Benutzerverwaltung.User.Current, id);

      return res;
    }

    /// <summary>
    /// Returns a project's contacts typed as the interface; date bounds and ordering work as in
    /// AnsprechpartnerKontakte.
    /// </summary>
    public static IKontakt[] ProjektKontakte(ProjektModul.Projekt Projekt, ZephirDate Von, ZephirDate Bis)
    {
      string Query = "SELECT KontaktID FROM kontakte k WHERE ProjektID=" + Projekt.ID.ToString();

      if (Von != null)
        Query += " AND k.dateDatum>=" + DbTools.ValueToDBValue(Von.Datum);

      if (Bis != null)
        Query += " AND k.dateDatum<=" + DbTools.ValueToDBValue(Bis.Datum);

      Query += " ORDER BY k.dateDatum,k.DATEUHRZEIT DESC";

      System.Collections.IList KontaktIDs = DbConnection.Current.getSingleColumn_Raw(Query);
      IKontakt[] res = new IKontakt[KontaktIDs.Count];

      int i = 0;
      foreach (int id in KontaktIDs)
        res[i++] = new Kontakt(User.Current, id);

      return res;
    }

    /// <summary>
    /// Formats only the time-of-day part of the date; null gives "00:00".
    /// </summary>
    public static String ShortTime(ZephirDate Zdt)
    {
      if (Zdt != null)
      {
        return ShortTime(new TimeSpan(Zdt.Datum.TimeOfDay.Ticks));
      }
      else
      {
        return "00:00";
      }
    }

    /// <summary>
    /// Prefixes "0" to the hh:mm:ss text of the TimeSpan and cuts out hh:mm. For example, 01:30:00
    /// becomes "001:30:00", whose last colon is at index 6, so Substring(1, 5) yields "01:30". The
    /// length j-1 is 5 only when j is 6, so the input must be below one day, as TimeOfDay values
    /// are.
    /// </summary>
    public static string ShortTime(TimeSpan TS)
    {
      string strz = "0" + TS.ToString();
      int j = strz.LastIndexOf(':');
      return strz.Substring((j - 5), (j - 1));
    }

    /// <summary>
    /// Clears only the participant ID; eTeilnehmerTyp and the stored names stay as they are.
    /// </summary>
    public static void TeilnehmerIDlöschen(int KontaktID)
    {
      DatabaseLibrary.DbConnection.Current.nonquery("UPDATE kontakte SET Teilnehmerid=NULL WHERE KontaktID="
                                                    + KontaktID.ToString());
    }
  }
}
