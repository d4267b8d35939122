using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Misc;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Summary description for ArtikelPosition.
    /// </summary>
    public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, WaWi.Artikel.Lagerverwaltung.Lagerplanung.ILagerplanung, IDisposable
    {
        /// <summary>
        /// Holt bzw sezt das mapped Lieferdatum je nach Belegtyp
        /// </summary>
        public ZephirDate MappedLieferfrist
        {
            get
            {
                // Quotes and inquiries keep their delivery time in FälligkeitsDatum2. All other
                // document types use FälligkeitsDatum.
                if (beleg.BelegTyp != WindowsControlLibrary.Belege.BelegTyp.Angebot && beleg.BelegTyp != WindowsControlLibrary.Belege.BelegTyp.Anfrage)
                {
                    return FälligkeitsDatum;
                }
                else
                {
                    return FälligkeitsDatum2;
                }
            }
            set
            {
                // Same split as the getter, so a value written here is read back for the same
                // document type.
                if ((beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Angebot ||
                      beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Anfrage))
                {
                    FälligkeitsDatum2 = value;
                }
                else
                {
                    FälligkeitsDatum = value;
                }
            }
        }


        /// <summary>
        /// Gibt dsa Mindesthaltbarkeitsdatum dieser Position zurück bzw setzt es
        /// </summary>
        public ZephirDate MHD
        {
            get { return mhd; }
            set { mhd = value; }
        }

        /// <summary>
        /// Gibt die Kostenstelle zurück bzw setzt sie
        /// </summary>
        public FiBuModul.Kostenstelle.Kostenstelle Kostenstelle
        {
            get
            {
                // Loaded lazily once. A cached instance is kept even if kostenstelleID changes
                // later.
                if (kostenstelle == null &&
                    kostenstelleID.IsValidID())
                {
                    kostenstelle = FiBuModul.Kostenstelle.Kostenstelle.GetKostenstelle(user, kostenstelleID);
                }
                return kostenstelle;
            }
            set
            {
                // A history entry is written only on a real change: null to set, set to null, or a
                // different ID.
                if (value == null && kostenstelle != null || value != null && kostenstelle == null ||
                    value != null && kostenstelle != null && value.ID != kostenstelle.ID)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("Kostenstelle Artikelposition"),
                        value == null ? "" : value.ToString());
                }
                kostenstelle = value;
                // The ID is kept in step with the object so that clearing the object also clears
                // the ID.
                kostenstelleID = value.GetNullSafeID();
            }
        }


        /// <summary>
        /// Gibt die Kostenträger zurück bzw setzt sie
        /// </summary>
        public FiBuModul.Kostenstelle.Kostenstelle Kostenträger
        {
            get
            {
                if (kostenträger == null && kostenträgerID.IsValidID())
                {
                    kostenträger = FiBuModul.Kostenstelle.Kostenstelle.GetKostenstelle(user, kostenträgerID);
                }
                return kostenträger;
            }
            set
            {
                if (value == null && kostenträger != null || value != null && kostenträger == null ||
                    value != null && kostenträger != null && value.ID != kostenträger.ID)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("Kostenträger Artikelposition"),
                        value == null ? "" : value.ToString());
                }
                kostenträger = value;
                kostenträgerID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Holt bzw setzt das Kostenkonto
        /// </summary>
        public FiBuModul.Base.IKontoInterface FiBuKonto
        {
            get
            {
                if (fibukonto == null && kostenkontoID.IsValidID())
                {
                    // Loaded through the document's controller, so this needs a loaded document.
                    fibukonto = beleg.Belegcontroller.SachkontoLaden(kostenkontoID);
                }
                return fibukonto;
            }
            set
            {
                if (value == null && fibukonto != null || value != null && fibukonto == null ||
                    value != null && fibukonto != null && value.ID != fibukonto.ID)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("Sachkonto Artikelposition"),
                        value == null ? "" : value.ToString());
                }
                fibukonto = value;
                kostenkontoID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Gibt das Sammelkonto zurück, je nach Beleg
        /// </summary>
        public FiBuModul.Base.IKontoInterface Sammelkonto
        {
            get
            {
                // Purchase documents use the liabilities collective account and all others the
                // receivables account.
                if (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
                {
                    return SammelkontoEK;
                }
                else
                {
                    return SammelkontoVK;
                }
            }
            set
            {
                // Setting a value clears the account for the other side. Setting null clears both.
                if (value != null)
                {
                    if (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
                    {
                        SammelkontoEK = value;
                        SammelkontoVK = null;
                    }
                    else
                    {
                        SammelkontoVK = value;
                        SammelkontoEK = null;
                    }
                }
                else
                {
                    SammelkontoEK = null;
                    SammelkontoVK = null;
                }
            }
        }

        /// <summary>
        /// Holt bzw setzt das EK-Sammelkonto
        /// </summary>
        public FiBuModul.Base.IKontoInterface SammelkontoEK
        {
            get
            {
                if (sammelkontoEK == null)
                {
                    // ID 0 means nothing is stored, so the default payables account is adopted and
                    // its ID is kept. After that the default is stored like a chosen account.
                    if (sammelkontoEKID == 0)
                    {
                        // Falls keines vorhanden ist, aber fibuParameter
                        sammelkontoEK = fibuParameter.Verbindlichkeitenkonto;
                        sammelkontoEKID = sammelkontoEK.ID;
                    }
                    else
                    {
                        sammelkontoEK = beleg.Belegcontroller.SachkontoLaden(sammelkontoEKID);
                    }
                }
                else
                {
                    // Keeps the ID in step when the object was assigned without an ID.
                    if (sammelkontoEKID == 0)
                    {
                        sammelkontoEKID = sammelkontoEK.ID;
                    }
                }
                return sammelkontoEK;
            }
            set
            {
                if (value == null && sammelkontoEK != null || value != null && sammelkontoEK == null ||
                    value != null && sammelkontoEK != null && value.ID != sammelkontoEK.ID)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("ArtikelpositionssammelEKkonto"),
                        value == null ? "" : value.ToString());
                }
                sammelkontoEK = value;
                if (sammelkontoEK == null)
                {
                    sammelkontoEKID = 0;
                }
                else
                {
                    sammelkontoEKID = sammelkontoEK.ID;
                }
            }
        }

        /// <summary>
        /// Holt bzw setzt das VK-Sammelkonto
        /// </summary>
        public FiBuModul.Base.IKontoInterface SammelkontoVK
        {
            get
            {
                if (sammelkontoVK == null)
                {
                    // ID 0 falls back to the receivables account from the FiBu parameters and
                    // keeps its ID.
                    if (sammelkontoVKID == 0)
                    {
                        // Falls keines vorhanden ist, aber fibuParameter
                        sammelkontoVK = fibuParameter.Forderungenkonto;
                        sammelkontoVKID = sammelkontoVK.ID;
                    }
                    else
                    {
                        sammelkontoVK = beleg.Belegcontroller.SachkontoLaden(sammelkontoVKID);
                    }
                }
                else
                {
                    if (sammelkontoVKID == 0)
                    {
                        sammelkontoVKID = sammelkontoVK.ID;
                    }
                }
                return sammelkontoVK;
            }
            set
            {
                if (value == null && sammelkontoVK != null || value != null && sammelkontoVK == null ||
                    value != null && sammelkontoVK != null && value.ID != sammelkontoVK.ID)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("ArtikelpositionssammelVKkonto"),
                        value == null ? "" : value.ToString());
                }
                sammelkontoVK = value;


                if (sammelkontoVK == null)
                {
                    sammelkontoVKID = 0;
                }
                else
                {
                    sammelkontoVKID = sammelkontoVK.ID;
                }
            }
        }


        /// <summary>
        /// Gibt die Teilsummenzugehörigkeit dieser Position zurück bzw setzt sie
        /// </summary>
        public byte TeilsummenZugehörigkeit
        {
            get { return teilsummenZugehörigkeit; }
            set { teilsummenZugehörigkeit = value; }
        }

        /// <summary>
        /// Gibt zurück, ob diese Position einen Hotspot für Beistellartikel darstellt
        /// </summary>
        public bool BeistellungOhneHilfslagerVerkauf
        {
            get { return beistellungOhneHilfslagerVerkauf; }
            set { beistellungOhneHilfslagerVerkauf = value; }
        }


        /// <summary>
        /// Gibt true zurück, falls Ek und Verkaufseinheiten zu einem Artikel unterschiedlich sind
        /// </summary>
        public bool bEkVkEinheitenUnterschiedlich
        {
            get
            {
                if (beleg != null && BasisArtikel != null)
                {
                    if (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ||
                        verkaufsbelegberücksichtigen)
                    {
                        // The flag only enables a single sales-document check. It is reset on the
                        // first read, so the next read on a sales document returns false again.
                        verkaufsbelegberücksichtigen = false;
                        WaWi.Artikel.Artikelstamm.Basisartikel basisArtikel = Artikel.BasisArtikel;
                        WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog lieferantenartikel = Lieferantenartikel;
                        if (lieferantenartikel != null)
                        {
                            // If a supplier article exists, its unit decides the comparison
                            // against the sales unit. Otherwise the base article's purchase unit
                            // is compared.
                            return lieferantenartikel.WaWiEinheit.ID != basisArtikel.VkEinheit.ID;
                        }
                        else
                        {
                            return basisArtikel.EkEinheit.ID != basisArtikel.VkEinheit.ID;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gibt true zurück, falls der Beleg, zu dem diese Position gehört, geladen ist
        /// </summary>
        public bool BelegGeladen
        {
            get { return beleg != null; }
        }


        /// <summary>
        /// Gibt zurück, ob die Position auf Bestand verbucht wird.
        /// </summary>
        public bool Bestandsführung
        {
            get
            {
                // Information positions count as stock-managed. Positions without an article do
                // not.
                if (positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Information)
                {
                    return true;
                }
                if (Artikel != null)
                {
                    return artikel.BasisArtikel.Bestandführung;
                }
                return false;
            }
        }

        /// <summary>
        /// Faktor Lieferanteneinkaufseinheit zu Lagerbewegungseinheit
        /// </summary>
        public bool bFaktorLagerZuEk
        {
            get { return ekf.bFaktorLagerZuEk; }
            set
            {
                if (ekf.bFaktorLagerZuEk != value)
                {
                    // Only the lagerzuEK flag changes. Quantity basis, display factor and unit are
                    // taken from the current ekf.
                    ekf = WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge,
                            ekf.FaktorEkZuLagerZurAnzeige, ekf.EkEinheitID, value);
                }
            }
        }

        /// <summary>
        /// Gibt zurück, ob der Lieferantenartikel mit seinem Basisartikel verbunden ist
        /// </summary>
        public bool bLieferantenartikelMitBasisartikelVerkauf
        {
            get
            {
                // True only with a loaded sales document, a supplier article and an article that
                // has a base article.
                return !((beleg == null) || (Lieferantenartikel == null) ||
                         (Artikel == null) || (Artikel.BasisArtikel == null) ||
                         !WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(beleg.BelegTyp));
            }
        }


        /// <summary>
        /// Gibt true zurück, falls die Verkaufseinheit ausgewählt ist
        /// </summary>
        public bool bVerkaufseinheitAusgewählt
        {
            // True only when the units differ and the chosen purchase unit is the sales unit.
            // Prices and quantities are then converted with the calculation factor.
            get { return (bEkVkEinheitenUnterschiedlich && ekf.EkEinheit.ID == BasisArtikel.VkEinheit.ID); }
        }


        /// <summary>
        /// Gibt zurück, ob diese Position als gelöscht markiert ist
        /// </summary>
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }


        /// <summary>
        /// Gibt zurück, ob die Lieferung direkt zum Kunden geht
        /// </summary>
        public bool Direktlieferung
        {
            get { return direktlieferung; }
            set { direktlieferung = value; }
        }


        /// <summary>
        /// Gibt zurück, ob das Objekt bereits bereinigt wurde
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
            private set { disposed = value; }
        }

        /// <summary>
        /// Gibt zurück, ob es sich um eine Einkaufsbedarfsliste handelt
        /// </summary>
        public bool Einkaufbedarfsliste
        {
            get { return einkaufbedarfsliste; }
            set { einkaufbedarfsliste = value; }
        }


        /// <summary>
        /// Zeigt an, ob diese Position Konsignationsware enthält
        /// </summary>
        public bool EinkaufKonsignation
        {
            get { return einkaufkonsignation; }
            set { einkaufkonsignation = value; }
        }

        /// <summary>
        /// Gibt zurück, ob für diese Position eine Einlagerung erzeugt wird
        /// </summary>
        public bool EinlagerungErzeugen
        {
            get { return einlagerungErzeugen; }
        }

        /// <summary>
        /// Gibt true zurück, falls es von diesem Artikel für die Position eine TSR gibt
        /// </summary>
        public bool ExistiertSRE
        {
            get { return existiertTSROderSRE; }
            set { existiertTSROderSRE = value; }
        }


        /// <summary>
        /// Gibt zurück, ob dieser Artikel ein Folgeartikel ist
        /// </summary>
        public bool Folgeartikel { get; set; }


        /// <summary>
        /// Ist der Folgebeleg eine Rechnung?
        /// </summary>
        public bool FolgePositionsTypIstRechnung
        {
            get
            {
				return false;
            }
        }


        /// <summary>
        /// Gibt zurück, ob von dieser Position eine Folgeposition existiert
        /// </summary>
        public bool HatFolgeposition
        {
            get
            {
                // A follow-up position is only possible if something was called off, or if
                // something was invoiced on a non-return document. Service and project
                // post-calculation positions are excluded because InRechnung always reports the
                // full quantity for them.
                bool a = (abgerufeneMenge != 0M) || ((InRechnung != 0M) && ((!WindowsControlLibrary.Belege.BelegTypen.IstRetourebelegEK(beleg.BelegTyp)) && (!WindowsControlLibrary.Belege.BelegTypen.IstRetourebelegVK(beleg.BelegTyp)) && (positionsTyp != WindowsControlLibrary.Belege.PositionsTyp.Leistung) && (positionsTyp != WindowsControlLibrary.Belege.PositionsTyp.ProjektNachkalkulation)));
                if (a)
                {
                    // The database is only queried when the cheap in-memory check already suggests
                    // a follow-up. The position id is concatenated directly into the SQL text.
                    return (dbConn.getScalar("SELECT EinkaufArtikelPositionenID FROM einkaufartikelpositionen " + ("WHERE BestellungArtikelPositionenID=" + this.id.ToString() + " LIMIT 1"), new Parameter[0]) != null);
                }

                //Der ist wichtig, ansonsten wird fälschlicherweise vom Vorgängerbeleg die AP entfernt
                return a;
            }
        }

        /// <summary>
        /// Gibt zurück, ob von dieser Position eine Folgeposition in einem "eigentlichen" Folgebeleg existiertm,
        /// also eine AP die nicht Verarbeitungstyp Folgeverarbeitung hat.
        /// </summary>
        public bool HatHauptbelegFolgeposition
        {
            get
            {
                // Only follow-up positions whose eFolgeverarbeitungsTyp is NULL or 0 count as a
                // real follow-up document. Positions created by follow-up processing are ignored.
                return dbConn.getScalar(string.Format("SELECT BestellungartikelpositionenID FROM bestellungartikelpositionen WHERE VorgaengerartikelpositionenID={0} AND IFNULL(eFolgeverarbeitungsTyp,0)=0 LIMIT 1", id), new Parameter[0]) != null;
            }
        }

        /// <summary>
        /// Gibt true zurück, falls die Position eine direkte Artikelidentifizierung hat, die Position also ein Artikel ist
        /// </summary>
        public bool IstDirektartikel
        {
            // True when no valid article ID is set.
            get { return !artikelID.IsValidID(); }
        }

        /// <summary>
        /// Gibt zurück, ob es sich bei dieser Position um eine fixe Position handelt.
        /// </summary>
        public bool IstFix
        {
            get { return istFix; }
            set { istFix = value; }
        }

        /// <summary>
        /// Gibt zurück, ob dieser Artikel ein Rückgabeartikel in einer Rückgabe ist
        /// </summary>
        public bool IstRetourePos
        {
            get { return istRetourePos; }
            set { istRetourePos = value; }
        }

        /// <summary>
        /// Gibt immer false zurück
        /// </summary>
        public bool IstSuperPosition
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt immer null zurück
        /// </summary>
        public SuperPosition GehörtZuSuperPosition
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gibt zurück, ob es sich um einen Konditionsartikel handelt
        /// </summary>
        public bool KonditionsArtikel
        {
            get { return konditionsArtikel; }
            set { konditionsArtikel = value; }
        }


        /// <summary>
        /// Gibt zurück, ob es sich um eine Bebuchtung per SQL-Trigger eines Lagerartikels handelt
        /// </summary>
        public bool Lagerbebucht
        {
            get { return lagerbebucht; }
        }
        /// <summary>
        /// Gibt immer false zurück
        /// </summary>
        public bool LebenslaufErzeugen
        {
            get { return false; }
            set
            {
            }
        }

        /// <summary>
        /// Gibt zurück, ob die Position markiert ist
        /// </summary>
        public bool Markiert
        {
            get { return markiert; }
            set { markiert = value; }
        }

        /// <summary>
        /// Gibt zurück, ob der Artkel eine Nummernverwaltung besitzt
        /// </summary>
        public bool Nummernpflicht
        {
            get
            {
                // Any of batch, serial or drawing number management makes numbers mandatory.
                return ((ChargenNrVerw != WaWi.Artikel.Artikelstamm.ChargenNrVerw.Keine) ||
                        (SerienNrVerw != WaWi.Artikel.Artikelstamm.SerienNrVerw.Keine) ||
                        (ZeichnungsNrVerw != WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.Keine));
            }
        }

        /// <summary>
        /// Gibt zurück, ob die Position, falls der Beleg die Positionsgruppe auflösen soll, nicht enthalten ist
        /// </summary>
        public bool NichtEnthalten
        {
            get { return nichtEnthalten; }
            set { nichtEnthalten = value; }
        }

        /// <summary>
        /// Gibt zurück, ob die Position reserviert wird bzw ist
        /// </summary>
        public bool PositionReservieren
        {
            get { return positionReservieren; }
            set { positionReservieren = value; }
        }

        /// <summary>
        /// Markiert die Position als gecached.
		/// <remarks>
		/// Wird der Wert der Position im DB geändert, so wird der Beleg aus dem Cache und der Datenbank neugeladen.
		/// </remarks>
        /// </summary>
        public bool PositionsCache
        {
            get { return positionsCache; }
            set { positionsCache = value; }
        }

        /// <summary>
        /// Provision oder nicht?
        /// </summary>
        public bool Provisionierbar
        {
            get { return provisionierbar; }
            set { provisionierbar = value; }
        }

        /// <summary>
        /// Gibt zurück, ob der Rechnungsrest eines Beleges mit Folgearbeitsgängen geändert wurde.
        /// </summary>
        public bool RechnungsrestGeändert
        {
            get { return rechnungsrestGeändert; }
            set { rechnungsrestGeändert = value; }
        }

        /// <summary>
        /// Gibt true zurück, wenn diese Position vollständig berechnet wurde
        /// </summary>
        public bool RechnungVollständig
        {
            // Exact decimal comparison of Menge and InRechnung. For service positions InRechnung
            // returns Menge, so this is always true for them.
            get { return Menge == InRechnung; }
        }

        /// <summary>
        /// Enthält ein Projekt mit Rohstoffpreisversionierung?
        /// </summary>
        public bool RohstoffpreisAbfragen
        {
            get { return rohstoffpreisAbfragen; }
            set { rohstoffpreisAbfragen = value; }
        }

        /// <summary>
        /// Gibt zurück, ob zu dieser Position ein Rüstschein erzeugt wird
        /// </summary>
        public bool RüstscheinErzeugen
        {
            get { return rüstscheinErzeugen; }
        }

        /// <summary>
        /// Skontieren?
        /// </summary>
        public bool Skontierbar
        {
            get { return skontierbar; }
            set { skontierbar = value; }
        }


        /// <summary>
        /// Gibt immer SuperPosTagEnum.Standard zurück
        /// </summary>
        public SuperPosTagEnum SuperPosTag
        {
            get { return SuperPosTagEnum.Standard; }
            set
            {
            }
        }

        /// <summary>
        /// Gibt zurück, ob ein Teilabruf zulässig ist
        /// </summary>
        public bool TeilabrufZulässig
        {
            get
            {
                // Partial call-off is blocked only for bills of materials with serial number
                // tracking. Without a valid bill ID, Stückliste is never read.
                return !stücklisteID.IsValidID() || !Stückliste.HatSeriennummernführung;
            }
        }

        /// <summary>
        /// Zeigt an, ob diese Position Konsignationsware enthält
        /// </summary>
        public bool VerkaufKonsignation
        {
            get { return verkaufkonsignation; }
            set { verkaufkonsignation = value; }
        }


        /// <summary>
        /// Gibt zurück ob objektlokal bereits gelöscht wird
        /// </summary>
        public bool WirdGelöscht
        {
            get { return wirdGelöscht; }
        }


        /// <summary>
        /// Gibt zurück, wieviel von dieser Position zwecks Weiterverarbeitung bereits abgerufen wurden bzw 
        /// legt die abgerufene Menge fest
        /// </summary>
        public decimal AbgerufeneMenge
        {
            get
            {
                WaWi.Belege.Interfaces.IBeleg belege = beleg;
                // Without a loaded document the default BelegTyp is used, so the special cases
                // below can still be evaluated safely.
                WindowsControlLibrary.Belege.BelegTyp belegTyp = (belege == null ? default(WindowsControlLibrary.Belege.BelegTyp) : belege.BelegTyp);
                
                // Services on a delivery note, supplied services on returns without stock-in, and
                // project post-calculation on customer orders count as fully called off. For
                // these, the whole Menge is reported and the stored abgerufeneMenge is ignored.
                if ((positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Leistung &&
                     belegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein) ||
                    (positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Leistung && BeistellungOhneHilfslagerVerkauf &&
                     (belegTyp == WindowsControlLibrary.Belege.BelegTyp.Warenrücknahme && !EinlagerungErzeugen ||
                      belegTyp == WindowsControlLibrary.Belege.BelegTyp.Rücklieferungsgutschrift)) ||
                    (positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.ProjektNachkalkulation && (belegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag ||
                    (belegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag &&
                     !einlagerungErzeugen))))
                {
                    return menge;
                }
                return abgerufeneMenge;
            }
            set
            {
                abgerufeneMenge = value;
            }
        }


        /// <summary>
        /// Gibt die Abschlagsmenge zurück (die einmal berechnete) bzw setzt sie
        /// </summary>
        public decimal Abschlagsmenge
        {
            get { return abschlagsMenge; }
            set { abschlagsMenge = value; }
        }

        /// <summary>
        /// Gibt den Abschlagswert zurück
        /// </summary>
        public virtual decimal Abschlagswert
        {
            get
            {
                decimal tmpabschlagswert = abschlagswert;
                // For down-payment invoices the full position total replaces the stored value. The
                // setter's value is then ignored on read.
                if (beleg.IstAbschlagsrechnung)
                {
                    tmpabschlagswert = GesamtPreis;
                }
                return tmpabschlagswert;
            }
            set
            {
                abschlagswert = value;
            }
        }


        /// <summary>
        /// Gibt den Faktor Einheit zu Lagereinheit zurück
        /// </summary>
        public decimal EinheitUmrechnungsFaktor
        {
            get
            {
                // On purchase documents with the sales unit selected and a supplier article
                // present, the calculation factor is returned instead of the display factor.
                // Everywhere else the display factor is used.
                if (!WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) || !bVerkaufseinheitAusgewählt ||
                    lieferantenartikel == null)
                {
                    return ekf.FaktorEkZuLagerZurAnzeige;
                }
                else
                {
                    return ekf.FaktorEkZuLagerZurBerechnung;
                }
            }
            set
            {
                // The setter changes only the display factor, even though the getter may return
                // the calculation factor.
                EinheitUmrechnungsFaktorZurAnzeige = value;
            }
        }

        /// <summary>
        /// Gibt den Faktor Einheit zu Lagereinheit zurück
        /// <remarks>Temporär überschrieben, falls ein Lieferantenartikel vorliegt,
        /// der andere Berehcnungen zur Anzeige hat als die Lagermengen zur Berechnung</remarks>
        /// </summary>
        public decimal EinheitUmrechnungsFaktorZurAnzeige
        {
            get
            {
                if (!WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) || !bVerkaufseinheitAusgewählt ||
                    lieferantenartikel == null
                    )
                {
                    return ekf.FaktorEkZuLagerZurAnzeige;
                }
                return ekf.FaktorEkZuLagerZurBerechnung;
            }

            set
            {
                // The purchase factor object is replaced rather than changed. The other values are
                // carried over from the current ekf.
                if (ekf.FaktorEkZuLagerZurAnzeige != value)
                {
                    ekf = WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge,
                            value, ekf.EkEinheitID, ekf.bFaktorLagerZuEk);
                }
            }
        }


        /// <summary>
        /// Gibt den Faktor Einheit zu Lagereinheit zurück
        /// <remarks>Temporär überschrieben, falls ein Lieferantenartikel vorliegt,
        /// der andere Berehcnungen zur Anzeige hat als die Lagermengen zur Berechnung</remarks>
        /// </summary>
        public decimal EinheitUmrechnungsFaktorZurBerechnung
        {
            get
            {
                // Mirror of EinheitUmrechnungsFaktorZurAnzeige: the two factors swap roles in the
                // purchase, sales-unit and supplier-article case.
                if (!WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) || !bVerkaufseinheitAusgewählt ||
                    lieferantenartikel == null)
                {
                    return ekf.FaktorEkZuLagerZurBerechnung;
                }
                return ekf.FaktorEkZuLagerZurAnzeige;
            }
        }


        /// <summary>
        /// Reiner (netto) Einkaufspreis für diese Position.
        /// </summary>
        public decimal EinzelNettoEKP
        {
            get
            {
                decimal EinzelNettoEKP = EinzelPreisInEinkaufsEinheitNetto;
                if (bVerkaufseinheitAusgewählt)
                {
                    // With the sales unit selected, the per-unit price is scaled up to a price per
                    // MengeProPreis before the supplier conversion below.
                    EinzelNettoEKP *= MengeProPreis;
                }
                if (Lieferantenartikel != null && Lieferantenartikel.Artikel != null &&
                    Lieferantenartikel.Artikel.BasisArtikel != null)
                {
                    // Rescales the unit price from the supplier's price basis to the base
                    // article's purchase basis. The supplier article's MengeProPreis is divided by
                    // its own factor and multiplied by the base article's factor and EKMenge. A
                    // zero supplier factor makes this throw a DivideByZeroException.
                    EinzelNettoEKP /= Lieferantenartikel.MengeProPreis / Lieferantenartikel.FaktorEkZuLagerZurBerechnung *
                                   BasisArtikel.FaktorEkZuLagerZurBerechnung * BasisArtikel.EKMenge;
                }
                return EinzelNettoEKP;
            }
        }


        /// <summary>
        /// Gibt den Einzelpreis zurück bzw setzt ihn
        /// </summary>
        public decimal EinzelPreis
        {
            get
            {
                return einzelPreis;
            }
            set
            {
                // The history entry is written only when the value rounded to 6 decimals differs,
                // so tiny input noise does not create entries.
                if (FMath.Round(value, 6) != einzelPreis)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("Artikelpositionseinzelpreis"),
                        value.ToString());
                }
                einzelPreis = FMath.Round(value, 6);
                // VKpreis is recalculated for one unit at MengeProPreis 1. If the base article
                // disallows position discounts, the discount is forced to 0 even when rabatt is
                // set.
                VKpreis = Base.Belege.PositionsGesamtpreisBerechnen(einzelPreis, 1M, 1M,
                    Artikel != null && !BasisArtikel.PositionsRabatt ? 0M : rabatt,
                    WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert, bVerkaufseinheitAusgewählt);
            }

        }


        /// <summary>
        /// Gibt den Einzelpreis brutto zurück
        /// </summary>
        public decimal EinzelPreisBrutto
        {
            get
            {
                if (beleg.BruttoNetto != WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return EinzelPreis;
                }
                // On non-net documents EinzelPreis already is the gross price. Without a tax key
                // the rate 0 makes net and gross equal.
                return FMath.Round(FMath.NettoSteuernAufschlagen(EinzelPreis, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M), beleg.NksPreise);
            }
        }



        /// <summary>
        /// Gibt den Einzelpreis in Einheit zurück
        /// </summary>
        public decimal EinzelPreisInEinkaufsEinheit
        {
            get
            {
                return Math.Round(bVerkaufseinheitAusgewählt ? EinzelPreis * EinheitUmrechnungsFaktorZurBerechnung : EinzelPreis,
                    einr.MengenAngabenMaxNKS);
            }
        }


        /// <summary>
        /// Gibt den Einzelpreis brutto in Einheit zurück
        /// </summary>
        public decimal EinzelPreisInEinkaufsEinheitBrutto
        {
            get
            {
                var p = this.EinzelPreisBrutto;
                if (this.bVerkaufseinheitAusgewählt)
                {
                    p *= EinheitUmrechnungsFaktorZurBerechnung;
                }
                return Math.Round(p, einr.MengenAngabenMaxNKS);
            }
        }


        /// <summary>
        /// Gibt den Einzelpreis netto in Einheit zurück
        /// </summary>
        public decimal EinzelPreisInEinkaufsEinheitNetto
        {
            get
            {
                var p = this.EinzelPreisNetto;
                if (this.bVerkaufseinheitAusgewählt)
                {
                    p *= EinheitUmrechnungsFaktorZurBerechnung;
                }
                return Math.Round(p, einr.MengenAngabenMaxNKS);
            }
        }



        /// <summary>
        /// Gibt den Einzelpreis netto zurück
        /// </summary>
        public decimal EinzelPreisNetto
        {
            get
            {
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return EinzelPreis;
                }

                // The net price is derived from the gross price and rounded to the document's
                // price decimal places. Without a tax key the rate 0 returns the price unchanged
                // apart from rounding.
                return FMath.Round(FMath.BruttoSteuernAbschlagen(EinzelPreis, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M), beleg.NksPreise);
            }
        }

        /// <summary>
        /// Gibt den Einzelpreis nach Berücksichtigung des Rabatts zurück
        /// </summary>
        public decimal EinzelPreisNettoNachRabatt
        {
            get
            {
                var tmpEP = EinzelPreisNetto;
                var tmpRab = Rabatt;
                // Rabatt is a percentage, so 100 € with Rabatt 15 gives 100 - 15 = 85 €. A Rabatt
                // of 100 gives zero and anything above 100 gives a negative price.
                return tmpEP - ((tmpEP * (tmpRab / 100)));
            }
        }


        /// <summary>
        /// Gibt den Einkaufspreis pro Einheit zurück, Einkaufspreis wird im Einkauf
        /// beim Berechnen des Listenpreises von dem Lieferantenartikel abgeleitet, siehe iwGridKaufBeleg.doCRUD()
        /// </summary>
        public decimal EKP
        {
            get
            {
                return ekp;
            }
            set
            {
                // Lieferantenrabatt is only recalculated from the new EKP when it was already
                // non-zero. A zero discount stays zero.
                ekp = FMath.Round(value, Beleg.NksPreise);
                if (Lieferantenrabatt != 0M)
                {
                    Lieferantenrabatt = Base.Belege.PositionsRabattBerechnen(ekp, EinzelPreis, 1M, 1M,
                        bVerkaufseinheitAusgewählt);
                }
            }
        }


        /// <summary>
        /// Temporär überschrieben, falls ein Lieferantenartikel vorliegt,
        /// der andere Berehcnungen zur Anzeige hat als die Lagermengen zur Berechnung
        /// </summary>
        public decimal FaktorEkZuLagerZurAnzeige
        {
            get
            {
                // Supplier-article positions use the supplier's factors, plain articles on
                // purchase documents use the base article's factors, and all others use 1.
                if ((positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Lieferantenartikel) && (Lieferantenartikel != null))
                {
                    return lieferantenartikel.FaktorEkZuLagerZurAnzeige;
                }

                // Article IDs of 1 or below get the neutral factor 1, as do all non-purchase
                // documents.
                if ((positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Artikel) && (Artikel != null && Artikel.ID > 1) &&
                    (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp)))
                {
                    return this.BasisArtikel.FaktorEkZuLagerZurAnzeige;
                }

                return 1M;
            }
        }

        /// <summary>
        /// Temporär überschrieben, falls ein Lieferantenartikel vorliegt,
        /// der andere Berehcnungen zur Anzeige hat als die Lagermengen zur Berechnung
        /// </summary>
        public decimal FaktorEkZuLagerZurBerechnung
        {
            get
            {
                if ((positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Lieferantenartikel) && (Lieferantenartikel != null))
                {
                    return lieferantenartikel.FaktorEkZuLagerZurBerechnung;
                }

                if ((positionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Artikel) && (Artikel != null && Artikel.ID > 1) &&
                    (WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp)))
                {
                    return this.BasisArtikel.FaktorEkZuLagerZurBerechnung;
                }

                return 1M;
            }
        }



        /// <summary>
        /// Gibt den Gesamtpreis zurück
        /// </summary>
        public decimal GesamtPreis
        {
            get
            {
                if (beleg.GaebModus)
                {
                    return GesamtPreisGaeb;
                }

                // In GAEB mode the stored total is used as is. Otherwise the total is derived from
                // VKpreis, MengeProPreis and Menge.
                if (!beleg.GaebModus)
                {
                    // The discount is passed as 0 because VKpreis already carries the position
                    // discount from the EinzelPreis setter.
                    return Base.Belege.PositionsGesamtpreisBerechnen(VKpreis, MengeProPreis, Menge, 0M, beleg.NksBelegwährung,
                        bVerkaufseinheitAusgewählt);
                }

                // Unreachable after the two complementary GaebModus checks above.
                return GesamtPreisGaeb;
            }
        }


        /// <summary>
        /// Gibt den rabattierten Gesamtpreis der Position zurück bzw setzt ihn
        /// </summary>
        public decimal GesamtPreisGaeb
        {
	        get => gesamtPreisGaeb;
	        set => gesamtPreisGaeb = value;
        }


        /// <summary>
        /// Gibt den Gesamtpreis des Artikels unter dem Einkaufspreis zurück
        /// </summary>
		private decimal GesamtEKP => FMath.Round(Base.Belege.GesamtEkpBerechnen(EKP,
			bVerkaufseinheitAusgewählt ? Menge / EinheitUmrechnungsFaktorZurBerechnung : Menge, MengeProPreis));


        /// <summary>
        /// Gibt den Gesamtpreis der Position zurück
        /// </summary>
        public decimal GesamtPreisBrutto
        {
            get
            {
                if (beleg.GaebModus)
                {
                    return GesamtPreisBruttoGaeb;
                }

                // On gross documents GesamtPreis already includes tax.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto)
                {
                    return GesamtPreis;
                }

                return FMath.Round(FMath.NettoSteuernAufschlagen(GesamtPreis, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M), beleg.NksBelegwährung);
            }
        }

        /// <summary>
        /// Gibt den rabattierten Gesamtpreis der Position zurück bzw setzt ihn
        /// </summary>
        public decimal GesamtPreisBruttoGaeb
        {
            get
            {
                // Brutto documents store the GAEB total gross already.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto)
                {
                    return GesamtPreisGaeb;
                }

                decimal p = FMath.NettoSteuernAufschlagen(GesamtPreisGaeb, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M);
                return FMath.Round(p, beleg.NksBelegwährung);
            }
        }


        /// <summary>
        /// Gibt den Gesamtpreis zurück
        /// </summary>
        public decimal GesamtPreisNetto
        {
            get
            {
                if (beleg.GaebModus)
                {
                    return GesamtPreisNettoGaeb;
                }

                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return GesamtPreis;
                }

                return FMath.Round(FMath.BruttoSteuernAbschlagen(GesamtPreis, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M), beleg.NksBelegwährung);
            }
        }

        /// <summary>
        /// Gibt den Gesamtpreis zurück
        /// </summary>
        public decimal GesamtPreisNettoMitBelegRabattZuschlag
        {
            get
            {
                // The document discount is applied before the surcharge. For example, 100 with 10
                // % discount and 5 % surcharge gives 100 × 0.9 × 1.05 = 94.5.
                return FMath.Round(GesamtPreisNetto * (1M - beleg.BelegRabatt / 100M) * (1M + beleg.EnergiekostenZuschlag / 100M), beleg.NksBelegwährung);
            }
        }

        /// <summary>
        /// Gibt den rabattierten Gesamtpreis der Position zurück bzw setzt ih
        /// </summary>
        public decimal GesamtPreisNettoGaeb
        {
            get
            {
                // Netto documents store the GAEB total net already.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return GesamtPreisGaeb;
                }
                return FMath.Round(FMath.BruttoSteuernAbschlagen(GesamtPreisGaeb, Steuerschlüssel != null ? Steuerschlüssel.Steuersatz : 0M), beleg.NksBelegwährung);
            }
        }


        /// <summary>
        /// Gibt zurück bzw setzt, wieviel von dieser Position bereits abgerechnet wurden
        /// </summary>
        public decimal InRechnung
        {
            get
            {
                // Service and project post-calculation positions always count as fully invoiced.
                // The setter still stores inRechnung, but it is not read back for these types.
                if (positionsTyp != WindowsControlLibrary.Belege.PositionsTyp.Leistung && positionsTyp != WindowsControlLibrary.Belege.PositionsTyp.ProjektNachkalkulation)
                {
                    return inRechnung;
                }
                else
                {
                    return menge;
                }
            }
            set
            {
                inRechnung = value;
            }
        }

        /// <summary>
        /// Gibt den Lieferantenrabatt bzw setzt ihn
        /// </summary>
        public decimal Lieferantenrabatt
        {
            get { return lieferantenrabatt; }
            set
            {
                if (value != lieferantenrabatt)
                {
                    historieSpeichern(WindowsControlLibrary.Globalization.Sprachtools.Translate("Lieferantenrabatt"),
                        value.ToString());
                }
                lieferantenrabatt = value;
            }
        }


        /// <summary>
        /// Gibt den Marge pro Artikel zurück
        /// </summary>
        public decimal Marge
        {
            get
            {
                // Purchase cost is Menge × EKP / MengeProPreis. It is compared with the net sales
                // total converted from document currency to the home currency at 10 decimals. A
                // MengeProPreis of 0 throws a DivideByZeroException.
                return FMath.Round(FMath.Marge(Menge * EKP / MengeProPreis, beleg.Wert_BW2MW(GesamtPreisNettoMitBelegRabattZuschlag,10)));
            }
        }


        /// <summary>
        /// Gibt die Menge zurück bzw setzt sie
        /// </summary>
        public decimal MaxMenge
        {
            get
            {
                // Reads and writes the same field as Menge.
                return menge;
            }
            set
            {
                menge = value;
            }
        }


        /// <summary>
        /// Gibt die Menge zurück bzw setzt sie
        /// </summary>
        public decimal Menge
        {
            get
            {
                return menge;
            }
            set
            {
                menge = value;
            }
        }

        /// <summary>
        /// Gibt die anteilsmäßige Menge bei Gaeb-Positionen zurück
        /// </summary>
        public decimal MengeGaeb
        {
            // Remaining quantity after the down-payment quantity already settled.
            get { return menge - abschlagsMenge; }
        }


        /// <summary>
        /// Gibt die Menge pro Preis zurück
        /// </summary>
        public decimal MengeProPreis
        {
            get
            {
                return ekf.EKMenge;
            }
            set
            {
                if (ekf.EKMenge != value)
                {
                    // On non-purchase documents the factor is reset to 1 with the article's stock
                    // unit. Any purchase unit conversion is discarded when MengeProPreis changes
                    // there.
                    ekf = WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp)
                              ? WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(value,
                                                                          ekf.FaktorEkZuLagerZurAnzeige, ekf.EkEinheitID,
                                                                          ekf.bFaktorLagerZuEk)
                              : WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(value, 1M, WaWiEinheit.Einheit.ID, false);
                }
            }
        }


        /// <summary>
        /// Gewinnbetrag QSt (Qualitätssicherungsabgabe)
        /// </summary>
        public decimal QStGesamtBetrag
        {
            get
            {
                // Sum of the three separately stored QSt parts.
                return QStGewinnBetrag + QStGwStBetrag + QStMwStBetrag;
            }
        }

        /// <summary>
        /// Gewinnbetrag QSt (Qualitätssicherungsabgabe)
        /// </summary>
        public decimal QStGewinnBetrag
        {
            get { return qStGewinnBetrag; }
            set { qStGewinnBetrag = value; }
        }

        /// <summary>
        /// QSt Gelbe-Wanne-Steuer (Qualitätssicherungsabgabe)
        /// </summary>
        public decimal QStGwStBetrag
        {
            get { return qStGwStBetrag; }
            set { qStGwStBetrag = value; }
        }

        /// <summary>
        /// QSt Mehrwertsteuer (Qualitätssicherungsabgabe)
        /// </summary>
        public decimal QStMwStBetrag
        {
            get { return qStMwStBetrag; }
            set { qStMwStBetrag = value; }
        }

        /// <summary>
        /// Gibt die Originalmenge der Position zurück bzw setzt sie
        /// </summary>
        public decimal OriginalMenge
        {
            get
            {
                return originalMenge;
            }
            set
            {
                originalMenge = value;
            }
        }

        /// <summary>
        /// Profile -> Menge
        /// </summary>
        public decimal PosMengeImHB
        {
            get
            {
                return menge;
            }
            set
            {
                // Always throws, so the quantity cannot be set through this property.
                throw new Exception("The method or operation is not implemented.");
            }
        }
    }
}
