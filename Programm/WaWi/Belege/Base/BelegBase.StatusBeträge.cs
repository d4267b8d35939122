/*
 * Holds the property layer of a Beleg: lazily loaded references (billing partner, billing contact,
 * currency), status flags and dates, and totals per tax key and for the whole Beleg. Most setters
 * pass a translated label with the old and new value to History.OnUpdateValue before storing the
 * field. Total getters call UpdateStats before reading cached fields. GaebModus routes them to the
 * Gaeb variants, and Buchungsmodus with a foreign currency divides by Kurs and rounds to two
 * places. Status setters enforce an order: Verbucht and VertreterAbgerechnet need Abgeschlossen,
 * and Abgeschlossen books or removes stock planning when the setup defers planning until the Beleg
 * is closed.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;

namespace WaWi.Belege.Base
{
  public abstract partial class BelegBase : BelegExt, IBeleg, IDatensatzExt, ILagerbewegung
  {
    #region Getter / Setter.
    /// <summary>
    /// Billing business partner, resolved lazily from rechnunggeschäftspartnerID. Its setter also
    /// derives Zahlungsart and Bankverbindung from the new partner.
    /// </summary>
    public WaWi.Geschäftspartner.Geschäftspartner RechnungGeschäftspartner
    {
      get
      {
        // Loads only when the ID is valid and nothing is cached yet, so repeated reads do not hit
        // the loader again. If the loader returns null, the next read tries again.
        if (DatensatzToolkit.IsValidID(this.rechnunggeschäftspartnerID) && this.rechnunggeschäftspartner == null)
          this.rechnunggeschäftspartner = this.GeschäftspartnerLaden(this.rechnunggeschäftspartnerID);
        return this.rechnunggeschäftspartner;
      }

      set
      {
        this.rechnunggeschäftspartner = value;
        // A null partner is stored as ID -1, so the cached object and the ID stay in step.
        this.rechnunggeschäftspartnerID = value == null ? -1 : value.ID;
        if (rechnunggeschäftspartner != null)
        {
          // Setting a partner overwrites any Zahlungsart and Bankverbindung chosen earlier, so
          // assign those after the partner if they must differ. The payment method comes from the
          // partner's ZahlungsArt, the setup and whether the Beleg type is a purchase type.
          Zahlungsart = ZahlungsartAusgeben(rechnunggeschäftspartner.ZahlungsArt, Wawieinrichtung, BelegTypen.IstEinkaufbeleg(belegTyp));
          Bankverbindung = rechnunggeschäftspartner.Standardbankverbindung;
        }
        else
        {
          // Without a partner, the bank account is cleared and the payment method falls back to
          // the setup default: EKZahlungsart for purchase Belege, VKZahlungsart otherwise.
          Bankverbindung = null;
          if (BelegTypen.IstEinkaufbeleg(belegTyp))
            Zahlungsart = Wawieinrichtung.EKZahlungsart;
          else
            Zahlungsart = Wawieinrichtung.VKZahlungsart;
        }
      }
    }

    /// <summary>
    /// Billing contact, built lazily from the billing partner and rechnungansprID. The setter keeps
    /// the partner and the display name in step.
    /// </summary>
    public Ansprechpartner RechnungAnsp
    {
      get
      {
        // Building the contact reads RechnungGeschäftspartner, which may itself load the partner
        // first.
        if (rechnungansp == null && DatensatzToolkit.IsValidID(rechnungansprID))
          rechnungansp = new Ansprechpartner(RechnungGeschäftspartner, rechnungansprID);

        return rechnungansp;
      }

      set
      {
        rechnungansp = value;
        rechnungansprID = value == null ? -1 : value.ID;
        // A non-null contact replaces the billing partner with its Firma. That runs the partner
        // setter, which resets Zahlungsart and Bankverbindung. A null contact leaves the partner
        // as it is.
        if (rechnungansp != null)
          RechnungGeschäftspartner = rechnungansp.Firma;
        // The display name follows the contact and becomes an empty string when the contact is
        // cleared.
        RechnungAnspBezeichnung = rechnungansp != null ? rechnungansp.VollName : "";
      }
    }

    /// <summary>
    /// Vollständiger Name des Ansprechpartner für die Rechnungsempfänger-Anschrift.
    /// </summary>
    public string RechnungAnspBezeichnung
    {
      get
      {
        return rechnungAnspBez;
      }
      set
      {
        rechnungAnspBez = value;
      }
    }

    /// <summary>
    /// GAEB Version wenn der Beleg aus dem Gaeb Modul kommt, bei Wawi auf NO_GAEB
    /// </summary>
    public WaWi.Belege.GAEB.GAEBInfo.GAEBversion GaebVersion
    {
      get { return gaebVersion; }
      set { gaebVersion = value; }
    }

    /// <summary>
    /// Exposes the row lock's token, so callers can identify the lock this Beleg holds.
    /// </summary>
    public Token RowLockerToken { get => rowLocker.Token; }

    public override WindowsControlLibrary.Währungen.Währung Währung
    {
      // Loads the currency once from währungID and caches its decimal places in nks_Währung at the
      // same time.
      get
      {
        if (währung == null && DatensatzToolkit.IsValidID(währungID))
        {
          währung = WindowsControlLibrary.Währungen.Währung.GetByID(währungID);
          nks_Währung = währung.Nachkommastellen;
        }
        return währung;
      }
      set
      {
        // The ID is taken from the new value before the history entry is written. GetNullSafeID
        // turns a null currency into an ID, so no null check is needed here.
        währungID = DatensatzToolkit.GetNullSafeID(value);
        History.OnUpdateValue(
          Sprachtools.Translate("Währung"),
          this.währung,
          value
        );
        this.währung = value;
        // The foreign-currency flag is recomputed on every set: it is true whenever the new ID
        // differs from the current Mandant's currency ID, for example Mandant currency 1 and new
        // currency 2.
        istFremdwährung = !(währungID == Mandant.Current.WährungID);
        // With a null currency, nks_Währung keeps its previous value.
        if (value != null)
          nks_Währung = währung.Nachkommastellen;
      }
    }

    /// <summary>
    /// gibt das Datum an, zudem eine bestätigung gedruckt wurde
    /// </summary>
    public ZephirDate AUbestätigtAm
    {
      get
      {
        return this.aUBestätigtAm;
      }

      set
      {
        // The history call receives the translated label, the old field value and the new value,
        // so it has to run before the field is overwritten. The same pattern recurs in the setters
        // below.
        History.OnUpdateValue(
          Sprachtools.Translate("Auftragsbestätigung gedruckt"),
          this.aUBestätigtAm,
          value
        );
        this.aUBestätigtAm = value;
      }
    }

    public ZephirDate FälligkeitsDatum
    {
      get
      {
        return fälligkeitsDatum;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Fälligkeitsdatum"),
          this.fälligkeitsDatum,
          value
        );
        this.fälligkeitsDatum = value;
      }
    }

    public ZephirDate FälligkeitsDatum2
    {
      get
      {
        return fälligkeitsDatum2;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Fälligkeitsdatum 2"),
          this.fälligkeitsDatum2,
          value
        );
        this.fälligkeitsDatum2 = value;
      }
    }

    public ZephirDate FälligkeitsDatumBestätigt
    {
      get
      {
        return fälligkeitsDatumBestätigt;
      }

      // For Anfrage and Retoureauftrag Belege, any assigned value is discarded: the field becomes
      // null and no history entry is written.
      set
      {
        //Bestätigung kann nicht mehr auf Anfragen gesetzt werden
        if (belegTyp == BelegTyp.Anfrage ||
          (BelegTypen.IstRetoureauftrag(belegTyp)))
          this.fälligkeitsDatumBestätigt = null;
        else
        {
          History.OnUpdateValue(
            Sprachtools.Translate("Lieferterminbestätigung"),
            this.fälligkeitsDatumBestätigt,
            value
          );
          this.fälligkeitsDatumBestätigt = value;
        }
      }
    }

    public ZephirDate KursDatum
    {
      get
      {
        return kursDatum;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Kursdatum"),
          this.kursDatum,
          value
        );
        this.kursDatum = value;
      }
    }

    public ZephirDate MHD
    {
      get
      {
        return this.mhd;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Mindesthaltbarkeitsdatum"),
          this.mhd,
          value
        );
        this.mhd = value;
      }
    }

    public new TypSchlüssel TypSchlüssel
    {
      get
      {
        return base.TypSchlüssel;
      }
      set
      {
        base.TypSchlüssel = value;
      }
    }

    /// <summary>
    /// Closing state of the Beleg. Changing it can update purchase prices and book or delete stock
    /// planning for every article position.
    /// </summary>
    public bool Abgeschlossen
    {
      get
      {
        return abgeschlossen;
      }

      set
      {
        // Returns early when the value is unchanged, so the side effects and the history entry run
        // only on a real transition.
        if (abgeschlossen == value) return;
        if (value == true)
        {
          /* Preise aktualisieren */
          if (BelegTypen.IstRechnungsbeleg(belegTyp) && BelegTypen.IstEinkaufbeleg(belegTyp)) // Gutschrift oder Rechnung
            foreach (IArtikelPosition pos in ArtikelPositionen)
              pos.Artikel?.EkpAktualisieren((Lieferant)this.Geschäftspartner, pos.Menge, pos.GesamtPreis, pos.MengeProPreis);

          // When the setup defers stock planning until closing, each position of a main Beleg is
          // booked now. BasisArtikelPosition uses its own one-argument overload, and other
          // positions use the interface method with a second false argument.
          if (Wawieinrichtung.LagerplanungErstNachBelegabschluss)
            if (BelegTypen.IstHauptbeleg(this.belegTyp))
            {
              foreach (IArtikelPosition pos in ArtikelPositionen)
              {
                BasisArtikelPosition apos = pos as BasisArtikelPosition;
                if (apos != null)
                  apos.Lagerplanung_buchen(true);
                else
                  pos.Lagerplanung_buchen(true, false);
              }
            }
        }
        else
        {
          // Reopening reverses that booking. BasisArtikelPosition removes its planning itself; for
          // other positions each non-null planning is deleted with a planning type derived from
          // the Beleg type and the position.
          if (Wawieinrichtung.LagerplanungErstNachBelegabschluss)
            if (BelegTypen.IstHauptbeleg(this.belegTyp))
            {
              foreach (IArtikelPosition pos in ArtikelPositionen)
              {
                BasisArtikelPosition basispos = pos as BasisArtikelPosition;
                if (basispos != null)
                  basispos.LagerplanungLöschen2();
                else
                {
                  LagerplanungsTyp planungstyp = LagerplanungsTyp.GetPlanungstyp(belegTyp, pos);
                  foreach (Lagerplanung planung in pos.Lagerplanungen)
                  {
                    if (planung != null)
                      planung.Delete(planungstyp);
                  }
                }
              }
            }
        }
        // The history entry and the field change come after the side effects, so an exception
        // during booking or deleting leaves abgeschlossen unchanged.
        History.OnUpdateValue(
          Sprachtools.Translate("Abgeschlossen"),
          this.abgeschlossen,
          value
        );
        this.abgeschlossen = value;
      }
    }

    /// <summary>
    /// Wenn true wird grade der ÄnderungsDialog aufgerufen
    /// </summary>
    public bool AnschriftÄnderungsDialogAktiv
    {
      get
      {
        return anschriftÄnderungsDialogAktiv;
      }

      set
      {
        anschriftÄnderungsDialogAktiv = value;
      }
    }


    public bool Archiv
    {
      get
      {
        return archiv;
      }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Archiv"),
          this.archiv,
          value
        );
        this.archiv = value;
      }
    }

    public bool Ausgedruckt
    {
      get
      {
        return this.ausgedruckt;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Ausgedruckt"),
          this.ausgedruckt,
          value
        );
        this.ausgedruckt = value;
      }
    }

    public bool Barzahlung
    {
      get
      {
        return barzahlung;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Barzahlung"),
          this.barzahlung,
          value
        );
        this.barzahlung = value;
      }
    }

    public bool Bestätigt
    {
      get
      {
        return bestätigt;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Bestätigt"),
          this.bestätigt,
          value
        );
        this.bestätigt = value;
      }
    }

    public bool Bezahlt
    {
      get
      {
        return bezahlt;
      }

      set
      {
        if (bezahlt == value) return;
        if ((bezahlt == true) && (value == true))
          throw new ZephirIllegalOperationException(Sprachtools.Translate("Diese Rechnung ist schon bezahlt worden!"));
        // Runs only when the value actually changes, and before the history entry and the
        // assignment.
        BelegVerifizieren();
        History.OnUpdateValue(
          Sprachtools.Translate("Bezahlt"),
          this.bezahlt,
          value
        );
        this.bezahlt = value;
      }
    }

    public bool Buchungsmodus
    {
      get
      {
        return this.buchungsmodus;
      }

      set
      {
        // Changing Buchungsmodus sets needStatsUpdate, so the next total is recalculated and not
        // taken from the cached statistics.
        this.buchungsmodus = value;
        needStatsUpdate = true;
      }
    }

    public bool DatevAusgelagert
    {
      get
      {
        return datevAusgelagert;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("DATEV ausgelagert"),
          this.datevAusgelagert,
          value
        );
        this.datevAusgelagert = value;
      }
    }

    public bool DirektLieferung
    {
      get
      {
        return this.direktLieferung;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Direktlieferung"),
          this.direktLieferung,
          value
        );
        this.direktLieferung = value;
      }
    }

    public bool DruckAsAUBestätigung
    {
      // True only for a Preisanfrage with the EndgültigerDruck bit set. The setter toggles that
      // bit for any Beleg type, so on other types setting true changes the print settings while
      // the getter still returns false.
      get { return belegTyp == BelegTyp.Preisanfrage && (belegDruckeinstellungen & BelegDruckeinstellungen.EndgültigerDruck) != 0; }
      set
      {
        if (value)
          BelegDruckeinstellungen |= BelegDruckeinstellungen.EndgültigerDruck;
        else
          BelegDruckeinstellungen &= ~BelegDruckeinstellungen.EndgültigerDruck;
      }
    }

    public bool Editiermodus
    {
      // A new Beleg always counts as editable, whatever state the row lock is in.
      get { return isnew || rowLocker.Editiermodus; }
    }

    /// <summary>
    /// Wird das beim Speichern übergebene feld auf true gesetzt wird der Stock der Lagerstellen überarbeitet
    /// </summary>
    public bool EinlagerungErzeugen
    {
      // Decides whether saving should rework the stock of the storage locations.
      get
      {
        bool einErzeugen = false;
        bool noPositions = false;
        if (ArtikelPositionen != null)
        {
          // Despite its name, noPositions is true when the list has at least one entry.
          noPositions = ArtikelPositionen.Count > 0;
          foreach (var pos in ArtikelPositionen)
          {
            if (pos == null || !pos.EinlagerungErzeugen)
              continue;
            einErzeugen = true;
            break;
          }
        }

        // Result: true if any non-null position requests it, or if the setup flag is on and the
        // list is null or empty. With the setup flag on: three unflagged positions give false, and
        // zero positions give true.
        return einErzeugen || (Wawieinrichtung.EinlagerungErzeugen && !noPositions);
      }
    }

    /// <summary>
    /// Wenn der Zugriff nur für Abrechnungszwecke nötig ist, muss GeschütztModus gesetzt werden
    /// </summary>
    public bool FakturawerteGeschützt
    {
      get
      {
        // Values count as protected if the Beleg is protected, archived, closed or booked, if it
        // is not in edit mode, or if the explicit flag is set. Setting false clears only the
        // explicit flag.
        return geschützt || archiv || abgeschlossen || verbucht || !Editiermodus || fakturaWerteGeschützt;
      }
      set
      {
        fakturaWerteGeschützt = value;
      }
    }

    public bool GaebModus
    {
      get
      {
        return this.gaebModus;
      }

      set
      {
        this.gaebModus = value;
      }
    }

    public bool Geschützt
    {
      get
      {
        return this.geschützt;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Geschützt"),
          this.geschützt,
          value
        );
        this.geschützt = value;
      }
    }

    public bool IsDeleted => this.deleted;

    public bool IsDisposed => disposed;

    public bool IsNew
    {
      get
      {
        return this.isnew;
      }

      set
      {
        this.isnew = value;
      }
    }

    public bool IstFix
    {
      get
      {
        return this.istFix;
      }
      set
      {
        this.istFix = value;
      }
    }

    public bool IstAbschlagsrechnung
    {
      get { return base.TypSchlüssel == TypSchlüssel.AbschlagsRechnungGAEB; }
    }

    public bool IstBelegÜberführt
    {
      get
      {
        // True as soon as one position has a non-zero called-off quantity. An empty list gives
        // false.
        foreach (IArtikelPosition pos in ArtikelPositionen)
          if (pos.AbgerufeneMenge != 0)
            return true;

        return false;
      }
    }

    public bool IstFremdwährung
    {
      // The stored flag is combined with a live comparison to the Mandant's currency. Setting
      // false therefore has no effect while the Beleg's currency differs from the Mandant's.
      get { return this.istFremdwährung || !(währungID == Mandant.Current.WährungID); }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Ist Fremdwährung"),
          this.istFremdwährung,
          value
        );
        istFremdwährung = value;
      }
    }

    public bool IstGaebBeleg
    {
      // GAEB if a GAEB version other than NO_GAEB is set; otherwise if the numeric TypSchlüssel
      // lies between 1 and 8 inclusive.
      get { return GaebVersion != WaWi.Belege.GAEB.GAEBInfo.GAEBversion.NO_GAEB ? true : (int)TypSchlüssel >= 1 && (int)TypSchlüssel <= 8; }
    }

    public bool IstGaebLock
    {
      get
      {
        // Locked for every real GAEB version; only NO_GAEB and GAEB_Manuell leave the Beleg
        // unlocked.
        return GaebVersion != WaWi.Belege.GAEB.GAEBInfo.GAEBversion.NO_GAEB && GaebVersion != WaWi.Belege.GAEB.GAEBInfo.GAEBversion.GAEB_Manuell;
      }
    }

    public bool IstGaebRechnung
    {
      get { return BelegTypen.IstGAEB_Rechnung(base.TypSchlüssel); }
    }

    public bool IstSchlussrechnung
    {
      get { return BelegTypen.IstGAEB_RechnungOhneABR(base.TypSchlüssel); }
    }

    public bool IstVersteuerung
    {
      get
      {
        bool returnvalue = false;
        // True only for an Abschlagsrechnung with at least one position whose predecessor position
        // belongs to a main Beleg. The search stops at the first match.
        if (IstAbschlagsrechnung)
        {
          if (ArtikelPositionen.Count > 0)
          {
            foreach (IArtikelPosition pos in ArtikelPositionen)
            {
              if (pos.VorgängerPosition != null && BelegTypen.IstHauptbeleg(pos.VorgängerPosition.Beleg.BelegTyp))
              {
                returnvalue = true;
                break;
              }
            }
          }
        }
        return returnvalue;
      }
    }

    public bool KomplettLieferung
    {
      get
      {
        return this.komplettLieferung;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Komplettlieferung"),
          this.komplettLieferung,
          value
        );
        this.komplettLieferung = value;
      }
    }

    public bool Konsignation
    {
      get
      {
        return this.konsignation;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Konsignation"),
          this.konsignation,
          value
        );
        this.konsignation = value;
      }
    }

    public bool LagerpflegeBeleg
    {
      get
      {
        // Stock-keeping Belege are BestandsRetoure and the Rüst, Lieferschein, Beistell,
        // Einlagerungs and Warenrücknahme/-rückgabe types.
        return belegTyp == (BelegTypen.dbBestandsRetoure)
         || BelegTypen.IstRüstbeleg(belegTyp)
         || BelegTypen.IstLieferschein(belegTyp)
         || BelegTypen.IstBeistellbeleg(belegTyp)
         || BelegTypen.IstEinlagerungsbeleg(belegTyp)
         || BelegTypen.IstWarenrücknahmerückgabe(belegTyp);
      }
    }

    public bool Modified => modified;

    public bool RealEditiermodus
    {
      get { return rowLocker.RealEditiermodus; }
    }

    /// <summary>
    /// Gibt an ob der Einkaufsbeleg schon vom Geschäftspartner eingegangen ist. 
    /// </summary>
    public bool RechnungErhalten
    {
      get
      {
        return rechnungErhalten;
      }
      set
      {
        rechnungErhalten = value;
      }
    }

    public bool Repariert
    {
      get
      {
        return this.repariert;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("repariert"),
          this.repariert,
          value
        );
        this.repariert = value;
      }
    }

    public bool RowLockerVersionChanged
    {
      get { return rowLocker.VersionChanged; }
    }

    public bool TempEditiermodus
    {
      get { return rowLocker.TempEditiermodus; }
    }

    public bool Rechnungexportiert
    {
      get
      {
        return rechnungexportiert;
      }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Elektronische Rechnung exportiert"),
          this.rechnungexportiert,
          value);
        rechnungexportiert = value;
      }
    }

    private bool SuperPosModus { get; set; }

    public bool Umgerechnet
    {
      get
      {
        return this.umgerechnet;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("umgerechnet"),
          this.umgerechnet,
          value
        );
        this.umgerechnet = value;
      }
    }

    public bool Verbucht
    {
      get
      {
        return verbucht;
      }

      set
      {
        // Booking needs a closed Beleg. There is no early return for an unchanged value, so
        // assigning the same value still runs BelegVerifizieren and writes a history entry.
        // Setting false is allowed at any time.
        if (abgeschlossen == false && value == true)
          throw new InvalidOperationException(Sprachtools.Translate("Der Beleg muss erst abgeschlossen werden, bevor er gebucht werden kann."));
        BelegVerifizieren();
        History.OnUpdateValue(
          Sprachtools.Translate("Verbucht"),
          this.verbucht,
          value
        );
        this.verbucht = value;
      }
    }

    public bool VertreterAbgerechnet
    {
      get
      {
        return vertreterAbgerechnet;
      }

      set
      {
        // The flag is one-way: it can become true only once the Beleg is closed, and can never be
        // reset to false.
        if (vertreterAbgerechnet == value) return;
        if (abgeschlossen == false && value == true)
          throw new InvalidOperationException(Sprachtools.Translate("Der Beleg muss erst abgeschlossen werden, bevor Vertreter abgerechnet werden können."));
        if (vertreterAbgerechnet == true && value == false)
          throw new InvalidOperationException(Sprachtools.Translate("Der 'Vertreter abgerechnet'-Status kann nicht mehr zurückgesetzt werden."));

        History.OnUpdateValue(
          Sprachtools.Translate("Vertreter abgerechnet"),
          this.vertreterAbgerechnet,
          value
        );
        this.vertreterAbgerechnet = value;
      }
    }

    public bool VorgangAbgeschlossen
    {
      get
      {
        return vorgangAbgeschlossen;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Vorgang abgeschlossen"),
          this.vorgangAbgeschlossen,
          value
        );
        this.vorgangAbgeschlossen = value;
      }
    }

    public bool WareErhalten
    {
      get
      {
        return wareErhalten;
      }
      set
      {
        wareErhalten = value;
      }
    }

    /// <summary>
    /// Gibt den Gesamtwert der mit den Steuersätzen im Beleg belegt wird an.
    /// (Nicht zu verwechseln mit dem Gesamtbetrag des Beleges!)
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWert
    {
      // Returns a new array, so callers can change it without touching the cached statistics.
      get
      {
        decimal[] retwert = new decimal[AnzahlSteuerschlüssel];
        if (GaebModus)
        {
          // Each index access goes through SteuerschlüsselGesamtWertGaeb, which runs UpdateStats
          // again on every iteration.
          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            retwert[i] = SteuerschlüsselGesamtWertGaeb[i];
        }
        else
        {
          UpdateStats();

          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            retwert[i] = stSchlGesamtWert[i];
        }

        // In booking mode with a foreign currency, each value is divided by Kurs and rounded to
        // two places, for example 119.00 at Kurs 1.19 gives 100.00.
        if (this.Buchungsmodus)
        {
          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
          {
            if (this.IstFremdwährung)
              retwert[i] = WindowsControlLibrary.Misc.FMath.Round(retwert[i] / Kurs, 2);
          }
        }

        return retwert;
      }
    }

    /// <summary>
    /// nur Gaeb
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertGaeb
    {
      get
      {
        // Unlike the non-Gaeb getter, this returns the cached array itself, so writing into the
        // result changes the cached values.
        UpdateStats();
        return stSchlGesamtWertGaeb;
      }
    }

    /// <summary>
    /// Wie SteuerschlüsselGesamtWertGaeb, aber ohne Fremdwährungskursumrechnung.
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertGaebOhneKurs
    {
      get
      {
        UpdateStats();
        return stSchlGesamtWertGaebOhneKurs;
      }
    }


    /// <summary>
    /// Gesamtwert mit Steuer.
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertBrutto
    {
      get
      {
        // In GaebModus the unrounded Gaeb variant is returned instead.
        if (GaebModus)
          return SteuerschlüsselGesamtWertBruttoGaeb;
        else
        {
          decimal[] retValue = new decimal[AnzahlSteuerschlüssel];

          //NETTO-Positionen können Brutto angezeigt werden. An den Preisen ändert sich dadurch natürlich nichts.
          if (BruttoNetto == BruttoNetto.Netto)
          {
            // Only slots 0 to 2 are filled; any further slots stay 0. Each term re-runs the full
            // getter, including UpdateStats. Example for a net Beleg: value 100 plus tax 19 gives
            // 119.
            retValue[0] = SteuerschlüsselGesamtWert[0] + SteuerschlüsselSteuerBetrag[0];
            retValue[1] = SteuerschlüsselGesamtWert[1] + SteuerschlüsselSteuerBetrag[1];
            retValue[2] = SteuerschlüsselGesamtWert[2] + SteuerschlüsselSteuerBetrag[2];
          }
          else
          {
            // For a gross Beleg the totals already include tax and are copied unchanged.
            retValue[0] = SteuerschlüsselGesamtWert[0];
            retValue[1] = SteuerschlüsselGesamtWert[1];
            retValue[2] = SteuerschlüsselGesamtWert[2];
          }
          return retValue;
        }
      }
    }

    /// <summary>
    /// Wie SteuerschlüsselGesamtWertBrutto, aber ohne Rundung
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertBruttoGaeb
    {
      get
      {
        decimal[] retValue = new decimal[AnzahlSteuerschlüssel];
        //NETTO-Positionen können Brutto angezeigt werden. An den Preisen ändert sich dadurch natürlich nichts.
        if (BruttoNetto == BruttoNetto.Netto)
        {
          // Same as the rounded variant, but built from the unrounded Gaeb arrays.
          retValue[0] = SteuerschlüsselGesamtWertGaeb[0] + SteuerschlüsselSteuerBetragGaeb[0];
          retValue[1] = SteuerschlüsselGesamtWertGaeb[1] + SteuerschlüsselSteuerBetragGaeb[1];
          retValue[2] = SteuerschlüsselGesamtWertGaeb[2] + SteuerschlüsselSteuerBetragGaeb[2];
        }
        else
        {
          retValue[0] = SteuerschlüsselGesamtWertGaeb[0];
          retValue[1] = SteuerschlüsselGesamtWertGaeb[1];
          retValue[2] = SteuerschlüsselGesamtWertGaeb[2];
        }
        return retValue;
      }
    }

    /// <summary>
    /// Gesamtwert Netto.
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertNetto
    {
      get
      {
        if (GaebModus)
          return SteuerschlüsselGesamtWertNettoGaeb;
        decimal[] retValue = new decimal[AnzahlSteuerschlüssel];

        // A gross Beleg has its tax subtracted to get net, for example 119 minus 19 gives 100. A
        // net Beleg is copied unchanged.
        if (this.BruttoNetto == BruttoNetto.Brutto)
        {
          retValue[0] = SteuerschlüsselGesamtWert[0] - SteuerschlüsselSteuerBetrag[0];
          retValue[1] = SteuerschlüsselGesamtWert[1] - SteuerschlüsselSteuerBetrag[1];
          retValue[2] = SteuerschlüsselGesamtWert[2] - SteuerschlüsselSteuerBetrag[2];
        }
        else
        {
          retValue[0] = SteuerschlüsselGesamtWert[0];
          retValue[1] = SteuerschlüsselGesamtWert[1];
          retValue[2] = SteuerschlüsselGesamtWert[2];
        }
        return retValue;
      }
    }

    /// <summary>
    /// Wie SteuerschlüsselGesamtWertNetto, aber ohne Rundung
    /// </summary>
    public decimal[] SteuerschlüsselGesamtWertNettoGaeb
    {
      get
      {
        decimal[] retValue = new decimal[AnzahlSteuerschlüssel];
        if (this.BruttoNetto == BruttoNetto.Brutto)
        {
          // Gaeb counterpart of the net calculation, using the unrounded arrays.
          retValue[0] = SteuerschlüsselGesamtWertGaeb[0] - SteuerschlüsselSteuerBetragGaeb[0];
          retValue[1] = SteuerschlüsselGesamtWertGaeb[1] - SteuerschlüsselSteuerBetragGaeb[1];
          retValue[2] = SteuerschlüsselGesamtWertGaeb[2] - SteuerschlüsselSteuerBetragGaeb[2];
        }
        else
        {
          retValue[0] = SteuerschlüsselGesamtWertGaeb[0];
          retValue[1] = SteuerschlüsselGesamtWertGaeb[1];
          retValue[2] = SteuerschlüsselGesamtWertGaeb[2];
        }
        return retValue;
      }
    }

    /// <summary>
    /// Gibt die Summe der Steuerbeträge der Artikelpositionen für jeden Steuersatz aus.
    /// </summary>
    public decimal[] SteuerschlüsselSteuerBetrag
    {
      get
      {
        // Returns a fresh copy, converted by Kurs in booking mode with a foreign currency, exactly
        // like SteuerschlüsselGesamtWert.
        decimal[] retwert = new decimal[AnzahlSteuerschlüssel];
        if (GaebModus)
        {
          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            retwert[i] = SteuerschlüsselSteuerBetragGaeb[i];
        }
        else
        {
          UpdateStats();

          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
            retwert[i] = stSchlSteuerBeträge[i];
        }

        if (this.Buchungsmodus)
        {
          for (int i = 0; i < AnzahlSteuerschlüssel; i++)
          {
            if (this.IstFremdwährung)
              retwert[i] = WindowsControlLibrary.Misc.FMath.Round(retwert[i] / Kurs, 2);
          }
        }
        return retwert;
      }
    }

    /// <summary>
    /// Gibt die Summe der Steuerbeträge der Artikelpositionen für jeden Steuersatz aus. Wie SteuerschlüsselSteuerBetrag enthält aber keine Rundung
    /// </summary>
    public decimal[] SteuerschlüsselSteuerBetragGaeb
    {
      get
      {
        // Returns the cached array itself and applies no currency conversion.
        UpdateStats();
        return stSchlSteuerBeträgeGaeb;
      }
    }

    /// <summary>
    /// Gesamtwert des Belegs abzüglich Skonto
    /// </summary>
    public decimal BasisBetragSkonto
    {
      // The left operand is evaluated first and runs UpdateStats, so QStGesamtBetrag reads fresh
      // fields. The discount is converted by Kurs in the same cases as the gross total. Example:
      // 1190.00 minus 23.80 gives 1166.20.
      get { return BruttoGesamtWert - (Buchungsmodus && IstFremdwährung ? WindowsControlLibrary.Misc.FMath.Round(QStGesamtBetrag / Kurs, 2) : QStGesamtBetrag); }
    }

    /// <summary>
    /// Gesamtwert des Belegs abzüglich Skonto
    /// </summary>
    public decimal BasisBetragSkontoGaeb
    {
      // Gaeb counterpart, based on the Gaeb gross total, which has already been converted by Kurs.
      get { return BruttoGesamtWertGaeb - (Buchungsmodus && IstFremdwährung ? WindowsControlLibrary.Misc.FMath.Round(QStGesamtBetrag / Kurs, 2) : QStGesamtBetrag); }
    }

    /// <summary>
    /// Gibt den Belegrabatt an. Dieser gilt grundsätzlich für die gesamte Position.
    /// </summary>
    public override decimal BelegRabatt
    {
      get
      {
        return this.belegRabatt;
      }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Belegrabatt"),
          this.belegRabatt,
          value
        );
        this.belegRabatt = value;
      }
    }

    /// <summary>
    /// Position zeigt auf dieses Feld wenn bereits eine Bezahlung vorgenommen wurde. Darüber wird die Rechnung bezahlt.
    /// </summary>
    public decimal BereitsBezahlt
    {
      get { return bereitsBezahlt; }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Bereits bezahlt"),
          this.bereitsBezahlt,
          value
        );
        this.bereitsBezahlt = value;
      }
    }

    /// <summary>
    /// Bruttogesamtwert des Beleges.
    /// </summary>
    public decimal BruttoGesamtWert
    {
      get
      {
        // In booking mode with a foreign currency, the cached gross total is divided by Kurs and
        // rounded to two places.
        decimal retValue;
        if (GaebModus)
          retValue = BruttoGesamtWertGaeb;
        else
        {
          UpdateStats();

          retValue = bruttoGesamtwert;
          // The conversion runs only outside the GAEB branch. BruttoGesamtWertGaeb already
          // converts in Buchungsmodus.
          if (Buchungsmodus && IstFremdwährung)
            retValue = WindowsControlLibrary.Misc.FMath.Round(retValue / Kurs, 2);
        }
        return retValue;
      }
    }

    /// <summary>
    /// Auch GAEB Bruttogesamtwert
    /// </summary>
    public decimal BruttoGesamtWertGaeb
    {
      get
      {
        // Refreshes the statistics and converts by Kurs in booking mode with a foreign currency.
        UpdateStats();
        decimal retValue = bruttoGesamtWertGaeb;
        if (Buchungsmodus && IstFremdwährung)
          retValue = WindowsControlLibrary.Misc.FMath.Round(retValue / Kurs, 2);
        return retValue;
      }
    }

    /// <summary>
    /// Enthält den Energiekosten-Zuschlag des Belegs. <returns>decimal</returns>
    /// </summary>
    public override decimal EnergiekostenZuschlag
    {
      get
      {
        return this.energiekostenZuschlag;
      }
      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Belegzuschlag"),
          this.energiekostenZuschlag,
          value
        );
        this.energiekostenZuschlag = value;
      }
    }

    /// <summary>
    /// Gesamtbetrag des Beleges (Brutto oder Netto)
    /// </summary>
    public decimal Gesamtwert
    {
      get
      {
        // Picks the gross or net total according to the Beleg's BruttoNetto setting; GaebModus
        // delegates to the Gaeb variant.
        if (GaebModus)
          return GesamtwertGaeb;
        else
          return BruttoNetto == BruttoNetto.Brutto ? BruttoGesamtWert : NettoGesamtWert;
      }
    }

    /// <summary>
    /// Gesamtbetrag AUCH GAEB des Beleges (Brutto oder Netto)
    /// </summary>
    public decimal GesamtwertGaeb
    {
      get
      {
        return BruttoNetto == BruttoNetto.Brutto ? BruttoGesamtWertGaeb : NettoGesamtWertGaeb;
      }
    }

    /// <summary>
    /// Wechselkurs.
    /// </summary>
    public decimal Kurs
    {
      get
      {
        return kurs;
      }

      set
      {
        History.OnUpdateValue(
          Sprachtools.Translate("Kurs"),
          this.kurs,
          value
        );
        this.kurs = value;
      }
    }

    /// <summary>
    /// Gewinn des Beleges.
    /// </summary>
    public decimal Marge
    {
      // Returns the cached field without calling UpdateStats, so its value depends on an earlier
      // refresh.
      get { return marge; }
    }

    /// <summary>
    /// Gibt den NettoGesamtwert des Beleges an.
    /// </summary>
    public decimal NettoGesamtWert
    {
      get
      {
        decimal retValue;
        if (GaebModus)
          retValue = NettoGesamtWertGaeb;
        else
        {
          UpdateStats();

          retValue = nettoGesamtwert;

          // Same as in BruttoGesamtWert: in GaebModus, NettoGesamtWertGaeb has already divided by
          // Kurs in Buchungsmodus.
          if (Buchungsmodus && IstFremdwährung)
            retValue = WindowsControlLibrary.Misc.FMath.Round(retValue / Kurs, 2);
        }
        return retValue;
      }
    }

    /// <summary>
    /// Auch GAEB Gesamtwert.
    /// </summary>
    public decimal NettoGesamtWertGaeb
    {
      get
      {
        // Refreshes the statistics, then converts by Kurs in booking mode with a foreign currency.
        UpdateStats();
        decimal retValue = nettoGesamtWertGaeb;
        if (Buchungsmodus && IstFremdwährung)
          retValue = WindowsControlLibrary.Misc.FMath.Round(retValue / Kurs, 2);
        return retValue;
      }
      // Writes the unconverted cached field directly; the getter still applies the Kurs conversion
      // when it reads it.
      set { nettoGesamtWertGaeb = value; }
    }

    /// <summary>
    /// Gibt den Gesamt-Skontobetrag (Gewinn, Warengruppe und Mehrwertsteuer) mit Rundung an.
    /// </summary>
    public decimal QStGesamtBetrag
    {
      get
      {
        // Sums the three cached discount parts without UpdateStats and without currency
        // conversion, so it relies on an earlier refresh and returns amounts in the Beleg's
        // currency.
        return qStGewinnBetrag + qStMwStBetrag + qStGwStBetrag;
      }
    }

    /// <summary>
    /// Gibt den Skonto-Gewinnbetrag mit Rundung an.
    /// <returns>decimal</returns>
    /// </summary>
    public decimal QStGewinnBetrag
    {
      get
      {
        // Unlike QStGesamtBetrag, this getter refreshes the statistics first and converts by Kurs,
        // rounded to two places, in booking mode with a foreign currency.
        UpdateStats();

        decimal retValue = qStGewinnBetrag;
        if (Buchungsmodus && IstFremdwährung)
          retValue = WindowsControlLibrary.Misc.FMath.Round(retValue / Kurs, 2);
        return retValue;
      }
    }
    #endregion Getter / Setter.
  }
}
