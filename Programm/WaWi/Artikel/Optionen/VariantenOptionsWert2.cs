/*
 * Links one variant to one article option value through a row of VariantenOptionsWerte, holding
 * both foreign keys and loading the referenced objects on first access. Creating constructors
 * insert the row immediately, the ID constructor reads both keys and throws
 * ZephirRecordNotFoundException if the row is missing, and Save writes both keys back.
 * AlleVariantenWerte builds all links of a variant in the order of the options' positions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;

using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Optionen
{

  public class VariantenOptionsWert2: IDatensatz
  {
    #region Fields

    private User user;
    private DbConnection dbConn;
            
    /// <summary>
    /// Cached variant; null until set or loaded from variantenID by the Variante property.
    /// </summary>
    private Variante variante;
    /// <summary>
    /// Cached article option value; null until set or built from artikelOptionsWertID by the
    /// ArtikelOptionsWert property.
    /// </summary>
    private ArtikelOptionsWert2 artikelOptionsWert;
    bool isnew;
    bool modified;
    int artikelOptionsWertID;
    int variantenID;
    int variantenOptionsID;

    #endregion

    #region Constructors

    /// <summary>
    /// Used only by AlleVariantenWerte, which fills the fields itself.
    /// </summary>
    private VariantenOptionsWert2()
    {}

    public VariantenOptionsWert2(User User, int ID)
    {
      user = User;
      dbConn = user.Datenbankverbindung;

      variantenOptionsID = ID;

      //laden der Variation in eigene Bestandteile
      using(IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM VariantenOptionsWerte WHERE VariantenOptionsWerteID=" + variantenOptionsID.ToString()))
      {
        if(dr.Read())
        {
          variantenID = dr.GetInt32("VariantenID");
          artikelOptionsWertID = dr.GetInt32("ArtikelOptionsWerteID");
        }
        else
          throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Variantenoptionswert konnte nicht geladen werden. ID:{0}", ID));
      }
    }

    /// <summary>
    /// Copies a link onto another variant: the new row points to the same article option value, and
    /// passing the same variant throws InvalidOperationException.
    /// </summary>
    public VariantenOptionsWert2(Variante VarianteNeu, VariantenOptionsWert2 VOW)
    {
      #region Plausibilitaetscheck
      if(VarianteNeu.ID == VOW.variantenID)
        throw new System.InvalidOperationException(Sprachtools.Translate("Die neue Variante ist gleich der Variante des zu kopierenden Variantenoptionswertes. Der Variantenoptionswert kann nur für eine neue Variante kopiert werden."));
      #endregion
      user = VOW.user;
      dbConn = VOW.dbConn;
      isnew = false;
      modified = false;
      variante = VarianteNeu;
      variantenID = VarianteNeu.ID;
      artikelOptionsWertID = VOW.artikelOptionsWertID;
      // Reading the property loads the source's article option value if needed, so both links
      // share one object.
      artikelOptionsWert = VOW.ArtikelOptionsWert;
      variantenOptionsID = dbConn.InsertValues_ID("VariantenOptionsWerte", new Parameter("VariantenID", variantenID), new Parameter("ArtikelOptionsWerteID", artikelOptionsWertID));
    }

    /// <summary>
    /// Inserts the row before returning, so ID is valid at once.
    /// </summary>
    public VariantenOptionsWert2(User User, Variante Variante, ArtikelOptionsWert2 AOW)
    {
      user = User;
      dbConn = user.Datenbankverbindung;

      variantenID = Variante.ID;
      variante = Variante;
      artikelOptionsWertID = AOW.ID;
      artikelOptionsWert = AOW;
      variantenOptionsID = dbConn.InsertValues_ID("VariantenOptionsWerte", new Parameter("VariantenID", variantenID), new Parameter("ArtikelOptionsWerteID", artikelOptionsWertID));

    }
    #endregion

    #region Properties

    public ArtikelOptionsWert2 ArtikelOptionsWert
    {
      get
      {
        // Building the value also reads its production planning assignments from the database.
        if(artikelOptionsWert==null)
        {
          artikelOptionsWert = new ArtikelOptionsWert2(user, artikelOptionsWertID);
        }
        return artikelOptionsWert;
      }
      set
      {
        // Null is rejected and the key is kept equal to value.ID, so Save writes the matching ID.
        if(value == null)
          throw new ArgumentNullException(Sprachtools.Translate("ArtikelOptionsWert"), Sprachtools.Translate("Der Artikeloptionswert darf nicht null sein."));
        artikelOptionsWert = value;
        artikelOptionsWertID = value.ID;

      }
    }

    public Variante Variante
    {
      get
      {
        if(variante==null)
        {
          variante = Variante.Load(variantenID);
        }
        return variante;
      }
      set
      {
        if(value == null)
          throw new ArgumentNullException(Sprachtools.Translate("Variante"), Sprachtools.Translate("Die Variante darf nicht null sein."));
        variante = value;
        variantenID = value.ID;
      }
    }

    #endregion
    #region IDatensatz-Elemente

    public bool IsNew
    {
      get { return isnew; }
    }

    public bool Modified
    {
      get { return modified; }
    }

    public int ID
    {
      get { return variantenOptionsID; }
    }
#endregion
#region IDatenSatz-Methoden

    /// <summary>
    /// Removes only this link row; the variant and the article option value remain.
    /// </summary>
    public void Delete()
    {
      dbConn.DeleteRow("VariantenOptionsWerte", "VariantenOptionsWerteID=" + variantenOptionsID.ToString());
    }

    /// <summary>
    /// Deletes the row only for an instance marked new; otherwise it just resets the flags.
    /// </summary>
    public void Discard()
    {
      if(isnew)
        Delete();
      isnew = false;
      modified = false;
    }

    public void SetModified()
    {
      modified = true;
    }

    /// <summary>
    /// Writes the current keys, so a variant or option value set through the properties is stored
    /// here.
    /// </summary>
    public void Save()
    {
      dbConn.UpdateValues("VariantenOptionsWerte", "VariantenOptionsWerteID=" + variantenOptionsID.ToString(), 
        new Parameter("VariantenID", variantenID),
        new Parameter("ArtikelOptionsWerteID", artikelOptionsWertID));
      modified = false;
      isnew = false;
    }
#endregion  
#region Allgemeinprocs and Allgemeinfunctions

    /// <summary>
    /// Ladet alle Variationswerte zu einer Variante.
    /// </summary>
    public static SortedList<int, VariantenOptionsWert2> AlleVariantenWerte(Variante Variante)
    {
      //aufgrund des benoetigten Positionswertes ist eine andere Struktur zu waehlen als List<>
      //diese ist eine Dictionary<>, spezieller eine SortedList<>.
      SortedList<int, VariantenOptionsWert2> list = new SortedList<int, VariantenOptionsWert2>();
      //es wird uber die Tabellen VariantenOptionWerte, ArtikelOptionsWerte und ArtikelOptionen
      //gejoined. Sortierung erfolgt ueber die Position aus der ArtikelOptionsTabelle
      String Values = "vow.*,ao.Position";
      // The join reaches ArtikelOption only to sort by its Position.
      String Tables = "VariantenOptionsWerte vow JOIN ArtikelOptionsWerte aow ON vow.ArtikelOptionsWerteID=aow.ArtikelOptionsWerteID JOIN ArtikelOption ao ON aow.ArtikelOptionID=ao.ArtikelOptionID";
      // ORDER BY is appended to the WHERE text, so the formatted statement ends with it.
      String Where = "vow.VariantenID=" + Variante.ID.ToString() + " ORDER BY ao.Position ASC";
      String sql = String.Format("SELECT {0} FROM {1} WHERE {2}", Values, Tables, Where);
      using(IDataReaderEx dr = DbConnection.Current.getResultReaderEx(sql))
      {
        // Keys are consecutive read positions, not Position values: positions 5, 2 and 9 are read
        // as 2, 5, 9 and stored under keys 0, 1 and 2.
        int pos = 0;
        while(dr.Read())
        {
          VariantenOptionsWert2 VOW = new VariantenOptionsWert2();
          VOW.user = User.Current;
          VOW.dbConn = DbConnection.Current;
          VOW.variantenOptionsID = dr.GetInt32("VariantenOptionsWerteID");
          // The setter also copies Variante.ID into variantenID.
          VOW.Variante = Variante;
          // Only the key is set; the article option value is built when ArtikelOptionsWert is
          // first read.
          VOW.artikelOptionsWertID = dr.GetInt32("ArtikelOptionsWerteID");
          list.Add(pos, VOW);
          pos++;
        }
      }
            
      return list;
    }
    #endregion
  }

}
