/*
 * Manages the consumption records stored in the verbrauchsobjekte table for one article position.
 * Depending on the constructor, the records are found by a sales position or by a purchase
 * position, and can be narrowed by serial, batch and drawing number. Every constructor takes its
 * database connection from the user, and two of them then call PositionenLaden, which reads the
 * matching rows into Positionen and adds up their quantities in menge. The two transfer methods
 * work on the consumption lists of a FolgeArtikelPosition or of its single objects: one deletes or
 * resets records, the other splits records against a transfer quantity and saves new ones.
 * verbrauchteMengeFinden filters this list by an object's identifiers and copies the matches into
 * a second list.
 */
using System;
using System.Collections.Generic;

namespace WaWi.Belege.Konsignation
{
    /// <summary>
    /// Stellt die Klasse zur Verfügung um Einzelobjekten die für eine Artikelposition gebucht wurden
    /// zu verwalten z.B. beim Löschen bzw. beim aktualisieren der Mengen
    /// </summary>
    public class VerbrauchsobjektListe
    {
        /// <summary>
        /// Set by every constructor; its Datenbankverbindung becomes dbConn, which PositionenLaden
        /// queries.
        /// </summary>
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private DatabaseLibrary.DbConnection dbConn;
        /// <summary>
        /// Starts empty, so an instance made with the user-only constructor has no records until
        /// verbrauchteMengeFinden adds some or the property setter replaces the list.
        /// </summary>
        private List<Verbrauchsobjekte> positionen = new List<Verbrauchsobjekte>();
        private Artikel.Serials.ILagerObjekt lagerobjekt;
        /// <summary>
        /// An empty string means no filter on this column in PositionenLaden; these three fields
        /// only change when a lagerobjekt is passed to the constructor.
        /// </summary>
        private string chargennummer = "";
        private string seriennummer = "";
        private string zeichnungsnummer = "";
        /// <summary>
        /// Running total of the quantities of the records in positionen; it is public so that
        /// verbrauchteMengeFinden can add to another instance's total.
        /// </summary>
        public decimal menge;
        private int einkaufsbelegID;
        /// <summary>
        /// In purchase mode only this position ID, not the document ID, goes into the WHERE clause.
        /// </summary>
        private int einkaufspositionID;
        private int etikettenProCharge;
        /// <summary>
        /// Stays 0 when none of the cases in the second constructor applies, and the query then
        /// looks for VerkaufArtikelPositionenID = 0.
        /// </summary>
        private int verkaufpositionID;

        /// <summary>
        /// Loads nothing; use this one to build an empty list that verbrauchteMengeFinden fills.
        /// </summary>
        public VerbrauchsobjektListe(WindowsControlLibrary.Benutzerverwaltung.User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// Einleser für die Einzelobjekte
        /// </summary>
        /// <param name="User"></param>
        /// <param name="Bo">Bewegungsobjekt, aus dem die Verkaufsposition ermittelt wird</param>
        /// <param name="Lo">Lagerobjekt mit Serien-, Chargen- und Zeichnungsnummer</param>
        public VerbrauchsobjektListe(WindowsControlLibrary.Benutzerverwaltung.User User, Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt Bo, Artikel.Serials.ILagerObjekt Lo)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            lagerobjekt = Lo;

            // Without a lagerobjekt no number filters are set, and every record of the sales
            // position is loaded.
            if (Lo != null) Nummernladen();

            // Goods issue that comes directly from a delivery note, a service delivery note, a
            // pickup or a sales document: the sales position is the article position itself.
            if (Bo.ZielBelegTypOriginal == WindowsControlLibrary.Belege.BelegTyp.Warenausgang &&
            (Bo.UrsprungsbelegTyp == WindowsControlLibrary.Belege.BelegTyp.Leistungslieferschein|| Bo.UrsprungsbelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein ||  Bo.UrsprungsbelegTyp == WindowsControlLibrary.Belege.BelegTyp.Selbstabholung|| Bo.UrsprungsbelegTyp == WindowsControlLibrary.Belege.BelegTyp.Verkaufsbeleg))
                verkaufpositionID = ((Belege.Base.FolgeArtikelPosition)Bo.ArtPos).ID;
            else if (Bo.ZielBelegTypOriginal == WindowsControlLibrary.Belege.BelegTyp.Lieferschein && WindowsControlLibrary.Belege.BelegTypen.IstRücknahmeauftrag(Bo.UrsprungsbelegTyp))
            {
                // Delivery note made from a return order: the chain is walked back two
                // predecessors, and when that document is a Warenausgangsbeleg it goes one step
                // further, or two steps when RüstscheinErzeugen is set (four steps back in total).
                if(Bo.ArtPos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Warenausgangsbeleg)
                {
                    if (Bo.ArtPos.RüstscheinErzeugen)
                        verkaufpositionID = Bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.ID;
                    else
                        verkaufpositionID = Bo.ArtPos.VorgängerPosition.VorgängerPosition.VorgängerPosition.ID;
                }
                else
                verkaufpositionID = ((Belege.Base.FolgeArtikelPosition)(Bo.ArtPos.VorgängerPosition.VorgängerPosition)).ID;
            }
            else if (Bo.ZielBelegTypOriginal == WindowsControlLibrary.Belege.BelegTyp.Warenausgangsbeleg && WindowsControlLibrary.Belege.BelegTyp.Warenausgang == Bo.UrsprungsbelegTyp)
            {
                // Warenausgangsbeleg made from a Warenausgang: the direct predecessor is the sales
                // position, and one more predecessor is skipped when RüstscheinErzeugen is set.
                if (Bo.ArtPos.RüstscheinErzeugen)
                    verkaufpositionID = Bo.ArtPos.VorgängerPosition.VorgängerPosition.ID;
                else
                    verkaufpositionID = Bo.ArtPos.VorgängerPosition.ID;
            }

            // Sales mode, and only records whose report has not been created yet (bMeldungerstellt
            // = 0).
            PositionenLaden(false, false);
        }

