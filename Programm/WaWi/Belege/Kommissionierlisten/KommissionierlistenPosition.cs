/*
 * Represents one line of a Kommissionierliste: article, customer and delivery data plus Bedarf,
 * Bereitsgeliefert and the Liefermenge to pick. The underlying BasisArtikelPosition is loaded
 * lazily through the Belegcontroller of the owning list, so the list must be set before any access
 * based on an id. Setting a non-zero Liefermenge requests edit mode on the main document and
 * records that document in the list's BetroffeneBelege; setting zero releases it through
 * LeaveEditMode. The Überprüfe methods decide whether an article position may be picked, and they
 * add negative-stock texts to ÜberführungsMeldungen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Belege.Kommissionierlisten
{
  public class KommissionierlistenPosition
  {
    #region Konstruktoren

    /// <summary>
    /// Captures the current user and database connection at construction; all ids start at 0, which
    /// Artikelposition treats as "no position".
    /// </summary>
    public KommissionierlistenPosition()
    {
      this.user = User.Current;
      this.dbConn = DbConnection.Current;
      this.artikelpositionID = 0;
      this.belegID = 0;
      this.artikelID = 0;
      this.kundenID = 0;
      this.liefanID = 0;
      this.artikelNr = null;
      this.sachNrBesteller = null;
      this.artikelBezeichnung = null;
      this.kundenNr = 0;
      this.werk = null;
      this.termin = null;
      this.bedarf = 0;
      this.bereitsgeliefert = 0;
      this.liefermenge = 0;
      this.einheit = null;
      this.auftragsnr = null;
      this.belegnr2 = null;
      this.überführungsmeldung = new StringBuilder();
    }
    /// <summary>
    /// Erstellt eine Kopie einer Kommissionierpositiob
    /// </summary>
    /// <param name="Klpos"></param>
    public KommissionierlistenPosition(KommissionierlistenPosition Klpos)
      : this()
    {
      this.kommissionierliste = Klpos.Kommissionierliste;
      this.artikelpositionID = Klpos.ArtikelpositionID;
      this.belegID = Klpos.BelegID;
      this.artikelID = Klpos.ArtikelID;
      this.kundenID = Klpos.KundenID;
      this.liefanID = Klpos.LiefAnschrID;
      this.artikelNr = Klpos.ArtikelNr;
      this.sachNrBesteller = Klpos.SachNrBesteller;
      this.artikelBezeichnung = Klpos.ArtikelBezeichnung;
      this.kundenNr = Klpos.KundenNr;
      this.werk = Klpos.Werk;
      this.termin = Klpos.Termin;
      this.bedarf = Klpos.Bedarf;
      this.bereitsgeliefert = Klpos.Bereitsgeliefert;
      // Goes through the property rather than the field, so a non-zero quantity triggers
      // QueryEditMode, which needs the list copied first. The value is also capped at the
      // Restbedarf computed from the Bedarf and Bereitsgeliefert copied above.
      this.Liefermenge = Klpos.Liefermenge;
      this.einheit = Klpos.Einheit;
      this.auftragsnr = Klpos.AuftragsNr;
      this.belegnr2 = Klpos.BelegNr2;
      // Clears any position the Liefermenge setter loaded, so the next access to Artikelposition
      // loads it again through the list's Belegcontroller.
      this.artikelposition = null;
    }
    #endregion Konstruktoren

    private User user;
    private DbConnection dbConn;
    private Kommissionierliste kommissionierliste;

    public Kommissionierliste Kommissionierliste
    {
      get { return this.kommissionierliste; }
      set { this.kommissionierliste = value; }
    }

    private BasisArtikelPosition artikelposition;

    #region Properties

    public BasisArtikelPosition Artikelposition
    {
      get
      {
        // The result is cached after the first load, but a null result from
        // Lade_HauptbelegArtikelPosition leaves the cache empty, so the next access tries again.
        if (this.artikelposition == null)
        {
          if (this.artikelpositionID == 0)
            return null;

          // The controller is created on the owning list, and later positions of that list reuse
          // it; a null kommissionierliste throws at this point.
          if (this.kommissionierliste.Belegcontroller == null)
            this.kommissionierliste.Belegcontroller = BelegController.CreateBelegControllerStrong(true);

          this.artikelposition = this.kommissionierliste.Belegcontroller.Lade_HauptbelegArtikelPosition(this.artikelpositionID);
        }

        return this.artikelposition;
      }
    }

    private StringBuilder überführungsmeldung;

    public StringBuilder ÜberführungsMeldungen
    {
      get { return this.überführungsmeldung; }
      set { this.überführungsmeldung = value; }
    }

    private ZephirDate termin;

    public ZephirDate Termin
    {
      get { return this.termin; }
      set { this.termin = value; }
    }

    public bool IsChecked
    {
      get
      {
        return (this.liefermenge > 0);
      }
    }

    private decimal bedarf;

    public decimal Bedarf
    {
      get { return this.bedarf; }
      set { this.bedarf = value; }
    }

    private decimal bereitsgeliefert;

    public decimal Bereitsgeliefert
    {
      get { return this.bereitsgeliefert; }
      set { this.bereitsgeliefert = value; }
    }

    private decimal liefermenge;

    public decimal Liefermenge
    {
      get { return this.liefermenge; }
      set
      {
        // Edit mode is requested before the value is stored, and its result is ignored, so the
        // quantity is set even when QueryEditMode returns false.
        if (value != 0)
        {
          //Man muss mindestens auf die Belegposition schauen.
          this.QueryEditMode();
        }
        // The stored value is capped at Restbedarf from above only: with Bedarf 10 and
        // Bereitsgeliefert 4, setting 8 stores 6 and setting 3 stores 3.
        this.liefermenge = (value > this.Restbedarf ? this.Restbedarf : value);
        // LeaveEditMode runs after the zero is stored, so BelegpositionChecked is consulted while
        // this position already holds zero.
        if (value == 0)
        {
          this.LeaveEditMode();
        }
      }
    }

    public decimal Restbedarf
    {
      // Recomputed on every read, so changing Bedarf or Bereitsgeliefert later does not trim a
      // Liefermenge that is already stored.
      get { return this.Bedarf - this.Bereitsgeliefert; }
    }

    private int artikelID;

    public int ArtikelID
    {
      get { return this.artikelID; }
      set { this.artikelID = value; }
    }

    private int artikelpositionID;

    public int ArtikelpositionID
    {
      get { return this.artikelpositionID; }
      set { this.artikelpositionID = value; }
    }

    private int belegID;

    public int BelegID
    {
      get { return this.belegID; }
      set { this.belegID = value; }
    }

    private int kundenID;

    public int KundenID
    {
      get { return this.kundenID; }
      set { this.kundenID = value; }
    }

    private int kundenNr;

    public int KundenNr
    {
      get { return this.kundenNr; }
      set { this.kundenNr = value; }
    }

    private int liefanID;

    public int LiefAnschrID
    {
      get { return this.liefanID; }
      set { this.liefanID = value; }
    }

    private string artikelBezeichnung;

    public string ArtikelBezeichnung
    {
      get { return this.artikelBezeichnung; }
      set { this.artikelBezeichnung = value; }
    }

    private string artikelNr;

    public string ArtikelNr
    {
      get { return this.artikelNr; }
      set { this.artikelNr = value; }
    }

    private string auftragsnr;

    public string AuftragsNr
    {
      get { return this.auftragsnr; }
      set { this.auftragsnr = value; }
    }

    private string belegnr2;

    public string BelegNr2
    {
      get { return this.belegnr2; }
      set { this.belegnr2 = value; }
    }

    private string einheit;

    public string Einheit
    {
      get { return this.einheit; }
      set { this.einheit = value; }
    }

    private string sachNrBesteller;

    public string SachNrBesteller
    {
      get { return this.sachNrBesteller; }
      set { this.sachNrBesteller = value; }
    }

    private string werk;

    public string Werk
    {
      get { return this.werk; }
      set { this.werk = value; }
    }

    #endregion Properties

    #region Vergleich

    public override bool Equals(object Obj)
    {
      KommissionierlistenPosition klpos = Obj as KommissionierlistenPosition;
      if (klpos == null)
        return false;

      // Positions with the same ArtikelpositionID count as equal; otherwise the comparison falls
      // back to object reference equality, so two new positions with id 0 compare equal.
      if (klpos.ArtikelpositionID == this.ArtikelpositionID)
        return true;
      else
        return base.Equals(Obj);
    }

    public override int GetHashCode()
    {
      return this.ArtikelpositionID;
    }

    #endregion Vergleich

    /// <summary>
    /// Beendet den Bearbeitungsmodus für den Beleg, falls notwendig.
    /// </summary>
    public void LeaveEditMode()
    {
      if (this.Artikelposition == null)
        return;

      int hbBelegID = this.Artikelposition.BelegID;

      // Only when BelegpositionChecked returns false for the document is the main document looked
      // up among the affected ones, taken out of edit mode and removed from BetroffeneBelege; if
      // it is not found there, nothing changes.
      if (!this.kommissionierliste.BelegpositionChecked(hbBelegID))
      {
        IBeleg hauptBeleg = this.kommissionierliste.GetBetroffenenBeleg(hbBelegID);
        if (hauptBeleg == null)
        {
          return;
        }

        hauptBeleg.LeaveEditmode();
        this.kommissionierliste.BetroffeneBelege.Remove(hauptBeleg);
      }
    }

    public bool QueryEditMode()
    {
      // Returns false without side effects when no position is loaded or when BelegpositionChecked
      // is already true for its document.
      if (this.Artikelposition == null || this.kommissionierliste.BelegpositionChecked(this.Artikelposition.BelegID))
        return false;

      IBeleg hauptBeleg = this.Artikelposition.Beleg;
      // The document is added to BetroffeneBelege before edit mode is requested with the list's
      // Token, so it stays listed even if QueryEditmode returns false.
      this.kommissionierliste.BetroffeneBelege.Add(hauptBeleg);
      return hauptBeleg.QueryEditmode(true, this.kommissionierliste.Token);
    }

    #region Checks

    public bool ÜberprüfeArtikelsperre(IArtikelPosition Pos)
    {
      if (Pos == null)
        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde keine Belegposition zur Überprüfung übergeben."));

      // Only article ids above 1 are checked against ArtikelSperreDB; positions with id 0 or 1, or
      // without an Artikel, always pass.
      if (Pos != null && Pos.ArtikelID > 1 && Pos.Artikel != null && Pos.Artikel.BasisArtikel.ArtikelSperreDB)
      {
        //Die Position kann nicht berücksichtigt werden.
        return false;
      }
      return true;
    }

    public bool ÜberprüfeDirektlieferung(IArtikelPosition Pos)
    {
      if (Pos == null)
        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde keine Belegposition zur Überprüfung übergeben."));

      //Direktlieferungen müssen herausgefiltert werden.
      return !Pos.Direktlieferung;
    }

    public bool ÜberprüfeNegativbestand(IArtikelPosition Pos, ref string Message)
    {
      if (Pos == null)
        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde keine Belegposition zur Überprüfung übergeben."));
      Message = "";
      // soll is this position's own Liefermenge; ist is the maximum quantity of Pos that may be
      // transferred from Lieferschein to Ausgangsrechnung, taken from
      // BelegBase.MaxÜberführungsMenge.
      decimal soll = this.Liefermenge;
      decimal ist = BelegBase.MaxÜberführungsMenge(BelegTyp.Lieferschein, BelegTyp.Ausgangsrechnung, TypSchlüssel.Rechnung, Pos, false);

      // Triggers when ist is below soll, or when the direct maximum from GetMaxLieferMenge is
      // below soll for an article above id 1 that has Negativbestandwarnung set; for example, soll
      // 5 and ist 3 meet the first condition.
      if (ist < soll ||
        (Pos.GetMaxLieferMenge(LieferbarkeitsTyp.Direkt, false, false) < soll
        && Pos.ArtikelID > 1 && Pos.Artikel.BasisArtikel.Negativbestandwarnung))
      {
        if (Pos.Artikel != null)
        {
          // A warning only records its text in ÜberführungsMeldungen and lets the check go on; "#"
          // joins the detail text to the short label.
          if (Pos.Artikel.BasisArtikel.Negativbestandwarnung)
          {
            if (Message != string.Empty)
              Message += "#";
            Message = Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0}\r\nSollmenge: {1}\r\nMax. Liefermenge: {2}#", Pos.Artikel.Bezeichnung + " (" + Pos.Artikel.Artikelnummer + ")", Format.Menge(soll), Format.Menge(ist));
            Message += Sprachtools.Translate("Warnung: Negativer Lagerbestand");
            this.überführungsmeldung.AppendLine(Message);
          }
          // If the article does not allow negative stock, the lock text is recorded as well and
          // the position is rejected. With soll 5, ist 3, the warning flag set and
          // NegativbestandZulassen false, both texts are appended and the result is false.
          if (!Pos.Artikel.BasisArtikel.NegativbestandZulassen)
          {
            if (Message != string.Empty)
              Message += "#";
            Message = Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0}\r\nSollmenge: {1}\r\nMax. Liefermenge: {2}#", Pos.Artikel.Bezeichnung + " (" + Pos.Artikel.Artikelnummer + ")", Format.Menge(soll), Format.Menge(ist));
            Message += Sprachtools.Translate("Sperre: Negativer Lagerbestand");
            this.überführungsmeldung.AppendLine(Message);
            //Man kann weder den Artikel einkaufen, noch aus dem Bestand übernehmen.
            return false;
          }
        }
      }
      return true;
    }

    #endregion Checks

  }
}
