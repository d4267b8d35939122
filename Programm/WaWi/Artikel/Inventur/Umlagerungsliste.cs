using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Inventur {
    public class Umlagerungsliste {
        private User user;
        private DbConnection dbConn;
        public AufzählungsArt aufzählart;
        public bool modified;
        private int InventurID;
        private int positionen;
        private List<InventurLagerbuchung> inventurlagerbuchung = new List<InventurLagerbuchung>();
        private List<UmlagerungsListeTag> artikelpositionen = new List<UmlagerungsListeTag>();

        #region Konstruktoren
        public Umlagerungsliste(User User) {
            user = User;
            dbConn = user.Datenbankverbindung;
        }
        public Umlagerungsliste(User User, int InventurID) : this(User) {
            // The chained constructor runs first, so dbConn is set before Auflisten queries the
            // database.
            this.InventurID = InventurID;
            Auflisten();
        }
        #endregion
        #region Properties 
        public List<InventurLagerbuchung> InventurLagerbuchung { get => inventurlagerbuchung; }
        public List<UmlagerungsListeTag> Artikelpositionen { get => artikelpositionen; }
        public int Positionen { get => positionen; }
        #endregion
        #region Methoden
        public void AddPosition(InventurLagerbuchung Il) {
            // AddPosition does not rebuild artikelpositionen. ErmittleArtikelpositionen must be
            // called again for the new position to show in a row.
            inventurlagerbuchung.Add(Il);
            positionen++;
        }
        private void Auflisten() {
            // The stocktaking ID is an int, so building the query by concatenation only ever
            // inserts digits.
            var result = dbConn.getSingleColumn_Raw("SELECT InventurLagerbuchungID FROM inventurlagerbuchung WHERE InventurID=" + InventurID.ToString());
            // Positions loaded here do not change positionen, which only AddPosition increases.
            // Positionen therefore counts only the positions added through AddPosition.
            foreach (var inventurlagerbuchungid in result) {
                InventurLagerbuchung il = new InventurLagerbuchung(user, Convert.ToInt32(inventurlagerbuchungid));
                inventurlagerbuchung.Add(il);
            }
        }

        public void ErmittleArtikelpositionen() {
            // The list is cleared first, so calling this again, for example after aufzählart has
            // changed, rebuilds the rows instead of appending duplicates.
            artikelpositionen.Clear();
            // Each booking is compared against the rows built so far. A row is keyed by its first
            // booking, because the Selbe* checks compare against ivlb[0]. The order of
            // inventurlagerbuchung therefore decides which booking becomes a row's parent.
            foreach (var IvLagerb in inventurlagerbuchung) {
                // The grouping key depends on aufzählart. With Keine, bookings are grouped by
                // variant, source place and target place only. The other modes also compare batch
                // or drawing number, or give serial-managed variants a row of their own.
                switch (aufzählart) {          // Artikelpositionen jeweils mit "Elternrecord"
                    case AufzählungsArt.Keine:
                        bool gleich = false;
                        foreach (var artikelpos in artikelpositionen) {
                            if (artikelpos.SelbeLagerVariante(IvLagerb)) {
                                artikelpos.AddIvLb(IvLagerb);
                                gleich = true;
                            }
                        }
                        if (!gleich) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        }
                        break;
                    case AufzählungsArt.Chargen:
                        bool gleich2 = false;
                        foreach (var artikelpos in artikelpositionen) {
                            if (artikelpos.SelbeCharge(IvLagerb)) {
                                artikelpos.AddIvLb(IvLagerb);
                                gleich2 = true;
                            }
                        }
                        if (!gleich2) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        }
                        break;
                    case AufzählungsArt.Zeichnung:
                        bool gleich3 = false;
                        foreach (var artikelpos in artikelpositionen) {
                            if (artikelpos.SelbeZeichnung(IvLagerb)) {
                                artikelpos.AddIvLb(IvLagerb);
                                gleich3 = true;
                            }
                        }
                        if (!gleich3) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        }
                        break;
                    case AufzählungsArt.Serien:
                        // Variants managed by serial number in stock and sales get one row per
                        // booking and are never merged. All other variants fall back to grouping
                        // by variant and places.
                        if (InventurVariante.SerienNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        } else {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeLagerVariante(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieCharge:
                        // This is the same serial-number rule as in the Serien case, but the
                        // fallback groups by batch number instead.
                        if (InventurVariante.SerienNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        } else {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeCharge(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieZeichnung:
                        // This is the same serial-number rule again, with the fallback grouping by
                        // drawing number.
                        if (InventurVariante.SerienNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        } else {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeZeichnung(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        break;
                    case AufzählungsArt.ChargeZeichnung:
                        // Batch management is checked first. A variant managed by both batch and
                        // drawing number is therefore grouped by batch alone in this mode.
                        if (InventurVariante.ChargenNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf) {
                            bool gleich5 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeCharge(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich5 = true;
                                }
                            }
                            if (!gleich5) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        } else if (InventurVariante.ZeichnungsNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf) {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeZeichnung(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        } else {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeLagerVariante(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieChargeZeichnung:
                        // The checks run in order: serial number first, then batch and drawing
                        // together, then batch alone, then drawing alone. The first check that
                        // matches decides how the booking is grouped.
                        if (InventurVariante.SerienNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf) {
                            artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                        } else if (InventurVariante.ChargenNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf
                            && InventurVariante.ZeichnungsNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf) {
                            bool gleich6 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                // Both the batch and the drawing number must match the row's first
                                // booking before the booking joins that row.
                                if (artikelpos.SelbeCharge(IvLagerb)
                                    && artikelpos.SelbeZeichnung(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich6 = true;
                                }
                            }
                            if (!gleich6) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        else if (InventurVariante.ChargenNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf) {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeCharge(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        else if (InventurVariante.ZeichnungsNrVerw(user, IvLagerb.VariantenID)
                            == WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf) {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeZeichnung(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        else {
                            bool gleich4 = false;
                            foreach (var artikelpos in artikelpositionen) {
                                if (artikelpos.SelbeLagerVariante(IvLagerb)) {
                                    artikelpos.AddIvLb(IvLagerb);
                                    gleich4 = true;
                                }
                            }
                            if (!gleich4) {
                                artikelpositionen.Add(new UmlagerungsListeTag(IvLagerb));
                            }
                        }
                        break;
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// "Elternrecord", mit denen einzelne Positionen für
    /// Zeilen der Artikel auf dem Formular geordnet werden können.
    /// </summary>
    public class UmlagerungsListeTag {
        private User user;
        private DbConnection db_Conn;

        private DateTime dateAusgang;
        private decimal mengeAusgangslager;
        private decimal mengeZiellager;
        private int ausgangsLagerOrtID;
        private int ausgangsLOBereichID;
        private int ausgangsLOPlatzID;
        private int zielLagerOrtID;
        private int zielLOBereichID;
        private int zielLOPlatzID;

        private List<InventurLagerbuchung> ivlb = new List<InventurLagerbuchung>();
        #region Konstruktoren
        /// <summary>
        /// An instance built with this constructor has no user and no positions. Members that read
        /// ivlb[0] or the user need at least one position added first.
        /// </summary>
        public UmlagerungsListeTag() { }
        /// <summary>
        /// Konstruktor mit erster Position der Liste.
        /// </summary>
        public UmlagerungsListeTag(InventurLagerbuchung IL) {
            // The first position sets the user, the connection, the locations and the outgoing
            // date for the whole row. Later positions are only compared against it.
            user = IL.user;
            db_Conn = user.Datenbankverbindung;
            ivlb.Add(IL);
            ausgangsLagerOrtID = IL.AusgangsLagerOrtID;
            ausgangsLOBereichID = IL.AusgangsLOBereichID;
            ausgangsLOPlatzID = IL.AusgangsLOPlatzID;
            zielLagerOrtID = IL.ZielLagerOrtID;
            zielLOBereichID = IL.ZielLOBereichID;
            zielLOPlatzID = IL.ZielLOPlatzID;
            dateAusgang = IL.DateAusgang;
            mengeAusgangslager = IL.MengeAusgangslager;
            mengeZiellager = IL.MengeZiellager;
        }
        #endregion
        #region Properties
        /// <summary>
        /// alle mit den UmlagerungsListeTag assoziierten Positionen
        /// </summary>
        public List<InventurLagerbuchung> InvLBListe { get => ivlb; }
        /// <summary>
        /// der Ausgangszeitpunkt der ersten mit dem UmlagerungsListeTag assoziierten Position
        /// </summary>
        public DateTime DateAusgang { get => dateAusgang; }
        /// <summary>
        /// der späteste Eingangszeitpunkt der mit dem UmlagerungsListeTag assoziierten Positionen
        /// </summary>
        public DateTime DateEingang {
            get {
                // The result starts from the row's outgoing date. It is therefore never earlier
                // than that date, even if every position has an earlier incoming date.
                DateTime eingang = dateAusgang;
                foreach (var IvLb in ivlb) {
                    if (IvLb.DateEingang > eingang) eingang = IvLb.DateEingang;
                }
                return eingang;
            }
        }
        /// <summary>
        /// ermittelt, ob die mit dem aktuellen UmlagerungsListeTag assoziierten Artikel anhand
        /// der Chargennummer geführt werden
        /// </summary>
        public bool ChargenNrVerw {
            get {
                // Only the first position's variant is checked. This relies on every position in a
                // row having the same VariantenID, which all the Selbe* checks require.
                return InventurVariante.ChargenNrVerw(user, ivlb[0].VariantenID)
                    == WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf ? true : false;
            }
        }
        /// <summary>
        /// ermittelt, ob eine oder mehrere der assoziierten InventurLagerbuchungen gebucht wurden
        /// </summary>
        public bool Gebucht {
            get {
                foreach (var IvLb in ivlb) {
                    // One booked position is enough for the whole row to count as booked.
                    if (IvLb.Gebucht) return true;
                }
                return false;
            }
            set {
                // Setting the value applies it to every position in the row, so the row can be
                // marked booked or unbooked as a whole.
                foreach (var IvLb in ivlb) {
                    IvLb.Gebucht = value;
                }
            }
        }
        /// <summary>
        /// ermittelt, ob der aktuelle Artikel anhand der Seriennummer geführt wird
        /// </summary>
        public bool SerienNrVerw {
            get {
                return InventurVariante.SerienNrVerw(user, ivlb[0].VariantenID)
                    == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf ? true : false;
            }
        }
        /// <summary>
        /// ermittelt, ob der aktuelle Artikel anhand der Zeichnungsnummer geführt wird
        /// </summary>
        public bool ZeichnungsNrVerw {
            get {
                return InventurVariante.ZeichnungsNrVerw(user, ivlb[0].VariantenID)
                    == WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf ? true : false;
            }
        }
        /// <summary>
        /// die Menge, die für den Ausgangslagerbereich errechnet wurde
        /// </summary>
        public decimal MengeAusgangslager { get => mengeAusgangslager; }
        /// <summary>
        /// die Menge, die für den Zielbereich errechnet wurde
        /// </summary>
        public decimal MengeZiellager { get => mengeZiellager; }
        /// <summary>
        /// die Menge, die tatsächlich umgelagert wird
        /// wird auf die Mengen in den entsprechenden Lagern aufgeteilt
        /// Beim Setzen wird in der kumulierten Höhe die Umlagerungsmenge 
        /// maximal bis auf den durch value festgelegten Betrag gesetzt.
        /// </summary>
        public decimal Umlagerungsmenge {
            get {
                decimal mengesumme;
                mengesumme = 0;
                // The getter sums the transfer quantities of all positions in the row. With
                // positions of 5, 3 and 4, it returns 12.
                foreach (var IvLb in ivlb) {
                    mengesumme += IvLb.Umlagerungsmenge;
                }
                return mengesumme;
            }
            set {
                // The setter caps the row total at value. Positions are taken in list order, and
                // each keeps its quantity while the running total stays below value. The position
                // that reaches or passes value gets only the remainder, and every later position
                // gets zero. With 5, 3 and 4 and a value of 7, the positions become 5, 2 and 0, so
                // the total is 7.
                decimal mengesumme;
                mengesumme = 0;
                foreach (var IvLb in ivlb) {
                    // The test is strict. A position that would make the running total exactly
                    // equal to value still goes through the else branch. It gets value minus the
                    // running total, which is the same amount, so the result is the same.
                    if (mengesumme + IvLb.Umlagerungsmenge < value)
                        IvLb.Umlagerungsmenge = IvLb.Umlagerungsmenge;
                    else IvLb.Umlagerungsmenge = value - mengesumme;
                    // The running total is added up from the quantity just assigned, not the old
                    // one. Once the cap is reached, every later position therefore gets value
                    // minus value, which is zero.
                    mengesumme += IvLb.Umlagerungsmenge;
                }
            }
        }
        /// <summary>
        /// die ID der ausgehenden Lagerorte
        /// </summary>
        public int AusgangsLagerOrtID { get => ausgangsLagerOrtID; }
        /// <summary>
        /// die ID der ausgehenden Lagerbereiche
        /// </summary>
        public int AusgangsLOBereichID { get => ausgangsLOBereichID; }
        /// <summary>
        /// die ID der ausgehenden Lagerplätze
        /// </summary>
        public int AusgangsLOPlatzID { get => ausgangsLOPlatzID; }
        /// <summary>
        /// Anzahl der assozierten Positionen
        /// </summary>
        public int Count { get => ivlb.Count; }
        /// <summary>
        /// die ID der ausgehenden Lagerbereiche
        /// </summary>
        public int LagerbereichID { get => ivlb[0].AusgangsLOBereichID; }
        /// <summary>
        /// die VariantenID der assoziierten Positionen
        /// </summary>
        public int VariantenID { get => ivlb[0].VariantenID; }
        /// <summary>
        /// die ID der eingehenden Lagerorte
        /// </summary>
        public int ZielLagerOrtID { get => zielLagerOrtID; }
        /// <summary>
        /// die ID der eingehenden Lagerbereiche
        /// </summary>
        public int ZielLOBereichID { get => zielLOBereichID; }
        /// <summary>
        /// die ID des Zielplatzes
        /// </summary>
        public int ZielLOPlatzID { get => zielLOPlatzID; }
        /// <summary>
        /// die Chargennummer der assozierten Positionen (alle haben die gleiche Chargennummer)
        /// </summary>
        public string Chargennummer { get => ivlb[0].Chargennummer; }
        /// <summary>
        /// die Herstellernummer der assozierten Positionen (alle  haben die gleiche Herstellernummer)
        /// </summary>
        public string Herstellernummer { get => ivlb[0].Herstellernummer; }
        /// <summary>
        /// die Seriennummer der assozierten Positionen (alle haben die gleiche Seriennummer)
        /// </summary>
        public string Seriennummer { get => ivlb[0].Seriennummer; }
        /// <summary>
        /// die Variantenbezeichnung der assozierten Positionen (alle haben die gleiche Variantenbezeichnung)
        /// </summary>
        public string VarBezeichnung { get => ivlb[0].VarBezeichnung; }
        /// <summary>
        /// die Variantenbezeichnung2 der assozierten Positionen (alle haben die gleiche Variantenbezeichnung2)
        /// </summary>
        public string VarBezeichnung2 { get => ivlb[0].VarBezeichnung2; }
        /// <summary>
        /// die Variantennummer der assozierten Positionen (alle haben die gleiche Variantennummer)
        /// </summary>
        public string VariantenNummer {
            get {
                return ivlb[0].VarNummer;
            }
        }
        /// <summary>
        /// die Zeichnungsnummer der assozierten Positionen (alle haben die gleiche Zeichnungsnummer)
        /// </summary>
        public string Zeichnungsnummer { get => ivlb[0].Zeichnungsnummer; }
        /// <summary>
        /// die Zeichnungsnummer der Artikelkategorie
        /// </summary>
        public string Zeichnungsnummerstamm { get => ivlb[0].Zeichnungsnummerstamm; }
        #endregion
        #region Methoden
        /// <summary>
        /// fügt der Liste assoziierter Positionen eine Position hinzu;
        /// die Umlagerungsmengen für den UmlagerungsListeTag werden dabei nicht neu ermittelt.
        /// </summary>
        /// <param name="IL">die hinzuzufügende Position</param>
        public void AddIvLb(InventurLagerbuchung IL) {
            // Only the list and the two calculated quantities are updated here. Location IDs and
            // the outgoing date stay as they were taken from the first position.
            ivlb.Add(IL);
            // The row's calculated quantities are overwritten by the most recently added position,
            // not summed. After several additions, MengeAusgangslager and MengeZiellager show the
            // values of the last position added.
            mengeAusgangslager = IL.MengeAusgangslager;
            mengeZiellager = IL.MengeZiellager;
        }
        /// <summary>
        /// ermittelt, ob der Parameter IL dieselbe Chargennummer, VariantenID, 
        /// AusgangsLOPlatzID und ZielLOPlatzID wie die Elternreihe aufweist
        /// </summary>
        /// <param name="IL">die dem Elternrecord zu vergleichende Reihe</param>
        /// <returns>wahr, falls Chargennummer, VariantenID, AusgangsLOPlatzID und 
        /// ZielLOPlatzID gleich, sonst falsch</returns>
        public bool SelbeCharge(InventurLagerbuchung IL) {
            // The batch number is compared with string equality, so differences in case or
            // surrounding spaces put bookings into separate rows. Matching also needs the same
            // variant and the same source and target places.
            return (Chargennummer == IL.Chargennummer
                && ivlb[0].VariantenID == IL.VariantenID
                && ivlb[0].AusgangsLOPlatzID == IL.AusgangsLOPlatzID
                && ivlb[0].ZielLOPlatzID == IL.ZielLOPlatzID);
        }
        /// <summary>
        /// ermittelt, ob der Parameter IL dieselbe VariantenID, AusgangsLOPlatzID und 
        /// ZielLOPlatzID wie die Elternreihe aufweist
        /// </summary>
        /// <param name="IL">die dem Elternrecord zu vergleichende Reihe</param>
        /// <returns>wahr, falls VariantenID, AusgangsLOPlatzID und ZielLOPlatzID gleich, 
        /// sonst falsch</returns>
        public bool SelbeLagerVariante(InventurLagerbuchung IL) {
            // The batch and drawing numbers are ignored here, so bookings with different numbers
            // share one row.
            return (VariantenID == IL.VariantenID
                && ivlb[0].AusgangsLOPlatzID == IL.AusgangsLOPlatzID
                && ivlb[0].ZielLOPlatzID == IL.ZielLOPlatzID);
        }
        /// <summary>
        /// ermittelt, ob der Parameter IL dieselbe Zeichnungsnummer, VariantenID, 
        /// AusgangsLOPlatzID und ZielLOPlatzID wie die Elternreihe aufweist
        /// </summary>
        /// <param name="IL">die dem Elternrecord zu vergleichende Reihe</param>
        /// <returns>wahr, falls Zeichnungsnummer, VariantenID, AusgangsLOPlatzID und 
        /// ZielLOPlatzID gleich, sonst falsch</returns>
        public bool SelbeZeichnung(InventurLagerbuchung IL) {
            // The drawing number is compared with string equality, alongside the variant and the
            // source and target places.
            return (Zeichnungsnummer == IL.Zeichnungsnummer
                && ivlb[0].VariantenID == IL.VariantenID
                && ivlb[0].AusgangsLOPlatzID == IL.AusgangsLOPlatzID
                && ivlb[0].ZielLOPlatzID == IL.ZielLOPlatzID);
        }
        /// <summary>
        /// forciert das Umbuchen für alle gebuchten InventurLagerbuchung
        /// </summary>
        public void Umbuchen(Inventur AktInventur) {
            foreach (var IvLb in ivlb) {
                // Only positions marked as booked are rebooked. The others in the row are left
                // unchanged.
                if (IvLb.Gebucht) {
                    IvLb.Umbuchen(AktInventur);
                }
            }
        }

        #endregion
    }
}
