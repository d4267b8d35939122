using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

namespace WaWi.MehrwertsteuerUmstellung;

/// <summary>
/// Gesamtmehrwertsteuerumstellung
/// </summary>
public class Gesamtmehrwertumstellung
{
    /// <summary>
    /// Connection is taken from DbConnection.Current when the object is built, so later statements
    /// run on that connection even if Current changes afterwards.
    /// </summary>
    private DbConnection dbConn;

    private FiBuModul.FiBuEinrichtung.FiBuParameter fibuParam;
    public ZephirDate Umstellungsdatum;

    /// <summary>
    /// Liste der Mehrwertsteuerumstellungen
    /// </summary>
    public List<Mehrwertsteuerumstellung> Umstellungen = new();

    /// <summary>
    /// Der neue Steuerschlüssel für BelegüberführungDO
    /// </summary>
    public FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselBelegüberführung;

    public decimal AlterSteuersatzNormal;
    public decimal AlterSteuersatzErmäßigt;
    public decimal NeuerSteuersatzNormal;
    public decimal NeuerSteuersatzErmäßigt;
    public decimal ReferenzAlterSteuersatzNormal;
    public decimal ReferenzAlterSteuersatzErmäßigt;
    public decimal ReferenzNeuerSteuersatzNormal;
    public decimal ReferenzNeuerSteuersatzErmäßigt;


    /// <summary>
    /// Der Konstruktor
    /// </summary>
    public Gesamtmehrwertumstellung()
    {
        fibuParam = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter();
        dbConn = DbConnection.Current;

        // Order matters: the normal-rate switch goes into Umstellungen first and the reduced one
        // second, and Ausführung and Speichern process them in that order.
        Mehrwertsteuerumstellung NormalSötzige = new(false, fibuParam);
        Umstellungen.Add(NormalSötzige);

        AlterSteuersatzNormal = NormalSötzige.AlterSteuersatz;
        NeuerSteuersatzNormal = NormalSötzige.NeuerSteuersatz;
        ReferenzAlterSteuersatzNormal = NormalSötzige.ReferenzAlterSteuersatz;
        ReferenzNeuerSteuersatzNormal = NormalSötzige.ReferenzNeuerSteuersatz;

        Mehrwertsteuerumstellung ErmäßigteSötzige = new(true, fibuParam);
        Umstellungen.Add(ErmäßigteSötzige);

        AlterSteuersatzErmäßigt = ErmäßigteSötzige.AlterSteuersatz;
        NeuerSteuersatzErmäßigt = ErmäßigteSötzige.NeuerSteuersatz;
        ReferenzAlterSteuersatzErmäßigt = ErmäßigteSötzige.ReferenzAlterSteuersatz;
        ReferenzNeuerSteuersatzErmäßigt = ErmäßigteSötzige.ReferenzNeuerSteuersatz;

        // The switch date comes from the normal-rate object only; the reduced-rate object's date
        // is not read here.
        Umstellungsdatum = NormalSötzige.Umstellungsdatum;
    }


    /// <summary>
    /// Der Konstruktor lädt die alten Steuersätze
    /// </summary>
    /// <param name="FibuParam"></param>
    public Gesamtmehrwertumstellung(FiBuModul.FiBuEinrichtung.FiBuParameter FibuParam)
    {
        fibuParam = FibuParam;
        dbConn = DbConnection.Current;
        // This constructor leaves Umstellungen empty, so Ausführung, BelegüberprüfungAktivierung
        // and Speichern do nothing on such an instance; it only serves the rate checks.
        AlteSteuersätzeLaden();
    }


    /// <summary>
    /// Fragt die alten Steuersätze aus der Datenbank ab
    /// </summary>
    public void AlteSteuersätzeLaden()
    {
        #region SQL

        // One row per rate kind (bErmaesigt) for the chart of accounts in fibuParam.SKR; with no
        // matching row all rates stay 0.
        string sql = @"SELECT fpSteuersatzAlt,fpSteuersatzNeu,bErmaesigt,dateUmstellung,fpSteuersatzAltBeleg,fpSteuersatzNeuBeleg FROM mwstumstellung WHERE eSKR =" + fibuParam.SKR.ID.ToString();

        #endregion

        using IDataReaderEx erg = dbConn.getResultReaderEx(sql);
        while (erg.Read())
        {
            bool Ermäßigt = erg.GetBoolean("bErmaesigt");

            // Every row overwrites the date, so with several rows the last one read wins.
            Umstellungsdatum = erg.GetZephirDate("dateUmstellung");

            if (Ermäßigt)
            {
                AlterSteuersatzErmäßigt = erg.GetDecimal("fpSteuersatzAlt");
                NeuerSteuersatzErmäßigt = erg.GetDecimal("fpSteuersatzNeu");
                ReferenzAlterSteuersatzErmäßigt = erg.GetDecimal("fpSteuersatzAltBeleg");
                ReferenzNeuerSteuersatzErmäßigt = erg.GetDecimal("fpSteuersatzNeuBeleg");
            }
            else
            {
                AlterSteuersatzNormal = erg.GetDecimal("fpSteuersatzAlt");
                NeuerSteuersatzNormal = erg.GetDecimal("fpSteuersatzNeu");
                ReferenzAlterSteuersatzNormal = erg.GetDecimal("fpSteuersatzAltBeleg");
                ReferenzNeuerSteuersatzNormal = erg.GetDecimal("fpSteuersatzNeuBeleg");
            }
        }
    }


