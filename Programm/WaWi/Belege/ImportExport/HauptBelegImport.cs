/*
 * Imports a main document, exported as a DataSet, into this client. The DataSet holds tables for
 * addresses, the source client, units, the payment term, the document header, item and text
 * positions, and serial and batch records. LadeXML must run first: it reads these tables into
 * lookup lists and a position list sorted by BelegPosition, and it decides whether the target is a
 * sales or a purchase document. Callers then resolve the partner with FindeGeschäftspartner and an
 * existing target with FindeBeleg, assign ZielBeleg and Geschäftspartner, and call Importieren.
 * Importieren checks the target, pairs existing positions with file positions through
 * BelegPositionsZuordnungCollection, writes the header and positions, and returns a log text. When
 * ek2vk is set, purchase document types are mirrored to sales types and the other way round.
 */
namespace WaWi.Belege.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using DatabaseLibrary;
    using FiBuModul.Base;
    using FiBuModul.FiBuEinrichtung;
    using FiBuModul.Steuerschlüssel;
    using FiBuModul.Zahlungsbedingungen;
    using WaWi.Artikel.Artikelstamm;
    using WaWi.Belege;
    using WaWi.Belege.Base;
    using WaWi.Belege.Interfaces;
    using WaWi.Belege.Serials;
    using WaWi.Belege.Einkauf;
    using WaWi.Belege.Verkauf;
    using WaWi.Belege.WaWiEinrichtung;
    using WaWi.Geschäftspartner;
    using WindowsControlLibrary.AnschriftControls;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Belege;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Mandanten;
    using WindowsControlLibrary.SpecialControls.Einheiten;

    /// <summary>
    /// Die Klasse HauptBelegImport.
    /// </summary>
    public class HauptBelegImport
    {
        /// <summary>
        /// Der Kontext des aktuellen Nutzers.
        /// </summary>
        private User user;

        /// <summary>
        /// Die zentrale Datenbankverbindung.
        /// </summary>
        private DbConnection dbConn;

        /// <summary>
        /// Die zu importierenden Anschriften.
        /// </summary>
        private SortedList<int, AnschriftXML> listAnschriftenXML = new SortedList<int, AnschriftXML>();

        /// <summary>
        /// Die zu importierenden BasisArtikelPositionen.
        /// </summary>
        private SortedList<int, BasisArtikelPositionXML> listBasisArtikelPositionXML = new SortedList<int, BasisArtikelPositionXML>();

        /// <summary>
        /// Die zu importierenden Einheiten, sortiert nach den Ids im Export.
        /// </summary>
        private SortedList<int, Einheit> listEinheitenNachImportIDs = new SortedList<int, Einheit>();

        /// <summary>
        /// Der Zielbeleg.
        /// </summary>
        private IBeleg zielBeleg;

        /// <summary>
        /// Der Geschäftspartner des Zielbelegs.
        /// </summary>
        private Geschäftspartner geschäftspartner;

        /// <summary>
        /// Der Beleg-Base-Datensatz.
        /// </summary>
        private BelegBaseXML belegXML;

        /// <summary>
        /// Der Zahlungsbedingung-Datensatz.
        /// </summary>
        private ZahlungsbedingungXML zbedXML;

        /// <summary>
        /// Der Mandant-Datensatz.
        /// </summary>
        private MandantXML mandantXML;

        /// <summary>
        /// Hilfsvariable für die Ausführung des XML-Ladens (Transaktion).
        /// </summary>
        private bool geladen;

        /// <summary>
        /// Der DataSet der importiert werden soll.
        /// </summary>
        private DataSet ds;

        /// <summary>
        /// Die zu importierenden Positionen nach BelegPositionen sortiert (ist eine Liste).
        /// </summary>
        private List<IPositionXML> positionen = new List<IPositionXML>();

        /// <summary>
        /// Bestimmt die Richtung des Imports.
        /// </summary>
        private bool ek2vk = true;

        /// <summary>
        /// Bestimmt ob als VK- oder EK-Beleg importiert wird.
        /// </summary>
        private bool importAlsVKBeleg = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="HauptBelegImport"/> class.
        /// </summary>
        /// <param name="DS">Der DataSet der importiert werden soll.</param>
        /// <param name="EK2VK">Der Import EK2VK oder VK2EK.</param>
        public HauptBelegImport(DataSet DS, bool EK2VK)
        {
            // The user and its database connection are taken from the current session once, at
            // construction; every later query in this class runs on this connection.
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            // The direction is fixed for the lifetime of the object. It controls type mirroring in
            // ZielBelegTyp and in position import, the lookup in FindeBeleg, and whether the
            // document address is copied.
            this.ek2vk = EK2VK;
            this.ds = DS;
        }

        #region properties

        /// <summary>
        /// Liefert den XML-BelegXML-Datensatz.
        /// </summary>
        public BelegBaseXML Beleg
        {
            get { return this.belegXML; }
        }

        /// <summary>
        /// Liefert die Positionen nach der BelegPosition sortiert.
        /// </summary>
        public List<IPositionXML> Positionen
        {
            get { return this.positionen; }
        }

        /// <summary>
        /// Liefert den Export-Erstelldatum.
        /// </summary>
        public DateTime ExportErstellt
        {
            // Only valid after LadeXML has found a client row; before that, mandantXML is null and
            // this property throws.
            get { return this.mandantXML.TimeStamp; }
        }

        /// <summary>
        /// Liefert den Zahlungsbedingung-Datensatz.
        /// </summary>
        public ZahlungsbedingungXML Zbed
        {
            get { return this.zbedXML; }
        }

        /// <summary>
        /// Liefert/Setzt den Zielbeleg.
        /// </summary>
        public IBeleg ZielBeleg
        {
            get
            {
                return this.zielBeleg;
            }

            set
            {
                this.zielBeleg = value;
            }
        }

        /// <summary>
        /// Liefert/Setzt den Geschäftspartner.
        /// </summary>
        public Geschäftspartner Geschäftspartner
        {
            get
            {
                return this.geschäftspartner;
            }

            set
            {
                this.geschäftspartner = value;
            }
        }

        /// <summary>
        /// Liefert die Beleg-Anschrift.
        /// </summary>
        public Anschrift BelegAnschrift
        {
            // Always builds a new Anschrift from the loaded address list. An AnschriftID that is
            // not in the list yields an empty address object rather than null.
            get { return this.GetAnschrift(this.belegXML.AnschriftID); }
        }

        /// <summary>
        /// Liefert die Mandant-Anschrift.
        /// </summary>
        public Anschrift MandantAnschrift
        {
            get { return this.GetAnschrift(this.mandantXML.AnschriftID); }
        }

        /// <summary>
        /// Liefert den Zielbelegtyp.
        /// </summary>
        public BelegTyp ZielBelegTyp
        {
            get
            {
                // When ek2vk is false, the document type from the file is returned unchanged. When
                // it is true, the six purchase and sales types are swapped in pairs: Bestellung
                // becomes Auftrag, Ausgangsrechnung becomes Eingangsrechnung, and so on. Any other
                // type passes through unchanged.
                BelegTyp belegtyp = this.belegXML.BelegTyp;
                if (this.ek2vk)
                {
                    switch (belegtyp)
                    {
                        case Belegtyp.Bestellung:
                            {
                                belegtyp = Belegtyp.Auftrag;
                                break;
                            }

                        case Belegtyp.Eingangslieferschein:
                            {
                                belegtyp = Belegtyp.Versandlieferschein;
                                break;
                            }

                        case Belegtyp.Eingangsrechnung:
                            {
                                belegtyp = Belegtyp.Ausgangsrechnung;
                                break;
                            }

                        case Belegtyp.Auftrag:
                            {
                                belegtyp = Belegtyp.Bestellung;
                                break;
                            }

                        case Belegtyp.Versandlieferschein:
                            {
                                belegtyp = Belegtyp.Eingangslieferschein;
                                break;
                            }

                        case Belegtyp.Ausgangsrechnung:
                            {
                                belegtyp = Belegtyp.Eingangsrechnung;
                                break;
                            }
                    }
                }

                return belegtyp;
            }
        }

        /// <summary>
        /// Liefert die Angabe, ob als VK-Beleg importiert werden soll oder als EK-Beleg.
        /// </summary>
        public bool ImportAlsVKBeleg
        {
            get { return this.importAlsVKBeleg; }
        }

        /// <summary>
        /// Liefert den GP-Namen.
        /// </summary>
        public string GeschäftspartnerName
        {
            // The two company lines are joined with two spaces and then trimmed, so an empty
            // aFirm2 leaves just aFirm1. Two filled lines keep the double space, e.g. "A" and "B"
            // give "A  B".
            get { return (this.mandantXML.aFirm1 + "  " + this.mandantXML.aFirm2).Trim(); }
        }

        #endregion properties

        /// <summary>
        /// Liefert den Beleg mit dem die Daten aktualisiert werden sollen.
        /// </summary>
        /// <param name="GP">Der zu berucksichtigende Geschäftspartner.</param>
        /// <returns>Liefert den Beleg.</returns>
        public IBeleg FindeBeleg(Geschäftspartner GP)
        {
            // An existing target is only searched for in the ek2vk direction. In the other
            // direction this method always returns null, so Importieren creates a new document.
            if (this.ek2vk)
            {
                BelegTyp bt = this.ZielBelegTyp;
                // Matches the exported document number against Belegnummer2, together with the
                // mapped type and the given partner. Importieren writes the exported number into
                // BelegNummer2 on new documents, which is what lets a repeated import find its
                // earlier result. Only the first hit is used.
                object bid = this.dbConn.getScalar("SELECT BelegID FROM einkaufbeleg WHERE Belegnummer2='" + DbTools.Escape(this.belegXML.BelegNummer.ToString()) + "' AND BelegTyp=" + ((int)bt) + " AND GeschaeftspartnerID=" + GP.ID + " LIMIT 1");
                if (bid != null)
                {
                    // The wrapper class is chosen from the mapped type, not from the table that
                    // was queried.
                    if (BelegTypen.IstEinkaufbeleg(bt))
                    {
                        return new EinkaufsBeleg(Convert.ToInt32(bid));
                    }
                    else
                    {
                        return new VerkaufsBeleg(Convert.ToInt32(bid));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Liefert den Geschäftspartner um den Beleg zuzuordnen.
        /// </summary>
        /// <returns>Liefert den Geschäftspartner. Bei nicht vorhandensein <see langword="null"/>.</returns>
        public Geschäftspartner FindeGeschäftspartner()
        {
            // The partner type depends on importAlsVKBeleg, which LadeXML sets. Calling this
            // before LadeXML therefore uses the default of Kunde, and it also fails on the null
            // mandantXML.
            GeschäftspartnerTyp gpt = this.importAlsVKBeleg ? GeschäftspartnerTyp.Kunde : GeschäftspartnerTyp.Lieferant;
            string sql = "SELECT KundenID FROM kunden WHERE ";
            // The shared tail restricts the match to the partner type and to IDs above 2, and
            // keeps only the first matching row.
            string postsql = " AND eTyp=" + gpt.ID + " AND KundenID>2 LIMIT 1";

            object gp = null;
            int id = 0;
            // The criteria are tried in a fixed order: own number, then both company lines, VAT
            // ID, economic ID and tax number. Each later query runs only if the earlier ones found
            // nothing and its own field is not empty.
            if (!string.IsNullOrEmpty(this.mandantXML.EigeneNummer))
            {
                gp = this.dbConn.getScalar(sql + "Nummer='" + DbTools.Escape(this.mandantXML.EigeneNummer) + "'" + postsql);
            }

            // Both company lines must match exactly. A partner with the same aFirm1 but a
            // different aFirm2 is not found by this step.
            if (gp == null && (this.mandantXML.aFirm1 != string.Empty || this.mandantXML.aFirm2 != string.Empty))
            {
                gp = this.dbConn.getScalar(sql + "aFirm1='" + DbTools.Escape(this.mandantXML.aFirm1) + "' AND aFirm2='" + DbTools.Escape(this.mandantXML.aFirm2) + "'" + postsql);
            }

            if (gp == null && this.mandantXML.aUmstID != string.Empty)
            {
                gp = this.dbConn.getScalar(sql + "UST='" + DbTools.Escape(this.mandantXML.aUmstID) + "'" + postsql);
            }

            if (gp == null && this.mandantXML.aWirtschaftsID != string.Empty)
            {
                gp = this.dbConn.getScalar(sql + "aWirtschaftsID='" + DbTools.Escape(this.mandantXML.aWirtschaftsID) + "'" + postsql);
            }

            if (gp == null && this.mandantXML.aSteuerNr != string.Empty)
            {
                gp = this.dbConn.getScalar(sql + "aSteuerNr='" + DbTools.Escape(this.mandantXML.aSteuerNr) + "'" + postsql);
            }

            if (gp == null)
            {
                return null;
            }

            // The ID is turned into a Kunde for sales imports and a Lieferant for purchase
            // imports, matching the partner type used in the query.
            id = Convert.ToInt32(gp);
            if (this.importAlsVKBeleg)
            {
                return new WaWi.Geschäftspartner.Kunde(id);
            }
            else
            {
                return new WaWi.Geschäftspartner.Lieferant(id);
            }
        }

        /// <summary>
        /// Liefert eine Anschrift aus der Item-Tabelle.
        /// </summary>
        /// <param name="ID">Die ID der gesuchten Anschrift.</param>
        /// <returns>Liefert die Anschrift.</returns>
        private Anschrift GetAnschrift(int ID)
        {
            // Only the location fields are copied from the file record (state, country, postcode,
            // city, street, P.O. box). All other fields of the returned address keep their
            // defaults.
            Anschrift a = new Anschrift(false);
            if (this.listAnschriftenXML.ContainsKey(ID))
            {
                AnschriftXML axml = this.listAnschriftenXML[ID];
                a.Bundesland = axml.aBundesland;
                a.Landname = axml.Land;
                a.Plz = axml.aPLZ;
                a.Ort = axml.aOrt;
                a.Straße = axml.aStrasse;
                a.Postfach = axml.aPostfach;
            }

            return a;
        }

        /// <summary>
        /// Liefert den Steuerschlüssel anhand des übergebenen fpSteuersatzes.
        /// </summary>
        /// <param name="SsatzInProzent">Der Steuersatz in Prozent.</param>
        /// <param name="Einkauf">Die Angabe ob nach einem Einkaufsschlüssel gesucht werden soll.</param>
        /// <param name="StandardStSchl">Die Angabe ob der Standardsteuerschlüssel geliefert werden soll.</param>
        /// <returns>Liefert den Steuerschlüssel. <see langword="null"/> bei nicht vorhanden sein.</returns>
        private Steuerschlüssel GetSteuerschlüssel(decimal SsatzInProzent, bool Einkauf, bool StandardStSchl)
        {
            // Purchase imports look for Vorsteuer keys and sales imports for Mehrwertsteuer keys.
            // The rate is compared as text in invariant culture, so 19.5m is sent as '19.5'.
            Steuerschlüssel s = null;
            if (Einkauf)
            {
                using (DataReaderEx sreader = this.dbConn.getResultReaderEx("SELECT SteuerschluesselID,Kostenkonto FROM steuerschluessel WHERE eSchluesselArt=" + ((int)WindowsControlLibrary.Belege.SchlüsselArt.Vorsteuer) + " AND fpSteuersatz='" + SsatzInProzent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'"))
                {
                    // When several keys share a rate, the first row the reader returns is used.
                    if (sreader.Read())
                    {
                        s = new Steuerschlüssel(this.user, sreader.GetInt32("SteuerschluesselID"));
                    }
                    else
                    {
                        // Without a match, the standard purchase key is returned only if
                        // StandardStSchl is set; otherwise the result stays null.
                        if (StandardStSchl) s = Steuerschlüssel.GetStandardSchlüsselEK(this.user);
                    }
                }
            }
            else
            {
                using (DataReaderEx sreader = this.dbConn.getResultReaderEx("SELECT SteuerschluesselID,Erloeskonto FROM steuerschluessel WHERE eSchluesselArt=" + ((int)WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer) + " AND fpSteuersatz='" + SsatzInProzent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'"))
                {
                    if (sreader.Read())
                    {
                        s = new Steuerschlüssel(this.user, sreader.GetInt32("SteuerschluesselID"));
                    }
                    else
                    {
                        // The sales branch mirrors the purchase branch: without a match, the
                        // standard sales key is used only if StandardStSchl is set.
                        if (StandardStSchl) s = Steuerschlüssel.GetStandardSchlüsselVK(this.user);
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Überträgt eine Position.
        /// </summary>
        /// <param name="BAPXML">Die BasisArtikelPosition.</param>
        /// <param name="BAP">Das BasisArtikelPosition-Objekt.</param>
        /// <param name="Lagerplanung">Die Angabe ob Lagerplanung im Einkauf ausgewertet wird.</param>
        /// <param name="SKR">Der verwendete Sachkontenrahmen.</param>
        /// <param name="BelegPosition">Der laufende Positionszähler.</param>
        /// <param name="BelegPositionOhneText">Der laufende Positionszähler mit Ausschluss von Textpositionen.</param>
        /// <returns>Die Log-Meldung.</returns>
        private string ImportBasisArtikelPosition(BasisArtikelPositionXML BAPXML, BasisArtikelPosition BAP, bool Lagerplanung, int SKR, ref int BelegPosition, ref int BelegPositionOhneText)
        {
            PositionsTyp typ;
            string msg = string.Empty;
            bool neu = false;
            // The target position type is derived from the file type. Stückliste stays Stückliste.
            if (BAPXML.ePositionsTyp == (PositionsTyp)Positionstyp.Stückliste)
            {
                typ = (PositionsTyp)Positionstyp.Stückliste;
            }
            else if (BAPXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsrabatt)
            {
                // In the ek2vk direction a file discount position becomes a surcharge and a file
                // surcharge becomes a discount. BelegPositionsZuordnungCollection pairs them the
                // same crossed way.
                typ = this.ek2vk ? (PositionsTyp)Positionstyp.Positionsaufschlag : (PositionsTyp)Positionstyp.Positionsrabatt;
            }
            else if (BAPXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsaufschlag)
            {
                typ = this.ek2vk ? (PositionsTyp)Positionstyp.Positionsrabatt : (PositionsTyp)Positionstyp.Positionsaufschlag;
            }
            else
            {
                // Every other file type, including PositionsInformation, is imported as a plain
                // Artikelposition.
                typ = (PositionsTyp)Positionstyp.Artikelposition;
            }

            // A null BAP means no existing target position was paired with this file position. A
            // new position is created on the target, the article is loaded by its number if
            // possible, and neu marks the later steps that only apply to new positions.
            if (BAP == null)
            {
                BAP = new BasisArtikelPosition(this.zielBeleg, typ, true);
                BAP.Artikel = WaWi.Artikel.Artikelstamm.Variante.TryLoad(BAPXML.aArtikelNummer);
                neu = true;
            }

            // Without a local article, the article number is set to "*" and the second number is
            // taken from the file. With an article, both numbers come from the local article
            // record.
            if (BAP.Artikel == null)
            {
                BAP.ArtikelNummer = "*";
                BAP.ArtikelNummer2 = BAPXML.aArtikelNummer2;
            }
            else
            {
                BAP.ArtikelNummer = BAP.Artikel.Artikelnummer;
                BAP.ArtikelNummer2 = BAP.Artikel.Artikelnummer2;
            }

            BAP.Bezeichnung1 = BAPXML.aBez1;
            BAP.Bezeichnung2 = BAPXML.aBez2;
            BAP.Zeichnungsnummer = BAPXML.aZeichnungsnummer;
            BAP.Notizen = BAPXML.aNotizen;
            BAP.Version = BAPXML.aVersion;
            // The unit is resolved by the file unit's match code against the local unit table.
            // This is independent of the listEinheitenNachImportIDs map built by LadeEinheiten.
            BAP.WaWiEinheit = new WaWiEinheit(EinheitenTabelle.GetEinheitByMatchCode(BAPXML.Einheit), BAPXML.EinheitModus);
            BAP.Menge = BAPXML.fpMenge;
            // Prices, discount and purchase price are written only for new positions, or for
            // existing ones whose InRechnung is zero. Other existing positions keep their prices,
            // while quantity, texts and dates are still updated.
            if (neu || BAP.InRechnung == decimal.Zero)
            {
                BAP.MengeProPreis = BAPXML.PreisProMenge;
                BAP.EinzelPreis = BAPXML.fpEinzelPreis;
                BAP.Rabatt = BAPXML.fpRabatt;
                BAP.EKP = BAPXML.fpEKP;
            }

            // The counter is assigned and then incremented. Importieren shares it with text
            // positions, so items and texts are numbered 1, 2, 3 … in file order.
            BAP.BelegPosition = BelegPosition++;
            BAP.EinheitUmrechnungsFaktor = BAPXML.EKFaktor;
            // DateTime.MinValue marks a missing date in the file. In that case the target date is
            // left as it is.
            if (BAPXML.dateMHD != DateTime.MinValue)
            {
                BAP.MHD = new ZephirDate(BAPXML.dateMHD);
            }

            if (BAPXML.dateLieferfrist != DateTime.MinValue)
            {
                BAP.FälligkeitsDatum = new ZephirDate(BAPXML.dateLieferfrist);
            }

            if (BAPXML.dateFaellig2 != DateTime.MinValue)
            {
                BAP.FälligkeitsDatum2 = new ZephirDate(BAPXML.dateFaellig2);
            }

            BAP.KurzText = BAPXML.aKurzText;
            BAP.LangText = BAPXML.aLangText;
            BAP.Einkaufbedarfsliste = BAPXML.bEinkauf;
            BAP.Skontierbar = BAPXML.bSkonto;
            BAP.Provisionierbar = BAPXML.bProvision;
            BAP.Direktlieferung = BAPXML.bDirektlieferung;
            BAP.TeilsummenZugehörigkeit = BAPXML.xTeilsumme;
            // The visible number counts only non-text positions, multiplied by the target's step
            // width. With a step of 10, the first item gets "10" and the third gets "30", whatever
            // text positions lie between them.
            BAP.BelegPositionsNummer = (BelegPositionOhneText++ * this.zielBeleg.PositionsnummernSchrittweite).ToString();
            BAP.BelegPositionsNummerAlternativ = BAPXML.aBelegPositionsNummerAlternativ;
            BAP.KundenPositionsNummer = BAPXML.aKundenpositionsnummer;
            BAP.Bestellnummer = BAPXML.aLieferantennummer;
            // The tax key and the ledger accounts are set only on new positions; existing
            // positions keep their own.
            if (neu)
            {
                // The key is found by the file's tax rate, using the purchase or sales kind of the
                // target document type, with the standard key as fallback. The result is passed
                // through the target's SteuerschlüsselTest before it is assigned.
                BAP.Steuerschlüssel = this.zielBeleg.SteuerschlüsselTest(this.GetSteuerschlüssel(BAPXML.StSchl, BelegTypen.IstEinkaufbeleg(this.zielBeleg.BelegTyp), true).ID);

                // If no article was loaded, BAP.Artikel is null and the access throws. The
                // exception is swallowed, so the three account fields stay unset.
                try
                {
                    BAP.FiBuKonto = BAP.Artikel.BasisArtikel != null ? BAP.Artikel.BasisArtikel.Erlöskonto : null;
                    BAP.SammelkontoEK = BAP.Artikel.BasisArtikel != null ? BAP.Artikel.BasisArtikel.SammelkontoEK : null;
                    BAP.SammelkontoVK = BAP.Artikel.BasisArtikel != null ? BAP.Artikel.BasisArtikel.SammelkontoVK : null;
                }
                catch
                {
                }
            }

            try
            {
                // If GetByID throws for the file value, the exception is swallowed and
                // AlternativPosition keeps its previous value.
                BAP.AlternativPosition = AlternativPosition.GetByID(BAPXML.eAlternativPosition);
            }
            catch
            {
            }

            // The position is saved before stock planning is booked, and before Nummernbehandlung
            // attaches serial and batch objects to it.
            BAP.Save();
            // The Lagerplanung flag is false when the setup defers stock planning until the
            // document is closed.
            if (Lagerplanung)
            {
                BAP.Lagerplanung_buchen(true, true);
            }

            // Any serial or batch notice from Nummernbehandlung comes before the "inserted" or
            // "updated" line. Each position's log text ends with a line break.
            msg = this.Nummernbehandlung(BAPXML, BAP);

            if (neu)
            {
                msg = msg + Sprachtools.Translate("Position {0} eingefügt.", BAP.BelegPositionsNummerAngezeigt);
            }
            else
            {
                msg = msg + Sprachtools.Translate("Position {0} aktualisiert.", BAP.BelegPositionsNummerAngezeigt);
            }

            return msg + "\r\n";
        }

        /// <summary>
        /// Überträgt den Belegdatensatz.
        /// </summary>
        /// <returns>Die Log-Meldung.</returns>
        public string Importieren()
        {
            string msg = string.Empty;
            bool hasError = false;
            bool neu = false;
            HauptBelegImport.BelegPositionsZuordnungCollection belegPositionsZuordnungCollection = null;
            WaWiEinrichtung einrichtung = WaWiEinrichtung.GetEinrichtung();

            // An existing target must have the mapped type and must not be closed. Either failure
            // stops the import with a message and no changes.
            if (this.zielBeleg != null)
            {
                if (this.zielBeleg.BelegTyp != this.ZielBelegTyp)
                {
                    msg = msg + Sprachtools.Translate("Zielbeleg {0} hat falschen Belegtyp. Erwarteter Belegtyp: {1}.", this.zielBeleg.VolleNummer, BelegTypWrapper.GetWrapper(this.ZielBelegTyp).Bezeichner);
                    msg = msg + "\r\n" + Sprachtools.Translate("Import abgebrochen.");
                    hasError = true;
                }

                if (!hasError)
                {
                    if (this.zielBeleg.Abgeschlossen)
                    {
                        msg = msg + Sprachtools.Translate("Zielbeleg {0} wurde bereits abgeschlossen.", this.zielBeleg.VolleNummer);
                        msg = msg + "\r\n" + Sprachtools.Translate("Import abgebrochen.");
                        hasError = true;
                    }
                }

                if (!hasError)
                {
                    // Pairs every item position of the target with at most one file position. File
                    // positions left unpaired are added with a null target, so they are created as
                    // new positions.
                    belegPositionsZuordnungCollection = new HauptBelegImport.BelegPositionsZuordnungCollection(this.listBasisArtikelPositionXML.Values, this.zielBeleg.ArtikelPositionen, this.ek2vk);
                    foreach (BelegPositionsZuordnung bpz in belegPositionsZuordnungCollection)
                    {
                        // Only target positions without a file counterpart are checked. If such a
                        // position was already partly called (AbgerufeneMenge not zero), it can
                        // neither be deleted nor updated. Every such position is listed, followed
                        // by one abort line.
                        if (bpz.BasisArtikelPositionXML == null)
                        {
                            if (bpz.BasisArtikelPosition.AbgerufeneMenge != 0M)
                            {
                                msg = msg + Sprachtools.Translate("Überführte Position {0} in Zielbeleg {1} kann nicht gelöscht oder aktualisiert werden.", bpz.BasisArtikelPosition.BelegPositionsNummerAngezeigt + " - " + bpz.BasisArtikelPosition.ArtikelNummer, this.zielBeleg.VolleNummer);
                                msg = msg + "\r\n";
                                hasError = true;
                            }
                        }
                    }

                    if (hasError)
                    {
                        msg = msg + Sprachtools.Translate("Import abgebrochen.");
                    }
                }
            }
            else
            {
                // Without a target, a new document of the mapped type is created: a sales document
                // or a purchase document, depending on importAlsVKBeleg.
                if (this.importAlsVKBeleg)
                {
                    this.zielBeleg = new WaWi.Belege.Verkauf.VerkaufsBeleg(this.ZielBelegTyp);
                }
                else
                {
                    this.zielBeleg = new WaWi.Belege.Einkauf.EinkaufsBeleg(this.ZielBelegTyp);
                }

                neu = true;
            }

            if (!hasError)
            {
                // All changes run in edit mode. The document leaves edit mode only after
                // UpdateStats and Save at the end.
                this.zielBeleg.QueryEditmode();
                this.zielBeleg.Bearbeiter = this.user;
                // Partner, contact, payment term and billing partner are set only on new
                // documents; an existing target keeps its own.
                if (neu)
                {
                    this.zielBeleg.Geschäftspartner = this.geschäftspartner;
                    // The address change dialog is switched off while the contact is preselected,
                    // and switched on again afterwards.
                    this.zielBeleg.AnschriftÄnderungsDialogAktiv = false;
                    this.zielBeleg.Ansprechpartner = Belege.AnspVorauswahl(this.zielBeleg.BelegTyp, this.geschäftspartner, false);
                    this.zielBeleg.AnschriftÄnderungsDialogAktiv = true;
                    // The payment term record from the file is loaded locally or created. It is
                    // null if the file had no payment term row.
                    this.zielBeleg.Zahlungsbedingung = Zahlungsbedingung.LadenOderErstellen(this.Zbed);

                    // For invoice and credit note types, a partner with a ZahlungAn partner uses
                    // it as billing partner, with the matching invoice contact. Otherwise the
                    // partner's RechnungAn is used, or the partner itself, and the contact falls
                    // back to the document contact.
                    if (this.zielBeleg.RechnungGeschäftspartner == null)
                    {
                        bool zahlungAnÜbernommen = false;
                        if (this.zielBeleg.Geschäftspartner != null && this.zielBeleg.Geschäftspartner.ZahlungAn != null)
                        {
                            if (BelegTypen.IstRechnungsbeleg(this.zielBeleg.BelegTyp) || BelegTypen.IstGutschriftbeleg(this.zielBeleg.BelegTyp))
                            {
                                this.zielBeleg.RechnungGeschäftspartner = this.zielBeleg.Geschäftspartner.ZahlungAn;
                                this.zielBeleg.RechnungAnsp = this.zielBeleg.AP_für_Belegtyp_ermitteln(BelegTypen.IstEinkaufbeleg(this.zielBeleg.BelegTyp) ? Belegtyp.Eingangsrechnung : Belegtyp.Ausgangsrechnung, this.zielBeleg.RechnungGeschäftspartner);
                                this.zielBeleg.RechnungAnspBezeichnung = this.zielBeleg.RechnungAnsp != null ? this.zielBeleg.RechnungAnsp.VollName : string.Empty;
                                zahlungAnÜbernommen = true;
                            }
                        }

                        if (!zahlungAnÜbernommen)
                        {
                            if (this.Geschäftspartner != null)
                            {
                                this.zielBeleg.RechnungGeschäftspartner = this.Geschäftspartner.RechnungAn != null ? this.Geschäftspartner.RechnungAn : this.Geschäftspartner;
                            }

                            this.zielBeleg.RechnungAnsp = this.zielBeleg.AP_für_Belegtyp_ermitteln(BelegTypen.IstEinkaufbeleg(this.zielBeleg.BelegTyp) ? Belegtyp.Eingangsrechnung : Belegtyp.Ausgangsrechnung, this.zielBeleg.RechnungGeschäftspartner);
                            if (this.zielBeleg.RechnungAnsp == null)
                            {
                                this.zielBeleg.RechnungAnsp = this.zielBeleg.Ansprechpartner;
                            }

                            this.zielBeleg.RechnungAnspBezeichnung = this.zielBeleg.RechnungAnsp == null ? string.Empty : this.zielBeleg.RechnungAnsp.VollName;
                        }
                    }
                }

                // Beleg-Anschrift
                if (!this.ek2vk)
                {
                    // The document address from the file is copied only when importing in the
                    // vk2ek direction.
                    this.zielBeleg.Anschrift.Übernehmen(this.BelegAnschrift);
                }

                // Beleg
                if (neu)
                {
                    this.zielBeleg.Chance = this.belegXML.Chance;
                    // The exported number is stored as the second document number. FindeBeleg
                    // searches this field on later imports.
                    this.zielBeleg.BelegNummer2 = this.belegXML.BelegNummer.ToString();
                    this.zielBeleg.Zahlungsart = this.belegXML.eZahlungsart;
                    this.zielBeleg.BruttoNetto = this.belegXML.eBruttoNetto;
                    this.zielBeleg.Bankverbindung = this.zielBeleg.RechnungGeschäftspartner != null ? this.zielBeleg.RechnungGeschäftspartner.Standardbankverbindung : this.zielBeleg.Geschäftspartner.Standardbankverbindung;
                    // The payment type taken from the file just before is replaced here by the
                    // billing partner's payment type, or the partner's own, as mapped by
                    // ZahlungsartAusgeben for purchase or sales.
                    this.zielBeleg.Zahlungsart = BelegBase.ZahlungsartAusgeben(this.zielBeleg.RechnungGeschäftspartner != null ? this.zielBeleg.RechnungGeschäftspartner.ZahlungsArt : this.zielBeleg.Geschäftspartner.ZahlungsArt, einrichtung, BelegTypen.IstEinkaufbeleg(this.zielBeleg.BelegTyp));
                }

                // The document date comes from the database connection's current time, not from
                // the file; this also applies to existing targets.
                this.zielBeleg.BelegDatum = (ZephirDate)this.dbConn.GetDateTime(false);
                if (this.belegXML.dateFaellig != DateTime.MinValue)
                {
                    this.zielBeleg.FälligkeitsDatum = new ZephirDate(this.belegXML.dateFaellig);
                }

                if (this.belegXML.dateFaellig2 != DateTime.MinValue)
                {
                    this.zielBeleg.FälligkeitsDatum2 = new ZephirDate(this.belegXML.dateFaellig2);
                }

                if (this.belegXML.dateBestFaellig != DateTime.MinValue)
                {
                    this.zielBeleg.FälligkeitsDatumBestätigt = new ZephirDate(this.belegXML.dateBestFaellig);
                }

                if (this.belegXML.dateKursVom != DateTime.MinValue)
                {
                    this.zielBeleg.KursDatum = new ZephirDate(this.belegXML.dateKursVom);
                }

                if (this.belegXML.dateMHD != DateTime.MinValue)
                {
                    this.zielBeleg.MHD = new ZephirDate(this.belegXML.dateMHD);
                }

                if (this.belegXML.dateAUbestAm != DateTime.MinValue)
                {
                    this.zielBeleg.AUbestätigtAm = new ZephirDate(this.belegXML.dateAUbestAm);
                }

                this.zielBeleg.Kurs = this.belegXML.fpKurs;
                this.zielBeleg.Notizen = this.belegXML.aNotizen;
                this.zielBeleg.ChargenAddon = this.belegXML.ChargenAddon;
                this.zielBeleg.ChargenVorgabe = this.belegXML.eChargenVorgabe;
                this.zielBeleg.SerialAddon = this.belegXML.SerialAddon;
                this.zielBeleg.SerialVorgabe = this.belegXML.eSerialVorgabe;
                this.zielBeleg.ZeichnungsAddon = this.belegXML.ZeichnungsAddon;
                this.zielBeleg.ZeichnungsnummerVorgabe = this.belegXML.eZeichnungsnummerVorgabe;
                // The document counts as foreign currency whenever its currency ID differs from
                // the current client's currency ID.
                this.zielBeleg.IstFremdwährung = !(this.zielBeleg.Währung.ID == Mandant.Current.Währung.ID);

                // The total weight is only taken over when the weight unit from the file was
                // resolved while loading the units.
                if (this.listEinheitenNachImportIDs.ContainsKey(this.belegXML.fpGesamtgewichtWE))
                {
                    this.zielBeleg.Gesamtgewicht = new WertEinheit(this.belegXML.fpGesamtgewicht, this.listEinheitenNachImportIDs[this.belegXML.fpGesamtgewichtWE]);
                }
                this.zielBeleg.TypSchlüssel = this.belegXML.eTypSchluessel;

                // Positionen
                if (belegPositionsZuordnungCollection != null)
                {
                    // The loop runs from the end of the list, so if Delete takes entries out of
                    // Positionen, the indices still to be visited stay valid.
                    for (int i = this.zielBeleg.Positionen.Count - 1; i >= 0; i--)
                    {
                        IPosition ip = this.zielBeleg.Positionen[i];
                        // Every text position is deleted, because text positions are always
                        // rebuilt from the file. Item positions are deleted only if nothing has
                        // been called from them and they have no file counterpart.
                        if (ip is BestellungTextPosition || (ip is BasisArtikelPosition && ((BasisArtikelPosition)ip).AbgerufeneMenge == decimal.Zero && belegPositionsZuordnungCollection.Bap2bapXML[ip.ID] == null))
                        {
                            ip.Delete();
                        }
                    }
                }

                // Both counters start at 1 and are passed by reference into
                // ImportBasisArtikelPosition, so numbering continues across items and text
                // positions.
                int BelegPosition = 1; // Der laufende Positionszähler
                int BelegPositionOhneText = 1; // Der laufende Positionszähler ohne Berücksichtigung von Textpositionen
                bool Lagerplanung;
                if (einrichtung.LagerplanungErstNachBelegabschluss)
                {
                    Lagerplanung = false;
                }
                else
                {
                    Lagerplanung = true;
                }

                // Positions arrive sorted by BelegPosition (see LadePositionen), so the target
                // order follows the file order.
                foreach (IPositionXML posXML in this.positionen)
                {
                    if (posXML is BasisArtikelPositionXML)
                    {
                        BasisArtikelPositionXML basisArtikelPositionXML = posXML as BasisArtikelPositionXML;
                        BasisArtikelPosition basisArtikelPosition = null;
                        if (belegPositionsZuordnungCollection != null)
                        {
                            // BapXML2bap holds a key for every file item position, either with its
                            // paired target position or with null, so this lookup finds the key. A
                            // null result makes ImportBasisArtikelPosition create a new position.
                            basisArtikelPosition = belegPositionsZuordnungCollection.BapXML2bap[((BasisArtikelPositionXML)posXML).BestellungArtikelPositionenID];
                        }

                        msg = msg + this.ImportBasisArtikelPosition(basisArtikelPositionXML, basisArtikelPosition, Lagerplanung, this.mandantXML.SKRNummer, ref BelegPosition, ref BelegPositionOhneText);
                    }
                    else if (posXML is BestellungTextPositionXML)
                    {
                        BestellungTextPositionXML textXML = posXML as BestellungTextPositionXML;
                        // Text positions are always created new; any old ones were deleted above.
                        BestellungTextPosition text = new BestellungTextPosition(this.zielBeleg);
                        text.BelegPosition = BelegPosition++;
                        text.FormatPositionsTyp = textXML.eFormatPositionsTyp;
                        text.Bezeichnung = textXML.aBezeichnung;
                        text.Rtf = textXML.aText;
                        text.Save();
                        this.zielBeleg.Positionen.Add(text);
                    }
                }

                // Totals are recalculated before the document is saved.
                this.zielBeleg.UpdateStats(false);
                this.zielBeleg.Save();
                this.zielBeleg.LeaveEditmode();
            }

            return msg;
        }

        #region Ladefunktionen

        /// <summary>
        /// Lädt die Anschriften aus XML.
        /// </summary>
        private void LadeAnschriften()
        {
            // Rows are read from the last to the first, and each row is removed after reading. The
            // table is empty afterwards. For duplicate AnschriftIDs, the row read first (the later
            // one in the table) is kept.
            DataTable table = this.ds.Tables[AnschriftXML.TableName];
            if (table != null)
            {
                while (table.Rows.Count > 0)
                {
                    AnschriftXML xml = new AnschriftXML(table, table.Rows.Count - 1);
                    if (!this.listAnschriftenXML.ContainsKey(xml.AnschriftID))
                    {
                        this.listAnschriftenXML.Add(xml.AnschriftID, xml);
                    }

                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Lädt den Dokument-Kopfsatz.
        /// </summary>
        private void LadeBelegBase()
        {
            // Only the first header row is used, and it is removed. A missing table or an empty
            // table leaves belegXML null.
            DataTable table = this.ds.Tables[BelegBaseXML.TableName];
            if (table != null && table.Rows.Count > 0)
            {
                this.belegXML = new BelegBaseXML(table, 0);
                table.Rows.RemoveAt(0);
                // A type that is not a main document throws an ApplicationException. This stops
                // LadeXML before the positions are loaded.
                if (!WindowsControlLibrary.Belege.BelegTypen.IstHauptbeleg(this.belegXML.BelegTyp))
                {
                    throw new ApplicationException(Sprachtools.Translate("Der zu importierende Beleg ist kein Hauptbeleg."));
                }
            }
        }

        /// <summary>
        /// Lädt den Einheiten-Datensatz.
        /// </summary>
        private void LadeEinheiten()
        {
            DataTable table = this.ds.Tables[EinheitXML.TableName];
            if (table != null)
            {
                while (table.Rows.Count > 0)
                {
                    EinheitXML xml = new EinheitXML(table, table.Rows.Count - 1);
                    // A unit is resolved by its symbol first, then by treating the file ID as a
                    // local ID. Units that cannot be resolved are skipped, so their file IDs are
                    // missing from the map. Importieren checks the weight unit against this map.
                    Einheit e = EinheitenTabelle.GetEinheitByMatchCodeAndNothingMore(xml.aEinheitenzeichen);
                    if (e == null)
                    {
                        e = EinheitenTabelle.GetEinheitByID(xml.EinheitID);
                    }

                    if (e != null)
                    {
                        if (!this.listEinheitenNachImportIDs.ContainsKey(xml.EinheitID))
                        {
                            this.listEinheitenNachImportIDs.Add(xml.EinheitID, e);
                        }
                    }

                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Lädt den Mandanten-Datensatz.
        /// </summary>
        private void LadeMandant()
        {
            DataTable table = this.ds.Tables[MandantXML.TableName];
            if (table != null && table.Rows.Count > 0)
            {
                // Only the first client row is used, and it is removed.
                this.mandantXML = new MandantXML(table, 0);
                table.Rows.RemoveAt(0);
                // A different chart of accounts only raises a warning message box; loading
                // continues.
                if (this.mandantXML.SKRNummer != FiBuParameter.GetFibuParameter().SKR.ID)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Achtung! Der Sachkontenrahmen ist abweichend, es können Probleme beim Abgleich der Sachkonten auftreten."), Sprachtools.Translate("Beleg-Import"), Daten.MessageType.Warning, null, null, Daten.MessageOutput.MessageBox);
                }
            }
        }

        /// <summary>
        /// Lädt die NummernObjekt-Datensätze.
        /// </summary>
        private void LadeNummernobjekte()
        {
            // Each serial or batch record is attached to its file position by
            // BestellungArtikelPositionenID, so item positions must already be loaded. Records
            // whose position ID is unknown are dropped.
            DataTable table = this.ds.Tables[PositionsEinzelObjektXML.TableName];
            if (table != null)
            {
                while (table.Rows.Count > 0)
                {
                    PositionsEinzelObjektXML xml = new PositionsEinzelObjektXML(table, table.Rows.Count - 1);
                    if (this.listBasisArtikelPositionXML.ContainsKey(xml.BestellungArtikelPositionenID))
                    {
                        this.listBasisArtikelPositionXML[xml.BestellungArtikelPositionenID].EinzelObjekte.Add(xml);
                    }

                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
            }
        }

        /// <summary>
        /// Lädt die Positions-Datensätze.
        /// </summary>
        private void LadePositionen()
        {
            DataTable table = this.ds.Tables[BasisArtikelPositionXML.TableName];
            if (table != null)
            {
                while (table.Rows.Count > 0)
                {
                    // Item rows are read from the end of the table. For duplicate position IDs,
                    // the first one read is kept, and only that one enters both the lookup list
                    // and the position list.
                    BasisArtikelPositionXML xml = new BasisArtikelPositionXML(table, table.Rows.Count - 1);
                    if (!this.listBasisArtikelPositionXML.ContainsKey(xml.BestellungArtikelPositionenID))
                    {
                        this.listBasisArtikelPositionXML.Add(xml.BestellungArtikelPositionenID, xml);
                        this.positionen.Add(xml);
                    }

                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
            }

            // Called between item and text loading, because the serial and batch records need the
            // item lookup list to be filled.
            this.LadeNummernobjekte();

            table = this.ds.Tables[BestellungTextPositionXML.TableName];
            if (table != null)
            {
                while (table.Rows.Count > 0)
                {
                    BestellungTextPositionXML xml = new BestellungTextPositionXML(table, table.Rows.Count - 1);
                    // Text positions have no ID check, so every text row becomes a position.
                    this.positionen.Add(xml);
                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
            }

            // The list now holds items followed by texts and is put into BelegPosition order.
            // Equal numbers keep this relative order.
            this.positionen = this.QuickSortIPositionXML(this.positionen);
        }

        /// <summary>
        /// Liest alle XML-Datensätze aus dem DataSet in die Objektstruktur.
        /// </summary>
        public void LadeXML()
        {
            // The geladen flag makes repeated calls do nothing. The loader methods also empty
            // their tables, so a second run would find no rows anyway.
            if (!this.geladen)
            {
                this.LadeAnschriften();
                this.LadeMandant();
                this.LadeEinheiten();
                this.LadeZahlungsbedingung();
                // The header must be loaded before importAlsVKBeleg is derived from it. Without a
                // header row, belegXML stays null and the next statement fails.
                this.LadeBelegBase();
                this.LadePositionen();
                // Example: a file Bestellung is a purchase document, so the value is false. With
                // ek2vk it is flipped to true, and the document is imported as a sales document,
                // which matches the Auftrag type from ZielBelegTyp.
                this.importAlsVKBeleg = BelegTypen.IstVerkaufbeleg(this.belegXML.BelegTyp);

                if (this.ek2vk)
                {
                    this.importAlsVKBeleg = !this.importAlsVKBeleg;
                }
            }

            this.geladen = true;
        }

        /// <summary>
        /// Lädt den Zahlungsbedingung-Datensatz.
        /// </summary>
        private void LadeZahlungsbedingung()
        {
            // Only the first payment term row is used. A missing row leaves zbedXML null, and
            // Importieren still passes it to LadenOderErstellen for new documents.
            DataTable table = this.ds.Tables[ZahlungsbedingungXML.TableName];
            if (table != null && table.Rows.Count > 0)
            {
                this.zbedXML = new ZahlungsbedingungXML(table, 0);
                table.Rows.RemoveAt(0);
            }
        }

        #endregion Ladefunktionen

        /// <summary>
        /// Überträgt die Nummernobjekte einer Position.
        /// </summary>
        /// <param name="BAPXML">Das XML-Objekt.</param>
        /// <param name="BAP">Die BasisArtikelPosition.</param>
        /// <returns>Die Logmeldung.</returns>
        private string Nummernbehandlung(BasisArtikelPositionXML BAPXML, BasisArtikelPosition BAP)
        {
            string msg = string.Empty;
            // Serial and batch handling applies only when the file position has such records.
            if (BAPXML.EinzelObjekte.Count > 0)
            {
                bool srcHas_SerialRead = false;
                bool tgtMay_SerialRead = false;

                bool srcHas_ChargeRead = false;
                bool tgtMay_ChargeRead = false;

                // The first pair of flags is derived from the target position's settings, the
                // second pair from the file position's settings. A setting of Verkauf counts only
                // when importing as a sales document; LagerPlusVerkauf always counts.
                if (BAP.SerienNrVerwOhneArtikelLaden == SerienNrVerw.LagerPlusVerkauf || (BAP.SerienNrVerwOhneArtikelLaden == SerienNrVerw.Verkauf && this.ImportAlsVKBeleg))
                {
                    srcHas_SerialRead = true;
                }

                if (BAP.ChargenNrVerwOhneArtikelLaden == ChargenNrVerw.LagerPlusVerkauf || (BAP.ChargenNrVerwOhneArtikelLaden == ChargenNrVerw.Verkauf && this.ImportAlsVKBeleg))
                {
                    srcHas_ChargeRead = true;
                }

                if (BAPXML.eSerienNrVerw == SerienNrVerw.LagerPlusVerkauf || (BAPXML.eSerienNrVerw == SerienNrVerw.Verkauf && this.ImportAlsVKBeleg))
                {
                    tgtMay_SerialRead = true;
                }

                if (BAPXML.eChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf || (BAPXML.eChargenNrVerw == ChargenNrVerw.Verkauf && this.ImportAlsVKBeleg))
                {
                    tgtMay_ChargeRead = true;
                }

                // Nothing is transferred if there is no local article, the serial or batch
                // settings of file and target disagree, or something was already called from the
                // position. The reason text names the first cause that applies, in this order.
                if (BAP.Artikel == null || srcHas_SerialRead != tgtMay_SerialRead || srcHas_ChargeRead != tgtMay_ChargeRead || BAP.AbgerufeneMenge != decimal.Zero)
                {
                    msg = Sprachtools.Translate("Position {0} : ", BAP.BelegPositionsNummerAngezeigt) + Sprachtools.Translate("Serien/Chargen-Nummern nicht übertragen") + " (";
                    if (BAP.Artikel == null)
                    {
                        msg = msg + Sprachtools.Translate("Direktartikel") + ")\r\n";
                    }
                    else
                    {
                        if (BAP.AbgerufeneMenge != decimal.Zero)
                        {
                            msg = msg + Sprachtools.Translate("Position bereits überführt") + ")\r\n";
                        }
                        else
                        {
                            if (srcHas_SerialRead && !tgtMay_SerialRead)
                            {
                                msg = msg + Sprachtools.Translate("Position in Datei hat keine Seriennummer(n)") + ")\r\n";
                            }
                            else
                            {
                                if (srcHas_ChargeRead && !tgtMay_ChargeRead)
                                {
                                    msg = msg + Sprachtools.Translate("Position in Datei hat keine Chargennummer(n)") + ")\r\n";
                                }
                                else
                                {
                                    if (!srcHas_SerialRead & tgtMay_SerialRead)
                                    {
                                        msg = msg + Sprachtools.Translate("Artikel ist nicht seriennummernpflichtig") + ")\r\n";
                                    }
                                    else
                                    {
                                        if (!srcHas_ChargeRead & tgtMay_ChargeRead)
                                        {
                                            msg = msg + Sprachtools.Translate("Artikel ist nicht chargennummernpflichtig") + ")\r\n";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The target's existing serial and batch objects are deleted from the end,
                    // then the file records are recreated. A repeated import therefore replaces
                    // them rather than adding to them.
                    for (int i = BAP.EinzelObjekte.Count - 1; i >= 0; i--)
                    {
                        BAP.EinzelObjekte[i].Delete();
                    }

                    foreach (PositionsEinzelObjektXML pXML in BAPXML.EinzelObjekte)
                    {
                        PositionsEinzelObjekt p = new PositionsEinzelObjekt(BAP);
                        p.Zeichnungsnummer = pXML.aZeichnungsnummer;
                        p.Charge = pXML.aCharge;
                        p.EtikettenProCharge = pXML.EtikettenProCharge;
                        p.Serial = pXML.aSerial;
                        p.Version = pXML.aVersion;
                        p.Bemerkungen = pXML.aBemerkungen;
                        p.Bezeichnung = pXML.aBezeichnung;
                        // As elsewhere, DateTime.MinValue marks a missing date, which is not set.
                        if (pXML.dateEinkauf != DateTime.MinValue)
                        {
                            p.EinkaufsDatum = new ZephirDate(pXML.dateEinkauf);
                        }

                        if (pXML.dateVerfall != DateTime.MinValue)
                        {
                            p.VerfallsDatum = new ZephirDate(pXML.dateVerfall);
                        }

                        if (pXML.dateHerstellung != DateTime.MinValue)
                        {
                            p.HerstellungsDatum = new ZephirDate(pXML.dateHerstellung);
                        }

                        if (pXML.dateMHD != DateTime.MinValue)
                        {
                            p.MHD = new ZephirDate(pXML.dateMHD);
                        }

                        p.EKP = pXML.fpEKP;
                        p.Menge = pXML.fpMenge;
                        p.Save();
                    }
                }
            }

            return msg;
        }

        /// <summary>
        /// Sortiert die Positionen nach der BelegPosition.
        /// </summary>
        /// <param name="List">Die Liste die sortiert werden soll.</param>
        /// <returns>Die sortierte Liste.</returns>
        private List<IPositionXML> QuickSortIPositionXML(List<IPositionXML> List)
        {
            // A three-way quicksort on BelegPosition, pivoting on the middle element. Partitioning
            // keeps input order, so equal numbers stay in their original order.
            if (List.Count < 2)
            {
                return List;
            }

            List<IPositionXML> smaller = new List<IPositionXML>(List.Count);
            List<IPositionXML> same = new List<IPositionXML>(1);
            List<IPositionXML> greater = new List<IPositionXML>(List.Count);
            // Example: numbers 3,1,2 use pivot 1, which gives smaller [], same [1], greater [3,2].
            // Greater is sorted with pivot 2 into [2,3]. The result is 1,2,3.
            int pivot = List[List.Count >> 1].BelegPosition;
            foreach (IPositionXML i in List)
            {
                if (i.BelegPosition < pivot)
                {
                    smaller.Add(i);
                }
                else if (i.BelegPosition > pivot)
                {
                    greater.Add(i);
                }
                else
                {
                    same.Add(i);
                }
            }

            if (smaller.Count > 1)
            {
                smaller = this.QuickSortIPositionXML(smaller);
            }

            if (greater.Count > 1)
            {
                greater = this.QuickSortIPositionXML(greater);
            }

            // The smaller list is reused as the result, with the equal and greater parts appended
            // in that order.
            smaller.AddRange(same);
            smaller.AddRange(greater);
            return smaller;
        }

        /// <summary>
        /// Liefert die Version des Quellmandanten.
        /// </summary>
        /// <returns>Die Version des Quellmandanten.</returns>
        public string ZephirVersionQuellmandant()
        {
            DataTable table = this.ds.Tables[MandantXML.TableName];
            // Reads the version directly from the first client row of the DataSet table, not from
            // mandantXML. The result is null if the cell is not a string.
            return table.Rows[0][table.Columns[MandantXML.ColName_aZephirVersion]] as string;
        }

        #region Klassen

        /// <summary>
        /// Eine Zuordnungsklasse für die BasisArtikelPositionen.
        /// </summary>
        private class BelegPositionsZuordnung
        {
            /// <summary>
            /// Die Basisartikelposition-XML.
            /// </summary>
            public BasisArtikelPositionXML BasisArtikelPositionXML;

            /// <summary>
            /// Die Basisartikelposition.
            /// </summary>
            public BasisArtikelPosition BasisArtikelPosition;

            /// <summary>
            /// Initializes a new instance of the <see cref="BelegPositionsZuordnung"/> class.
            /// </summary>
            /// <param name="BAPXML">Die XML-Position.</param>
            /// <param name="BAP">Die Zielposition.</param>
            public BelegPositionsZuordnung(BasisArtikelPositionXML BAPXML, BasisArtikelPosition BAP)
            {
                // Either side may be null: no file partner for a target position, or no target
                // position for a file position.
                this.BasisArtikelPositionXML = BAPXML;
                this.BasisArtikelPosition = BAP;
            }
        }

        /// <summary>
        /// Sammlung für die Zuordnungsklassen.
        /// </summary>
        private class BelegPositionsZuordnungCollection : List<BelegPositionsZuordnung>
        {
            /// <summary>
            /// Die Zuordnung von Zielposition zu XML-Position.
            /// </summary>
            private SortedList<int, BasisArtikelPositionXML> bap2bapXML = new SortedList<int, BasisArtikelPositionXML>();

            /// <summary>
            /// Die Zuordnung von XML-Position zu Zielposition.
            /// </summary>
            private SortedList<int, BasisArtikelPosition> bapXML2bap = new SortedList<int, BasisArtikelPosition>();

            /// <summary>
            /// Initializes a new instance of the <see cref="BelegPositionsZuordnungCollection"/> class.
            /// </summary>
            /// <param name="PositionenXML">Die XML-Positionen.</param>
            /// <param name="Positionen">Die Zielpositionen.</param>
            /// <param name="EK2vk">Die Richtung des Imports.</param>
            public BelegPositionsZuordnungCollection(IList<BasisArtikelPositionXML> PositionenXML, ArtikelPositionsCollection Positionen, bool EK2vk)
            {
                // Builds one pairing per target BasisArtikelPosition, plus one pairing for each
                // file position that stays unmatched. The two lookup maps are filled in both
                // directions.
                BasisArtikelPosition p;
                BasisArtikelPositionXML pXML;

                foreach (IArtikelPosition ip in Positionen)
                {
                    p = ip as BasisArtikelPosition;
                    if (p != null)
                    {
                        // Only these position types are searched for a file counterpart. Any other
                        // type is recorded with no counterpart and is therefore checked or deleted
                        // by Importieren.
                        switch (p.PositionsTyp)
                        {
                            case (PositionsTyp)Positionstyp.Artikelposition:
                            case (PositionsTyp)Positionstyp.Stückliste:
                            case (PositionsTyp)Positionstyp.PositionsInformation:
                            case (PositionsTyp)Positionstyp.Positionsrabatt:
                            case (PositionsTyp)Positionstyp.Positionsaufschlag:
                                {
                                    pXML = null;
                                    // Items and bills of material without a real article
                                    // (ArtikelID below 2) are matched by their first description.
                                    // File discount and surcharge positions are excluded from this
                                    // match.
                                    if ((p.PositionsTyp == (PositionsTyp)Positionstyp.Artikelposition || p.PositionsTyp == (PositionsTyp)Positionstyp.Stückliste) && p.ArtikelID < 2)
                                    {
                                        foreach (BasisArtikelPositionXML bapXML in PositionenXML)
                                        {
                                            if (bapXML.aBez1 == p.Bezeichnung1
                                                && bapXML.ePositionsTyp != (PositionsTyp)Positionstyp.Positionsaufschlag
                                                && bapXML.ePositionsTyp != (PositionsTyp)Positionstyp.Positionsrabatt
                                                && Math.Abs(bapXML.fpMenge) >= Math.Abs(p.AbgerufeneMenge)
                                                && !this.bapXML2bap.ContainsKey(bapXML.BestellungArtikelPositionenID)
                                                )
                                            {
                                                // Die Menge ist ein wenig anders, weil abgerufene Menge auch negativ kommt.
                                                pXML = bapXML;
                                                // The first suitable file position wins. The
                                                // quantity check compares magnitudes, e.g. a file
                                                // quantity of -5 accepts a called quantity of 3.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (BasisArtikelPositionXML bapXML in PositionenXML)
                                        {
                                            // All other positions are matched by article number. A
                                            // file position already taken by an earlier target
                                            // position is skipped, so each file position is paired
                                            // at most once.
                                            if (bapXML.aArtikelNummer == p.ArtikelNummer && Math.Abs(bapXML.fpMenge) >= Math.Abs(p.AbgerufeneMenge)
                                                && !this.bapXML2bap.ContainsKey(bapXML.BestellungArtikelPositionenID))
                                            {
                                                // Die Menge ist ein wenig anders, weil abgerufene Menge auch negativ kommt.
                                                if (EK2vk) // Je nach Richtung spielt die Fusszeilenbeachtung mit.
                                                {
                                                    // In the ek2vk direction a file surcharge pairs only
                                                    // with a target discount, and a file discount only
                                                    // with a target surcharge. This mirrors the type
                                                    // swap in ImportBasisArtikelPosition.
                                                    if (bapXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsaufschlag && p.PositionsTyp != (PositionsTyp)Positionstyp.Positionsrabatt)
                                                    {
                                                        continue;
                                                    }
                                                    else if (bapXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsrabatt && p.PositionsTyp != (PositionsTyp)Positionstyp.Positionsaufschlag)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // In the other direction, file discount and
                                                    // surcharge positions pair only with a target
                                                    // position of the same type.
                                                    if ((bapXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsrabatt || bapXML.ePositionsTyp == (PositionsTyp)Positionstyp.Positionsaufschlag)
                                                        && bapXML.ePositionsTyp != p.PositionsTyp)
                                                    {
                                                        continue;
                                                    }
                                                }

                                                pXML = bapXML;
                                                break;
                                            }
                                        }
                                    }

                                    this.Add(new BelegPositionsZuordnung(pXML, p));
                                    // SortedList.Add throws on a repeated key, so target positions
                                    // are expected to have distinct IDs.
                                    this.bap2bapXML.Add(p.ID, pXML);
                                    if (pXML != null)
                                    {
                                        this.bapXML2bap.Add(pXML.BestellungArtikelPositionenID, p);
                                    }

                                    break;
                                }

                            default:
                                {
                                    this.Add(new BelegPositionsZuordnung(null, p));
                                    this.bap2bapXML.Add(p.ID, null);
                                    break;
                                }
                        }
                    }
                }

                // File positions that no target position claimed are added with a null target.
                // This gives BapXML2bap a key for every file position, which Importieren relies on
                // when looking up each one.
                foreach (BasisArtikelPositionXML posXML in PositionenXML)
                {
                    if (!this.bapXML2bap.ContainsKey(posXML.BestellungArtikelPositionenID))
                    {
                        this.Add(new BelegPositionsZuordnung(posXML, null));
                        this.bapXML2bap.Add(posXML.BestellungArtikelPositionenID, null);
                    }
                }
            }

            /// <summary>
            /// Liefert die Zuordnung von Zielposition zu XML-Position.
            /// </summary>
            public SortedList<int, BasisArtikelPositionXML> Bap2bapXML
            {
                get
                {
                    return this.bap2bapXML;
                }
            }

            /// <summary>
            /// Liefert die Zuordnung von XML-Position zu Zielposition.
            /// </summary>
            public SortedList<int, BasisArtikelPosition> BapXML2bap
            {
                get
                {
                    return this.bapXML2bap;
                }
            }
        }

        #endregion Klassen
    }
}
