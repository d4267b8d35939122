/*
 * Gives a posting record its public properties and keeps each looked-up object (account, cost
 * center, tax key, currency) in step with the ID or number field stored next to it. Getters mostly
 * build the object lazily from the stored ID through KontoFactory, LoadSpeicherobjekt or a
 * constructor with the current user, and setters write the object's ID back. Sammelkonto picks
 * SammelkontoVK or SammelkontoEK from the account types of both sides, and AktStSchl copies the
 * accounts of tax key slot 0 into the related account properties. Split accounts are read from,
 * and written to, a table chosen by whether the instance is a WiederkehrendeBuchung, and saving
 * removes the old rows first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;

namespace ReWeModul.Buchung.Data
{
  public partial class Standardbuchung : ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
  {
    public IKontoInterface KontoSoll
    {
      get
      {
        // Because && binds tighter than ||, this branch runs when a stored ID exists, or when a
        // cached account with a valid ID and a known type exists.
        if (kontoSollID != 0 || kontoSoll != null && kontoSoll.ID.IsValidID() &&
            kontoArtSoll != null)
        {
          // Reload when nothing is cached, or when the cached Sach- or PersonKonto reports a
          // changed row-lock version, so a stale account is not returned after another edit.
          if (kontoSoll == null || kontoSoll is SachKonto && ((SachKonto)kontoSoll).RowLockerVersionChanged ||
              kontoSoll is PersonKonto && ((PersonKonto)kontoSoll).RowLockerVersionChanged)
          {
            // Sachkonten are looked up by ID, but Kunde and Lieferant accounts by account number,
            // so both fields must be kept filled for the matching type.
            if (kontoArtSoll == KontoArt.Sachkonto)
              kontoSoll = KontoFactory.CreateKonto(user, kontoSollID, kontoArtSoll);
            else if (kontoArtSoll == KontoArt.Kunde ||
                     kontoArtSoll == KontoArt.Lieferant)
              kontoSoll = KontoFactory.CreateKonto(user, kontoSollNr, kontoArtSoll);
            else
              kontoSoll = null;
          }
        }
        else if (kontoSollNr != 0)
        {
          // Without an ID only number-based types can be resolved; a Sachkonto known only by its
          // number cannot be found here and raises an ApplicationException.
          if (kontoArtSoll != KontoArt.Sachkonto)
            kontoSoll = KontoFactory.CreateKonto(user, kontoSollNr, kontoArtSoll);
          else
            throw new ApplicationException(Sprachtools.Translate(
              "Es wurde leider keine ID im Quellcode vergeben und der Datensatz konnt nicht gefunden werden."));
        }
        else
          kontoSoll = null;

        return kontoSoll;
      }
      set
      {
        // The setter takes number, type and ID from the given account, so the getter can rebuild
        // it later from those fields.
        kontoSoll = value;
        if (kontoSoll != null)
        {
          kontoSollNr = kontoSoll.KontoNr;
          kontoArtSoll = kontoSoll.KontoArt;
          kontoSollID = kontoSoll.ID;
        }
        else
        {
          kontoSollNr = 0;
          kontoArtSoll = null;
        }
      }
    }

    public IKontoInterface Sammelkonto
    {
      get
      {
        // Both sides must resolve, or no Sammelkonto applies. Kunde is checked before Lieferant,
        // so a posting with a Kunde account on one side and a Lieferant account on the other
        // returns SammelkontoVK.
        if (KontoSoll != null && KontoHaben != null)
        {
          if (KontoSoll.KontoArt.ID == KontoArt.Kunde.ID ||
              KontoHaben.KontoArt.ID == KontoArt.Kunde.ID)
            return SammelkontoVK;
          if (KontoSoll.KontoArt.ID == KontoArt.Lieferant.ID ||
              KontoHaben.KontoArt.ID == KontoArt.Lieferant.ID)
            return SammelkontoEK;
        }

        return null;
      }
      set
      {
        // Only the collective account matching the current account types is kept, and the other
        // one is cleared. If either side is missing, or the assigned value is null, both are
        // cleared, and their getters then fall back to the defaults.
        if (KontoHaben != null && KontoSoll != null && value != null)
        {
          if (KontoSoll.KontoArt.ID == KontoArt.Kunde.ID ||
              KontoHaben.KontoArt.ID == KontoArt.Kunde.ID)
          {
            SammelkontoVK = value;
            SammelkontoEK = null;
          }
          else if (KontoSoll.KontoArt.ID == KontoArt.Lieferant.ID ||
                   KontoHaben.KontoArt.ID == KontoArt.Lieferant.ID)
          {
            SammelkontoEK = value;
            SammelkontoVK = null;
          }
          else
          {
            SammelkontoEK = null;
            SammelkontoVK = null;
          }
        }
        else
        {
          SammelkontoEK = null;
          SammelkontoVK = null;
        }
      }
    }

    public IKontoInterface SammelkontoEK
    {
      get
      {
        // With no cached object and no ID, the default Verbindlichkeitenkonto from the FiBu
        // parameters is used and its ID is stored. Clearing the property therefore makes the next
        // read return that default rather than null.
        if (sammelkontoEK == null)
        {
          if (sammelkontoEKID != 0)
          {
            sammelkontoEK = KontoFactory.CreateKonto(user, sammelkontoEKID, KontoArt.Sachkonto);
          }
          else
          {
            sammelkontoEK = fibuParameter.Verbindlichkeitenkonto;
            sammelkontoEKID = sammelkontoEK.ID;
          }
        }
        else if (sammelkontoEKID == 0)
        {
          sammelkontoEKID = sammelkontoEK.ID;
        }

        return sammelkontoEK;
      }
      set
      {
        sammelkontoEK = value;
        if (sammelkontoEK != null)
          sammelkontoEKID = sammelkontoEK.ID;
        else
          sammelkontoEKID = 0;
      }
    }

    public IKontoInterface SammelkontoVK
    {
      get
      {
        // Same lazy pattern as SammelkontoEK, except that the default comes from
        // fibuParameter.Forderungenkonto.
        if (sammelkontoVK == null)
        {
          if (sammelkontoVKID != 0)
          {
            sammelkontoVK = KontoFactory.CreateKonto(user, sammelkontoVKID, KontoArt.Sachkonto);
          }
          else
          {
            sammelkontoVK = fibuParameter.Forderungenkonto;
            sammelkontoVKID = sammelkontoVK.ID;
          }
        }
        else if (sammelkontoVKID == 0)
        {
          sammelkontoVKID = sammelkontoVK.ID;
        }

        return sammelkontoVK;
      }
      set
      {
        sammelkontoVK = value;
        if (sammelkontoVK != null)
          sammelkontoVKID = sammelkontoVK.ID;
        else
          sammelkontoVKID = 0;
      }
    }

    public IKontoInterface QStGwStManuellKonto
    {
      get => qStGwStManuellKonto;
      set => qStGwStManuellKonto = value;
    }

    public Steuerschlüssel AktStSchl
    {
      get
      {
        // Slot 0 of the tax key array is the active key, and an empty slot is replaced by the null
        // tax key so the lookups below always have an object.
        if (stSchl[0] == null)
          stSchl[0] = FiBuParameter.NullSteuerschlüssel;

        // Reading the property has side effects: it overwrites ErlösKonto, KostenKonto, VStKonto,
        // SkontoKonto and MwstKonto with the key's accounts, so manual changes to those accounts
        // are lost on the next read.
        ErlösKonto = stSchl[0].Erlöskonto;
        KostenKonto = stSchl[0].Kostenkonto;
        VStKonto = stSchl[0].VstKonto;
        SkontoKonto = stSchl[0].SkontoKonto;

        // With SollBesteuerung the key's MwStKonto is used, otherwise its MwStNFKonto.
        if (fibuParameter.SollBesteuerung)
          MwstKonto = stSchl[0].MwStKonto;
        else
          MwstKonto = stSchl[0].MwStNFKonto;

        return stSchl[0];
      }
      set
      {
        if (value == null)
          stSchl[0] = FiBuParameter.NullSteuerschlüssel;
        else
          stSchl[0] = value;

        ErlösKonto = stSchl[0].Erlöskonto;
        KostenKonto = stSchl[0].Kostenkonto;
        VStKonto = stSchl[0].VstKonto;
        SkontoKonto = stSchl[0].SkontoKonto;

        if (fibuParameter.SollBesteuerung)
          MwstKonto = stSchl[0].MwStKonto;
        else
          MwstKonto = stSchl[0].MwStNFKonto;
      }
    }

    public Steuerschlüssel[] Steuerschlüssel
    {
      get => stSchl;
      set => stSchl = value;
    }

    public Steuerschlüssel QStSchlüsselGewinn
    {
      get
      {
        // While the stored ID is valid, every read loads the key again from storage, so the object
        // passed to the setter is replaced by a freshly loaded one on the next read.
        if (qStSchlüsselGewinnID.IsValidID())
          qStSchlüsselGewinn = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGewinnID);
        return qStSchlüsselGewinn;
      }
      set
      {
        qStSchlüsselGewinnID = value == null ? 0 : value.ID;
        qStSchlüsselGewinn = value;
      }
    }

    public Steuerschlüssel QStSchlüsselMwSt
    {
      get
      {
        if (qStSchlüsselMwStID.IsValidID())
          qStSchlüsselMwSt = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselMwStID);
        return qStSchlüsselMwSt;
      }
      set
      {
        qStSchlüsselMwStID = value == null ? 0 : value.ID;
        qStSchlüsselMwSt = value;
      }
    }

    public Steuerschlüssel QStSchlüsselGwSt
    {
      get
      {
        if (qStSchlüsselGwStID.IsValidID())
          qStSchlüsselGwSt = FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGwStID);
        return qStSchlüsselGwSt;
      }
      set
      {
        qStSchlüsselGwStID = value == null ? 0 : value.ID;
        qStSchlüsselGwSt = value;
      }
    }

    public Kostenstelle KSTSoll
    {
      get
      {
        // The cost center is built once from its ID and then cached. Changing KSTSollID directly
        // does not clear this cache.
        if (kstSoll == null && kstSollID.IsValidID())
          kstSoll = new Kostenstelle(user, kstSollID);
        return kstSoll;
      }
      set
      {
        kstSoll = value;
        kstSollID = kstSoll == null ? 0 : kstSoll.ID;
      }
    }

    public Kostenstelle KSTHaben
    {
      get
      {
        if (kstHaben == null && kstHabenID.IsValidID())
          kstHaben = new Kostenstelle(user, kstHabenID);
        return kstHaben;
      }
      set
      {
        kstHaben = value;
        kstHabenID = kstHaben == null ? 0 : kstHaben.ID;
      }
    }

    public Kostenstelle KTRSoll
    {
      get
      {
        if (ktrSoll == null && ktrSollID.IsValidID())
          ktrSoll = new Kostenstelle(user, ktrSollID);
        return ktrSoll;
      }
      set
      {
        ktrSoll = value;
        ktrSollID = ktrSoll == null ? 0 : ktrSoll.ID;
      }
    }

    public Kostenstelle KTRHaben
    {
      get
      {
        if (ktrHaben == null && ktrHabenID.IsValidID())
          ktrHaben = new Kostenstelle(user, ktrHabenID);
        return ktrHaben;
      }
      set
      {
        ktrHaben = value;
        ktrHabenID = ktrHaben == null ? 0 : ktrHaben.ID;
      }
    }

    public Währung Währung
    {
      get
      {
        // Loaded lazily by ID. The setter stores ID 0 for null and recomputes isFremdwährung by
        // comparing against the current Mandant's currency; the getter does not update that flag.
        if (währung == null) währung = Währung.GetByID(währungID);
        return währung;
      }
      set
      {
        währung = value;
        währungID = value != null ? value.ID : 0;
        isFremdwährung = !(währungID == Mandant.Current.WährungID);
      }
    }

    public bool Aufteilen
    {
      get => aufteilen;
      set => aufteilen = value;
    }

    public bool DatevAktiv
    {
      get => datevAktiv;
      set => datevAktiv = value;
    }

    public bool Deleted
    {
      get => deleted;
      set => deleted = value;
    }


    /// <summary>
    /// Without row-version info, only the new-record flag decides whether the record counts as
    /// being edited.
    /// </summary>
    public bool Editiermodus => rowVersionInfo == null ? isnew : rowVersionInfo.Editiermodus;

    public bool IsFremdwährung => isFremdwährung;

    public bool IsNew
    {
      get => isnew;
      set => isnew = value;
    }

    public decimal Kurs
    {
      get => kurs;
      set => kurs = value;
    }

    public bool ExistierenVerknüpfteBuchungen
    {
      get
      {
        // Linked postings are loaded once per instance. The EU and non-EU properties below read
        // the flags without loading, so they show unloaded values until this property has been
        // read.
        if (!verknüpfteBuchungenGeladen)
        {
          BuchungenLaden();
          verknüpfteBuchungenGeladen = true;
        }

        return verknüpfteNichtEUBuchungenExistieren || verknüpfteEUBuchungenExistieren;
      }
    }

    public bool ExistierenVerknüpfteNichtEUBuchungen => verknüpfteNichtEUBuchungenExistieren;

    public bool ExistierenVerknüpfteEUBuchungen => verknüpfteEUBuchungenExistieren;

    /// <summary>
    /// A posting counts as a cash posting if it has a cash receipt ID, or if its origin is Kasse.
    /// </summary>
    public bool KassenBuchung => KassenbelegID != 0 || Herkunft == Herkunft.Kasse;

    public bool MehrkontenBuchung
    {
      get
      {
        var bolMWSTZeilenExists = false;
        var sachkontenliste = new Dictionary<int, SachKonto>();

        foreach (var vorgang in Buchungsvorgänge)
        {
          if (vorgang.GegenKonto != null && vorgang.GegenKonto is SachKonto)
            if (((SachKonto)vorgang.GegenKonto).Funktion == KontoFunktion.Mehrwertst ||
                ((SachKonto)vorgang.GegenKonto).Funktion == KontoFunktion.Vorst)
              if (!sachkontenliste.ContainsKey(vorgang.GegenKonto.ID))
                sachkontenliste.Add(vorgang.GegenKonto.ID, (SachKonto)vorgang.GegenKonto);
          if (vorgang.Konto != null && vorgang.Konto is SachKonto)
            if (((SachKonto)vorgang.Konto).Funktion == KontoFunktion.Mehrwertst ||
                ((SachKonto)vorgang.Konto).Funktion == KontoFunktion.Vorst)
              if (!sachkontenliste.ContainsKey(vorgang.Konto.ID))
                sachkontenliste.Add(vorgang.Konto.ID, (SachKonto)vorgang.Konto);
          // Splitbuchung walks all Buchungsvorgänge again on every loop pass.
          if (sachkontenliste.Count > 1 && !Splitbuchung)
          {
            bolMWSTZeilenExists = true;
            break;
          }
        }

        return bolMWSTZeilenExists;
      }
    }

    public string BearbeiterName => bearbeiterID.IsValidID() ? User.GetVollname(bearbeiterID) : "";

    public bool Modified
    {
      get => modified;
      set => modified = value;
    }

    public bool Splitbuchung
    {
      get
      {
        var isSplit = false;

        // A line with a GegenKonto object but GegenKontonr 0 marks the posting as a split.
        foreach (var buchungsvorgang in Buchungsvorgänge)
          if (buchungsvorgang.GegenKonto != null && buchungsvorgang.GegenKontonr == 0)
          {
            isSplit = true;
            break;
          }

        return isSplit;
      }
    }

    public decimal Betrag
    {
      get => betrag;
      set => betrag = value;
    }

    /// <summary>
    /// Sum of the three QSt parts; for example, 10 + 5 + 2 gives 17.
    /// </summary>
    public decimal QStGesamtBetrag => qStGewinnBetrag + qStMwStBetrag + qStGwStBetrag;

    public decimal QStGewinnBetrag
    {
      get => qStGewinnBetrag;
      set => qStGewinnBetrag = value;
    }

    public decimal QStMwStBetrag
    {
      get => qStMwStBetrag;
      set => qStMwStBetrag = value;
    }

    public decimal QStGwStBetrag
    {
      get => qStGwStBetrag;
      set => qStGwStBetrag = value;
    }

    public decimal QStGwStSteuersatz
    {
      get => qStGwStSteuersatz;
      set => qStGwStSteuersatz = value;
    }

    public decimal Zahlbetrag
    {
      get => zahlbetrag;
      set => zahlbetrag = value;
    }

    public int ID => BuchungID;

    public int EUBuchungID
    {
      get => euBuchungID;
      set => euBuchungID = value;
    }

    public int KassenbelegID
    {
      get => kassenbelegID;
      set => kassenbelegID = value;
    }

    public int KSTSollID
    {
      get => kstSollID;
      set => kstSollID = value;
    }

    public int KSTHabenID
    {
      get => kstHabenID;
      set => kstHabenID = value;
    }

    public int KTRSollID
    {
      get => ktrSollID;
      set => ktrSollID = value;
    }

    public int KTRHabenID
    {
      get => ktrHabenID;
      set => ktrHabenID = value;
    }

    public int NachkommaStelle => fibuParameter.NachkommaStelle;

    public int Nummer
    {
      get => nummer;
      set => nummer = value;
    }

    public static string KonsistenzWarnung_OPSumme => Sprachtools.Translate(
      "Die Gesamtsumme der Offenen Posten entspricht nicht dem Saldo!\n");

    public static string KonsistenzWarnung_Saldenvortrag => Sprachtools.Translate(
      "Es existiert bereits eine Rechnungsbuchung oder eine Saldenkorrekturbuchung.\n");

    public static string KonsistenzWarnung_Summe => Sprachtools.Translate(
      "Die Buchung ist inkonsistent.\nDie Summe der Soll-Buchungen entspricht nicht den Summen der Haben-Buchungen.\nEs wird dringend empfohlen den Vorgang abzubrechen und als Administrator im Menü Dienste die Sach- und Personenkonten zu validieren.");

    public int UrBelegID
    {
      get => urBelegID;
      set => urBelegID = value;
    }

    public string Kostenstelle => kostenstelle;

    public string Kostenträger => kostenträger;

    protected void AufgeteilteKontenLaden()
    {
      // The list is always cleared first, so repeated loads do not add duplicate entries.
      Splitkonten.Clear();

      if (Aufteilen)
      {
        // Table and key column depend on the runtime type, so WiederkehrendeBuchung rows and
        // ordinary posting rows are stored separately; the numeric ID is concatenated into the SQL
        // text.
        var stmtSplit = "SELECT * FROM " + (this is WiederkehrendeBuchung ? "wkSplitkonto" : "buchungsplitkonto") +
                        " WHERE " + (this is WiederkehrendeBuchung ? "WKBuchungID" : "BuchungID") + " =" +
                        ID.ToString();

        using (var reader = dbConn.getResultReaderEx(stmtSplit))
        {
          while (reader.Read())
          {
            var support = new Hilfskonto();
            support.ID = reader.GetInt32(this is WiederkehrendeBuchung ? "WKSplitkontoID" : "BuchungSplitkontoID");
            support.KontoSeite = KontoSeite.GetByID(reader.GetInt32("ekontoseite"));
            support.KontoArt = KontoArt.GetByID(reader.GetInt32("eKontoArt"));
            support.LeistungsDatum = reader.GetZephirDate("dateLeistungsDatum");
            // Nullable foreign keys are read as 0 when the column is empty.
            support.KontoID = reader.GetNullsafeInt("KontoID", 0);
            support.KostenStellenID = reader.GetNullsafeInt("KostenstelleID", 0);
            support.KostenträgerID = reader.GetNullsafeInt("KostentraegerID", 0);
            support.SteuerschlüsselID = reader.GetNullsafeInt("SteuerschluesselID", 0);
            support.BuchungText = reader.GetString("aBuchungText");
            support.BruttoNetto = BruttoNetto.GetByID(reader.GetInt32("eBruttoNetto"));
            support.Betrag = reader.GetDecimal("fpBetrag");
            support.SteuerBetrag = reader.GetDecimal("fpSteuerBetrag");
            support.Steuersatz = reader.GetDecimal("fpSteuersatz");
            support.StSchlWert = reader.GetDecimal("fpStSchlWert");
            // This field gets the owner's ID for both kinds of posting.
            support.WiederKehrendeBuchungID = ID;
            Splitkonten.Add(support);
          }
        }

        // If Aufteilen is set but no rows exist, the list is rebuilt through
        // SplitkontenAktualisieren and the flag is cleared, so the record is no longer treated as
        // split.
        if (Splitkonten.Count < 1)
        {
          SplitkontenAktualisieren();
          Aufteilen = false;
        }
      }
      else
      {
        SplitkontenAktualisieren();
      }
    }

    protected void AufgeteilteKontenSpeichern()
    {
      // Existing rows are removed before inserting, so saving replaces the stored set rather than
      // adding to it. When Aufteilen is false, this leaves no rows at all.
      SplitkontenLöschen(false);

      if (Aufteilen)
        foreach (var support in Splitkonten)
        {
          // -1 marks a missing cost center or cost unit before the value goes through
          // DbConnection.NullsafeInt for the nullable column.
          var ksID = support.Kostenstelle != null ? support.Kostenstelle.ID : -1;
          var ktID = support.Kostenträger != null ? support.Kostenträger.ID : -1;

          // The generated key is written back to each Hilfskonto, so the in-memory entries match
          // the newly inserted rows.
          support.ID = dbConn.InsertValues_ID(
            this is WiederkehrendeBuchung ? "wkSplitkonto" : "buchungsplitkonto",
            new Parameter(this is WiederkehrendeBuchung ? "WKBuchungID" : "BuchungID", ID),
            new Parameter("ekontoseite", support.KontoSeite),
            new Parameter("KontoID", support.KontoID),
            new Parameter("eKontoArt", support.KontoArt),
            new Parameter("KostenstelleID", DbConnection.NullsafeInt(ksID)),
            new Parameter("KostentraegerID", DbConnection.NullsafeInt(ktID)),
            new Parameter("SteuerschluesselID", support.Steuerschlüssel.ID),
            new Parameter("aBuchungText", support.BuchungText),
            new Parameter("eBruttoNetto", support.BruttoNetto),
            new Parameter("dateLeistungsDatum", support.LeistungsDatum),
            new Parameter("fpBetrag", support.Betrag),
            new Parameter("fpSteuersatz", support.Steuersatz),
            new Parameter("fpSteuerBetrag", support.SteuerBetrag),
            new Parameter("fpStSchlWert", support.StSchlWert)
          );
        }
    }
  }
}