        /// <summary>
        /// Einleser für die Einzelobjekte eines Einkaufsbelegs
        /// </summary>
        /// <param name="User"></param>
        /// <param name="BelegID">Einkaufsbleg ID kommt nur von Wareneinganng über FktVerbrauchsverwaltung</param>
        /// <param name="Positionsid">Positionsid kommt nur von Wareneinganng über FktVerbrauchsverwaltung</param>
        /// <param name="Verbrauchsmeldunglöschen">schreibt in die Einzelobjekte ob die Meldung dazugehört lösch oder nicht</param>
        public VerbrauchsobjektListe(WindowsControlLibrary.Benutzerverwaltung.User User, int BelegID, int Positionsid, bool Verbrauchsmeldunglöschen)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            einkaufsbelegID = BelegID;
            einkaufspositionID = Positionsid;
            // Purchase mode; the flag chooses between records with a created report (1) and
            // without one (0).
            PositionenLaden(true, Verbrauchsmeldunglöschen);
        }

        /// <summary>
        /// The setter swaps the list but leaves menge as it is.
        /// </summary>
        public List<Verbrauchsobjekte> Positionen { get => positionen; set => positionen = value; }

        private void Nummernladen()
        {
            // These values become the optional filters in PositionenLaden, so Nummernladen has to
            // run before it.
            seriennummer = lagerobjekt.Serial;
            chargennummer = lagerobjekt.Charge;
            zeichnungsnummer = lagerobjekt.Zeichnungsnummer;
            etikettenProCharge = lagerobjekt.EtikettenProCharge;
        }

