/*
 * Builds the data for a printed business partner report, opens it in a print preview and keeps the
 * print options as per-user settings. The constructor loads most options from the current user's
 * stored values under this type's key, and Save writes them back under the same key names.
 * DataSetErzeugen picks the partners, either the current one or every ID returned by a rewritten
 * search query. It then fills one partner table and four detail tables (contact persons, contacts,
 * appointments, documents) from that list. DruckVorschauAnsprechpartner runs that step, passes the
 * options as report parameters and hands the detail tables to the preview as subreport data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DatabaseLibrary;
using FiBuModul.Base;
using FormularModul;
using static FormularModul.Formularmasken;
using MapiSupport.SmtpMail;
using PersonalModul;
using Daten.Wawi;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.DruckEinstellungen;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using CallaTia;
using CallaTia.Basis;

namespace WaWi.Geschäftspartner.MarketingModul;

/// <summary>
/// Each instance holds one set of options and one result. The partner list and the data set are
/// instance fields, so DataSetErzeugen adds to them on each call.
/// </summary>
public class GeschäftspartnerDruck
{
    /// <summary>
    /// Partner that is printed when NurAusgewähltenGeschäftspartnerAnzeigen is set; DataSetErzeugen
    /// adds it as the only entry of the list.
    /// </summary>
    private Geschäftspartner aktuellerGeschäftspartner;

    /// <summary>
    /// Selected contact. Its ID is compared with every listed contact when
    /// NurAusgewähltenKontaktAnzeigen is set, so it has to be assigned before DataSetErzeugen in
    /// that case.
    /// </summary>
    private Kontakt aktuellerKontakt;

    /// <summary>
    /// Selected contact person. When set and NurAusgewähltenAnsprechpartnerAnzeigen is on,
    /// AnspListe returns only this person for every partner in the list.
    /// </summary>
    private WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner aktuellerAnsprechpartner;

    /// <summary>
    /// Period choices kept in the user settings by ID. The constructor looks them up with
    /// Zeitraum.GetByID and Save writes their IDs; the fill methods filter on the date fields
    /// below, not on these.
    /// </summary>
    public Zeitraum AnspKontakteZeitraum;

    public Zeitraum BelegeZeitraum;

    public Zeitraum KontakteZeitraum;

    public Zeitraum TermineZeitraum;

    /// <summary>
    /// Date bounds for the detail lists. DateTime.MinValue means no bound and is passed on as null.
    /// A missing setting defaults to DbConnection.Current.GetDateTime(false), so the range then has
    /// a bound.
    /// </summary>
    public DateTime AnspKontakteBis;

    public DateTime AnspKontakteVon;

    public DateTime BelegeBis;

    public DateTime BelegeVon;

    public DateTime KontakteBis;

    public DateTime KontakteVon;

    public DateTime TermineBis;

    public DateTime TermineVon;

    /// <summary>
    /// Detail tables rebuilt by the fill methods. Each one is created with its columns before any
    /// early return, so DruckVorschauAnsprechpartner can read Rows.Count even when the matching
    /// option is off.
    /// </summary>
    private DataTable dtAnsprechpartner;

    private DataTable dtBelege;

    private DataTable dtKontakte;

    private DataTable dtTermine;

    /// <summary>
    /// Print options. Most are read from the user settings in the constructor, and all of them
    /// except AnsprechpartnerArchivdrucken are written back by Save. Many are also passed to the
    /// report as parameters.
    /// </summary>
    public bool AnsprechpartnerAnschrift;

    public bool AnsprechpartnerAnzeigen;

    public bool AnsprechpartnerArchivdrucken;

    public bool AnsprechpartnerBild;

    public bool AnsprechpartnerKategorien;

    public bool AnsprechpartnerKontakte;

    public bool AnsprechpartnerNotizen;

    public bool GeschäftspartnerAnschrift;

    public bool GeschäftspartnerAnzeigen;

    public bool GeschäftspartnerBelege;

    public bool GeschäftspartnerBild;

    public bool GeschäftspartnerFaktura;

    public bool GeschäftspartnerKategorien;

    public bool GeschäftspartnerKontakte;

    public bool GeschäftspartnerLetzteAktionen;

    public bool GeschäftspartnerNotizen;

    public bool GeschäftspartnerTermine;

    public bool NurAusgewähltenAnsprechpartnerAnzeigen;

    public bool NurAusgewähltenGeschäftspartnerAnzeigen;

    public bool NurAusgewähltenKontaktAnzeigen;

    public bool SeitenumbruchNachJedemAnsprechpartner;

    public bool SeitenumbruchNachJedemGeschäftspartner;

    /// <summary>
    /// Line limits for LimitString. A value of 0 keeps the whole trimmed text; any other value
    /// keeps that many lines and at most 120 characters per allowed line.
    /// </summary>
    public int AnsprechpartnerNotizenLimit;

    public int GeschäftspartnerNotizenLimit;

    public int KontaktdatenLimit;

    public int TermindatenLimit;

    /// <summary>
    /// Header text for the report, built by SetSuchParams and passed as the BerichtsInformationen
    /// parameter.
    /// </summary>
    public string BerichtsInformationen;

    /// <summary>
    /// Result data set. Only GeschäftspartnerFüllen adds its table here; the detail tables are
    /// wrapped in their own data sets for the subreports.
    /// </summary>
    private DataSet dsGeschäftspartner = new DataSet("Geschäftspartner");

    /// <summary>
    /// Partners to print, filled by DataSetErzeugen and handed to every fill method, so all tables
    /// cover the same partners in the same order.
    /// </summary>
    private IList geschäftspartner = new ArrayList();

    public GeschäftspartnerDruck()
    {
        // Defaults apply when the user has no stored value. Partner data, notes, address, picture
        // and categories print by default, only the selected partner is used, and everything about
        // contact persons is off.
        GeschäftspartnerAnzeigen = GetBool("GeschäftspartnerAnzeigen", defVal: true);
        GeschäftspartnerNotizen = GetBool("GeschäftspartnerNotizen", defVal: true);
        GeschäftspartnerAnschrift = GetBool("GeschäftspartnerAnschrift", defVal: true);
        GeschäftspartnerBild = GetBool("GeschäftspartnerBild", defVal: true);
        GeschäftspartnerFaktura = GetBool("GeschäftspartnerFaktura", defVal: false);
        GeschäftspartnerLetzteAktionen = GetBool("GeschäftspartnerLetzteAktionen", defVal: false);
        GeschäftspartnerKategorien = GetBool("GeschäftspartnerKategorien", defVal: true);
        SeitenumbruchNachJedemGeschäftspartner = GetBool("SeitenumbruchNachJedemGeschäftspartner", defVal: false);
        NurAusgewähltenGeschäftspartnerAnzeigen = GetBool("NurAusgewähltenGeschäftspartnerAnzeigen", defVal: true);
        NurAusgewähltenKontaktAnzeigen = GetBool("NurAusgewähltenKontaktAnzeigen", defVal: false);
        GeschäftspartnerTermine = GetBool("GeschäftspartnerTermine", defVal: false);
        GeschäftspartnerKontakte = GetBool("GeschäftspartnerKontakte", defVal: false);
        GeschäftspartnerBelege = GetBool("GeschäftspartnerBelege", defVal: false);
        AnsprechpartnerAnzeigen = GetBool("AnsprechpartnerAnzeigen", defVal: false);
        AnsprechpartnerAnschrift = GetBool("AnsprechpartnerAnschrift", defVal: false);
        AnsprechpartnerNotizen = GetBool("AnsprechpartnerNotizen", defVal: false);
        AnsprechpartnerBild = GetBool("AnsprechpartnerBild", defVal: false);
        AnsprechpartnerKontakte = GetBool("AnsprechpartnerKontakte", defVal: false);
        AnsprechpartnerKategorien = GetBool("AnsprechpartnerKategorien", defVal: false);
        // This option is not read from the user settings but from the shared VerweisManager value,
        // and Save does not write it.
        AnsprechpartnerArchivdrucken = VerweisManager.Instanz.GeschäftspartnerSuchPanelAnsprArchivdrucken;
        SeitenumbruchNachJedemAnsprechpartner = GetBool("SeitenumbruchNachJedemAnsprechpartner", defVal: false);
        NurAusgewähltenAnsprechpartnerAnzeigen = GetBool("NurAusgewähltenAnsprechpartnerAnzeigen", defVal: false);
        // Limits and period IDs default to 0 when nothing is stored.
        GeschäftspartnerNotizenLimit = GetInt("GeschäftspartnerNotizenLimit");
        AnsprechpartnerNotizenLimit = GetInt("AnsprechpartnerNotizenLimit");
        KontaktdatenLimit = GetInt("KontaktdatenLimit");
        TermindatenLimit = GetInt("TermindatenLimit");
        TermineZeitraum = Zeitraum.GetByID(GetInt("TermineZeitraum"));
        KontakteZeitraum = Zeitraum.GetByID(GetInt("KontakteZeitraum"));
        BelegeZeitraum = Zeitraum.GetByID(GetInt("BelegeZeitraum"));
        AnspKontakteZeitraum = Zeitraum.GetByID(GetInt("AnspKontakteZeitraum"));
        TermineVon = GetDate("TermineVon", DbConnection.Current.GetDateTime(false));
        TermineBis = GetDate("TermineBis", DbConnection.Current.GetDateTime(false));
        KontakteVon = GetDate("KontakteVon", DbConnection.Current.GetDateTime(false));
        KontakteBis = GetDate("KontakteBis", DbConnection.Current.GetDateTime(false));
        BelegeVon = GetDate("BelegeVon", DbConnection.Current.GetDateTime(false));
        BelegeBis = GetDate("BelegeBis", DbConnection.Current.GetDateTime(false));
        AnspKontakteVon = GetDate("AnspKontakteVon", DbConnection.Current.GetDateTime(false));
        AnspKontakteBis = GetDate("AnspKontakteBis", DbConnection.Current.GetDateTime(false));
        // Without a license of this type, both contact lists are switched off whatever the user
        // stored. A later Save then stores them as off.
        if (Lizenzen.GetLicenseCount(LizenzTyp.LeerefunktionID) <= 0)
        {
            AnsprechpartnerKontakte = false;
            GeschäftspartnerKontakte = false;
        }
    }

    public Geschäftspartner AktuellerGeschäftspartner
    {
        get
        {
            return aktuellerGeschäftspartner;
        }
        set
        {
            aktuellerGeschäftspartner = value;
        }
    }

    public Kontakt AktuellerKontakt
    {
        get
        {
            return aktuellerKontakt;
        }
        set
        {
            aktuellerKontakt = value;
        }
    }

    public WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner AktuellerAnsprechpartner
    {
        get
        {
            return aktuellerAnsprechpartner;
        }
        set
        {
            aktuellerAnsprechpartner = value;
        }
    }

    /// <summary>
    /// Fills dtAnsprechpartner with one row per contact person of the given partners. Archived
    /// persons are skipped unless AnsprechpartnerArchivdrucken is set. Each row carries the partner
    /// ID taken from the person's Firma.
    /// </summary>
    private void AnsprechpartnerFüllen(IList Geschäftspartner)
    {
        dtAnsprechpartner = new DataTable("Ansprechpartner");
        DataColumn colGeschäftspartnerID = dtAnsprechpartner.Columns.Add("GeschäftspartnerID", typeof(int));
        DataColumn colID = dtAnsprechpartner.Columns.Add("ID", typeof(int));
        DataColumn colName = dtAnsprechpartner.Columns.Add("Name", typeof(string));
        DataColumn colFunktion = dtAnsprechpartner.Columns.Add("Funktion", typeof(string));
        DataColumn colEmail = dtAnsprechpartner.Columns.Add("email", typeof(string));
        DataColumn colFestnetz = dtAnsprechpartner.Columns.Add("festnetz", typeof(string));
        DataColumn colMobil = dtAnsprechpartner.Columns.Add("mobil", typeof(string));
        DataColumn colFax = dtAnsprechpartner.Columns.Add("fax", typeof(string));
        DataColumn colFirm1 = dtAnsprechpartner.Columns.Add("Firm1", typeof(string));
        DataColumn colFirm2 = dtAnsprechpartner.Columns.Add("Firm2", typeof(string));
        DataColumn colFirm3 = dtAnsprechpartner.Columns.Add("Firm3", typeof(string));
        DataColumn colPlz = dtAnsprechpartner.Columns.Add("plz", typeof(string));
        DataColumn colOrt = dtAnsprechpartner.Columns.Add("ort", typeof(string));
        DataColumn colStraße = dtAnsprechpartner.Columns.Add("Straße", typeof(string));
        DataColumn colPostfach = dtAnsprechpartner.Columns.Add("postfach", typeof(string));
        DataColumn colLand = dtAnsprechpartner.Columns.Add("land", typeof(string));
        DataColumn colNotizen = dtAnsprechpartner.Columns.Add("Notizen", typeof(string));
        DataColumn colBild = dtAnsprechpartner.Columns.Add("bild", typeof(byte[]));
        DataColumn colKategorien = dtAnsprechpartner.Columns.Add("Kategorien", typeof(string));
        // The columns already exist at this return, so the preview gets an empty table with the
        // full schema when contact persons are neither shown nor needed for contacts.
        if (!AnsprechpartnerAnzeigen && !AnsprechpartnerKontakte)
        {
            return;
        }
        foreach (Geschäftspartner gp in Geschäftspartner)
        {
            // AnspListe may return the selected contact person instead of the partner's own list;
            // that person then appears once under every partner in the list.
            foreach (WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner ansprechpartner in AnspListe(gp))
            {
                if (!AnsprechpartnerArchivdrucken && ansprechpartner.Archiviert)
                {
                    continue;
                }
                DataRow dataRow = dtAnsprechpartner.NewRow();
                // The partner ID comes from the contact person's own Firma, not from gp, which
                // differs from gp when AnspListe returned the selected person for another partner.
                dataRow[colGeschäftspartnerID] = ansprechpartner.Firma.ID;
                dataRow[colID] = ansprechpartner.ID;
                dataRow[colName] = ansprechpartner.VollName;
                dataRow[colFunktion] = ansprechpartner.Funktion;
                dataRow[colFirm3] = ansprechpartner.FirmBez3;
                dataRow[colEmail] = ansprechpartner.EMail;
                // Format.Telefonnummer joins the dialling code and the number for each phone
                // column.
                dataRow[colFestnetz] = Format.Telefonnummer(ansprechpartner.Vorw, ansprechpartner.Telefon);
                dataRow[colMobil] = Format.Telefonnummer(ansprechpartner.HandyVorw, ansprechpartner.Handy);
                dataRow[colFax] = Format.Telefonnummer(ansprechpartner.FaxVorw, ansprechpartner.Fax);
                dataRow[colFirm1] = ansprechpartner.FirmBez1;
                dataRow[colFirm2] = ansprechpartner.FirmBez2;
                dataRow[colFirm3] = ansprechpartner.FirmBez3;
                dataRow[colPlz] = ansprechpartner.Anschrift.Plz;
                dataRow[colOrt] = ansprechpartner.Anschrift.Ort;
                dataRow[colStraße] = ansprechpartner.Anschrift.Straße;
                dataRow[colPostfach] = ansprechpartner.Anschrift.Postfach;
                dataRow[colLand] = ansprechpartner.Anschrift.Landname;
                // Wide pictures go into a 150 by 200 box, all others into 150 by 180. They are
                // scaled with the aspect ratio kept and centred on white (see ResizePic for a
                // worked case), then stored as BMP bytes; ConvertImageToByteArray disposes the
                // resized bitmap.
                if (AnsprechpartnerBild && ansprechpartner.ImageData != null)
                {
                    Image image = ConvertByteArrayToImage(ansprechpartner.ImageData);
                    GraphicsUnit pageUnit = GraphicsUnit.Point;
                    SizeF size = image.GetBounds(ref pageUnit).Size;
                    if (size.Width > size.Height)
                    {
                        Image bild = ResizePic(image, 150, 200, Absolut: true, Color.White, -1.0, -1.0);
                        dataRow[colBild] = ConvertImageToByteArray(bild, ImageFormat.Bmp);
                    }
                    else if (size.Height >= size.Width)
                    {
                        Image bild = ResizePic(image, 150, 180, Absolut: true, Color.White, -1.0, -1.0);
                        dataRow[colBild] = ConvertImageToByteArray(bild, ImageFormat.Bmp);
                    }
                }
                // Notes are filled whether or not AnsprechpartnerNotizen is set; that flag only
                // reaches the report as a parameter.
                dataRow[colNotizen] = LimitString(ansprechpartner.Notizen, AnsprechpartnerNotizenLimit);
                if (AnsprechpartnerKategorien)
                {
                    // Each category name is followed by CRLF, so the string ends with a line
                    // break; the categories A and B give "A\r\nB\r\n".
                    string kategorien = "";
                    foreach (Kategorie kategorie in ansprechpartner.KategorienListe.Items)
                    {
                        kategorien = kategorien + kategorie.Bezeichnung + "\r\n";
                    }
                    dataRow[colKategorien] = kategorien;
                }
                dtAnsprechpartner.Rows.Add(dataRow);
            }
        }
    }

    /// <summary>
    /// Returns the contact persons to print for one partner. With the option on and a person
    /// selected, that is a one-element array of aktuellerAnsprechpartner; otherwise it is a copy of
    /// the partner's list.
    /// </summary>
    private IList AnspListe(Geschäftspartner GP)
    {
        if (NurAusgewähltenAnsprechpartnerAnzeigen && aktuellerAnsprechpartner != null)
        {
            return new WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner[1] { aktuellerAnsprechpartner };
        }
        return new List<WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner>(GP.Ansprechpartner);
    }

    /// <summary>
    /// Fills dtBelege with the rows of one document search per partner, covering purchasing and
    /// sales, between BelegeVon and BelegeBis.
    /// </summary>
    private void BelegeFüllen(IList Geschäftspartner)
    {
        dtBelege = new DataTable("Belege");
        DataColumn colGeschäftspartnerID = dtBelege.Columns.Add("GeschäftspartnerID", typeof(int));
        DataColumn colBelegTyp = dtBelege.Columns.Add("BelegTyp", typeof(string));
        DataColumn colObjekt = dtBelege.Columns.Add("Objekt", typeof(string));
        DataColumn colPositionen = dtBelege.Columns.Add("Positionen", typeof(int));
        DataColumn colBelegnummer = dtBelege.Columns.Add("Belegnummer", typeof(string));
        DataColumn colBelegDatum = dtBelege.Columns.Add("BelegDatum", typeof(DateTime));
        DataColumn colFälligkeitsdatum = dtBelege.Columns.Add("Fälligkeitsdatum", typeof(DateTime));
        DataColumn colGesamtwert = dtBelege.Columns.Add("Gesamtwert", typeof(decimal));
        if (!GeschäftspartnerBelege)
        {
            return;
        }
        foreach (Geschäftspartner gp in Geschäftspartner)
        {
            // BelegSuche.BelegeLaden returns the SQL text that the reader below runs. A MinValue
            // date becomes null, which leaves that side of the range open.
            string query = BelegSuche.BelegeLaden("", null, gp, null, 0, (BelegeVon != DateTime.MinValue) ? new ZephirDate(BelegeVon) : null, (BelegeBis != DateTime.MinValue) ? new ZephirDate(BelegeBis) : null, WaWiBereich.EinkaufUndVerkauf, true, true, true, Suchart.AlleFelder, BelegTyp.Unknown, null, LEFsuchmodus.Equals, XMLsuchmodus.ALLE, false, false);
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(query))
            {
                while (reader.Read())
                {
                    DataRow dataRow = dtBelege.NewRow();
                    dataRow[colGeschäftspartnerID] = reader.GetInt32("GeschaeftspartnerID");
                    // The stored integer is cast to BelegTyp and printed as its short code from
                    // BelegeToolkit.
                    BelegTyp belegTyp = (BelegTyp)reader.GetInt32("BelegTyp");
                    dataRow[colBelegTyp] = BelegeToolkit.BelegTypKurzzeichen(belegTyp);
                    dataRow[colBelegnummer] = reader.GetString("belegnummer");
                    dataRow[colPositionen] = reader.GetString("positionen");
                    dataRow[colObjekt] = reader.GetString("aObjektBez");
                    dataRow[colBelegDatum] = reader.GetDateTime("dateAusgang");
                    dataRow[colFälligkeitsdatum] = reader.GetDateTime("dateFaellig");
                    decimal gesamtwert = reader.GetDecimal("fpGesamtwert");
                    BruttoNetto bruttoNetto = BruttoNetto.GetByID(reader.GetInt32("eBruttoNetto"));
                    // Net documents keep fpGesamtwert. For any other BruttoNetto value the tax
                    // amount is added and the sum is formatted with two decimals; for example 100
                    // plus 19 tax gives 119.00.
                    dataRow[colGesamtwert] = (bruttoNetto == BruttoNetto.Netto) ? gesamtwert : (gesamtwert + reader.GetDecimal("fpSteuerBetrag")).ToString("n2");
                    dtBelege.Rows.Add(dataRow);
                }
            }
        }
    }

    /// <summary>
    /// Builds an image from stored bytes. The stream is left open because a GDI+ image created from
    /// a stream keeps reading from it while the image is in use.
    /// </summary>
    private Image ConvertByteArrayToImage(byte[] MyByteArray)
    {
        try
        {
            MemoryStream stream = new MemoryStream(MyByteArray, 0, MyByteArray.Length);
            stream.Write(MyByteArray, 0, MyByteArray.Length);
            return Image.FromStream(stream, useEmbeddedColorManagement: true);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Saves the image to a byte array in the given format and then disposes the image, so the
    /// caller must not use it afterwards. On any exception the result is null.
    /// </summary>
    private byte[] ConvertImageToByteArray(Image ImageToConvert, ImageFormat FormatOfImage)
    {
        byte[] result = null;
        try
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                ImageToConvert.Save(memoryStream, FormatOfImage);
                result = memoryStream.ToArray();
            }
            ImageToConvert.Dispose();
        }
        catch (Exception ex)
        {
            ex.GetBaseException();
        }
        return result;
    }

    /// <summary>
    /// Builds the partner list once and hands it to each fill method, so every table describes the
    /// same partners. Returns dsGeschäftspartner, which holds only the partner table; the detail
    /// tables stay in the fields.
    /// </summary>
    public DataSet DataSetErzeugen(string Query)
    {
        if (!NurAusgewähltenGeschäftspartnerAnzeigen)
        {
            // Rewrites the search query so it returns only partner IDs. Each lazy select … from
            // span, matched case-insensitively and across line breaks, becomes SELECT k.KundenID
            // FROM. For example "select k.*, a.Ort from Kunden k where …" turns into "SELECT
            // k.KundenID FROM Kunden k where …". The query therefore has to name its partner table
            // k.
            Query = System.Text.RegularExpressions.Regex.Replace(Query, "select(.*?)from", "SELECT k.KundenID FROM", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            foreach (object kundenID in DbConnection.Current.getSingleColumn_Raw(Query))
            {
                // Each returned value is unboxed as int, and the full partner is then loaded one
                // at a time.
                Geschäftspartner gp = Geschäftspartner.GeschäftspartnerLaden((int)kundenID);
                geschäftspartner.Add(gp);
            }
        }
        else
        {
            // In this branch only the partner set in AktuellerGeschäftspartner is printed.
            geschäftspartner.Add(aktuellerGeschäftspartner);
        }
        GeschäftspartnerFüllen(geschäftspartner);
        AnsprechpartnerFüllen(geschäftspartner);
        KontakteFüllen(geschäftspartner);
        TermineFüllen(geschäftspartner);
        BelegeFüllen(geschäftspartner);
        return dsGeschäftspartner;
    }

    /// <summary>
    /// Builds the data, then opens the preview. It passes the options as FormParams, the partner
    /// data set as main data and each detail table as its own subreport source.
    /// </summary>
    public PreviewForm DruckVorschauAnsprechpartner(string Query)
    {
        DataSetErzeugen(Query);
        ArrayList formParams = new ArrayList();
        formParams.Add(new FormParam("BerichtsInformationen", BerichtsInformationen));
        formParams.Add(new FormParam("GeschäftspartnerAnzeigen", GeschäftspartnerAnzeigen));
        formParams.Add(new FormParam("GeschäftspartnerAnschrift", GeschäftspartnerAnschrift));
        formParams.Add(new FormParam("GeschäftspartnerNotizen", GeschäftspartnerNotizen));
        formParams.Add(new FormParam("GeschäftspartnerBild", GeschäftspartnerBild));
        formParams.Add(new FormParam("GeschäftspartnerFaktura", GeschäftspartnerFaktura));
        formParams.Add(new FormParam("GeschäftspartnerLetzteAktionen", GeschäftspartnerLetzteAktionen));
        formParams.Add(new FormParam("GeschäftspartnerKategorien", GeschäftspartnerKategorien));
        formParams.Add(new FormParam("SeitenumbruchNachJedemGeschäftspartner", SeitenumbruchNachJedemGeschäftspartner));
        // Detail sections get a true parameter only when their option is set and their table has
        // rows, so an empty table yields false.
        formParams.Add(new FormParam("GeschäftspartnerKontakte", dtKontakte.Rows.Count != 0 && GeschäftspartnerKontakte));
        formParams.Add(new FormParam("GeschäftspartnerTermine", dtTermine.Rows.Count != 0 && GeschäftspartnerTermine));
        formParams.Add(new FormParam("GeschäftspartnerBelege", dtBelege.Rows.Count != 0 && GeschäftspartnerBelege));
        formParams.Add(new FormParam("AnsprechpartnerAnzeigen", dtAnsprechpartner.Rows.Count != 0 && AnsprechpartnerAnzeigen));
        formParams.Add(new FormParam("AnsprechpartnerAnschrift", AnsprechpartnerAnschrift));
        formParams.Add(new FormParam("AnsprechpartnerNotizen", AnsprechpartnerNotizen));
        formParams.Add(new FormParam("AnsprechpartnerKategorien", AnsprechpartnerKategorien));
        formParams.Add(new FormParam("AnsprechpartnerBild", AnsprechpartnerBild));
        formParams.Add(new FormParam("SeitenumbruchNachJedemAnsprechpartner", SeitenumbruchNachJedemAnsprechpartner));
        // A DataTable can belong to only one DataSet, and these tables were never added to
        // dsGeschäftspartner, so each gets its own wrapper set here.
        DataSet dsAnsprechpartner = new DataSet("Ansprechpartner");
        dsAnsprechpartner.Tables.Add(dtAnsprechpartner);
        DataSet dsKontakte = new DataSet("Kontakte");
        dsKontakte.Tables.Add(dtKontakte);
        DataSet dsTermine = new DataSet("Termine");
        dsTermine.Tables.Add(dtTermine);
        DataSet dsBelege = new DataSet("Belege");
        dsBelege.Tables.Add(dtBelege);
        return new PreviewForm(User.Current, ModulNummer.WaWi_Marketing, Maske.Geschaeftspartner_Suche, SubMaske.Druck, 0, formParams, dsGeschäftspartner, null, null, null, -1, 0, false, true, new SubreportDataSource("AnsprechpartnerUnterbericht", dsAnsprechpartner), new SubreportDataSource("KontakteUnterbericht", dsKontakte), new SubreportDataSource("TermineUnterbericht", dsTermine), new SubreportDataSource("BelegeUnterbericht", dsBelege));
    }

    /// <summary>
    /// Adds the partner table to dsGeschäftspartner and writes one row per partner. With
    /// GeschäftspartnerAnzeigen off, each row holds only the ID.
    /// </summary>
    private void GeschäftspartnerFüllen(IList Geschäftspartner)
    {
        DataTable dtGeschäftspartner = new DataTable("Geschäftspartner");
        DataColumn colID = dtGeschäftspartner.Columns.Add("ID", typeof(int));
        DataColumn colNummer = dtGeschäftspartner.Columns.Add("nummer", typeof(int));
        DataColumn colFirm1 = dtGeschäftspartner.Columns.Add("firm1", typeof(string));
        DataColumn colFirm2 = dtGeschäftspartner.Columns.Add("firm2", typeof(string));
        DataColumn colFirm3 = dtGeschäftspartner.Columns.Add("firm3", typeof(string));
        DataColumn colEmail = dtGeschäftspartner.Columns.Add("email", typeof(string));
        DataColumn colInternet = dtGeschäftspartner.Columns.Add("internet", typeof(string));
        DataColumn colFestnetz = dtGeschäftspartner.Columns.Add("festnetz", typeof(string));
        DataColumn colMobil = dtGeschäftspartner.Columns.Add("mobil", typeof(string));
        DataColumn colFax = dtGeschäftspartner.Columns.Add("fax", typeof(string));
        DataColumn colBild = dtGeschäftspartner.Columns.Add("bild", typeof(byte[]));
        DataColumn colNotizen = dtGeschäftspartner.Columns.Add("notizen", typeof(string));
        DataColumn colPlz = dtGeschäftspartner.Columns.Add("plz", typeof(string));
        DataColumn colOrt = dtGeschäftspartner.Columns.Add("ort", typeof(string));
        DataColumn colLand = dtGeschäftspartner.Columns.Add("land", typeof(string));
        DataColumn colStraße = dtGeschäftspartner.Columns.Add("straße", typeof(string));
        DataColumn colPostfach = dtGeschäftspartner.Columns.Add("postfach", typeof(string));
        DataColumn colUmsatzABC = dtGeschäftspartner.Columns.Add("umsatzABC", typeof(string));
        DataColumn colUmsatzJahr = dtGeschäftspartner.Columns.Add("umsatzJahr", typeof(decimal));
        DataColumn colFakturaNotizen = dtGeschäftspartner.Columns.Add("fakturanotizen", typeof(string));
        DataColumn colPreisliste = dtGeschäftspartner.Columns.Add("preisliste", typeof(int));
        DataColumn colKreditlimit = dtGeschäftspartner.Columns.Add("kreditlimit", typeof(decimal));
        DataColumn colOffenePosten = dtGeschäftspartner.Columns.Add("offeneposten", typeof(decimal));
        DataColumn colBonitaetsindex = dtGeschäftspartner.Columns.Add("Bonitaetsindex", typeof(string));
        DataColumn colLetzterKontakt = dtGeschäftspartner.Columns.Add("LetzterKontakt", typeof(DateTime));
        DataColumn colLetzteKontaktart = dtGeschäftspartner.Columns.Add("LetzteKontaktart", typeof(string));
        DataColumn colLetztesAngebot = dtGeschäftspartner.Columns.Add("LetztesAngebot", typeof(DateTime));
        DataColumn colLetzteAngebotSumme = dtGeschäftspartner.Columns.Add("LetzteAngebotSumme", typeof(decimal));
        DataColumn colLetzterAuftrag = dtGeschäftspartner.Columns.Add("LetzterAuftrag", typeof(DateTime));
        DataColumn colLetzterAuftragSumme = dtGeschäftspartner.Columns.Add("LetzterAuftragSumme", typeof(decimal));
        DataColumn colLetzteRechnung = dtGeschäftspartner.Columns.Add("LetzteRechnung", typeof(DateTime));
        DataColumn colLetzteRechnungSumme = dtGeschäftspartner.Columns.Add("LetzteRechnungSumme", typeof(decimal));
        DataColumn colKategorien = dtGeschäftspartner.Columns.Add("Kategorien", typeof(string));
        dsGeschäftspartner.Tables.Add(dtGeschäftspartner);
        foreach (Geschäftspartner gp in Geschäftspartner)
        {
            DataRow dataRow = dtGeschäftspartner.NewRow();
            dataRow[colID] = gp.ID;
            if (GeschäftspartnerAnzeigen)
            {
                dataRow[colNummer] = gp.Nummer;
                dataRow[colFirm1] = gp.FirmBez1;
                dataRow[colFirm2] = gp.FirmBez2;
                dataRow[colFirm3] = gp.FirmBez3;
                dataRow[colInternet] = gp.Web;
                dataRow[colEmail] = gp.Email;
                dataRow[colFestnetz] = Format.Telefonnummer(gp.TelefonVorw, gp.Telefon);
                dataRow[colMobil] = Format.Telefonnummer(gp.MobilVorw, gp.Mobil);
                dataRow[colFax] = Format.Telefonnummer(gp.FaxVorw, gp.Fax);
                dataRow[colPlz] = gp.Anschrift.Plz;
                dataRow[colOrt] = gp.Anschrift.Ort;
                dataRow[colStraße] = gp.Anschrift.Straße;
                dataRow[colPostfach] = gp.Anschrift.Postfach;
                dataRow[colLand] = gp.Anschrift.Landname;
                // Picture handling is the same as for contact persons: 150 by 200 for wide
                // pictures, 150 by 180 otherwise, stored as BMP bytes.
                if (GeschäftspartnerBild && gp.ImageData != null)
                {
                    Image image = ConvertByteArrayToImage(gp.ImageData);
                    GraphicsUnit pageUnit = GraphicsUnit.Point;
                    RectangleF bounds = image.GetBounds(ref pageUnit);
                    if (bounds.Size.Width > bounds.Size.Height)
                    {
                        Image bild = ResizePic(image, 150, 200, Absolut: true, Color.White, -1.0, -1.0);
                        dataRow[colBild] = ConvertImageToByteArray(bild, ImageFormat.Bmp);
                    }
                    else if (bounds.Size.Height >= bounds.Size.Width)
                    {
                        Image bild = ResizePic(image, 150, 180, Absolut: true, Color.White, -1.0, -1.0);
                        dataRow[colBild] = ConvertImageToByteArray(bild, ImageFormat.Bmp);
                    }
                }
                // Notes, sales, price list, open items, last actions and credit data are filled
                // whenever the partner is shown. Flags such as GeschäftspartnerFaktura and
                // GeschäftspartnerLetzteAktionen only reach the report as parameters.
                dataRow[colNotizen] = LimitString(gp.Notizen, GeschäftspartnerNotizenLimit);
                dataRow[colUmsatzJahr] = gp.UmsatzSollJahr;
                dataRow[colUmsatzABC] = gp.ABC;
                dataRow[colFakturaNotizen] = gp.FakturaNotizen;
                dataRow[colPreisliste] = gp.Preisliste;
                dataRow[colOffenePosten] = gp.OffenePosten;
                // Last-action dates go through NullConvert, so a missing date becomes DBNull and a
                // ZephirDate becomes its DateTime.
                dataRow[colLetzterKontakt] = NullConvert(gp.KontaktDate);
                dataRow[colLetzteKontaktart] = gp.Kontaktart;
                dataRow[colLetztesAngebot] = NullConvert(gp.LetzteWerte.AngebotDate);
                dataRow[colLetzteAngebotSumme] = gp.LetzteWerte.AngebotWert;
                dataRow[colLetzterAuftrag] = NullConvert(gp.LetzteWerte.AuftragDate);
                dataRow[colLetzterAuftragSumme] = gp.LetzteWerte.AuftragWert;
                dataRow[colLetzteRechnung] = NullConvert(gp.LetzteWerte.RechnungDate);
                dataRow[colLetzteRechnungSumme] = gp.LetzteWerte.RechnungWert;
                FiBuModul.Base.Bonitaet bonitaet = gp.Bonitaet;
                dataRow[colKreditlimit] = bonitaet.Kreditlimit;
                dataRow[colBonitaetsindex] = bonitaet.BoniIndex;
                if (GeschäftspartnerKategorien)
                {
                    string kategorien = "";
                    foreach (Kategorie kategorie in gp.KategorienListe.Items)
                    {
                        // Partner categories use SubPath, while contact persons' categories use
                        // Bezeichnung; each entry ends in CRLF.
                        kategorien = kategorien + kategorie.SubPath + "\r\n";
                    }
                    dataRow[colKategorien] = kategorien;
                }
            }
            dtGeschäftspartner.Rows.Add(dataRow);
        }
    }

    /// <summary>
    /// The getters read per-user values stored under this type and the given name. The setters
    /// below write under the same keys, so renaming a key on one side only loses the stored value.
    /// </summary>
    private bool GetBool(string Keyname, bool defVal)
    {
        return User.Current.GetBoolValue(typeof(GeschäftspartnerDruck), Keyname, defVal);
    }

    private DateTime GetDate(string Keyname, DateTime defVal)
    {
        return User.Current.GetDateValue(typeof(GeschäftspartnerDruck), Keyname, defVal);
    }

    private int GetInt(string Keyname, int defVal = 0)
    {
        return User.Current.GetIntValue(typeof(GeschäftspartnerDruck), Keyname, defVal);
    }

    /// <summary>
    /// Fills dtKontakte with two kinds of rows. Partner contacts carry only GeschäftspartnerID, and
    /// contact-person contacts carry only AnsprechpartnerID. Contact-person contacts follow
    /// AnsprechpartnerAnzeigen, not AnsprechpartnerKontakte.
    /// </summary>
    private void KontakteFüllen(IList Geschäftspartner)
    {
        dtKontakte = new DataTable("Kontakte");
        DataColumn colGeschäftspartnerID = dtKontakte.Columns.Add("GeschäftspartnerID", typeof(int));
        DataColumn colAnsprechpartnerID = dtKontakte.Columns.Add("AnsprechpartnerID", typeof(int));
        DataColumn colArt = dtKontakte.Columns.Add("Art", typeof(string));
        DataColumn colZeit = dtKontakte.Columns.Add("Zeit", typeof(string));
        DataColumn colBetreff = dtKontakte.Columns.Add("Betreff", typeof(string));
        DataColumn colDaten = dtKontakte.Columns.Add("Daten", typeof(string));
        foreach (Geschäftspartner gp in Geschäftspartner)
        {
            if (GeschäftspartnerKontakte)
            {
                foreach (Kontakt kontakt in Kontakt.GeschäftspartnerKontakte(gp, (KontakteVon != DateTime.MinValue) ? new ZephirDate(KontakteVon) : null, (KontakteBis != DateTime.MinValue) ? new ZephirDate(KontakteBis) : null))
                {
                    // The condition reduces to: NurAusgewähltenKontaktAnzeigen is set and the ID
                    // differs from aktuellerKontakt's. With that option only the selected contact
                    // is kept.
                    if (NurAusgewähltenKontaktAnzeigen && (!NurAusgewähltenKontaktAnzeigen || kontakt.ID != aktuellerKontakt.ID))
                    {
                        continue;
                    }
                    DataRow dataRow = dtKontakte.NewRow();
                    dataRow[colGeschäftspartnerID] = gp.ID;
                    // Zeit is stored as text: the short date, a space, then the contact's Uhrzeit.
                    dataRow[colZeit] = kontakt.Date.Datum.ToShortDateString() + " " + kontakt.Uhrzeit;
                    dataRow[colArt] = kontakt.Kontaktart;
                    dataRow[colBetreff] = kontakt.Betreff;
                    // RTF notes are turned into plain text before LimitString cuts them to
                    // KontaktdatenLimit lines.
                    string bemerkungen = RichTextConverter.IsRichText(kontakt.Bemerkungen) ? RichTextConverter.ConvertRtfToText(kontakt.Bemerkungen) : kontakt.Bemerkungen;
                    dataRow[colDaten] = LimitString(bemerkungen, KontaktdatenLimit);
                    dtKontakte.Rows.Add(dataRow);
                }
            }
            // The partner's own contacts are done at this point. The contact-person part runs for
            // each partner, and only when contact persons are shown.
            if (!AnsprechpartnerAnzeigen)
            {
                continue;
            }
            foreach (WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner ansprechpartner in AnspListe(gp))
            {
                // Contact-person contacts use their own AnspKontakteVon and AnspKontakteBis range,
                // where MinValue again means an open side.
                foreach (Kontakt anspKontakt in Kontakt.AnsprechpartnerKontakte(ansprechpartner, (AnspKontakteVon != DateTime.MinValue) ? new ZephirDate(AnspKontakteVon) : null, (AnspKontakteBis != DateTime.MinValue) ? new ZephirDate(AnspKontakteBis) : null))
                {
                    // With NurAusgewähltenKontaktAnzeigen on, only the contact with the current
                    // contact's ID is kept, as for partner contacts above.
                    if (NurAusgewähltenKontaktAnzeigen && anspKontakt.ID != aktuellerKontakt.ID)
                    {
                        continue;
                    }
                    DataRow anspRow = dtKontakte.NewRow();
                    anspRow[colAnsprechpartnerID] = ansprechpartner.ID;
                    anspRow[colZeit] = anspKontakt.Date.Datum.ToShortDateString() + " " + anspKontakt.Uhrzeit;
                    anspRow[colArt] = anspKontakt.Kontaktart;
                    anspRow[colBetreff] = anspKontakt.Betreff;
                    string anspBemerkungen = RichTextConverter.IsRichText(anspKontakt.Bemerkungen) ? RichTextConverter.ConvertRtfToText(anspKontakt.Bemerkungen) : anspKontakt.Bemerkungen;
                    anspRow[colDaten] = LimitString(anspBemerkungen, KontaktdatenLimit);
                    dtKontakte.Rows.Add(anspRow);
                }
            }
        }
    }

    /// <summary>
    /// Trims the text. For a non-zero Limit it keeps the first Limit lines, trims each and ends
    /// each with CRLF. It then caps the result at Limit times 120 characters and trims the end.
    /// With Limit 2, "a\r\nb\r\nc" splits into "a\r", "b\r" and "c"; the first two give
    /// "a\r\nb\r\n", which ends as "a\r\nb".
    /// </summary>
    private string LimitString(string S, int Limit)
    {
        S = S.Trim();
        if (Limit == 0)
        {
            return S;
        }
        // Splitting on \n alone works for both CRLF and LF text, because the per-line Trim removes
        // the leftover \r.
        string[] zeilen = S.Split('\n');
        StringBuilder ergebnis = new StringBuilder(80 * Limit);
        for (int i = 0; i < Math.Min(Limit, zeilen.Length); i++)
        {
            ergebnis.Append(zeilen[i].Trim());
            ergebnis.Append("\r\n");
        }
        // The length cap also shortens long lines. With Limit 1, a 300-character line plus CRLF is
        // 302 characters and is cut to 120.
        return S = ergebnis.ToString().Substring(0, Math.Min(ergebnis.ToString().Length, Limit * 120)).TrimEnd();
    }

    /// <summary>
    /// Converts a ZephirDate to its DateTime and null to DBNull; any other value is returned
    /// unchanged.
    /// </summary>
    private object NullConvert(object Obj)
    {
        if (!(Obj is ZephirDate datum))
        {
            if (Obj == null)
            {
                return DBNull.Value;
            }
            return Obj;
        }
        return datum.Datum;
    }

    /// <summary>
    /// Scales Source to fit inside Width by Height with the aspect ratio kept, using the smaller of
    /// the two scale factors. MaxFactorX and MaxFactorY cap a factor only when they are greater
    /// than -1, so the -1 passed by callers means no cap and small pictures are enlarged. Returns
    /// null for a null source.
    /// </summary>
    private Image ResizePic(Image Source, int Width, int Height, bool Absolut, Color Fill, double MaxFactorX, double MaxFactorY)
    {
        if (Source != null)
        {
            double faktorX = Width / (double)Source.Width;
            if (faktorX > MaxFactorX & (MaxFactorX > -1.0))
            {
                Width = (int)(Source.Width * MaxFactorX);
                faktorX = MaxFactorX;
            }
            double faktorY = Height / (double)Source.Height;
            if (faktorY > MaxFactorY & (MaxFactorY > -1.0))
            {
                Height = (int)(Source.Height * MaxFactorY);
                faktorY = MaxFactorY;
            }
            // Example: a 300 by 100 picture into 150 by 200 gives the factors 0.5 and 2.0. The
            // smaller, 0.5, yields a 150 by 50 image.
            double faktor = ((faktorX < faktorY) ? faktorX : faktorY);
            int neueBreite = (int)(Source.Width * faktor);
            int neueHöhe = (int)(Source.Height * faktor);
            Bitmap bitmap;
            int offsetX;
            int offsetY;
            // With Absolut, the bitmap has the full target size and the image is centred; in the
            // example offsetX is 0 and offsetY is (200 - 50) / 2 = 75. Otherwise the bitmap is
            // exactly the scaled size.
            if (Absolut)
            {
                bitmap = new Bitmap(Width, Height);
                offsetX = (Width - neueBreite) / 2;
                offsetY = (Height - neueHöhe) / 2;
            }
            else
            {
                bitmap = new Bitmap(neueBreite, neueHöhe);
                offsetX = 0;
                offsetY = 0;
            }
            using Graphics graphics = Graphics.FromImage(bitmap);
            // The fill colour shows in the margins that centring leaves.
            graphics.FillRectangle(new SolidBrush(Fill), 0, 0, bitmap.Width, bitmap.Height);
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(Source, new Rectangle(offsetX, offsetY, neueBreite, neueHöhe));
            return bitmap;
        }
        return null;
    }

    /// <summary>
    /// Writes each option back under the key the constructor reads. Periods are stored by their ID,
    /// and AnsprechpartnerArchivdrucken is not written.
    /// </summary>
    public void Save()
    {
        SetBool("GeschäftspartnerAnzeigen", GeschäftspartnerAnzeigen);
        SetBool("GeschäftspartnerNotizen", GeschäftspartnerNotizen);
        SetBool("GeschäftspartnerAnschrift", GeschäftspartnerAnschrift);
        SetBool("GeschäftspartnerBild", GeschäftspartnerBild);
        SetBool("GeschäftspartnerFaktura", GeschäftspartnerFaktura);
        SetBool("GeschäftspartnerLetzteAktionen", GeschäftspartnerLetzteAktionen);
        SetBool("GeschäftspartnerKategorien", GeschäftspartnerKategorien);
        SetBool("SeitenumbruchNachJedemGeschäftspartner", SeitenumbruchNachJedemGeschäftspartner);
        SetBool("NurAusgewähltenGeschäftspartnerAnzeigen", NurAusgewähltenGeschäftspartnerAnzeigen);
        SetBool("NurAusgewähltenKontaktAnzeigen", NurAusgewähltenKontaktAnzeigen);
        SetBool("GeschäftspartnerTermine", GeschäftspartnerTermine);
        SetBool("GeschäftspartnerKontakte", GeschäftspartnerKontakte);
        SetBool("GeschäftspartnerBelege", GeschäftspartnerBelege);
        SetBool("AnsprechpartnerAnzeigen", AnsprechpartnerAnzeigen);
        SetBool("AnsprechpartnerAnschrift", AnsprechpartnerAnschrift);
        SetBool("AnsprechpartnerNotizen", AnsprechpartnerNotizen);
        SetBool("AnsprechpartnerBild", AnsprechpartnerBild);
        SetBool("AnsprechpartnerKontakte", AnsprechpartnerKontakte);
        SetBool("AnsprechpartnerKategorien", AnsprechpartnerKategorien);
        SetBool("SeitenumbruchNachJedemAnsprechpartner", SeitenumbruchNachJedemAnsprechpartner);
        SetBool("NurAusgewähltenAnsprechpartnerAnzeigen", NurAusgewähltenAnsprechpartnerAnzeigen);
        SetInt("GeschäftspartnerNotizenLimit", GeschäftspartnerNotizenLimit);
        SetInt("AnsprechpartnerNotizenLimit", AnsprechpartnerNotizenLimit);
        SetInt("KontaktdatenLimit", KontaktdatenLimit);
        SetInt("TermindatenLimit", TermindatenLimit);
        SetDate("TermineVon", TermineVon);
        SetDate("TermineBis", TermineBis);
        SetDate("KontakteVon", KontakteVon);
        SetDate("KontakteBis", KontakteBis);
        SetDate("BelegeVon", BelegeVon);
        SetDate("BelegeBis", BelegeBis);
        SetDate("AnspKontakteVon", AnspKontakteVon);
        SetDate("AnspKontakteBis", AnspKontakteBis);
        SetInt("BelegeZeitraum", BelegeZeitraum.ID);
        SetInt("TermineZeitraum", TermineZeitraum.ID);
        SetInt("KontakteZeitraum", KontakteZeitraum.ID);
        SetInt("AnspKontakteZeitraum", AnspKontakteZeitraum.ID);
    }

    private void SetBool(string Keyname, bool Val)
    {
        User.Current.SetBoolValue(typeof(GeschäftspartnerDruck), Keyname, Val);
    }

    private void SetDate(string Keyname, DateTime Val)
    {
        User.Current.SetDateValue(typeof(GeschäftspartnerDruck), Keyname, Val);
    }

    private void SetInt(string Keyname, int Val)
    {
        User.Current.SetIntValue(typeof(GeschäftspartnerDruck), Keyname, Val);
    }

    /// <summary>
    /// Builds the report header from the search inputs, passing each fixed part through
    /// Sprachtools.Translate. With the text "Mü", customers and suppliers, it gives
    /// "Kontaktbericht" and then "Alle Kunden, Lieferanten die mit 'Mü' übereinstimmen.", each line
    /// ending in CRLF.
    /// </summary>
    public void SetSuchParams(string Suchtext, Kategorie Kategorie, Mitarbeiter Betreuer, bool Interessenten, bool Kunden, bool Lieferanten)
    {
        string info = Sprachtools.Translate("Kontaktbericht\r\n");
        // "Alle " is added only for a real search text. An empty text or "*" makes the line start
        // directly with the partner kinds.
        if (Suchtext != "" && Suchtext != "*")
        {
            info += Sprachtools.Translate("Alle ");
        }
        if (Interessenten)
        {
            info += Sprachtools.Translate("Interessenten, ");
        }
        if (Kunden)
        {
            info += Sprachtools.Translate("Kunden, ");
        }
        if (Lieferanten)
        {
            info += Sprachtools.Translate("Lieferanten, ");
        }
        // Removes the comma and space after the last kind. CRLF is not in the trim set, so with no
        // kind chosen the first header line stays intact.
        info = info.TrimEnd(',', ' ');
        info = info + Sprachtools.Translate(" die mit '") + Suchtext + Sprachtools.Translate("' übereinstimmen.\r\n");
        // A missing or root category adds no line.
        if (Kategorie != null && !Kategorie.IsRoot)
        {
            info = info + Sprachtools.Translate("Kategorie: ") + Kategorie.Bezeichnung + "\r\n";
        }
        if (Betreuer != null)
        {
            info = info + Sprachtools.Translate("Betreuer: ") + Betreuer.VollName + "\r\n";
        }
        BerichtsInformationen = info;
    }

    /// <summary>
    /// Fills dtTermine per partner, using a static method called by name in the Daten_Pim assembly.
    /// The result is cast to ITermin[], and MinValue dates are again passed as null.
    /// </summary>
    private void TermineFüllen(IList Geschäftspartner)
    {
        dtTermine = new DataTable("Termine");
        DataColumn colGeschäftspartnerID = dtTermine.Columns.Add("GeschäftspartnerID", typeof(int));
        DataColumn colZeit = dtTermine.Columns.Add("Zeit", typeof(string));
        DataColumn colBetreff = dtTermine.Columns.Add("Betreff", typeof(string));
        DataColumn colDaten = dtTermine.Columns.Add("Daten", typeof(string));
        if (!GeschäftspartnerTermine)
        {
            return;
        }
        foreach (Geschäftspartner gp in Geschäftspartner)
        {
            ITermin[] termine = (ITermin[])ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pim, "PIMModul.Termin", "GeschäftspartnerTermine", gp.ID, (TermineVon != DateTime.MinValue) ? new ZephirDate(TermineVon) : null, (TermineBis != DateTime.MinValue) ? new ZephirDate(TermineBis) : null);
            foreach (ITermin termin in termine)
            {
                DataRow dataRow = dtTermine.NewRow();
                dataRow[colGeschäftspartnerID] = gp.ID;
                dataRow[colBetreff] = termin.Betreff;
                string bemerkungen = RichTextConverter.IsRichText(termin.Bemerkungen) ? RichTextConverter.ConvertRtfToText(termin.Bemerkungen) : termin.Bemerkungen;
                dataRow[colDaten] = LimitString(bemerkungen, TermindatenLimit);
                // Zeit shows the start date and adds the short start time unless the appointment
                // has no time.
                dataRow[colZeit] = termin.TerminBeginn.ToShortDateString() + (termin.OhneUhrzeit ? "" : (" " + termin.TerminBeginn.ToShortTimeString()));
                dtTermine.Rows.Add(dataRow);
            }
        }
    }
}
