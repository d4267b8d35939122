/*
 * Loads one document item position from a database record, reloads it by ID, and writes selected
 * fields back. Load maps the columns to fields, chooses how the second due-date column is read
 * from the owning document's type, splits a newline-packed customer field into parts and clamps
 * the dependent quantities to the ordered quantity. QuickSave writes chosen columns in a
 * transaction, briefly entering the document's edit mode when needed. The quantity-transfer
 * methods push this position's quantity back onto its predecessor position.
 * PreiseInFolgebelegenAktualisieren copies prices into purchase positions that point at this
 * position.
 */
using Daten;
using Daten.Basis;
using Daten.Mgmt.Personal;
using Daten.Mgmt.Projekt;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base
{
  public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
  {
    /// <summary>
    /// Fills every field from one record, whose columns must match the joined query in Reload,
    /// including the joined columns VgBelegID and aOrt. Nullable IDs default to 0. The owning
    /// document must already be set, or both secondary due dates stay null. The clamping at the end
    /// runs only after menge and überlieferungsmenge have been read.
    /// </summary>
    public void Load(IDataRecordEx RD)
    {
      this.id = RD.GetInt32("bestellungartikelpositionenID");
      this.vorgängerPositionID = RD.GetNullsafeInt("VorgaengerArtikelPositionenID", 0);
      this.belegID = RD.GetInt32("bestellungID");
      this.vorgängerBelegID = RD.GetNullsafeInt("VgBelegID", 0);
      this.artikelNummer = RD.GetString("aArtikelNummer");
      this.artikelNummer2 = RD.GetString("aArtikelNummer2");
      this.ArtikelbezeichnungSprachvariante = RD.GetString("aArtikelbezeichnungSprache");
      this.Artikelbezeichnung2Sprachvariante = RD.GetString("aArtikelbezeichnung2Sprache");
      this.kundenartikelnummer = RD.GetString("aKundenartikelnummer");
      this.kundenArtikelstammID = RD.GetNullsafeInt("KundenArtikelstammID", 0);
      this.verkaufkonsignation = RD.GetBoolean("bVerkaufKonsignation");
      this.einkaufkonsignation = RD.GetBoolean("bEinkaufKonsignation");
      this.beistellungOhneHilfslagerVerkauf = RD.GetBoolean("bBeistellEigentum");
      this.bestellnummer = RD.GetString("aLieferantennummer");
      this.gaebHauptPos = RD.GetNullsafeInt("ParentPosID", 0);
      this.menge = RD.GetDecimal("fpMenge");
      this.zeichnungsnummer = RD.GetString("aZeichnungsnummer");
      this.version = RD.GetString("aVersion");
      this.einzelPreis = RD.GetDecimal("fpEinzelPreis");
      this.gesamtPreis = RD.GetDecimal("fpGesamtPreis");
      this.abschlagswert = RD.GetDecimal("fpAbschlagswert");
      this.gesamtPreisGaeb = RD.GetDecimal("fpGesamtpreisSchlussrechnung");
      this.rohertrag = RD.GetDecimal("fpRohertrag");
      this.bezeichnung1 = RD.GetString("aBez1");
      this.bezeichnung2 = RD.GetString("aBez2");
      this.notizen = RD.GetString("aNotizen");
      this.rabatt = RD.GetDecimal("fpRabatt");
      this.rechnungsrestGeändert = RD.GetBoolean("bRechnungsrestGeandert");
      this.inRechnung = RD.GetDecimal("fpInRechnung");
      this.retoureMenge = RD.GetDecimal("fpRetoureMenge");
      this.abgerufeneMenge = RD.GetDecimal("fpAbgerufeneMenge");
      this.abschlagsMenge = RD.GetNullsafeDecimal("fpAbschlagMenge");
      this.überlieferungsmenge = RD.GetNullsafeDecimal("fpueberlieferungmenge");
      this.belegPosition = RD.GetInt32("BelegPosition");
      this.mhd = RD.GetZephirDate("dateMHD");
      this.FälligkeitsDatum = RD.GetZephirDate("dateLieferfrist");
      // The column dateFaellig2 means different things depending on the owning document's type, so
      // it can only be read once the document is known.
      if (this.beleg == null)
      {
        this.FälligkeitsDatum2 = null;
        this.FälligkeitsDatumBestätigt = null;
      }
      else
      {
        BelegTyp belegTyp = this.beleg.BelegTyp;
        bool nurFälligkeit2;
        // Angebot, Anfrage and VorlageBelegEK read dateFaellig2 as a second due date. Bestellung
        // and Auftrag read the same column as the confirmed date. Every other type ignores it.
        // Example: for an Auftrag, a stored dateFaellig2 ends up in FälligkeitsDatumBestätigt, and
        // FälligkeitsDatum2 becomes null.
        switch (belegTyp)
        {
          case BelegTyp.Angebot:
          case BelegTyp.Anfrage:
          case BelegTyp.VorlageBelegEK:
            nurFälligkeit2 = true;
            break;
          default:
            nurFälligkeit2 = false;
            break;
        }
        if (nurFälligkeit2)
        {
          this.FälligkeitsDatum2 = RD.GetZephirDate("dateFaellig2");
          this.FälligkeitsDatumBestätigt = null;
        }
        else if (this.beleg.BelegTyp == BelegTyp.Bestellung || this.beleg.BelegTyp == BelegTyp.Auftrag)
        {
          this.FälligkeitsDatum2 = null;
          this.FälligkeitsDatumBestätigt = RD.GetZephirDate("dateFaellig2");
        }
        else
        {
          this.FälligkeitsDatum2 = null;
          this.FälligkeitsDatumBestätigt = null;
        }
      }
      this.stSchlID = RD.GetInt32("SteuerschluesselID");
      this.sammelkontoEKID = RD.GetNullsafeInt("SammelkontoEK", 0);
      this.sammelkontoVKID = RD.GetNullsafeInt("SammelkontoVK", 0);
      // These account, cost-centre and address IDs are converted from the raw column value with
      // DbConnection.DBToInt instead of a typed getter.
      this.kostenkontoID = DbConnection.DBToInt(RD["KostenkontoID"]);
      this.qStSchlüsselGewinnID = RD.GetNullsafeInt("QStGewinnStID", 0);
      this.qStSchlüsselMwStID = RD.GetNullsafeInt("QStMwStID", 0);
      this.qStSchlüsselGwStID = RD.GetNullsafeInt("QStGwStID", 0);
      this.ortID = RD.GetNullsafeInt("OrtID", 0);
      this.ortName = RD.GetNullsafeString("aOrt");
      this.kostenstelleID = DbConnection.DBToInt(RD["KostenstelleID"]);
      this.kostenträgerID = DbConnection.DBToInt(RD["KostentraegerID"]);
      this.vertreterID1 = RD.GetNullsafeInt("VertreterID1", 0);
      this.vertreterID2 = RD.GetNullsafeInt("VertreterID2", 0);
      this.prozentFürVertreter2 = RD.GetInt32("ProzentFuerVertreter2");
      // Both storage places are resolved through LagerManager from their IDs, and a null ID is
      // passed on as 0.
      this.ausgangslager = LagerManager.GetLagerPlatzEx(RD.GetNullsafeInt("AusgangslagerplatzID", 0));
      this.zielLager = LagerManager.GetLagerPlatzEx(RD.GetNullsafeInt("LagerplatzID", 0));
      this.positionsTyp = (PositionsTyp) RD.GetInt32("ePositionsTyp");
      this.ekp = RD.GetDecimal("fpEKP");
      this.lieferantenrabatt = RD.GetDecimal("fpEKRabatt");
      this.vkpreis = RD.GetDecimal("fpVKPreis");
      this.konditionsArtikel = RD.GetBoolean("bKonditionsartikel");
      // The purchase factor is loaded first because the unit is built from its purchase unit and
      // the stored unit mode.
      this.ekf = EinkaufsFaktor.GetEinkaufsFaktor(RD.GetInt32("EKFaktorID"));
      this.einheit = new WaWiEinheit(this.ekf.EkEinheit, (WaWiEinheitModus) RD.GetInt32("eEinheitModus"));
      this.artikelID = RD.GetNullsafeInt("ArtikelID", 0);
      this.stücklisteID = RD.GetNullsafeInt("stuecklisteID", 0);
      this.katalogartikelID = RD.GetNullsafeInt("LieferantenArtikelstammID", 0);
      this.folgeverarbeitungsParentID = RD.GetNullsafeInt("FolgeverarbeitungsParentID", 0);
      this.lieferanschriftID = DbConnection.DBToInt(RD["lieferanschriftID"]);
      this.lagerbebucht = RD.GetBoolean("bLagerbebucht");
      this.direktlieferung = RD.GetBoolean("bDirektlieferung");
      this.positionReservieren = RD.GetBoolean("bPositionReservieren");
      this.Skontierbar = RD.GetBoolean("bSkonto");
      this.Provisionierbar = RD.GetBoolean("bProvision");
      this.artikelDruckAnsicht = (ArtikelDruckAnsicht) RD.GetInt32("xArtikelDruckAnsicht");
      this.stücklistenImportType = (ExportType) RD.GetInt32("xStuecklistenImportType");
      this.stücklistenImportObjekte = RD.GetInt32("xStuecklistenImportObjekte");
      this.teilsummenZugehörigkeit = RD.GetByte("xTeilsumme");
      this.istRetourePos = RD.GetNullsafeBoolean("bRetourePos");
      this.istFix = RD.GetBoolean("bFix");
      // Both the single and the total weight take their unit from the column fpEinzelGewichtWE,
      // and a stored unit of 0 is replaced by 19.
      this.gewichtEinzel = WertEinheit.GetWertEinheit(RD.GetDecimal("fpEinzelGewicht"), RD.GetInt32("fpEinzelGewichtWE") == 0 ? 19 : RD.GetInt32("fpEinzelGewichtWE"));
      this.gewichtGesamt = WertEinheit.GetWertEinheit(RD.GetDecimal("fpGesamtgewicht"), RD.GetInt32("fpEinzelGewichtWE") == 0 ? 19 : RD.GetInt32("fpEinzelGewichtWE"));
      // Bit flags. Bit 1 requests a picking slip and bit 2 a storage entry. Example: 3 sets both,
      // and 2 sets only einlagerungErzeugen.
      int lagerbelegeErzeugen = RD.GetInt32("LagerbelegeErzeugen");
      this.rüstscheinErzeugen = (lagerbelegeErzeugen & 1) == 1;
      this.einlagerungErzeugen = (lagerbelegeErzeugen & 2) == 2;
      this.projektID = RD.GetNullsafeInt("projektID", 0);
      this.BelegPositionsNummer = RD.GetString("aBelegPositionsNummer");
      this.BelegPositionsNummerAlternativ = RD.GetString("aBelegPositionsNummerAlternativ");
      // aKundenPositionsNummer packs up to five newline-separated parts: customer position number,
      // customer mark, customer storage, a usage-key digit and a source document ID. Missing parts
      // become empty strings. Example: "10\nA\n\n3" gives "10", "A", "", the key for 3, and "".
      string[] felder = RD.GetString("aKundenPositionsNummer").Split(new char[1]
      {
        '\n'
      });
      this.KundenPositionsNummer = felder.Length != 0 ? felder[0] : "";
      this.ZeichenKunde = felder.Length > 1 ? felder[1] : "";
      this.LagerKunde = felder.Length > 2 ? felder[2] : "";
      // Only a first character from '1' to '8' is parsed into a usage key. Anything else,
      // including '0' or an empty part, falls back to Serie, and so does an exception thrown by
      // GetByID.
      if (felder.Length > 3 && felder[3].Length > 0 && (felder[3][0] > '0' && felder[3][0] <= '8'))
      {
        try
        {
          this.vdaVerwSchl = VDAverwendungsschlüssel.GetByID(int.Parse(felder[3].Substring(0, 1)));
        }
        catch
        {
          this.vdaVerwSchl = VDAverwendungsschlüssel.Serie;
        }
      }
      else
        this.vdaVerwSchl = VDAverwendungsschlüssel.Serie;
      // The fifth part is trimmed, so a part holding only whitespace gives an empty string.
      this.quellBelegIdOhneQuellbeleg = felder.Length > 4 && felder[4].Trim().Length > 0 ? felder[4].Trim() : "";
      this.KurzText = RD.GetString("aKurzText");
      this.LangText = RD.GetString("aLangText");
      this.FLNotiz = RD.GetString("aFlNotiz");
      this.AlternativPosition = AlternativPosition.GetByID(RD.GetInt32("eAlternativPosition"));
      this.zugeordneterGeschäftspartnerID = RD.GetNullsafeInt("ZugeordneterGeschaeftspartnerID", 0);
      this.serienNrVerwOhneArtikelLaden = SerienNrVerw.GetByID(RD.GetInt32("eSerienNrVerw"));
      this.chargenNrVerwOhneArtikelLaden = ChargenNrVerw.GetByID(RD.GetInt32("eChargenNrVerw"));
      // Unlike the ID columns, a null contract period becomes -1 rather than 0.
      this.vertragsPeriode = RD.GetNullsafeInt("VertragsPeriode", -1);
      this.vorgaengerFolgeVerarbeitungsID = RD.GetNullsafeInt("VorgaengerFolgeVerarbeitungsID", 0);
      this.folgeverarbeitungsTyp = FolgeverarbeitungsTyp.GetByID(RD.GetNullsafeInt("eFolgeverarbeitungsTyp", 0));
      this.einkaufbedarfsliste = RD.GetBoolean("bEinkauf");
      // The called-off, partial-payment and return quantities are clamped to 0..menge, and the
      // invoiced quantity to 0..menge plus over-delivery. Example: with menge 10 and over-delivery
      // 2, a stored fpInRechnung of 13 becomes 12, and an abgerufene quantity of -1 becomes 0.
      this.abgerufeneMenge = this.abgerufeneMenge.Clamp<decimal>(Decimal.Zero, this.menge);
      this.abschlagsMenge = this.abschlagsMenge.Clamp<decimal>(Decimal.Zero, this.menge);
      this.retoureMenge = this.retoureMenge.Clamp<decimal>(Decimal.Zero, this.menge);
      this.inRechnung = this.inRechnung.Clamp<decimal>(Decimal.Zero, this.menge + this.überlieferungsmenge);
      // Assigns the already loaded value through the property setter, so whatever that setter does
      // runs once after the load.
      this.Überlieferungsmenge = this.überlieferungsmenge;
    }

    /// <summary>
    /// Deletes the follow-article assignment rows in which this position is the follow position.
    /// The command goes straight to the connection, with no transaction or edit-mode handling here.
    /// </summary>
    public void LöscheFolgeartikelBezug()
    {
      this.dbConn.nonquery("DELETE FROM folgeartikelbelegzuordnung WHERE FolgeartikelPosID=" + this.id.ToString());
    }

    /// <summary>
    /// Applies only to call-offs from templates: a sales template into an Auftrag, or a purchase
    /// template into a Bestellung. The predecessor's called-off quantity is recomputed by
    /// AbrufmengeErmitteln, and with Option.Normal this position's menge is added. The result is
    /// clamped to the predecessor's menge, quick-saved under this document's lock token, and the
    /// predecessor's stock planning is rebooked. Example: computed 4, menge 3, predecessor menge 5
    /// gives 7, clamped to 5.
    /// </summary>
    private void Mengenüberführung(WaWi.Artikel.Lagerverwaltung.Option Option)
    {
      // A zero quantity or an invalid predecessor ID leaves nothing to transfer.
      if (this.menge == Decimal.Zero || !DatensatzToolkit.IsValidID(this.vorgängerPositionID))
        return;
      IArtikelPosition vorgängerPosition = this.VorgängerPosition;
      if (vorgängerPosition == null)
        return;
      BelegTyp belegTyp = vorgängerPosition.Beleg.BelegTyp;
      if (belegTyp == BelegTyp.VorlageBelegVK && this.Beleg.BelegTyp == BelegTyp.Auftrag || belegTyp == BelegTyp.VorlageBelegEK && this.Beleg.BelegTyp == BelegTyp.Bestellung)
      {
        Decimal abgerufeneMenge = BasisArtikelPosition.AbrufmengeErmitteln(this.dbConn, this, vorgängerPosition, belegTyp);
        if (Option == WaWi.Artikel.Lagerverwaltung.Option.Normal)
          abgerufeneMenge += this.menge;
        vorgängerPosition.AbgerufeneMenge = abgerufeneMenge.Clamp<decimal>(Decimal.Zero, vorgängerPosition.Menge);
        vorgängerPosition.QuickSave(QuickSaveEnumPos.fpAbgerufeneMenge, this.beleg.RowLockerToken);
        vorgängerPosition.Lagerplanung_buchen(true, false);
      }
    }

    /// <summary>
    /// Works only on predecessors that are BasisArtikelPosition instances, and skips Angebot and
    /// Anfrage predecessors. With Option.Normal the transferred quantity is +menge; otherwise it is
    /// -menge.
    /// </summary>
    private void Mengenüberführung_Rohstoff(WaWi.Artikel.Lagerverwaltung.Option Option)
    {
      if (this.menge == Decimal.Zero || !DatensatzToolkit.IsValidID(this.vorgängerPositionID))
        return;
      BasisArtikelPosition vorgängerPosition = this.VorgängerPosition as BasisArtikelPosition;
      if (vorgängerPosition == null)
        return;
      IBeleg beleg = vorgängerPosition.Beleg;
      BelegTyp belegTyp = beleg.BelegTyp;
      if (belegTyp == BelegTyp.Angebot || belegTyp == BelegTyp.Anfrage)
        return;
      bool hinzufügen = Option == WaWi.Artikel.Lagerverwaltung.Option.Normal;
      Decimal übertragMenge = Option == WaWi.Artikel.Lagerverwaltung.Option.Normal ? this.menge : Decimal.Negate(this.menge);
      // Only when adding is the called-off total checked against the predecessor by absolute
      // value. Example: predecessor menge 10, already called off 8 and this menge 3 give 11 > 10,
      // so it throws.
      if (hinzufügen && Math.Abs(vorgängerPosition.AbgerufeneMenge + übertragMenge) > Math.Abs(vorgängerPosition.Menge))
        throw new ApplicationException(Sprachtools.Translate("Achtung die abgerufene Menge ist zu groß"));
      // Runs only when this document is not a call-off document. A predecessor document that is
      // not a main document is first put into edit mode with this document's lock token and
      // recorded as locked in this document. ResteVerwerter always receives Option.Rückgängig
      // together with the signed quantity.
      if (!BelegTypen.IstAbrufbeleg(this.beleg.BelegTyp))
      {
        if (!BelegTypen.IstHauptbeleg(belegTyp))
        {
          beleg.QueryEditmode(false, this.beleg.RowLockerToken, this.beleg.GesperrteHauptBelegeIDs_List);
          (this.beleg as BelegBase).AddGesperrtenBeleg(beleg.ID);
        }
        PositionsToolkit.ResteVerwerter(this.dbConn, vorgängerPosition.Beleg.BelegTyp, this.beleg.BelegTyp, vorgängerPosition, übertragMenge, Decimal.Zero, WaWi.Artikel.Lagerverwaltung.Option.Rückgängig);
      }
    }

    /// <summary>
    /// Each non-null argument is applied separately. The quantities are deltas added to the current
    /// value, not replacements. Each change is written as its own row update, and the document is
    /// marked modified only when the update touched a row.
    /// </summary>
    public void Only4Import_SetData(bool? Lagerbebucht, Decimal? AbgerufeneMenge, Decimal? InRechnung, Decimal? Routoure, Decimal? Auxilary)
    {
      if (Lagerbebucht.HasValue)
      {
        this.lagerbebucht = Lagerbebucht.Value;
        if (this.dbConn.UpdateValues("bestellungartikelpositionen", "BestellungartikelpositionenID=" + ((IDatabaseRow) this).ID.ToString(), new DatabaseLibrary.Parameter("bLagerBebucht", this.lagerbebucht)) > 0)
          this.beleg.SetModifiedExt();
      }
      if (AbgerufeneMenge.HasValue)
      {
        // Example: called off 4, delta 3 and menge 6 give 7, clamped to 6.
        Decimal neueAbgerufeneMenge = AbgerufeneMenge.Value + this.abgerufeneMenge;
        this.abgerufeneMenge = neueAbgerufeneMenge.Clamp<decimal>(Decimal.Zero, this.menge);
        if (this.dbConn.UpdateValues("bestellungartikelpositionen", "BestellungartikelpositionenID=" + ((IDatabaseRow) this).ID.ToString(), new DatabaseLibrary.Parameter("fpAbgerufeneMenge", this.abgerufeneMenge)) > 0)
          this.beleg.SetModifiedExt();
      }
      // The invoiced quantity uses the same delta-and-clamp rule, but its upper bound also
      // includes the over-delivery quantity.
      if (!InRechnung.HasValue)
        return;
      Decimal neueInRechnung = InRechnung.Value + this.inRechnung;
      this.inRechnung = neueInRechnung.Clamp<decimal>(Decimal.Zero, this.menge + this.überlieferungsmenge);
      if (this.dbConn.UpdateValues("bestellungartikelpositionen", "BestellungartikelpositionenID=" + ((IDatabaseRow) this).ID.ToString(), new DatabaseLibrary.Parameter("fpInRechnung", this.inRechnung)) <= 0)
        return;
      this.beleg.SetModifiedExt();
    }

    /// <summary>
    /// Turns this position, in memory only, into a raw-material surcharge follow position of the
    /// given predecessor and clears its unit. Nothing is saved here.
    /// </summary>
    public void Only4Import_SetzeParameterFürRohstoffPosition(int VorgängerPositionID)
    {
      this.folgeverarbeitungsParentID = VorgängerPositionID;
      this.folgeverarbeitungsTyp = FolgeverarbeitungsTyp.Rohstoffaufpreis;
      this.WaWiEinheit = WaWiEinheit.LeereEinheit;
    }

    /// <summary>
    /// Does nothing without a user. It finds purchase positions linked to this order position and
    /// writes the prices into them. With ImAuftrag the affected positions are saved at once;
    /// otherwise their document and position IDs are merged into the caller's lists without
    /// duplicates, so the caller can save them later.
    /// </summary>
    public void PreiseInFolgebelegenAktualisieren(bool ImAuftrag, ref List<int> belegIDs, ref List<int> posIDs)
    {
      if (this.user == null)
        return;
      using (DatabaseLibrary.Transaction transaction = DatabaseLibrary.Transaction.Wrap(this.dbConn))
      {
        try
        {
          List<int> gefundeneBelegIDs = new List<int>();
          List<int> gefundenePosIDs = new List<int>();
          string eapIDListe = string.Empty;
          string Command = "SELECT eap.EinkaufArtikelPositionenID as eapID,b.BelegID AS BelegID,b.Belegtyp as Belegtyp  FROM einkaufartikelpositionen eap LEFT JOIN einkaufbeleg b ON eap.BelegID = b.BelegID WHERE eap.BestellungArtikelPositionenID =" + this.BestellungsPositionID.ToString();
          using (IDataReaderEx resultReaderEx = this.dbConn.getResultReaderEx(Command))
          {
            while (resultReaderEx.Read())
            {
              gefundeneBelegIDs.Add(resultReaderEx.GetInt32("BelegID"));
              gefundenePosIDs.Add(resultReaderEx.GetInt32("eapID"));
              // The separator is placed before every ID except the first, which yields a list such
              // as "5,9,12" for the IN clause.
              if (!string.IsNullOrWhiteSpace(eapIDListe))
                eapIDListe += ",";
              eapIDListe += resultReaderEx.GetInt32("eapID").ToString();
            }
          }
          // No linked purchase positions means there is nothing to update.
          if (string.IsNullOrWhiteSpace(eapIDListe))
            return;
          // Only rows whose document type is 3 or 4 receive the unit price and both discounts, and
          // their sales price is set to 0. Every found row receives this position's EKP.
          this.user.Datenbankverbindung.nonquery("UPDATE einkaufartikelpositionen eap LEFT JOIN einkaufbeleg b ON eap.BelegID = b.BelegID SET fpEinzelpreis = IF(b.belegtyp IN(3, 4)," + DbTools.ValueToDBValue(this.EinzelPreis) + ", fpeinzelpreis), fpvkpreis = IF(b.belegtyp IN(3, 4), 0, fpvkpreis),  eap.fpRabatt = IF(b.belegtyp IN(3, 4)," + DbTools.ValueToDBValue(this.Rabatt) + ", eap.fpRabatt),  eap.fpEKRabatt = IF(b.belegtyp IN(3, 4), " + DbTools.ValueToDBValue(this.Lieferantenrabatt) + ", eap.fpEKRabatt),  fpEkp = " + DbTools.ValueToDBValue(this.EKP) + " WHERE EinkaufArtikelPositionenID in(" + eapIDListe + ")");
          if (ImAuftrag)
          {
            BasisArtikelPosition.BelegPositionenSpeichern(this.beleg, gefundeneBelegIDs, gefundenePosIDs);
          }
          else
          {
            foreach (int id in gefundeneBelegIDs)
            {
              if (!belegIDs.Contains(id))
                belegIDs.Add(id);
            }
            foreach (int id in gefundenePosIDs)
            {
              if (!posIDs.Contains(id))
                posIDs.Add(id);
            }
          }
        }
        catch (Exception ex)
        {
          // Errors are rolled back and reported but not rethrown, so the caller continues without
          // seeing them.
          transaction.Rollback();
          Daten.VerweisManager.SendException(ex);
        }
      }
    }

    /// <summary>
    /// Convenience overload that saves a single column.
    /// </summary>
    public void QuickSave(QuickSaveEnumPos Param, WindowsControlLibrary.Base.Helper.Token Token)
    {
      this.QuickSave(new QuickSaveEnumPos[1]{ Param }, Token);
    }

    /// <summary>
    /// A new position is saved in full, and the parameter list is ignored. Otherwise the selected
    /// columns are updated in a transaction. If the user lacks write permission on the purchase or
    /// sales document role, it returns silently. Enum values it does not know are skipped, and the
    /// UPDATE runs only if at least one column was collected.
    /// </summary>
    public void QuickSave(QuickSaveEnumPos[] Params, WindowsControlLibrary.Base.Helper.Token Token)
    {
      if (this.istNeu)
      {
        this.Save();
      }
      else
      {
        bool tempEditiermodus = false;
        // Enters edit mode only when the document is not already in it, and throws if that fails.
        // The flag makes sure the finally block leaves only an edit mode entered here.
        if (!this.beleg.Editiermodus)
        {
          this.beleg.QueryEditmode(false, Token);
          if (!this.beleg.Editiermodus)
            throw new ApplicationException(Sprachtools.Translate("Der Beleg kann nicht gespeichert werden, da er sich nicht im Bearbeitungsmodus befindet."));
          tempEditiermodus = true;
        }
        // A placeholder transaction lets the catch block call Rollback even if the failure happens
        // before the real transaction starts.
        IDbTransaction dbTransaction = DummyTransaction.Instance;
        try
        {
          if (!User.Current.RollePermission(BelegTypen.IstEinkaufbeleg(this.beleg.BelegTyp) ? Rolle.WaWi_Einkauf_Belege : Rolle.WaWi_Verkauf_Belege, RolleAccess.Schreiben))
            return;
          dbTransaction = this.dbConn.BeginTransaction_OBSOLETE();
          ParameterArray parameterArray = new ParameterArray();
          foreach (QuickSaveEnumPos quickSaveEnumPos in Params)
          {
            switch (quickSaveEnumPos)
            {
              case QuickSaveEnumPos.fpAbgerufeneMenge:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpAbgerufeneMenge", this.AbgerufeneMenge));
                continue;
              case QuickSaveEnumPos.fpInRechnung:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpInRechnung", this.InRechnung));
                continue;
              case QuickSaveEnumPos.fpRetoureMenge:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpRetoureMenge", this.retoureMenge));
                continue;
              case QuickSaveEnumPos.fpAbschlagsMenge:
                // The partial-payment quantity is passed through NullSafeDecimal.
                parameterArray.Add(new DatabaseLibrary.Parameter("fpAbschlagMenge", this.abschlagsMenge.NullSafeDecimal()));
                continue;
              case QuickSaveEnumPos.fpGesamtPreisGaeb:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpGesamtpreisSchlussrechnung", this.GesamtPreisGaeb));
                continue;
              case QuickSaveEnumPos.fpAbschlagswert:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpAbschlagswert", this.Abschlagswert));
                continue;
              case QuickSaveEnumPos.fpÜberlieferungsmenge:
                parameterArray.Add(new DatabaseLibrary.Parameter("fpueberlieferungmenge", this.überlieferungsmenge));
                continue;
              case QuickSaveEnumPos.MHD:
                parameterArray.Add(new DatabaseLibrary.Parameter("dateMHD", this.mhd));
                continue;
              case QuickSaveEnumPos.fpRohertrag:
                // Writes the value of the Rohertrag_BW property, not the loaded rohertrag field.
                parameterArray.Add(new DatabaseLibrary.Parameter("fpRohertrag", this.Rohertrag_BW));
                continue;
              default:
                continue;
            }
          }
          if (parameterArray.Count > 0)
            this.dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + this.id.ToString(), parameterArray.ToArray());
          // The document is flagged modified around the commit and reset right after it, so a
          // quick save does not leave the document marked as changed.
          this.beleg.SetModified();
          dbTransaction.Commit();
          this.beleg.ResetModified();
        }
        catch
        {
          dbTransaction.Rollback();
          throw;
        }
        finally
        {
          // Leaving the temporary edit mode also runs after the silent permission return or an
          // exception, and any error it raises is swallowed.
          if (tempEditiermodus)
          {
            try
            {
              this.beleg.LeaveEditmode(false, this.beleg);
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Replaces the cached stock plans with those stored for this position's ID, passing false as
    /// the second argument.
    /// </summary>
    public void RefreshLagerplanungen()
    {
      this.lagerPlanungen = Lagerplanung.GetLagerplanungen2(this.id.ToString(), false);
    }

    /// <summary>
    /// Re-reads this position by its ID. The query joins the predecessor position to get VgBelegID
    /// and the place to get aOrt, as Load expects, and throws if the row no longer exists.
    /// </summary>
    public void Reload()
    {
      using (IDataReaderEx resultReaderEx = this.dbConn.getResultReaderEx("SELECT bap.*,bapv.BestellungID AS VgBelegID, o.aOrt FROM bestellungartikelpositionen bap LEFT JOIN bestellungartikelpositionen bapv ON bap.VorgaengerArtikelPositionenID=bapv.BestellungArtikelPositionenID LEFT JOIN ort o ON o.OrtID = bap.OrtID  WHERE bap.BestellungArtikelPositionenID=" + this.ID.ToString()))
      {
        if (!resultReaderEx.Read())
          throw new ApplicationException(Sprachtools.Translate("Position nicht in Datenbank vorhanden"));
        this.Load(resultReaderEx);
      }
    }

    /// <summary>
    /// Sets the batch-number handling value read by Load to null.
    /// </summary>
    internal void Reset_ChargenNrVerw()
    {
      this.chargenNrVerwOhneArtikelLaden = null;
    }

    /// <summary>
    /// Sets the serial-number handling value read by Load to null.
    /// </summary>
    internal void Reset_SerienNrVerw()
    {
      this.serienNrVerwOhneArtikelLaden = null;
    }
  }
}
