/*
 * Maps rows of laufendezeiterfassung, each a time span of one machine and one worker on a FapAg in
 * one work step. Load turns a query into objects; a record without dtEnde is marked Läuft and
 * given the database server's current time in UTC as its end. Beginnen inserts an open record only
 * if none exists for the same combination. Beenden closes the newest open one and deletes any
 * other open duplicates. The instance methods test overlap and count seconds inside a span.
 */
using DatabaseLibrary;
using PPS.Planung.Terminierung;
using PPS.Ressourcen;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;

public class LfdZeiterfassungHistorie : IDatabaseRow
{
    public int ID { get; private set; }

    public DateTime StartZeit { get; private set; }

    public DateTime EndeZeit { get; private set; }

    public bool Läuft { get; private set; }

    public int FapAgID { get; private set; }

    public int MaschineID { get; private set; }

    public int ArbeitskraftID { get; private set; }

    public Arbeitsschritt Arbeitsschritt { get; private set; } = Arbeitsschritt.DurchlaufMaschine;

    public int FaID { get; set; }

    public int MaschineRessourcenHeaderID { get; private set; }

    public int ArbeitskraftRessourcenHeaderID { get; private set; }

    /// <summary>
    /// Instances are created only by Load.
    /// </summary>
    protected LfdZeiterfassungHistorie()
    {
    }

    public bool KollidiertMit(LfdZeiterfassungHistorie mz)
    {
        // True when mz starts at or before this start and ends after it, or when this starts at or
        // before mz's start and ends after it. E.g. 8-10 against 9-11 collides; 8-10 against 10-12
        // does not, since only touching ends.
        if (!(mz.EndeZeit > StartZeit) || !(mz.StartZeit <= StartZeit))
        {
            if (StartZeit <= mz.StartZeit)
            {
                return EndeZeit > mz.StartZeit;
            }
            return false;
        }
        return true;
    }

    public uint SekundenVor(DateTime utcBis, bool inclLaufend)
    {
        // A running record counts only with inclLaufend and then runs to utcBis; a finished one is
        // cut at the earlier of utcBis and EndeZeit. E.g. 8:00-9:00 with utcBis 8:30 gives 1800.
        if (Läuft && !inclLaufend)
        {
            return 0u;
        }
        DateTime ende = ((Läuft || utcBis <= EndeZeit) ? utcBis : EndeZeit);
        if (ende <= StartZeit)
        {
            return 0u;
        }
        // The cast drops fractional seconds.
        return (uint)(ende - StartZeit).TotalSeconds;
    }

    public uint SekundenVonBis(DateTime utcVon, DateTime utcBis, bool laufendeBegrenzen)
    {
        // Clips the record to the later of utcVon and StartZeit and the earlier of utcBis and
        // EndeZeit. A running record with laufendeBegrenzen false runs to utcBis instead. E.g.
        // 8-10 with 9 to 12 gives 3600.
        DateTime ende = (((Läuft && !laufendeBegrenzen) || utcBis <= EndeZeit) ? utcBis : EndeZeit);
        DateTime start = ((!(utcVon >= StartZeit)) ? StartZeit : utcVon);
        if (ende <= start)
        {
            return 0u;
        }
        return (uint)(ende - start).TotalSeconds;
    }

