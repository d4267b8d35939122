/*
 * Turns query results into CSV text and saves it to a file. InitDataSet builds a table of named
 * export definitions (an export name paired with its SELECT statement) and writes it to an XML
 * file with its schema, while LoadDataSet reads such a file back. GetSQL and GetTableNames read
 * that table, so one of these two methods must have succeeded first. A caller then runs the
 * statement with LoadDataFromDB, formats the rows with Process and writes the text with
 * SaveCSVdata in the chosen encoding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.ImportExport;

public class CSV_Exporter
{
    private static readonly string TAG = "CSV_Export";
    private readonly DbConnection dbConn;
    /// <summary>
    /// Holds the export definitions in its first table, with column 0 as the name and column 1 as
    /// the SQL. It is null until InitDataSet or LoadDataSet runs, and either one sets it back to
    /// null when it fails.
    /// </summary>
    private DataSet ds;

    public CSV_Exporter(DbConnection DbConn)
    {
        dbConn = DbConn;
    }

    /// <summary>
    /// Searches the rows in order and returns the SQL of the first row whose name matches exactly,
    /// compared by case and ordinal. An unknown name yields "" rather than null.
    /// </summary>
    public string GetSQL(string TableName)
    {
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            if (dr[0].ToString() == TableName)
            {
                return dr[1].ToString();
            }
        }
        return "";
    }

    /// <summary>
    /// Returns the names in row order, with any duplicates kept.
    /// </summary>
    public List<string> GetTableNames()
    {
        List<string> tabs = new();

        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            tabs.Add(dr[0].ToString());
        }
        return tabs;
    }


    /// <summary>
    /// Replaces any loaded definitions with the two built-in ones. It returns true or rethrows, and
    /// never returns false.
    /// </summary>
    public bool InitDataSet(string KompletterPfad)
    {
        try
        {
            ds = new DataSet("FenvitoAvenue");
            DataTable dt = ds.Tables.Add("FenvitoAvenue");
            dt.Columns.Add("TableName");
            dt.Columns.Add("SQL");

            // The CASE expressions turn coded values into readable text, for example eTyp=2
            // becomes 'Lieferant'. The LEFT JOINs keep customers that have no address, currency or
            // similar record, and their missing columns come out as empty CSV fields. Rows with
            // Nummer 0 or below are left out.
            dt.Rows.Add("Kunden", @"SELECT k.KundenID,k.Nummer,(CASE WHEN eTyp=1 THEN 'Kunde' WHEN eTyp=2 THEN 'Lieferant' ELSE 'Ungekannt' END) AS GPTyp,
aFirm1 AS Firma,aFirm2 AS Firma2,an.aStrasse AS Straße,an.aPLZ AS PLZ,an.aOrt AS Ort,an.aPostfach AS Postfach,
la.aLandname AS Land,bl.aBundname AS Bundesland,aWeb AS Webadresse,k.aEmail AS Email,
k.aTelefonVorw AS TelefonVorwahl,k.aTelefon AS TelefonNr,k.aMobilVorw AS MobilVorwahl,k.aMobil AS MobilNr,k.aFaxVorw AS FaxVorwahl,k.aFax AS FaxNr,
aVersicherung AS Versicherung,aEigeneNummer AS EigeneKdNr,DatevNr,UST,aSteuernr AS SteuerNr,
Kulanztage1,Kulanztage2,Kulanztage3,MahnStufeID,MahnRhythmus,LieferMahnSt,Angebotsfrist,Auftragsbestaetigungsfrist,Lieferzeit,
Preisliste,aABC AS ABC,aNotizen AS Notizen,aFakturaNotizen AS FakturaNotizen,aVersandInfo AS VersandInfo,k.aMatchCode AS MatchCode,
(CASE WHEN eSteuerzahlerTyp=0 THEN 'juristische Person' WHEN eSteuerzahlerTyp=1 THEN 'natürliche Person' ELSE 'Sonstige' END) AS SteuerzahlerTyp,
(CASE WHEN eMehrwertsteuerBerechnungsart=0 THEN 'Zuzüglich' WHEN eMehrwertsteuerBerechnungsart=1 THEN 'Inklusive'
WHEN eMehrwertsteuerBerechnungsart=2 THEN 'Ohne' WHEN eMehrwertsteuerBerechnungsart=3 THEN '§ 13b UStG' ELSE 'Unbekannt' END) AS eMehrwertsteuerBerechnungsart,
dateLtzZahlung AS LetzteZahlung,dateLtzMahnung AS LetzteMahnung,
bMahnsperre,bLiefersperre,bLiefersperreLimit,bAuftragssperre,bDatevAusgelagert,bKeinePreiseSpeichern,bArchiv,bDirektlieferung,bNurKomplettlieferung,
zb.aBezeichnung AS Zahlungsbedingung,ss.Nummer AS StSchlNr,ss.aBezeichnung AS StSchlBez,w.aWaehrung AS Währung,w.aWKZ AS WKZ,
za.aBez AS Zahlungsart,bo.fpKreditLimit AS KreditLimit,lb.aCode AS LiefBedCode,lb.aBeschreibung AS LiefBedBeschreibung
FROM kunden k
LEFT JOIN anschrift an ON k.AnschriftID=an.AnschriftID
LEFT JOIN land la ON an.LandID=la.LandID
LEFT JOIN bundesland bl ON an.BundeslandID=bl.BundID AND bl.BundID>0
LEFT JOIN waehrung w ON k.WaehrungID=w.WaehrungID
LEFT JOIN zahlungsarten za ON k.eZahlungsart=za.ZahlungsartID
LEFT JOIN bonitaet bo ON k.BoniID=bo.BoniID
LEFT JOIN zahlungsbedingungen zb ON k.ZBedID=zb.ZBedID
LEFT JOIN steuerschluessel ss ON k.StSchlID=ss.SteuerschluesselID
LEFT JOIN lieferbedingung lb ON k.LieferbedingungID=lb.LieferbedingungID
WHERE k.Nummer>0");

            // The inner join with the customer subquery keeps only contacts whose customer has
            // Nummer>0. Rows come out grouped by customer and then by contact number.
            dt.Rows.Add("Ansprechpartner", @"SELECT ap.AnspID AS AnsprechpartnerID,KundenID,KdNr,Nummer AS ApNr,
ar.aAnrede AS Anrede,tt.aTitel AS Titel,aVName AS Vorname,aName AS Nachname,aFirmBez1 AS Firma1,aFirmBez2 AS Firma2,aFirmBez3 AS Firma3,bEigeneAnschrift,
an.aStrasse AS Straße,an.aPLZ AS PLZ,an.aOrt AS Ort,an.aPostfach AS Postfach,la.aLandname AS Land,bl.aBundname AS Bundesland,aEmail AS Email,
ap.aVorw AS TelefonVorwahl,ap.aTelefon AS TelefonNr,ap.aHandyVorw AS MobilVorwahl,ap.aHandy AS MobilNr,ap.aFaxVorw AS FaxVorwahl,ap.aFax AS FaxNr,
sp.aSprache AS Sprache,bArchiviert,dateGeburtstag AS Geburtstag, aFunktion AS Funktion,aNotizen AS Notizen,
bGutschrift, bLieferschein, bRueckgabe, bRechnung, bAngebot, bAuftrag, bPostSperre, bMailSperre, bFaxSperre, bVersandInfo, bPerFax, bPerEmail, bMahnung, bPost, bBeistellung,
aVDAcode AS VDAcode,aFrachtPLZ AS FrachtPLZ,aFrachtFPZ AS FrachtFPZ,aFrachtStrasse AS FrachtStrasse,aFrachtHausNr AS FrachtHausNr,aVDAzusatzdaten AS VDAzusatzdaten
FROM ansprechpartner ap
JOIN (SELECT KundenID AS KID,Nummer AS KdNr FROM kunden WHERE Nummer>0) k ON ap.KundenID=k.KID
LEFT JOIN anschrift an ON ap.AnschriftID=an.AnschriftID
LEFT JOIN land la ON an.LandID=la.LandID
LEFT JOIN bundesland bl ON an.BundeslandID=bl.BundID AND bl.BundID>0
LEFT JOIN anrede ar ON ap.AnredeID=ar.AnredeID
LEFT JOIN titel tt ON ap.TitelID=tt.TitelID
LEFT JOIN sprache sp ON ap.SprachID=sp.glSprachID
ORDER BY KID,Nummer");
            // WriteSchema stores the column layout, so LoadDataSet can restore it with ReadSchema.
            ds.WriteXml(KompletterPfad, XmlWriteMode.WriteSchema);
            return true;
        }
        catch
        {
            // Clearing the set means later lookups never see a half-built definition table.
            ds = null;
            throw;
        }
    }

    /// <summary>
    /// ErgebnisCode ends as 1 with a loaded table, or as -1 when any exception occurred. In the -1
    /// case the message is traced under TAG and the method returns null, so callers must check the
    /// code or the result.
    /// </summary>
    public ZephirDataTable LoadDataFromDB(string SQL, out int ErgebnisCode)
    {
        ZephirDataTable Zdt = null;
        ErgebnisCode = 0;

        try
        {
            dbConn.EnableExceptions();
            Zdt = new ZephirDataTable(dbConn, SQL);
            ErgebnisCode = 1;
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message, TAG);
            ErgebnisCode = -1;
        }
        return Zdt;
    }

    public bool LoadDataSet(string KompletterPfad)
    {
        ds = new DataSet();

        try
        {
            ds.ReadXml(KompletterPfad, XmlReadMode.ReadSchema);
            return true;
        }
        catch
        {
            ds = null;
            throw;
        }
    }

    /// <summary>
    /// Writes one header line of quoted column names, then one line per record, with fields joined
    /// by Trennzeichen. Null fields stay empty. Deutsch selects WAHR/FALSCH and German number
    /// formatting. For example, columns A and B holding 5 and null with ';' give the lines "A";"B"
    /// and 5;.
    /// </summary>
    public string Process(ZephirDataTable Zdt, bool Deutsch, char Trennzeichen)
    {
        // Der String CSV wird mit einer Grundgröße von 100.000 angelegt, später bis auf max. 2 GB zusätzlich erweitert
        StringBuilder CSV = new(100000);
        string cTrue = Deutsch ? "\"WAHR\"" : "\"TRUE\"";
        string cFalse = Deutsch ? "\"FALSCH\"" : "\"FALSE\"";
        // Culture 1033 is en-US, so decimals use a point there and a comma under de-DE.
        CultureInfo ci = Deutsch ? DbTools.CI_de_DE : new CultureInfo(1033);
        try
        {
            Zdt.First();
            for (int i = 0; i < Zdt.FieldCount; i++)
            {
                CSV.Append('\"').Append(Zdt.GetName(i)).Append('\"').Append(Trennzeichen);
            }
            // Removes the separator after the last header name.
            CSV.Length--;
            CSV.AppendLine();
            while (!Zdt.EOF)
            {
                for (int i = 0; i < Zdt.FieldCount; i++)
                {
                    if (!Zdt.IsNull_or_DBNull(i))
                    {
                        Type ft = Zdt.GetFieldType(i);
                        // For example, Deutsch with an sbyte column bArchiv holding 1 gives
                        // "WAHR", while an sbyte column Preisliste holding 3 gives 3.
                        if (ft.Equals(typeof(sbyte)))
                            // Der Trick dabei ist, dass man mit Visual Dbase alle 0-1-Integers als "b...." benennen kann
                            // Dies wurde im Kundenstamm z.B. genutzt
                            CSV.Append(Zdt.GetName(i).StartsWith("b", StringComparison.Ordinal) ? Zdt.GetBoolean(i) ? cTrue : cFalse : Zdt.GetSByte(i).ToString());
                        else if (ft.Equals(typeof(int)) || ft.Equals(typeof(short)))
                        {
                            // short columns are read through GetInt32 as well.
                            CSV.Append(Zdt.GetInt32(i).ToString());
                        }
                        else if (ft.Equals(typeof(byte)) || ft.Equals(typeof(uint)) || ft.Equals(typeof(ushort)))
                        {
                            CSV.Append(Zdt.GetUInt32(i).ToString());
                        }
                        else if (ft.Equals(typeof(decimal)))
                        {
                            // The default general format adds no group separators: 1234.5 becomes
                            // 1234,5 under Deutsch and 1234.5 otherwise. The value is not quoted.
                            CSV.Append(Zdt.GetDecimal(i).ToString(ci.NumberFormat));
                        }
                        else if (ft.Equals(typeof(DateTime)))
                        {
                            // The "u" pattern gives yyyy-MM-dd HH:mm:ssZ. A value exactly at
                            // midnight keeps only yyyy-MM-dd, and any other value keeps its time
                            // and the trailing Z.
                            CSV.Append(Zdt.GetDateTime(i).ToString("u").Replace(" 00:00:00Z", ""));
                        }
                        else if (ft.Equals(typeof(string)))
                        {
                            string value = Zdt.GetString(i);
                            // An empty JSON object counts as an empty text. Other JSON texts are
                            // read as per-language values: the German text is preferred, then
                            // English, then the first entry the dictionary enumerates.
                            if (value == "{}") value = "";
                            else if (ZJson.IsJSON(value))
                            {
                                // The second call is made for its out parameter, which holds the
                                // parsed language map.
                                ZJson.IsJSON(value, out Dictionary<IsoCode, string> text_iso);
                                if (!text_iso.TryGetValue(IsoCode.GER, out value))
                                {
                                    if (!text_iso.TryGetValue(IsoCode.ENG, out value))
                                    {
                                        foreach (string s in text_iso.Values)
                                        {
                                            value = s;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (value.StartsWith(@"{\rtf"))
                            {
                                // RTF content is reduced to plain text, so the cell shows no
                                // control words.
                                value = RichTextConverter.ConvertRtfToText(value);
                            }
                            // Embedded quotes are doubled, so a value containing " or line
                            // breaks stays within its quoted field.
                            CSV.Append('\"').Append(value.Replace("\"", "\"\"")).Append('\"');
                        }
                        else if (ft.Equals(typeof(bool)))
                        {
                            CSV.Append(Zdt.GetBoolean(i) ? cTrue : cFalse);
                        }
                        else if (ft.Equals(typeof(float)))
                        {
                            CSV.Append(Zdt.GetFloat(i).ToString(ci.NumberFormat));
                        }
                        else if (ft.Equals(typeof(double)))
                        {
                            CSV.Append(Zdt.GetDouble(i).ToString(ci.NumberFormat));
                        }
                        else
                        {
                            CSV.Append(Zdt.GetValue(i).ToString());
                        }
                    }
                    // The separator follows every field, null ones included, which keeps the
                    // columns aligned.
                    CSV.Append(Trennzeichen);
                }
                // Drops the separator after the row's last field.
                CSV.Length--;
                CSV.AppendLine();
                Zdt.Next();
            }
            return CSV.ToString();
        }
        catch (Exception ex)
        {
            ex.ToString();
            throw;
        }
    }

    /// <summary>
    /// Any existing file has its attributes reset to Normal so that a read-only file can still be
    /// deleted. Deleting matters because File.OpenWrite does not truncate, and a longer old file
    /// would otherwise keep its tail after the new text. The method returns true or rethrows.
    /// </summary>
    public bool SaveCSVdata(string KompletterPfad, string CSV, Encoding Enco)
    {
        try
        {
            if (File.Exists(KompletterPfad))
            {
                File.SetAttributes(KompletterPfad, FileAttributes.Normal);
                File.Delete(KompletterPfad);
            }

            using (FileStream fs = File.OpenWrite(KompletterPfad))
            {
                // The writer is not disposed, so the Flush before the stream closes is what gets
                // the buffered text into the file.
                StreamWriter sw = new(fs, Enco);
                sw.Write(CSV);
                sw.Flush();
            }
            return true;
        }
        catch
        {
            throw;
        }
    }
}
