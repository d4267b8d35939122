/*
 * Manages one Intrastat report: a header row in IntrastatMeldungen plus position rows in
 * intrastatmeldungspositionen. Positions come from two SQL queries, one over purchase-side
 * documents and one over stock transfers between storage locations, and both filter by the
 * report's date range and the not-yet-reported flag. The row lock from DataRowLocker guards
 * editing, and QueryEditmode reloads the header once the lock is granted. Aktualisieren sets a
 * shared flag that switches both queries from "positions already linked to this report" to "all
 * open candidates", then merges the new candidates into the saved list. Save marks the source rows
 * as reported when the report is closed.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Stammdaten.Länder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace Logistik.Intrastat
{
  public class Intrastat : ILockableDatensatz
  {
    /// <summary>
    /// Lock on this report's header row; Editiermodus, QueryEditmode, LeaveEditmode and Save all
    /// dereference it, so it must exist before they are called.
    /// </summary>
    private DataRowLocker rowLocker;
    /// <summary>
    /// Working list of positions. GetMeldungsPositionen (normal mode) and GetSavedPositions (load
    /// mode) each replace it with a fresh list, and Aktualisieren appends to it.
    /// </summary>
    private List<IntraMeldPos> meldPosListe = new List<IntraMeldPos>();
    private IntraMeldPos aktIntraMeldPos;
    private User user;
    private DbConnection dbConn;
    private ZephirDataTable länder;
    /// <summary>
    /// Static, so this table is built once per process from DbConnection.Current, not from the
    /// user's connection used elsewhere. The rows are limited to the LandartID and name filter in
    /// QueryLand.
    /// </summary>
    public static ZephirDataTable länderDT = new ZephirDataTable(DbConnection.Current, QueryLand);
    private ZephirDataTable zdtNeu;
    private ZephirDataTable zdtOld;
    private ZephirDataTable zdtUmlagerung;
    private DateTime intraDatum;
    private ZephirDate bis;
    private ZephirDate von;
    private bool abgeschlossen;
    /// <summary>
    /// Mode switch read by GetMeldungsPositionen. While true, the queries skip the join to saved
    /// positions and return all open candidates into mergeList instead of replacing meldPosListe.
    /// </summary>
    private bool aktualisieren;
    private bool deleted;
    private const string QueryLand = "SELECT * FROM land WHERE LandartID=1 OR aLandname='Monaco'";
    public bool EnthältEingänge;
    public bool EnthältVersendungen;
    private bool isnew;
    private bool modified;
    private int IntraMeldungsID;
    /// <summary>
    /// Holds only the result of the last refresh-mode query and is rebuilt on each call.
    /// </summary>
    private List<IntraMeldPos> mergeList = new List<IntraMeldPos>();
    private string bemerkungen;

    /// <summary>
    /// Opens an existing report. Load throws ZephirRecordNotFoundException if the ID has no row,
    /// and it creates the row lock, so no edit lock is requested here.
    /// </summary>
    public Intrastat(int IntraMeldungsID)
    {
      user = User.Current;
      dbConn = user.Datenbankverbindung;
      this.IntraMeldungsID = IntraMeldungsID;
      Load(this.IntraMeldungsID);
    }

    /// <summary>
    /// Creates a new report inside a transaction: header insert, lock creation and edit-mode
    /// request. A failure in any step rolls all of them back, and only the exception message is
    /// carried into the ApplicationException.
    /// </summary>
    public Intrastat(string Bem, ZephirDate Von, ZephirDate Bis)
    {
      user = User.Current;
      dbConn = user.Datenbankverbindung;
      isnew = true;
      modified = true;
      try
      {
        von = Von;
        bis = Bis;
        bemerkungen = Bem;
        // The report date is taken from the database connection, not from Von or Bis.
        intraDatum = dbConn.GetDateTime(false);
        dbConn.BeginTransaction_OBSOLETE();
        // The returned generated key becomes the report ID. CreateDataRowLocker and QueryEditmode
        // read it through ID, so the assignment must come before them.
        IntraMeldungsID = dbConn.InsertValues_ID("IntrastatMeldungen", new Parameter("IntraMeldungsID", IntraMeldungsID),
          new Parameter("aBemerkungen", Bem), new Parameter("dateMeldungVon", von),
          new Parameter("dateMeldungBis", bis));
        rowLocker = CreateDataRowLocker();
        // Acquires the edit lock right away. This also calls Load(ID), which re-reads the header
        // row inserted above within the same transaction.
        QueryEditmode();
        länder = länderDT;
        dbConn.Commit_OBSOLETE();
      }
      catch (Exception ex)
      {
        dbConn.Rollback_OBSOLETE();
        throw new ApplicationException(ex.Message);
      }
    }

    /// <summary>
    /// Calls GetMeldungsPositionen only when the field is null, which happens only after a setter
    /// or other code assigns null. Otherwise it returns the current list, including positions
    /// appended by Aktualisieren.
    /// </summary>
    public List<IntraMeldPos> MeldungPositionsListe
    {
      get
      {
        if (meldPosListe == null)
          return meldPosListe = GetMeldungsPositionen(von, bis);
        return meldPosListe;
      }
      set { meldPosListe = value; }
    }

    public DateTime IntraDatum
    {
      get { return intraDatum; }
      set { intraDatum = value; }
    }

    public ZephirDate Bis
    {
      get { return bis; }
      set { bis = value; }
    }

    public ZephirDate Von
    {
      get { return von; }
      set { von = value; }
    }

    public bool Abgeschlossen
    {
      get { return abgeschlossen; }
      set { abgeschlossen = value; }
    }

    public bool Deleted
    {
      get { return deleted; }
    }

    /// <summary>
    /// Throws if rowLocker was never created, because this property reads through it
    /// unconditionally.
    /// </summary>
    public bool Editiermodus
    {
      get { return rowLocker.Editiermodus; }
    }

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
      get { return IntraMeldungsID; }
    }

    public string Bemerkungen
    {
      get { return bemerkungen; }
      set { bemerkungen = value; }
    }

    /// <summary>
    /// Re-queries all open candidates in refresh mode and first saves the current positions through
    /// GetSavedPositions(true). It then pairs candidates with saved positions by Positionsschlüssel
    /// and calls Kopieren on every saved position that shares the key. Candidates with no match are
    /// flagged AktualisiertePos and appended to the working list.
    /// </summary>
    public void Aktualisieren()
    {
      aktualisieren = true;
      List<IntraMeldPos> neueListe = GetMeldungsPositionen(von, bis);
      List<IntraMeldPos> alteListe = GetSavedPositions(true);
      // The dictionary serves only as a key set. If two unmatched candidates share a
      // Positionsschlüssel, Add throws ArgumentException.
      Dictionary<int, int> wartePosas = new Dictionary<int, int>();
      foreach (IntraMeldPos neuePos in neueListe)
      {
        bool gefunden = false;
        foreach (IntraMeldPos gespPos in alteListe)
        {
          // The inner loop continues after a match, so several saved positions with the same key
          // each receive Kopieren from the same candidate.
          if (neuePos.Positionsschlüssel == gespPos.Positionsschlüssel)
          {
            gefunden = true;
            gespPos.Kopieren(neuePos);
          }
        }
        if (!gefunden)
          wartePosas.Add(neuePos.Positionsschlüssel, neuePos.Positionsschlüssel);
      }
      foreach (IntraMeldPos meldPos in neueListe)
        if (wartePosas.ContainsKey(meldPos.Positionsschlüssel))
        {
          meldPos.AktualisiertePos = true;
          MeldungPositionsListe.Add(meldPos);
        }
        
      // Resets the mode so later GetMeldungsPositionen calls go back to returning only positions
      // linked to this report.
      aktualisieren = false;
    }

    /// <summary>
    /// Multi-table UPDATE that joins this report's position rows to their source rows by the shared
    /// ID column and sets bIntraGemeldet=1. Both candidate queries filter on bIntraGemeldet=0, so
    /// closed positions drop out of every later report. For example, format
    /// {0}=einkaufartikelpositionen, {1}=e, {2}=EinkaufartikelpositionenID gives "... SET
    /// e.bIntraGemeldet=1 WHERE i.IntrameldungsID=&lt;ID&gt; AND
    /// i.EinkaufartikelpositionenID=e.EinkaufartikelpositionenID".
    /// </summary>
    private void BelegeAbschliessen()
    {
      var Update =
        @"UPDATE intrastatmeldungspositionen i,{0} {1} SET {1}.bIntraGemeldet=1 WHERE i.IntrameldungsID=" + ID + @" AND i.{2}={1}.{2}";
      dbConn.nonquery(string.Format(Update, "einkaufartikelpositionen", "e", "EinkaufartikelpositionenID"));
      dbConn.nonquery(string.Format(Update, "inventurlagerbuchung", "l", "InventurlagerbuchungID"));
    }

    private DataRowLocker CreateDataRowLocker()
    {
      return new DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "IntrastatMeldungen",
        "IntraMeldungsID", ID);
    }

    /// <summary>
    /// Builds the same lock object as CreateDataRowLocker, with the same table, key column and ID.
    /// </summary>
    private DataRowLocker CreateRowVersionInfo()
    {
      return new DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "IntrastatMeldungen",
        "IntraMeldungsID", ID);
    }

    /// <summary>
    /// Deletes the header row only. Any failure is rolled back. Only ZephirDuplicateEntryException
    /// is rewrapped here.
    /// </summary>
    public void Delete()
    {
      try
      {
        dbConn.BeginTransaction_OBSOLETE();
        dbConn.DeleteRow("IntrastatMeldungen", "IntraMeldungsID=" + ID);
        dbConn.Commit_OBSOLETE();
        deleted = true;
      }
      catch (ZephirDuplicateEntryException ex)
      {
        dbConn.Rollback_OBSOLETE();
        throw new ApplicationException(ex.Message);
      }
      catch
      {
        dbConn.Rollback_OBSOLETE();
        throw;
      }
    }

    /// <summary>
    /// Runs the document query and the stock-transfer query with the same column layout and turns
    /// each row into an IntraMeldPos. The parameters bound the date window, but the instance's ID
    /// and aktualisieren decide which rows qualify. Any exception comes back as an
    /// ApplicationException carrying only the message.
    /// </summary>
    public List<IntraMeldPos> GetMeldungsPositionen(ZephirDate Von, ZephirDate Bis)
    {
      try
      {
        #region Query Eingang u. Versand

        // Eigenmasse is unit weight times quantity, and for GutschriftVK the quantity is fpMenge
        // minus fpRetoureMenge. RechnungsBetrag and StatistischerWarenwert are mutually exclusive:
        // Lieferschein rows, and GutschriftVK rows with a predecessor position, put the value into
        // StatistischerWarenwert and 0 into RechnungsBetrag, and all other rows do the reverse.
        // The value is then divided by fpEKMenge and by the factor, or multiplied by it when
        // bFaktorVkzuEK is set. For example, price 10, quantity 5, return 1, fpEKMenge 1, factor
        // 2, flag off gives 10*4/1/2 = 20. Only the three listed document types qualify, and the
        // address country must be an EU member or named Monaco, other than the company's own
        // country. dateAusgang must fall from Von 00:00:00 to Bis 23:59:59, and eap.bIntraGemeldet
        // must be 0. GROUP BY collapses duplicates from the Lagerbewegung join.
        var query = @"SELECT IFNULL(v.aBez,bap.aBez1) as aWarenBezeichnung, l.LandID as VersendungsBestimmungsLandID, l.aIntrastatKrzZeichen as aVersendungsBestimmungsLand, bl.BundID as BestimmungsUrsprungsRegionID, bl.aIntrastatKuerzel as aBestimmungsUrsprungsRegion, ba.aWarenNr as aWarenNummer, ul.aIntrastatKrzZeichen as aUrsprungsland, ba.IntraLandID as UrsprungslandID, v.fpGewicht * IF(eb.BelegTyp=" + (int) BelegTyp.GutschriftVK + ", eap.fpMenge - eap.fpRetoureMenge,eap.fpMenge) as Eigenmasse, v.fpGewichtWE as fpGewichtWE, v.VariantenID, IF(eb.BelegTyp=" + (int) BelegTyp.GutschriftVK + @", eap.fpMenge - eap.fpRetoureMenge,eap.fpMenge) as Menge, IF(eb.BelegTyp = " +
                    (int) BelegTyp.Lieferschein + " OR (eb.BelegTyp = " + (int) BelegTyp.GutschriftVK +
                    @" AND eap.VorgaengerPositionID IS NOT NULL),0,eap.fpEinzelpreis * (eap.fpMenge - eap.fpRetoureMenge)) / ekf.fpEKMenge / IF(ekf.bFaktorVkzuEK, 1/ekf.fpFaktorEKZuVk, ekf.fpFaktorEKZuVk) AS RechnungsBetrag, IF(eb.BelegTyp = " +
                    (int) BelegTyp.Lieferschein + " OR (eb.BelegTyp = " + (int) BelegTyp.GutschriftVK +
                    @" AND eap.VorgaengerPositionID IS NOT NULL),eap.fpEinzelpreis * eap.fpMenge, 0) / ekf.fpEKMenge / IF(ekf.bFaktorVkzuEK, 1/ekf.fpFaktorEKZuVk, ekf.fpFaktorEKZuVk) AS StatistischerWarenwert, eb.BelegTyp, eap.EinkaufArtikelPositionenID," +
                    (aktualisieren ? "NULL" : " imp.MeldungsPositionenID") +
                    " AS MeldungsPositionenID FROM einkaufbeleg eb LEFT JOIN Einkaufartikelpositionen eap ON eb.BelegID=eap.BelegID" +
                    (aktualisieren
                      ? ""
                      : " LEFT JOIN intrastatmeldungspositionen imp ON imp.EinkaufArtikelPositionenID = eap.EinkaufArtikelPositionenID") +
                    @" LEFT JOIN Anschrift a ON eb.AnschriftID=a.AnschriftID LEFT JOIN BestellungArtikelPositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID LEFT JOIN einkauffaktor ekf ON ekf.EKFaktorID = bap.EKFaktorID LEFT JOIN varianten v ON v.VariantenID=bap.ArtikelID LEFT JOIN BasisArtikel ba ON v.BasisArtikelID=ba.BasisArtikelID LEFT JOIN Land l ON l.landID=a.landID LEFT JOIN land ul ON ul.LandID=ba.IntraLandID LEFT JOIN PPSEinheit ppse ON v.fpGewichtWE=ppse.EinheitID LEFT JOIN Lagerbewegung lbw ON lbw.BelegID=eb.BelegID AND lbw.variantenid = bap.artikelid LEFT JOIN Lagerplatz lp ON lp.LagerPlatzId=lbw.LagerPlatzID LEFT JOIN LagerOrt lo ON lo.lagerOrtID=lp.LagerOrtID LEFT JOIN Anschrift an ON an.AnschriftID=lo.AnschriftID LEFT JOIN Bundesland bl ON bl.BundId=an.BundeslandID WHERE"
                    + (!aktualisieren ? " imp.IntraMeldungsID = " + ID + " AND" : "") + " (eb.BelegTyp=" +
                    (int) BelegTyp.GutschriftVK + " OR eb.BelegTyp=" + (int) BelegTyp.Wareneingang + @" OR  eb.BelegTyp=" + (int) BelegTyp.Lieferschein + @")  and ((l.LandArtID=" + (int) LandArt.MitgliedEU + @" or l.aLandName='Monaco') and l.LandID<>" + Mandant.Current.Anschrift.LandID + @" and eb.dateAusgang between '" + DbConnection.DateTimeToDBString(Von.Datum) +
                    @" 00:00:00' and '" +
                    DbConnection.DateTimeToDBString(Bis.Datum) +
                    @" 23:59:59')  and eap.bIntraGemeldet=0 GROUP BY eap.EinkaufArtikelPositionenID, lbw.BelegID";

        #endregion

        #region Query Umlagerung

        // Handles stock transfers in which one end is in the company's country. The date compared
        // depends on direction: dateEingang when the target location is at home and the source is
        // an EU member or Monaco, dateAusgang otherwise. Land, region and BelegTyp come from
        // source or target according to the literal conditions in the IF expressions.
        // GeschaeftsArtID is the constant 2, and the statistical value is fpInventurWert times the
        // transferred quantity.
        var queryUmlagerung = @"SELECT  v.aBez as aWarenbezeichnung, if (zl.LandID = 4 and vl.LandArtID = 1, vl.LandID, zl.LandID) as VersendungsBestimmungsLandID, if (zl.LandID = 4 and vl.LandArtID = 1, zbl.BundID, vbl.BundID) as BestimmungsUrsprungsRegionID, ba.aWarenNr as aWarenNummer, ul.LandID as UrsprungslandID, v.fpGewicht as Eigenmasse, v.fpGewichtWE as fpGewichtWE, v.VariantenID, ilb.fpUmlagerungsMenge as Menge, v.fpInventurWert * ilb.fpUmlagerungsMenge as StatistischerWarenwert, if (zl.LandId = 4 and vl.LandArtID = 1, " +
                              (int) BelegTyp.GutschriftVK +
                              ", " + (int) BelegTyp.Wareneingang +
                              @") as BelegTyp, ilb.InventurLagerBuchungID, 2 as GeschaeftsArtID FROM InventurLagerBuchung ilb LEFT JOIN Varianten v ON ilb.VariantenID=v.VariantenID LEFT JOIN Basisartikel ba ON v.BasisArtikelID=ba.BasisArtikelID LEFT JOIN Land ul ON ba.IntraLandID=ul.LandID LEFT JOIN Lagerort vlo ON ilb.AusgangsLagerOrtID=vlo.LagerOrtID LEFT JOIN Anschrift van ON van.AnschriftID=vlo.AnschriftID LEFT JOIN Bundesland vbl ON vbl.BundID=van.BundeslandID LEFT JOIN Land vl ON vl.LandID=van.LandID  LEFT JOIN Lagerort zlo ON ilb.ZielLagerOrtID=zlo.LagerOrtID LEFT JOIN Anschrift zan ON zan.AnschriftID=zlo.AnschriftID LEFT JOIN Bundesland zbl ON zbl.BundID=zan.BundeslandID LEFT JOIN Land zl ON zl.LandID=zan.LandID" +
                              (aktualisieren
                                ? ""
                                : " LEFT JOIN intrastatmeldungspositionen imp ON imp.InventurLagerBuchungID = ilb.InventurLagerBuchungID") +
                              " WHERE" + (!aktualisieren ? " imp.IntraMeldungsID = " + ID + " AND" : "") + " (zl.LandID<>" +
                              Mandant.Current.Anschrift.LandID +
                              " OR vl.LandID<>" + Mandant.Current.Anschrift.LandID + @") AND ((zl.LandID=" +
                              Mandant.Current.Anschrift.LandID + @" and (vl.LandArtID=" +
                              (int) LandArt.MitgliedEU +
                              @" or vl.aLandName='Monaco')) or  (vl.LandID=" + Mandant.Current.Anschrift.LandID +
                              @" and (zl.LandArtID=" + (int) LandArt.MitgliedEU +
                              @" or vl.aLandName='Monaco'))) and  if (zl.LandID=" + Mandant.Current.Anschrift.LandID +
                              @" and (vl.LandArtID=" + (int) LandArt.MitgliedEU +
                              @" or vl.aLandName='Monaco'),  ilb.dateEingang between '" +
                              DbConnection.DateTimeToDBString(Von.Datum) +
                              @" 00:00:00' and '" + DbConnection.DateTimeToDBString(Bis.Datum) +
                              @" 23:59:59',  ilb.dateAusgang between '" +
                              DbConnection.DateTimeToDBString(Von.Datum) +
                              @" 00:00:00' and '" +
                              DbConnection.DateTimeToDBString(Bis.Datum) +
                              @" 23:59:59') and  ilb.bIntraGemeldet=0 ";

        #endregion

        // Column layout shared by both queries and by every IntraMeldPos built from them. This
        // list includes bIntraGemeldet, unlike the one in GetSavedPositions.
        var colDV = new[]
        {
          new ColumnDescriptor("MeldungsPositionenID"), new ColumnDescriptor("IntraMeldungsID"),
          new ColumnDescriptor("aWarenNummer"),
          new ColumnDescriptor("aWarenBezeichnung"),
          new ColumnDescriptor("VersendungsBestimmungsLandID"),
          new ColumnDescriptor("BestimmungsUrsprungsRegionID"),
          new ColumnDescriptor("UrsprungsLandID"),
          new ColumnDescriptor("GeschaeftsArtID"), new ColumnDescriptor("Eigenmasse"),
          new ColumnDescriptor("Menge"), new ColumnDescriptor("RechnungsBetrag"),
          new ColumnDescriptor("StatistischerWarenwert"), new ColumnDescriptor("BelegTyp"),
          new ColumnDescriptor("VariantenID"), new ColumnDescriptor("EinkaufArtikelPositionenID"),
          new ColumnDescriptor("InventurLagerBuchungID"),
          new ColumnDescriptor("fpGewichtWE"),
          new ColumnDescriptor("GeschaeftsArtNr"), new ColumnDescriptor("aVersendungsBestimmungsLand"),
          new ColumnDescriptor("aBestimmungsUrsprungsRegion"), new ColumnDescriptor("aUrsprungsLand"),
          new ColumnDescriptor("bIntraGemeldet")
        };
        // Normal mode replaces meldPosListe and also keeps the two tables in zdtNeu and
        // zdtUmlagerung. Refresh mode leaves meldPosListe untouched, so Aktualisieren can compare
        // old against new.
        if (!aktualisieren)
        {
          zdtNeu = new ZephirDataTable(dbConn, "intrastatmeldungspositionen", query, colDV, false,
            "MeldungsPositionenID");
          zdtUmlagerung = new ZephirDataTable(dbConn, "intrastatmeldungspositionen", queryUmlagerung, colDV,
            false, "MeldungsPositionenID");
          meldPosListe = new List<IntraMeldPos>();
          foreach (ZephirDataRow zdr in zdtNeu)
          {
            aktIntraMeldPos = new IntraMeldPos(zdr, true, ID, true);
            meldPosListe.Add(aktIntraMeldPos);
          }
          foreach (ZephirDataRow dataRow in zdtUmlagerung)
          {
            aktIntraMeldPos = new IntraMeldPos(dataRow, true, ID, true);
            meldPosListe.Add(aktIntraMeldPos);
          }
          return meldPosListe;
        }
        else
        {
          mergeList = new List<IntraMeldPos>();
          ZephirDataTable zdtVersendung = new ZephirDataTable(dbConn, "intrastatmeldungspositionen", query, colDV, false,
            "MeldungsPositionenID");
          ZephirDataTable zdtUmlag = new ZephirDataTable(dbConn, "intrastatmeldungspositionen", queryUmlagerung, colDV,
            false, "MeldungsPositionenID");
          foreach (ZephirDataRow zdr in zdtVersendung)
          {
            aktIntraMeldPos = new IntraMeldPos(zdr, false, ID, false);
            mergeList.Add(aktIntraMeldPos);
          }
          foreach (ZephirDataRow dataRow in zdtUmlag)
          {
            aktIntraMeldPos = new IntraMeldPos(dataRow, false, ID, false);
            mergeList.Add(aktIntraMeldPos);
          }

          return mergeList;
        }
      }
      catch (Exception ex)
      {
        throw new ApplicationException(ex.Message);
      }
    }

    /// <summary>
    /// With Speichern true, it saves every position in the working list, passing whether each
    /// already has a valid MeldungsPositionenID, and returns the same list. With Speichern false,
    /// it discards the working list and reloads this report's stored positions, together with the
    /// business-type number and the Intrastat codes for the country and region. Errors are
    /// rewrapped with a translated message.
    /// </summary>
    public List<IntraMeldPos> GetSavedPositions(bool Speichern)
    {
      try
      {
        if (meldPosListe != null || meldPosListe.Count > 0)
        {
          // Aktualisieren relies on this branch because the list it returns is the one it matches
          // candidates against.
          if (Speichern)
          {
            foreach (IntraMeldPos meldPos in meldPosListe)
              meldPos.Save(meldPos.MeldungsPositionenID.IsValidID());
          }
          else
          {
            meldPosListe = new List<IntraMeldPos>();
            var query = @"SELECT imp.*, ig.GeschArtNr AS GeschaeftsArtNr, l.aIntrastatKrzZeichen AS aVersendungsBestimmungsLand, bl.aIntrastatKuerzel AS aBestimmungsUrsprungsRegion, ul.aintrastatkrzzeichen AS aUrsprungsland FROM IntrastatMeldungsPositionen imp LEFT JOIN IntrastatGeschaftsArt ig on ig.IntraGeschArtID = imp.GeschaeftsArtID LEFT JOIN land l ON l.landID = imp.VersendungsBestimmungsLandID LEFT JOIN bundesland bl ON bl.bundid = imp.BestimmungsUrsprungsRegionID LEFT JOIN land ul ON ul.landid = imp.ursprungslandid WHERE IntrameldungsID = " + ID;
            // Same layout as in GetMeldungsPositionen but without bIntraGemeldet, because
            // IntrastatMeldungsPositionen rows are read directly.
            var colDV = new[]
            {
              new ColumnDescriptor("MeldungsPositionenID"), new ColumnDescriptor("IntraMeldungsID"),
              new ColumnDescriptor("aWarenNummer"),
              new ColumnDescriptor("aWarenBezeichnung"),
              new ColumnDescriptor("VersendungsBestimmungsLandID"),
              new ColumnDescriptor("BestimmungsUrsprungsRegionID"),
              new ColumnDescriptor("UrsprungsLandID"),
              new ColumnDescriptor("GeschaeftsArtID"), new ColumnDescriptor("Eigenmasse"),
              new ColumnDescriptor("Menge"), new ColumnDescriptor("RechnungsBetrag"),
              new ColumnDescriptor("StatistischerWarenwert"), new ColumnDescriptor("BelegTyp"),
              new ColumnDescriptor("VariantenID"), new ColumnDescriptor("EinkaufArtikelPositionenID"),
              new ColumnDescriptor("InventurLagerBuchungID"),
              new ColumnDescriptor("fpGewichtWE"),
              new ColumnDescriptor("GeschaeftsArtNr"), new ColumnDescriptor("aVersendungsBestimmungsLand"),
              new ColumnDescriptor("aBestimmungsUrsprungsRegion"), new ColumnDescriptor("aUrsprungsLand")
            };
            zdtOld = new ZephirDataTable(dbConn, "IntrastatMeldungsPositionen", query, colDV, false,
              "MeldungsPositionenID");
            foreach (ZephirDataRow zdr in zdtOld)
            {
              aktIntraMeldPos = new IntraMeldPos(zdr, false, ID, false);
              meldPosListe.Add(aktIntraMeldPos);
            }
          }
        }
        else return meldPosListe;
      }
      catch (Exception ex)
      {
        throw new ApplicationException(
          Sprachtools.Translate("Positionen konnten nicht geladen werden!\nWeitere Informationen: {0}", ex.Message));
      }
      return meldPosListe;
    }

    public void LeaveEditmode()
    {
      rowLocker.LeaveEditmode();
    }

    /// <summary>
    /// Reads the header fields and creates the row lock for the loaded ID if none exists yet.
    /// </summary>
    public void Load(int ID)
    {
      // The ID is concatenated into the SQL text, so callers must pass the numeric report key.
      using (IDataReaderEx dr =
        dbConn.getResultReaderEx("SELECT m.* FROM IntrastatMeldungen m WHERE m.IntraMeldungsID=" + ID + " ;"))
      {
        if (dr.Read())
        {
          intraDatum = dr.GetDateTime("Datum");
          bemerkungen = dr.GetString("aBemerkungen");
          abgeschlossen = dr.GetBoolean("bAbgeschlossen");
          von = dr.GetZephirDate("dateMeldungVon");
          bis = dr.GetZephirDate("dateMeldungBis");
        }
        else throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Meldung wurde nicht gefunden"));
      }
      // Leaves an existing lock object alone, so a reload from QueryEditmode keeps the lock that
      // was just granted.
      if (rowLocker == null)
        rowLocker = CreateRowVersionInfo();
    }

    /// <summary>
    /// Returns false without an exception when the lock is not granted. When it is granted, the
    /// header is reloaded so edits start from the current database values. If another user holds
    /// the lock, the EditmodeFailedException is turned into an ApplicationException naming that
    /// user.
    /// </summary>
    public bool QueryEditmode()
    {
      try
      {
        if (rowLocker.QueryEditmode())
        {
          Load(ID);
          return true;
        }
        return false;
      }
      catch (EditmodeFailedException ex)
      {
        throw new ApplicationException(
          Sprachtools.Translate("Die Meldung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird",
            ex.User.VollName));
      }
    }

    /// <summary>
    /// A report that has not been saved yet is removed from the database, because the constructor
    /// had already inserted its header row. For an existing report only the modified flag is
    /// cleared, and in-memory changes stay as they are.
    /// </summary>
    public void Discard()
    {
      if (isnew)
        Delete();
      modified = false;
    }

    /// <summary>
    /// The header update, marking documents as reported when the report is closed, and the lock
    /// version update all run in one transaction. Flags are cleared only after the commit. Any
    /// failure causes a rollback. Only ZephirIllegalOperationException is rewrapped here.
    /// </summary>
    public void Save()
    {
      try
      {
        dbConn.BeginTransaction_OBSOLETE();
        // Writes only header fields. Positions are saved separately through
        // GetSavedPositions(true).
        dbConn.UpdateValues("IntrastatMeldungen", "IntraMeldungsID= " + IntraMeldungsID,
          new Parameter("Datum", intraDatum),
          new Parameter("aBemerkungen", bemerkungen),
          new Parameter("bAbgeschlossen", abgeschlossen), new Parameter("dateMeldungVon", von),
          new Parameter("dateMeldungBis", bis));
        if (abgeschlossen)
          BelegeAbschliessen();
        // Updates the lock's row version inside the same transaction, so a rollback also discards
        // the version change.
        rowLocker.Modify();
        dbConn.Commit_OBSOLETE();
        isnew = false;
        modified = false;
      }
      catch (ZephirIllegalOperationException ex)
      {
        dbConn.Rollback_OBSOLETE();
        throw new ApplicationException(ex.Message);
      }
      catch
      {
        dbConn.Rollback_OBSOLETE();
        throw;
      }
      
    }

    /// <summary>
    /// The class never sets modified except at construction, so callers use this after changing
    /// properties.
    /// </summary>
    public void SetModified()
    {
      modified = true;
    }

    public void SetUnmodified()
    {
      modified = false;
    }
  }
}
