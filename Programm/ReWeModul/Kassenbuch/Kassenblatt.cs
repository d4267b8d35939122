/*
 * Manages one cash sheet: a row in the kassenblatt table that belongs to a cash book and a booking
 * period and carries the opening balance, the income and expense totals and the closing balance.
 * The first constructor checks how many sheets are still open for the cash book, picks the current
 * or the following period, and inserts the row at once. The ID constructor loads an existing row.
 * Changes go through the DataRowLocker in rowVersionInfo: QueryEditmode takes the lock and reloads
 * the row, and LeaveEditmode releases it. The two posting methods turn a sales document into an
 * invoice or return, post the payment to the ledger through a Standardbuchung and its open items,
 * and in the cash case also write a Kassenbeleg and update the balances. Closing, posting and
 * reopening switch the bAbgeschlossen and bVerbucht flags and write them straight to the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis.Dms;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using FiBuModul.Zahlungsbedingungen;
using ReWeModul.Buchung.Data;
using ReWeModul.Sitzung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;

namespace ReWeModul.Kassenbuch {
    public class Kassenblatt : ILockableDatensatz {
        #region Attributes

        /// <summary>
        /// Balance carried over from the cash book when the sheet is created. Every running balance
        /// in BeständeAktualisieren and BeständePrüfen is computed from it.
        /// </summary>
        private decimal anfangsbestand;
        private decimal ausgabenBetrag;
        private bool abgeschlossen;
        private string bezeichnung;
        private BuchungPeriode buchPeriode;
        private BelegController belegController;
        private DbConnection dbConn;
        private bool deleted;
        private decimal einnahmenBetrag;
        /// <summary>
        /// Closing balance. BelegInKasseBuchen adjusts it step by step, and Ausrechnen_Kassenblatt
        /// recomputes it from the database totals.
        /// </summary>
        private decimal endbestand;
        /// <summary>
        /// ID of the user who opened the sheet. GeoeffnetBearbeiter turns it into a User object and
        /// returns null when it is not a valid ID.
        /// </summary>
        private int geoeffnetBearbeiterID;
        /// <summary>
        /// True from construction until the first Save, Abschließen or Verbuchen. Discard uses it
        /// to decide whether to delete the row that was already inserted.
        /// </summary>
        private bool isNew;
        private List<Kassenbeleg> kassenbelege;
        private int kassenblattID;
        private Kassenbuch kassenbuch;
        /// <summary>
        /// Filled only by Load. The Kassenbuch property uses it to load the cash book lazily when
        /// no instance was passed in.
        /// </summary>
        private int kassenbuchID;
        private string kommentar;
        private int kontoID;
        /// <summary>
        /// Display account number. It is the translated "S" prefix followed by the ledger account
        /// number, and it is set together with kontoID by the Sachkonto property.
        /// </summary>
        private string kontoNr;
        /// <summary>
        /// Running number of the sheet. The Nummer property converts it to and from int, and Delete
        /// shifts the numbers of later sheets.
        /// </summary>
        private LaufendeNummer nummer;
        private bool modified;
        /// <summary>
        /// Row lock for this sheet's kassenblatt row. It is created after the row exists, because
        /// it needs kassenblattID.
        /// </summary>
        public DataRowLocker rowVersionInfo;
        private ReWeModul.Sitzung.Sitzung sitzung;
        private Token token;
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private bool verbucht;
        private DatabaseLibrary.ZephirDate dateEroeffnet;
        private DatabaseLibrary.ZephirDate dateVerbucht;
        /// <summary>
        /// Kept in step with buchPeriode by the BuchPeriode setter. Whenever it is a valid ID, the
        /// getter builds a fresh BuchungPeriode from it.
        /// </summary>
        private int periodeID;
        private IKontoInterface sachkonto;
        private int verbuchtBearbeiterID;

        #endregion

        #region Constructors

        #region (Kassenblatt, Kassenbuch)
        /// <summary>
        /// Neuer Datensatz wird angelegt (vom Typ Kassenblatt) mit der KassenbuchID, aktuellem Datum und Bearbeiter (eingeloggter)
        /// </summary>
        /// <param name="User"></param>
        /// <param name="Kassenbuch"></param>
        public Kassenblatt(User User, Kassenbuch Kassenbuch) {
            // Refuses to create a sheet while the cash book still has any sheet with bVerbucht=0,
            // as counted by AnzahlKassenblätter.
            if (AnzahlKassenblätter(Kassenbuch.ID) != 0) {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Für das Kassenbuch existiert bereits ein offenes (nicht verbuchtes) Kassenblatt.\nPro Kassenbuch ist nur 1 offenes Kassenblatt zulässig."));
            }
            // Looks up the cash book's sheet for the current period and for the following period.
            // A result of 0 means that period has no sheet yet.
            int AktKasBlattID = Kassenbuch.GetKassenblattID(BuchungPeriode.GetAktBuchungsPeriode().ID);
            var FolgeKasBlattID = Kassenbuch.GetKassenblattID(BuchungPeriode.GetFolgeBuchungsPeriode().ID);
            // Picks the period: when both periods have a sheet it throws, when only one has a
            // sheet it takes the other, and when neither has one it takes the current period. The
            // two middle cases also post a note to the status bar.
            if (AktKasBlattID != 0 && FolgeKasBlattID != 0) {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Für die aktuelle Periode sowie die Folgeperiode existiert jeweils schon ein offenes Kassenblatt.\r\nPro Kassenbuch sind nur 2 offene Kassenblätter zulässig."));
            } else if (AktKasBlattID != 0 && FolgeKasBlattID == 0) {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Für die aktuelle Periode existiert bereits ein Kassenblatt. Ein neues Kassenblatt lässt sich nur für die Folgeperiode anlegen."), Sprachtools.Translate("Existierende Kassenblätter"), null, null, null, MessageOutput.Statusbar);
                BuchPeriode = BuchungPeriode.GetFolgeBuchungsPeriode();
            } else if (AktKasBlattID == 0 && FolgeKasBlattID != 0) {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Für die Folgeperiode existiert bereits ein Kassenblatt. Ein neues Kassenblatt lässt sich nur für die aktuelle Periode anlegen."), Sprachtools.Translate("Existierende Kassenblätter"), null, null, null, MessageOutput.Statusbar);
                BuchPeriode = BuchungPeriode.GetAktBuchungsPeriode();
            } else {
                BuchPeriode = BuchungPeriode.GetAktBuchungsPeriode();
            }
            // The setters below fill the fields that the insert reads next, so they have to run
            // before InsertValues_ID.
            this.user                    = User;
            this.isNew                   = true;
            this.dbConn                  = user.Datenbankverbindung;
            this.geoeffnetBearbeiterID   = user.UserID;
            this.verbuchtBearbeiterID    = 0;
            // The opening date comes from the database server clock, through dbConn.GetDateTime,
            // not from the local machine.
            this.dateEroeffnet           = new DatabaseLibrary.ZephirDate(dbConn.GetDateTime());
            this.dateVerbucht            = null;
            this.kassenbuch              = Kassenbuch;
            // Assigning through the property also sets kontoID and kontoNr. The insert writes both
            // of them.
            this.Sachkonto               = kassenbuch.Sachkonto;
            // The new sheet starts at the cash book's current closing balance, and its closing
            // balance equals that opening balance until entries arrive.
            this.anfangsbestand          = kassenbuch.Endbestand;
            this.endbestand              = anfangsbestand;
            this.abgeschlossen           = false;
            this.verbucht                = false;
            // Running number built over the Nummer column of the kassenblatt table, with the
            // condition " 1=1". The insert writes its value through the Nummer property.
            this.nummer                  = new LaufendeNummer(dbConn, false, "kassenblatt", "Nummer", " 1=1", false);
            // The row is written as soon as the object is built, so a new sheet already has a
            // KassenblattID. Discard removes this row again if the sheet is dropped. The income
            // and expense totals are still 0 here, and a null name or comment is stored as "".
            kassenblattID                = dbConn.InsertValues_ID("kassenblatt",
                                                                       new Parameter("GeoeffnetBearbeiterID", GeoeffnetBearbeiter.UserID),
                                                                       new Parameter("dateEroeffnet", dateEroeffnet),
                                                                       new Parameter("bVerbucht", verbucht),
                                                                       new Parameter("KassenbuchID", kassenbuch.ID),
                                                                       new Parameter("PeriodeID", periodeID),
                                                                       new Parameter("fpEinnahme_Betrag", einnahmenBetrag),
                                                                       new Parameter("fpAusgabe_Betrag", ausgabenBetrag),
                                                                       new Parameter("fpAnfangsbestand", anfangsbestand),
                                                                       new Parameter("fpEndbestand", endbestand),
                                                                       new Parameter("aBezeichnung", bezeichnung ?? ""),
                                                                       new Parameter("aKommentar", kommentar ?? ""),
                                                                       new Parameter("KontoID", kontoID),
                                                                       new Parameter("aKontoNr", kontoNr),
                                                                       new Parameter("Nummer", Nummer));
            // The lock, the document controller and the token are created only after kassenblattID
            // is known.
            rowVersionInfo = CreateDataRowLocker();
            belegController = BelegController.CreateBelegControllerWeak();
            token           = new Token();
        }
        #endregion

        #region (Kassenblatt, ID)
        /// <summary>
        /// Datensatz wird aus der Datenbank geladen
        /// </summary>
        /// <param name="User"></param>
        /// <param name="ID"></param>
        public Kassenblatt(User User, int ID) {
            this.user      = User;
            this.dbConn    = user.Datenbankverbindung;

            // The ID must be set before Load, because Load selects the row by kassenblattID and
            // throws ZephirRecordNotFoundException when no row matches.
            kassenblattID = ID;
            Load();
            rowVersionInfo = CreateDataRowLocker();
            belegController = BelegController.CreateBelegControllerWeak();
            token = new Token();
        }
        #endregion

        #endregion

        #region Properties

        #region Public

        public BuchungPeriode BuchPeriode {
            get {
                // Whenever periodeID is a valid ID, each read builds a new BuchungPeriode from the
                // database, using User.Current rather than this sheet's user.
                if (DatensatzToolkit.IsValidID(periodeID)) {
                    buchPeriode = new BuchungPeriode(User.Current, periodeID);
                }
                return buchPeriode;
            }
            set {
                buchPeriode = value;
                // Setting null resets periodeID to 0, and later reads then return the cached null.
                periodeID = (buchPeriode != null) ? buchPeriode.ID : 0;
            }
        }

        public Kassenbuch Kassenbuch {
            get {
                if (null == kassenbuch && DatensatzToolkit.IsValidID(kassenbuchID)) {
                    kassenbuch = new Kassenbuch(user, kassenbuchID);
                }
                return kassenbuch;
            }
        }

        public User GeoeffnetBearbeiter {
            get {
                if (!DatensatzToolkit.IsValidID(geoeffnetBearbeiterID)) {
                    return null;
                }
                return new User(geoeffnetBearbeiterID);
            }
        }

        public IKontoInterface Sachkonto {
            get {
                // Loads the ledger account lazily from kontoID the first time it is read, and
                // derives kontoNr from it.
                if (null == sachkonto && DatensatzToolkit.IsValidID(kontoID)) {
                    sachkonto = new SachKonto(kontoID);
                    kontoNr = Sprachtools.TranslateDom(Domain.Fibu, "S") + sachkonto.KontoNr;
                }
                return sachkonto;
            }
            set {
                sachkonto = value;
                // Clearing the account resets kontoID to 0 and kontoNr to an empty string.
                if (null == sachkonto) {
                    kontoID = 0;
                    kontoNr = "";
                    return;
                }
                kontoID = sachkonto.ID;
                kontoNr = Sprachtools.TranslateDom(Domain.Fibu, "S") + sachkonto.KontoNr;
            }
        }

        public ReWeModul.Sitzung.Sitzung Sitzung {
            get { return sitzung; }
            set { sitzung = value; }
        }

        public User VerbuchtBearbeiter {
            get {
                if (!DatensatzToolkit.IsValidID(verbuchtBearbeiterID)) {
                    return null;
                }
                return new User(verbuchtBearbeiterID);
            }
        }

        public ZephirDate DateEroeffnet { get { return dateEroeffnet; } }

        public ZephirDate DateVerbucht { get { return dateVerbucht; } }

        public bool Abgeschlossen {
            get { return this.abgeschlossen; }
            set { this.abgeschlossen = value; }
        }

        public bool Deleted { get { return deleted; } }

        /// <summary>
        /// Reports whether this object currently holds the row lock.
        /// </summary>
        public bool Editiermodus { get { return rowVersionInfo.Editiermodus; } }

        public bool EinträgeVerbucht {
            // True when no entry of this sheet is unposted. A sheet with no entries at all also
            // counts as fully posted, because the count is then 0.
            get { return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg WHERE bVerbucht=0 AND KassenblattID=" + kassenblattID)) == 0; }
        }

        public bool IsNew { get { return this.isNew; } }

        public bool Modified { get { return this.modified; } }

        public bool SitzungenAbgeschlossen {
            get {
                // Counts bookings that come from this sheet's entries, have a session and still
                // have eStapelKennzeichen 0. The property is true when there are none;
                // Kassenblattsitzung_abschließen sets that flag to 1 on these bookings.
                return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM sitzung s JOIN buchung b ON s.SitzungID=b.SitzungID JOIN kassenbeleg k ON b.KassenbelegID=k.KassenbelegID   WHERE b.eStapelKennzeichen=" + 0 + " AND k.KassenblattID=" + kassenblattID)) == 0;
            }
        }

        public bool Verbucht {
            get { return verbucht; }
            set {
                verbucht = value;
                // Clearing the flag also clears the posting date.
                if (!value) {
                    dateVerbucht = null;
                    return;
                }
                // Setting the flag keeps an existing posting date and stamps the database server
                // time only when none is set yet.
                if (dateVerbucht == null) {
                    dateVerbucht = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDateTime());
                }
            }
        }

        public bool VerbuchteEinträge {
            // True as soon as at least one entry of this sheet is marked as posted. Delete refuses
            // in that case.
            get { return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg WHERE bVerbucht=1 AND KassenblattID=" + ID)) > 0; }
        }

        public decimal Anfangsbestand {
            get { return this.anfangsbestand; }
            set { this.anfangsbestand = value; }
        }

        public decimal AusgabenBetrag { get { return this.ausgabenBetrag; } }

        public decimal EinnahmenBetrag { get { return einnahmenBetrag; } }

        public decimal Endbestand {
            get { return this.endbestand; }
            set { this.endbestand = value; }
        }

        public int ID { get { return kassenblattID; } }

        public int Nummer {
            get { return Convert.ToInt32(nummer.Nummer); }
            set { nummer.Nummer = value.ToString(); }
        }

        public int PeriodeID {
            get { return periodeID; }
            set { periodeID = value; }
        }

        public int VerbuchtBearbeiterID {
            get { return verbuchtBearbeiterID; }
            set { verbuchtBearbeiterID = value; }
        }

        public string AnfangsbestandSoll {
            get {
                // Takes the closing balance of the sheet with the next lower KassenblattID in the
                // same cash book. Example: if that sheet closed at 150.00 and this sheet opened at
                // 120.00, the warning text with both values is returned.
                object soll = dbConn.getScalar("SELECT fpEndbestand FROM kassenblatt WHERE KassenblattID<" + kassenblattID + " AND KassenbuchID=" + kassenbuchID + " ORDER BY KassenblattID DESC LIMIT 1");
                // When there is no earlier sheet, getScalar yields null and the check is skipped,
                // so an empty string means "no mismatch found".
                if (soll != null && Convert.ToDecimal(soll) != anfangsbestand) {
                    return Sprachtools.Translate("Der Anfangsbestand ({0}) stimmt nicht mit dem Endbestand des vorherigen Kassenblattes ({1}) überein!\n", anfangsbestand, Convert.ToDecimal(soll));
                }
                return "";
            }
        }

        public string Bezeichnung {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public string Kommentar {
            get { return this.kommentar; }
            set { this.kommentar = value; }
        }

        public string Status {
            get {
                // Maps the two flags to four states: posted and closed, posted only, closed only,
                // or open.
                if (verbucht) {
                    if (!abgeschlossen) {
                        return Sprachtools.Translate("Gebucht");
                    } else {
                        return Sprachtools.Translate("Abgeschlossen und gebucht");
                    }
                } else {
                    if (!abgeschlossen) {
                        return Sprachtools.Translate("Offen");
                    } else {
                        return Sprachtools.Translate("Abgeschlossen");
                    }
                }
            }
        }

        #endregion

        #endregion
        #region Methods

        #region Public

        public void Abschließen() {
            // Marks the sheet as closed but leaves bVerbucht unchanged. It still records the
            // current user and the server time in the posted-by fields.
            this.abgeschlossen = true;
            verbuchtBearbeiterID = user.UserID;
            this.dateVerbucht = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDateTime());
            // Only bAbgeschlossen, VerbuchtBearbeiterID and dateVerbucht are written. The other
            // fields of the row keep their database values.
            user.Datenbankverbindung.UpdateValues("kassenblatt", "KassenblattID=" + ID, new Parameter("bAbgeschlossen", abgeschlossen),
                                                  new Parameter("VerbuchtBearbeiterID", user.UserID),
                                                  new Parameter("dateVerbucht", dateVerbucht));
            // Tells the row lock that the row was changed. This method does not take or release
            // the edit mode itself.
            rowVersionInfo.Modify();
            modified = false;
            isNew = false;
        }

        /// <summary>
        /// Errechnung des Enstandes im Kassenblatt
        /// </summary>
        /// <returns>
        /// Returniert den Endbestand im Kassenblatt
        /// </returns>
        public decimal Ausrechnen_Kassenblatt() {
            try {
                // Sums income and expenses over all entries of this sheet. The inner join means a
                // sheet without entries returns no row at all.
                String all = "SELECT SUM(e.fpEinnahmen) AS Einnahmen,SUM(e.fpAusgaben) AS Ausgaben " +
                            "FROM kassenblatt k JOIN kassenbeleg e ON k.KassenblattID=e.KassenblattID " +
                            "WHERE k.KassenblattID=" + kassenblattID + " GROUP BY k.KassenblattID";

                using (IDataReaderEx DRow = dbConn.getResultReaderEx(all)) {
                    // With no entries, both totals are set to 0 instead of being read.
                    if (DRow.Read()) {
                        einnahmenBetrag = DRow.GetNullsafeDecimal("Einnahmen");
                        ausgabenBetrag = DRow.GetNullsafeDecimal("Ausgaben");
                    } else {
                        einnahmenBetrag = 0;
                        ausgabenBetrag = 0;
                    }
                }
                // Example: opening balance 100, income 250 and expenses 80 give a closing balance
                // of 270. The result overwrites any value accumulated in memory, for example by
                // BelegInKasseBuchen.
                endbestand = anfangsbestand + einnahmenBetrag - ausgabenBetrag;
                // Writes the recomputed totals and the closing balance straight to the sheet row,
                // without touching the row lock.
                dbConn.UpdateValues("kassenblatt", "KassenblattID=" + kassenblattID,
                                    new Parameter("fpEinnahme_Betrag", einnahmenBetrag),
                                    new Parameter("fpAusgabe_Betrag", ausgabenBetrag),
                                    new Parameter("fpEndbestand", endbestand)
                                    );
            } catch (ApplicationException e) {
                throw e;
            }
            return endbestand;
        }

        /// <summary>
        /// Überführt die Belege und bucht die Rechnung auf Postkk mit
        /// negativen Betrag der Zahlung
        /// </summary>
        /// <param name="Beleg">Belegdaten des auf Kasse zu überführenden Beleges</param>
        /// <param name="Zahlbetrag">Zahlbetrag</param>
        /// <param name="Skonto">Skonto Abzug</param>
        /// <param name="Zahlungsart">Zahlungsart</param>
        /// <param name="Belegcontroller"></param>
        /// <param name="Token"></param>
        /// <param name="NextBelegTyp">Welchen Belegtyp soll der Beleg haben?</param>
        /// <param name="WE"></param>
        /// <returns></returns> 
        public IBeleg BelegBargeldlosBuchen(BelegBase Beleg, decimal Zahlbetrag, decimal Skonto, ZahlungsArt Zahlungsart, BelegController Belegcontroller, Token Token, BelegTyp NextBelegTyp, WaWiEinrichtung WE) {
            // Takes the sheet's edit mode, which also reloads the row from the database.
            QueryEditmode();
            Boolean Storno = false;
            BelegBase upBeleg;
            // An outgoing invoice is used as it is. Any other document is fully converted: a
            // return order becomes a Retoure, everything else becomes an Ausgangsrechnung.
            if (Beleg.BelegTyp == BelegTyp.Ausgangsrechnung) {
                upBeleg = Beleg;
            } else {
                Belegüberführung belegüberführung = new Belegüberführung();
                Storno = BelegTypen.IstRücknahmeauftrag(Beleg.BelegTyp);
                upBeleg = belegüberführung.Komplettüberführung(null, Beleg, Storno ? BelegTyp.Retoure : BelegTyp.Ausgangsrechnung, true,
                                                               Belegcontroller, Token, -1);
            }
            // Marks the document as a finished document before its payment term and payment type
            // are replaced.
            if (upBeleg != null) {
                upBeleg.TypSchlüssel = TypSchlüssel.Beleg;
                upBeleg.Abgeschlossen = true;
                Zahlungsbedingung zb = upBeleg.Zahlungsbedingung;
                string WHERE = "";
                // With a cash discount, and only if the current payment term has a discount rate,
                // the card payment term search is narrowed to names that contain the current
                // term's text.
                if (Skonto != 0) {
                    if (zb.SkontoSatz != 0 || zb.SkontoSatz2 != 0) {
                        WHERE = " AND aBezeichnung LIKE '%" + DbTools.Escape(zb.ToString()) + "%'";
                    }
                }
                // Eine EC-Karten-Zahlungsbedingung suchen; wenn keine gefunden wird, wird sie in der DB erstellt.
                object zbID = dbConn.getScalar("SELECT ZBedID FROM zahlungsbedingungen WHERE ((aBezeichnung LIKE BINARY '% EC') OR (aBezeichnung LIKE BINARY '%EC %') OR (aBezeichnung LIKE BINARY '%EC-%') OR (aBezeichnung LIKE '%Electronic Cash%') OR (aBezeichnung LIKE '%girocard%'))" + WHERE + " LIMIT 1");
                // When no matching card payment term exists, the current term is copied, saved
                // under the name "EC-Karte (" + old name + ")" and attached to the document.
                if (zbID == null) {
                    Zahlungsbedingung zBed = new Zahlungsbedingung(user);
                    zBed.WerteÜbernehmen(zb);
                    zBed.Bezeichnung = "EC-Karte (" + zb.Bezeichnung + ")";
                    zBed.Save();
                    upBeleg.Zahlungsbedingung = zBed;
                } else {
                    upBeleg.Zahlungsbedingung = new Zahlungsbedingung(user, Convert.ToInt32(zbID));
                }

                upBeleg.Zahlungsart = Zahlungsart;
                upBeleg.Save();
            } else {
                // The exception Data carries AktionID 1 to 4 and an Aktion text, so each failure
                // in this method can be traced to its step. Here step 1 is the document
                // conversion.
                throw new Exception(Sprachtools.Translate("Beleg konnte nicht überführt werden."), new Exception()) { Data = { { "AktionID", 1 }, { "Aktion", "AU in RE überführen" } } };
            }
            // For a regular invoice payment the text lists the customer number with its translated
            // prefix, the original document number, the amount and the payment type. Otherwise it
            // reads Kassenbon or Retourebon followed by the document number and the payment type.
            string blgStorID = !Storno && NextBelegTyp == BelegTyp.Ausgangsrechnung
                ? Sprachtools.Translate("Zahlung {0}/RNr.{1}/ZB {2} ({3})", Sprachtools.TranslateDom(Domain.fibu, "K") + upBeleg.Geschäftspartner.Nummer, Beleg.BelegNummer, Zahlbetrag.ToString("n2"), Zahlungsart.Bezeichnung)
                : (Storno ? Sprachtools.Translate("Retourebon") : Sprachtools.Translate("Kassenbon")) + " " + upBeleg.BelegNummer + " (" + Zahlungsart.Bezeichnung + ")";

            // One server timestamp is used for both the document date and the posting date.
            DateTime datum = dbConn.GetDateTime();
            Standardbuchung buchung = new Standardbuchung(user);
            buchung.Belegdatum = datum;
            buchung.SteuerBetrag[0] = 0;
            buchung.AktSitzung = sitzung;
            buchung.AusgangBuchText = blgStorID;
            buchung.BuchungText = blgStorID;
            buchung.Fakturahinweis = upBeleg.Fakturahinweis;
            buchung.BuchungDatum = datum;
            buchung.Belegnummer1 = upBeleg.BelegNummer.ToString();
            buchung.Belegnummer2 = upBeleg.BelegNummer2;
            buchung.UrsprungsBelegnummer1 = buchung.Belegnummer1;
            buchung.AktStSchl = null;
            buchung.DatevSchl = 0;
            if (Skonto != 0) {
                buchung.SkontoEin = true;
                buchung.SkontoBetrag = Skonto;
            }
            FiBuParameter fp = FiBuParameter.GetFibuParameter();
            // Uses the cash open-item account when one is configured and falls back to the general
            // open-item account otherwise.
            IKontoInterface konto = fp.PostenkontoKasse ?? fp.Postenkonto;
            // A return is posted with the customer account as debit and the open-item account as
            // credit. An invoice is posted the other way round.
            if (Storno) {        // bei Retoure
                buchung.KontoHaben = konto;       // Postkasse
                buchung.KontoSoll = upBeleg.Geschäftspartner.PersonKonto;
            } else {                                         // bei Rechnung
                buchung.KontoHaben = upBeleg.Geschäftspartner.PersonKonto;
                buchung.KontoSoll = konto;  // Postkasse
            }
            upBeleg.LeistungsDatum = Artikel_aus_DB.LeistungsdatumFiltern(upBeleg);
            // The service date is copied only when SachKonto.LeistungsdatumPrüfen accepts it for
            // the two accounts and the posting date.
            if (SachKonto.LeistungsdatumPrüfen(upBeleg.LeistungsDatum, datum, buchung.KontoSoll, buchung.KontoHaben, false, false)) {
                buchung.LeistungsDatum = upBeleg.LeistungsDatum;
            }
            // The posting amount is always positive. The direction comes from the choice of debit
            // and credit accounts above.
            buchung.Betrag = Math.Abs(Zahlbetrag);
            // Pro forma invoices are posted as current down payments. Partial invoices become
            // taxed or standard down payments, depending on IstVersteuerung.
            if (BelegTypen.IstProformarechnung(upBeleg.BelegTyp)) {
                buchung.Anzahlungsart = Anzahlungsart.Aktuell;
            } else if (upBeleg.IstAbschlagsrechnung) {
                buchung.Anzahlungsart = upBeleg.IstVersteuerung ? Anzahlungsart.Abschlagsbesteuert : Anzahlungsart.Standard;
            }
            buchung.Herkunft = Herkunft.WaWi;
            buchung.UrBelegID = upBeleg.ID;
            buchung.ZahlungsArt = Zahlungsart;
            buchung.Zahlungsbedingung = upBeleg.Zahlungsbedingung;

            // OPs suchen, wenn schon gebucht und collection füllen!
            if (Beleg.Verbucht) {
                // For a document that is already posted, the open item is searched with status 1,
                // its type (invoice for outgoing invoices, credit note otherwise) and the original
                // document number.
                int OPTyp = Beleg.BelegTyp == BelegTyp.Ausgangsrechnung ? (int)FiBuModul.Base.OPTyp.Rechnung : (int)FiBuModul.Base.OPTyp.Gutschrift;
                string sql = "SELECT OPID FROM offene_posten WHERE eStatus=" + 1 + " AND eOPTyp=" + OPTyp + " AND aBelegNr1=" + Beleg.BelegNummer + " LIMIT 1";
                object o = dbConn.getScalar(sql);
                // Without a matching open item, the method releases the converted document's edit
                // mode and throws with AktionID 2 and the document ID.
                if (o == null) {
                    Exception exc = new Exception(Sprachtools.Translate("Der Offene Posten für diese Rechnung konnte nicht gefunden werden.\nDie Zahlung muss seperat gebucht werden!"));
                    if (upBeleg != null) {
                        upBeleg.LeaveEditmode();
                        exc.Data.Add("BelegID", upBeleg.ID);
                    }
                    exc.Data.Add("AktionID", 2);
                    exc.Data.Add("Aktion", "OP suchen");
                    throw exc;
                } else {
                    buchung.OPs.Add(Convert.ToInt32(o));
                }
            } else {
                IBelegBuchung buchungBeleg = null;
                try {
                    // An unposted document is posted here first. The open item created by that
                    // posting is the one the payment is booked against.
                    Daten.Wawi.VerweisManager.Instanz.ErstelleEcoDmsClient();
                    buchungBeleg = new BelegVerbuchen.BelegBuchung(user, WE, null, null) { AktSitzung = sitzung };
                    buchungBeleg.VerbuchenEinzelbeleg(upBeleg, Token);
                    buchung.OPs.Add(buchungBeleg.AktOffenerPosten.ID);
                } catch (Exception exc) {
                    // Posting errors are wrapped with AktionID 3, after releasing the document's
                    // edit mode.
                    Exception x = new Exception(Sprachtools.Translate("Bei der Buchung ist ein Fehler aufgetreten:\r\n\r\n{0}", exc.Message));
                    if (upBeleg != null) {
                        upBeleg.LeaveEditmode();
                        x.Data.Add("BelegID", upBeleg.ID);
                    }
                    x.Data.Add("AktionID", 3);
                    x.Data.Add("Aktion", "Einzelbeleg verbuchen");
                    throw x;
                } finally {
                    if (buchungBeleg != null) {
                        buchungBeleg = null;
                    }
                }
            }
            // Cost centres are assigned only when cost-centre accounting is enabled and the debit
            // or credit account requires a cost centre.
            if (FiBuParameter.GetFibuParameter().KSTRechnung) {
                if (buchung.KontoSoll.KSTRechnung) // wenn kostenstellenpflichtig
                {
                    buchung.KSTSoll = upBeleg.DefaultKostenstelle;// dann denen zuordnen
                }
                if (FiBuParameter.GetFibuParameter().KSTRechnung && buchung.KontoHaben.KSTRechnung) // wenn kostenstellenpflichtig
                {
                    buchung.KSTHaben = upBeleg.DefaultKostenstelle;// dann denen zuordnen
                }

            }
            // Cost objects use the KTRRechnung switch, but the per-account test reads each
            // account's KSTRechnung flag.
            if (FiBuParameter.GetFibuParameter().KTRRechnung) {
                if (buchung.KontoHaben.KSTRechnung) // wenn kostenstellenpflichtig
                {
                    buchung.KTRHaben = upBeleg.DefaultKostenträger;// dann denen zuordnen
                }

                if (FiBuParameter.GetFibuParameter().KTRRechnung && buchung.KontoSoll.KSTRechnung) // wenn kostenstellenpflichtig
                {
                    buchung.KTRSoll = upBeleg.DefaultKostenträger;// dann denen zuordnen
                }
            }

            // A cash discount is written onto the first open item before the payment is booked, so
            // that OPBuchung sees it.
            if (buchung.OPs.Count > 0 && Skonto != 0) {
                OffenePosten op = new OffenePosten(user, buchung.OPs[0]);
                op.QueryEditmode();
                op.SkontoAbzug = Skonto;
                op.Save();
                op.LeaveEditmode();

            }
            // bei gesplitteten Belegen und eOPTyp=OPTyp.Gutschrift wird die Buchung
            // trotzdem als Kasseneinnahme im Journal geführt!
            // wird im CheckOPBetrag von ReWeModul.Buchung.Data.OffenePosten geprüft und berichtigt
            if (!buchung.OPBuchung(RestbetragDialogResult.Aktuall, upBeleg.Zahlungsart, 0, true, upBeleg, null)) {
                Exception exc = new Exception(Sprachtools.Translate("Die {0} konnte nicht gebucht werden.", upBeleg.BelegTyp.ToString()));
                if (upBeleg != null) {
                    upBeleg.LeaveEditmode();
                    exc.Data.Add("BelegID", upBeleg.ID);
                }
                exc.Data.Add("AktionID", 4);
                exc.Data.Add("Aktion", "OP verbuchen");
                exc.Data.Add("BuchungID", buchung.ID);
                throw exc;
            }
            return upBeleg;
        }

        /// <summary>
        /// Überführt die Belege und bucht die Zahlung bar in das Kassenblatt
        /// </summary>
        /// <param name="Beleg">Belegdaten des auf Kasse zu überführenden Beleges</param>
        /// <param name="Zahlbetrag">Zahlbetrag</param>
        /// <param name="Skonto">Skonto Abzug</param>
        /// <param name="Wechselgeld">Wechselgeld</param>
        /// <param name="Belegcontroller"></param>
        /// <param name="Token"></param>
        /// <param name="NextBelegTyp">Welchen Belegtyp soll der Beleg haben?</param>
        /// <param name="WE"></param>
        /// <returns></returns>
        public IBeleg BelegInKasseBuchen(BelegBase Beleg, decimal Zahlbetrag, decimal Skonto, decimal Wechselgeld, BelegController Belegcontroller, Token Token, BelegTyp NextBelegTyp, WaWiEinrichtung WE) {
            // Remembers whether the edit mode was taken here, so that the finally block releases
            // only a lock this method acquired and leaves a caller's lock alone.
            bool isQueried = false;

            if (!this.Editiermodus) {
                QueryEditmode();
                isQueried = true;
            }

            Boolean storno = false;
            BelegBase upBeleg;
            DateTime datum;
            Kassenbeleg kasenbeleg;
            try {
            var blgTyp = Beleg.BelegTyp;
            // Same conversion rule as in BelegBargeldlosBuchen: an invoice is used as it is, a
            // return order becomes a Retoure, anything else becomes an Ausgangsrechnung.
            if (blgTyp == BelegTyp.Ausgangsrechnung) {
                upBeleg = Beleg;
            } else {
                Belegüberführung belegüberführung = new Belegüberführung();
                storno = BelegTypen.IstRücknahmeauftrag(blgTyp);
                upBeleg = belegüberführung.Komplettüberführung(null, Beleg, storno ? BelegTyp.Retoure : BelegTyp.Ausgangsrechnung, true, Belegcontroller, Token, -1);
            }
            if (upBeleg == null) {
                throw new Exception(Sprachtools.Translate("Beleg konnte nicht überführt werden."), new Exception()) { Data = { { "AktionID", 1 }, { "Aktion", "AU in RE überführen" } } };
            }
            upBeleg.TypSchlüssel = TypSchlüssel.Beleg;
            upBeleg.Abgeschlossen = true;
            // Change is stored only for sales. A return always gets 0, and the payment type is
            // forced to cash.
            upBeleg.Wechselgeld = storno ? 0 : Wechselgeld;
            upBeleg.Zahlungsart = ZahlungsArt.Bar;
            upBeleg.Save();
            datum = dbConn.GetDateTime();
            // The cash entry takes the document's numbers, its default cost centre and cost
            // object, and the customer's account. No tax key is set and the tax is 0.
            kasenbeleg = new Kassenbeleg(Beleg.Bearbeiter, this) {
                BelegNr1 = upBeleg.BelegNummer.ToString(),
                BelegNr2 = upBeleg.BelegNummer2,
                DateBelegDatum = datum,
                Kostenstelle = upBeleg.DefaultKostenstelle,
                Kostenträger = upBeleg.DefaultKostenträger,
                Konto = upBeleg.Geschäftspartner.PersonKonto,
                Steuerschlüssel = null,
                Steuer = 0
            };
            // Chooses the column by sign and document kind. A sale of 50 gives income 50, and a
            // sale of -20 gives expense 20. A return of -30 gives income 30, and a return of 30
            // gives expense 30.
            if (storno ? Zahlbetrag <= 0 : Zahlbetrag >= 0) {
                kasenbeleg.BetragEinnahme = Math.Abs(Zahlbetrag);
            } else {
                kasenbeleg.BetragAusgabe = Math.Abs(Zahlbetrag);
            }
            kasenbeleg.BuchungsText = !storno && NextBelegTyp == BelegTyp.Ausgangsrechnung
                ? Sprachtools.Translate("Zahlung {0}/RNr.{1}/ZB {2} ({3})",
                                       Sprachtools.TranslateDom(Domain.fibu, "K") + upBeleg.Geschäftspartner.Nummer, Beleg.BelegNummer, Zahlbetrag.ToString("n2"), 
                                       ZahlungsArt.Bar.Bezeichnung)
                : (storno ? Sprachtools.Translate("Retourebon") : Sprachtools.Translate("Kassenbon")) + " " + upBeleg.BelegNummer + " (" + ZahlungsArt.Bar.Bezeichnung + ")";
            // Running balance after this entry. Example: a closing balance of 200 with income 50
            // gives 250.
            kasenbeleg.Bestand = endbestand + kasenbeleg.BetragEinnahme - kasenbeleg.BetragAusgabe;

            kasenbeleg.Save();

            // Updates the closing balance in memory before saving: a return subtracts the amount
            // and a sale adds it. Ausrechnen_Kassenblatt then recomputes the value from the
            // database totals.
            if (storno) {
                endbestand -= Zahlbetrag;
            } else {
                endbestand += Zahlbetrag;
            }

            // Saves the sheet and marks the row as changed. The sheet totals and then the cash
            // book totals are recomputed from the stored entries.
            this.Save(true);
            this.Ausrechnen_Kassenblatt();// Feld wird in tabelle kassenblatt aktualisiert
            this.Kassenbuch.Ausrechnen_Kassenbuch();
            } finally {
            // The sheet lock is released here. The ledger posting below runs without the sheet's
            // edit mode.
            if (isQueried) {
                this.LeaveEditmode();
            }
            }


            Standardbuchung buchung = new Standardbuchung(user);
            buchung.Belegdatum = datum;
            buchung.SteuerBetrag[0] = kasenbeleg.Steuer;
            buchung.AktSitzung = sitzung;
            buchung.AusgangBuchText = kasenbeleg.BuchungsText;
            buchung.BuchungText = kasenbeleg.BuchungsText;
            buchung.Fakturahinweis = Beleg.Fakturahinweis;
            buchung.BuchungDatum = datum;
            buchung.Belegnummer1 = kasenbeleg.BelegNr1;
            buchung.Belegnummer2 = kasenbeleg.BelegNr2;
            buchung.AktStSchl = kasenbeleg.Steuerschlüssel;
            buchung.DatevSchl = kasenbeleg.DATEV;
            if (Skonto != 0) {
                buchung.SkontoEin = true;
                buchung.SkontoBetrag = Skonto;
            }

            // A return credits the cash account with the expense amount, and a sale debits the
            // cash account with the income amount. The customer account takes the other side.
            if (storno) {        //für Retourebon
                buchung.KontoHaben = Sachkonto;      // Kasse

                buchung.KontoSoll = kasenbeleg.Konto;   // Kunde
                buchung.Betrag = kasenbeleg.BetragAusgabe;
            } else {                                         // Für Rechnung
                buchung.KontoSoll = Sachkonto;        // Kasse
                buchung.KontoHaben = kasenbeleg.Konto;   // Kunde
                buchung.Betrag = kasenbeleg.BetragEinnahme;
            }
            upBeleg.LeistungsDatum = Artikel_aus_DB.LeistungsdatumFiltern(upBeleg);
            if (SachKonto.LeistungsdatumPrüfen(upBeleg.LeistungsDatum, datum, buchung.KontoSoll, buchung.KontoHaben, false, false)) {
                buchung.LeistungsDatum = upBeleg.LeistungsDatum;
            }
            if (BelegTypen.IstProformarechnung(upBeleg.BelegTyp)) {
                buchung.Anzahlungsart = Anzahlungsart.Aktuell;
            } else if (upBeleg.IstAbschlagsrechnung) {
                buchung.Anzahlungsart = upBeleg.IstVersteuerung ? Anzahlungsart.Abschlagsbesteuert : Anzahlungsart.Standard;
            }
            buchung.Herkunft = Herkunft.WaWi;
            buchung.UrBelegID = upBeleg.ID;
            // Links the booking to the cash entry. The final query uses this link to find the
            // booking and its payment.
            buchung.KassenbelegID = kasenbeleg.ID;
            buchung.ZahlungsArt = ZahlungsArt.Bar;
            buchung.Zahlungsbedingung = upBeleg.Zahlungsbedingung;

            // OPs suchen, wenn schon gebucht und collection füllen!
            if (Beleg.Verbucht) {
                // Same open-item search as in BelegBargeldlosBuchen, with the same AktionID 2
                // failure.
                int OPTyp = Beleg.BelegTyp == BelegTyp.Ausgangsrechnung ? (int)FiBuModul.Base.OPTyp.Rechnung : (int)FiBuModul.Base.OPTyp.Gutschrift;
                string sql = "SELECT OPID FROM offene_posten WHERE eStatus=" + 1 + " AND eOPTyp=" + OPTyp + " AND aBelegNr1=" + Beleg.BelegNummer + " LIMIT 1";
                object o = dbConn.getScalar(sql);
                if (o == null) {
                    Exception exc = new Exception(Sprachtools.Translate("Der Offene Posten für diese Rechnung konnte nicht gefunden werden.\nDie Zahlung muss seperat gebucht werden!"));
                    if (upBeleg != null) {
                        upBeleg.LeaveEditmode();
                        exc.Data.Add("BelegID", upBeleg.ID);
                    }
                    exc.Data.Add("AktionID", 2);
                    exc.Data.Add("Aktion", "OP suchen");
                    throw exc;
                }
                buchung.OPs.Add(Convert.ToInt32(o));
            } else {
                IBelegBuchung buchungBeleg = null;
                try {
                    buchungBeleg = new BelegVerbuchen.BelegBuchung(user, WE, null, null) {AktSitzung = sitzung};
                    buchungBeleg.VerbuchenEinzelbeleg(upBeleg, Token);
                    int opID = buchungBeleg.AktOffenerPosten.ID;
                    buchung.OPs.Add(opID);
                    // When document management is set up and the posting returned a client, the
                    // converted document's files are linked to the new cash entry under the
                    // cash-booking folder.
                    if (Daten.Basis.Dms.VerweisManager.Instanz.EcoDMSEingestellt &&
                        null != buchungBeleg.DmsClient) {
                        var doks = upBeleg.EcodmsDokumenteLaden();
                        if (null != doks && doks.Count > 0) {
                            buchungBeleg.DmsClient.VerknüpfeDoks(false, doks, kasenbeleg.ID, DmsOrdnerEnum.Kassenbuchung, true);
                        }
                    }
                } catch (Exception ex) {
                    // The error message adds a note that the invoice and its payment must be
                    // posted separately. AktionID 3 marks the failed single-document posting.
                    string st = "";
                    if (null != upBeleg)
                        st = "\r\n\r\n" + Sprachtools.S_Hinweis + ": " + Sprachtools.Translate("Die Rechnung {0} und die zugehörige Zahlung müssen seperat verbucht werden.",upBeleg.BelegNummer);
                    Exception excBB = new Exception(Sprachtools.Translate("Bei der Buchung ist ein Fehler aufgetreten") +":\r\n" + ex.Message + st);
                    if (upBeleg != null) {
                        upBeleg.LeaveEditmode();
                        excBB.Data.Add("BelegID", upBeleg.ID);
                    }
                    excBB.Data.Add("AktionID", 3);
                    excBB.Data.Add("Aktion", "Einzelbeleg verbuchen");
                    throw excBB;
                } finally {
                    if (buchungBeleg != null) {
                        buchungBeleg = null;
                    }
                }
            }
            // Cost centres and cost objects follow the same rules as in BelegBargeldlosBuchen, but
            // their values come from the cash entry.
            if (FiBuParameter.GetFibuParameter().KSTRechnung) {
                if (buchung.KontoSoll.KSTRechnung) {	// wenn kostenstellenpflichtig
                    buchung.KSTSoll = kasenbeleg.Kostenstelle;// dann denen zuordnen
                }
                if (FiBuParameter.GetFibuParameter().KSTRechnung && buchung.KontoHaben.KSTRechnung) {	// wenn kostenstellenpflichtig
                    buchung.KSTHaben = kasenbeleg.Kostenstelle;// dann denen zuordnen
                }
            }
            if (FiBuParameter.GetFibuParameter().KTRRechnung) {
                if (buchung.KontoHaben.KSTRechnung) {	// wenn kostenstellenpflichtig
                    buchung.KTRHaben = kasenbeleg.Kostenträger;// dann denen zuordnen
                }

                if (FiBuParameter.GetFibuParameter().KTRRechnung && buchung.KontoSoll.KSTRechnung) {	// wenn kostenstellenpflichtig
                    buchung.KTRSoll = kasenbeleg.Kostenträger;// dann denen zuordnen
                }
            }
            // A cash discount goes onto the first open item before the payment is booked.
            if (buchung.OPs.Count > 0 && Skonto != 0) {
                OffenePosten op = new OffenePosten(user, buchung.OPs[0]);
                op.QueryEditmode();
                op.SkontoAbzug = Skonto;
                op.Save();
                op.LeaveEditmode();

            }
            // bei gesplitteten Belegen und eOPTyp=OPTyp.Gutschrift wird die Buchung
            // trotzdem als Kasseneinnahme im Journal geführt!
            // wird im CheckOPBetrag von ReWeModul.Buchung.Data.OffenePosten geprüft und berichtigt
            if (!buchung.OPBuchung(RestbetragDialogResult.Aktuall, upBeleg.Zahlungsart, 0, true, upBeleg, null)) {
                Exception exc = new Exception(Sprachtools.Translate("Die Zahlung für die {0} konnte nicht gebucht werden.", upBeleg.BelegTyp.ToString()));
                if (upBeleg != null) {
                    upBeleg.LeaveEditmode();
                    exc.Data.Add("BelegID", upBeleg.ID);
                }
                exc.Data.Add("AktionID", 4);
                exc.Data.Add("Aktion", "OP verbuchen");
                exc.Data.Add("BuchungID", buchung.ID);
                throw exc;
            }
            // ZahlungsID holen
            IList zSet = dbConn.getSingleRow_Raw("SELECT b.BuchungID,z.ZahlungID FROM buchung b LEFT JOIN zahlung z ON z.ZahlungID=b.ZahlungID WHERE KassenbelegID=" + kasenbeleg.ID + " LIMIT 1");
            if (zSet != null && zSet.Count == 2) {
                kasenbeleg.Verbucht = DatensatzToolkit.IsValidID(Convert.ToInt32(zSet[0])) && DatensatzToolkit.IsValidID(Convert.ToInt32(zSet[1]));
            }
            // Saves the cash entry a second time, because Verbucht can be known only after
            // OPBuchung.
            kasenbeleg.Save();
            return upBeleg;
        }

        public void BeständeAktualisieren() {
            // Starts with a placeholder transaction, so that the catch block has something to roll
            // back even if BeginTransaction fails.
            IDbTransaction transaction = DummyTransaction.Instance;
            try {
                transaction = dbConn.BeginTransaction_OBSOLETE();
                // Each entry's balance is the opening balance plus the net sum of all entries with
                // Nummer up to and including its own. This assumes the entry numbers run from 1 to
                // the entry count.
                string nStr = " KassenblattID=" + kassenblattID + " AND Nummer";
                string sql = "SELECT SUM(fpEinnahmen)-SUM(fpAusgaben) FROM kassenbeleg WHERE" + nStr + "<=";
                int kaseBuSize = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg WHERE KassenblattID=" + kassenblattID));
                for (int i = 1; i <= kaseBuSize; i++) {
                    // Example: opening balance 100, entry 1 with +50 and entry 2 with -30 give
                    // stored balances of 150 and 120.
                    decimal Bestand = anfangsbestand + Convert.ToDecimal(dbConn.getScalar(sql + i));
                    dbConn.UpdateValues("kassenbeleg", (nStr + "=" + i), new Parameter("fpBestand", Bestand));
                }
                transaction.Commit();
            } catch {
                transaction.Rollback();
                throw;
            }
        }

        public bool BeständePrüfen() {
            // Uses the same running-sum query as BeständeAktualisieren, but only reads.
            string sql = "SELECT SUM(fpEinnahmen)-SUM(fpAusgaben) FROM kassenbeleg WHERE KassenblattID=" + kassenblattID + " AND Nummer<=";
            int kaseBuSize = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kassenbeleg WHERE KassenblattID=" + kassenblattID));
            for (int i = 1; i <= kaseBuSize; i++) {
                // Returns false at the first entry whose running balance drops below zero. A sheet
                // without entries returns true.
                if (anfangsbestand + Convert.ToDecimal(dbConn.getScalar(sql + i)) < 0) {
                    return false;
                }
            }
            return true;
        }

        private DataRowLocker CreateDataRowLocker() {
            return new DataRowLocker(user, "kassenblatt", "KassenblattID", kassenblattID);
        }

        /// <summary>
        /// delete deletes the row from the database.
        /// </summary>
        public void Delete() {
            try {
                // Deleting is refused if the sheet is already deleted, posted, or contains posted
                // entries.
                if (Deleted) {
                    throw new ApplicationException(Sprachtools.Translate("Das Kassenblatt ist bereits gelöscht!"));
                }
                if (verbucht) {
                    throw new ApplicationException(Sprachtools.Translate("Das Kassenblatt ist bereits geschlossen. Buchungen sind bereits gebucht\nund können nicht mehr gelöscht werden!"));
                }
                if (VerbuchteEinträge) {
                    throw new ApplicationException(Sprachtools.Translate("Das Kassenblatt enthält bereits gebuchte Einträge\nund kann nicht mehr gelöscht werden!"));
                }
                QueryEditmode();
                // The sheet's entries are removed before the sheet row itself.
                dbConn.nonquery("DELETE FROM kassenbeleg WHERE KassenblattID=" + kassenblattID);

                int aktNummer = Nummer;
                // The row count covers all sheets in the table, not just this cash book, and it
                // still includes this sheet.
                int rowCount = int.Parse(dbConn.gettext("SELECT COUNT(*) FROM kassenblatt "));
                // If this sheet is not the last number, every later number moves down by one.
                // Example: with 5 rows and number 3, sheet 4 becomes 3 and sheet 5 becomes 4.
                if (aktNummer != rowCount && rowCount > 1) {
                    dbConn.nonquery("DELETE FROM kassenblatt WHERE KassenblattID=" + kassenblattID);
                    for (int i = aktNummer + 1; i <= rowCount; i++) {
                        int x = i - 1;
                        dbConn.UpdateValues("kassenblatt", "Nummer=" +
                                                       i, new Parameter("Nummer", x));
                    }
                } else {
                    dbConn.nonquery("DELETE FROM kassenblatt WHERE KassenblattID=" + kassenblattID);
                }
                deleted = true;
            } catch (ApplicationException e) {
                // A constraint violation while deleting is reported as "entries still exist".
                if (e is ZephirConstraintException) {
                    throw new ApplicationException(Sprachtools.Translate("Das Kassenblatt kann nicht gelöscht werden, da Kassenbelege vorhanden sind."));
                }
                throw e;
            }
        }

        /// <summary>
        /// Attempts to forcefully leave the editmode. Notice: This method is obsolete and
        /// will be removed in later versions.
        /// </summary>
        public void ForceLeaveEditmode_DIRTY_() {
            if (rowVersionInfo != null) {
                rowVersionInfo.ForceLeaveEditmode_DIRTY_();
            }
        }

        public List<Kassenbeleg> Kassenbelege() {
            // Reloads the entries from the database, ordered by Nummer, on every call and replaces
            // the cached list.
            List<int> idList = user.Datenbankverbindung.getSingleColumn_Int32("SELECT KassenbelegID FROM kassenbeleg WHERE KassenblattID=" + kassenblattID + " ORDER BY Nummer");
            kassenbelege = new List<Kassenbeleg>();
            foreach (int kbID in idList) {
                Kassenbeleg kbeleg = new Kassenbeleg(user, kbID);
                kassenbelege.Add(kbeleg);
            }
            return kassenbelege;
        }

        public void Kassenblattsitzung_abschließen() {
            // Sets eStapelKennzeichen from 0 to 1 on every booking linked to an entry of this
            // sheet. Afterwards SitzungenAbgeschlossen reports true.
            dbConn.nonquery("UPDATE buchung,kassenbeleg SET buchung.eStapelkennzeichen=" + 1 + " WHERE buchung.eStapelKennzeichen=" + 0
                                                            + " AND buchung.KassenbelegID=kassenbeleg.KassenbelegID AND kassenbeleg.KassenblattID=" + kassenblattID);
        }

        public void LeaveEditmode() {
            if (rowVersionInfo != null) {
                rowVersionInfo.LeaveEditmode();
            }
        }

        /// <summary>
        /// Load loads the current database row identified by its ID.
        /// </summary>
        private void Load() {
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM kassenblatt WHERE KassenblattID=" + kassenblattID)) {
                if (!reader.Read()) {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Kein Kassenblatt gefunden!"));
                }
                // The running number is restored from the stored text. The account number text is
                // not read here; the Sachkonto property derives it from KontoID when the account
                // is loaded.
                nummer = new LaufendeNummer(reader["Nummer"].ToString());
                verbucht = reader.GetBoolean("bVerbucht");
                kommentar= reader.GetString("aKommentar");
                endbestand = reader.GetDecimal("fpEndbestand");
                bezeichnung = reader.GetString("aBezeichnung");
                kassenbuchID = reader.GetNullsafeInt("KassenbuchID", 0);
                anfangsbestand = reader.GetDecimal("fpAnfangsbestand");
                einnahmenBetrag = reader.GetDecimal("fpEinnahme_Betrag");
                ausgabenBetrag = reader.GetDecimal("fpAusgabe_Betrag");
                geoeffnetBearbeiterID = reader.GetNullsafeInt("GeoeffnetBearbeiterID", 0);
                verbuchtBearbeiterID = reader.GetNullsafeInt("VerbuchtBearbeiterID", 0);
                dateEroeffnet = reader.GetZephirDate("dateEroeffnet");
                abgeschlossen = reader.GetBoolean("bAbgeschlossen");
                dateVerbucht = reader.GetZephirDate("dateVerbucht");
                periodeID = reader.GetNullsafeInt("PeriodeID", 0);
                kontoID = reader.GetNullsafeInt("KontoID", 0);
            }
        }

        public bool QueryEditmode() {
            try {
                // A granted lock reloads the row, so that changes made by others are not
                // overwritten.
                if (rowVersionInfo.QueryEditmode()) {
                    Load();
                    return true;
                }
            } catch (EditmodeFailedException e) {
                // If another user holds the lock, the error is rethrown as an ApplicationException
                // that names that user.
                throw new ApplicationException(Sprachtools.Translate("Dieses Kassenblatt kann nicht bearbeitet werden, da es bereits von {0} bearbeitet wird.", e.User.VollName));
            }
            // Returns false when the lock is not granted and no exception occurs.
            return false;
        }

        public void Discard() {
            // A new sheet already has a database row from its constructor, so discarding it
            // deletes that row. This includes the renumbering that Delete performs.
            if (isNew) {
                modified = false;
                Delete();
            }
            modified = false;
        }

        /// <summary>
        /// The interface's Save does nothing. The row is written only through Save(bool).
        /// </summary>
        void IDatensatz.Save() {
        }

        public void Save(bool Rowlocker) {
            try {
                // Writes the editable fields. Empty name and comment become "", and the period and
                // account IDs pass through DbConnection.NullsafeInt.
                dbConn.UpdateValues("kassenblatt", "KassenblattID=" + ID, new Parameter("Nummer", Nummer),
                                    new Parameter("aKontoNr", kontoNr),
                                    new Parameter("KassenbuchID", Kassenbuch),
                                    new Parameter("fpEndbestand", endbestand),
                                    new Parameter("aBezeichnung", bezeichnung ?? ""),
                                    new Parameter("fpAnfangsbestand", anfangsbestand),
                                    new Parameter("fpEinnahme_Betrag", einnahmenBetrag),
                                    new Parameter("fpAusgabe_Betrag", ausgabenBetrag),
                                    new Parameter("GeoeffnetBearbeiterID", GeoeffnetBearbeiter),
                                    new Parameter("PeriodeID", DbConnection.NullsafeInt(periodeID)),
                                    new Parameter("KontoID", DbConnection.NullsafeInt(kontoID)),
                                    new Parameter("aKommentar",kommentar??""));
                // Only callers that hold the lock should pass true. Modify then records the change
                // on the row lock.
                if (Rowlocker) {
                    rowVersionInfo.Modify();
                }
                isNew = false;
                modified = false;
            } catch(ZephirDuplicateEntryException) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Kassenblattes aufgetreten."));
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Set the flag isModified to true.
        /// </summary>
        public void SetModified() {
            modified = true;
        }

        public void Verbuchen() {
            try {
                // Takes the lock and reloads the row, then sets both flags. The current user and
                // the server time become the posted-by values.
                QueryEditmode();
                this.verbucht      = true;
                this.abgeschlossen = true;
                verbuchtBearbeiterID  = user.UserID;
                dateVerbucht = new DatabaseLibrary.ZephirDate(user.Datenbankverbindung.GetDateTime());
                // Writes only the four posting columns.
                user.Datenbankverbindung.UpdateValues("kassenblatt", "KassenblattID=" + ID, new Parameter("bAbgeschlossen", abgeschlossen),
                                                      new Parameter("bVerbucht", verbucht),
                                                      new Parameter("VerbuchtBearbeiterID", user.UserID),
                                                      new Parameter("dateVerbucht", dateVerbucht));
                rowVersionInfo.Modify();
                modified = false;
                isNew = false;
                // Releases the lock after a successful posting.
                LeaveEditmode();
            } catch (ApplicationException e) {
                // Errors such as a lock held by another user are shown on the status bar and not
                // thrown, so the caller cannot see whether the posting happened.
                Daten.VerweisManager.SendException(e, null, null, null, null, null, false, MessageOutput.Statusbar);
            }
        }

        public bool WiederÖffnen() {
            try {
                // Reopening a sheet also reopens its cash book if that book is closed.
                if (Kassenbuch.Abgeschlossen) {
                    Kassenbuch.WiederÖffnen();
                }
                // Takes the lock only when it is not already held, and reloads the row when the
                // lock is granted.
                if (!rowVersionInfo.Editiermodus) {
                    if (rowVersionInfo.QueryEditmode()) { Load(); }
                }
                // Resets both flags and the posting data in memory, then writes the same values to
                // the row as database nulls and false.
                verbucht = false;
                dateVerbucht = null;
                abgeschlossen = false;
                verbuchtBearbeiterID = 0;
                user.Datenbankverbindung.UpdateValues("kassenblatt", "KassenblattID=" + kassenblattID,
                                                      new Parameter("VerbuchtBearbeiterID", null),
                                                      new Parameter("bAbgeschlossen", false),
                                                      new Parameter("dateVerbucht", null),
                                                      new Parameter("bVerbucht", false));
                rowVersionInfo.Modify();
                modified = false;
            } catch (EditmodeFailedException) {
                return false;
            }
            return true;
        }

        #endregion

        #region  Static

        public static List<int> AlleOffenenKassenblattenIDs(User User) {
            // Returns the sheets that are neither posted nor closed and were opened by the given
            // user.
            return User.Datenbankverbindung.getSingleColumn_Int32("SELECT KassenblattID FROM kassenblatt WHERE bVerbucht=0 AND bAbgeschlossen=0 AND GeoeffnetBearbeiterID=" + User.UserID);
        }

        public static int AnzahlKassenblätter(int KassenbuchID) {
            // Counts the cash book's sheets that have bVerbucht=0. The constructor refuses to
            // create a new sheet while this is not 0.
            return Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(*) FROM kassenbuch kb LEFT JOIN kassenblatt bl ON kb.KassenbuchID=bl.KassenbuchID WHERE bl.bVerbucht=0 AND kb.KassenbuchID="
                                                                  + KassenbuchID));
        }

        public static Kassenblatt KassenblattLaden(User User, int Nummer) {
            // Finds an unposted sheet by its running number.
            object o = User.Datenbankverbindung.getScalar("SELECT KassenblattID FROM kassenblatt WHERE bVerbucht=0 AND Nummer=" + Nummer);
            if (o != null) {
                return new Kassenblatt(User, Convert.ToInt32(o));
            }
            // Without a match it passes -1 to the loading constructor. Load throws
            // ZephirRecordNotFoundException when no row has that ID.
            return new Kassenblatt(User, -1);
        }

        #endregion

        #endregion

    }
}
