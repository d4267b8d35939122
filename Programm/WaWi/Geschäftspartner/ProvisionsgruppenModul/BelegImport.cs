/*
 * Assigns sales representatives to the positions of an outgoing document and saves one commission
 * record per representative and match. Belege_zuordnen is the entry point. It first books the
 * representatives entered directly on each position, then rewinds the position table. It then
 * matches the customer against customer ranges and each position by article, bill of materials,
 * cost centre and project, handing the writing to Kunde_Vertreter_zuordnen and
 * Position_Vertreter_zuordnen. Anteil_festlegen splits the shares; its dialog choices live on in
 * instance fields and a static map, and cancelling the dialog stops the run after the current
 * position.
 */
#region Using-Direktiven

using System;
using System.Collections.Generic;

// Sonstiges, Datenbank
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WaWi.Belege.Base;
using System.Windows.Forms;

#endregion Using-Direktiven

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    /// <summary>
    ///	BelegImert - Klasse für das Zuordnen der Vertreter und ihrer Konditionen
    /// </summary>
    public class BelegImport
    {

        #region Globale Variablen

        private User user;                            	// Aktueller User
        private DbConnection dbConn;							        // Datenbankverbindung

        private Provision_Hilfsmethoden phm;			  // Provisionsklasse in der alle Hilfsmethoden stehen
        /// <summary>
        /// Maps a representative ID to the percentage chosen in manual mode. It is static, so
        /// choices made through one instance are reused by every other instance until they are
        /// overwritten.
        /// </summary>
        internal static Dictionary<int, int> vertreterAnteilZuordnung = new Dictionary<int, int>();
        /// <summary>
        /// Starts at the enum's default value and changes only when the share dialog is confirmed.
        /// Only the ManuellZuordnen value makes Anteil_festlegen reuse the stored
        /// per-representative percentages.
        /// </summary>
        private AnteilZuordnung anteilZuordnung;
        /// <summary>
        /// Rebuilt with one slot per matched representative before each call of Anteil_festlegen,
        /// which fills it in place.
        /// </summary>
        private Anteil[] anteil;					              // Prozentliste der Vertreter
        /// <summary>
        /// Set only when the share dialog is cancelled, and never cleared in this class. Once set,
        /// any later Belege_zuordnen call on the same instance returns false after its first
        /// position.
        /// </summary>
        private bool abbruch;									          // Zuweisungsschleife wurde vom Benutzer abgebrochen
        /// <summary>
        /// Gives each representative ID one Vertreter object per instance, so every saved record is
        /// added to the same object's Vertreterbelege list.
        /// </summary>
        private Dictionary<int, Vertreter> vertreterObjektCache = new Dictionary<int, Vertreter>(); // Cache für bereits geladene Vertreterobjekte
        /// <summary>
        /// Controls whether the share dialog is shown. The dialog itself can switch it off, and
        /// after that the even split (or the stored manual split) is used without asking.
        /// </summary>
        private bool dialogAnzeigen = true;
        /// <summary>
        /// The percentage that the even split divides among the matched representatives. The dialog
        /// can change it for all later splits.
        /// </summary>
        private decimal gesamtProzent = 100;

        #endregion Globale Variablen

        #region Konstruktor

        /// <summary>
        ///		Konstruktor
        /// </summary>
        public BelegImport(User User)
        {
            // Only ApplicationException is caught and rethrown with its message alone. Any other
            // exception from the helper's construction passes through unchanged.
            try
            {
                user = User;
                dbConn = User.Datenbankverbindung;
                phm = new Provision_Hilfsmethoden(user);
            }
            catch (ApplicationException ae)
            {
                throw new ApplicationException(ae.Message);
            }
        }

        #endregion Konstruktor


        #region Anteilsberechnung

        /// <summary>
        /// Fills the caller's array, which must have at least ZDTVertreter.RowCount slots, with one
        /// entry per representative row, in row order. Each entry takes its ID, condition ID and
        /// link type from the row. It may open a dialog that changes the shared state fields or
        /// sets abbruch. Any failure is rethrown as a translated ApplicationException.
        /// </summary>
        private void Anteil_festlegen(ref Anteil[] Anteil, ZephirDataTable ZDTVertreter, int Belegnummer, int Posnummer)
        {
            // With no rows the array keeps its zero length and no dialog is shown, so the callers'
            // loops write no records.
            if (ZDTVertreter.RowCount == 0)
            {
                // Kein Vertreter---> Hier muss nichts gemacht werden.
                return;
            }
            int i = 0;
            // Zephir-Dataset an den Anfang verschieben die Daten stehen auf der letzten Zeile!
            ZDTVertreter.First();
            try
            {
                // Gleichmäßige Verteilung der Prozente auf die einzelnen Vertreter
                int v_Prozensatz = (int)Math.Round((gesamtProzent / ZDTVertreter.RowCount));
                while (!(ZDTVertreter.EOF))
                {
                    Anteil vAnteil = new Anteil();
                    vAnteil.vertreterID = ZDTVertreter.GetNullsafeInt("VertreterID", 0);
                    vAnteil.VertreterKonditionID = ZDTVertreter.GetNullsafeInt("VertreterKonditionID", 0);
                    vAnteil.VerknüpfungsTyp = KonditionenVerknüpfungsTyp.GetByID(ZDTVertreter.GetInt32("eVerknuepfung"));
                    // Vertreter manuell zuordnen fortgeführte Zuordnung verwenden
                    if (anteilZuordnung == AnteilZuordnung.ManuellZuordnen && vertreterAnteilZuordnung.ContainsKey(vAnteil.vertreterID))
                    {
                        vAnteil.anteil = vertreterAnteilZuordnung[vAnteil.vertreterID];
                    }
                    else
                    {
                        // Capped so that a total above 100 with a single representative still
                        // yields at most 100. For example, a total of 150 and one row gives 100.
                        vAnteil.anteil = v_Prozensatz > 100 ? 100 : v_Prozensatz;
                    }
                    Anteil[i] = vAnteil;
                    i++;
                    ZDTVertreter.Next();
                }
                // Nachfragen ob die Prozente eingegeben werden sollen und die Prozente für die weitere Zuweisung übernehmen
                if (ZDTVertreter.RowCount > 1 && dialogAnzeigen)
                {
                    (DialogResult result, bool _dialogAnzeigen, decimal _gesamtProzent, AnteilZuordnung zuordnung) = Daten.Wawi.VerweisManager.Instanz.ShowAnteilZuordnungsDlg(Anteil, gesamtProzent, WindowsControlLibrary.Globalization.Sprachtools.Translate("Vertreteranteil Beleg: {0}, Position: {1}", Belegnummer, Posnummer), dialogAnzeigen, anteilZuordnung);
                    if (result == DialogResult.OK)
                    {
                        // Only a confirmed dialog changes the shared settings, which then apply to
                        // every later position and document handled by this instance.
                        dialogAnzeigen = _dialogAnzeigen;
                        gesamtProzent = _gesamtProzent;
                        anteilZuordnung = zuordnung;
                        if (zuordnung == AnteilZuordnung.ManuellZuordnen)
                        {
                            // In manual mode every representative's current percentage is stored
                            // by ID, so later positions with the same representatives take these
                            // values without asking again.
                            foreach (Anteil nextAnteil in Anteil)
                            {
                                vertreterAnteilZuordnung[nextAnteil.vertreterID] = nextAnteil.anteil;
                            }
                        }
                    }
                    else
                        this.abbruch = true;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler bei der Anteilfestlegung aufgetreten: {0}", e.Message));
            }
        }

        #endregion Anteilsberechnung

        #region Belege zurücksetzen

        /// <summary>
        ///		Methode zum Zurücksetzen
        /// </summary>
        public void Belege_zurücksetzen()
        {
            // Alle noch nicht verbuchten Belege löschen
            try
            {
                // Reads the BelegeID column of every unbooked record and turns each value into a
                // string, because it is joined straight into the delete condition below.
                IEnumerable<string> belegeIDs = System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(dbConn.getSingleColumn(@"SELECT BelegeID FROM vertreterbelege WHERE bVerbucht=0", null)), o => Convert.ToString(o));

                // With no unbooked records the loop body never runs, so no provision rows are
                // deleted either.
                foreach (string belegID in belegeIDs)
                {
                    // nicht verbuchte Provisionen löschen
                    dbConn.DeleteMultipleRows("vertreterprovision", "bAbgeschlossen=0");
                    dbConn.DeleteRow("vertreterbelege", "belegeID=" + belegID);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion Belege zurücksetzen

        #region Belege zuordnen

        /// <summary>
        ///		Belege zuordnen
        /// </summary>
        public bool Belege_zuordnen(ZephirDataTable ZDTPositionen, ZephirDataRow ZDRBeleg)
        {
            // The steps run in a fixed order: direct assignment first, then customer matching,
            // then matching for each position. A position can therefore get direct records and
            // condition records in the same run.
            try
            {
                // Direktzuweisung
                this.Direktbelege_zuordnen(ref ZDTPositionen, ref ZDRBeleg);
                // The direct pass leaves the cursor at EOF, so it must be moved back to the first
                // row before the second pass over the same positions.
                ZDTPositionen.First();

                // Testen in welchen Kundenbereich der Kunde fällt
                string v_KNummer = dbConn.gettext("SELECT Nummer FROM kunden WHERE KundenID=" + ZDRBeleg.GetNullsafeInt("GeschaeftspartnerID", 0), null);
                // The customer number and the partner ID are both given to the range test. Any
                // matching rows lead to a record at document level with position number 0.
                ZephirDataTable v_Kunden_Cursor_Kundenbereich = phm.Test_Kunde_in_welchen_Kundenbereich(v_KNummer, ZDRBeleg.GetNullsafeInt("GeschaeftspartnerID", 0));

                // Kunden zuweisen
                if (v_Kunden_Cursor_Kundenbereich.RowCount > 0)
                    this.Kunde_Vertreter_zuordnen(v_Kunden_Cursor_Kundenbereich, ZDRBeleg);

                // Niere until EOF (die Schleife wird durch diese Aussage gleichzeig beendet)
                while (!(ZDTPositionen.EOF))
                {
                    #region Artikel
                    // Artikel zuordnen
                    if (ZDTPositionen.GetInt32("ePositionstyp") == (int)PositionsTyp.Artikel)
                    {
                        // The variable is reused for each kind of match and holds the
                        // representative rows of the current test only.
                        v_Kunden_Cursor_Kundenbereich = phm.Test_Artikel_in_welchen_Artikelbereich_Warengruppe(ZDTPositionen.GetString("aArtikelnummer"));
                        if (v_Kunden_Cursor_Kundenbereich.RowCount > 0)
                            this.Position_Vertreter_zuordnen(v_Kunden_Cursor_Kundenbereich, ZDTPositionen.CurrentDataRow, ZDRBeleg, PositionTyp.Artikel, ZDTPositionen.GetString("aArtikelnummer"), ZDTPositionen.GetNullsafeInt("ArtikelID", 0));
                    }
                    #endregion
                    #region Stueckliste
                    else if (ZDTPositionen.GetInt32("ePositionstyp") == (int)PositionsTyp.Stückliste)
                    {
                        // Bill-of-materials positions are matched by article ID. This branch is an
                        // else-if, so a position is matched either as an article or as a bill of
                        // materials, never both.
                        v_Kunden_Cursor_Kundenbereich = phm.Test_Stückliste_in_welche_Stückliste(ZDTPositionen.GetNullsafeInt("ArtikelID", 0));
                        if (v_Kunden_Cursor_Kundenbereich.RowCount > 0)
                            this.Position_Vertreter_zuordnen(v_Kunden_Cursor_Kundenbereich, ZDTPositionen.CurrentDataRow, ZDRBeleg, PositionTyp.Stückliste, ZDTPositionen.GetString("aArtikelnummer"), ZDTPositionen.GetNullsafeInt("ArtikelID", 0));
                    }
                    #endregion

                    #region Kostenstelle
                    // The cost-centre and project tests are independent ifs. One position can
                    // produce records for its article, its cost centre and its project, each with
                    // its own share split.
                    if (ZDTPositionen.GetNullsafeInt("KostenstelleID", 0) != 0)
                    {
                        v_Kunden_Cursor_Kundenbereich = phm.Test_Kst_in_welchen_KstBereich(ZDTPositionen.GetString("kst"), KonditionenTyp.Kostenstelle);
                        if (v_Kunden_Cursor_Kundenbereich.RowCount > 0)
                            this.Position_Vertreter_zuordnen(v_Kunden_Cursor_Kundenbereich, ZDTPositionen.CurrentDataRow, ZDRBeleg, PositionTyp.Kostenstelle, ZDTPositionen.GetString("kst"), ZDTPositionen.GetNullsafeInt("KostenstelleID", 0));
                    }
                    #endregion
                    #region Projekt
                    if (ZDTPositionen.GetNullsafeInt("ProjektID", 0) != 0)
                    {
                        v_Kunden_Cursor_Kundenbereich = phm.Test_Kst_in_welchen_KstBereich(ZDTPositionen.GetString("projekt"), KonditionenTyp.Projekt);
                        if (v_Kunden_Cursor_Kundenbereich.RowCount > 0)
                            this.Position_Vertreter_zuordnen(v_Kunden_Cursor_Kundenbereich, ZDTPositionen.CurrentDataRow, ZDRBeleg, PositionTyp.Projekt, ZDTPositionen.GetString("projekt"), ZDTPositionen.GetNullsafeInt("ProjektID", 0));
                    }
                    #endregion

                    // The cursor moves on before the abort check, so the position during which the
                    // dialog was cancelled has already been fully written.
                    ZDTPositionen.Next();
                    // Abbruchbedingung bei EOF
                    if (abbruch)
                        return false;
                }
            }
            catch (ApplicationException ae)
            {
                // Exception weiterwerfen
                throw ae;
            }
            // Reached only when every position was processed without a cancelled share dialog.
            return true;
        }

        #endregion Belegzuordnung

        #region Direktzuweisung

        /// <summary>
        ///		Subroutine Direktbelege_zuordnen
        /// </summary>
        public void Direktbelege_zuordnen(ref ZephirDataTable ZDTArtikelPos, ref ZephirDataRow ZDRBeleg)
        {
            // Walks from the current cursor position to EOF and leaves the cursor there. Any
            // exception is replaced by a generic translated ApplicationException, and its original
            // message is lost.
            try
            {
                // Niere until EOF (die Schleife wird durch diese Aussage gleichzeig beendet)
                while (!(ZDTArtikelPos.EOF))
                {
                    bool Vertreter_zugeordnet = false;
                    // The found flag is a fresh local and is not read again here.
                    DirektPositionen_Vertreter_zuordnen((PositionsTyp)ZDTArtikelPos.GetInt32("ePositionstyp"), ref Vertreter_zugeordnet, ref ZDTArtikelPos, ref ZDRBeleg);
                    ZDTArtikelPos.Next();
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler bei der Direktzuweisung aufgetreten!"));
            }
        }

        /// <summary>
        ///		Subroutine DirektPositionen_zuordnen
        /// </summary>
        public void DirektPositionen_Vertreter_zuordnen(PositionsTyp Art, ref bool Vertreter_zugeordnet, ref ZephirDataTable ZDTArtikelPos, ref ZephirDataRow ZDRBeleg)
        {
            // Encodes which of the two direct-representative columns are filled: 0 for none, 1 for
            // only the first, 2 for both, 3 for only the second. The switch below turns this into
            // the ordered list of IDs to book.
            try
            {
                ZephirDataTable v_Kunden_Cursor_ArtikelkGruppe;

                short v_Testwert = 0;
                if (!ZDTArtikelPos.IsDBNull("VertreterID1"))
                {
                    if (!ZDTArtikelPos.IsDBNull("VertreterID2"))
                        v_Testwert = 2; // Vertreter 1 und Vertreter 2 ist belegt
                    else
                        v_Testwert = 1; // nur Vertreter 1 hat einen Wert
                }
                else
                {
                    if (!ZDTArtikelPos.IsDBNull("VertreterID2"))
                        v_Testwert = 3; // nur Vertreter 2 hat einen Wert
                }

                List<int> vertreters = new List<int>();
                int vertreterID1 = 0;
                int vertreterID2 = 0;
                switch (v_Testwert)
                {
                    case 0:
                        // Es liegt kein Direktvertreter vor
                        Vertreter_zugeordnet = false;
                        break;
                    case 1:
                        vertreterID1 = ZDTArtikelPos.GetNullsafeInt("VertreterID1", 0);
                        vertreters.Add(vertreterID1);
                        Vertreter_zugeordnet = true;
                        break;
                    case 2:
                        vertreterID1 = ZDTArtikelPos.GetNullsafeInt("VertreterID1", 0);
                        vertreterID2 = ZDTArtikelPos.GetNullsafeInt("VertreterID2", 0);
                        vertreters.Add(vertreterID1);
                        vertreters.Add(vertreterID2);
                        Vertreter_zugeordnet = true;
                        break;
                    case 3:
                        vertreterID2 = ZDTArtikelPos.GetNullsafeInt("VertreterID2", 0);
                        vertreters.Add(vertreterID2);
                        Vertreter_zugeordnet = true;
                        break;
                }
                // Counts only the records actually saved. A skipped position type or a
                // representative outside his validity period does not advance it, and that affects
                // the share choice below.
                int vertreterNummer = 0;
                foreach (int vertreterID in vertreters)
                {
                    // An order position is rebooked as an article, and the change is also written
                    // into the row's ePositionsTyp column. After the first representative, Art is
                    // already Artikel for the rest of the loop.
                    if (Art == PositionsTyp.Auftrag)
                    {
                        Art = PositionsTyp.Artikel;
                        ZDTArtikelPos["ePositionsTyp"] = (int)Art;
                    }
                    else if (Art != PositionsTyp.Artikel && Art != PositionsTyp.Stückliste)
                    {
                        // Only article and bill-of-materials positions get direct records. Any
                        // other type produces nothing for any representative.
                        continue;
                    }
                    Vertreter current_vertreter = GetVertreter(vertreterID);
                    // The outgoing date decides validity. A representative outside his period gets
                    // no record.
                    if (current_vertreter.PositionGültigFürVertreter(ZDRBeleg.GetZephirDate("dateAusgang")))
                    {
                        Beleg_aus_DB belegDb;

                        int v_ID_Beleg = ZDTArtikelPos.GetInt32("BelegID");
                        int v_ID_ArtikelPos = ZDTArtikelPos.GetInt32("EinkaufArtikelPositionenID");
                        int v_ID_Bestellung = ZDTArtikelPos.GetInt32("BestellungID");
                        int v_ID_BestPos = ZDTArtikelPos.GetInt32("BestellungArtikelPositionenID");
                        // The position and order IDs are all read, though MargenbasisAusgeben uses
                        // only those that fit the representative's margin basis.
                        belegDb = MargenbasisAusgeben(current_vertreter.Margenbasis, v_ID_Beleg, v_ID_ArtikelPos, v_ID_Bestellung, v_ID_BestPos);
                        WaWi.Belege.Interfaces.IArtikelPosition artikelPosition = null;
                        // For position-based margins the margin of the loaded position is used;
                        // for whole-document margins, that of the loaded document. A basis outside
                        // the four handled ones yields a null document, and the resulting
                        // exception surfaces as the generic direct-assignment error.
                        if (current_vertreter.Margenbasis == Margenbasis.Auftragsposition || current_vertreter.Margenbasis == Margenbasis.Rechnungsposition)
                        {
                            artikelPosition = belegDb.BelegPosition;
                        }
                        decimal marge = artikelPosition == null ? belegDb.Marge : artikelPosition.Marge;
                        VertreterBelege vBeleg = new VertreterBelege(current_vertreter);
                        vBeleg.Belegnummer = ZDRBeleg.GetNullsafeInt("Belegnummer", 0);
                        vBeleg.Kundennummer = ZDRBeleg.GetNullsafeInt("kundennummer", 0);
                        vBeleg.Kundenname = ZDRBeleg.GetNullsafeString("kundenname");
                        vBeleg.Positionsnummer = ZDTArtikelPos.GetNullsafeInt("Belegposition", 0);
                        vBeleg.UrsprBelegID = ZDRBeleg.GetNullsafeInt("BelegID", 0);
                        vBeleg.Umsatz = ZDTArtikelPos.GetDecimal("fpGesamtpreis");
                        vBeleg.Rohgewinn = ZDTArtikelPos.GetDecimal("fpRohertrag");
                        vBeleg.Marge = marge;

                        switch (Art)
                        {
                            case PositionsTyp.Artikel:
                                vBeleg.PositionTyp = PositionTyp.Artikel;
                                //Prüfen auf Lose Artikelpositionen (bei diesen gibt es keine ArtikelID)
                                if (ZDTArtikelPos.GetNullsafeInt("ArtikelID", 0) == 0)
                                {
                                    vBeleg.Objekt = ZDTArtikelPos.GetString("aBez1");
                                    vBeleg.VertreterKonditionID = 0;
                                }
                                else
                                {
                                    vBeleg.Objekt = ZDTArtikelPos.GetString("aArtikelnummer");
                                    // Loads this representative's article and product-group
                                    // conditions. The loop below removes every row that does not
                                    // cover this article number.
                                    v_Kunden_Cursor_ArtikelkGruppe = new ZephirDataTable(dbConn, "select vertreterKonditionID, ObjektvonID, aObjektVon, aObjektBis, eVerknuepfung from Vertreterkonditionen where vertreterID = " + vertreterID + " and (eArt = " + KonditionenTyp.Artikel.ID + " or  eArt = " + KonditionenTyp.Warengruppe.ID + ")");
                                    while (!(v_Kunden_Cursor_ArtikelkGruppe.EOF))
                                    {
                                        // Beziehung ist eine Warengruppenbeziehung ausgewählt, prüfen ob die Artikelnummer in dieser Warengruppe ist
                                        if ((v_Kunden_Cursor_ArtikelkGruppe.GetNullsafeInt("ObjektvonID", 0) != 0 && phm.Artikel_in_Warengruppe(v_Kunden_Cursor_ArtikelkGruppe.GetInt32("ObjektvonID"), ZDTArtikelPos.GetString("aArtikelnummer")))
                                            || phm.Artikel_in_Artikelbereich(v_Kunden_Cursor_ArtikelkGruppe.GetString("aObjektVon"), v_Kunden_Cursor_ArtikelkGruppe.GetString("aObjektBis"), ZDTArtikelPos.GetString("aArtikelnummer")))
                                        {
                                            v_Kunden_Cursor_ArtikelkGruppe.Next();
                                            continue;
                                        }
                                        else // Artikelnummer ist nicht in der Warengruppe --> aus dem Cursor löschen
                                            v_Kunden_Cursor_ArtikelkGruppe.CurrentDataRow.Delete();
                                    }
                                    // The first remaining condition is taken. With no matching
                                    // condition the record is saved with condition ID 0.
                                    if (v_Kunden_Cursor_ArtikelkGruppe.RowCount > 0)
                                    {
                                        v_Kunden_Cursor_ArtikelkGruppe.First();
                                        vBeleg.VertreterKonditionID = v_Kunden_Cursor_ArtikelkGruppe.GetNullsafeInt("VertreterKonditionID", 0);
                                    }
                                    else
                                        vBeleg.VertreterKonditionID = 0;
                                }
                                vBeleg.FremdID = ZDTArtikelPos.GetNullsafeInt("ArtikelID", 0);
                                break;

                            case PositionsTyp.Stückliste:
                                vBeleg.PositionTyp = PositionTyp.Stückliste;
                                vBeleg.Objekt = ZDTArtikelPos.GetString("aArtikelnummer");
                                vBeleg.FremdID = ZDTArtikelPos.GetNullsafeInt("ArtikelID", 0);
                                // For bills of materials a condition matches only when its
                                // ObjektvonID equals the position's article ID and both are
                                // non-zero. Ranges and product groups play no part here.
                                v_Kunden_Cursor_ArtikelkGruppe = new ZephirDataTable(dbConn, "select vertreterKonditionID, ObjektvonID, aObjektVon, aObjektBis, eVerknuepfung from Vertreterkonditionen where vertreterID = " + vertreterID + " and eArt = " + KonditionenTyp.Stückliste.ID);
                                while (!(v_Kunden_Cursor_ArtikelkGruppe.EOF))
                                {
                                    // Beziehung ist eine Stuecklistenbeziehung ausgewählt, prüfen ob die Artikelnummer in dieser Stückliste ist
                                    if (v_Kunden_Cursor_ArtikelkGruppe.GetNullsafeInt("ObjektvonID", 0) != 0 && ZDTArtikelPos.GetNullsafeInt("ArtikelID", 0) != 0 && ZDTArtikelPos.GetNullsafeInt("ArtikelID", 0) == v_Kunden_Cursor_ArtikelkGruppe.GetNullsafeInt("ObjektvonID", 0))
                                    {
                                        v_Kunden_Cursor_ArtikelkGruppe.Next();
                                        continue;
                                    }
                                    else // Artikelnummer ist nicht in der Stückliste --> aus dem Cursor löschen
                                        v_Kunden_Cursor_ArtikelkGruppe.CurrentDataRow.Delete();
                                }
                                if (v_Kunden_Cursor_ArtikelkGruppe.RowCount > 0)
                                {
                                    v_Kunden_Cursor_ArtikelkGruppe.First();
                                    vBeleg.VertreterKonditionID = v_Kunden_Cursor_ArtikelkGruppe.GetNullsafeInt("VertreterKonditionID", 0);
                                }
                                else
                                    vBeleg.VertreterKonditionID = 0;
                                break;

                            default:
                                vBeleg.Delete();
                                continue;
                        }
                        // Direct records take their booking date from the outgoing date and their
                        // payment date from the last payment, the same fields the condition-based
                        // records use.
                        vBeleg.Datebuchung = ZDRBeleg.GetZephirDate("dateAusgang");
                        vBeleg.Zahlungsdatum = ZDRBeleg.GetZephirDate("dateLetzteZahlung");
                        vBeleg.Herkunft = ZuweisungsHerkunft.Direkt;
                        // The first saved record belongs to the first representative only when
                        // that is the filled first-column ID. In that case it gets 100 minus the
                        // second representative's percentage; otherwise it gets the second
                        // representative's percentage. For example, with ProzentFuerVertreter2 =
                        // 30 and both columns filled, the records get 70 and 30. With only the
                        // second column filled, one record gets 30.
                        if (vertreterNummer == 0)
                        {
                            if (vertreterID == vertreterID1 && DatensatzToolkit.IsValidID(vertreterID1))
                            {
                                vBeleg.Anteil = 100 - ZDTArtikelPos.GetSByte("ProzentFuerVertreter2");
                            }
                            else
                                vBeleg.Anteil = ZDTArtikelPos.GetSByte("ProzentFuerVertreter2");
                        }
                        // The second saved record always takes the second representative's
                        // percentage.
                        if (vertreterNummer == 1)
                        {
                            vBeleg.Anteil = ZDTArtikelPos.GetSByte("ProzentFuerVertreter2");
                        }

                        vBeleg.Save();
                        // Added to the cached object's list, so the list gathers every record
                        // saved for that representative during this instance's life.
                        current_vertreter.Vertreterbelege.Add(vBeleg);
                        vertreterNummer++;
                    }


                }
            }
            catch (Exception)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler bei der Direktzuweisung aufgetreten!"));
            }
            return;
        }

        #endregion Direktzuweisung

        #region Kundenzuweisung

        /// <summary>
        /// Builds each representative object only once per instance, from User.Current rather than
        /// the user given to the constructor. Later lookups return the same object, including any
        /// records already added to it.
        /// </summary>
        private Vertreter GetVertreter(int VertreterID)
        {
            if (vertreterObjektCache.ContainsKey(VertreterID))
            {
                return vertreterObjektCache[VertreterID];
            }
            else
            {
                Vertreter vertreter = new Vertreter(User.Current, VertreterID);
                vertreterObjektCache[VertreterID] = vertreter;
                return vertreter;
            }


        }

        /// <summary>
        ///		Subroutine Kunde_Vertreter_zuordnen
        /// </summary>
        public void Kunde_Vertreter_zuordnen(ZephirDataTable ZDTVertreter, ZephirDataRow Beleg)
        {
            // Writes one document-level record per matched representative, with position number 0
            // and the customer as the object. Every record uses the whole document's margin,
            // whatever the representative's margin basis. Any failure becomes a generic translated
            // ApplicationException.
            try
            {
                // Kundendaten holen (da bauen wir uns selber eine Schnittstelle, leider bauen unter windows die Kunden keine Such objekte für den Vertreter.
                Kunde ZDRDaten = new Kunde(Beleg.GetNullsafeInt("GeschaeftspartnerID", 0));
                // Prozente festlegen
                this.anteil = new Anteil[ZDTVertreter.RowCount];
                // Position number 0 appears in the dialog title for a customer-level split. A
                // cancel here is noticed only in Belege_zuordnen's position loop, after its first
                // position.
                Anteil_festlegen(ref this.anteil, ZDTVertreter, Beleg.GetNullsafeInt("Belegnummer", 0), 0);
                int v_ID_Beleg = Beleg.GetInt32("BelegID");
                Beleg_aus_DB v_Beleg = new Beleg_aus_DB(v_ID_Beleg, true, 0); // Nur wegen Marge notwendig
                // Und jetzt eintragen
                foreach (Anteil nextAnteil in this.anteil)
                {


                    Vertreter current_vertreter = GetVertreter(nextAnteil.vertreterID);

                    VertreterBelege vBeleg = new VertreterBelege(current_vertreter);
                    // Each of the four link types maps to its own origin value. A link type
                    // outside these four leaves Herkunft at whatever VertreterBelege sets by
                    // default.
                    if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenNachrang;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nicht)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenNicht;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Und)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenUnd;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenVorrang;
                    }
                    vBeleg.Belegnummer = Beleg.GetNullsafeInt("Belegnummer", 0);
                    vBeleg.Kundennummer = Beleg.GetNullsafeInt("kundennummer", 0);
                    vBeleg.Kundenname = Beleg.GetNullsafeString("kundenname");
                    vBeleg.UrsprBelegID = v_ID_Beleg;
                    vBeleg.Positionsnummer = 0; // ausserhalb der Zählung
                    // Document-level totals (fpGesamtwert, fpRohgewinn) are used here, while the
                    // position methods take fpGesamtpreis and fpRohertrag from the position row.
                    vBeleg.Umsatz = Beleg.GetDecimal("fpGesamtwert");
                    vBeleg.Rohgewinn = Beleg.GetDecimal("fpRohgewinn");
                    vBeleg.Marge = v_Beleg.Marge;
                    vBeleg.PositionTyp = PositionTyp.Kunde;
                    vBeleg.Objekt = ZDRDaten.Nummer.ToString();
                    vBeleg.FremdID = ZDRDaten.ID;
                    vBeleg.VertreterKonditionID = nextAnteil.VertreterKonditionID;
                    vBeleg.Datebuchung = Beleg.GetZephirDate("dateAusgang");
                    vBeleg.Zahlungsdatum = Beleg.GetZephirDate("dateLetzteZahlung");
                    vBeleg.Anteil = nextAnteil.anteil;

                    vBeleg.Save();
                    current_vertreter.Vertreterbelege.Add(vBeleg);
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler bei der Kundenzuweisung aufgetreten!"));
            }
        }
        #endregion Kundenzuweisung

        /// <summary>
        /// Picks which document the margin is read from. For invoice bases it uses the invoice ID,
        /// and for order bases the order ID. The per-position variants also pass the position ID,
        /// and the whole-document variants pass 0. Any other basis value returns null.
        /// </summary>
        private Beleg_aus_DB MargenbasisAusgeben(Margenbasis Basis, int RechnungsID, int RechnungsPositionID, int AuftragsID, int AuftragspositionenID)
        {
            Beleg_aus_DB belegAusDb = null;
            if (Basis == Margenbasis.Rechnungsposition)
            {
                belegAusDb = new Beleg_aus_DB(RechnungsID, true, RechnungsPositionID);
            }
            else if (Basis == Margenbasis.Rechnung)
            {
                belegAusDb = new Beleg_aus_DB(RechnungsID, true, 0);
            }
            else if (Basis == Margenbasis.Auftrag)
            {
                belegAusDb = new Beleg_aus_DB(AuftragsID, true, 0);
            }
            else if (Basis == Margenbasis.Auftragsposition)
            {
                belegAusDb = new Beleg_aus_DB(AuftragsID, true, AuftragspositionenID);
            }
            return belegAusDb;
        }

        #region Artikelzuweisung

        /// <summary>
        ///	Subroutine Position_Vertreter_zuordnen
        /// </summary>
        public void Position_Vertreter_zuordnen(ZephirDataTable ZDTVertreter, ZephirDataRow Positioneink, ZephirDataRow Positionbeleg, PositionTyp PositionTyp, string Objekt, int ObjektID)
        {
            // Objeknummer enthaelt bei einer Kostenstelle/Projekt/Artikel/Stueckliste die jeweilige Nummer
            // ObjektID enthaelt bei einer Kostenstelle/Projekt/Artikel/Stueckliste die jeweilige ID
            try
            {
                //Vertreter entfernen wenn der Zuweisungszeitraum nicht passt
                ZDTVertreter.First();
                // Removes from the passed table every representative whose validity period does
                // not cover the outgoing date. Validity is checked through the cached objects. The
                // cursor is advanced only for rows that are kept.
                while (!(ZDTVertreter.EOF))
                {
                    if (!GetVertreter(ZDTVertreter.GetInt32("vertreterID")).PositionGültigFürVertreter(Positionbeleg.GetZephirDate("dateAusgang")))
                    {
                        ZDTVertreter.DeleteRow();
                    }
                    else
                        ZDTVertreter.Next();

                }

                // Prozente festlegen - dies wird gebraucht, da es die Zuweisung von Vertretern in der IFIS-Liste nicht mehr gibt
                this.anteil = new Anteil[ZDTVertreter.RowCount];
                // The array is sized after the filtering, so only valid representatives share the
                // percentage. For example, three matches with one outside his period give two
                // shares of 50 under the default total.
                Anteil_festlegen(ref this.anteil, ZDTVertreter, Positionbeleg.GetNullsafeInt("Belegnummer", 0), Positioneink.GetNullsafeInt("Belegposition", 0));

                // Anhand der Vertreteranzahl die Schleife starten und bei jedem Vertreter die nötigen werte eintragen
                foreach (Anteil nextAnteil in this.anteil)
                {
                    // Each representative is looked up in turn, so each record can use that
                    // representative's own margin basis.
                    Vertreter current_vertreter = GetVertreter(nextAnteil.vertreterID);

                    int v_ID_Beleg = Positioneink.GetInt32("BelegID");
                    int v_ID_ArtikelPos = Positioneink.GetInt32("EinkaufArtikelPositionenID");
                    int v_ID_Bestellung = Positioneink.GetInt32("BestellungID");
                    int v_ID_BestPos = Positioneink.GetInt32("BestellungArtikelPositionenID");
                    // The margin document is loaded again for every representative, because
                    // representatives on the same position may use different margin bases.
                    Beleg_aus_DB belegDb = MargenbasisAusgeben(current_vertreter.Margenbasis, v_ID_Beleg, v_ID_ArtikelPos, v_ID_Bestellung, v_ID_BestPos);
                    WaWi.Belege.Interfaces.IArtikelPosition artikelPosition = null;
                    // Gewinnspanne aus der Basis holen
                    if (current_vertreter.Margenbasis == Margenbasis.Auftragsposition || current_vertreter.Margenbasis == Margenbasis.Rechnungsposition)
                    {
                        artikelPosition = belegDb.BelegPosition;
                    }
                    decimal marge = artikelPosition == null ? belegDb.Marge : artikelPosition.Marge;
                    // Vertreter eintragen
                    VertreterBelege vBeleg = new VertreterBelege(current_vertreter);
                    if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nachrang)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenNachrang;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Nicht)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenNicht;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Und)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenUnd;
                    }
                    else if (nextAnteil.VerknüpfungsTyp == KonditionenVerknüpfungsTyp.Vorrang)
                    {
                        vBeleg.Herkunft = ZuweisungsHerkunft.KonditionenVorrang;
                    }
                    vBeleg.Belegnummer = Positionbeleg.GetNullsafeInt("Belegnummer", 0);
                    vBeleg.Kundennummer = Positionbeleg.GetNullsafeInt("kundennummer", 0);
                    vBeleg.Kundenname = Positionbeleg.GetNullsafeString("kundenname");
                    vBeleg.Positionsnummer = Positioneink.GetNullsafeInt("Belegposition", 0);
                    vBeleg.UrsprBelegID = Positionbeleg.GetNullsafeInt("BelegID", 0);
                    vBeleg.Umsatz = Positioneink.GetDecimal("fpGesamtpreis");
                    vBeleg.Rohgewinn = Positioneink.GetDecimal("fpRohertrag");
                    vBeleg.Marge = marge;
                    // The kind of position and the object number/ID come from the caller: article
                    // number, bill-of-materials number, cost centre or project.
                    vBeleg.PositionTyp = PositionTyp;
                    vBeleg.Objekt = Objekt;
                    vBeleg.FremdID = ObjektID;
                    vBeleg.Datebuchung = Positionbeleg.GetZephirDate("dateAusgang");
                    vBeleg.Zahlungsdatum = Positionbeleg.GetZephirDate("dateLetzteZahlung");
                    vBeleg.VertreterKonditionID = nextAnteil.VertreterKonditionID;
                    // The share is the value Anteil_festlegen left in the array, either computed
                    // or changed through the dialog.
                    vBeleg.Anteil = nextAnteil.anteil;

                    vBeleg.Save();
                    current_vertreter.Vertreterbelege.Add(vBeleg);
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler bei der Artikelzuweisung aufgetreten!"));
            }
        }

        #endregion Artikelzuweisung

    }
}