    private static List<LfdZeiterfassungHistorie> Load(string query, bool setRessourcenHeaderIDs)
    {
        List<LfdZeiterfassungHistorie> list = new List<LfdZeiterfassungHistorie>();
        using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(query))
        {
            // One timestamp per load, used as the provisional end of every open record.
            DateTime jetzt = DbConnection.Current.GetDateTime().ToUniversalTime();
            while (dataReaderEx.Read())
            {
                LfdZeiterfassungHistorie lfdZeiterfassungHistorie = new LfdZeiterfassungHistorie();
                lfdZeiterfassungHistorie.ID = dataReaderEx.GetInt32("LaufendeZeiterfassungID");
                lfdZeiterfassungHistorie.StartZeit = dataReaderEx.GetDateTime("dtStart");
                lfdZeiterfassungHistorie.FapAgID = dataReaderEx.GetInt32("FapAgID");
                lfdZeiterfassungHistorie.Arbeitsschritt = EnumWrapper.GetByID<Arbeitsschritt>(dataReaderEx.GetByte("eArbeitsschritt"));
                lfdZeiterfassungHistorie.MaschineID = dataReaderEx.GetInt32("MaschineID");
                lfdZeiterfassungHistorie.ArbeitskraftID = dataReaderEx.GetInt32("ArbeitskraftID");
                if (dataReaderEx.IsDBNull("dtEnde"))
                {
                    lfdZeiterfassungHistorie.Läuft = true;
                    lfdZeiterfassungHistorie.EndeZeit = jetzt;
                }
                else
                {
                    lfdZeiterfassungHistorie.EndeZeit = dataReaderEx.GetDateTime("dtEnde");
                }
                lfdZeiterfassungHistorie.FaID = dataReaderEx.GetInt32("AuftragID");
                // Only the LadeEinträge query supplies these aliased columns; other callers pass
                // false and both IDs stay 0.
                if (setRessourcenHeaderIDs)
                {
                    lfdZeiterfassungHistorie.MaschineRessourcenHeaderID = dataReaderEx.GetInt32("MaschineRessourcenHeaderID");
                    lfdZeiterfassungHistorie.ArbeitskraftRessourcenHeaderID = dataReaderEx.GetInt32("ArbeitskraftRessourcenHeaderID");
                }
                list.Add(lfdZeiterfassungHistorie);
            }
        }
        return list;
    }

    /// <summary>
    /// All outputs start empty and stay empty when no row matches; only the first row is read. The
    /// full FA number is the Art's Kürzel followed by the order number.
    /// </summary>
    public static void LadeMetadaten(int agfapid, out string faVolleNummer, out string fapPosNum, out string artNum, out string artBez)
    {
        faVolleNummer = "";
        fapPosNum = "";
        artNum = "";
        artBez = "";
        using DataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(" SELECT fa.aauftragnummer, fa.eart, fap.apositionsnummer, v.aartikelnummer, v.abez FROM fertigungsauftrag fa  JOIN fertigungsauftragsposition fap ON fap.auftragid=fa.auftragid AND fap.positionid=" + agfapid + " JOIN varianten v ON v.technologieid=fa.originaltechnologieid");
        if (((IDataReader)dataReaderEx).Read())
        {
            faVolleNummer = FertigungsauftragArt.GetByID(dataReaderEx.GetInt32("eArt")).Kürzel + dataReaderEx.GetString("aauftragnummer");
            fapPosNum = dataReaderEx.GetString("apositionsnummer");
            artNum = dataReaderEx.GetString("aartikelnummer");
            artBez = dataReaderEx.GetString("abez");
        }
    }

    public static List<LfdZeiterfassungHistorie> LadeEinträge(DateTime Von, DateTime Bis)
    {
        // Selects records overlapping the range: started before Bis and either still open or ended
        // after Von.
        return Load(" SELECT e.*, rh_m.RessourcenheaderID AS MaschineRessourcenheaderID, rh_a.RessourcenheaderID AS ArbeitskraftRessourcenheaderID, fap.AuftragID  FROM laufendezeiterfassung e   JOIN maschine m ON m.MASCHINENID = e.MaschineID   JOIN ressourcenheader rh_m ON rh_m.ressourcenid=m.maschinenid AND rh_m.typid=" + ((int)FapTyp.Maschine).ToString() + " JOIN arbeitskraft a ON a.arbeitskraftid = e.ArbeitskraftID  JOIN ressourcenheader rh_a ON rh_a.ressourcenid=a.arbeitskraftid AND rh_a.typid=" + ((int)FapTyp.Arbeitskraft).ToString() + " JOIN fertigungsauftragsposition fap on fap.PositionID = e.FapAgID WHERE e.dtStart < " + DbTools.DateToDBValue((object)Bis) + " AND (e.dtEnde IS NULL OR e.dtEnde > " + DbTools.DateToDBValue((object)Von) + ")", true);
    }

    public static List<LfdZeiterfassungHistorie> LadeEinträgeFA(IList<int> faids)
    {
        // Records of the given FAs ordered by start, without resource header IDs.
        return Load(" SELECT * FROM laufendezeiterfassung e  JOIN fertigungsauftragsposition fap ON fap.PositionID=e.FapAgID  WHERE fap.AuftragID IN(" + string.Join(",", faids) + ") ORDER BY e.dtStart", false);
    }

    public static List<LfdZeiterfassungHistorie> LadeEinträgeRessourcenMonat(DateTime monatLokal, Ressource ressource)
    {
        // A null resource gives null, not an empty list.
        if (ressource == null)
        {
            return null;
        }
        DateTime folgemonat = monatLokal.AddMonths(1);
        // Month bounds from the first of the month to the first of the next, e.g. monatLokal on 15
        // March gives 1 March to 1 April; the day and time of monatLokal are ignored.
        DateTime startZeit = new DateTime(monatLokal.Year, monatLokal.Month, 1);
        DateTime endeZeit = new DateTime(folgemonat.Year, folgemonat.Month, 1);
        // Joins on machine or worker depending on FapTyp. Open records are included only when the
        // month start is not after the database's current time.
        List<LfdZeiterfassungHistorie> list = Load(" SELECT z.*, fap.AuftragID  FROM laufendezeiterfassung z " + ((ressource.FapTyp == FapTyp.Maschine) ? ("JOIN maschine m ON m.maschinenid = z.MaschineID AND m.maschinenid=" + ressource.ID) : ("JOIN arbeitskraft ak on ak.ARBEITSKRAFTID=z.ArbeitskraftID AND z.ArbeitskraftID=" + ressource.ID)) + " JOIN fertigungsauftragsposition fap on fap.PositionID = z.FapAgID WHERE z.dtStart < " + DbTools.DateToDBValue((object)endeZeit) + " AND (z.dtEnde > " + DbTools.DateToDBValue((object)startZeit) + " OR (z.dtEnde IS NULL AND " + DbTools.DateToDBValue((object)startZeit) + " <= " + DbTools.DateToDBValue((object)DbConnection.Current.GetDateTime()) + "))", false);
        foreach (LfdZeiterfassungHistorie item in list)
        {
            // Every returned record is marked finished and clipped to the month, so open records
            // end at the load time or the month end, whichever is earlier.
            item.Läuft = false;
            if (item.StartZeit < startZeit)
            {
                item.StartZeit = startZeit;
            }
            if (item.EndeZeit > endeZeit)
            {
                item.EndeZeit = endeZeit;
            }
        }
        return list;
    }

    public static void Beginnen(DateTime startUTC, int maschid, int akid, int agFapID, Arbeitsschritt arbeitsschritt)
    {
        // Without a machine or a worker ID nothing is recorded.
        if (maschid == 0 || akid == 0)
        {
            return;
        }
        try
        {
            IDataReaderEx val = DbConnection.Current.getResultReaderEx("SELECT LaufendeZeiterfassungID FROM laufendezeiterfassung WHERE dtEnde IS NULL AND MaschineID=" + maschid + " AND FapAgID = " + agFapID + " AND eArbeitsschritt=" + (byte)(int)arbeitsschritt + " AND ArbeitskraftID=" + akid);
            try
            {
                // Inserts only if no open record exists for this machine, FapAg, step and worker,
                // so repeated calls do not duplicate; the DBNull end marks the new record as
                // running.
                if (!val.Read())
                {
                    Parameter[] pars = new Parameter[6]
                    {
                        new Parameter("FapAgID", agFapID),
                        new Parameter("MaschineID", maschid),
                        new Parameter("ArbeitskraftID", akid),
                        new Parameter("eArbeitsschritt", (byte)(int)arbeitsschritt),
                        new Parameter("dtStart", startUTC),
                        new Parameter("dtEnde", DBNull.Value)
                    };
                    DbConnection.Current.InsertValues_ID("laufendezeiterfassung", pars);
                }
            }
            finally
            {
                ((IDisposable)val)?.Dispose();
            }
        }
        catch
        {
        }
    }

    public static void Beenden(int maschid, int akid, int agFapID, Arbeitsschritt bearbeitungstyp)
    {
        if (maschid != 0 && akid != 0)
        {
            // Descending order puts the newest open record first.
            IDataReaderEx val = DbConnection.Current.getResultReaderEx("SELECT LaufendeZeiterfassungID FROM laufendezeiterfassung WHERE dtEnde IS NULL AND MaschineID=" + maschid + " AND FapAgID = " + agFapID + " AND eArbeitsschritt=" + (byte)(int)bearbeitungstyp + " AND ArbeitskraftID=" + akid + " ORDER BY LaufendeZeiterfassungID DESC");
            try
            {
                if (val.Read())
                {
                    // The newest record gets the server's current time in UTC as its end; any
                    // further open records for the same combination are deleted, leaving one
                    // closed record.
                    DbConnection.Current.nonquery("UPDATE laufendezeiterfassung SET dtEnde='" + DbTools.DateTimeToDBValue(DbConnection.Current.GetDateTime().ToUniversalTime()) + "' WHERE LaufendeZeiterfassungID=" + val.GetInt32("LaufendeZeiterfassungID"));
                    while (val.Read())
                    {
                        DbConnection.Current.nonquery("DELETE FROM laufendezeiterfassung WHERE LaufendeZeiterfassungID=" + val.GetInt32("LaufendeZeiterfassungID"));
                    }
                }
            }
            finally
            {
                ((IDisposable)val)?.Dispose();
            }
        }
    }
}
