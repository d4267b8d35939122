/*
 * Represents an article option value as a row of ArtikelOptionsWerte coupled to a global value.
 * Its six price list amounts and the percent flag are stored per article option, while
 * designation, description, add-on, number and follow-up option are read from the joined
 * GlobaleWerte row. Constructors either load an existing row by ID or insert a new row at once,
 * copying from a global value or from another article option value. Loading constructors also
 * fetch the production planning assignments through VariantenFertigungsZuordnungCollection, which
 * queries by ID, so the ID must be set before that call. Delete refuses values still used by
 * variants and the last value of an option.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.Artikel.GlobaleOptionen;

namespace WaWi.Artikel.Optionen
{
  public class ArtikelOptionsWert2 : GlobalerWert, IDatensatz
  {
    #region Fields

    /// <summary>
    /// Key of the owning ArtikelOption2; Option uses it to construct the option when artikelOption
    /// is still null.
    /// </summary>
    int artikelOptionID;
    /// <summary>
    /// Primary key of the ArtikelOptionsWerte row; every SQL statement in this class filters on it
    /// and ID returns it.
    /// </summary>
    private int artikelOptionsWertID;
    private ArtikelOption2 artikelOption;
    /// <summary>
    /// Production planning assignments of this value; only the two loading constructors fill it
    /// from the database, otherwise VariantenPPSCollection creates an empty one on first access.
    /// </summary>
    private VariantenFertigungsZuordnungCollection coll;

    #endregion Fields

    #region Constructors

    public ArtikelOptionsWert2(User User, int ArtikelOptionsWertID)
    {
      user = User;
      dbConn = user.Datenbankverbindung;
      this.artikelOptionsWertID = ArtikelOptionsWertID;
      // Load throws ZephirRecordNotFoundException for an unknown ID before any assignments are
      // read.
      Load();
      this.coll = new VariantenFertigungsZuordnungCollection();
      // The empty collection created above is replaced by the loaded one, which reads ID, already
      // set above.
      this.coll = VariantenFertigungsZuordnungCollection.VariantenFertigungsZuordnungCollectionLoad(this);
    }

    /// <exception cref="System.InvalidOperationException" />
    public ArtikelOptionsWert2(ArtikelOption2 NewArtikelOption, ArtikelOptionsWert2 CopyValue)
    {
      #region Plausibilitaetscheck

      // Copying onto the option the source already belongs to is rejected, so each copy goes to
      // another option.
      if (CopyValue.Option.ID == NewArtikelOption.ID)
      {
        throw new System.InvalidOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die neue Artikeloption ist gleich der Artikeloption des zu kopierenden Artikeloptionswertes. Der Artikeloptionswert kann nur für eine neue Artikeloption kopiert werden."));
      }

      #endregion Plausibilitaetscheck

      user = CopyValue.user;
      dbConn = user.Datenbankverbindung;
      globalerWertID = CopyValue.globalerWertID;
      artikelOptionID = NewArtikelOption.ID;
      // The prices are copied into a new array, so later changes to this value's prices leave the
      // source's array as it is.
      PL = new decimal[6];
      Array.Copy(CopyValue.PL, PL, 6);
      isProzent = CopyValue.isProzent;
      // The new row is inserted right away, so the copy has its database ID as soon as the
      // constructor returns.
      artikelOptionsWertID = dbConn.InsertValues_ID("artikeloptionswerte", new Parameter("WerteID", globalerWertID),
        new Parameter("ArtikelOptionID", artikelOptionID), new Parameter("fpPL1", PL[0]), new Parameter("fpPL2", PL[1]), new Parameter("fpPL3", PL[2]),
        new Parameter("fpPL4", PL[3]), new Parameter("fpPL5", PL[4]), new Parameter("fpPL6", PL[5]), new Parameter("AufschlagInProzent", isProzent));
      artikelOption = NewArtikelOption;
      globalerWertID = CopyValue.globalerWertID;
      globaleOptionID = CopyValue.globaleOptionID;
      folgeOptionID = CopyValue.folgeOptionID;
      bezeichnung = CopyValue.bezeichnung;
      beschreibung = CopyValue.beschreibung;
      addOn = CopyValue.addOn;
      nummer = CopyValue.nummer;
      globaleOption = CopyValue.globaleOption;
    }

    /// <summary>
    /// Erstellt einen gekoppelten Artikeloptionswert für die GlobaleOptionen.
    /// </summary>
    /// <param name="User">Benutzer des Programms.</param>
    /// <param name="ArtikelOption">Die Artikeloption für den Wert.</param>
    /// <param name="GlobalerWert">Der GlobaleWert der mit diesem ArtikelWert gekoppelt wird.</param>
    public ArtikelOptionsWert2(User User, ArtikelOption2 ArtikelOption, GlobalerWert GlobalerWert)
    {
      user = User;
      dbConn = user.Datenbankverbindung;
      globalerWertID = GlobalerWert.ID;
      artikelOptionID = ArtikelOption.ID;
      artikelOption = ArtikelOption;
      globalerWertID = GlobalerWert.ID;
      globaleOptionID = GlobalerWert.Option.ID;
      nummer = GlobalerWert.Nummer.Nummer;
      bezeichnung = GlobalerWert.Bezeichnung;
      beschreibung = GlobalerWert.Beschreibung;
      addOn = GlobalerWert.AddOn;
      // A global value without follow-up option is stored as 0, the same value Load uses for a
      // NULL FolgeOptionenID.
      folgeOptionID = GlobalerWert.FolgeOption == null ? 0 : GlobalerWert.FolgeOption.ID;
      PL = new decimal[6];
      // Each of the six price lists is taken from the global value; PL[i] is later written to
      // column fpPL(i+1).
      for (int i = 0; i < 6; i++)
      {
        PL[i] = GlobalerWert.Preisliste[i];
      }
      isProzent = GlobalerWert.IsProzent;
      // The value joins the option's list of values, which Delete later checks and shrinks.
      artikelOption.OptionsWerte.Add(this);
      artikelOptionsWertID = dbConn.InsertValues_ID("artikeloptionswerte", new Parameter("WerteID", globalerWertID),
        new Parameter("ArtikelOptionID", artikelOptionID), new Parameter("fpPL1", PL[0]), new Parameter("fpPL2", PL[1]), new Parameter("fpPL3", PL[2]),
        new Parameter("fpPL4", PL[3]), new Parameter("fpPL5", PL[4]), new Parameter("fpPL6", PL[5]), new Parameter("AufschlagInProzent", isProzent));
      // Marked as new so that Discard deletes the row inserted above again.
      isnew = true;
    }

    /// <summary>
    /// Keeps the given option object and adds itself to its optionsWerte list; the assignments load
    /// before Load because that query needs only the ID set above.
    /// </summary>
    public ArtikelOptionsWert2(User User, ArtikelOption2 ArtikelOption, int ArtikelOptionsWertID)
    {
      user = User;
      dbConn = user.Datenbankverbindung;
      this.artikelOptionsWertID = ArtikelOptionsWertID;
      artikelOption = ArtikelOption;
      this.coll = new VariantenFertigungsZuordnungCollection();
      coll = VariantenFertigungsZuordnungCollection.VariantenFertigungsZuordnungCollectionLoad(this);
      Load();
      artikelOption.optionsWerte.Add(this);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Re-declared with new so that through this type only a getter is exposed; it returns the base
    /// value. AddOn, Beschreibung and Bezeichnung below follow the same pattern.
    /// </summary>
    new public GlobaleOption FolgeOption
    {
      get { return base.FolgeOption; }
    }

    /// <summary>
    /// Returns the stored option or builds one from artikelOptionID on first access; the copy and
    /// coupling constructors set it directly.
    /// </summary>
    public ArtikelOption2 Option
    {
      get
      {
        if (artikelOption == null)
        {
          artikelOption = new ArtikelOption2(user, artikelOptionID);
        }
        return artikelOption;
      }
    }

    public VariantenFertigungsZuordnungCollection VariantenPPSCollection
    {
      get
      {
        if (this.coll == null)
        {
          this.coll = new VariantenFertigungsZuordnungCollection();
        }
        return this.coll;
      }
    }

    public int GlobalerWertID
    {
      get { return globalerWertID; }
    }

    #endregion Properties

    /// <summary>
    /// Key of the ArtikelOptionsWerte row, not of the coupled global value, which GlobalerWertID
    /// returns.
    /// </summary>
    public int ID
    {
      get { return artikelOptionsWertID; }
    }

    new public string AddOn
    {
      get { return base.AddOn; }
    }

    new public string Beschreibung
    {
      get { return base.Beschreibung; }
    }

    new public string Bezeichnung
    {
      get { return base.Bezeichnung; }
    }

    /// <summary>
    /// Filled from GlobaleWerte.aNummer in Load or from the global value's number in the coupling
    /// constructor.
    /// </summary>
    public string Nummer
    {
      get { return nummer; }
    }

    #region Methods

    /// <summary>
    /// Two checks run before the row is removed: a value referenced by any variant throws
    /// ZephirConstraintException, and the only remaining value of its option throws
    /// InvalidOperationException. Example: an option with values A and B lets A be deleted, leaving
    /// B, which then can no longer be deleted.
    /// </summary>
    public void Delete()
    {
      if (Variantenvorhanden())
        throw new ZephirConstraintException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Artikeloption oder eine ihrer Werte kann nicht gelöscht werden da sie noch verwendet wird."));
      if (Option.OptionsWerte.Count == 1)
        throw new System.InvalidOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Artikeloptionswert kann nicht gelöscht werden da er der letzte gültige Wert für die Option ist. Löschen Sie die Artikeloption wenn Sie den Wert löschen wollen."));
      dbConn.DeleteRow("ArtikelOptionsWerte", "ArtikelOptionsWerteID=" + artikelOptionsWertID.ToString());
      // The value also leaves the option's in-memory list, so the count used by the check above
      // follows the database.
      Option.OptionsWerte.Remove(this);
    }

    #region Load

    /// <summary>
    /// Prices and the percent flag come from ArtikelOptionsWerte, while text fields and option IDs
    /// come from the joined GlobaleWerte row; the ID is concatenated into the WHERE clause.
    /// </summary>
    void Load()
    {
      string query = "SELECT {0} FROM {1} WHERE {2}";
      string spalten = "aow.WerteID,aow.ArtikelOptionID,aow.fpPL1,aow.fpPL2,aow.fpPL3,aow.fpPL4,aow.fpPL5,aow.fpPL6,aow.AufschlagInProzent,gw.OptionenID,gw.FolgeOptionenID,gw.aWert,gw.aBeschreibung,gw.aKuerzel,gw.aNummer";
      string tabellen = "ArtikelOptionsWerte aow JOIN GlobaleWerte gw ON aow.WerteID=gw.WerteID";
      string where = "aow.ArtikelOptionsWerteID=" + artikelOptionsWertID.ToString();

      using (IDataReaderEx dr = dbConn.getResultReaderEx(string.Format(query, spalten, tabellen, where)))
      {
        if (dr.Read())
        {
          globalerWertID = dr.GetInt32("WerteID");
          artikelOptionID = dr.GetInt32("ArtikelOptionID");
          PL = new decimal[6];
          // Index i reads column fpPL(i+1), e.g. i = 0 reads fpPL1 and i = 5 reads fpPL6.
          for (int i = 0; i != 6; i++)
          {
            PL[i] = dr.GetDecimal("fpPL" + (i + 1).ToString());
          }
          isProzent = dr.GetBoolean("AufschlagInProzent");
          addOn = dr.GetString("aKuerzel");
          nummer = dr.GetString("aNummer");
          bezeichnung = dr.GetString("aWert");
          beschreibung = dr.GetString("aBeschreibung");
          folgeOptionID = dr.GetNullsafeInt("FolgeOptionenID", 0);
          globaleOptionID = dr.GetInt32("OptionenID");
        }
        else
          throw new ZephirRecordNotFoundException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Den Artikeloptionswert mit der ID {0} gibt es nicht. Datensatz konnte nicht geladen werden.", this.artikelOptionsWertID));
      }
      // After a successful load the object counts as existing and unchanged.
      isnew = false;
      modified = false;
    }

    #endregion Load

    /// <summary>
    /// For a value created by the coupling constructor the inserted row is deleted again, which can
    /// throw under the same rules as Delete; the flags are only reset when that succeeds.
    /// </summary>
    public void Discard()
    {
      if (isnew)
        Delete();
      modified = false;
      isnew = false;
    }

    /// <summary>
    /// Writes only the ArtikelOptionsWerte columns; the text fields belong to GlobaleWerte and are
    /// not written here.
    /// </summary>
    public void Save()
    {
      dbConn.UpdateValues("ArtikelOptionsWerte", "ArtikelOptionsWerteID=" + artikelOptionsWertID.ToString(), new Parameter("WerteID", globalerWertID),
        new Parameter("ArtikelOptionID", artikelOptionID), new Parameter("fpPL1", PL[0]), new Parameter("fpPL2", PL[1]), new Parameter("fpPL3", PL[2]),
        new Parameter("fpPL4", PL[3]), new Parameter("fpPL5", PL[4]), new Parameter("fpPL6", PL[5]), new Parameter("AufschlagInProzent", isProzent));
      isnew = false;
      modified = false;
    }

    /// <summary>
    /// True when one or more VariantenOptionsWerte rows reference this value; Delete uses it to
    /// block removal.
    /// </summary>
    public bool Variantenvorhanden()
    {
      return (Convert.ToInt32(dbConn.getScalar(" SELECT COUNT(*) FROM `variantenoptionswerte`" +
                                               "WHERE artikeloptionswerteid = " + this.artikelOptionsWertID.ToString())) > 0);
    }

    #endregion Methods

    #region Overrides

    /// <summary>
    /// Shows the designation taken from the global value.
    /// </summary>
    public override string ToString()
    {
      return Bezeichnung;
    }

    #endregion Overrides
  }
}