    /// <summary>
    /// Die Ausführung startet die Mehrwertsteuerumstellung - unterbrechbar einzeln oder gesamt
    /// </summary>
    /// <param name="FibuEinrichten">Wenn diese Einstellung aktiviert ist, wird die Fibu übernommen (setzen der neuen Steuersätze etc.)</param>
    /// <param name="ArtikelstammKundenÜbernehmen">Wenn diese Einstellung aktiviert ist, werden Artikelstamm und Kunden übernommen</param>
    /// <param name="ErmäßigtenSteuersatzumstellen">Wenn diese Einstellung aktiviert ist, wird auch der ermäßigte Steuersatz umgestellt</param>
    /// <param name="Artikelkontenändern">Wenn dieses Angabe aktiviert ist, so werden bestehende Artikelkonten (wenn vorhanden), geändert</param>
    /// <param name="StücklistenPositionenÄndern">Wenn dieses Angabe aktiviert ist, so werden die Stücklistenpositionen zu Artikeln mit dem Steuersatz vom Stücklistenerzeugnis geändert</param>
    public void Ausführung(bool FibuEinrichten, bool ArtikelstammKundenÜbernehmen, bool ErmäßigtenSteuersatzumstellen, bool Artikelkontenändern, bool StücklistenPositionenÄndern)
    {
        foreach (Mehrwertsteuerumstellung umstellung in Umstellungen)
        {
            // The normal rate is always switched; the reduced rate only when
            // ErmäßigtenSteuersatzumstellen is set.
            if (!umstellung.Ermäßigt || ErmäßigtenSteuersatzumstellen)
            {
                //Einrichtung der Fibu - Änderung der Steuerschlüssel etc.
                if (FibuEinrichten)
                {
                    umstellung.ÜbernehmenInFiBu();
                }
                //Preisübernahme in den Artikeln und Kunden und Übernahme Steuerschlüssel
                umstellung.DatenÜbernehmen();

                // Übernahem Steuerschlüssel Artikelstamm und Kunden
                if (ArtikelstammKundenÜbernehmen)
                {
                    umstellung.ÜbernehmenInArtikelstammUndKunden(Artikelkontenändern, StücklistenPositionenÄndern);
                }
                //Umstellung der Belege abschließen - mit Übernahme der aktuellen Steuersätze diese Belege
                umstellung.VorlageBelegeUmstellen();
                umstellung.UpdateUstVaKontenzuordnung();
                // After a completed switch the reference rates are set to the old and new rates,
                // which turns on the document check for this rate kind.
                umstellung.ReferenzAlterSteuersatz = umstellung.AlterSteuersatz;
                umstellung.ReferenzNeuerSteuersatz = umstellung.NeuerSteuersatz;
                umstellung.UpdateReferenzSteuersätze();
            }
        }
    }


    /// <summary>
    /// Der Steuersatz wird in der Datenbank so eingetragen, dass dieser Steuersatz überprüft werden soll
    /// </summary>
    public void BelegüberprüfungAktivierung()
    {
        try
        {
            // All reference rates are written in one transaction, so a failure leaves neither rate
            // kind half updated.
            dbConn.BeginTransaction_OBSOLETE();

            foreach (Mehrwertsteuerumstellung umstellung in Umstellungen)
            {
                //beim ermäßigten Steuersätzen
                if (umstellung.Ermäßigt)
                {
                    // Copies the reference values held in this object (as loaded or as edited)
                    // onto each switch object before saving them.
                    umstellung.ReferenzAlterSteuersatz = ReferenzAlterSteuersatzErmäßigt;
                    umstellung.ReferenzNeuerSteuersatz = ReferenzNeuerSteuersatzErmäßigt;
                }
                else
                {
                    umstellung.ReferenzAlterSteuersatz = ReferenzAlterSteuersatzNormal;
                    umstellung.ReferenzNeuerSteuersatz = ReferenzNeuerSteuersatzNormal;
                }
                umstellung.UpdateReferenzSteuersätze();
            }
            dbConn.Commit_OBSOLETE();
        }
        catch (Exception e)
        {
            dbConn.Rollback_OBSOLETE();
            // Errors are rolled back and shown as a message, not rethrown, so callers cannot tell
            // whether it worked.
            Daten.VerweisManager.SendMessage(e.Message);
        }
    }


