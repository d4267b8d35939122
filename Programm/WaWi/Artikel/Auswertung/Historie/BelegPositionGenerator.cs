/*
 * Builds SQL for the document positions of an article variant or a bill of materials (Stückliste)
 * and, in summary mode, runs that SQL to fill public period totals and stock figures. The
 * constructor stores the filters, resolves supplier-article IDs, then builds Query through
 * GesamtAbfrageArtikel or GesamtAbfrageStücklisten. Those call ArtikelAnfrageBauen or
 * StücklistenAnfrageBauen once per part (main documents from bap, follow-up documents from eap
 * joined back to bap, optionally price requests) and join the parts with UNION. Each builder makes
 * columns, a document-type filter and an optional open-quantity filter, then lets a
 * BedingungenErstellen overload append joins and conditions through ref strings. Summary mode
 * rewrites the shared von/bis fields before each build, so the order of those steps matters.
 */
using System;
using System.Collections.Generic;
using System.Data;

using WindowsControlLibrary.Belege;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Base;

using ProjektModul;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Auswertung.Historie
{
  /// <summary>
  /// Holds the filter state and the computed totals; every public constructor chains into the
  /// private one, so both FROM templates are always set before any query is built.
  /// </summary>
  public class BelegPositionGenerator
  {
    /// <summary>
    /// The filter fields below are read by the query builders at call time, not captured when the
    /// instance is created.
    /// </summary>
    private ProjektModul.Projekt projekt;
    private WindowsControlLibrary.Belege.BelegTyp belegTyp;
    /// <summary>
    /// In summary mode the constructor overwrites von and bis once per period and leaves both null
    /// when it finishes; Query is built earlier with the caller's values.
    /// </summary>
    private DatabaseLibrary.ZephirDate von;
    private DatabaseLibrary.ZephirDate bis;
    /// <summary>
    /// Due-date range; only the article path filters on it, through bap.datelieferfrist.
    /// </summary>
    private DatabaseLibrary.ZephirDate vonFällig;
    private DatabaseLibrary.ZephirDate bisFällig;
    private WindowsControlLibrary.KategorienControls.Kategorie geschäftspartnerGruppe;
    private WindowsControlLibrary.KategorienControls.Kategorie artikelGruppe;
    private WaWi.Artikel.Artikelstamm.Variante artikel;
    private WaWi.Artikel.Artikelstamm.Variante flArtikel;
    private WaWi.Stückliste.Stückliste sl;
    private WaWi.Geschäftspartner.Geschäftspartner geschäftspartner;
    private FiBuModul.Base.WaWiBereich wawiBereich;
    private DatabaseLibrary.DbConnection dbConn;
    /// <summary>
    /// Created only when isartikel is set; it then holds the single article's ID, or nothing when
    /// no article was given. It stays null on the bill-of-materials path.
    /// </summary>
    private List<int> artikelList;
    /// <summary>
    /// Supplier-article IDs for artikelList, looked up once in the constructor; null on the
    /// bill-of-materials path.
    /// </summary>
    private List<int> lieferartikelList;
    private bool auchTechnnologien;
    /// <summary>
    /// Chooses the article builders (GesamtAbfrageArtikel) over the bill-of-materials builders for
    /// every query this instance makes.
    /// </summary>
    private bool isartikel;
    private bool nachFremdleistungSuchen;
    private bool offeneBelege;
    /// <summary>
    /// When set, the article columns and conditions join the bill-of-materials header (s) and its
    /// positions (spos), so articles used inside a Stückliste also match.
    /// </summary>
    private bool stücklistenAuflösen;
    /// <summary>
    /// Without this flag the constructor returns right after building Query and all public totals
    /// stay 0.
    /// </summary>
    private bool zusammenfassung;

    /// <summary>
    /// Filled only in summary mode for an article, from the SUM over its lagervariante rows.
    /// </summary>
    public decimal Bestand;
    public decimal MengeGesamt;
    /// <summary>
    /// Totals over positions of the selected document types with no date limit and no credit-note
    /// sign change, unlike MengeGesamt, which covers only invoices and credit notes.
    /// </summary>
    public decimal MengeGesamtPositionen;
    public decimal MengeLfdJahr;
    public decimal MengeLfdMonat;
    public decimal MengeVorjahr;
    public decimal MengeVormonat;
    public decimal RohErtragAktJahr;
    public decimal RohErtragAktMonat;
    public decimal RohErtragGesamt;
    public decimal RohErtragVJ;
    public decimal RohErtragVM;
    /// <summary>
    /// Holds the ordered quantity in Einkauf and the allocated quantity in Verkauf; 0 when the
    /// column is NULL or the area is neither.
    /// </summary>
    public decimal VerfügtBestellt;
    public decimal WertGesamt;
    public decimal WertGesamtPositionen;
    public decimal WertLfdJahr;
    public decimal WertVorjahr;
    public decimal WertLfdMonat;
    public decimal WertVormonat;
    public decimal Einzelgewicht;
    /// <summary>
    /// Production-order status values for Fremdleistung searches; used only when
    /// fertigungsauftragID is 0 and the array is not empty.
    /// </summary>
    private int[] faStatus;
    private int fertigungsauftragID;
    /// <summary>
    /// SQL listing the positions for the caller's filters; built once in the constructor and
    /// exposed through Query.
    /// </summary>
    private string query;
    /// <summary>
    /// FROM template for follow-up documents: each eap row is tied to its originating bap row, so
    /// article, unit and variant data always come from the main position.
    /// </summary>
    private string tablesFolgebeleg;
    /// <summary>
    /// FROM template for main documents; varianten and basisartikel are LEFT joined so positions
    /// without a variant still appear.
    /// </summary>
    private string tablesHauptbeleg;

    /// <summary>
    /// Sets only the two FROM templates; every public constructor chains here through this().
    /// </summary>
    private BelegPositionGenerator()
    {
      // Aliases b, bap, ekf, eh, v and ba in these templates are referenced by the column lists
      // and by the joins BedingungenErstellen appends.
      this.tablesHauptbeleg = "einkaufbeleg b JOIN bestellungartikelpositionen bap ON bap.BestellungID=b.BelegID JOIN einkauffaktor ekf ON bap.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID LEFT JOIN varianten v ON v.VariantenID = bap.ArtikelID LEFT JOIN basisartikel ba ON ba.BasisArtikelID = v.BasisArtikelID";
      this.tablesFolgebeleg = "einkaufbeleg b JOIN einkaufartikelpositionen eap ON eap.BelegID=b.BelegID JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID JOIN einkauffaktor ekf ON bap.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=ekf.EkEinheitID LEFT JOIN varianten v ON v.VariantenID = bap.ArtikelID LEFT JOIN basisartikel ba ON ba.BasisArtikelID = v.BasisArtikelID";
    }

    /// <summary>
    /// Shorter form that turns off the Fremdleistung search: FertigungsauftragID 0, an empty status
    /// array and no technologies.
    /// </summary>
    public BelegPositionGenerator(FiBuModul.Base.WaWiBereich WawiBereich, ProjektModul.Projekt Projekt, WindowsControlLibrary.Belege.BelegTyp BelegTyp, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, DatabaseLibrary.ZephirDate VonFällig, DatabaseLibrary.ZephirDate BisFällig, WindowsControlLibrary.KategorienControls.Kategorie GeschäftspartnerGruppe, WindowsControlLibrary.KategorienControls.Kategorie ArtikelGruppe, WaWi.Artikel.Artikelstamm.Variante Artikel, WaWi.Artikel.Artikelstamm.Variante FLArtikel, WaWi.Stückliste.Stückliste SL, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, bool OffeneBelege, bool StücklistenAuflösen, bool Isartikel, bool Zusammenfasssung)
      : this(WawiBereich, Projekt, BelegTyp, Von, Bis, VonFällig, BisFällig, GeschäftspartnerGruppe, ArtikelGruppe, Artikel, FLArtikel, SL, Geschäftspartner, OffeneBelege, StücklistenAuflösen, Isartikel, false, 0, new int[0] { }, false, Zusammenfasssung)
    {
    }

    /// <summary>
    /// Stores all filters, builds Query, and in summary mode runs one aggregate query per period
    /// plus the stock query, filling the public totals.
    /// </summary>
    public BelegPositionGenerator(FiBuModul.Base.WaWiBereich WawiBereich, ProjektModul.Projekt Projekt, WindowsControlLibrary.Belege.BelegTyp BelegTyp, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, DatabaseLibrary.ZephirDate vonFällig, DatabaseLibrary.ZephirDate bisFällig, WindowsControlLibrary.KategorienControls.Kategorie GeschäftspartnerGruppe, WindowsControlLibrary.KategorienControls.Kategorie ArtikelGruppe, WaWi.Artikel.Artikelstamm.Variante Artikel, WaWi.Artikel.Artikelstamm.Variante FLArtikel, WaWi.Stückliste.Stückliste SL, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, bool OffeneBelege, bool StücklistenAuflösen, bool Isartikel, bool NachFremdleistungSuchen, int FertigungsauftragID, int[] FAStatus, bool AuchTechnnologien, bool Zusammenfassung)
      : this()
    {
      this.wawiBereich = WawiBereich;
      this.projekt = Projekt;
      this.belegTyp = BelegTyp;
      this.von = Von;
      this.bis = Bis;
      this.vonFällig = vonFällig;
      this.bisFällig = bisFällig;
      this.geschäftspartnerGruppe = GeschäftspartnerGruppe;
      this.artikelGruppe = ArtikelGruppe;
      this.artikel = Artikel;
      this.flArtikel = FLArtikel;
      this.sl = SL;
      this.geschäftspartner = Geschäftspartner;
      this.offeneBelege = OffeneBelege;
      this.stücklistenAuflösen = StücklistenAuflösen;
      this.isartikel = Isartikel;
      this.nachFremdleistungSuchen = NachFremdleistungSuchen;
      this.fertigungsauftragID = FertigungsauftragID;
      this.faStatus = FAStatus;
      this.auchTechnnologien = AuchTechnnologien;
      this.zusammenfassung = Zusammenfassung;
      // The date is read once, so every period below is derived from the same moment even if the
      // queries span a month boundary.
      DateTime dateTime = DbConnection.Current.GetDateTime(false);
      this.dbConn = DbConnection.Current;
      // Supplier-article IDs must be resolved before any article query is built, because
      // BedingungenErstellen reads lieferartikelList.
      if (this.isartikel)
      {
        this.artikelList = new List<int>();
        if (this.artikel != null)
          this.artikelList.Add(this.artikel.ID);
        this.lieferartikelList = this.GetLieferArtikel(this.artikelList);
      }
      // Built in list mode (no Summenbildung) with the caller's own von/bis, before summary mode
      // replaces those fields.
      this.query = !this.isartikel ? this.GesamtAbfrageStücklisten(false, false) : this.GesamtAbfrageArtikel(false, false);

      if (this.zusammenfassung == false) return;

      // Previous calendar year, from January 1 00:00:00 to December 31 23:59:59; the fields are
      // set first because the builder reads them.
      this.von = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Year - 1, 1, 1));
      this.bis = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Year - 1, 12, 31, 23, 59, 59));
      // Summenbildung with NurRechnungsbelege counts only invoices and credit notes, with credit
      // notes negated.
      string abfrageVorjahr = !this.isartikel ? this.GesamtAbfrageStücklisten(true, true) : this.GesamtAbfrageArtikel(true, true);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageVorjahr))
      {
        // An aggregate without GROUP BY yields one row, so each assignment runs once; with more
        // rows the last one would win.
        while (reader.Read())
        {
          this.MengeVorjahr = reader.GetNullsafeDecimal("Menge");
          this.WertVorjahr = reader.GetNullsafeDecimal("Wert");
          this.RohErtragVJ = reader.GetNullsafeDecimal("Rohertrag");
        }
      }

      // Current calendar year, January 1 to December 31 23:59:59.
      this.von = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Year, 1, 1));
      this.bis = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Year, 12, 31, 23, 59, 59));

      string abfrageLfdJahr = !this.isartikel ? this.GesamtAbfrageStücklisten(true, true) : this.GesamtAbfrageArtikel(true, true);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageLfdJahr))
      {
        while (reader.Read())
        {
          this.MengeLfdJahr = reader.GetNullsafeDecimal("Menge");
          this.WertLfdJahr = reader.GetNullsafeDecimal("Wert");
          this.RohErtragAktJahr = reader.GetNullsafeDecimal("Rohertrag");
        }
      }

      // Previous month: in January it is December of the prior year, otherwise month minus one of
      // the same year. bis is the start of the next month minus one second, so for month 4 the
      // range ends on day 30 at 23:59:59.
      this.von = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Month == 1 ? dateTime.Year - 1 : dateTime.Year, dateTime.Month != 1 ? dateTime.Month - 1 : 12, 1));
      this.bis = new DatabaseLibrary.ZephirDate(this.von.Datum.AddMonths(1).AddSeconds(-1.0));

      string abfrageVormonat = !this.isartikel ? this.GesamtAbfrageStücklisten(true, true) : this.GesamtAbfrageArtikel(true, true);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageVormonat))
      {
        while (reader.Read())
        {
          this.MengeVormonat = reader.GetNullsafeDecimal("Menge");
          this.WertVormonat = reader.GetNullsafeDecimal("Wert");
          this.RohErtragVM = reader.GetNullsafeDecimal("Rohertrag");
        }
      }

      // Current month, from day 1 to the last second before the next month begins.
      this.von = new DatabaseLibrary.ZephirDate(new DateTime(dateTime.Year, dateTime.Month, 1));
      this.bis = new DatabaseLibrary.ZephirDate(this.von.Datum.AddMonths(1).AddSeconds(-1.0));

      string abfrageLfdMonat = !this.isartikel ? this.GesamtAbfrageStücklisten(true, true) : this.GesamtAbfrageArtikel(true, true);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageLfdMonat))
      {
        while (reader.Read())
        {
          this.MengeLfdMonat = reader.GetNullsafeDecimal("Menge");
          this.WertLfdMonat = reader.GetNullsafeDecimal("Wert");
          this.RohErtragAktMonat = reader.GetNullsafeDecimal("Rohertrag");
        }
      }

      // Null dates drop the date condition, so these totals cover all time, still limited to
      // invoices and credit notes.
      this.von = null;
      this.bis = null;

      string abfrageGesamt = !this.isartikel ? this.GesamtAbfrageStücklisten(true, true) : this.GesamtAbfrageArtikel(true, true);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageGesamt))
      {
        while (reader.Read())
        {
          this.MengeGesamt = reader.GetNullsafeDecimal("Menge");
          this.WertGesamt = reader.GetNullsafeDecimal("Wert");
          this.RohErtragGesamt = reader.GetNullsafeDecimal("Rohertrag");
        }
      }

      this.von = null;
      this.bis = null;

      // NurRechnungsbelege false sums positions of the normal type filter (every type of the area
      // when belegTyp is 0), with no negation of credit notes.
      string abfragePositionen = !this.isartikel ? this.GesamtAbfrageStücklisten(true, false) : this.GesamtAbfrageArtikel(true, false);

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfragePositionen))
      {
        while (reader.Read())
        {
          this.MengeGesamtPositionen = reader.GetNullsafeDecimal("Menge");
          this.WertGesamtPositionen = reader.GetNullsafeDecimal("Wert");
        }
      }
      // Stock figures exist only per variant, so bill-of-materials mode and an article search
      // without an article stop here.
      if (!this.isartikel || this.artikel == null)
        return;
      // Sums every lagervariante row of the variant into one row.
      string abfrageBestand = "SELECT SUM(lv.fpBestand) AS Bestand,SUM(lv.fpBestellt) AS Bestellt,SUM(lv.fpVerfuegt) AS Verfuegt FROM lagervariante lv WHERE lv.VariantenID=" + this.artikel.ID.ToString();

      using (IDataReaderEx reader = this.dbConn.getResultReaderEx(abfrageBestand))
      {
        while (reader.Read())
        {
          // The column is chosen by area; a NULL column or any other area leaves 0 instead of a
          // value.
          if (this.wawiBereich == FiBuModul.Base.WaWiBereich.Einkauf && !reader.IsDBNull("Bestellt"))
            this.VerfügtBestellt = reader.GetNullsafeDecimal("Bestellt");
          else if (this.wawiBereich == FiBuModul.Base.WaWiBereich.Verkauf && !reader.IsDBNull("Verfuegt"))
            this.VerfügtBestellt = reader.GetNullsafeDecimal("Verfuegt");
          else
            this.VerfügtBestellt = 0M;
          this.Bestand = reader.GetNullsafeDecimal("Bestand");
        }
      }
    }

    /// <summary>
    /// SQL built in list mode with the caller's filters; summary mode does not change it.
    /// </summary>
    public string Query
    {
      get
      {
        return this.query;
      }
    }

    /// <summary>
    /// Returns one SELECT for article positions, reading main documents (bap) when
    /// HauptbelegeSuchen is true and follow-up documents (eap) otherwise. All filters arrive as
    /// parameters, but stücklistenAuflösen is read from the field.
    /// </summary>
    private string ArtikelAnfrageBauen(bool HauptbelegeSuchen, ProjektModul.Projekt Projekt, WindowsControlLibrary.Belege.BelegTyp BelegTyp, FiBuModul.Base.WaWiBereich WawiBereich, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, DatabaseLibrary.ZephirDate VonFällig, DatabaseLibrary.ZephirDate BisFällig, WindowsControlLibrary.KategorienControls.Kategorie GeschäftspartnerGruppe, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, WindowsControlLibrary.KategorienControls.Kategorie ArtikelGruppe, List<int> Artikel, List<int> Lieferartikel, WaWi.Artikel.Artikelstamm.Variante FLArtikel, bool OffeneBelege, bool FremdLeistungsArtikelSuchen, int FertigungsauftragID, int[] FAStatus, bool AuchTechnologien, bool Zusammenfassung, bool NurRechnungsbelege)
    {
      string tabellenBasis = !HauptbelegeSuchen ? this.tablesFolgebeleg : this.tablesHauptbeleg;
      string spalten;
      // Zusammenfassung switches to the aggregate columns Menge, Wert and Rohertrag. With
      // NurRechnungsbelege only eap columns are used and rows of the area's credit-note type are
      // negated, so an invoice of 10 units and a credit note of 3 add up to 7.
      if (!Zusammenfassung)
      {
        // Each conditional yields one column, or the same four production-order columns, so the
        // main, follow-up and price-request parts have matching column counts for UNION.
        // Quantities, prices and position IDs come from eap for follow-up documents, while article
        // data stays on bap. Columns from s, spos and fert resolve only through joins appended
        // later. The value is reduced by the document discount: 200 with b.fpRabatt 10 gives 180.
        spalten = ((FremdLeistungsArtikelSuchen ? " DISTINCT " : "") + " b.dateAusgang,b.BelegTyp,b.BelegNummer,b.BelegNummer2,bap.ePositionsTyp" + (HauptbelegeSuchen ? ",bap.aBelegPositionsNummer+0 AS aBelegPositionsNummer" : ",eap.aBelegPositionsNummer+0 AS aBelegPositionsNummer")) + ",bap.aArtikelNummer" + (this.stücklistenAuflösen ? ",NULL AS aArtikelNummer2" : ",bap.aArtikelNummer2") + ",bap.aZeichnungsnummer" + (this.stücklistenAuflösen ? ",NULL AS aVersion" : ",bap.aVersion") + (HauptbelegeSuchen ? ",bap.fpMenge AS fpMengeLagereinheit" : ",eap.fpMenge AS fpMengeLagereinheit") + ",ba.VkEinheitID AS aVKEinheitID" + (HauptbelegeSuchen ? ",bap.fpMenge AS fpMengeEKeinheit" : ",eap.fpMenge AS fpMengeEKeinheit") + ",ba.VkEinheitID  AS aEKEinheitID,bap.datelieferfrist,bap.datefaellig2,b.Kundennummer,b.aLieferantenBez" + (HauptbelegeSuchen ? ",(bap.fpGesamtPreis" : ",(eap.fpGesamtPreis") + "*(1 - b.fpRabatt / 100)) AS fpGesamtPreis" + (HauptbelegeSuchen ? ",bap.fpEinzelpreis" : ",eap.fpEinzelpreis") + ",bap.fpRabatt" + (this.stücklistenAuflösen ? ",s.aNummer AS StlNummer" : ",NULL AS StlNummer") + (HauptbelegeSuchen ? this.SpalteRechnungsrestHinzufügenHauptbelege(BelegTyp) : this.SpalteRechnungsrestHinzufügenFolgebelege(BelegTyp)) + ",b.ebruttonetto" + (this.stücklistenAuflösen ? ",spos.Position AS StlPos" : ",NULL AS StlPos") + (this.stücklistenAuflösen ? ",spos.fpEinzelpreis AS StlEP" : ",NULL AS StlEP") + (this.stücklistenAuflösen ? ",spos.fpGesamtpreis AS StlGP" : ",NULL AS StlGP") + ",bap.aBez1,bap.aBez2,b.fpRabatt as BelegRabatt" + (HauptbelegeSuchen ? ",bap.fpVKPreis" : ",eap.fpVKPreis") + (HauptbelegeSuchen ? ",bap.fpMenge AS fpMengePPSLagereinheit" : ",eap.fpMenge AS fpMengePPSLagereinheit") + ",ba.PPSEinheitID AS aPPSEinheitID" + (FremdLeistungsArtikelSuchen ? ",fert.aAuftragnummer,fert.auftragID,fert.eArt,fert.eStatus, " : ",NULL AS auftragID,NULL AS aAuftragnummer,NULL AS eArt,NULL AS eStatus, ") + "bap.fpEinzelGewicht, bap.fpEinzelGewichtWE,b.aNotizen, bap.aArtikelbezeichnungSprache, bap.aArtikelbezeichnung2Sprache,b.belegID" + (HauptbelegeSuchen ? ",bap.BestellungArtikelPositionenID AS BelegPositionID" : ",eap.EinkaufArtikelPositionenID AS BelegPositionID") + (this.stücklistenAuflösen ? ",spos.fpMenge AS StlPosMengeLagereinheit" : ",NULL AS StlPosMengeLagereinheit") + (this.stücklistenAuflösen ? ",spos.fpMenge AS StlPosMengeEKeinheit" : ",NULL AS StlPosMengeEKeinheit") + (this.stücklistenAuflösen ? ",spos.fpMenge AS StlPosMengePPSeinheit" : ",NULL AS StlPosMengePPSeinheit") + ",eh.aEinheitenzeichen AS aVKEinheit,ba.EKFaktorID, ba.eEkEinheitModus, ba.PPSEinheitID, ba.fpFaktorVKzuPPS, ba.VkEinheitID, ba.eVkEinheitModus";
      }
      else
        spalten = !NurRechnungsbelege ? (HauptbelegeSuchen ? " SUM(bap.fpMenge) AS Menge" : " SUM(eap.fpMenge) AS Menge") + ",SUM( " + (HauptbelegeSuchen ? "bap.fpGesamtPreis" : "eap.fpGesamtPreis") + "*(1 - b.fpRabatt / 100)) AS Wert" + (HauptbelegeSuchen ? ",SUM(bap.fpRohertrag) AS Rohertrag" : ",SUM(eap.fpRohertrag) AS Rohertrag") : " SUM(IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpMenge, eap.fpMenge)) AS Menge,SUM((IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpGesamtpreis, eap.fpGesamtpreis))*(1 - b.fpRabatt / 100)) AS Wert,SUM(IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpRohertrag,eap.fpRohertrag)) AS Rohertrag";
      // The leading "1=1 " lets every later fragment start with AND without checking whether a
      // condition already exists.
      string statusBedingung = "1=1 ";
      // With technologies included, the production-order joins become LEFT joins, so positions
      // without an order row stay in the result.
      string joinArt = AuchTechnologien ? " LEFT" : "";

      // These joins add the fert alias that the production-order columns and the status filter
      // refer to.
      if (FremdLeistungsArtikelSuchen)
      {
        // Price requests are linked through fremdleistungpreisanfrage and reach the order through
        // the technology position; the other document types go through fremdleistung and the order
        // position.
        if (BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Preisanfrage)
          tabellenBasis = tabellenBasis + " JOIN fremdleistungpreisanfrage fl ON fl.bapid = bap.BestellungArtikelPositionenID  JOIN techposition tepos ON tepos.PositionID = fl.techposid " + joinArt + " JOIN fertigungsauftragsposition flfap ON tepos.PositionID = flfap.techposid " + joinArt + " JOIN fertigungsauftrag fert ON fert.AuftragID = flfap.AuftragID ";
        else
          tabellenBasis = tabellenBasis + " JOIN fremdleistung fl ON fl.bapid = bap.BestellungArtikelPositionenID  JOIN fertigungsauftragsposition flfap ON flfap.PositionID = fl.fapid  JOIN techposition tepos ON tepos.PositionID = flfap.techposid  JOIN fertigungsauftrag fert ON fert.AuftragID = flfap.AuftragID ";
        // The order ID is added to the ON clause of the last join, the fertigungsauftrag join, and
        // takes precedence over any status list.
        if (FertigungsauftragID != 0)
        {
          tabellenBasis = tabellenBasis + " AND fert.AuftragID = " + FertigungsauftragID.ToString() + " ";
        }
        else if (FAStatus.Length > 0)
        {
          // For the statuses [2, 5] this yields "AND (fert.eStatus IN(2,5)) "; with
          // AuchTechnologien, "OR fert.eStatus IS NULL" is added before the closing parenthesis so
          // rows with no order pass.
          statusBedingung = statusBedingung + " AND (fert.eStatus IN(" + FAStatus[0].ToString();
          for (int index = 1; index < FAStatus.Length; ++index)
            statusBedingung = statusBedingung + "," + FAStatus[index].ToString();
          statusBedingung = !AuchTechnologien ? statusBedingung + ")) " : statusBedingung + ") OR fert.eStatus IS NULL) ";
        }
      }
      // Adds the document-type condition to the status condition; both must hold.
      string bedingungBasis = statusBedingung + this.BedingungBelegtypHinzufügen(WawiBereich, BelegTyp, NurRechnungsbelege);
      // The open-quantity filter is not applied to invoice totals. The Folgebeleg flag is the
      // inverse of HauptbelegeSuchen, so the condition uses the same alias as the columns.
      if (OffeneBelege && !NurRechnungsbelege)
        bedingungBasis = this.BedingungInRechnung(!HauptbelegeSuchen, bedingungBasis, BelegTyp);
      string Tabellen = tabellenBasis;
      string Bedingungen = bedingungBasis;
      // The copies are passed by ref so the overload can add joins to the FROM part and filters to
      // the WHERE part together.
      this.BedingungenErstellen(Projekt, Von, Bis, VonFällig, BisFällig, GeschäftspartnerGruppe, ArtikelGruppe, Artikel, Lieferartikel, FLArtikel, Geschäftspartner, FremdLeistungsArtikelSuchen, AuchTechnologien, ref Bedingungen, ref Tabellen, NurRechnungsbelege);
      // The columns can reference aliases such as s, spos or flvar because the joins for them were
      // appended to Tabellen above.
      return string.Format("SELECT {0} FROM {1} WHERE {2}", spalten, Tabellen, Bedingungen);
    }

    /// <summary>
    /// Returns a fragment that starts with AND and has no leading space; callers append it right
    /// after "1=1 ".
    /// </summary>
    private string BedingungBelegtypHinzufügen(FiBuModul.Base.WaWiBereich WawiBereich, WindowsControlLibrary.Belege.BelegTyp BelegTyp, bool NurRechnungsbelege)
    {
      string bedingung = "";
      // Invoice mode accepts the area's invoice type and credit-note type, ignoring BelegTyp.
      if (NurRechnungsbelege)
      {
        bedingung = bedingung + "AND (b.BelegTyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung : WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung)).ToString() + " OR b.BelegTyp =" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ")";
      }
      else if (BelegTyp != 0)
      {
        bedingung = bedingung + "AND b.BelegTyp=" + ((int)BelegTyp).ToString();
      }
      else
      {
        // All types of the area are listed explicitly, so document types of the other area never
        // match.
        if (WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf)
          bedingung = bedingung + "AND b.BelegTyp IN(" + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Beistelllieferschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Bestellung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Einlagerung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.GutschriftEK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Preisanfrage).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.ProformarechnungEK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RüstscheinLBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RüstscheinWR).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Stornobestellung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLKL).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VorlageBelegEK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Warenrückgabe).ToString() + ")";
        else if (WawiBereich == FiBuModul.Base.WaWiBereich.Verkauf)
          bedingung = bedingung + "AND b.BelegTyp IN(" + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufKKL).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Angebot).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Auftrag).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Beistelleingang).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.EinlagerungKBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.EinlagerungWR).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.GutschriftVK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Lieferschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.ProformarechnungVK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Rüstschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Stornoauftrag).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungKBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VorlageBelegVK).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Warenrücknahme).ToString() + ")";
      }
      // Empty when BelegTyp is 0 and the area is neither Einkauf nor Verkauf, which leaves the
      // type unfiltered.
      return bedingung;
    }

    /// <summary>
    /// Bill-of-materials overload: joins the Stückliste of each position and adds project, date,
    /// partner and category filters. Due dates are not applied here.
    /// </summary>
    private void BedingungenErstellen(ProjektModul.Projekt Projekt, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, WindowsControlLibrary.KategorienControls.Kategorie GPGruppe, WaWi.Stückliste.Stückliste SL, WaWi.Geschäftspartner.Geschäftspartner GeschPartner, WindowsControlLibrary.KategorienControls.Kategorie ArtikelGruppe, ref string Bedingungen, ref string Tabellen, bool NurRechnungsbelege)
    {
      // The "(1=1 ... )" group keeps the syntax valid whether or not a Stückliste filter is added.
      Bedingungen = Bedingungen + " AND (1=1";
      // Matches the base Stückliste ID, so every Stückliste derived from the selected base list
      // counts.
      if (SL != null)
        Bedingungen = Bedingungen + " AND bsl.basestklstid=" + SL.ID.ToString();
      // An inner join, so positions without a Stückliste are always excluded, and bsl is available
      // for StlNummer and the category join.
      Tabellen = Tabellen + " JOIN stuecklisten bsl ON bsl.stuecklistenID=bap.StuecklisteID";
      Bedingungen = Bedingungen + ")";
      if (Projekt != null)
        Bedingungen = Bedingungen + " AND bap.ProjektID=" + Projekt.ID.ToString();
      if (Von != null)
        Bedingungen = Bedingungen + " AND b.dateAusgang>='" + Von.ToString() + "'";
      if (Bis != null)
        Bedingungen = Bedingungen + " AND b.dateAusgang<='" + Bis.ToString() + " 23:59:59'";
      // The root Lieferanten and Kunden categories mean no restriction; any other category adds an
      // inner join on that category, which drops partners outside it.
      if (GPGruppe != null && GPGruppe.ID != (int)KategorieTyp.Lieferanten && GPGruppe.ID != (int)KategorieTyp.Kunden)
        Tabellen = Tabellen + " LEFT JOIN kunden knd ON b.GeschaeftspartnerID=knd.KundenID JOIN kundenkategorienzuordnung kkz ON knd.KundenID=kkz.KundenID JOIN kategorien kg ON kkz.KategorienID=kg.KategorienID AND kg.KategorienID =" + GPGruppe.ID.ToString();
      // Selecting the root Stücklisten category means no restriction; otherwise the Stückliste
      // must be assigned to the chosen category.
      if (ArtikelGruppe != null && ArtikelGruppe.ID != (int)KategorieTyp.Stücklisten)
        Tabellen = Tabellen + " JOIN stuecklistenkategorienzuordnung skz ON bsl.stuecklistenID=skz.StuecklistenID JOIN Kategorien k ON skz.KategorienID=k.KategorienID AND k.KategorienID=" + ArtikelGruppe.ID.ToString();
      if (GeschPartner == null)
        return;
      Bedingungen = Bedingungen + " AND b.GeschaeftspartnerID=" + GeschPartner.ID.ToString();
    }

    /// <summary>
    /// Article overload: turns the article and supplier-article lists into IN lists, adds
    /// Stückliste or Fremdleistung joins as needed, then applies project, date, due-date, category
    /// and partner filters.
    /// </summary>
    private void BedingungenErstellen(ProjektModul.Projekt Projekt, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, DatabaseLibrary.ZephirDate VonFällig, DatabaseLibrary.ZephirDate BisFällig, WindowsControlLibrary.KategorienControls.Kategorie GPGruppe, WindowsControlLibrary.KategorienControls.Kategorie ArtGruppe, List<int> ArtikelList, List<int> LieferantenArtikelList, WaWi.Artikel.Artikelstamm.Variante FLArtikel, WaWi.Geschäftspartner.Geschäftspartner GeschPartner, bool FremdLeistungsArtikelSuchen, bool AuchTechnologien, ref string Bedingungen, ref string Tabellen, bool NurRechnungsbelege)
    {
      Bedingungen = Bedingungen + " AND (1=1";
      // Both lists start with "0" so the IN clauses are never empty; a value still equal to "0"
      // later means no usable ID was added.
      string artikelIDs = "0";
      string lieferartikelIDs = "0";
      if (ArtikelList != null && ArtikelList.Count > 0)
      {
        foreach (int id in ArtikelList)
        {
          // IDs of 1 or less are skipped: the list [1, 57, 88] gives "0,57,88", while [1] leaves
          // "0" and no article filter is added.
          if (id > 1)
            artikelIDs = artikelIDs + "," + id.ToString();
        }
      }
      if (LieferantenArtikelList != null && LieferantenArtikelList.Count > 0)
      {
        foreach (int id in LieferantenArtikelList)
          lieferartikelIDs = lieferartikelIDs + "," + id.ToString();
      }
      if (FremdLeistungsArtikelSuchen)
      {
        // LEFT joins keep positions without a Stückliste while spos becomes usable in the
        // conditions.
        if (this.stücklistenAuflösen)
          Tabellen = ((Tabellen + " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID") + " LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID");
        // When only FLArtikel is set, flVariantenBedingung is empty. When only the list is set, flArtikelBedingung is empty and
        // the "AND" is omitted. At least one of the two is present, so the parentheses never end
        // up empty.
        if (artikelIDs != "0" || FLArtikel != null && FLArtikel.ID > 1)
        {
          // With technologies, the variant is found by matching its article number to the
          // technology number; otherwise by the order's original technology ID.
          if (AuchTechnologien)
            Tabellen = Tabellen + " LEFT JOIN technologie tx1 ON tx1.technologieid = tepos.technologieid  LEFT JOIN varianten flvar ON flvar.aArtikelNummer = tx1.aTechnologieNummer ";
          else
            Tabellen = Tabellen + " JOIN varianten flvar ON flvar.TechnologieID = fert.OriginalTechnologieID ";
          // For FLArtikel 42 with resolution on this gives "((bap.ArtikelID=42)OR (spos.ArtikelID
          // = 42))"; IDs of 1 or less give an empty string.
          string flArtikelBedingung = !(FLArtikel != null && FLArtikel.ID > 1) ? "" : "((bap.ArtikelID=" + FLArtikel.ID.ToString() + ")" + (this.stücklistenAuflösen ? "OR (spos.ArtikelID = " + FLArtikel.ID.ToString() + ")" : "") + ")";
          string flVariantenBedingung = !(artikelIDs != "0") ? "" : " " + (flArtikelBedingung == "" ? "" : "AND") + " (flvar.variantenID IN (" + artikelIDs + "))";
          Bedingungen = Bedingungen + " AND (" + flArtikelBedingung + flVariantenBedingung + ")";
        }
      }
      else
      {
        // The same joins as in the Fremdleistung branch, needed by the spos conditions below.
        if (this.stücklistenAuflösen)
          Tabellen = ((Tabellen + " LEFT JOIN Stuecklisten s ON bap.StuecklisteID = s.StuecklistenID") + " LEFT JOIN stklst_positionen spos ON s.StuecklistenID = spos.StuecklistenID");
        // Without any usable article ID no article filter is added, so all positions passing the
        // other filters are returned.
        if (artikelIDs != "0")
        {
          // A position matches if a Stückliste position holds the article or supplier article with
          // the matching position kind, or if the position itself carries the article or supplier
          // article.
          if (this.stücklistenAuflösen)
            Bedingungen = Bedingungen + " AND ((spos.ArtikelID IN (" + artikelIDs + ") AND spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikel).ToString() + ") OR (spos.ArtikelID IN (" + lieferartikelIDs + ") AND spos.art = " + ((int)WindowsControlLibrary.Belege.PositionsTyp.Lieferantenartikel).ToString() + ") OR (bap.ArtikelID IN (" + artikelIDs + ") OR bap.lieferantenartikelstammid IN (" + lieferartikelIDs + "))) ";
          else
            Bedingungen = Bedingungen + " AND (bap.ArtikelID IN (" + artikelIDs + ") OR bap.lieferantenartikelstammid IN (" + lieferartikelIDs + ")) ";
        }
      }
      // Closes the group opened with "AND (1=1", which is empty when no article filter was added.
      Bedingungen = Bedingungen + ")";
      if (Projekt != null)
        Bedingungen = Bedingungen + " AND bap.ProjektID=" + Projekt.ID.ToString();
      if (Von != null)
        Bedingungen = Bedingungen + " AND b.dateAusgang>='" + Von.ToString() + "'";
      if (Bis != null)
        Bedingungen = Bedingungen + " AND b.dateAusgang<='" + Bis.ToString() + " 23:59:59'";
      // The due-date range filters the delivery deadline of the main position, also for follow-up
      // documents.
      if (VonFällig != null)
        Bedingungen = Bedingungen + " AND bap.datelieferfrist>='" + VonFällig.ToString() + "'";
      if (BisFällig != null)
        Bedingungen = Bedingungen + " AND bap.datelieferfrist<='" + BisFällig.ToString() + " 23:59:59'";
      // The root Artikel category means no restriction; otherwise the base article must be in the
      // chosen category, which drops positions without a variant.
      if (ArtGruppe != null && ArtGruppe.ID != (int)KategorieTyp.Artikel)
        Tabellen = Tabellen + " JOIN ArtikelKategorienzuordnung ak ON v.BasisArtikelID=ak.BasisArtikelID JOIN Kategorien k ON ak.KategorienID=k.KategorienID AND k.KategorienID=" + ArtGruppe.ID.ToString();
      // Same customer-category join as in the Stückliste overload.
      if (GPGruppe != null && GPGruppe.ID != (int)KategorieTyp.Lieferanten && GPGruppe.ID != (int)KategorieTyp.Kunden)
        Tabellen = Tabellen + " LEFT JOIN Kunden knd ON b.GeschaeftspartnerID=knd.KundenID JOIN KundenKategorienZuordnung kkz ON knd.KundenID=kkz.KundenID JOIN kategorien kg ON kkz.KategorienID=kg.KategorienID AND kg.KategorienID =" + GPGruppe.ID.ToString();
      if (GeschPartner == null)
        return;
      Bedingungen = Bedingungen + " AND b.GeschaeftspartnerID=" + GeschPartner.ID.ToString();
    }

    /// <summary>
    /// Keeps only positions whose quantity differs from the invoiced quantity (for types where
    /// IstRechnungsrestbeleg holds) or the called-off quantity. A quantity of 10 with 10 called off
    /// is dropped; 10 with 4 is kept.
    /// </summary>
    private string BedingungInRechnung(bool Folgebeleg, string Bedingung, WindowsControlLibrary.Belege.BelegTyp BelegTyp)
    {
      string mengenSpalte = "";
      mengenSpalte = WindowsControlLibrary.Belege.BelegTypen.IstRechnungsrestbeleg(BelegTyp) ? "fpInrechnung" : "fpAbgerufeneMenge";
      // Folgebeleg chooses eap or bap; both columns must come from the same alias.
      Bedingung = Bedingung + (Folgebeleg ? " AND eap.fpMenge<>eap." : " AND bap.fpMenge<>bap.") + mengenSpalte;
      return Bedingung;
    }

    /// <summary>
    /// Collects the supplier-article IDs of the given variants; returns an empty list without a
    /// query when the input is null or empty.
    /// </summary>
    private List<int> GetLieferArtikel(List<int> Artikelids)
    {
      List<int> lieferartikelIDs = new List<int>();
      if (Artikelids != null && Artikelids.Count != 0)
      {
        string idListe = Artikelids[0].ToString() ?? "";
        for (int index = 1; index < Artikelids.Count; ++index)
          idListe = idListe + "," + Artikelids[index].ToString();
        // DISTINCT keeps the list free of duplicates, so each ID appears once in the IN clause
        // built later.
        using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT lieferantenartikelstammid FROM lieferantenartikelstamm WHERE variantenid IN (" + idListe + ")"))
        {
          while (dataReaderEx.Read())
            lieferartikelIDs.Add(dataReaderEx.GetInt32("lieferantenartikelstammid"));
        }
      }
      return lieferartikelIDs;
    }

    /// <summary>
    /// Combines the article parts into one statement; with Summenbildung the result is always a
    /// single Menge, Wert and Rohertrag row.
    /// </summary>
    private string GesamtAbfrageArtikel(bool Summenbildung, bool NurRechnungsbelege)
    {
      string abfrage;
      string folgebelegAbfrage = "";
      // Invoice totals read only follow-up documents, so one eap query with its own aggregate is
      // enough and no outer SUM is needed.
      if (Summenbildung & NurRechnungsbelege)
      {
        abfrage = this.ArtikelAnfrageBauen(false, this.projekt, this.belegTyp, this.wawiBereich, this.von, this.bis, this.vonFällig, this.bisFällig, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.artikelList, this.lieferartikelList, this.flArtikel, this.offeneBelege, this.nachFremdleistungSuchen, this.fertigungsauftragID, this.faStatus, this.auchTechnnologien, Summenbildung, NurRechnungsbelege);
      }
      else
      {
        // All types or a main-document type read bap; a follow-up type reads eap.
        string hauptbelegAbfrage = this.ArtikelAnfrageBauen(this.belegTyp == 0 || WindowsControlLibrary.Belege.BelegTypen.IstHauptbeleg(this.belegTyp), this.projekt, this.belegTyp, this.wawiBereich, this.von, this.bis, this.vonFällig, this.bisFällig, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.artikelList, this.lieferartikelList, this.flArtikel, this.offeneBelege, this.nachFremdleistungSuchen, this.fertigungsauftragID, this.faStatus, this.auchTechnnologien, Summenbildung, NurRechnungsbelege);
        // All types also need follow-up documents; the HB return orders need their FB counterpart
        // of the same area, added as the follow-up part.
        if (this.belegTyp == 0 || this.belegTyp == WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB || this.belegTyp == WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB)
        {
          // With BelegTyp 0 the follow-up part keeps 0, which lists every type of the area.
          WindowsControlLibrary.Belege.BelegTyp folgebelegTyp = this.belegTyp == 0 ? this.belegTyp : (this.wawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB : WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB);
          folgebelegAbfrage = this.ArtikelAnfrageBauen(false, this.projekt, folgebelegTyp, this.wawiBereich, this.von, this.bis, this.vonFällig, this.bisFällig, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.artikelList, this.lieferartikelList, this.flArtikel, this.offeneBelege, this.nachFremdleistungSuchen, this.fertigungsauftragID, this.faStatus, this.auchTechnnologien, Summenbildung, NurRechnungsbelege);
        }
        // UNION without ALL removes identical rows. In summary mode each part yields one row, so
        // UNION ALL is used there to keep equal subtotals.
        abfrage = !string.IsNullOrEmpty(folgebelegAbfrage) ? hauptbelegAbfrage + (Summenbildung ? " UNION ALL " : " UNION ") + folgebelegAbfrage : hauptbelegAbfrage;
        // Price requests are added only when searching all types for Fremdleistung with an article
        // set.
        if (this.belegTyp == 0 && this.nachFremdleistungSuchen && this.artikel != null)
        {
          string preisanfrageAbfrage = this.ArtikelAnfrageBauen(WindowsControlLibrary.Belege.BelegTypen.IstHauptbeleg(WindowsControlLibrary.Belege.BelegTyp.Preisanfrage), this.projekt, WindowsControlLibrary.Belege.BelegTyp.Preisanfrage, this.wawiBereich, this.von, this.bis, this.vonFällig, this.bisFällig, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.artikelList, this.lieferartikelList, this.flArtikel, this.offeneBelege, this.nachFremdleistungSuchen, this.fertigungsauftragID, this.faStatus, this.auchTechnnologien, Summenbildung, NurRechnungsbelege);
          abfrage = abfrage + (Summenbildung ? " UNION ALL " : " UNION ") + preisanfrageAbfrage;
        }
        // Each part yields its own aggregate row, so the outer query adds them into one row.
        if (Summenbildung)
          abfrage = "SELECT SUM(Menge) AS Menge,SUM(Wert) AS Wert,SUM(Rohertrag) AS Rohertrag FROM(" + abfrage + ") AS abfrage";
      }
      return abfrage;
    }

    /// <summary>
    /// Bill-of-materials counterpart of GesamtAbfrageArtikel, with no price-request part and no
    /// due-date filter.
    /// </summary>
    private string GesamtAbfrageStücklisten(bool Summenbildung, bool NurRechnungsbelege)
    {
      string abfrage;
      string folgebelegAbfrage = "";
      // As with articles, invoice totals come from a single eap query.
      if (Summenbildung & NurRechnungsbelege)
      {
        abfrage = this.StücklistenAnfrageBauen(false, this.projekt, this.belegTyp, this.wawiBereich, this.von, this.bis, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.sl, this.offeneBelege, Summenbildung, NurRechnungsbelege);
      }
      else
      {
        string hauptbelegAbfrage = this.StücklistenAnfrageBauen(this.belegTyp == 0 || WindowsControlLibrary.Belege.BelegTypen.IstHauptbeleg(this.belegTyp), this.projekt, this.belegTyp, this.wawiBereich, this.von, this.bis, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.sl, this.offeneBelege, Summenbildung, NurRechnungsbelege);
        // A follow-up part is added only when all document types are searched.
        if (this.belegTyp == 0)
          folgebelegAbfrage = this.StücklistenAnfrageBauen(false, this.projekt, this.belegTyp, this.wawiBereich, this.von, this.bis, this.geschäftspartnerGruppe, this.geschäftspartner, this.artikelGruppe, this.sl, this.offeneBelege, Summenbildung, NurRechnungsbelege);
        abfrage = !string.IsNullOrEmpty(folgebelegAbfrage) ? hauptbelegAbfrage + (Summenbildung ? " UNION ALL " : " UNION ") + folgebelegAbfrage : hauptbelegAbfrage;
        // Without a follow-up part the single query already returns one aggregate row, so no outer
        // SUM is needed.
        if (Summenbildung && !string.IsNullOrEmpty(folgebelegAbfrage))
          abfrage = "SELECT SUM(Menge) AS Menge, SUM(Wert) AS Wert, SUM(Rohertrag) AS Rohertrag FROM(" + abfrage + ") AS abfrage";
      }
      return abfrage;
    }

    /// <summary>
    /// Returns a leading-comma Warenrest column for follow-up documents: fpMenge minus the invoiced
    /// or called-off quantity for the listed types, NULL otherwise. A quantity of 10 with 3 called
    /// off gives 7.
    /// </summary>
    private string SpalteRechnungsrestHinzufügenFolgebelege(WindowsControlLibrary.Belege.BelegTyp BelegTyp)
    {
      string spalte = "";
      string mengenSpalte = !WindowsControlLibrary.Belege.BelegTypen.IstRechnungsrestbeleg(BelegTyp) ? "fpAbgerufeneMenge" : "fpInrechnung";
      // With all types the choice is made per row in SQL; for a single type it is made once in C#.
      if (BelegTyp == 0)
        spalte = spalte + ", IF(b.BelegTyp IN(" + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Rüstschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RüstscheinLBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RüstscheinWR).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Einlagerung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.EinlagerungKBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.EinlagerungWR).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Warenrückgabe).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Warenrücknahme).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Lieferschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Beistelllieferschein).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Beistelleingang).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungKBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLBS).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLKL).ToString() + "),eap.fpMenge-eap." + mengenSpalte + ",NULL) AS Warenrest";
      else
        spalte = BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Rüstschein || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RüstscheinLBS || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RüstscheinWR || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Einlagerung || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.EinlagerungKBS || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.EinlagerungWR || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Warenrückgabe || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Warenrücknahme || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Wareneingang || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Beistelleingang || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Beistelllieferschein || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungKBS || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLBS || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.VerbrauchsmeldungLKL ? spalte + ",eap.fpMenge-eap." + mengenSpalte + " AS Warenrest" : spalte + ",NULL AS Warenrest";
      return spalte;
    }

    /// <summary>
    /// Main-document counterpart: the remainder is computed only for order and return-order types,
    /// otherwise NULL.
    /// </summary>
    private string SpalteRechnungsrestHinzufügenHauptbelege(WindowsControlLibrary.Belege.BelegTyp BelegTyp)
    {
      string spalte = "";
      string mengenSpalte = !WindowsControlLibrary.Belege.BelegTypen.IstRechnungsrestbeleg(BelegTyp) ? "fpAbgerufeneMenge" : "fpInrechnung";
      // Same per-row check for all types, limited to the order and return-order types listed.
      if (BelegTyp == 0)
        spalte = spalte + ", IF(b.BelegTyp IN(" + ((int)WindowsControlLibrary.Belege.BelegTyp.Bestellung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.Auftrag).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB).ToString() + "," + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB).ToString() + "),bap.fpMenge-bap." + mengenSpalte + ",NULL) AS Warenrest";
      else
        spalte = BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragHB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RücknahmeauftragFB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB || BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB ? spalte + ",bap.fpMenge-bap." + mengenSpalte + " AS Warenrest" : spalte + ",NULL AS Warenrest";
      return spalte;
    }

    /// <summary>
    /// Builds one SELECT for positions of bills of materials, reading bap or eap by
    /// HauptbelegeSuchen in the same way as ArtikelAnfrageBauen.
    /// </summary>
    private string StücklistenAnfrageBauen(bool HauptbelegeSuchen, ProjektModul.Projekt Projekt, WindowsControlLibrary.Belege.BelegTyp BelegTyp, FiBuModul.Base.WaWiBereich WawiBereich, DatabaseLibrary.ZephirDate Von, DatabaseLibrary.ZephirDate Bis, WindowsControlLibrary.KategorienControls.Kategorie GeschäftspartnerGruppe, WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner, WindowsControlLibrary.KategorienControls.Kategorie ArtikelGruppe, WaWi.Stückliste.Stückliste SL, bool OffeneBelege, bool Zusammenfassung, bool NurRechnungsbelege)
    {
      string tabellenBasis = HauptbelegeSuchen ? this.tablesHauptbeleg : this.tablesFolgebeleg;
      string spalten;
      // Chooses the alias for every quantity and price column, so one string serves both tables.
      string präfix = HauptbelegeSuchen ? "bap." : "eap.";
      if (!Zusammenfassung)
      {
        // StlNummer reads bsl, which exists only after BedingungenErstellen appends the
        // stuecklisten join; the columns are kept in step with the other parts of the UNION.
        spalten = (" b.dateAusgang,b.BelegTyp,b.BelegNummer,b.BelegNummer2,bap.ePositionsTyp" + (HauptbelegeSuchen ? ",bap.aBelegPositionsNummer+0 AS aBelegPositionsNummer" : ",eap.aBelegPositionsNummer+0 AS aBelegPositionsNummer")) + ",bap.aArtikelNummer,bap.aArtikelNummer2,bap.aZeichnungsnummer,bap.aVersion," + präfix + "fpMenge AS fpMengeLagereinheit,ba.VkEinheitID AS aVKEinheitID," + präfix + "fpMenge AS fpMengeEKeinheit,ba.VkEinheitID  AS aEKEinheitID,bap.datelieferfrist,bap.datefaellig2,b.Kundennummer,b.aLieferantenBez,(" + präfix + "fpGesamtPreis*(1 - b.fpRabatt / 100)) AS fpGesamtPreis," + präfix + "fpEinzelpreis,bap.fpRabatt,bsl.aNummer AS StlNummer" + (HauptbelegeSuchen ? this.SpalteRechnungsrestHinzufügenHauptbelege(BelegTyp) : this.SpalteRechnungsrestHinzufügenFolgebelege(BelegTyp)) + ",b.eBruttoNetto," + präfix + "aBelegPositionsNummer AS StlPos," + präfix + "fpEinzelPreis AS StlEP," + präfix + "fpGesamtPreis AS StlGP,NULL AS aBez1,NULL AS aBez2,b.fpRabatt as BelegRabatt," + präfix + "fpVKPreis," + präfix + "fpMenge AS fpMengePPSLagereinheit,ba.PPSEinheitID AS aPPSEinheitID,eh.aEinheitenzeichen AS aVKEinheit,ba.EKFaktorID, ba.eEkEinheitModus, ba.PPSEinheitID, ba.fpFaktorVKzuPPS, ba.VkEinheitID, ba.eVkEinheitModus,b.belegID," + (HauptbelegeSuchen ? "bap.Bestellung" : "eap.Einkauf") + "ArtikelPositionenID AS BelegPositionID";
      }
      else
        spalten = !NurRechnungsbelege ? (HauptbelegeSuchen ? " SUM(bap.fpMenge) AS Menge" : " SUM(eap.fpMenge) AS Menge") + ",SUM(" + (HauptbelegeSuchen ? "bap.fpGesamtPreis" : "eap.fpGesamtPreis") + "*(1 - b.fpRabatt / 100)) AS Wert" + (HauptbelegeSuchen ? ",SUM(bap.fpRohertrag) AS Rohertrag" : ",SUM(eap.fpRohertrag) AS Rohertrag") : " SUM(IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpMenge, eap.fpMenge)) AS Menge,SUM((IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpGesamtpreis, eap.fpGesamtpreis)) *(1 - b.fpRabatt / 100)) AS Wert,SUM(IF(b.belegtyp=" + ((int)(WawiBereich == FiBuModul.Base.WaWiBereich.Einkauf ? WindowsControlLibrary.Belege.BelegTyp.GutschriftEK : WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)).ToString() + ", -eap.fpRohertrag,eap.fpRohertrag)) AS Rohertrag";
      // No Fremdleistung or status handling here: the condition starts with the type filter.
      string bedingungBasis = "1=1 " + this.BedingungBelegtypHinzufügen(WawiBereich, BelegTyp, NurRechnungsbelege);
      if (OffeneBelege && !NurRechnungsbelege)
        bedingungBasis = this.BedingungInRechnung(!HauptbelegeSuchen, bedingungBasis, BelegTyp);
      string Tabellen = tabellenBasis;
      string Bedingungen = bedingungBasis;
      // Calls the Stückliste overload, which always adds the bsl join that the columns and
      // category filter need.
      this.BedingungenErstellen(Projekt, Von, Bis, GeschäftspartnerGruppe, SL, Geschäftspartner, ArtikelGruppe, ref Bedingungen, ref Tabellen, NurRechnungsbelege);
      return string.Format("SELECT {0} FROM {1} WHERE {2}", spalten, Tabellen, Bedingungen);
    }
  }
}
