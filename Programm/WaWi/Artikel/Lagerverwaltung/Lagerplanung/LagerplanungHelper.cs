/*
 * Books the quantity of one document position into a shared list of stock-planning entries.
 * Lagerplanen derives a planning type from the document type when none is given, searches the list
 * for a matching entry, or creates one or gives up depending on Option, changes its quantity,
 * fills in the document, place and article fields and saves it. CreateLagerplanung both builds an
 * entry and appends it to the list, so the list changes before any save. LagerplanungUmbuchung
 * books one position again by calling three position methods in a fixed order.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Data.SqlClient;

using System.Windows.Forms;
using Button     = System.Windows.Forms.Button;
using CheckBox   = System.Windows.Forms.CheckBox;
using Label      = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox    = System.Windows.Forms.TextBox;
using UserControl = System.Windows.Forms.UserControl;

using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

using WaWi.Belege.Interfaces;

using WaWi.Belege;
using WaWi.Belege.Base;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Kalkulation;
using WaWi.Artikel.Lagerverwaltung;

using WaWi.Geschäftspartner;

namespace WaWi.Artikel.Lagerverwaltung.Lagerplanung
{
	public static class LagerplanungHelper
	{
        #region Lagerplanung

        #region Lagerplanung

        public static Lagerplanung CreateLagerplanung(LagerplanungsTyp Typ, List<Lagerplanung> Lagerplanungen)
        {
            Lagerplanung lg = new Lagerplanung(Typ);
            Lagerplanungen.Add(lg);
            return lg;
        }

        /// <summary>
        /// Option Default may create a missing entry, any other option only reuses an existing one,
        /// and Rückgängig reverses the quantity change and leaves the document fields as they were.
        /// </summary>
        public static void Lagerplanen(List<Lagerplanung> Lagerplanungen, LagerplanungsTyp Planungstyp, decimal Menge, DateTime Datum, IBeleg Beleg, int PosID, ArtikelObjekt ArtikelObjekt, LagerPlatz Lagerplatz, Option Option, bool Reservieren, bool Negiert)
        {
            // Planungstyp bestimmen
            if (Planungstyp == LagerplanungsTyp.None)
            {
                // Returns are checked before purchase and sale, so they win if a document also
                // counts as one of those; any other document leaves None.
                if (BelegTypen.IstRetourebelegEK(Beleg.BelegTyp))
                    Planungstyp = LagerplanungsTyp.Rückgabe;
                else if (BelegTypen.IstRetourebelegVK(Beleg.BelegTyp))
                    Planungstyp = LagerplanungsTyp.Rücknahme;
                else if (BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp))
                    Planungstyp = LagerplanungsTyp.Bestellt;
                else if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp))
                    Planungstyp = Reservieren ? LagerplanungsTyp.Reserviert : LagerplanungsTyp.Verfügt;
                else
                    Planungstyp = LagerplanungsTyp.None;
            }

            Lagerplanung lp = null;
            // For stock-kept articles the search is tied to the given place; without stock
            // keeping, targetLagerplatz is null and negLagerplatz lets every entry match whatever
            // its place.
            var targetLagerplatz = ArtikelObjekt.Artikel.BasisArtikel.Bestandführung ? Lagerplatz : null;
            var negLagerplatz = !ArtikelObjekt.Artikel.BasisArtikel.Bestandführung;
            var forceZielLager = ArtikelObjekt.Artikel.BasisArtikel.Bestandführung;

            foreach (Lagerplanung l in Lagerplanungen)
            {
                if (l.LagerPlatz == targetLagerplatz || negLagerplatz)
                {
                    // Sale-side bookings take the first Verfügt or Reserviert entry, or a Bestellt
                    // one when negated, without checking PosID, and skip the rest. Negate gives
                    // Verfügt only for Bestellt, so a negated Bestellt booking also takes this
                    // path.
                    if (Negiert && Planungstyp.Negate() == LagerplanungsTyp.Verfügt ||
                        Planungstyp == LagerplanungsTyp.Verfügt || Planungstyp == LagerplanungsTyp.Reserviert)
                    {
                        if (l.LagerplanungsTyp != LagerplanungsTyp.Verfügt && l.LagerplanungsTyp != LagerplanungsTyp.Reserviert && !(Negiert && l.LagerplanungsTyp == LagerplanungsTyp.Bestellt))
                            continue;
                        lp = l; break;
                    }
                    // Other types take an entry of the reversed type when negated, regardless of
                    // position, or an entry of the same type for the same position.
                    if ((Negiert && Planungstyp.Negate() == l.LagerplanungsTyp) ||
                        (l.LagerplanungsTyp == Planungstyp && l.WaWiBelegPosID == PosID))
                    {
                        lp = l; break;
                    }
                }
            }

            // KEINEN Datensatz gefunden! -> Neuen erstellen?
            if (lp == null)
            {
                // A Verfügt booking turns into Reserviert when Reservieren is set; a None type is
                // created as None.
                if (Option == Option.Default)
                {
                    if (Planungstyp == LagerplanungsTyp.Verfügt)
                        lp = CreateLagerplanung(Reservieren ? LagerplanungsTyp.Reserviert : LagerplanungsTyp.Verfügt, Lagerplanungen);
                    else
                        lp = CreateLagerplanung(Planungstyp, Lagerplanungen);
                }
                else // Lagerplatz muss hier != null sein, da der entfernt werden soll,
                {   // ausser es ist ein Artikel der auf "Kein LagerverwaltungsArtikel" eingestellt ist, auf solchen Artikeln darf aber nicht reserviert werden
                    // This is the same list, not a filtered copy. With no place and no stock
                    // keeping the first entry is used; otherwise the first with exactly the booked
                    // quantity, e.g. Menge 5 against entries of 3 and 5 picks the 5.
                    List<Lagerplanung> foundLps = Lagerplanungen;
                    if (foundLps.Count <= 0)
                        return;
                    else
                    {
                        if (Lagerplatz == null && !forceZielLager)
                            lp = foundLps[0]; // Lagerplatzuebergreifend
                        else
                        {
                            foreach (Lagerplanung l in foundLps)
                            {
                                if (Menge == l.Menge)
                                {
                                    lp = l;
                                    break;
                                }
                            }
                        }
                    }

                    // Without a match nothing is booked and nothing is saved.
                    if (lp == null)
                        return;
                }
            }
            else
            {
                //bei "Kein LagerverwaltungsArtikel" nur in einen Lagerplatz ausbuchen, eben in den zuerst gefunden
                if (negLagerplatz && lp.LagerPlatz != null) 
                    targetLagerplatz = null;

                // Rückgabe hat höhere Priorität, evtl. bereits verfügtes ist nun im Wareneingang und muss wieder in bestellt verschoben werden
                lp.LagerplanungsTyp = Planungstyp;
            }

            #region Set Values

            // Production orders overwrite the quantity, or subtract Menge when undone; other
            // documents add the absolute value and undo subtracts it. Example: entry 10, Menge -3
            // gives 10 - (-3) = 13, and undoing gives 13 + (-3) = 10.
            switch (Beleg.BelegTyp)
            {
                case BelegTyp.FabrikationsauftragEK:
                case BelegTyp.FabrikationsauftragVK:
                {
                    if (Option == Option.Rückgängig)
                        lp.Menge -= Menge;
                    else
                        lp.Menge = Menge;
                    break;
                }
                default:
                {
                    if (Menge < 0)
                    {
                        if (Option == Option.Rückgängig)
                            lp.Menge += Menge;
                        else
                            lp.Menge -= Menge;
                    }
                    else
                    {
                        if (Option == Option.Rückgängig)
                            lp.Menge -= Menge;
                        else
                            lp.Menge += Menge;
                    }
                    break;
                }
            }

            // An entry left at zero keeps its previous partner, document, place and article
            // fields.
            if (lp.Menge != 0)
            {
                if (Option != Option.Rückgängig)
                {
                    lp.Geschäftspartner = Beleg.Geschäftspartner == null ? "" : Beleg.Geschäftspartner.Firmenname;
                    lp.Belegnummer = Beleg.VolleNummer;
                    lp.DatumErstellt = Beleg.Erstellt.Datum;
                }

                // Without a place, ZielLager of the document position whose ID equals PosID is
                // used; with no such position it stays null.
                if (targetLagerplatz == null)
                {
                    foreach (IArtikelPosition aP in Beleg.ArtikelPositionen)
                    {
                        if (aP.ID == PosID)
                        {
                            targetLagerplatz = aP.ZielLager;
                            break;
                        }
                    }
                }

                lp.LagerPlatz = targetLagerplatz;
                if (Option != Option.Rückgängig)
                {
                    lp.WaWiBelegID = Beleg.ID;
                    lp.WaWiBelegPosID = PosID;
                }

                lp.Artikel = ArtikelObjekt.Artikel;
                // Zero unless the planning object is a StücklistenPosition, whose ID is then
                // stored.
                lp.StklstPosID = ArtikelObjekt.LagerplanungsObjekt is Stückliste.StücklistenPosition ? (ArtikelObjekt.LagerplanungsObjekt as Stückliste.StücklistenPosition).ID : 0;

                if (Option == Option.Default)
                {
                    // DateTime.MinValue means no date given and is replaced by
                    // DbConnection.Current.GetDate.
                    lp.DatumBenötigt = Datum == DateTime.MinValue ? DbConnection.Current.GetDate() : Datum;
                }
            }

            #endregion
            // If the save fails, an entry that already has an ID is reloaded from the database and
            // replaced in the list, which drops the in-memory changes, and the error is passed on.
            try
            {
                lp.Save();
            }
            catch
            {
                if (lp.ID != 0)
                {
                    int idx = Lagerplanungen.IndexOf(lp);
                    lp = new Lagerplanung(lp.ID, true);
                    if (idx >= 0)
                        Lagerplanungen[idx] = lp;
                    throw;
                }
            }

            // An entry that still has no ID leaves the list. That includes one whose save threw,
            // because the catch above only rethrows when an ID exists.
            if (lp.ID == 0)
                Lagerplanungen.Remove(lp);
        }

        public static void LagerplanungUmbuchung(IArtikelPosition Pos)
        {
            // The negation flag from GetPlanungstyp is not used here.
            var Plantype = LagerplanungsTyp.GetPlanungstyp(Pos.Beleg.BelegTyp, Pos.PositionsTyp, Pos.Menge, Pos.PositionReservieren, out bool bDummy);
            // Planning of this type is zeroed first, then the position is booked, and
            // Null_Lagerplanungen_Löschen runs only after that booking.
            BasisArtikelPosition.Lagerplanung_Nullen(Pos, Plantype, 0, Pos.Menge);
            Pos.Lagerplanung_buchen(true, false);
            BasisArtikelPosition.Null_Lagerplanungen_Löschen(Pos, Plantype);
        }

        #endregion

        #endregion
    }
}
