/*
 * Materialentnahmeschein holds one material withdrawal slip for a production order: a header row
 * in the Materialentnahmeschein table plus a list of EntnahmeEinlagerungZuo positions, each tying
 * a quantity, a storage place and selected stock items to an order position.
 * GenerateEntnahmeEinlagerungZuordnung fills that list by spreading a requested quantity over
 * stock items, and Save writes the header and then the positions. Entnahme and Rückgabe book the
 * open positions out of or back into stock inside one database transaction, adjust the order
 * position's reservations (Lagerplanung) and refresh delivery availability for each touched
 * article. Both end with Discard, which reloads the positions from the database unless the slip is
 * new. Editing goes through a DataRowLocker that exists only once the slip has an ID, and
 * KorrigiereReservierungen is a static maintenance routine guarded by a marker row so it runs once
 * per database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.ProduktionbedarfListen;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Geschäftspartner;
using WaWi.ImportExport.Kardex;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Belege.Konsignation;

namespace PPS.Fertigungsaufträge.Lagerverwaltung
{
  /// <summary>
  /// The slip keeps the order only as auftragID plus a lazily loaded Fertigungsauftrag, so most
  /// members go through the Fertigungsauftrag property, which may hit the database.
  /// </summary>
  public class Materialentnahmeschein : IDatensatz, IDatabaseRow, ILockableDatensatz, IMaterialentnahmescheinWCL
  {
    private User user;
    /// <summary>
    /// Written to the Bearbeiter column by Save as the user's ID; Load rebuilds it from that ID.
    /// </summary>
    private User bearbeiter;
    private DbConnection dbConn;
    /// <summary>
    /// Cache behind the Fertigungsauftrag property; the getter replaces it whenever its ID no
    /// longer matches auftragID.
    /// </summary>
    private Fertigungsauftrag fertigungsauftrag;
    private ZephirDate dateAngelegt;
    private List<EntnahmeEinlagerungZuo> positionen;
    /// <summary>
    /// Stays null for a new slip until the first successful Save, so Editiermodus reports false for
    /// unsaved slips.
    /// </summary>
    private DataRowLocker rowLocker;
    /// <summary>
    /// Save returns at once while this is false; a new slip starts with true, a loaded one with
    /// false until SetModified is called.
    /// </summary>
    private bool geändert;
    /// <summary>
    /// Chooses insert or update in Save, makes Delete only discard, and makes Discard keep the
    /// in-memory positions.
    /// </summary>
    private bool neu;
    /// <summary>
    /// The authoritative link to the order; the property setter keeps it in step with the cached
    /// object, and Save persists it.
    /// </summary>
    private int auftragID;
    private int materialentnahmescheinID;
    private string aMaterialentnahmescheinnummer;
    private string auftragsnummer;

    /// <summary>
    /// Creates an unsaved slip: ID stays 0 and no row lock exists until Save inserts the header
    /// row.
    /// </summary>
    public Materialentnahmeschein()
    {
      user = User.Current;
      dbConn = user.Datenbankverbindung;
      neu = true;
      geändert = true;
      dateAngelegt = new ZephirDate(dbConn.GetDateTime());
      positionen = new List<EntnahmeEinlagerungZuo>();
      // The next slip number is the highest existing number plus one, found by reading every row
      // on the client. Example: stored numbers 7, 12 and 3 give 13; an empty table gives 1.
      using (IDataReaderEx materialentnahmescheinReader = dbConn.getResultReaderEx("SELECT aMaterialentnahmescheinnummer FROM Materialentnahmeschein"))
      {
        int hoechsteNummer = 0;
        while (materialentnahmescheinReader.Read())
        {
          int nummer = materialentnahmescheinReader.GetInt32(0);
          if (nummer > hoechsteNummer)
            hoechsteNummer = nummer;
        }
        ++hoechsteNummer;
        aMaterialentnahmescheinnummer = hoechsteNummer.ToString();
      }
      bearbeiter = User.Current;
    }

    /// <summary>
    /// Load reads the header and positions; the order itself is loaded on demand when Load links
    /// positions through the Fertigungsauftrag property.
    /// </summary>
    public Materialentnahmeschein(int ID)
    {
      user = User.Current;
      dbConn = user.Datenbankverbindung;
      materialentnahmescheinID = ID;
      Load();
    }

    /// <summary>
    /// The passed order is kept if its ID equals the AuftragID read by Load; otherwise the property
    /// getter replaces it with a freshly loaded order.
    /// </summary>
    public Materialentnahmeschein(int ID, Fertigungsauftrag Auftrag)
    {
      user = User.Current;
      dbConn = user.Datenbankverbindung;
      materialentnahmescheinID = ID;
      fertigungsauftrag = Auftrag;
      Load();
    }

    public ZephirDate AngelegtAm
    {
      get
      {
        return dateAngelegt;
      }
      set
      {
        dateAngelegt = value;
      }
    }

    /// <summary>
    /// Returns the live list, so positions added by callers or by
    /// GenerateEntnahmeEinlagerungZuordnung are written by the next Save.
    /// </summary>
    public List<EntnahmeEinlagerungZuo> Positionen
    {
      get
      {
        return this.positionen;
      }
    }

    public User Bearbeiter
    {
      get
      {
        return bearbeiter;
      }
      set
      {
        bearbeiter = value;
      }
    }

    public Fertigungsauftrag Fertigungsauftrag
    {
      get
      {
        try
        {
          // Reloads when an order ID is set and the cache is empty or belongs to another order;
          // with auftragID 0 the cached value is returned as is.
          if (auftragID != 0 && (fertigungsauftrag != null && fertigungsauftrag.ID != auftragID || auftragID != 0 && fertigungsauftrag == null))
            fertigungsauftrag = new Fertigungsauftrag(auftragID, true);
        }
        catch (Exception)
        {
          // A load failure is swallowed and yields null, so every caller of this getter has to
          // cope with a missing order.
          fertigungsauftrag = null;
        }
        return fertigungsauftrag;
      }
      set
      {
        // Assigning null clears the link, so Save then writes AuftragID 0.
        if (value == null)
          auftragID = 0;
        else
          auftragID = value.ID;
        fertigungsauftrag = value;
      }
    }

    public bool Editiermodus
    {
      get
      {
        if (rowLocker != null)
          return rowLocker.Editiermodus;
        return false;
      }
    }

    public bool IsNew
    {
      get
      {
        return neu;
      }
    }

    public bool Modified
    {
      get
      {
        return geändert;
      }
    }

    public int ID
    {
      get
      {
        return materialentnahmescheinID;
      }
    }

    public string Materialentnahmescheinnummer
    {
      get
      {
        return aMaterialentnahmescheinnummer;
      }
      set
      {
        aMaterialentnahmescheinnummer = value;
      }
    }

    /// <summary>
    /// Locks the row by the current ID, so it may only be called once the ID is known: after Load
    /// or after the insert in Save.
    /// </summary>
    private DataRowLocker CreateDataRowLocker()
    {
      return new DataRowLocker(User.Current, "Materialentnahmeschein", "MaterialentnahmescheinID", ID);
    }

    /// <summary>
    /// An unsaved slip has no row, so deleting it only resets the in-memory state; otherwise the
    /// header row is removed by its ID.
    /// </summary>
    public void Delete()
    {
      if (neu)
      {
        Discard();
      }
      else
      {
        try
        {
          dbConn.DeleteRow("Materialentnahmeschein", "MaterialentnahmescheinID=" + materialentnahmescheinID.ToString());
        }
        catch (Exception ex)
        {
          // The database error is wrapped in a translated ApplicationException carrying the
          // original message.
          throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Materialentnahmescheines:\n{0}", ex.Message));
        }
      }
    }

    /// <summary>
    /// Books every open position out of stock. With AutoEntnahmeBeiBDE the availability check may
    /// ignore the storage place and reservations are recomputed from the open quantity instead of
    /// being reduced by the booked amount.
    /// </summary>
    public void Entnahme(bool AutoEntnahmeBeiBDE)
    {
      // Declared outside the try so the catch can roll back; it stays null if
      // BeginTransaction_OBSOLETE itself throws, hence the null-conditional Rollback below.
      IDbTransaction dbTransaction = null;
      // Collects each distinct article touched, so delivery availability is refreshed once per
      // article after all positions are booked.
      List<Variante> varianteList = new List<Variante>();
      // Used only to pick which detail block the shortage messages show; see the comment in the
      // item loop.
      LagerEinzelobjekt einzigesEinzelobjekt = null;
      try
      {
        dbTransaction = dbConn.BeginTransaction_OBSOLETE();
        foreach (EntnahmeEinlagerungZuo entnahmeEinlagerungZuo in Positionen)
        {
          // Positions already booked, or without a withdrawal proposal, are left untouched, so
          // calling Entnahme again does not book them twice.
          if (!entnahmeEinlagerungZuo.WurdeDurchgeführt && entnahmeEinlagerungZuo.EntnahmeVorschlagID > 0)
          {
            bool kardexGleichtAb = false;
            // When the KardexMöglich setup is complete, reconciles automatically, uses this
            // position's storage place and LagerBuchen is off, the position is skipped here
            // entirely.
            if (MsSQLEinrichtung.KardexMöglich)
            {
              MsSQLEinrichtung msSqlEinrichtung = new MsSQLEinrichtung(User.Current);
              kardexGleichtAb = msSqlEinrichtung.Vollständig;
              kardexGleichtAb = kardexGleichtAb && msSqlEinrichtung.AutomatischerAbgleich;
              kardexGleichtAb = kardexGleichtAb && msSqlEinrichtung.Lagerplatz == entnahmeEinlagerungZuo.Lagerplatz;
              kardexGleichtAb = kardexGleichtAb && !MsSQLEinrichtung.LagerBuchen;
            }
            if (!kardexGleichtAb)
            {
              Entnahmevorschlag entnahmevorschlag = new Entnahmevorschlag(entnahmeEinlagerungZuo.EntnahmeVorschlagID);
              // A zero quantity is skipped without any booking or message.
              if (!(entnahmeEinlagerungZuo.Menge.Wert == Decimal.Zero))
              {
                if (entnahmeEinlagerungZuo.Auftragsposition == null)
                {
                  // Only the direct sub-positions of the main position are searched; a position
                  // that cannot be matched there is skipped.
                  FertigungsauftragPosition fertigungsauftragPosition = FindFap(Fertigungsauftrag.HauptPosition.UnterPositionen, entnahmeEinlagerungZuo.PositionID);
                  if (fertigungsauftragPosition == null)
                    continue;
                  entnahmeEinlagerungZuo.Auftragsposition = fertigungsauftragPosition;
                }
                // Without a material assignment for the position's technology position nothing is
                // booked for this entry.
                MatZuordnungBase matBgPos = entnahmevorschlag.GetMatBgPos(entnahmeEinlagerungZuo.Auftragsposition.TechPosition);
                if (matBgPos != null)
                {
                  // Customer-supplied material may only be booked when the order, or for a
                  // sub-order its root order, has document assignments; otherwise a message is
                  // shown and the position is skipped.
                  if (matBgPos.IsKundenbeistellung && fertigungsauftrag.BelegZuordnungCollection.Count == 0 && (fertigungsauftrag.Art != FertigungsauftragArt.Unterauftrag || fertigungsauftrag.BelegZuordnungCollectionRootauftrag.Count == 0))
                  {
                    VerweisManager.SendMessage(Sprachtools.Translate("Kundenbeistellungen dürfen nur innerhalb eines Kundenauftrags verwendet werden: {0} - {1}", matBgPos.Nummer, matBgPos.Bezeichnung), null, null, null, null, MessageOutput.MessageBox);
                  }
                  else
                  {
                    // Variant articles with stock management take the checked stock path; all
                    // others only raise the order position's actual quantity in the else branch.
                    if (matBgPos.VariantenID > 1 && entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.BasisArtikel.Bestandführung)
                    {
                      int[] kundenIds = null;
                      // For customer-supplied material the availability query is limited to the
                      // order's customers.
                      if (matBgPos.IsKundenbeistellung)
                        kundenIds = fertigungsauftrag.GetKundenIDs();
                      Variante waWiArtikel = entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel;
                      Basisartikel basisArtikel = waWiArtikel.BasisArtikel;
                      decimal auswahlSumme = 0.0M;
                      WertEinheit auswahlMenge = new WertEinheit(Decimal.Zero, basisArtikel.PPSEinheit);
                      // Brings the requested quantity into the PPS unit so the comparisons against
                      // available and selected quantities use one unit.
                      entnahmeEinlagerungZuo.Menge.ConvertTo(basisArtikel.PPSEinheit);
                      bool einzelobjektGewaehlt = false;
                      ZephirDate zephirDate = null;
                      // Sums the quantities of the selected containers and stock items in the
                      // sales unit and records the earliest best-before date among them for the
                      // position.
                      foreach (object einzelobjekt in entnahmeEinlagerungZuo.EntnahmeEinzelobjekte)
                      {
                        if (einzelobjekt is Gebinde)
                        {
                          Gebinde gebinde = (Gebinde) einzelobjekt;
                          auswahlSumme += gebinde.Menge;
                          if (gebinde.LagerEinzelObjekt != null && (zephirDate == null || gebinde.LagerEinzelObjekt.MHD < zephirDate))
                            zephirDate = gebinde.LagerEinzelObjekt.MHD;
                        }
                        else if (einzelobjekt is LagerEinzelobjekt)
                        {
                          LagerEinzelobjekt lagerEinzelobjekt = (LagerEinzelobjekt) einzelobjekt;
                          lagerEinzelobjekt.Refresh();
                          if (zephirDate == null || lagerEinzelobjekt.MHD < zephirDate)
                            zephirDate = lagerEinzelobjekt.MHD;
                          // einzigesEinzelobjekt keeps a stock item only when exactly one was
                          // selected; a second one clears it, so the messages show the position
                          // data instead.
                          if (einzelobjektGewaehlt)
                            einzigesEinzelobjekt = null;
                          else
                          {
                            einzigesEinzelobjekt = lagerEinzelobjekt;
                            einzelobjektGewaehlt = true;
                          }
                          // An item already bound to an order position counts as zero towards the
                          // selection; its in-memory quantity is overwritten with zero.
                          if (lagerEinzelobjekt.FertigungsauftragpositionID != 0)
                            lagerEinzelobjekt.Menge = Decimal.Zero;
                          auswahlSumme += lagerEinzelobjekt.Menge;
                        }
                      }
                      entnahmeEinlagerungZuo.MHD = zephirDate;
                      // The selection total is converted from sales unit to PPS unit and clamped
                      // at zero.
                      auswahlMenge = new WertEinheit(basisArtikel.VkEinheitZuPpsEinheit(auswahlSumme), basisArtikel.PPSEinheit);
                      if (auswahlMenge.Wert < Decimal.Zero)
                        auswahlMenge.Wert = Decimal.Zero;
                      List<Lagerplanung> lagerplanungList = new List<Lagerplanung>();
                      lagerplanungList.Add(new Lagerplanung(entnahmevorschlag.ReservID, true));
                      // Stock available now is queried with this proposal's reservation, priority
                      // 100 and the customer IDs; with AutoEntnahmeBeiBDE and a known storage
                      // strategy no storage place is passed, otherwise the position's place is.
                      decimal verfuegbar = Lagerplanung.VerfügbarerLagerbestandAnDatum(entnahmevorschlag.VarID, AutoEntnahmeBeiBDE && PPSEinrichtung.GetEinrichtung().Lagerhaltungsstrategie != Lagerhaltungsstrategien.Unbekannt ? null : entnahmeEinlagerungZuo.Lagerplatz, dbConn.GetDateTime(), 100, true, lagerplanungList, kundenIds);
                      if (verfuegbar < Decimal.Zero)
                        verfuegbar = 0.0M;
                      Variante variante = Variante.Load(entnahmevorschlag.VarID);
                      // When the proposal's variant is the position's article, the freshly loaded
                      // variant replaces the order position's article object.
                      if (variante.ID > 1 && variante.ID == entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.ID)
                        entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel = variante;
                      WertEinheit verfuegbareMenge = new WertEinheit(variante.BasisArtikel.VkEinheitZuPpsEinheit(verfuegbar), variante.BasisArtikel.PPSEinheit);
                      if (verfuegbareMenge.Wert < Decimal.Zero)
                        verfuegbareMenge.Wert = Decimal.Zero;
                      // The limit is the smaller of the selected item quantity and the available
                      // stock. auswahlBegrenzt is true when the selected items set the limit, meaning an
                      // item quantity has changed.
                      bool auswahlBegrenzt = auswahlMenge < verfuegbareMenge;
                      // Example: selected items total 5 and 8 are available, so the limit is 5 and
                      // auswahlBegrenzt is true; with 10 selected the limit is 8 from stock. Equal
                      // values give auswahlBegrenzt false.
                      WertEinheit grenzMenge = auswahlBegrenzt ? auswahlMenge : verfuegbareMenge;
                      // Only a request above the limit needs a decision; otherwise the full
                      // quantity is booked.
                      if (entnahmeEinlagerungZuo.Menge > grenzMenge)
                      {
                        Form progressbar = null;
                        // Example: request 10 and limit 8 give a shortfall of 2; with a limit of 0
                        // the whole 10 are missing.
                        WertEinheit fehlMenge = grenzMenge.Wert <= Decimal.Zero ? entnahmeEinlagerungZuo.Menge : entnahmeEinlagerungZuo.Menge - grenzMenge;
                        // Without negative stock the position is either cut to the limit or
                        // dropped; the warning branch below lets the user keep the full quantity.
                        if (!variante.BasisArtikel.NegativbestandZulassen)
                        {
                          // Nothing is available: the message names a locked warehouse, a changed
                          // stock item or a plain shortage, then the position is deleted and
                          // skipped.
                          if (grenzMenge.Wert <= Decimal.Zero)
                          {
                            if (entnahmeEinlagerungZuo.Lagerplatz != null && entnahmeEinlagerungZuo.Lagerplatz.Lager.Lagersperre)
                              VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Entnahme von {0} ist nicht möglich, weil das Lager {1} gesperrt ist.", matBgPos.Bezeichnung, entnahmeEinlagerungZuo.LagerPlatzBezeichnungKomplett), Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else if (auswahlBegrenzt)
                            {
                              StringBuilder stringBuilder = new StringBuilder();
                              stringBuilder.AppendLine(Sprachtools.Translate("Eine Lagerobjektmenge für {0} hat sich geändert und es würde mit dieser Entnahme eine negative Menge entstehen.", matBgPos.Bezeichnung));
                              stringBuilder.AppendLine(Sprachtools.Translate("Die Entnahme wird für dieses Lagerobjekt nicht durchgeführt.", new object[0]));
                              stringBuilder.AppendLine(Sprachtools.Translate("Bitte prüfen Sie diesen Zusammenhang und führen Sie eventuell eine weitere Materialentnahme durch.", new object[0]));
                              stringBuilder.AppendLine(Sprachtools.Translate("Objektdaten:", new object[0]));
                              stringBuilder.AppendLine();
                              // With exactly one selected stock item its own data is shown,
                              // otherwise the data stored on the position.
                              stringBuilder.Append(einzigesEinzelobjekt != null ? this.GetLagereinzelobjektInformation(einzigesEinzelobjekt) : this.GetEntnahmeZuordnungInformation(entnahmeEinlagerungZuo));
                              stringBuilder.AppendLine();
                              stringBuilder.AppendLine(Sprachtools.Translate("Entnahmemenge:    {0}", entnahmeEinlagerungZuo.Menge.ToString()));
                              stringBuilder.AppendLine(Sprachtools.Translate("Verfügbare Menge: {0}", grenzMenge.ToString()));
                              VerweisManager.SendMessage_OBSOLETE(stringBuilder.ToString(), Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                              VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Entnahme von {0} würde einen negativen Lagerbestand erzeugen!\nBitte überprüfen sie die eingetragenen Mengen.\nDie Entnahme wird abgebrochen.", matBgPos.Bezeichnung), Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            entnahmeEinlagerungZuo.Delete();
                            // The progress bar was not suspended in this branch, so null is passed
                            // back.
                            VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(progressbar);
                            continue;
                          }
                          // The progress bar is suspended so the question dialog can be shown on
                          // top.
                          progressbar = VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                          StringBuilder frage = new StringBuilder();
                          if (auswahlBegrenzt)
                          {
                            frage.AppendLine(Sprachtools.Translate("Eine Lagerobjektmenge für {0} hat sich geändert und es würde mit dieser Entnahme eine negative Menge entstehen.", matBgPos.Bezeichnung));
                            frage.AppendLine(Sprachtools.Translate("Objektdaten:", new object[0]));
                            frage.AppendLine();
                            frage.Append(einzigesEinzelobjekt != null ? this.GetLagereinzelobjektInformation(einzigesEinzelobjekt) : this.GetEntnahmeZuordnungInformation(entnahmeEinlagerungZuo));
                            frage.AppendLine();
                            frage.AppendLine(Sprachtools.Translate("Entnahmemenge:    {0}", entnahmeEinlagerungZuo.Menge.ToString()));
                            frage.AppendLine(Sprachtools.Translate("Verfügbare Menge: {0}", grenzMenge.ToString()));
                            frage.AppendLine();
                          }
                          else
                          {
                            frage.AppendLine(Sprachtools.Translate("Die Entnahme von {0} würde einen negativen Lagerbestand erzeugen.", matBgPos.Bezeichnung));
                          }
                          frage.AppendLine(Sprachtools.Translate("Soll stattdessen nur die verfügbare Menge ({0} statt {1}) entnommen werden?", grenzMenge.ToString("n4"), entnahmeEinlagerungZuo.Menge.ToString("n4")));
                          // Yes cuts the position to the limit, No deletes it and moves on, Cancel
                          // throws and thereby rolls back the whole transaction.
                          DialogResult dialogResult = VerweisManager.SendMessage_OBSOLETE(frage.ToString(), Sprachtools.S_Achtung, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                          if (dialogResult == DialogResult.No)
                          {
                            entnahmeEinlagerungZuo.Delete();
                            VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(progressbar);
                            continue;
                          }
                          if (dialogResult == DialogResult.Cancel)
                            throw new ApplicationException(Sprachtools.Translate("Abbruch durch Benutzer", new object[0]));
                          entnahmeEinlagerungZuo.Menge = grenzMenge;
                        }
                        else if (variante.BasisArtikel.Negativbestandwarnung)
                        {
                          progressbar = VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                          StringBuilder stringBuilder = new StringBuilder();
                          if (auswahlBegrenzt)
                          {
                            stringBuilder.AppendLine(Sprachtools.Translate("Eine Lagerobjektmenge für {0} hat sich geändert und es würde mit dieser Entnahme eine negative Menge entstehen.", matBgPos.Bezeichnung));
                            stringBuilder.AppendLine(Sprachtools.Translate("Objektdaten:", new object[0]));
                            stringBuilder.AppendLine();
                            stringBuilder.Append(einzigesEinzelobjekt != null ? this.GetLagereinzelobjektInformation(einzigesEinzelobjekt) : this.GetEntnahmeZuordnungInformation(entnahmeEinlagerungZuo));
                            stringBuilder.AppendLine();
                            stringBuilder.AppendLine(Sprachtools.Translate("Entnahmemenge:    {0}", entnahmeEinlagerungZuo.Menge.ToString()));
                            stringBuilder.AppendLine(Sprachtools.Translate("Verfügbare Menge: {0}", grenzMenge.ToString()));
                            stringBuilder.AppendLine();
                          }
                          else
                          {
                            stringBuilder.AppendLine(Sprachtools.Translate("Für das Material '{0}' steht im Lager '{1}' nicht die komplette Menge bereit.", variante.Bezeichnung, entnahmeEinlagerungZuo.LagerPlatzBezeichnungKomplett));
                            stringBuilder.AppendLine(Sprachtools.Translate("Der Lagerbestand würde negativ werden.", new object[0]));
                            stringBuilder.AppendLine();
                          }
                          stringBuilder.AppendLine(Sprachtools.Translate("Soll die fehlende Menge {0} trotzdem aus dem Lager entnommen werden?", fehlMenge.ToString("n4")));
                          DialogResult dialogResult = VerweisManager.SendMessage_OBSOLETE(stringBuilder.ToString(), Sprachtools.S_Achtung, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                          if (dialogResult == DialogResult.No)
                            entnahmeEinlagerungZuo.Menge = grenzMenge;
                          if (dialogResult == DialogResult.Cancel)
                            throw new ApplicationException(Sprachtools.Translate("Abbruch durch Benutzer", new object[0]));
                        }
                      }
                      // For articles without container management each selected entry is booked as
                      // a stock item; the cast in the foreach requires every entry to be a
                      // LagerEinzelobjekt.
                      if (!waWiArtikel.Gebindeverwaltung)
                      {
                        foreach (LagerEinzelobjekt einzelEntnahmeEinzelobjekte in entnahmeEinlagerungZuo.EntnahmeEinzelobjekte)
                          LagereinzelobjektEntnehmen(einzelEntnahmeEinzelobjekte, entnahmeEinlagerungZuo);
                      }
                      if (!varianteList.Contains(waWiArtikel))
                        varianteList.Add(waWiArtikel);
                      // Reservations either follow the remaining open quantity or are reduced by
                      // the booked amount. Example: a reservation of 10 and a withdrawal worth 4
                      // in sales units leave 6.
                      if (AutoEntnahmeBeiBDE)
                        ReservierungenAngleichenBeiBDE(entnahmeEinlagerungZuo, waWiArtikel);
                      else
                      {
                        Lagerplanung lagerplanung = new Lagerplanung(entnahmevorschlag.ReservID, true);
                        if (lagerplanung.Menge > Decimal.Zero)
                        {
                          // The booked quantity is taken in PPS unit and converted to the sales
                          // unit, matching the unit of the reservation's Menge.
                          lagerplanung.Menge -= variante.BasisArtikel.PpsEinheitZuVkEinheit(entnahmeEinlagerungZuo.Menge.Convert(variante.BasisArtikel.PPSEinheit).Wert);
                          lagerplanung.Save();
                        }
                      }
                    }
                    else
                    {
                      // Without stock booking only the actual quantity grows and the position is
                      // marked done with the current database time and user, so later runs skip
                      // it.
                      entnahmeEinlagerungZuo.Auftragsposition.IstMenge += entnahmeEinlagerungZuo.Menge;
                      entnahmeEinlagerungZuo.Auftragsposition.SaveMengen();
                      entnahmeEinlagerungZuo.IstEntnahme = true;
                      entnahmeEinlagerungZuo.WurdeDurchgeführt = true;
                      entnahmeEinlagerungZuo.Eintrag = new ZephirDate(DbConnection.Current.GetDateTime());
                      entnahmeEinlagerungZuo.Bearbeiter = (User.Current).ToString();

                      entnahmeEinlagerungZuo.Save();
                      if (!varianteList.Contains(entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel))
                        varianteList.Add(entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel);
                      // Reservations are adjusted here only when an article exists and it is not
                      // stock-managed.
                      if (entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel != null && !entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.BasisArtikel.Bestandführung)
                      {
                        if (AutoEntnahmeBeiBDE)
                          ReservierungenAngleichenBeiBDE(entnahmeEinlagerungZuo, entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel);
                        else
                        {
                          Lagerplanung lagerplanung = new Lagerplanung(entnahmevorschlag.ReservID, true);
                          if (lagerplanung.Menge > Decimal.Zero)
                          {
                            lagerplanung.Menge -= entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.BasisArtikel.PpsEinheitZuVkEinheit(entnahmeEinlagerungZuo.Menge.Convert(entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.BasisArtikel.PPSEinheit).Wert);
                            lagerplanung.Save();
                          }
                        }
                      }
                    }
                    // The material assignment gets the order position's total withdrawn quantity,
                    // not just this booking; MaterialPosition entries are persisted through
                    // Update.
                    matBgPos.EntnommeneMenge = entnahmeEinlagerungZuo.Auftragsposition.Entnahme;
                    if (matBgPos is MaterialPosition)
                      ((MaterialPosition) matBgPos).Update();
                  }
                }
              }
            }
          }
        }
        // Runs inside the transaction, after all positions, so availability reflects every booking
        // of this call.
        foreach (Variante artikel in varianteList)
          WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.UpdateBelegeLieferbarkeit(artikel);
        dbTransaction.Commit();
      }
      catch
      {
        // Rethrowing keeps the original exception; the finally block still reloads the positions.
        dbTransaction?.Rollback();
        throw;
      }
      finally
      {
        // Reloads the positions from the database in every outcome, so in-memory changes from a
        // rolled-back run do not linger.
        Discard();
      }
    }

    /// <summary>
    /// Linear search of a single list level; the first position with the ID is returned, null when
    /// none matches.
    /// </summary>
    private FertigungsauftragPosition FindFap(
      List<FertigungsauftragPosition> Positionen,
      int Posid)
    {
      foreach (FertigungsauftragPosition position in Positionen)
      {
        if (position.ID == Posid)
          return position;
      }
      return null;
    }

    /// <summary>
    /// Builds the detail block for shortage messages from the data stored on the position; only the
    /// name is always present, every other line appears only when its value is set.
    /// </summary>
    private StringBuilder GetEntnahmeZuordnungInformation(
      EntnahmeEinlagerungZuo ZUO)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(Sprachtools.Translate(" • Bezeichnung: {0}", ZUO.Bezeichnung));
      if (!string.IsNullOrEmpty(ZUO.Serial))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Seriennummer: {0}", ZUO.Serial));
      if (!string.IsNullOrEmpty(ZUO.Charge))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Charge: {0}", ZUO.Charge));
      if (!string.IsNullOrEmpty(ZUO.Zeichnungsnummer))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Zeichnungsnummer: {0}", ZUO.Zeichnungsnummer));
      if (!string.IsNullOrEmpty(ZUO.Version))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Version: {0}", ZUO.Version));
      // The line is triggered by the place name but prints number and name together.
      if (!string.IsNullOrEmpty(ZUO.LagerPlatzBezeichnungKomplett))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Lagerplatz: {0} - {1}", ZUO.LagerPlatzNummerKomplett, ZUO.LagerPlatzBezeichnungKomplett));
      if (ZUO.Hersteller != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Hersteller: {0}", ZUO.Hersteller.Firmenname));
      if (ZUO.HerstellungsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Herstellungsdatum: {0}", ZUO.HerstellungsDatum.Datum.ToShortDateString()));
      if (ZUO.MHD != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Mindesthaltbarkeitsdatum: {0}", ZUO.MHD.Datum.ToShortDateString()));
      if (ZUO.Lieferant != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Lieferant: {0}", ZUO.Lieferant.Firmenname));
      if (ZUO.EinkaufsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Einkaufsdatum: {0}", ZUO.EinkaufsDatum.Datum.ToShortDateString()));
      if (ZUO.VerfallsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Verfallsdatum: {0}", ZUO.VerfallsDatum.Datum.ToShortDateString()));
      // A purchase price of zero is omitted; otherwise it is formatted with the configured number
      // of decimal places for unit prices.
      if (ZUO.EKP != 0.0M)
        stringBuilder.AppendLine(Sprachtools.Translate(" • EKP: {0}", Format.Einzelpreis(ZUO.EKP, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS)));
      return stringBuilder;
    }

    /// <summary>
    /// Same layout as GetEntnahmeZuordnungInformation, but taken from a stock item, whose
    /// manufacturer and supplier are plain names rather than business partners.
    /// </summary>
    private StringBuilder GetLagereinzelobjektInformation(
      LagerEinzelobjekt LEO)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(Sprachtools.Translate(" • Bezeichnung: {0}", LEO.Bezeichnung));
      if (!string.IsNullOrEmpty(LEO.Serial))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Seriennummer: {0}", LEO.Serial));
      if (!string.IsNullOrEmpty(LEO.Charge))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Charge: {0}", LEO.Charge));
      if (!string.IsNullOrEmpty(LEO.Zeichnungsnummer))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Zeichnungsnummer: {0}", LEO.Zeichnungsnummer));
      if (!string.IsNullOrEmpty(LEO.Version))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Version: {0}", LEO.Version));
      if (!string.IsNullOrEmpty(LEO.GetLagerNummer()))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Lagerplatz: {0} - {1}", LEO.GetLagerNummer(), LEO.GetLager()));
      if (!string.IsNullOrEmpty(LEO.HerstellerBezeichnung))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Hersteller: {0}", LEO.HerstellerBezeichnung));
      if (LEO.HerstellungsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Herstellungsdatum: {0}", LEO.HerstellungsDatum.Datum.ToShortDateString()));
      if (LEO.MHD != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Mindesthaltbarkeitsdatum: {0}", LEO.MHD.Datum.ToShortDateString()));
      if (!string.IsNullOrEmpty(LEO.LieferantenBezeichnung))
        stringBuilder.AppendLine(Sprachtools.Translate(" • Lieferant: {0}", LEO.LieferantenBezeichnung));
      if (LEO.EinkaufsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Einkaufsdatum: {0}", LEO.EinkaufsDatum.Datum.ToShortDateString()));
      if (LEO.VerfallsDatum != null)
        stringBuilder.AppendLine(Sprachtools.Translate(" • Verfallsdatum: {0}", LEO.VerfallsDatum.Datum.ToShortDateString()));
      if (LEO.EKP != 0.0M)
        stringBuilder.AppendLine(Sprachtools.Translate(" • EKP: {0}", Format.Einzelpreis(LEO.EKP, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS)));
      return stringBuilder;
    }

    /// <summary>
    /// Adds withdrawal or return positions for one order position to this slip; nothing is saved
    /// here. The parameter auftragID and the local fertigungsauftrag hide the fields of the same
    /// name, and the order is always loaded anew.
    /// </summary>
    public void GenerateEntnahmeEinlagerungZuordnung(
      int lagerplatzid,
      int auftragID,
      int fapID,
      decimal menge,
      bool istEntnahme)
    {
      Fertigungsauftrag fertigungsauftrag = new Fertigungsauftrag(auftragID, true);
      FertigungsauftragPosition position = fertigungsauftrag.GetPosition(fapID);
      // The requested quantity starts in the order position's current unit.
      WertEinheit restMenge = new WertEinheit(menge, position.SollGesamtmenge.AktEinheit);
      List<EntnahmeEinlagerungZuo> entnahmeEinlagerungZuoList = new List<EntnahmeEinlagerungZuo>();
      Basisartikel basisArtikel = position.WaWiArtikel.BasisArtikel;
      PPSEinrichtung einrichtung = PPSEinrichtung.GetEinrichtung();
      EntnahmevorschlagCollection entnahmevorschlagCollection = EntnahmevorschlagCollection.Load(position.TechPosMatzuordnung);
      // Without a proposal one is generated once and reloaded; if there is still none, an
      // exception stops the method.
      if (entnahmevorschlagCollection.Count == 0)
      {
        fertigungsauftrag.DispositionManager.EntnahmevorschlagGenerieren(position, true, false);
        entnahmevorschlagCollection = EntnahmevorschlagCollection.Load(position.TechPosMatzuordnung);
      }
      if (entnahmevorschlagCollection.Count == 0)
        throw new Exception(Sprachtools.Translate("Es existiert kein gültiger Entnahmevorschlag.", new object[0]));
      // The proposal for the requested storage place is used, falling back to the first one;
      // lagerplatzid 0 then takes that proposal's place.
      Entnahmevorschlag entnahmevorschlag = entnahmevorschlagCollection[0];
      foreach (Entnahmevorschlag entnahmevorschlag2 in entnahmevorschlagCollection)
      {
        if (entnahmevorschlag2.LagerPlatzID == lagerplatzid)
        {
          entnahmevorschlag = entnahmevorschlag2;
          break;
        }
      }
      entnahmevorschlag.ZuEntnehmendeMenge = restMenge;
      if (lagerplatzid == 0)
        lagerplatzid = entnahmevorschlag.LagerPlatzID;
      if (istEntnahme)
      {
        // With negative stock allowed the items are used in the order returned by the storage
        // strategy, and any remainder lands on the last item.
        if (basisArtikel.NegativbestandZulassen)
        {
          LEOList lagereinzelobjekte = LagerEinzelobjekt.GetLagereinzelobjekte(position.WaWiArtikel.ID, LagerManager.GetLagerPlatz(lagerplatzid), LEOTyp.Lagerplatzgebunden, einrichtung.Lagerhaltungsstrategie);
          entnahmevorschlag.ZuEntnehmendeMenge.ConvertTo(basisArtikel.PPSEinheit);
          if (lagereinzelobjekte.Count != 0)
          {
            for (int index = 0; index <= lagereinzelobjekte.Count - 1; ++index)
            {
              if (entnahmevorschlag.ZuEntnehmendeMenge.Wert <= Decimal.Zero)
                break;
              LagerEinzelobjekt lagerEinzelobjekt = lagereinzelobjekte[index];
              ArrayList arrayList = new ArrayList();
              arrayList.Add(lagerEinzelobjekt);
              WertEinheit wertEinheit = new WertEinheit(basisArtikel.VkEinheitZuPpsEinheit(lagerEinzelobjekt.Menge), basisArtikel.PPSEinheit);
              if (!(wertEinheit.Wert <= Decimal.Zero))
              {
                WertEinheit entnahmeMenge = null;
                // Example: needing 10 from items holding 4, 3 and 2 yields 4, 3 and then 3 on the
                // last item although it holds only 2. A last item with no stock is skipped and
                // gets nothing.
                if (index == lagereinzelobjekte.Count - 1)
                  entnahmeMenge = new WertEinheit(entnahmevorschlag.ZuEntnehmendeMenge);
                else if (wertEinheit >= entnahmevorschlag.ZuEntnehmendeMenge)
                {
                  entnahmeMenge = new WertEinheit(entnahmevorschlag.ZuEntnehmendeMenge);
                  entnahmevorschlag.ZuEntnehmendeMenge.Wert = Decimal.Zero;
                }
                else
                {
                  entnahmeMenge = wertEinheit;
                  entnahmevorschlag.ZuEntnehmendeMenge -= wertEinheit;
                }
                EntnahmeEinlagerungZuo entnahmeEinlagerungZuo = new EntnahmeEinlagerungZuo(position, auftragID, LagerManager.GetLagerPlatz(lagerplatzid).ID, entnahmeMenge);
                entnahmeEinlagerungZuo.EntnahmeEinzelobjekte = arrayList;
                entnahmeEinlagerungZuo.IstEntnahme = istEntnahme;
                entnahmeEinlagerungZuoList.Add(entnahmeEinlagerungZuo);
              }
            }
          }
          else
          {
            // No stock item exists at the place, so an empty one is created and saved immediately,
            // giving the whole quantity an item to book against.
            LagerEinzelobjekt lagerEinzelobjekt = new LagerEinzelobjekt(position.WaWiArtikel.ID, lagerplatzid);
            lagerEinzelobjekt.SetIsNew = true;
            lagerEinzelobjekt.Bezeichnung = position.WaWiArtikel.Bezeichnung;
            lagerEinzelobjekt.EKFaktorID = basisArtikel.EKFaktorID;
            lagerEinzelobjekt.SetNullMengeSperrFlag(true);
            lagerEinzelobjekt.Menge = Decimal.Zero;
            lagerEinzelobjekt.DB = dbConn;
            lagerEinzelobjekt.Save();
            ArrayList arrayList = new ArrayList();
            arrayList.Add(lagerEinzelobjekt);
            EntnahmeEinlagerungZuo entnahmeEinlagerungZuo = new EntnahmeEinlagerungZuo(position, auftragID, LagerManager.GetLagerPlatz(lagerplatzid).ID, entnahmevorschlag.ZuEntnehmendeMenge);
            entnahmeEinlagerungZuo.EntnahmeEinzelobjekte = arrayList;
            entnahmeEinlagerungZuo.IstEntnahme = istEntnahme;
            entnahmeEinlagerungZuoList.Add(entnahmeEinlagerungZuo);
          }
        }
        else
        {
          // Without negative stock each item gives at most its own quantity. Example: needing 10
          // from items holding 4 and 3 yields 4 and 3, and the missing 3 get no position.
          LEOList lagereinzelobjekte = LagerEinzelobjekt.GetLagereinzelobjekte(position.WaWiArtikel.ID, LagerManager.GetLagerPlatz(lagerplatzid), LEOTyp.Lagerplatzgebunden, einrichtung.Lagerhaltungsstrategie);
          entnahmevorschlag.ZuEntnehmendeMenge.ConvertTo(basisArtikel.PPSEinheit);
          foreach (LagerEinzelobjekt lagerEinzelobjekt in lagereinzelobjekte)
          {
            if (entnahmevorschlag.ZuEntnehmendeMenge.Wert <= Decimal.Zero)
              break;
            ArrayList arrayList = new ArrayList();
            arrayList.Add(lagerEinzelobjekt);
            WertEinheit wertEinheit = new WertEinheit(basisArtikel.VkEinheitZuPpsEinheit(lagerEinzelobjekt.Menge), basisArtikel.PPSEinheit);
            if (!(wertEinheit.Wert <= Decimal.Zero))
            {
              WertEinheit entnahmeMenge;
              if (wertEinheit >= entnahmevorschlag.ZuEntnehmendeMenge)
              {
                entnahmeMenge = new WertEinheit(entnahmevorschlag.ZuEntnehmendeMenge);
                entnahmevorschlag.ZuEntnehmendeMenge.Wert = Decimal.Zero;
              }
              else
              {
                entnahmeMenge = wertEinheit;
                entnahmevorschlag.ZuEntnehmendeMenge -= wertEinheit;
              }
              EntnahmeEinlagerungZuo entnahmeEinlagerungZuo = new EntnahmeEinlagerungZuo(position, auftragID, LagerManager.GetLagerPlatz(lagerplatzid).ID, entnahmeMenge);
              entnahmeEinlagerungZuo.EntnahmeEinzelobjekte = arrayList;
              entnahmeEinlagerungZuo.IstEntnahme = istEntnahme;
              entnahmeEinlagerungZuoList.Add(entnahmeEinlagerungZuo);
            }
          }
        }
      }
      else
      {
        LEOList leoList = new LEOList();
        foreach (object einEinzelobjekt in position.LagerEinzelObjekte)
        {
          if (einEinzelobjekt is LagerEinzelobjekt)
            leoList.Add((LagerEinzelobjekt) einEinzelobjekt);
        }
        foreach (LagerEinzelobjekt lagerEinzelobjekt in leoList)
        {
          if (restMenge.Wert == Decimal.Zero)
            break;
          ArrayList arrayList = new ArrayList();
          // Return positions use the passed storage place directly and start at zero in the PPS
          // unit before the item's share is added.
          EntnahmeEinlagerungZuo entnahmeEinlagerungZuo = new EntnahmeEinlagerungZuo(position, auftragID, lagerplatzid, new WertEinheit(Decimal.Zero, basisArtikel.PPSEinheit));
          entnahmeEinlagerungZuo.IstEntnahme = istEntnahme;
          WertEinheit wertEinheit = new WertEinheit(basisArtikel.VkEinheitZuPpsEinheit(lagerEinzelobjekt.Menge), basisArtikel.PPSEinheit);
          if (restMenge > wertEinheit)
          {
            entnahmeEinlagerungZuo.Menge += wertEinheit;
            restMenge -= wertEinheit;
          }
          else
          {
            entnahmeEinlagerungZuo.Menge = new WertEinheit(restMenge);
            restMenge.Wert = Decimal.Zero;
          }
          arrayList.Add(lagerEinzelobjekt);
          entnahmeEinlagerungZuo.EntnahmeEinzelobjekte = arrayList;
          entnahmeEinlagerungZuoList.Add(entnahmeEinlagerungZuo);
        }
      }
      // Every generated position is linked to this slip, the order position and the single chosen
      // proposal.
      foreach (EntnahmeEinlagerungZuo entnahmeEinlagerungZuo in entnahmeEinlagerungZuoList)
      {
        entnahmeEinlagerungZuo.Materialschein = this;
        entnahmeEinlagerungZuo.Bezeichnung = position.Bezeichnung;
        entnahmeEinlagerungZuo.Positionsnummer = position.PositionsNummer;
        entnahmeEinlagerungZuo.Auftragsposition = position;
        entnahmeEinlagerungZuo.EntnahmeVorschlagID = entnahmevorschlag.ID;
        this.Positionen.Add(entnahmeEinlagerungZuo);
      }
    }

    /// <summary>
    /// Returns null without a current connection or user, returns the first existing slip of the
    /// order, or else creates one and saves it at once.
    /// </summary>
    public static Materialentnahmeschein GenerateMaterialEntnahmescheinFürAuftragID(
      int auftragID)
    {
      Materialentnahmeschein entnahmeschein = null;
      if (DbConnection.Current == null || User.Current == null)
        return entnahmeschein;
      using (IDataReaderEx readerEx = DbConnection.Current.getResultReaderEx("SELECT MaterialentnahmescheinID FROM Materialentnahmeschein WHERE AuftragID = " + auftragID))
      {
        if (readerEx.Read())
          return new Materialentnahmeschein(readerEx.GetInt32("MaterialentnahmescheinID"));
      }
      Fertigungsauftrag fertigungsauftrag = new Fertigungsauftrag(auftragID, true);
      entnahmeschein = new Materialentnahmeschein();
      entnahmeschein.Fertigungsauftrag = fertigungsauftrag;
      entnahmeschein.Save();
      return entnahmeschein;
    }

    /// <summary>
    /// Loads all reservations of an article for one order position and returns the sum of their
    /// quantities through the out parameter.
    /// </summary>
    private List<Lagerplanung> GetReservierungen(
      int ArtikelID,
      int FapID,
      out decimal ReservierteMengeVKEinheit)
    {
      ReservierteMengeVKEinheit = 0.0M;
      List<Lagerplanung> list = Lagerplanung.LoadLagerplanungen(ArtikelID, FapID);
      foreach (Lagerplanung lagerplanung in list)
        ReservierteMengeVKEinheit += lagerplanung.Menge;
      return list;
    }

    private List<BelegZuordnung> KundenUnterauftrag(
      Fertigungsauftrag FAAuftrag)
    {
      if (FAAuftrag.ParentFaID != 0)
        return this.KundenUnterauftrag(new Fertigungsauftrag(Fertigungsauftrag.LoadAbsoluteRootID(FAAuftrag.ParentFaID), true));
      if (FAAuftrag.Art != FertigungsauftragArt.Kundenauftrag)
      {
        VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Dieser Fertigungsauftrag ist Unterauftrag eines Lagerauftrags.\r\nKundenbeistellungen können darin nicht verwendet werden, da diese immer einen speziellen Kunden zugeordnet sind.", new object[0]), Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return null;
      }
      return FAAuftrag.BelegZuordnungCollection;
    }

    /// <summary>
    /// Books one stock item out for a position; items already bound to an order position are left
    /// as they are.
    /// </summary>
    private void LagereinzelobjektEntnehmen(
      LagerEinzelobjekt LEO,
      EntnahmeEinlagerungZuo ZUO)
    {
      if (LEO.FertigungsauftragpositionID != 0)
        return;
      // The default place of the supplier consignment warehouse decides whether a consumption
      // record is created.
      LagerPlatz lagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
      // For all articles except those managed as LagerPlusVerkauf, the item is split: a new item
      // built from it carries the booked quantity and is bound to the order position.
      if (ZUO.Auftragsposition.WaWiArtikel.BasisArtikel.SerienNrVerw != SerienNrVerw.LagerPlusVerkauf)
      {
        Basisartikel basisArtikel = ZUO.Auftragsposition.WaWiArtikel.BasisArtikel;
        ZUO.Menge.ConvertTo(basisArtikel.PPSEinheit);
        LagerEinzelobjekt lagerEinzelobjekt = new LagerEinzelobjekt(LEO);
        lagerEinzelobjekt.FertigungsauftragpositionID = ZUO.Auftragsposition.ID;
        lagerEinzelobjekt.Menge = basisArtikel.PpsEinheitZuVkEinheit(ZUO.Menge.Wert);
        lagerEinzelobjekt.Save();
        // Example: an item of 10 in sales units and a booking worth 4 leave 6 on the original and
        // 4 on the bound item.
        LEO.Menge -= lagerEinzelobjekt.Menge;
        // An emptied original on the consignment place is bound to the position as well.
        if (LEO.Menge == Decimal.Zero && lagerEinzelobjekt.LagerplatzID == lagerPlatz.ID)
          LEO.FertigungsauftragpositionID = ZUO.Auftragsposition.ID;
        LEO.Save();
        if (lagerEinzelobjekt.LagerplatzID == lagerPlatz.ID)
          new Verbrauchsobjekte(lagerEinzelobjekt, null, false, false);
        WertEinheit menge = new WertEinheit(ZUO.Menge.Wert, ZUO.Auftragsposition.WaWiArtikel.BasisArtikel.PPSEinheit);
        // The order position records the withdrawal with both the bound item and the source item.
        ZUO.Auftragsposition.Lagerentnahme(menge, lagerEinzelobjekt, LEO, this, ZUO.EntnahmeVorschlagID, LEOTyp.Auftragsgebunden);
        ZUO.Auftragsposition.SaveMengen();
      }
      else
      {
        // For LagerPlusVerkauf articles the whole item is bound without splitting, and the
        // withdrawal uses its full quantity.
        LEO.FertigungsauftragpositionID = ZUO.Auftragsposition.ID;
        LEO.Save();
        if (LEO.LagerplatzID == lagerPlatz.ID)
          new Verbrauchsobjekte(LEO, null, false, false);
        WertEinheit menge = new WertEinheit(ZUO.Auftragsposition.WaWiArtikel.BasisArtikel.VkEinheitZuPpsEinheit(LEO.Menge), ZUO.Auftragsposition.WaWiArtikel.BasisArtikel.PPSEinheit);
        ZUO.Auftragsposition.Lagerentnahme(menge, LEO, null, this, ZUO.EntnahmeVorschlagID, LEOTyp.Auftragsgebunden);
        ZUO.Auftragsposition.SaveMengen();
      }
    }

    /// <summary>
    /// Reverses LagereinzelobjektEntnehmen for one bound item: the quantity goes back to a free
    /// item with the same attributes at the position's storage place.
    /// </summary>
    private void LagereinzelobjektZurückgeben(
      LagerEinzelobjekt RückgabeLEO,
      EntnahmeEinlagerungZuo ZUO)
    {
      LagerPlatz lagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
      if (ZUO.Auftragsposition.WaWiArtikel.BasisArtikel.SerienNrVerw != SerienNrVerw.LagerPlusVerkauf)
      {
        Basisartikel basisArtikel = ZUO.Auftragsposition.WaWiArtikel.BasisArtikel;
        ZUO.Menge.ConvertTo(basisArtikel.PPSEinheit);
        decimal vkEinheit = basisArtikel.PpsEinheitZuVkEinheit(ZUO.Menge.Wert);
        // Matching uses serial, batch, drawing number, version, dates, purchase price, the
        // supplying or consignment customer and best-before date; the first hit receives the
        // quantity.
        LEOList leoList = LagerEinzelobjekt.Suchen(ZUO.Auftragsposition.WaWiArtikel, RückgabeLEO.Serial, RückgabeLEO.Charge, RückgabeLEO.Zeichnungsnummer, RückgabeLEO.Version, ZUO.Lagerplatz, RückgabeLEO.EinkaufsDatum, RückgabeLEO.HerstellungsDatum, RückgabeLEO.VerfallsDatum, RückgabeLEO.EKP, 0.0M, LEOTyp.Lagerplatzgebunden, RückgabeLEO.BeistellKunde != null ? RückgabeLEO.BeistellKunde : RückgabeLEO.Verkaufskonsignationskunde, RückgabeLEO.MHD);
        LagerEinzelobjekt lagerEinzelobjekt;
        if (leoList.Count > 0)
        {
          lagerEinzelobjekt = leoList[0];
        }
        else
        {
          // Without a match a new item is built from the returned one, moved to the position's
          // place and started at zero.
          lagerEinzelobjekt = new LagerEinzelobjekt(RückgabeLEO);
          lagerEinzelobjekt.Set_LagerplatzID(ZUO.LagerplatzID);
          lagerEinzelobjekt.Menge = Decimal.Zero;
        }
        lagerEinzelobjekt.FertigungsauftragpositionID = 0;
        lagerEinzelobjekt.Menge += vkEinheit;
        lagerEinzelobjekt.Save();
        // Example: returning 4 from a bound item holding 4 adds 4 to the free item and deletes the
        // bound one; returning 3 leaves 1 on it.
        RückgabeLEO.Menge -= vkEinheit;
        if (RückgabeLEO.Menge == Decimal.Zero)
          RückgabeLEO.Delete();
        else
          RückgabeLEO.Save();
        // On the consignment place the consumption record follows the bound item's remaining
        // quantity and is deleted at zero.
        if (RückgabeLEO.LagerplatzID == lagerPlatz.ID)
        {
          Verbrauchsobjekte verbrauchsobjekte = new Verbrauchsobjekte(RückgabeLEO.EinkaufsBelegID, RückgabeLEO.EinkaufpositionID);
          verbrauchsobjekte.Menge = RückgabeLEO.Menge;
          if (verbrauchsobjekte.Menge == Decimal.Zero)
            verbrauchsobjekte.löschen();
          else
            verbrauchsobjekte.aktualisierenMenge(verbrauchsobjekte.Menge);
        }
        ZUO.Auftragsposition.NummerobjektEinlagern(lagerEinzelobjekt, vkEinheit);
        ZUO.Auftragsposition.SaveMengen();
      }
      else
      {
        // LagerPlusVerkauf items are unbound as a whole and stored back through
        // NummerobjektEinlagern.
        if (RückgabeLEO.LagerplatzID == lagerPlatz.ID)
        {
          Verbrauchsobjekte verbrauchsobjekte = new Verbrauchsobjekte(RückgabeLEO.EinkaufsBelegID, RückgabeLEO.EinkaufpositionID);
          verbrauchsobjekte.Menge = RückgabeLEO.Menge;
          if (verbrauchsobjekte.Menge == Decimal.Zero)
            verbrauchsobjekte.löschen();
          else
            verbrauchsobjekte.aktualisierenMenge(verbrauchsobjekte.Menge);
        }
        RückgabeLEO.FertigungsauftragpositionID = 0;
        RückgabeLEO.Save();
        ZUO.Auftragsposition.NummerobjektEinlagern(RückgabeLEO);
        ZUO.Auftragsposition.SaveMengen();
      }
    }

    /// <summary>
    /// Releases this slip's row lock, then the order's lock unless the order is open in its own
    /// edit form.
    /// </summary>
    public void LeaveEditmode()
    {
      if (rowLocker != null)
        rowLocker.LeaveEditmode();
      if (Fertigungsauftrag == null || Fertigungsauftrag.InEditFormGeladen)
        return;
      Fertigungsauftrag.LeaveEditmode();
    }

    private void Load()
    {
      // The inner join with fertigungsauftrag means that without a matching order row no header
      // fields are read and they keep their defaults.
      string sql = "SELECT ms.AuftragID,ms.aMaterialentnahmescheinnummer,ms.dateAngelegt,ms.Bearbeiter,f.aAuftragnummer FROM materialentnahmeschein ms, fertigungsauftrag f WHERE ms.AuftragID=f.AuftragID AND MaterialentnahmescheinID=" + materialentnahmescheinID.ToString();
      try
      {
        using (DataReaderEx dataReaderEx = dbConn.getResultReaderEx(sql))
        {
          while (dataReaderEx.Read())
          {
            auftragID = dataReaderEx.GetInt32("AuftragID");
            aMaterialentnahmescheinnummer = dataReaderEx.GetString("aMaterialentnahmescheinnummer");
            dateAngelegt = dataReaderEx.GetZephirDate("dateAngelegt");
            auftragsnummer = dataReaderEx.GetString("aAuftragnummer");
            bearbeiter = new User(dataReaderEx.GetInt32("Bearbeiter"), false);
          }
        }
        // Positions are linked to order positions across all levels of the order, unlike FindFap,
        // which only searches direct sub-positions.
        positionen = EntnahmeEinlagerungZuo.Load(0, materialentnahmescheinID, false);
        foreach (EntnahmeEinlagerungZuo entnahmeEinlagerungZuo in positionen)
        {
          foreach (FertigungsauftragPosition allePosition in Fertigungsauftrag.GetAllePositionen())
          {
            if (entnahmeEinlagerungZuo.PositionID == allePosition.ID)
            {
              entnahmeEinlagerungZuo.Auftragsposition = allePosition;
              break;
            }
          }
        }
        // The lock is created once and then reused on reloads by QueryEditmode.
        if (rowLocker == null)
          rowLocker = CreateDataRowLocker();
      }
      catch (Exception ex)
      {
        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Materialentnahmescheines:\n{0}", ex.Message));
      }
    }

    private bool MaterialEntnehmenKBS(
      EntnahmeEinlagerungZuo ZUO,
      List<BelegZuordnung> BZuoColl)
    {
      foreach (BelegZuordnung belegZuordnung in BZuoColl)
      {
        if (ZUO.Auftragsposition.Lagerentnahme(ZUO.Menge, ZUO.Lagerplatz, Geschäftspartner.GeschäftspartnerLaden(belegZuordnung.KundenID), ZUO))
        {
          ZUO.Auftragsposition.SaveMengen();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A granted row lock triggers a reload so editing starts from current data; the result
    /// returned is the order's own lock request.
    /// </summary>
    public bool QueryEditmode()
    {
      try
      {
        if (rowLocker.QueryEditmode())
          Load();
        return Fertigungsauftrag.QueryEditmode();
      }
      catch (EditmodeFailedException ex)
      {
        // A lock held elsewhere becomes a translated message naming the user who holds it.
        throw new ApplicationException(Sprachtools.Translate("Der Bereich kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", ex.User.VollName));
      }
    }

    /// <summary>
    /// Drops unsaved changes by reloading positions from the database; a new slip only loses its
    /// modified flag.
    /// </summary>
    public void Discard()
    {
      geändert = false;
      if (IsNew)
        return;
      positionen = EntnahmeEinlagerungZuo.Load(0, ID, false);
      foreach (EntnahmeEinlagerungZuo entnahmeEinlagerungZuo in positionen)
      {
        // Uses the field rather than the property, so the order must already be loaded.
        foreach (FertigungsauftragPosition allePosition in fertigungsauftrag.GetAllePositionen())
        {
          if (entnahmeEinlagerungZuo.PositionID == allePosition.ID)
            entnahmeEinlagerungZuo.Auftragsposition = allePosition;
        }
      }
    }

    /// <summary>
    /// Aligns reservations with what the order position still needs after a BDE withdrawal.
    /// </summary>
    private void ReservierungenAngleichenBeiBDE(
      EntnahmeEinlagerungZuo ZUO,
      Variante Artikel)
    {
      // Open quantity is target minus actual, converted to the PPS unit except for variant ID 1,
      // then divided by FaktorLagerZuPPS; a factor of zero leaves it unchanged.
      WertEinheit wertEinheit = new WertEinheit(ZUO.Auftragsposition.SollGesamtmenge - ZUO.Auftragsposition.IstMenge);
      if (wertEinheit.AktEinheit != Artikel.BasisArtikel.PPSEinheit && Artikel.VariantenID != 1)
        wertEinheit.ConvertTo(Artikel.BasisArtikel.PPSEinheit);
      decimal restMenge = Artikel.BasisArtikel.FaktorLagerZuPPS == Decimal.Zero ? wertEinheit.Wert : wertEinheit.Wert / Artikel.BasisArtikel.FaktorLagerZuPPS;
      decimal ReservierteMengeVKEinheit;
      List<Lagerplanung> reservierungen = this.GetReservierungen(Artikel.ID, ZUO.Auftragsposition.ID, out ReservierteMengeVKEinheit);
      if (restMenge < ReservierteMengeVKEinheit)
      {
        if (restMenge > Decimal.Zero)
        {
          // Example: open 5 with reservations 3 and 4: the 3 is deleted, leaving 2, and the 4 is
          // cut to 2, after which the method returns.
          foreach (Lagerplanung lagerplanung in reservierungen)
          {
            if (restMenge <= Decimal.Zero)
              return;
            if (lagerplanung.Menge <= restMenge)
            {
              restMenge -= lagerplanung.Menge;
              lagerplanung.Delete(lagerplanung.LagerplanungsTyp);
            }
            else
            {
              lagerplanung.Menge = restMenge;
              lagerplanung.Save();
              restMenge = Decimal.Zero;
              return;
            }
          }
        }
        else
        {
          // With nothing open all reservations are deleted; when there are none, only the
          // article's storage planning is updated.
          if (reservierungen.Count > 0)
          {
            Lagerplanung.DeleteMultipleDatasets(reservierungen);
            return;
          }
          Lagerplanung.Update_Lagervariante_Basisartikel(Artikel.ID);
        }
      }
      else
        Lagerplanung.Update_Lagervariante_Basisartikel(Artikel.ID);
    }

    /// <summary>
    /// After a return the position needs material again, so missing reservation is added back.
    /// </summary>
    private void ReservierungenAngleichenBeiRückgabe(
      EntnahmeEinlagerungZuo ZUO,
      Entnahmevorschlag EV,
      Variante Artikel)
    {
      Basisartikel basisArtikel = Artikel.BasisArtikel;
      WertEinheit wertEinheit = new WertEinheit(ZUO.Auftragsposition.SollGesamtmenge - ZUO.Auftragsposition.IstMenge);
      if (wertEinheit.AktEinheit != basisArtikel.PPSEinheit)
        wertEinheit.ConvertTo(basisArtikel.PPSEinheit);
      decimal restMenge = basisArtikel.FaktorLagerZuPPS == Decimal.Zero ? wertEinheit.Wert : wertEinheit.Wert / basisArtikel.FaktorLagerZuPPS;
      decimal ReservierteMengeVKEinheit;
      List<Lagerplanung> reservierungen = this.GetReservierungen(Artikel.ID, ZUO.Auftragsposition.ID, out ReservierteMengeVKEinheit);
      // Example: 6 still open and 4 reserved give 2, added to the first reservation on the
      // position's storage place.
      decimal fehlMenge = restMenge - ReservierteMengeVKEinheit;
      if (fehlMenge > Decimal.Zero)
      {
        foreach (Lagerplanung lagerplanung in reservierungen)
        {
          if (lagerplanung.LagerPlatz.ID == ZUO.LagerplatzID)
          {
            lagerplanung.Menge += fehlMenge;
            lagerplanung.Save();
            fehlMenge = Decimal.Zero;
            break;
          }
        }
        // Without such a reservation a new one is created, unless the order is closed, and its ID
        // is stored on the proposal.
        if (fehlMenge > Decimal.Zero && ZUO.Auftragsposition.Auftrag.Status != FertigungsauftragStatus.Abgeschlossen)
        {
          Lagerplanung lagerplanung = new Lagerplanung(LagerplanungsTyp.Reserviert);
          lagerplanung.Artikel = Artikel;
          lagerplanung.Menge = fehlMenge;
          lagerplanung.LagerPlatz = ZUO.Lagerplatz;
          lagerplanung.FertigungsauftragID = ZUO.AuftragID;
          lagerplanung.Priorität = 100;
          lagerplanung.MatPosID = ZUO.Materialschein.ID;
          lagerplanung.DatumErstellt = DateTime.Now;
          ZephirDate eingesteuertAm = ZUO.Auftragsposition.Auftrag.EingesteuertAm;
          lagerplanung.DatumBenötigt = eingesteuertAm == null ? lagerplanung.DatumErstellt : eingesteuertAm.Datum;
          lagerplanung.Belegnummer = ZUO.Auftragsposition.Auftrag.VolleNummer;
          // Lists each customer name of the order's document assignments once, separated by
          // commas.
          lagerplanung.Geschäftspartner = string.Join(", ", ZUO.Auftragsposition.Auftrag.BelegZuordnungCollection.Select<BelegZuordnung, string>((s => s.KundenBez)).Distinct<string>());
          // This second assignment replaces the slip ID set a few lines above, so the reservation
          // keeps the material assignment ID.
          lagerplanung.MatPosID = ZUO.Auftragsposition.TechPosMatZuordnungID;
          lagerplanung.Save();
          EV.ReservID = lagerplanung.ID;
          EV.Save();
        }
      }
    }

    /// <summary>
    /// Returns the open positions to stock in one transaction; unlike Entnahme it does no
    /// availability check and shows no questions.
    /// </summary>
    public void Rückgabe()
    {
      try
      {
        DbConnection.Current.BeginTransaction_OBSOLETE();
        List<Variante> varianteList = new List<Variante>();
        foreach (EntnahmeEinlagerungZuo entnahmeEinlagerungZuo in Positionen)
        {
          if (!entnahmeEinlagerungZuo.WurdeDurchgeführt && entnahmeEinlagerungZuo.EntnahmeVorschlagID > 0 && !(entnahmeEinlagerungZuo.Menge.Wert == Decimal.Zero))
          {
            Entnahmevorschlag entnahmevorschlag = new Entnahmevorschlag(entnahmeEinlagerungZuo.EntnahmeVorschlagID);
            if (entnahmeEinlagerungZuo.Auftragsposition == null)
            {
              FertigungsauftragPosition fertigungsauftragPosition = FindFap(Fertigungsauftrag.HauptPosition.UnterPositionen, entnahmeEinlagerungZuo.PositionID);
              // An unmatched order position, or a missing material assignment below, ends the
              // whole loop; positions handled before are still committed.
              if (fertigungsauftragPosition == null)
                break;
              entnahmeEinlagerungZuo.Auftragsposition = fertigungsauftragPosition;
            }
            MatZuordnungBase matBgPos = entnahmevorschlag.GetMatBgPos(entnahmeEinlagerungZuo.Auftragsposition.TechPosition);
            if (matBgPos == null)
              break;
            if (matBgPos.VariantenID > 1 && entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel.BasisArtikel.Bestandführung)
            {
              Variante waWiArtikel = entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel;
              if (!waWiArtikel.Gebindeverwaltung)
              {
                foreach (LagerEinzelobjekt einzelEntnahmeEinzelobjekte in entnahmeEinlagerungZuo.EntnahmeEinzelobjekte)
                  LagereinzelobjektZurückgeben(einzelEntnahmeEinzelobjekte, entnahmeEinlagerungZuo);
              }
              ReservierungenAngleichenBeiRückgabe(entnahmeEinlagerungZuo, entnahmevorschlag, waWiArtikel);
              if (!varianteList.Contains(waWiArtikel))
                varianteList.Add(waWiArtikel);
            }
            else
            {
              // The quantity is negated so adding it lowers the actual quantity. Example:
              // returning 3 turns 10 into 7, and the position is saved as done with -3.
              entnahmeEinlagerungZuo.Menge.Wert = -entnahmeEinlagerungZuo.Menge.Wert;
              entnahmeEinlagerungZuo.Auftragsposition.IstMenge += entnahmeEinlagerungZuo.Menge;
              entnahmeEinlagerungZuo.Auftragsposition.SaveMengen();
              entnahmeEinlagerungZuo.IstEntnahme = true;
              entnahmeEinlagerungZuo.WurdeDurchgeführt = true;
              entnahmeEinlagerungZuo.Eintrag = new ZephirDate(DbConnection.Current.GetDateTime());
              entnahmeEinlagerungZuo.Bearbeiter = (User.Current).ToString();
              entnahmeEinlagerungZuo.Save();
              if (!varianteList.Contains(entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel))
                varianteList.Add(entnahmeEinlagerungZuo.Auftragsposition.WaWiArtikel);
            }
            matBgPos.EntnommeneMenge = entnahmeEinlagerungZuo.Auftragsposition.Entnahme;
            if (matBgPos is MaterialPosition)
              ((MaterialPosition) matBgPos).Update();
          }
        }
        foreach (Variante artikel in varianteList)
          WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.UpdateBelegeLieferbarkeit(artikel);
        DbConnection.Current.Commit_OBSOLETE();
      }
      catch (Exception ex)
      {
        DbConnection.Current.Rollback_OBSOLETE();
        // The connection's transaction is rolled back before rethrowing; the finally block then
        // reloads the positions.
        throw ex;
      }
      finally
      {
        Discard();
      }
    }

    /// <summary>
    /// Writes the header and then all positions, so for a new slip materialentnahmescheinID is
    /// already set when the positions are saved.
    /// </summary>
    public void Save()
    {
      if (!geändert)
        return;
      Parameter[] parameter = new Parameter[4]
      {
        new Parameter("aMaterialentnahmescheinnummer", aMaterialentnahmescheinnummer),
        new Parameter("AuftragID", auftragID),
        new Parameter("dateAngelegt", dateAngelegt),
        new Parameter("Bearbeiter", bearbeiter.ID)
      };
      try
      {
        if (neu)
        {
          materialentnahmescheinID = dbConn.InsertValues_ID("materialentnahmeschein", parameter);
          // The row lock can only exist once the insert has returned the new ID.
          rowLocker = CreateDataRowLocker();
        }
        else
          dbConn.UpdateValues("materialentnahmeschein", "MaterialentnahmescheinID=" + materialentnahmescheinID.ToString(), parameter);
        foreach (EntnahmeEinlagerungZuo position in positionen)
          position.SaveLazy();
      }
      catch (Exception ex)
      {
        throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Materialentnahmescheins:\n{0}", ex.Message));
      }
      // Flags are reset only on success; after an error a new slip stays new and the next Save
      // inserts again.
      geändert = false;
      neu = false;
    }

    /// <summary>
    /// A loaded slip starts unmodified, so changes are only written if this is called before Save.
    /// </summary>
    public void SetModified()
    {
      geändert = true;
    }

    public static void KorrigiereReservierungen()
    {
      // A marker row in dbwartung guards the routine; it is written before the correction, so a
      // failure part way does not cause a rerun.
      using (IDataReaderEx readerEx = DbConnection.Current.getResultReaderEx("SELECT WartungID,aBemerkung FROM dbwartung WHERE aVersion='2.1.02' AND eTyp=2"))
      {
        if (readerEx.Read())
          return;
      }
      Parameter[] parameter = new Parameter[4]
      {
        new Parameter("eTyp", 2),
        new Parameter("Zeitpunkt", DbConnection.Current.GetDateTime()),
        new Parameter("aVersion", "2.1.02"),
        new Parameter("aBemerkung", "Korrektur Reservierungen")
      };
      DbConnection.Current.InsertValues_ID("dbwartung", parameter);
      // Finds positions whose summed reservations exceed target minus actual quantity; the SQL
      // compares the raw columns without unit conversion.
      string positionenSql = "SELECT DISTINCT positionid FROM ( SELECT SUM(lp.fpmenge) AS fpReserv, fap.positionid, fap.fpSollmenge, fap.fpSollmengeWE, fap.fpIstmenge, fap.fpIstmengeWE FROM lagerplanung lp JOIN fertigungsauftrag f ON f.auftragid = lp.fertigungsauftragid AND f.estatus = 3 AND lp.eplanungstyp = 3 JOIN fertigungsauftragsposition fap ON fap.auftragid = f.auftragid AND lp.variantenid = fap.komponentenid AND fap.etyp = 6 AND lp.variantenid > 1 JOIN entnahmevorschlag ev ON ev.fapid = fap.positionid AND ev.reservid = lp.lagerplanungid GROUP BY fap.PositionID ORDER BY LagerplanungID DESC LIMIT 18446744073709551615) AS t WHERE fpSollmenge - fpIstmenge < fpReserv AND fpReserv > 0";
      ArrayList arrayList = new ArrayList();
      using (IDataReaderEx readerEx = DbConnection.Current.getResultReaderEx(positionenSql))
      {
        while (readerEx.Read())
          arrayList.Add(readerEx.GetInt32("positionid"));
      }
      foreach (int positionID in arrayList)
      {
        // Rows come newest reservation first, and a conversion factor of zero is replaced by 1 in
        // SQL.
        string sql = " SELECT lp.fpmenge, lp.lagerplanungid, fap.fpSollmenge, fap.fpSollmengeWE, fap.fpIstmenge, fap.fpIstmengeWE, IF (ba.fpfaktorvkzupps = 0, 1, ba.fpfaktorvkzupps) AS fpfaktorvkzupps, ba.ppseinheitid  FROM fertigungsauftragsposition fap  JOIN fertigungsauftrag f ON fap.auftragid = f.auftragid AND fap.positionid = " + positionID + " JOIN lagerplanung lp ON f.auftragid = lp.fertigungsauftragid AND f.estatus = 3 AND lp.eplanungstyp = 3 AND lp.variantenid = fap.komponentenid  JOIN entnahmevorschlag ev ON ev.fapid = fap.positionid AND ev.reservid = lp.lagerplanungid  JOIN varianten v ON v.variantenid = lp.variantenid  JOIN basisartikel ba ON ba.basisartikelid = v.basisartikelid  ORDER BY lagerplanungid DESC";
        decimal reservierteMenge = 0.0M;
        decimal restMenge = 0.0M;
        List<Lagerplanung> lagerplanungList = new List<Lagerplanung>();
        using (IDataReaderEx readerEx = DbConnection.Current.getResultReaderEx(sql))
        {
          while (readerEx.Read())
          {
            bool flag = true;
            try
            {
              if (flag)
              {
                Einheit einheitById = EinheitenTabelle.GetEinheitByID(readerEx.GetInt32("ppseinheitid"));
                // The open quantity is computed in the PPS unit and divided by the factor; rows
                // that fail to read are skipped by the empty catch.
                WertEinheit wertEinheit = new WertEinheit(WE.GetWertEinheit(readerEx, "fpSollMenge") - WE.GetWertEinheit(readerEx, "fpIstMenge"));
                if (wertEinheit.AktEinheit != einheitById)
                  wertEinheit.ConvertTo(einheitById);
                restMenge = readerEx.GetDecimal("fpfaktorvkzupps") == Decimal.Zero ? wertEinheit.Wert : wertEinheit.Wert / readerEx.GetDecimal("fpfaktorvkzupps");
                flag = false;
              }
              lagerplanungList.Add(new Lagerplanung(readerEx.GetInt32("lagerplanungid"), true));
              reservierteMenge += readerEx.GetDecimal("fpMenge");
            }
            catch (Exception)
            {
            }
          }
        }
        // Same trimming as ReservierungenAngleichenBeiBDE; with nothing open all listed
        // reservations go in one DELETE. Example: IDs 7 and 5 give IN (7,5).
        if (restMenge < reservierteMenge)
        {
          if (restMenge > Decimal.Zero)
          {
            foreach (Lagerplanung lagerplanung in lagerplanungList)
            {
              if (restMenge <= Decimal.Zero)
                break;
              if (lagerplanung.Menge <= restMenge)
              {
                restMenge -= lagerplanung.Menge;
                lagerplanung.Delete(lagerplanung.LagerplanungsTyp);
              }
              else
              {
                lagerplanung.Menge = restMenge;
                lagerplanung.Save();
                restMenge = Decimal.Zero;
                break;
              }
            }
          }
          else if (lagerplanungList.Count > 0)
          {
            string deleteSql = "DELETE FROM lagerplanung WHERE LagerplanungID IN (" + lagerplanungList[0].ID.ToString();
            for (int index = 1; index < lagerplanungList.Count; ++index)
              deleteSql = deleteSql + "," + lagerplanungList[index].ID.ToString();
            DbConnection.Current.nonquery(deleteSql + ")");
          }
        }
      }
    }
  }
}
