/*
 * Turns one line of a follow-up document into positions of a shipment, optionally nested inside
 * packaging according to a packing plan. The constructor fixes the source line, the target, the
 * quantity and a list of number entries, and takes the best-before date (MHD) from the single
 * number entry or else from the source line. The parameterless Create adds one article position
 * directly below the current target. The packing-plan Create first tops up matching packaging in
 * the shipment that still has room, then calls the recursive Create, which builds packaging and
 * packing-aid positions level by level until article positions are reached. The created flag lets
 * each instance produce positions only once, and the shared number list is consumed as article
 * positions take their quantities. IntWrapper holds a single int in a reference type.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Pakete;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Pakete
{
    /// <summary>
    /// Each instance handles exactly one source line; after the first successful Create call, later
    /// Create calls add nothing.
    /// </summary>
    public class BelegPosZuSendung3Position
    {
        /// <summary>
        /// MHD rule: if exactly one number entry is given, its MHD is used; otherwise the source
        /// line's MHD; with no source line and no single entry, mhd stays null and no MHD is
        /// written to positions.
        /// </summary>
        public BelegPosZuSendung3Position(FolgeArtikelPosition BelegPos, IVersendungPosition Ziel, decimal MengeVKE, IList<Sendung3Position2Nummer> Ls3p2n)
        {
            this.belegPos = BelegPos;
            this.ziel = Ziel;
            this.mengeVKE = MengeVKE;
            this.ls3p2n = Ls3p2n;
            if (Ls3p2n != null && Ls3p2n.Count == 1)
            {
                this.mhd = Ls3p2n[0].MHD;
            }
            else
            {
                if (BelegPos != null)
                {
                    this.mhd = BelegPos.MHD;
                }
            }
        }
        public Variante Artikel
        {
            get { return this.belegPos.Artikel; }
        }
        public IVersendungPosition Ziel
        {
            get { return this.ziel; }
            set { this.ziel = value; }
        }
        /// <summary>
        /// Due date of the source line, read live on each access.
        /// </summary>
        public ZephirDate Liefertermin
        {
            get { return belegPos.FälligkeitsDatum; }
        }
        /// <summary>
        /// Read by every Create path at position creation time, so setting it beforehand overrides
        /// the value chosen in the constructor.
        /// </summary>
        public ZephirDate MHD
        {
            get { return mhd; }
            set { mhd = value; }
        }
        public decimal Menge
        {
            get { return mengeVKE; }
        }
        /// <summary>
        /// Returns a list with the one new article position on the first call, and an empty list on
        /// any later call.
        /// </summary>
        public List<Sendung3Position> Create()
        {
            List<Sendung3Position> erstellte = new List<Sendung3Position>();

            if (created == false)
            {
                Sendung3Position pos = this.ziel.ErzeugePosition(Sendung3PositionTyp.Artikel);
                pos.Artikel = belegPos.Artikel;
                pos.MengeInSendungPosition = this.mengeVKE;
                // Positions get an MHD only when one is known; otherwise the field keeps the value
                // ErzeugePosition gave it.
                if (MHD != null)
                {
                    pos.MHD = MHD.Datum;
                }
                // Without a linked article, the texts come from the source line, shifted by one:
                // its article number goes to Bezeichnung1 and its Bezeichnung1 to Bezeichnung2.
                if (pos.Artikel == null)
                {
                    //ArtikelNr und Bezeichnung aus IBelegRow
                    pos.Artikelnummer2 = belegPos.ArtikelNummer2;
                    pos.Bezeichnung1 = belegPos.ArtikelNummer;
                    pos.Bezeichnung2 = belegPos.Bezeichnung1;
                }
                else
                {
                    //ArtikelNr und Bezeichnung aus verknüpftem Artikel übernehmen (wird ggf. später noch modifiziert)
                    pos.Artikelnummer2 = belegPos.Artikel.Artikelnummer2;
                    pos.Bezeichnung1 = belegPos.Artikel.Bezeichnung;
                    pos.Bezeichnung2 = belegPos.Artikel.Beschreibung;
                    // Weight is copied only when the article's single weight carries a unit of the
                    // weight category; it is converted to the unit with ID 19 before being stored
                    // in Masse_kg.
                    if (pos.Artikel.GewichtEinzel != null && pos.Artikel.GewichtEinzel.AktEinheit != null && pos.Artikel.GewichtEinzel.AktEinheit.Kategorie == EinheitKategorie.Gewicht)
                    {
                        pos.Masse_kg = pos.Artikel.GewichtEinzel.Convert(EinheitenTabelle.GetEinheitByID(19)).Wert;
                    }
                }
                // Blank or whitespace-only values count as absent. Example: Zeichnungsnummer "A12"
                // and Version "3" append "A12-3"; only Version "3" appends "3". Both append to
                // whatever Änderungsgrund already holds.
                bool hasZeichnungsnummer = (belegPos.Zeichnungsnummer != null) && (belegPos.Zeichnungsnummer.Trim() != string.Empty);
                bool hasVersion = (belegPos.Version != null) && (belegPos.Version.Trim() != string.Empty);
                if (hasZeichnungsnummer) pos.Änderungsgrund += belegPos.Zeichnungsnummer;
                if (hasVersion)
                {
                    if (hasZeichnungsnummer) pos.Änderungsgrund = pos.Änderungsgrund + "-" + belegPos.Version;
                    else pos.Änderungsgrund += belegPos.Version;
                }
                //Bestellnummer kommt aus Verknüpften Bestellung und nicht aus der VDA-Bestellnummer aus dem Platzhalter
                if ((belegPos.BestellungsPosition != null) && (belegPos.BestellungsPosition.Beleg != null))
                {
                    // BelegNummer2 of the linked order document wins over the source line's own
                    // Bestellnummer.
                    pos.Bestellnummer = belegPos.BestellungsPosition.Beleg.BelegNummer2;
                }
                else
                {
                    pos.Bestellnummer = belegPos.Bestellnummer;
                }
                if (pos.Artikel != null)
                    pos.SetSachnummerAusArtikel(Variante.GetVDAsachnummerAusVariantenID(this.ziel.Verladung.MasterKundenID, pos.Artikel.ID, true), true);
                pos.FolgebelegPositionID = belegPos.ID;
                pos.Verwendungsschlüssel = belegPos.VDAverwSchl;
                erstellte.Add(pos);
                // Save must come before the number entries are attached, because the ID > 0 check
                // below depends on the saved position having an ID.
                pos.Save();
                this.ziel.Sendung.SetModified();
                if (pos.ID > 0 && ls3p2n != null)
                {
                    //normales befüllen
                    pos.Nummern.AddRange(ls3p2n);
                    Sendung3Position2Nummer.Save(pos);
                }
                //Übernimmt weitere Daten der Eltern- und Folgebelege in die aktuelle Position 
                pos.LadePositionen(belegPos);
                pos.LieferscheinZuweisen();
                created = true;
            }
            return erstellte;
        }
        /// <summary>
        /// Uses the full quantity given at construction.
        /// </summary>
        public List<Sendung3Position> Create(PackplanZuordnung PPZ, Sendung3 Sendung)
        {
            return Create(PPZ, Sendung, this.mengeVKE);

        }
        /// <summary>
        /// Always returns null; only when there is no plan or the plan has depth 0 does it return
        /// the list produced by the parameterless Create.
        /// </summary>
        public List<Sendung3Position> Create(PackplanZuordnung PPZ, Sendung3 Sendung, decimal Menge)
        {
            if (created == false)
            {
                IVersendungPosition zeigtAufVersendung = Sendung;
                // Without a usable plan, the shipment itself becomes the target; this permanently
                // replaces the target given in the constructor.
                if (PPZ == null || PPZ.Packplan.Tiefe == 0)
                {
                    this.ziel = zeigtAufVersendung;
                    return Create();
                }
                decimal zuÜberführendeMenge_gesamt = Menge;
                // The shipment is marked as modified before any positions are added.
                Sendung.SetModified();
                PackplanPosition pposArtikel = null;
                PackplanPosition pposVerpackung = null;
                var übrigeVerpackungsPositionen = new List<Sendung3Position>();

                #region PackplabPositionen und Paarweise PHMs laden
                Packplan packplan = PPZ.Packplan;
                // i keeps its value after the loop. If no packing aid exists, i equals Count, the
                // second loop does not run, and pposVerpackung stays null, so only the
                // new-structure step below applies.
                int i = 0;
                //i-ten Position lesen, bis das Ende der Liste oder ein PackhilfsmittelDokument erreicht ist bzw wird. 
                for (i = 0; i < packplan.Positionen.Count; i++)
                {
                    if (packplan.Positionen[i].IstPackhilfsmittel)
                    {
                        pposArtikel = packplan.Positionen[i];
                        break;
                    }
                }
                //k-ten Position lesen, bis das Ende der Liste oder ein nächstes PackhilfsmittelDokument erreicht ist bzw wird.
                for (int k = i + 1; k < packplan.Positionen.Count; k++)
                {
                    if (packplan.Positionen[k].IstPackhilfsmittel)
                    {
                        pposVerpackung = packplan.Positionen[k];
                        break;
                    }
                }
                #endregion

                //Packlplan mit 2 PHMn erkännt. PackMittelVonPackliste und PackmittelPackung
                if (pposVerpackung != null)
                {
                    // Article quantity per inner package. Example: Gesamtmenge 1200, outer aid
                    // Menge 2 and inner Menge 10 give 1200 / 2 / 10 = 60.
                    decimal füllmengeArtikel_je_Verpackung = ((PPZ.Gesamtmenge / pposArtikel.Menge) / pposVerpackung.Menge);
                    foreach (Sendung3Position pos in Sendung.Positionen)
                    {
                        // Only single outer carriers (Einzelmenge 1) of the same article as the
                        // plan's outer aid are candidates; TagOffeneMenge is used as scratch space
                        // for their free inner-package slots.
                        if (pos.PositionTyp == Sendung3PositionTyp.Verpackung && pos.VariantenID == pposArtikel.Artikel.ID && pos.Einzelmenge == 1)
                        {
                            pos.TagOffeneMenge = pposVerpackung.Menge;//Füllmenge der Verapckung
                            foreach (Sendung3Position artPos in pos.Positionen)
                            {
                                if (artPos.PositionTyp == Sendung3PositionTyp.Artikel)
                                {
                                    //auf der Palette ist bereits ein Artikel
                                    //es können keine vollen Verpackung ergänzt werden
                                    pos.TagOffeneMenge = 0;
                                    break;
                                }
                                else
                                {
                                    if (artPos.PositionTyp == Sendung3PositionTyp.Verpackung)
                                    {
                                        if (artPos.VariantenID == pposVerpackung.Artikel.ID)
                                        {
                                            // Each inner package of the plan's packaging article
                                            // reduces the free slots by its Einzelmenge; for
                                            // example, capacity 10 with packs of 4 and 3 already
                                            // present leaves 3.
                                            pos.TagOffeneMenge -= artPos.Einzelmenge;
                                        }
                                        else
                                        {
                                            //andere Verpackung auf der PAlette
                                            //es können keine vollen Verpackung ergänzt werden
                                            pos.TagOffeneMenge = 0;
                                            break;
                                        }
                                    }

                                }
                            }
                            // Only carriers with at least one free slot are filled.
                            if (pos.TagOffeneMenge > 0)
                            {
                                übrigeVerpackungsPositionen.Add(pos);
                            }
                        }
                    }
                    foreach (Sendung3Position pos in übrigeVerpackungsPositionen)
                    {
                        if (zuÜberführendeMenge_gesamt <= 0) break;
                        // Example: 60 per package and 3 free slots give room for 180; with 500
                        // left, 180 goes in and 320 remains for the next carrier.
                        decimal hineinzulegende_verpackungsmenge = Math.Min(füllmengeArtikel_je_Verpackung * pos.TagOffeneMenge, zuÜberführendeMenge_gesamt);
                        zuÜberführendeMenge_gesamt -= hineinzulegende_verpackungsmenge;
                        // Starts at depth 1, below the existing carrier, and passes the article
                        // quantity of one full carrier (Gesamtmenge / outer aid Menge) as the
                        // maximum.
                        Create(pos, PPZ, hineinzulegende_verpackungsmenge, PPZ.Gesamtmenge / pposArtikel.Menge, 1, true);
                    }
                }
                if (zuÜberführendeMenge_gesamt > 0)
                {
                    // Whatever no existing carrier could take is packed into a new structure built
                    // from depth 0 directly in the shipment.
                    Create(Sendung, PPZ, zuÜberführendeMenge_gesamt, PPZ.Gesamtmenge, 0, true);
                }
            }
            // Set whether or not the guard was passed.
            created = true;
            return null;
        }
        /// <summary>
        /// Tiefe counts packaging levels from 0. At the plan's depth it creates the article
        /// position. Otherwise it creates the packaging for this level and recurses into each new
        /// packaging position with Tiefe + 1.
        /// </summary>
        public void Create(IVersendungPosition ZielPosition, PackplanZuordnung PPZ, decimal ZuÜberführendeMenge, decimal MaxFüllmenge, int Tiefe, bool Packhilfsmittelerzeugen)
        {
            // Special case: a depth-1 plan with exactly two positions, the second being a packing
            // aid. Here the loop does not stop after the packaging, so that trailing aid is also
            // created at the top level.
            bool sonderfall = Tiefe == 0 && PPZ.Packplan.Tiefe == 1 && PPZ.Packplan.Positionen.Count == 2 && PPZ.Packplan.Positionen[1].IstPackhilfsmittel;
            if (Tiefe == PPZ.Packplan.Tiefe)
            {
                ErstelleSendung3ArtikelPosition(ZielPosition, ZuÜberführendeMenge);
            }
            else
            {
                int PMindex = 0;
                // PMindex counts the packaging positions passed over. Packing aids are created
                // only while PMindex equals Tiefe, that is, the aids listed between the previous
                // level's packaging and this level's.
                foreach (PackplanPosition PPP in PPZ.Packplan.Positionen)
                {
                    if (PPP.IstPackhilfsmittel)
                    {
                        if ((PMindex == Tiefe) && Packhilfsmittelerzeugen) ErstelleSendung3PackhilfsmittelPosition(ZielPosition, PPP);
                    }
                    else
                    {
                        if (PMindex == Tiefe)
                        {
                            bool first;
                            decimal[] füllmenge = new decimal[2];
                            // Gib die Menge pro Packstück im Art des Anbruches des letzten Pos in vollständige Packstücke + Anbruch auf.
                            decimal füllmengeartikel = (MaxFüllmenge / PPP.Menge);
                            decimal anzahlPackungenGesamt = ZuÜberführendeMenge / füllmengeartikel;
                            füllmenge[0] = decimal.Truncate(anzahlPackungenGesamt);
                            füllmenge[1] = decimal.Round(ZuÜberführendeMenge - (füllmenge[0] * füllmengeartikel), 8);
                            for (int i = 0; i < 2; i++)
                            {
                                // An entry of zero is skipped, so an exact multiple produces no
                                // partial package and a quantity below one package produces no
                                // full one.
                                if (füllmenge[i] == 0m) continue;
                                first = i == 0;//bedingt, welches Packstück(volles/anbruch) um ein Packhilfsmittel unter der Verpackungsposition ergänzt wird.
                                Sendung3Position pos = this.ErstelleSendung3VerpackungsPosition(ZielPosition, PPP, füllmenge, first);
                                // Full packages recurse with one package's worth (60 in the
                                // example), the partial one with its remainder (10).
                                this.Create(pos, PPZ, first ? füllmengeartikel : füllmenge[1], füllmengeartikel, Tiefe + 1, Packhilfsmittelerzeugen);
                            }
                            // Outside the special case, only the first packaging position matching
                            // this level is used.
                            if (!sonderfall) break;
                        }
                        else
                        {
                            PMindex++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same field mapping as the parameterless Create, but the quantity is scaled by the
        /// target's FaktorUnterposition, and number entries are split to match it.
        /// </summary>
        private void ErstelleSendung3ArtikelPosition(IVersendungPosition ZielPosition, decimal ZuÜberführendeMenge)
        {
            //Artikelposition (Tiefe des Packplans)
            Sendung3Position pos = ZielPosition.ErzeugePosition(Sendung3PositionTyp.Artikel);
            pos.Artikel = belegPos.Artikel;
            // Example: FaktorUnterposition 4 and 60 per package give a position quantity of 240.
            pos.MengeInSendungPosition = ZielPosition.FaktorUnterposition * ZuÜberführendeMenge;
            if (MHD != null)
            {
                pos.MHD = MHD.Datum;
            }
            if (pos.Artikel == null)
            {
                //ArtikelNr und Bezeichnung aus IBelegRow
                pos.Artikelnummer2 = belegPos.ArtikelNummer2;
                pos.Bezeichnung1 = belegPos.ArtikelNummer;
                pos.Bezeichnung2 = belegPos.Bezeichnung1;
            }
            else
            {
                //ArtikelNr und Bezeichnung aus verknüpftem Artikel übernehmen (wird ggf. später noch modifiziert)
                pos.Artikelnummer2 = belegPos.Artikel.Artikelnummer2;
                pos.Bezeichnung1 = belegPos.Artikel.Bezeichnung;
                pos.Bezeichnung2 = belegPos.Artikel.Beschreibung;
                if (pos.Artikel.GewichtEinzel != null && pos.Artikel.GewichtEinzel.AktEinheit != null && pos.Artikel.GewichtEinzel.AktEinheit.Kategorie == EinheitKategorie.Gewicht)
                {
                    pos.Masse_kg = pos.Artikel.GewichtEinzel.Convert(EinheitenTabelle.GetEinheitByID(19)).Wert;
                }
            }
            //Bestellnummer kommt aus Verknüpften Bestellung und nicht aus der VDA-Bestellnummer aus dem Platzhalter
            if ((belegPos.BestellungsPosition != null) && (belegPos.BestellungsPosition.Beleg != null))
            {
                pos.Bestellnummer = belegPos.BestellungsPosition.Beleg.BelegNummer2;
            }
            else
            {
                pos.Bestellnummer = belegPos.Bestellnummer;
            }
            if (pos.Artikel != null)
                pos.SetSachnummerAusArtikel(Variante.GetVDAsachnummerAusVariantenID(ZielPosition.Verladung.MasterKundenID, pos.Artikel.ID, true), true);
            pos.FolgebelegPositionID = belegPos.ID;
            pos.Verwendungsschlüssel = belegPos.VDAverwSchl;
            bool hasZeichnungsnummer = (belegPos.Zeichnungsnummer != null) && (belegPos.Zeichnungsnummer.Trim() != string.Empty);
            bool hasVersion = (belegPos.Version != null) && (belegPos.Version.Trim() != string.Empty);
            if (hasZeichnungsnummer) pos.Änderungsgrund += belegPos.Zeichnungsnummer;
            if (hasVersion)
            {
                if (hasZeichnungsnummer) pos.Änderungsgrund = pos.Änderungsgrund + "-" + belegPos.Version;
                else pos.Änderungsgrund += belegPos.Version;
            }
            pos.Save();
            ZielPosition.Sendung.SetModified();
            if (pos.ID > 0 && ls3p2n != null)
            {
                decimal ostmenge_zu_verknüpfen = pos.MengeInSendungPosition;
                // Entries are consumed from the front of the shared list. Example: entries 30 and
                // 50 with a position quantity of 60: the 30 is moved whole and removed, then a
                // copy of the 50 with quantity 30 is attached, and the original stays in the list
                // with 20 for the next article position.
                while (ls3p2n.Count > 0 && ostmenge_zu_verknüpfen > 0)
                {
                    if (ls3p2n[0].Menge > ostmenge_zu_verknüpfen)
                    {
                        Sendung3Position2Nummer s3p2n = new Sendung3Position2Nummer(ls3p2n[0]);
                        s3p2n.Menge = ostmenge_zu_verknüpfen;
                        // The original entry is reduced in place because the list is the same
                        // object that was passed to the constructor, so the caller sees the
                        // reduction too.
                        ls3p2n[0].Menge -= ostmenge_zu_verknüpfen;
                        pos.Nummern.Add(s3p2n);
                        break;
                    }
                    else
                    {
                        ostmenge_zu_verknüpfen -= ls3p2n[0].Menge;
                        pos.Nummern.Add(ls3p2n[0]);
                        ls3p2n.RemoveAt(0);
                    }
                }
                Sendung3Position2Nummer.Save(pos);
            }
            //Übernimmt weitere Daten der Eltern- und Folgebelege in die aktuelle Position 
            pos.LadePositionen(belegPos);
            pos.LieferscheinZuweisen();
        }
        /// <summary>
        /// Packing aids take their quantity from the plan. Unlike the other position types, they
        /// get Änderungsgrund "0", no number entries, and no SetModified call.
        /// </summary>
        private void ErstelleSendung3PackhilfsmittelPosition(IVersendungPosition ZielPosition, PackplanPosition PPP)
        {
            Sendung3Position posPHM = ZielPosition.ErzeugePosition(Sendung3PositionTyp.Packhilfsmittel);
            posPHM.Artikel = PPP.Artikel;
            posPHM.Einzelmenge = PPP.Menge;
            posPHM.Artikelnummer2 = PPP.Artikel.Artikelnummer2;
            posPHM.Bezeichnung1 = PPP.Artikel.Bezeichnung;
            posPHM.Bezeichnung2 = PPP.Artikel.Beschreibung;
            posPHM.Änderungsgrund = "0";            
            if (posPHM.Artikel.GewichtEinzel != null && posPHM.Artikel.GewichtEinzel.AktEinheit != null && posPHM.Artikel.GewichtEinzel.AktEinheit.Kategorie == EinheitKategorie.Gewicht)
            {
                posPHM.Masse_kg = posPHM.Artikel.GewichtEinzel.Convert(EinheitenTabelle.GetEinheitByID(19)).Wert;
            }
            posPHM.SetSachnummerAusArtikel(Variante.GetVDAsachnummerAusVariantenID(ZielPosition.Verladung.MasterKundenID, posPHM.Artikel.ID, true), true);
            posPHM.Save();
        }
        /// <summary>
        /// VOLL selects the full-package form: Einzelmenge is the full package count from
        /// Füllmenge[0]; otherwise it is one partial package.
        /// </summary>
        private Sendung3Position ErstelleSendung3VerpackungsPosition(IVersendungPosition ZielPosition, PackplanPosition PPP, decimal[] Füllmenge, bool VOLL)
        {
            // The unit with ID 3 is the target of the dimension conversions below.
            Einheit STK = EinheitenTabelle.GetEinheitByID(3);
            Sendung3Position pos = ZielPosition.ErzeugePosition(Sendung3PositionTyp.Verpackung);
            pos.Artikel = PPP.Artikel;
            pos.Einzelmenge = VOLL ? Füllmenge[0] : 1;//Anzahl der Verpackungen
            pos.Artikelnummer2 = PPP.Artikel.Artikelnummer2;
            pos.Bezeichnung1 = PPP.Artikel.Bezeichnung;
            pos.Bezeichnung2 = PPP.Artikel.Beschreibung;

            pos.SetEnumLabelkennung(PPP.GetEnumLabelkennung(), PPP.AutoLabel);
            pos.Labelkennung = PPP.VDAlabelkennung;
            pos.Packkennung = PPP.VDApackkennung;
            // Whether this packaging is booked out follows the stock-keeping setting of the
            // packaging article's base article.
            pos.Ausbuchen = PPP.Artikel.BasisArtikel.Bestandführung;
            
            if (PPP.VDAlabelkennung != VDAlabelkennung.keine)
            {
                // Assigns a consecutive range of package numbers sized by the position quantity as
                // it stands after Einzelmenge was set. The small addend lets a value such as
                // 3.9999999 truncate to 4. Example: Von 101 and quantity 4 give Bis 104.
                pos.PackstücknummerVon =Packstücknummer.GetNächsteFreieNummer(pos.Sendung);
                pos.PackstücknummerBis = pos.PackstücknummerVon - 1 + (int)(pos.MengeInSendungPosition + (0.0000001m));
            }

            if (pos.Artikel.GewichtEinzel != null && pos.Artikel.GewichtEinzel.AktEinheit != null && pos.Artikel.GewichtEinzel.AktEinheit.Kategorie == EinheitKategorie.Gewicht)
            {
                pos.Masse_kg = pos.Artikel.GewichtEinzel.Convert(EinheitenTabelle.GetEinheitByID(19)).Wert;
            }
            WertEinheit b = PPP.Artikel.Breite;
            WertEinheit h = PPP.Artikel.Höhe;
            WertEinheit l = PPP.Artikel.Länge;
            long ab = 0;
            // Dimensions are packed into one number: height in the lowest four digits, width in
            // the next four and length in the four above, each clamped to 0–9999. Example: height
            // 120, width 800 and length 1200 give 120008000120.
            if (h != null && h.AktEinheit != null && h.AktEinheit.Kategorie == EinheitKategorie.Länge)
            {
                ab += Math.Min(9999, Math.Max(0, (int)h.Convert(STK).Wert));
            }
            if (b != null && b.AktEinheit != null && b.AktEinheit.Kategorie == EinheitKategorie.Länge)
            {
                ab += 10000L * Math.Min(9999, Math.Max(0, (int)b.Convert(STK).Wert));
            }
            if (l != null && l.AktEinheit != null && l.AktEinheit.Kategorie == EinheitKategorie.Länge)
            {
                ab += 100000000L * Math.Min(9999, Math.Max(0, (int)l.Convert(STK).Wert));
            }
            // The packed dimensions are stored as text in Änderungsgrund.
            pos.Änderungsgrund = ab.ToString();
            pos.SetSachnummerAusArtikel(Variante.GetVDAsachnummerAusVariantenID(ZielPosition.Verladung.MasterKundenID, pos.Artikel.ID, true), true);
            pos.Save();

            return pos;

        }
        /// <summary>
        /// Source line that provides article, texts, order number and follow-up document ID for the
        /// article positions.
        /// </summary>
        private FolgeArtikelPosition belegPos;
        /// <summary>
        /// Target of the parameterless Create; the packing-plan overload can replace it with the
        /// shipment.
        /// </summary>
        private IVersendungPosition ziel;
        /// <summary>
        /// Shared list of number entries, shortened and reduced as article positions in the packing
        /// path take their quantities.
        /// </summary>
        private IList<Sendung3Position2Nummer> ls3p2n;
        private ZephirDate mhd;
        /// <summary>
        /// One-shot guard shared by all Create overloads that check it.
        /// </summary>
        private bool created = false;
        private decimal mengeVKE;

    }
}

namespace WaWi.Pakete
{
    /// <summary>
    /// Holds a single int in a class, so several holders sharing one instance read and change the
    /// same value.
    /// </summary>
    public class IntWrapper
    {
        public int Value;
    }
}
