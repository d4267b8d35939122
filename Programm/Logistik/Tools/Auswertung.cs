/*
 * Builds the report data for one vehicle over a date range as a DataSet, in one of three shapes
 * chosen by the Auswertungstyp passed to the constructor: a trip log with a header, a cost list
 * with a header, or a single tax summary row. Callers first set Von, Bis, FahrzeugID and the
 * filter and show flags through the properties, then call FillDataSet, which runs one fill method
 * and replaces the set exposed by Daten. Every fill method reads the Fahrzeug created when
 * FahrzeugID is set, so that property must be assigned before FillDataSet. The trip log and its
 * filter text also read Fahrer when EinFahrer is true. Each query is assembled as SQL text from
 * the Fahrtenbuch and Fahrzeugereignisse table descriptors and runs over the connection captured
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using Logistik.Fuhrpark;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace Logistik.Tools;

public class Auswertung
{
    /// <summary>
    /// Result of the most recent FillDataSet call, read through Daten; it stays null until a fill
    /// method has run.
    /// </summary>
    private DataSet ds;

    /// <summary>
    /// Header table of the trip log; only fillFahrtenbuch assigns it, and it builds the relation to
    /// the trip rows from it.
    /// </summary>
    private DataTable dtk;

    private DateTime von;

    private DateTime bis;

    private Fahrerdaten fahrer;

    private Auswertungstyp typ;

    private Fahrzeug fz;

    private DbConnection dbConn;

    /// <summary>
    /// When true, the trip log keeps only the trips of Fahrer and the header names that driver, so
    /// Fahrer must be non-null in that case.
    /// </summary>
    private bool einFahrer;

    /// <summary>
    /// The three filter flags choose the column that textFilter is matched in. The query checks
    /// them in the order StartZiel, Nutzung, Bemerkungen and applies only the first one set, while
    /// makefilter names every flag that is set.
    /// </summary>
    private bool filterInBemerkungen;

    private bool filterInNutzung;

    private bool filterInStartZiel;

    private bool showFahrerNamen;

    /// <summary>
    /// The show flags default to false, and each false flag excludes trips of that use type from
    /// the trip log; trips with a use ID outside these three types are not excluded by them.
    /// </summary>
    private bool showGeschäft;

    private bool showPrivat;

    private bool showWA;

    private int fahrzeugID;

    private FahrtenbuchTable ftab = Tables.Fahrtenbuch;

    private FahrzeugereignisseTable ergtab = Tables.Fahrzeugereignisse;

    /// <summary>
    /// Holds the value already escaped by DbTools.Escape; an empty string means no text filter.
    /// </summary>
    private string textFilter = "";

    public DataSet Daten => ds;

    public Fahrerdaten Fahrer
    {
        get
        {
            return fahrer;
        }
        set
        {
            fahrer = value;
        }
    }

    public DateTime Bis
    {
        get
        {
            return bis;
        }
        set
        {
            bis = value;
        }
    }

    public DateTime Von
    {
        get
        {
            return von;
        }
        set
        {
            von = value;
        }
    }

    public bool EinFahrer
    {
        get
        {
            return einFahrer;
        }
        set
        {
            einFahrer = value;
        }
    }

    public bool FilterInBemerkungen
    {
        get
        {
            return filterInBemerkungen;
        }
        set
        {
            filterInBemerkungen = value;
        }
    }

    public bool FilterInNutzung
    {
        get
        {
            return filterInNutzung;
        }
        set
        {
            filterInNutzung = value;
        }
    }

    public bool FilterInStartZiel
    {
        get
        {
            return filterInStartZiel;
        }
        set
        {
            filterInStartZiel = value;
        }
    }

    public bool ShowFahrerNamen
    {
        get
        {
            return showFahrerNamen;
        }
        set
        {
            showFahrerNamen = value;
        }
    }

    public bool ShowGeschäft
    {
        get
        {
            return showGeschäft;
        }
        set
        {
            showGeschäft = value;
        }
    }

    public bool ShowPrivat
    {
        get
        {
            return showPrivat;
        }
        set
        {
            showPrivat = value;
        }
    }

    public bool ShowWA
    {
        get
        {
            return showWA;
        }
        set
        {
            showWA = value;
        }
    }

    /// <summary>
    /// The vehicle is created only on the first assignment; any later assignment throws an
    /// ArgumentException, so one instance serves a single vehicle.
    /// </summary>
    public int FahrzeugID
    {
        get
        {
            return fahrzeugID;
        }
        set
        {
            fahrzeugID = value;
            if (fz == null)
            {
                fz = new Fahrzeug(User.Current, fahrzeugID);
                return;
            }

            throw new ArgumentException(Sprachtools.Translate("Fahrzeug war schon gesetzt."));
        }
    }

    public string TextFilter
    {
        get
        {
            return textFilter;
        }
        set
        {
            // The escaped text is what the LIKE conditions embed, and the getter returns it in
            // that escaped form too, which is also what makefilter prints.
            textFilter = DbTools.Escape(value);
        }
    }

    public Auswertung(Auswertungstyp Typ)
    {
        typ = Typ;
        // The connection is taken once here, so every later query of this instance uses it even if
        // DbConnection.Current changes afterwards.
        dbConn = DbConnection.Current;
    }

    /// <summary>
    /// A type other than the three handled cases runs no fill method and leaves Daten unchanged.
    /// </summary>
    public void FillDataSet()
    {
        switch (typ)
        {
            case Auswertungstyp.Kosten:
                fillKosten();
                break;
            case Auswertungstyp.Fahrtenbuch:
                fillFahrtenbuch();
                break;
            case Auswertungstyp.Steuerbetrachtung:
                fillSteuer();
                break;
        }
    }

    /// <summary>
    /// Produces a one-row Kopf table and a Fahrten table. Every trip row carries contentID 1, so
    /// the relation added at the end links all trips to that single header row.
    /// </summary>
    private void fillFahrtenbuch()
    {
        ds = new DataSet("Fahrtenbuchdaten");
        dtk = new DataTable("Kopf");
        dtk.Columns.Add("kopfID", typeof(int));
        dtk.Columns.Add("Kennzeichen", typeof(string));
        dtk.Columns.Add("HalterName", typeof(string));
        dtk.Columns.Add("Halterstrasse", typeof(string));
        dtk.Columns.Add("Halterplzort", typeof(string));
        dtk.Columns.Add("Filter", typeof(string));
        dtk.Columns.Add("Zeitraumvon", typeof(string));
        dtk.Columns.Add("KmStandAnfang", typeof(decimal));
        dtk.Columns.Add("KmStandEnde", typeof(decimal));
        dtk.Columns.Add("G AnteilKM", typeof(decimal));
        dtk.Columns.Add("G AnteilPro", typeof(decimal));
        dtk.Columns.Add("P AnteilKM", typeof(decimal));
        dtk.Columns.Add("P AnteilPro", typeof(decimal));
        dtk.Columns.Add("WA AnteilKM", typeof(decimal));
        dtk.Columns.Add("WA AnteilPro", typeof(decimal));
        dtk.Columns.Add("kmImBericht", typeof(decimal));
        dtk.Columns.Add("FahrzeugTyp", typeof(string));
        dtk.Columns.Add("FahrzeugMarke", typeof(string));
        dtk.Columns.Add("ShowFahrer", typeof(bool));
        string zeitraum = von.ToShortDateString() + " bis " + bis.ToShortDateString();
        // Start reading is the km start value of the earliest booked, non-cancelled trip of the
        // vehicle departing at or after von. The driver, text and use filters do not apply to it,
        // so the reading covers the whole vehicle.
        string kmStandAnfang = dbConn.gettext("SELECT " + ftab.fpKmStandAnfang.ColumnName + " FROM " + ftab.TableName + " WHERE " + ftab.DatetimeAbfahrt.ColumnName + " >= '" + FBToolkit.MakeDBDateString(von) + "' AND " + ftab.FahrzeugID.ColumnName + " = " + fahrzeugID + " AND " + ftab.bStorniert.ColumnName + " = 0 AND " + ftab.bVerbucht.ColumnName + " = 1 ORDER BY " + ftab.DatetimeAbfahrt.ColumnName + " ASC LIMIT 1");
        // End reading is the km end value of the latest booked, non-cancelled trip arriving at or
        // before bis, chosen by sorting descending and taking one row.
        string kmStandEnde = dbConn.gettext("SELECT " + ftab.fpKmStandEnde.ColumnName + " FROM " + ftab.TableName + " WHERE " + ftab.DatetimeAnkunft.ColumnName + " <= '" + FBToolkit.MakeDBDateString(bis) + "' AND " + ftab.FahrzeugID.ColumnName + " = " + fahrzeugID + " AND " + ftab.bStorniert.ColumnName + " = 0 AND " + ftab.bVerbucht.ColumnName + " = 1 order by " + ftab.DatetimeAnkunft.ColumnName + " DESC LIMIT 1");
        Anschrift anschriftHalter = fz.AnschriftHalter;
        // kmImBericht is the end reading minus the start reading, e.g. 13,340 minus 12,500 gives
        // 840. The six share columns start at 0 and are filled after the trip loop.
        dtk.Rows.Add(1, fz.Kennzeichen, fz.HalterName, anschriftHalter.Straße, anschriftHalter.Plz + " - " + anschriftHalter.Ort, makefilter(), zeitraum, kmStandAnfang, kmStandEnde, 0.0m, 0.0m, 0.0m, 0.0m, 0.0m, 0.0m, Convert.ToDecimal(kmStandEnde) - Convert.ToDecimal(kmStandAnfang), fz.Typ, fz.Marke, showFahrerNamen);
        ds.Tables.Add(dtk);
        DataTable dtFahrten = new DataTable("Fahrten");
        dtFahrten.Columns.Add("contentID", typeof(int));
        dtFahrten.Columns.Add("Abfahrt", typeof(DateTime));
        dtFahrten.Columns.Add("Ankunft", typeof(DateTime));
        dtFahrten.Columns.Add("VonOrt", typeof(string));
        dtFahrten.Columns.Add("NachOrt", typeof(string));
        dtFahrten.Columns.Add("Route", typeof(string));
        dtFahrten.Columns.Add("Entfernung", typeof(decimal));
        dtFahrten.Columns.Add("KmStandEnde", typeof(decimal));
        dtFahrten.Columns.Add("Nutzung", typeof(string));
        dtFahrten.Columns.Add("Kategorie", typeof(string));
        dtFahrten.Columns.Add("Fahrer", typeof(string));
        dtFahrten.Columns.Add("Storniert", typeof(int));
        dtFahrten.Columns.Add("Zweck", typeof(string));
        dtFahrten.Columns.Add("count", typeof(int));
        // Both bounds are inclusive and only booked trips are selected. Cancelled trips are not
        // filtered out here; they are kept as rows and only excluded from the km sums.
        string statement = "SELECT fb.*, fr.aRoute FROM fahrtenbuch fb  LEFT JOIN fahrzeugroute fr ON fb.FahrzeugRouteID = fr.FahrzeugRouteID WHERE " + ftab.FahrzeugID.ColumnName + " = " + fahrzeugID + " AND " + ftab.DatetimeAbfahrt.ColumnName + " >= '" + FBToolkit.MakeDBDateString(von) + "' AND " + ftab.DatetimeAnkunft.ColumnName + " <= '" + FBToolkit.MakeDBDateString(bis) + "' AND " + ftab.bVerbucht.ColumnName + " = 1";
        if (einFahrer)
        {
            // A driver from the personnel list is matched on PersID, any other driver on
            // LeihArbID, using the same Fahrer.ID.
            if (fahrer.IsPersonal)
            {
                statement = statement + " AND " + ftab.PersID.ColumnName + " = " + fahrer.ID;
            }
            else
            {
                statement = statement + " AND " + ftab.LeihArbID.ColumnName + " = " + fahrer.ID;
            }
        }

        // Only the first flag set in this order adds a condition, and a text filter with none of
        // the flags set adds nothing.
        if (textFilter != "")
        {
            if (filterInStartZiel)
            {
                statement = statement + " AND (" + ftab.aVonOrt.ColumnName + " LIKE '%" + textFilter + "%' OR " + ftab.aNachOrt.ColumnName + " LIKE '%" + textFilter + "%')";
            }
            else if (filterInNutzung)
            {
                statement = statement + " AND " + ftab.aNutzung.ColumnName + " LIKE '%" + textFilter + "%'";
            }
            else if (filterInBemerkungen)
            {
                statement = statement + " AND " + ftab.aBemerkungen.ColumnName + " LIKE '%" + textFilter + "%'";
            }
        }

        if (!showGeschäft)
        {
            statement = statement + " AND NOT (" + ftab.NutzungsID.ColumnName + " = " + NutzungsArt.Geschäftlich.ID + ")";
        }

        if (!showPrivat)
        {
            statement = statement + " AND NOT (" + ftab.NutzungsID.ColumnName + " = " + NutzungsArt.Privat.ID + ")";
        }

        if (!showWA)
        {
            statement = statement + " AND NOT (" + ftab.NutzungsID.ColumnName + " = " + NutzungsArt.Wohnung.ID + ")";
        }

        // Ascending departure order defines the row order and therefore the count value each trip
        // row receives.
        statement = statement + " ORDER BY " + ftab.DatetimeAbfahrt.ColumnName + " ASC";
        ZephirDataTable fahrten = new ZephirDataTable(dbConn, statement);
        // The header table is already in the DataSet at this point, so after this exception Daten
        // holds a set without the Fahrten table.
        if (fahrten.RowCount < 1)
        {
            throw new ArgumentException(Sprachtools.Translate("Die von Ihnen gewählten Einstellungen führen zu einem Bericht ohne Fahrten."));
        }
        // The array is indexed directly by NutzungsArt ID, so every ID that occurs in the trips
        // must be below 4.
        decimal[] kmJeNutzung = new decimal[4];
        kmJeNutzung[NutzungsArt.Keiner.ID] = 0.0m;
        kmJeNutzung[NutzungsArt.Geschäftlich.ID] = 0.0m;
        kmJeNutzung[NutzungsArt.Privat.ID] = 0.0m;
        kmJeNutzung[NutzungsArt.Wohnung.ID] = 0.0m;
        for (int i = 0; i < fahrten.RowCount; i++)
        {
            // Cancelled trips still become rows but add nothing to the per-use km totals.
            if (fahrten[i, ftab.bStorniert.ColumnName].ToString() == "0")
            {
                kmJeNutzung[Convert.ToInt32(fahrten[i, ftab.NutzungsID.ColumnName])] += Convert.ToDecimal(fahrten[i, ftab.fpEntfernung.ColumnName]);
            }

            string route = fahrten[i, "aRoute"].ToString();
            // A route that reads as the text NULL is shown as an empty string.
            if (route == "NULL")
            {
                route = "";
            }

            // count is the zero-based position in the result, and the Zweck column receives the
            // trip remarks.
            dtFahrten.Rows.Add(1, (DateTime)fahrten[i, ftab.DatetimeAbfahrt.ColumnName], (DateTime)fahrten[i, ftab.DatetimeAnkunft.ColumnName], fahrten[i, ftab.aVonOrt.ColumnName].ToString(), fahrten[i, ftab.aNachOrt.ColumnName].ToString(), route, Convert.ToDecimal(fahrten[i, ftab.fpEntfernung.ColumnName]), Convert.ToDecimal(fahrten[i, ftab.fpKmStandEnde.ColumnName]), NutzungsArt.GetByID(Convert.ToInt32(fahrten[i, ftab.NutzungsID.ColumnName])).KurzBez, fahrten[i, ftab.aNutzung.ColumnName].ToString(), fahrten[i, ftab.aFahrerVorname.ColumnName].ToString() + ", " + fahrten[i, ftab.aFahrerName.ColumnName].ToString(), Convert.ToInt32(fahrten[i, ftab.bStorniert.ColumnName]), fahrten[i, ftab.aBemerkungen.ColumnName], i);
        }

        ds.Tables.Add(dtFahrten);
        // The header is the only row of the first table added to the set.
        DataRow kopf = ds.Tables[0].Rows[0];
        kopf["G AnteilKM"] = kmJeNutzung[NutzungsArt.Geschäftlich.ID];
        kopf["P AnteilKM"] = kmJeNutzung[NutzungsArt.Privat.ID];
        kopf["WA AnteilKM"] = kmJeNutzung[NutzungsArt.Wohnung.ID];
        // The total covers only the three listed use types, so trips of type Keiner affect neither
        // the percentages nor the total. Example: 300 business, 100 private and 100 commute km
        // give 500 km and shares of 60, 20 and 20 percent.
        decimal kmGesamt = kmJeNutzung[NutzungsArt.Geschäftlich.ID] + kmJeNutzung[NutzungsArt.Privat.ID] + kmJeNutzung[NutzungsArt.Wohnung.ID];
        kopf["G AnteilPro"] = kmJeNutzung[NutzungsArt.Geschäftlich.ID] / kmGesamt * 100.0m;
        kopf["P AnteilPro"] = kmJeNutzung[NutzungsArt.Privat.ID] / kmGesamt * 100.0m;
        kopf["WA AnteilPro"] = kmJeNutzung[NutzungsArt.Wohnung.ID] / kmGesamt * 100.0m;
        // Both columns hold 1 in every row, so the relation is one header to all trips.
        ds.Relations.Add(dtk.Columns[0], dtFahrten.Columns[0]);
    }

    /// <summary>
    /// Produces a one-row Kopf table and a Kosten table linked through contentID 1. The event date
    /// bounds are exclusive here, unlike the inclusive bounds of the trip log.
    /// </summary>
    private void fillKosten()
    {
        ds = new DataSet("Kostendaten");
        DataTable dtKopf = new DataTable("Kopf");
        dtKopf.Columns.Add("kopfID", typeof(int));
        dtKopf.Columns.Add("Kennzeichen", typeof(string));
        dtKopf.Columns.Add("HalterName", typeof(string));
        dtKopf.Columns.Add("Halterstrasse", typeof(string));
        dtKopf.Columns.Add("Halterplzort", typeof(string));
        dtKopf.Columns.Add("Zeitraumvon", typeof(string));
        dtKopf.Columns.Add("Währungssymbol", typeof(string));
        dtKopf.Columns.Add("FahrzeugMarke", typeof(string));
        dtKopf.Columns.Add("FahrzeugTyp", typeof(string));
        string zeitraum = von.ToShortDateString() + Sprachtools.Translate(" bis ") + bis.ToShortDateString();
        Anschrift anschriftHalter = fz.AnschriftHalter;
        dtKopf.Rows.Add(1, fz.Kennzeichen, fz.HalterName, anschriftHalter.Straße, anschriftHalter.Plz + " - " + anschriftHalter.Ort, zeitraum, FBToolkit.GetWährung(), fz.Marke, fz.Typ);
        ds.Tables.Add(dtKopf);
        DataTable dtKosten = new DataTable("Kosten");
        dtKosten.Columns.Add("contentID", typeof(int));
        dtKosten.Columns.Add("Datum", typeof(DateTime));
        dtKosten.Columns.Add("BelegNr", typeof(string));
        dtKosten.Columns.Add("Text", typeof(string));
        dtKosten.Columns.Add("BruttoBetrag", typeof(decimal));
        dtKosten.Columns.Add("UST", typeof(decimal));
        dtKosten.Columns.Add("USTAbs", typeof(decimal));
        dtKosten.Columns.Add("NettoBetrag", typeof(decimal));
        dtKosten.Columns.Add("count", typeof(int));
        ZephirDataTable ereignisse = new ZephirDataTable(dbConn, "select * from " + ergtab.TableName + " where " + ergtab.FahrzeugID.ColumnName + " = " + fahrzeugID + " and " + ergtab.DatetimeDatum.ColumnName + " > '" + FBToolkit.MakeDBDateString(von) + "' AND " + ergtab.DatetimeDatum.ColumnName + " < '" + FBToolkit.MakeDBDateString(bis) + "' order by " + ergtab.DatetimeDatum.ColumnName + " asc");
        for (int i = 0; i < ereignisse.RowCount; i++)
        {
            // The stored cost is a gross amount and the stored tax value is a rate in percent.
            decimal netto = (decimal)ereignisse[i, ergtab.fpKosten.ColumnName];
            decimal ust = (decimal)ereignisse[i, ergtab.fpUST.ColumnName];
            // Net is gross times 100 over 100 plus rate, e.g. 119 at 19 percent gives 100.
            netto *= 100m / (100m + ust);
            // Tax is taken as gross minus net, so before rounding net and tax add up exactly to
            // the gross amount, here 19.
            ust = (decimal)ereignisse[i, ergtab.fpKosten.ColumnName] - netto;
            // UST holds the rate and USTAbs the tax amount. Only the derived tax and net amounts
            // are rounded to two places.
            dtKosten.Rows.Add(1, (DateTime)ereignisse[i, ergtab.DatetimeDatum.ColumnName], ereignisse[i, ergtab.aBelegNr.ColumnName].ToString(), ereignisse[i, ergtab.aBezeichnung.ColumnName].ToString(), (decimal)ereignisse[i, ergtab.fpKosten.ColumnName], (decimal)ereignisse[i, ergtab.fpUST.ColumnName], Math.Round(ust, 2), Math.Round(netto, 2), i);
        }

        ds.Tables.Add(dtKosten);
        ds.Relations.Add(dtKopf.Columns[0], dtKosten.Columns[0]);
    }

    /// <summary>
    /// Produces a single Kopf row with no detail table and no relation. All trip and cost sums use
    /// exclusive date bounds and leave out cancelled or unbooked trips.
    /// </summary>
    private void fillSteuer()
    {
        ds = new DataSet("Steuerbetrachtungsdaten");
        DataTable dtKopf = new DataTable("Kopf");
        dtKopf.Columns.Add("Kennzeichen", typeof(string));
        dtKopf.Columns.Add("Marke/Typ", typeof(string));
        dtKopf.Columns.Add("Zeitraumvon", typeof(DateTime));
        dtKopf.Columns.Add("Zeitraumbis", typeof(DateTime));
        dtKopf.Columns.Add("Währung", typeof(string));
        dtKopf.Columns.Add("HalterName", typeof(string));
        dtKopf.Columns.Add("Halterstrasse", typeof(string));
        dtKopf.Columns.Add("Halterplzort", typeof(string));
        dtKopf.Columns.Add("Abschreibungsbetrag", typeof(decimal));
        dtKopf.Columns.Add("Abschreibungsbetragimbericht", typeof(decimal));
        dtKopf.Columns.Add("KmImBericht", typeof(decimal));
        dtKopf.Columns.Add("Abschreibungsdauer_monate", typeof(string));
        dtKopf.Columns.Add("AbschreibungBis", typeof(DateTime));
        dtKopf.Columns.Add("AbschreibungProMonat", typeof(decimal));
        dtKopf.Columns.Add("MonateImBericht", typeof(string));
        dtKopf.Columns.Add("KostenImBerichtbrutto", typeof(decimal));
        dtKopf.Columns.Add("KostenImBerichtnetto", typeof(decimal));
        dtKopf.Columns.Add("USTsatz", typeof(decimal));
        dtKopf.Columns.Add("AbzugsfähigeUST", typeof(decimal));
        dtKopf.Columns.Add("GesamteUST", typeof(decimal));
        dtKopf.Columns.Add("KmPrivat", typeof(decimal));
        dtKopf.Columns.Add("KmWA", typeof(decimal));
        dtKopf.Columns.Add("BruttoListenpreis", typeof(decimal));
        dtKopf.Columns.Add("Pauschalbetrag", typeof(decimal));
        Anschrift anschriftHalter = fz.AnschriftHalter;
        // This total spans all use types of the vehicle, including trips without a use type,
        // unlike the trip log total.
        decimal kmGesamt = Convert.ToDecimal(dbConn.gettext("SELECT SUM(" + ftab.fpEntfernung.ColumnName + ") FROM " + ftab.TableName + " WHERE " + ftab.FahrzeugID.ColumnName + " = " + fz.ID + " AND " + ftab.bStorniert.ColumnName + " = 0 AND " + ftab.bVerbucht.ColumnName + " = 1 AND " + ftab.DatetimeAbfahrt.ColumnName + " > '" + FBToolkit.MakeDBDateString(von) + "' AND " + ftab.DatetimeAnkunft.ColumnName + " < '" + FBToolkit.MakeDBDateString(bis) + "'"));
        decimal kmPrivat = Convert.ToDecimal(dbConn.gettext("SELECT SUM(" + ftab.fpEntfernung.ColumnName + ") FROM " + ftab.TableName + " WHERE " + ftab.FahrzeugID.ColumnName + " = " + fz.ID + " AND " + ftab.bStorniert.ColumnName + " = 0 AND " + ftab.bVerbucht.ColumnName + " = 1 AND " + ftab.DatetimeAbfahrt.ColumnName + " > '" + FBToolkit.MakeDBDateString(von) + "' AND " + ftab.DatetimeAnkunft.ColumnName + " < '" + FBToolkit.MakeDBDateString(bis) + "' AND " + ftab.NutzungsID.ColumnName + " = " + NutzungsArt.Privat.ID));
        decimal kmWA = Convert.ToDecimal(dbConn.gettext("SELECT SUM(" + ftab.fpEntfernung.ColumnName + ") FROM " + ftab.TableName + " WHERE " + ftab.FahrzeugID.ColumnName + " = " + fz.ID + " AND " + ftab.bStorniert.ColumnName + " = 0 AND " + ftab.bVerbucht.ColumnName + " = 1 AND " + ftab.DatetimeAbfahrt.ColumnName + " > '" + FBToolkit.MakeDBDateString(von) + "' AND " + ftab.DatetimeAnkunft.ColumnName + " < '" + FBToolkit.MakeDBDateString(bis) + "' AND " + ftab.NutzungsID.ColumnName + " = " + NutzungsArt.Wohnung.ID));
        // The first column computes the tax part of each gross amount in SQL, gross times rate
        // over 100 plus rate, and has no alias, so the loop reads it by index 0.
        ZephirDataTable kosten = new ZephirDataTable(dbConn, "SELECT (" + ergtab.fpKosten.ColumnName + " * (" + ergtab.fpUST.ColumnName + " /(100 + " + ergtab.fpUST.ColumnName + "))), " + ergtab.fpKosten.ColumnName + ", " + ergtab.fpUST.ColumnName + " FROM " + ergtab.TableName + " WHERE " + ergtab.FahrzeugID.ColumnName + " = " + fz.ID + " AND " + ergtab.DatetimeDatum.ColumnName + " > '" + FBToolkit.MakeDBDateString(von) + "' AND " + ergtab.DatetimeDatum.ColumnName + " < '" + FBToolkit.MakeDBDateString(bis) + "'");
        decimal kostenBrutto = 0m;
        decimal ustGesamt = 0m;
        for (int i = 0; i < kosten.RowCount; i++)
        {
            kostenBrutto += (decimal)kosten[i, ergtab.fpKosten.ColumnName];
            ustGesamt += Convert.ToDecimal(kosten[i, 0]);
        }

        decimal ustAbzugsfähig = 0m;
        decimal abschreibungsbetrag;
        // The depreciable amount is the purchase price minus the deductible share of the tax it
        // contains. With price 11,900 and rate 19 the tax part is 1,900, so Hundert gives 10,000,
        // Fünfzig 10,950 and Keine 11,900. The deductible running-cost tax follows the same share,
        // and any other value gives 0 depreciation and no deductible tax.
        switch (fz.USTVorabzug)
        {
            case var art when art == VorsteuerabzugsArt.Keine:
                abschreibungsbetrag = fz.Anschaffungspreis;
                ustAbzugsfähig = 0m;
                break;
            case var art when art == VorsteuerabzugsArt.Fünfzig:
                abschreibungsbetrag = fz.Anschaffungspreis - fz.Anschaffungspreis * (fz.UST / (100m + fz.UST)) / 2m;
                ustAbzugsfähig = ustGesamt / 2m;
                break;
            case var art when art == VorsteuerabzugsArt.Hundert:
                abschreibungsbetrag = fz.Anschaffungspreis - fz.Anschaffungspreis * (fz.UST / (100m + fz.UST));
                ustAbzugsfähig = ustGesamt;
                break;
            default:
                abschreibungsbetrag = 0m;
                break;
        }

        int monateImBericht = 0;
        DateTime beginnAfA = fz.BeginnAfA.Datum;
        // Last depreciation month is the start plus the duration minus one month, e.g. a start in
        // January 2020 with 36 months ends in December 2022.
        DateTime afaEnde = beginnAfA.AddMonths(fz.DauerAfA - 1);
        if (afaEnde > bis)
        {
            // Counts calendar months including the year. For example March to May gives 3,
            // November to February gives 4.
            monateImBericht = (bis.Year - von.Year) * 12 + bis.Month - von.Month + 1;
        }
        else
        {
            monateImBericht = (bis.Year - von.Year) * 12 + bis.Month - von.Month + 1;
            // When depreciation ends before bis, one month is dropped for each month that the end
            // lies before bis. Example: report January to December 2022 with an end in September
            // 2022 counts 12 months, the loop runs for October, November and December, and 9
            // remain.
            while (monateImBericht > 0 && afaEnde.Year * 12 + afaEnde.Month < bis.Year * 12 + bis.Month)
            {
                monateImBericht--;
                afaEnde = afaEnde.AddMonths(1);
            }
        }

        // Monthly depreciation is the amount divided by the duration, and the report share is that
        // times the months counted, e.g. 10,000 over 36 months is about 277.78 per month and 2,500
        // for 9 months. A duration of 0 yields 0 for both, and net costs are gross costs minus the
        // deductible tax.
        dtKopf.Rows.Add(fz.Kennzeichen, fz.Marke + " " + fz.Typ, von, bis, FBToolkit.GetWährung(), fz.HalterName, anschriftHalter.Straße, anschriftHalter.Plz + " - " + anschriftHalter.Ort, abschreibungsbetrag, (fz.DauerAfA == 0) ? 0m : (abschreibungsbetrag / fz.DauerAfA * monateImBericht), kmGesamt, fz.DauerAfA.ToString(), fz.BeginnAfA.Datum.AddMonths(fz.DauerAfA - 1), (fz.DauerAfA == 0) ? 0m : (abschreibungsbetrag / fz.DauerAfA), monateImBericht.ToString(), kostenBrutto, (kostenBrutto - ustAbzugsfähig), fz.UST, ustAbzugsfähig, ustGesamt, kmPrivat, kmWA, fz.Listenpreis, 1000m);
        ds.Tables.Add(dtKopf);
    }

    /// <summary>
    /// Builds the multi-line filter description for the trip log header: use types, then driver,
    /// then the text filter. Each of the first two parts ends with a line break.
    /// </summary>
    private string makefilter()
    {
        string text = "";
        if (showGeschäft && showPrivat && showWA)
        {
            text += Sprachtools.Translate("Fahrt-Arten: Alle Arten (G / P / W-A)\n");
        }
        else
        {
            text += Sprachtools.Translate("Fahrt-Arten: ");
            if (showGeschäft)
            {
                text += Sprachtools.Translate("Geschäftlich, ");
            }

            if (showPrivat)
            {
                text += Sprachtools.Translate("Privat, ");
            }

            if (showWA)
            {
                text += Sprachtools.Translate("Wohnung/Arbeitsplatz ");
            }

            // Removes the trailing comma and space when the last chosen type is business or
            // private, e.g. the text ending in Privat followed by a comma becomes one ending in
            // Privat. With commute chosen the text ends in a space instead and stays as it is.
            if (text[text.Length - 2] == ',')
            {
                text = text.Remove(text.Length - 2, 2);
            }

            text += "\n";
        }

        if (einFahrer)
        {
            text += Sprachtools.Translate("Fahrer: {0}\n", fahrer.Name);
        }
        else
        {
            text += Sprachtools.Translate("Alle Fahrer\n");
        }

        if (textFilter != "")
        {
            if (filterInStartZiel)
            {
                text += Sprachtools.Translate("Orte oder ");
            }

            if (filterInNutzung)
            {
                text += Sprachtools.Translate("Nutzungen oder ");
            }

            if (filterInBemerkungen)
            {
                text += Sprachtools.Translate("Infos ");
            }

            // Looks for the translated word in the five characters starting six from the end and
            // cuts the last five characters. For example, text ending in Nutzungen oder with a
            // trailing space becomes text ending in Nutzungen with a trailing space, so a trailing
            // joiner is not printed.
            if (text.IndexOf(Sprachtools.Translate("oder"), text.Length - 6, 5) != -1)
            {
                text = text.Remove(text.Length - 5, 5);
            }

            text = text + Sprachtools.Translate("enthalten \"{0}\"", textFilter);
        }

        return text;
    }
}