        /// <summary>
        /// Löscht oder aktualisiert die Verbrauchsmeldungspositionen wenn in dem Positionen die Verbrauchsmeldungen die 0 Mengenverwaltung
        /// </summary>
        /// <param name="Artikel">FolgeArtikelPosition die Positionen abladet</param>
        public void PositioneninVerbrauchsmeldungRückgängigÜberführen(Belege.Base.FolgeArtikelPosition Artikel)
        {
            // With single objects, each object's own list is processed and no quantity is checked;
            // without them, the position's list is used only when its Menge is positive.
            if (Artikel.EinzelObjekte != null && Artikel.EinzelObjekte.Count > 0)
            {
                foreach (Belege.Serials.IPositionsEinzelObjekt einzelobjekt in Artikel.EinzelObjekte)
                {
                    // Each single object is cast to FolgePositionsObjekt, and an object of another
                    // type throws InvalidCastException.
                    if (((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste != null && ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste.Positionen.Count > 0)
                    {
                        foreach (Verbrauchsobjekte Verbrauchsobjekt in ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste.Positionen)
                        {
                            // Löschbar records, which PositioneninVerbrauchsmeldungÜberführen
                            // creates for quantities beyond the existing records, are deleted; all
                            // other records are called with false, the opposite of the true used
                            // when transferring.
                            if (Verbrauchsobjekt.Löschbar)
                                Verbrauchsobjekt.löschen();
                            else
                                Verbrauchsobjekt.aktualisierenVerbrauchsmeldung(false);
                        }
                    }
                }
            }
            else
            {
                if (Artikel.Menge > 0 && Artikel.Verbrauchsliste != null && Artikel.Verbrauchsliste.Positionen.Count > 0)
                {
                    foreach (Verbrauchsobjekte Verbrauchsobjekt in Artikel.Verbrauchsliste.Positionen)
                    {
                        if (Verbrauchsobjekt.Löschbar)
                            Verbrauchsobjekt.löschen();
                        else
                            Verbrauchsobjekt.aktualisierenVerbrauchsmeldung(false);
                    }
                }
            }
        }

        /// <summary>
        /// Aktualisiert oder erstellt neue Verbrauchsmeldungeinträge wenn in den Positionen die Verbrauchsmeldungen die Mengenverwaltung 0 ist
        /// </summary>
        /// <param name="Artikel">FolgeArtikelPosition die Positionen ablädt</param>
        public void PositioneninVerbrauchsmeldungÜberführen(Belege.Base.FolgeArtikelPosition Artikel)
        {
            // This local hides the field menge, so the field's total is not changed here.
            decimal menge;
            if (Artikel.EinzelObjekte != null && Artikel.EinzelObjekte.Count > 0)
            {
                foreach (Belege.Serials.IPositionsEinzelObjekt einzelobjekt in Artikel.EinzelObjekte)
                {
                    // The transfer quantity of this single object is used up record by record in
                    // list order.
                    menge = ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).ÜberführungsMenge;
                    if (((Belege.Serials.FolgePositionsObjekt)einzelobjekt).ÜberführungsMenge > 0)
                    {
                        if (((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste != null && ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste.Positionen.Count > 0)
                        {
                            int i = 0;
                            foreach (Verbrauchsobjekte Verbrauchsobjekt in ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste.Positionen)
                            {
                                // Example with records of 3, 5 and 2 and a transfer of 6: the 3 is
                                // flagged in full, leaving 3; the 5 is cut to 2, and a copy
                                // holding 3 is saved; the 2 stays as it is.
                                if (menge >= Verbrauchsobjekt.Menge)
                                {
                                    Verbrauchsobjekt.aktualisierenVerbrauchsmeldung(true);
                                    menge -= Verbrauchsobjekt.Menge;
                                }
                                else if (menge > 0 && menge < Verbrauchsobjekt.Menge)
                                {
                                    // The original keeps the part that is not transferred and is
                                    // stored through aktualisierenMenge, while the new copy
                                    // carries the transferred part and is marked as reported.
                                    Verbrauchsobjekt.Menge -= menge;
                                    Verbrauchsobjekt.aktualisierenMenge(Verbrauchsobjekt.Menge);
                                    new Verbrauchsobjekte(Verbrauchsobjekt) { Löschbar = false, Verbrauchsmeldungerstellt = true, Menge = menge }.speichern();
                                    // Once the remainder is used up, every further record with a
                                    // positive quantity reaches neither branch and stays as it is.
                                    menge = 0;
                                }
                                i++;
                                // After the last record, any quantity beyond all recorded
                                // quantities is saved as a copy of that record marked Löschbar, so
                                // the undo method deletes it rather than resetting it; with a
                                // transfer of 12 against 3, 5 and 2, this copy holds 2.
                                if (i == ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).Verbrauchsliste.Positionen.Count && menge > 0)
                                {
                                    new Verbrauchsobjekte(Verbrauchsobjekt) { Löschbar = true, Verbrauchsmeldungerstellt = true, Menge = menge }.speichern();
                                }
                            }
                        }
                        else
                        {
                            // When there are no records yet, a LagerEinzelobjekt is looked up from
                            // the object and the predecessor position, and a new record is built
                            // only if one is found; the new object is not kept, so only its
                            // constructor's work remains.
                            WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt leo = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(einzelobjekt, Artikel.VorgängerPositionID);
                            if (leo.gefunden)
                            {
                                leo.Menge = ((Belege.Serials.FolgePositionsObjekt)einzelobjekt).ÜberführungsMenge;
                                new Verbrauchsobjekte(leo, null, true, true);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same allocation as above, but using the whole position quantity against the
                // position's own list.
                menge = Artikel.Menge;
                if (Artikel.Menge > 0)
                {
                    if (Artikel.Verbrauchsliste != null && Artikel.Verbrauchsliste.Positionen.Count > 0)
                    {
                        int i = 0;
                        foreach (Verbrauchsobjekte Verbrauchsobjekt in Artikel.Verbrauchsliste.Positionen)
                        {
                            if (menge >= Verbrauchsobjekt.Menge)
                            {
                                Verbrauchsobjekt.aktualisierenVerbrauchsmeldung(true);
                                menge -= Verbrauchsobjekt.Menge;
                            }
                            else if (menge > 0 && menge < Verbrauchsobjekt.Menge)
                            {
                                Verbrauchsobjekt.Menge -= menge;
                                Verbrauchsobjekt.aktualisierenMenge(Verbrauchsobjekt.Menge);
                                new Verbrauchsobjekte(Verbrauchsobjekt) { Löschbar = false, Verbrauchsmeldungerstellt = true, Menge = menge }.speichern();
                                menge = 0;
                            }
                            i++;
                            if (i == Artikel.Verbrauchsliste.Positionen.Count && menge > 0)
                            {
                                new Verbrauchsobjekte(Verbrauchsobjekt) { Löschbar = true, Verbrauchsmeldungerstellt = true, Menge = menge }.speichern();
                            }
                        }
                    }
                    else
                    {
                        // Without single objects, the stock object is looked up by the predecessor
                        // position alone.
                        WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt leo = new WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(null, Artikel.VorgängerPositionID);
                        if (leo.gefunden)
                        {
                            leo.Menge = Artikel.Menge;
                            new Verbrauchsobjekte(leo, null, true, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lädt Positionen für Einkaufsliste oder Verkaufsliste
        /// </summary>
        /// <param name="Einkauf">true = Einkaufsliste, false = Verkaufsliste</param>
        /// <param name="Verbrauchsmeldunglöschen">true = Verbrauchsmeldungsliste, false = Einzelobjekteliste</param>
        private void PositionenLaden(bool Einkauf, bool Verbrauchsmeldunglöschen)
        {
            // Example: sales mode, position 42, with a serial number: "... WHERE
            // VerkaufArtikelPositionenID = 42 AND bMeldungerstellt = 0 AND aSeriennummer = '...'".
            // Single quotes in the numbers are doubled, and a null number is not skipped but ends
            // up as a comparison with an empty literal.
            using (DatabaseLibrary.IDataReaderEx dataReader = dbConn.getResultReaderEx("SELECT * FROM verbrauchsobjekte WHERE " + (Einkauf ? " EinkaufArtikelPositionenID = " + einkaufspositionID :
                                                                                        " VerkaufArtikelPositionenID = " + verkaufpositionID) +
                                                                                    (Verbrauchsmeldunglöschen ? " AND bMeldungerstellt = 1 " : " AND bMeldungerstellt = 0 ") +
                                                                                    (seriennummer == "" ? "" : " AND aSeriennummer = '" + seriennummer?.Replace("'", "''") + "'") +
                                                                                    (chargennummer == "" ? "" : " AND aChargenNummer = '" + chargennummer?.Replace("'", "''") + "'") +
                                                                                    (zeichnungsnummer == "" ? "" : " AND aZeichnungsnummer = '" + zeichnungsnummer?.Replace("'", "''") + "'")))
            {
                // Each row becomes one record, and nullable ID columns read as 0 when they are
                // NULL.
                while (dataReader.Read())
                {
                    Verbrauchsobjekte Verbrauchsobjekt = new Verbrauchsobjekte();
                    Verbrauchsobjekt.ID = dataReader.GetInt32("ObjektID");
                    Verbrauchsobjekt.VariantenID = dataReader.GetInt32("VariantenID");
                    Verbrauchsobjekt.VerkaufsBelegID = dataReader.GetNullsafeInt("VerkaufsBelegID", 0);
                    Verbrauchsobjekt.VerkaufpositionID = dataReader.GetNullsafeInt("VerkaufArtikelPositionenID", 0);
                    Verbrauchsobjekt.EinkaufsBelegID = dataReader.GetNullsafeInt("EinkaufsBelegID", 0);
                    Verbrauchsobjekt.EinkaufpositionID = dataReader.GetNullsafeInt("EinkaufArtikelPositionenID", 0);
                    Verbrauchsobjekt.FapID = dataReader.GetNullsafeInt("FapID", 0);
                    Verbrauchsobjekt.Löschbar = dataReader.GetBoolean("bLoschbar");
                    Verbrauchsobjekt.Verbrauchsmeldungerstellt = dataReader.GetBoolean("bMeldungerstellt");
                    // The stored flag is inverted: nullmengenSperrflag is true when xNullMengeFlag
                    // is false.
                    Verbrauchsobjekt.nullmengenSperrflag = !dataReader.GetBoolean("xNullMengeFlag");
                    Verbrauchsobjekt.Seriennummer = dataReader.GetString("aSeriennummer");
                    Verbrauchsobjekt.Chargennummer = dataReader.GetString("aChargenNummer");
                    Verbrauchsobjekt.Zeichnungsnummer = dataReader.GetString("aZeichnungsnummer");
                    Verbrauchsobjekt.Version = dataReader.GetString("aVersion");
                    Verbrauchsobjekt.Menge = dataReader.GetDecimal("fpMenge");
                    Verbrauchsobjekt.DatumLagerbewegung = dataReader.GetZephirDate("dateLagerbewegung");
                    Verbrauchsobjekt.EinkaufsDatum = dataReader.GetZephirDate("dateEinkauf");
                    Verbrauchsobjekt.HerstellungsDatum = dataReader.GetZephirDate("dateHerstellung");
                    Verbrauchsobjekt.MHD = dataReader.GetZephirDate("dateMHD");
                    Verbrauchsobjekt.VerfallsDatum = dataReader.GetZephirDate("dateVerfall");
                    Verbrauchsobjekt.Ekp = dataReader.GetDecimal("fpEKP");
                    Verbrauchsobjekt.EKFaktorID = dataReader.GetNullsafeInt("EKFaktorID", 0); ;
                    Verbrauchsobjekt.Bezeichnung = dataReader.GetString("aBezeichnung");
                    Verbrauchsobjekt.Bemerkungen = dataReader.GetNullsafeString("aBemerkungen");
                    Verbrauchsobjekt.LieferantId = dataReader.GetNullsafeInt("LieferantID", 0);
                    Verbrauchsobjekt.HerstellerID = dataReader.GetNullsafeInt("herstellerID", 0);
                    // PositionenLaden runs once per constructor, so menge ends up equal to the
                    // total of the loaded rows.
                    menge += Verbrauchsobjekt.Menge;
                    positionen.Add(Verbrauchsobjekt);
                }
            }
        }

        /// <summary>
        /// findet die verbrauchte Menge für ein Objekt
        /// </summary>
        /// <param name="Obj"></param>
        /// <param name="EinzelObjektVerbrauchsliste"></param>
        /// <returns></returns>
        public decimal verbrauchteMengeFinden(Belege.Serials.IPositionsEinzelObjekt Obj, VerbrauchsobjektListe EinzelObjektVerbrauchsliste)
        {
            // Only records of this list are checked; the result and the second list grow by the
            // same amounts.
            decimal VerbrauchteMenge = 0;

            foreach (Verbrauchsobjekte Verbrauchsobjekt in Positionen)
            {
                // A record matches by serial when the object has one. Without a serial, it matches
                // by batch, or by drawing number when the object also has no batch. So an object
                // whose serial differs from the record's serial never matches on batch or drawing
                // number.
                if ((!string.IsNullOrEmpty(Obj.Serial) && Obj.Serial == Verbrauchsobjekt.Seriennummer) ||
                    ((Obj.Charge == Verbrauchsobjekt.Chargennummer && string.IsNullOrEmpty(Obj.Serial)) ||
                    (Obj.Zeichnungsnummer == Verbrauchsobjekt.Zeichnungsnummer && string.IsNullOrEmpty(Obj.Serial) && string.IsNullOrEmpty(Obj.Charge))))
                {
                    VerbrauchteMenge += Verbrauchsobjekt.Menge;
                    // Matches are also appended to the given list and added to its total, so one
                    // position list can be split into lists for each single object.
                    EinzelObjektVerbrauchsliste.menge += Verbrauchsobjekt.Menge;
                    EinzelObjektVerbrauchsliste.positionen.Add(Verbrauchsobjekt);
                }
            }

            // The total quantity of all matched records, or 0 when none match.
            return VerbrauchteMenge;
        }
    }
}