    /// <summary>
    /// Die Überprüfung der Belege wird deaktiviert.  Auch aktual wenn der Prozess noch nicht abgeschlossen wurde
    /// </summary>
    public void BelegüberprüfungDeaktivierung()
    {
        try
        {
            dbConn.BeginTransaction_OBSOLETE();
            // -1 marks the check as off for every row, including all charts of accounts; only the
            // old reference rate is reset, the new one stays.
            dbConn.nonquery("Update mwstumstellung SET fpSteuersatzAltBeleg = -1");
            dbConn.Commit_OBSOLETE();
            // The fields are changed only after a successful commit, so a failure keeps memory in
            // line with the database.
            ReferenzAlterSteuersatzErmäßigt = -1;
            ReferenzAlterSteuersatzNormal = -1;
        }
        catch (Exception e)
        {
            dbConn.Rollback_OBSOLETE();
            Daten.VerweisManager.SendMessage(e.Message);
        }
    }


    /// <summary>
    /// Prüft, ob der alte Steuersatz für die Belegemwstumrechnung vorliegt
    /// </summary>
    /// <param name="AktuellerSteuersatz"></param>
    public bool LiegtAlterBelegSteuersatzVor(decimal AktuellerSteuersatz)
    {
        // While the check is off both references are -1, which no real rate equals, so this
        // returns false.
        if (AktuellerSteuersatz == ReferenzAlterSteuersatzErmäßigt || AktuellerSteuersatz == ReferenzAlterSteuersatzNormal)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Prüft, ob der alte Steuersatz vorliegt (z.B. für eine ältere Rechnung)
    /// </summary>
    /// <param name="AktuellerSteuersatz">Der Steuersatz, der geprüft werden soll</param>
    public bool LiegtAlterSteuersatzVor(decimal AktuellerSteuersatz)
    {
        // Exact decimal comparison: 19 and 19.00 are equal, but a rounded or percentage-scaled
        // value will not match.
        if (AktuellerSteuersatz == AlterSteuersatzErmäßigt || AktuellerSteuersatz == AlterSteuersatzNormal)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Speichert alle Einstellungen ab
    /// </summary>
    public void Speichern()
    {
        foreach (Mehrwertsteuerumstellung umstellung in Umstellungen)
        {
            umstellung.Save();
        }
        // The date is written to every row of mwstumstellung, with no SKR filter.
        dbConn.nonquery("UPDATE mwstumstellung SET dateUmstellung = '" + DbTools.DateTimeToDBValue(Umstellungsdatum.Datum) + "'");
    }


    /// <summary>
    /// Der Methode gibt den Steuerschlüssel zum Steuersatz als Objekt zurück
    /// </summary>
    /// <param name="Steuersatz">Steuersatz</param>
    /// <param name="Einkauf">true, wenn der Einkaufssteuersatz wäre, ansonsten false.</param>
    /// <returns>Steuerschlüssel</returns>
    public FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüsselsuchen(decimal Steuersatz, bool Einkauf)
    {
        FiBuModul.Steuerschlüssel.Steuerschlüssel neuer_schlüssel = null;

        // Prüfen, ob es sich um den Default-Mwst-Schlüssel für Einkauf oder Verkauf handelt.
        if ((Einkauf && fibuParam.SteuerschlüsselEinkauf.Steuersatz == Steuersatz) || (!Einkauf && fibuParam.SteuerschlüsselVerkauf.Steuersatz == Steuersatz))
        {
            neuer_schlüssel = Einkauf ? fibuParam.SteuerschlüsselEinkauf : fibuParam.SteuerschlüsselVerkauf;
        }

        if (neuer_schlüssel == null)
        {
            // Fallback search by rate; the flag is inverted here, so it is passed as "sales"
            // rather than "purchase". The result may still be null if no key has that rate.
            neuer_schlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel.SteuerschlüsselSuchenNachSteuersatz(Steuersatz, !Einkauf);
        }
        return neuer_schlüssel;
    }
}
