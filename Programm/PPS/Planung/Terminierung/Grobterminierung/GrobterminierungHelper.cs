/*
 * Computes rough schedules for a production order by chaining steps backwards from a given end, so
 * that each step ends where its successor starts. Results go into TerminiertePositionen in forward
 * order, and each call clears them first. One overload reschedules positions passed in by the
 * caller. The other builds positions from the order's direct operation positions, reusing stored
 * durations where they exist and average operation durations otherwise. If that chain would start
 * the first step before the current database date, it instead splits the span from now to the end
 * evenly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DatabaseLibrary;

// ReSharper disable once CheckNamespace
namespace PPS.Planung.Terminierung.Grobterminierung
{
    public class GrobterminierungHelper
    {
        #region Fields

        private readonly DbConnection dbConn;
        private readonly Fertigungsaufträge.Fertigungsauftrag auftrag;

        #endregion


        #region Properties
        public List<GrobterminierungPosition> TerminiertePositionen { get; } = new List<GrobterminierungPosition>();

        #endregion


        #region Konstruktoren
        public GrobterminierungHelper(Fertigungsaufträge.Fertigungsauftrag fa)
        {
            dbConn = DbConnection.Current;
            auftrag = fa;
        }


        /// <summary>
        /// Terminierung eines Auftrags.
        /// </summary>
        public void Terminieren(List<GrobterminierungPosition> positionen, DateTime ende)
        {
            TerminiertePositionen.Clear();

            var dateEnde = DateTime.MinValue;
            var erstePos = true;
            // The positions are walked from last to first. For example, with ende 16:00 and
            // durations 60 and 30 in list order, the second step gets 15:30–16:00 and the first
            // gets 14:30–15:30.
            foreach(var pos in positionen.AsEnumerable().Reverse())
            {
                // The duration is converted to unit 12 and truncated to an int, and that number is
                // then subtracted as minutes from the step's end.
                var dauer = (int)pos.Dauer.Convert(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(12)).Wert;

                if(erstePos)
                {
                    pos.DateEnde = ende;
                    erstePos = false;
                }
                else
                    pos.DateEnde = dateEnde;

                pos.DateStart = pos.DateEnde.AddMinutes(-dauer);

                dateEnde = pos.DateStart;

                pos.SetModified();
                TerminiertePositionen.Add(pos);
            }
            // The list was filled last to first, so reversing it restores the caller's order.
            TerminiertePositionen.Reverse();
        }


        public void Terminieren(DateTime ende)
        {
            TerminiertePositionen.Clear();

            // On any exception the transaction is rolled back and the result list emptied. The
            // error is then rethrown as an ApplicationException that carries only the original
            // message.
            using(var trans = Transaction.Wrap(dbConn))
                try
                {
                    var dateEnde = DateTime.MinValue;
                    var ichLag = false;
                    var auftrPos = auftrag.GetDirekteAGPositionen();
                    for(int inx = auftrPos.Count - 1; inx >= 0; inx--)
                    {
                        var fap = auftrPos[inx];
                        var agTech = fap.TechPosition.Arbeitsgang;

                        GrobterminierungPosition pos = null;
                        int dauer = 0;
                        var dtId = GrobterminierungPosition.GetID(fap.ID);
                        // A non-zero ID means a stored rough-schedule position for this order
                        // position. It is reloaded and marked modified, and its own duration takes
                        // precedence over the operation's average.
                        if(dtId != 0)
                        {
                            pos = new GrobterminierungPosition(dtId);
                            pos.SetModified();
                            dauer = (int)pos.Dauer.Convert(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(12)).Wert;
                        }
                        else
                        {
                            dauer = (int)agTech.DurchschnittDauer.Convert(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(12)).Wert;
                            pos = new GrobterminierungPosition(auftrag, fap);
                        }

                        // Only the order's last position is pinned to ende; every other position
                        // ends at the start computed for the step after it.
                        if(fap == auftrag.LetztePosition)
                            pos.DateEnde = ende;
                        else
                            pos.DateEnde = dateEnde;

                        pos.DateStart = pos.DateEnde.AddMinutes(-dauer);
                        // Only the first position is checked. If its backward start falls before
                        // the database date, the loop stops and the even split below replaces the
                        // whole result.
                        if(pos.DateStart < dbConn.GetDate() && fap == auftrPos[0])
                        {
                            ichLag = true;
                            break;
                        }
                        if(fap == auftrPos[0])
                        {
                            // The first step starts one hour from now, or right now if that hour
                            // would pass its end, or keeps its computed start if now is already
                            // past its end; its duration is recomputed in days.
                            var jetzt = dbConn.GetDateTime();
                            pos.DateStart = jetzt.AddHours(1) > pos.DateEnde ? (jetzt > pos.DateEnde ? pos.DateStart : jetzt) : jetzt.AddHours(1);
                            pos.Dauer = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit((decimal)(pos.DateEnde - pos.DateStart).TotalDays, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(14));
                        }
                        dateEnde = pos.DateStart;

                        TerminiertePositionen.Add(pos);
                    }

                    if(ichLag)
                    {
                        //es wird immer von heute bis zum ende berechnet
                        //also: auf die Anzahl der Schritte heruntergerechnet (auf Minuten)
                        //dann Gesamt-Ende des Auftrags mit der Anzahl durchteilen, fertig
                        var anzahlSchritte = auftrPos.Count;
                        var von = new ZephirDate(DbConnection.Current.GetDateTime());
                        // For example, from 08:00 now to an end two days later at 08:00 gives 2880
                        // minutes, and with 4 steps each step gets 720. Integer division drops any
                        // remainder, so the first step may start slightly after now. ichLag is
                        // only set inside the loop, so the divisor is at least 1.
                        var gesamtMinuten = (int)(ende - von.Datum).TotalMinutes;
                        // TerminierungLöschen runs before fresh positions are created, so stored
                        // durations play no part in this branch.
                        GrobterminierungPosition.TerminierungLöschen(auftrag, dbConn);
                        TerminiertePositionen.Clear();
                        for(var inx = anzahlSchritte - 1; inx >= 0; inx--)
                        {
                            var fap = auftrPos[inx];
                            var pos = new GrobterminierungPosition(auftrag, fap);
                            if(pos.FapAg == auftrag.LetztePosition)
                                pos.DateEnde = ende;
                            else
                                pos.DateEnde = dateEnde;

                            pos.DateStart = pos.DateEnde.AddMinutes(-(gesamtMinuten / anzahlSchritte));
                            dateEnde = pos.DateStart;
                            pos.Dauer = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit((decimal)(pos.DateEnde - pos.DateStart).TotalDays, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(14));

                            TerminiertePositionen.Add(pos);
                        }

                    }

                    // Both loops add positions last to first, so one reversal gives forward order.
                    TerminiertePositionen.Reverse();
                }
                catch(Exception ex)
                {
                    trans.Rollback();
                    TerminiertePositionen.Clear();
                    throw new ApplicationException(ex.Message);
                }
        }
        #endregion
    }
}
