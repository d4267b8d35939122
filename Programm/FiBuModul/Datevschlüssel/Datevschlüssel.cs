/*
 * Holds one DATEV tax key row from the datevsteuerschluessel table (number, description, tax rate,
 * correction value) and writes it back. A new key is built empty and stored with SaveNeu, which
 * assigns its ID. An existing key is loaded by ID through the second constructor, or by key number
 * through DatevschlüsselLaden, and stored with Save. Duplicate-number and in-use database errors
 * come back as translated ApplicationExceptions, and the IsNew and Modified flags are only kept
 * for callers.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Datevschlüssel {

public class Datevschlüssel : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow
{
  DbConnection dbConn;
  User user;
  bool isNew, modified;
  decimal steuersatz;
  int berichtigung, dschlNr;
  int dstSchlID;
  string bezeichnung;
  public Datevschlüssel(User User) {
    user = User;
    dbConn = user.Datenbankverbindung;
  }

  /// <summary>
  /// Loads the row with this primary key at once. An unknown ID throws a translated
  /// ApplicationException, so a returned object always holds stored values.
  /// </summary>
  public Datevschlüssel(User User, int DstSchlID) {
    user = User;
    dbConn = user.Datenbankverbindung;
    dstSchlID = DstSchlID;

    using (IDataReaderEx reader = dbConn.getResultReaderEx("select * from datevsteuerschluessel where DatevStSchlID=" + dstSchlID.ToString())) {
      if(!reader.Read())
        throw new ApplicationException(Sprachtools.Translate("Datevschlüssel existiert nicht!"));
      dschlNr = reader.GetInt32("Nummer");
      bezeichnung = reader.GetString("aBezeichnung");
      steuersatz = reader.GetDecimal("fpSteuersatz");
      berichtigung = reader.GetInt16("bBerichtigung");
    }
  }


  // wenn der Datensatz gerade neu angelegt wird
  public bool IsNew {
    get { return isNew; }
    set { isNew = value; }
  }

  // Felder wurden geändert
  public bool Modified {
    get { return modified; }
    set { modified = value; }
  }

  public bool Vorhanden
  {
    get
    {
      // Checks by key number, not by ID, so it is also true when another row already uses the
      // number set in DstSchlNr. A null result means no such row.
      object o = dbConn.gettext("SELECT Nummer FROM datevsteuerschluessel WHERE Nummer=" + DstSchlNr);

      if (o == null )
        return false;
      else
        return true;

    }



  }
  public decimal Steuersatz {
    get { return steuersatz; }
    set { steuersatz = value; }
  }

  public int Berichtigung {
    get { return berichtigung; }
    set { berichtigung = value; }
  }


  public int DstSchlNr {
    get { return dschlNr; }
    set { dschlNr = value; }
  }

  #region ### IDatensatz Member ###

  public int ID {
    get { 
      return dstSchlID; 
    }
  }

  public string Bezeichnung
  {
    get { return bezeichnung; }
    set { bezeichnung = value; }
  }
  public void Delete() {
    try {
      dbConn.nonquery("DELETE FROM Datevsteuerschluessel WHERE DatevStSchlID = " + dstSchlID.ToString());
      
    } catch (DatabaseLibrary.ZephirConstraintException ex){
      throw new ApplicationException(Sprachtools.Translate("Der Datevschlüssel kann nicht gelöscht werden da er bereits verwendet wird."),ex); 
    }
    
  }

  /// <summary>
  /// Returns the key numbers from 1 to 99 that no row uses, in ascending order, by walking the
  /// sorted used numbers next to a counter. With used numbers 1, 2 and 5, nothing is added for 1
  /// and 2, the inner loop adds 3 and 4, the for step skips 5, and the tail loop adds 6 to 99.
  /// </summary>
  public System.Collections.IList FreieNummernSuchen()
  {
    int von=1;
    int bis=100;
    System.Collections.IList freieNummern;
   
                freieNummern = new System.Collections.ArrayList();
                System.Collections.IList dschlNummern =   dbConn.getSingleColumn("select Nummer  from Datevsteuerschluessel where Nummer>="+von.ToString()+" and Nummer<="+bis.ToString()+" order by Nummer");
         int index=0;
                int i;
                for (i=von;i<=bis && index<dschlNummern.Count;i++)
                {
                    // Adds each number below the next used one. When it stops, i equals that used
                    // number and the for step moves past it.
                    while (i < int.Parse(dschlNummern[index].ToString()))
                        {
                        freieNummern.Add(i);
                            i++;
                        }
                        index++;
            }
                // Once the used numbers run out, every value from i up to but not including bis is
                // added. With no used numbers this gives 1 to 99.
                for (; i < bis; i++)
                    freieNummern.Add(i);

    return freieNummern;
  }


  public void Discard() {
    modified = false;
  }


  public void Save() {
    try {
      dbConn.BeginTransaction_OBSOLETE();

      // The row is matched by the loaded ID, so Save addresses a row only for records read from
      // the database or already stored with SaveNeu.
      dbConn.UpdateValues("datevsteuerschluessel", "DatevStSchlID = " + dstSchlID.ToString(),
        new Parameter("Nummer", DstSchlNr),
        new Parameter("aBezeichnung", Bezeichnung),
        new Parameter("fpSteuersatz", Steuersatz),
        new Parameter("bBerichtigung", Berichtigung) );

      dbConn.Commit_OBSOLETE();

    } catch (DatabaseLibrary.ZephirDuplicateEntryException)
    {
      dbConn.Rollback_OBSOLETE();
      throw new ApplicationException(Sprachtools.Translate("Achtung die Datevschlüsselnummer ist bereits vergeben bitte wählen Sie eine andere Nummer."));
    }
      
    catch (Exception exc) {
      dbConn.Rollback_OBSOLETE();
      throw exc;
    }

  }

  public void SaveNeu() {

    try {
      dbConn.BeginTransaction_OBSOLETE(); 

      // The key generated by the insert replaces dstSchlID, so later Save and Delete calls address
      // the new row.
      dstSchlID = dbConn.InsertValues_ID("datevsteuerschluessel",
        new Parameter("Nummer", DstSchlNr),
        new Parameter("aBezeichnung", Bezeichnung),
        new Parameter("fpSteuersatz", Steuersatz),
        new Parameter("bBerichtigung", Berichtigung));

      dbConn.Commit_OBSOLETE();
    }

    catch (DatabaseLibrary.ZephirDuplicateEntryException)
    {
      dbConn.Rollback_OBSOLETE();
      throw new ApplicationException(Sprachtools.Translate("Achtung die Datevschlüsselnummer ist bereits vergeben bitte wählen Sie eine andere Nummer."));
    }

    catch (Exception exc) {
      dbConn.Rollback_OBSOLETE();
      throw exc;
    }
    
  }




  #endregion

  public void SetModified() {
    modified = true;
  }

  #region ### Static Functions ###

  public static Datevschlüssel DatevschlüsselLaden(User User, int Nummer)
  {
    string id = User.Datenbankverbindung.gettext("select DatevStSchlID from Datevsteuerschluessel where Nummer="+Nummer.ToString());
    // When no row has this number, -1 is passed on, and the loading constructor throws its
    // translated not-found error unless a row with that ID exists.
    if (id == null) return new Datevschlüssel(User, -1);

    return new Datevschlüssel(User, Int32.Parse(id));
  }
  #endregion
}

};
