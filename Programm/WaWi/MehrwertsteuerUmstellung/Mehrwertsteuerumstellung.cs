/*
 * Moves the bookkeeping setup from an old VAT rate to a new one, for either the standard or the
 * reduced rate. Mehrwertsteuerumstellung loads one row of mwstumstellung for the chosen rate type
 * and chart of accounts, exposes its old and new account numbers and tax-key numbers as fields,
 * and writes the new ones back with Save. ÜbernehmenInFiBu creates any missing new ledger accounts
 * by copying the old ones, builds or updates the new purchase and sales tax keys, and links
 * accounts and keys to each other. DatenÜbernehmen only looks up keys and accounts that already
 * exist. One of these two must run before ÜbernehmenInArtikelstammUndKunden, which moves article,
 * bill-of-materials and customer rows from the old keys to the new ones.
 */
using System;
using System.Data;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WaWi.MehrwertsteuerUmstellung {
	/// <summary>
	/// Holds one rate change as a record. The public Alt/Neu int fields are account numbers within
	/// the current chart of accounts, not database IDs. The private ...ID fields cache the database
	/// IDs resolved from those numbers. Only the Neu side is read from the database; the Alt side
	/// and the old key numbers must be set by the caller before DatenÜbernehmen or ÜbernehmenInFiBu
	/// runs.
	/// </summary>
	public class Mehrwertsteuerumstellung: IDatensatz, IDatabaseRow {
		/// <summary>
		/// New purchase tax key. It stays null until DatenÜbernehmen or ÜbernehmenInFiBu fills it,
		/// and ÜbernehmenInArtikelstammUndKunden dereferences it without a null check.
		/// </summary>
		private Steuerschlüssel ssek = null;
		/// <summary>
		/// New sales tax key, with the same lifecycle and the same dependency as ssek.
		/// </summary>
		private Steuerschlüssel ssvk = null;
        private FiBuParameter fibuParam = null;
		private DbConnection dbConn = null;
        /// <summary>
        /// Date of the change, read from dateUmstellung by Laden.
        /// </summary>
        public ZephirDate Umstellungsdatum = null;
        /// <summary>
        /// Derived once in the constructor from the account-number length setting of the FiBu
        /// parameters.
        /// </summary>
        private int faktor = 1;
        /// <summary>
        /// Chooses between the reduced-rate and the standard-rate row in Laden. It also picks the
        /// DATEV key row and decides whether the global FiBu defaults are replaced in
        /// ÜbernehmenInFiBu.
        /// </summary>
        private bool ermäßigt = false;
        /// <summary>
        /// Shared between DatenÜbernehmen and ÜbernehmenInFiBu. Only the ID taken from it in
        /// erlöseIDNeu is used by the article update.
        /// </summary>
        private SachKonto kontoerlöseNeu;
        private SachKonto kontokostenNeu;
        /// <summary>
        /// Tax keys of the intra-community acquisition accounts, old and new. They are taken from
        /// the accounts in DatenÜbernehmen or ÜbernehmenInFiBu. When either stays null,
        /// ÜbernehmenInArtikelstammUndKunden skips every acquisition-related update.
        /// </summary>
        private Steuerschlüssel sserwerbAlt = null;
        private Steuerschlüssel sserwerbNeu = null;
        /// <summary>
        /// Tax keys of the intra-community revenue accounts, old and new. They have the same
        /// lifecycle as the acquisition keys and are likewise skipped in the master-data update
        /// when either is null.
        /// </summary>
        private Steuerschlüssel sserlösAlt = null;
        private Steuerschlüssel sserlösNeu = null;
        private bool isNew = false;
        private bool isModified = false;
        /// <summary>
        /// Rates that the change works with, read from fpSteuersatzAlt/fpSteuersatzNeu. Their
        /// printed form is built into account and key descriptions such as "Erlöse 19/16% USt".
        /// </summary>
        public decimal AlterSteuersatz = 0;
        public decimal NeuerSteuersatz = 0;
        /// <summary>
        /// Rates stored separately in the ...Beleg columns. They are written only by
        /// UpdateReferenzSteuersätze, never by Save.
        /// </summary>
        public decimal ReferenzAlterSteuersatz = 0;
        public decimal ReferenzNeuerSteuersatz = 0;
        public int ErlöseAlt = 0;
        /// <summary>
        /// Database ID for ErlöseAlt. Zero means "not resolved yet", so DatenÜbernehmen looks it up
        /// on demand; ÜbernehmenInFiBu always overwrites it.
        /// </summary>
        private int erlöseIDAlt = 0;
        public int ErlöseNeu = 0;
        private int erlöseIDNeu = 0;
        public int InnergErlöseAlt = 0;
        public int InnergErlöseNeu = 0;
        public int InnergErlöseMwStAlt = 0;
        public int InnergErlöseMwStNeu = 0;
        public int InnergErlöseVStAlt = 0;
        public int InnergErlöseVStNeu = 0;
        public int InnergErwerbeAlt = 0;
        public int InnergErwerbeNeu = 0;
        public int InnergErwerbeMwStAlt = 0;
        public int InnergErwerbeMwStNeu = 0;
        public int InnergErwerbeVStAlt = 0;
        public int InnergErwerbeVStNeu = 0;
        public int KostenAlt = 0;
        private int kostenIDAlt = 0;
        public int KostenNeu = 0;
        private int kostenIDNeu = 0;
        public int MehrwertsteuerAlt = 0;
        public int MehrwertsteuerNeu = 0;
        public int MehrwertsteuerNFAlt = 0;
        public int MehrwertsteuerNFNeu = 0;
        /// <summary>
        /// Primary key of the loaded mwstumstellung row. It is the WHERE condition for both Save
        /// and UpdateReferenzSteuersätze.
        /// </summary>
        private int mwStID = 0;
        public int SkontiKundenAlt = 0;
        public int SkontiKundenNeu = 0;
        public int SkontiLieferantenAlt = 0;
        public int SkontiLieferantenNeu = 0;
        /// <summary>
        /// Database IDs of the old tax keys. They are filled from the old key numbers and are the
        /// match values when articles, bill-of-material lists and customers are moved to the new
        /// keys.
        /// </summary>
        private int stSchlEinkaufAltID = 0;
        /// <summary>
        /// Numbers of the old tax keys. They come only from the validating setters, because Laden
        /// does not read them.
        /// </summary>
        private int stSchlEinkaufAltNr = 0;
        private int stSchlEinkaufNeuNr = 0;
        private int stSchlVerkaufAltID = 0;
        private int stSchlVerkaufAltNr = 0;
        private int stSchlVerkaufNeuNr = 0;
        public int VorsteuerAlt = 0;
        public int VorsteuerNeu = 0;
        private SachKontoRahmen sKR;

        /// <summary>
        /// Loading happens inside the constructor, so constructing the object throws an
        /// ApplicationException when mwstumstellung has no row for this rate type and chart of
        /// accounts.
        /// </summary>
        public Mehrwertsteuerumstellung(bool Ermäßigt, FiBuParameter FibuParam) {
			dbConn = DbConnection.Current;
			fibuParam = FibuParam;
            // The chart of accounts captured here is the one Laden filters on; all later account
            // lookups go through fibuParam.SKR again.
            sKR = fibuParam.SKR;
			ermäßigt = Ermäßigt;
            // Computes 10 to the power of (Kontonummern.ID − 4) and rounds it to an int. ID 4
            // gives 1, ID 5 gives 10 and ID 6 gives 100. ID 3 gives 0.1, which Convert.ToInt32
            // rounds to 0.
            faktor = Convert.ToInt32(Math.Pow(10, fibuParam.Kontonummern.ID - 4));
            Laden();
        }
        #region Properties
        /// <summary>
        /// Changing this after construction does not reload data. The loaded row stays the one
        /// picked at construction unless Laden is called again. The new value is still used by the
        /// DATEV lookups and by the FiBu-default branch of ÜbernehmenInFiBu.
        /// </summary>
        public bool Ermäßigt {
            set {
                ermäßigt = value;
            }
            get {
                return ermäßigt;
            }
        }
        /// <summary>
        /// Nothing in this class sets isNew to true. Save only resets it.
        /// </summary>
        public bool IsNew {
            get {
                return isNew;
            }
        }
        /// <summary>
        /// Set only through SetModified and cleared by a successful Save.
        /// </summary>
        public bool Modified {
            get {
                return isModified;
            }
        }
        public int ID {
            get {
                return mwStID;
            }
        }
        /// <summary>
        /// The setter rejects values that fail IsValidID and keeps the previous number in that
        /// case. The getter can still return 0 while no key has been chosen.
        /// </summary>
        public int StSchlEinkaufAltNr {
            get {
                return stSchlEinkaufAltNr;
            }
            set {
                if (!value.IsValidID()) {
                    throw new InvalidOperationException("Bitte wählen Sie einen Steuerschlüssel aus!".Translate());
                }
                stSchlEinkaufAltNr = value;
            }
        }
        /// <summary>
        /// Unlike the old-key setters, no validation happens here. A value that fails IsValidID is
        /// stored and only fails later, when the key is loaded or saved.
        /// </summary>
        public int StSchlEinkaufNeuNr {
            get {
                return stSchlEinkaufNeuNr;
            }
            set {
                stSchlEinkaufNeuNr = value;
            }
        }
        public int StSchlVerkaufAltNr {
            get {
                return stSchlVerkaufAltNr;
            }
            set {
                if (!value.IsValidID()) {
                    throw new InvalidOperationException("Bitte wählen Sie einen Steuerschlüssel aus!".Translate());
                }
                stSchlVerkaufAltNr = value;
            }
        }
        public int StSchlVerkaufNeuNr {
            get {
                return stSchlVerkaufNeuNr;
            }
            set {
                stSchlVerkaufNeuNr = value;
            }
        }
        #endregion
        #region IDatensatz Member
        /// <summary>
        /// Resolves tax keys, account IDs and intra-community keys without creating anything. Each
        /// step runs only while its cache is still empty (null or an invalid ID), so a second call
        /// does not reload. ÜbernehmenInArtikelstammUndKunden can run after this method instead of
        /// after ÜbernehmenInFiBu, provided the new keys and accounts already exist.
        /// </summary>
        public void DatenÜbernehmen() {
            // SteuerschlüsselLaden is called with the new key numbers that Laden read from the
            // table; its behaviour for an unknown number is not handled here.
            if (ssek == null) {
                ssek = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlEinkaufNeuNr);
            }
            if (ssvk == null) {
                ssvk = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlVerkaufNeuNr);
            }
            // The old key IDs need the old key numbers that the caller set through
            // StSchlEinkaufAltNr/StSchlVerkaufAltNr. With the default 0 the lookup runs with key
            // number 0.
            if (!stSchlEinkaufAltID.IsValidID()) {
                stSchlEinkaufAltID = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlEinkaufAltNr).ID;
            }
            if (!stSchlVerkaufAltID.IsValidID()) {
                stSchlVerkaufAltID = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlVerkaufAltNr).ID;
            }
            SachKonto KontoAlt = null;
            SachKonto KontoNeu = null;
            // The four standard accounts are required. A missing account aborts with an
            // ApplicationException, and the IDs resolved before the failure stay cached.
            if (!erlöseIDAlt.IsValidID()) {
                KontoAlt = new SachKonto(ErlöseAlt, fibuParam.SKR.ID);
                if (!KontoAlt.Kontoexistiert) {
                    throw new ApplicationException("Konto Erlöse alt konnte nicht gefunden werden. Richten Sie die Fibu. entsprechend ein".Translate());
                }
                erlöseIDAlt = KontoAlt.ID;
            }
            if (!kostenIDAlt.IsValidID()) {
                KontoAlt = new SachKonto(KostenAlt, fibuParam.SKR.ID);
                if (!KontoAlt.Kontoexistiert) {
                    throw new ApplicationException("Konto Kosten alt konnte nicht gefunden werden. Richten Sie die Fibu. entsprechend ein".Translate());
                }
                kostenIDAlt = KontoAlt.ID;
            }
            if (!erlöseIDNeu.IsValidID()) {
                kontoerlöseNeu = new SachKonto(ErlöseNeu, fibuParam.SKR.ID);
                if (!kontoerlöseNeu.Kontoexistiert) {
                    throw new ApplicationException("Konto Erlöse neu konnte nicht gefunden werden. Richten Sie die Fibu. entsprechend ein".Translate());
                }
                erlöseIDNeu = kontoerlöseNeu.ID;
            }
            if (!kostenIDNeu.IsValidID()) {
                kontokostenNeu = new SachKonto(KostenNeu, fibuParam.SKR.ID);
                if (!kontokostenNeu.Kontoexistiert) {
                    throw new ApplicationException("Konto Kosten alt konnte nicht gefunden werden. Richten Sie die Fibu. entsprechend ein".Translate());
                }
                kostenIDNeu = kontokostenNeu.ID;
            }
            // The intra-community keys are optional. Both account numbers must be valid and both
            // keys still unset. If either account does not exist, both keys stay null and the
            // matching updates in ÜbernehmenInArtikelstammUndKunden are skipped.
            if (InnergErwerbeNeu.IsValidID() && InnergErwerbeAlt.IsValidID() && sserwerbNeu == null && sserwerbAlt == null) {
                KontoNeu = new SachKonto(InnergErwerbeNeu, fibuParam.SKR.ID);
                KontoAlt = new SachKonto(InnergErwerbeAlt, fibuParam.SKR.ID);
                if (KontoNeu.Kontoexistiert && KontoAlt.Kontoexistiert) {
                    sserwerbNeu = KontoNeu.Steuerschlüssel;
                    sserwerbAlt = KontoAlt.Steuerschlüssel;
                }
            }
            if (InnergErlöseNeu.IsValidID() && InnergErlöseAlt.IsValidID() && sserlösNeu == null && sserlösAlt == null) {
                KontoNeu = new SachKonto(InnergErlöseNeu, fibuParam.SKR.ID);
                KontoAlt = new SachKonto(InnergErlöseAlt, fibuParam.SKR.ID);
                if (KontoNeu.Kontoexistiert && KontoAlt.Kontoexistiert) {
                    sserlösNeu = KontoNeu.Steuerschlüssel;
                    sserlösAlt = KontoAlt.Steuerschlüssel;
                }
            }
        }
		public void Delete() {
		}
		/// <summary>
		/// Reads the first row for the current rate type (bErmaesigt 1 or 0) and chart of accounts.
		/// If no row matches, it throws. Of the account numbers, only the Neu columns are read;
		/// NULL columns become 0.
		/// </summary>
		public void Laden() {
			string sql = "SELECT * FROM mwstumstellung WHERE bErmaesigt=" + (ermäßigt ? "1" : "0") + " AND eSKR =" + sKR.ID.ToString();
            using (IDataReaderEx dr = dbConn.getResultReaderEx(sql)) {
                if (!dr.Read()) {
                    throw new ApplicationException("Die gewünschten Umstellungsdaten konnten nicht gefunden werden.".Translate());
                }
                mwStID = dr.GetInt32("MwStID");
                Umstellungsdatum = dr.GetZephirDate("dateUmstellung");
                AlterSteuersatz = dr.GetDecimal("fpSteuersatzAlt");
                NeuerSteuersatz = dr.GetDecimal("fpSteuersatzNeu");
                ReferenzAlterSteuersatz = dr.GetDecimal("fpSteuersatzAltBeleg");
                ReferenzNeuerSteuersatz = dr.GetDecimal("fpSteuersatzNeuBeleg");
                stSchlEinkaufNeuNr = dr.GetInt32("StSchlEinkaufNeu");
                stSchlVerkaufNeuNr = dr.GetInt32("StSchlVerkaufNeu");
                KostenNeu = dr.GetNullsafeInt("KontoNeuKosten", 0);
                ErlöseNeu = dr.GetNullsafeInt("KontoNeuErloes", 0);
                InnergErlöseNeu = dr.GetNullsafeInt("KontoNeuInnerErloese", 0);
                InnergErwerbeNeu = dr.GetNullsafeInt("KontoNeuInnerErwerbe", 0);
                InnergErlöseMwStNeu = dr.GetNullsafeInt("KontoNeuInnerErloeseMwSt", 0);
                InnergErlöseVStNeu = dr.GetNullsafeInt("KontoNeuInnerErloeseVSt", 0);
                InnergErwerbeMwStNeu = dr.GetNullsafeInt("KontoNeuInnerErwerbeMwSt", 0);
                InnergErwerbeVStNeu = dr.GetNullsafeInt("KontoNeuInnerErwerbeVSt", 0);
                MehrwertsteuerNeu = dr.GetNullsafeInt("KontoNeuMwSt", 0);
                MehrwertsteuerNFNeu = dr.GetNullsafeInt("KontoNeuMwStNF", 0);
                SkontiKundenNeu = dr.GetNullsafeInt("KontoNeuSkontiKunden", 0);
                SkontiLieferantenNeu = dr.GetNullsafeInt("KontoNeuSkontiLieferanten", 0);
                VorsteuerNeu = dr.GetNullsafeInt("KontoNeuVSt", 0);
            }
        }

		public void Discard() {
		}
		/// <summary>
		/// Writes the new account numbers, new key numbers and both rates back to the row
		/// identified by ID. The referenced rates are left to UpdateReferenzSteuersätze. isNew and
		/// isModified are reset only after the commit succeeds.
		/// </summary>
		public void Save() {
            try {
                dbConn.BeginTransaction_OBSOLETE();
                Parameter[] parameter = new Parameter[] {
                    new Parameter("KontoNeuInnerErloese", DbConnection.NullsafeInt(InnergErlöseNeu)),
                    new Parameter("KontoNeuInnerErloeseMwSt", DbConnection.NullsafeInt(InnergErlöseMwStNeu)),
                    new Parameter("KontoNeuInnerErloeseVSt", DbConnection.NullsafeInt(InnergErlöseVStNeu)),
                    new Parameter("KontoNeuInnerErwerbe", DbConnection.NullsafeInt(InnergErwerbeNeu)),
                    new Parameter("KontoNeuInnerErwerbeMwSt", DbConnection.NullsafeInt(InnergErwerbeMwStNeu)),
                    new Parameter("KontoNeuInnerErwerbeVSt", DbConnection.NullsafeInt(InnergErwerbeVStNeu)),
                    new Parameter("KontoNeuSkontiLieferanten", DbConnection.NullsafeInt(SkontiLieferantenNeu)),
                    new Parameter("KontoNeuSkontiKunden", DbConnection.NullsafeInt(SkontiKundenNeu)),
                    new Parameter("KontoNeuKosten", DbConnection.NullsafeInt(KostenNeu)),
                    new Parameter("KontoNeuErloes", DbConnection.NullsafeInt(ErlöseNeu)),
                    new Parameter("KontoNeuMwStNF", DbConnection.NullsafeInt(MehrwertsteuerNFNeu)),
                    new Parameter("KontoNeuVSt", DbConnection.NullsafeInt(VorsteuerNeu)),
                    new Parameter("KontoNeuMwSt", DbConnection.NullsafeInt(MehrwertsteuerNeu)),
                    new Parameter("StSchlVerkaufNeu", stSchlVerkaufNeuNr),
                    new Parameter("StSchlEinkaufNeu", stSchlEinkaufNeuNr),
                    new Parameter("fpSteuersatzNeu", NeuerSteuersatz),
                    new Parameter("fpSteuersatzAlt", AlterSteuersatz)
                };
                dbConn.UpdateValues("mwstumstellung", "MwStID=" + ID.ToString(), parameter);
                dbConn.Commit_OBSOLETE();
                isNew = false;
                isModified = false;
            } catch (Exception ex) {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ex.Message);
            }
		}
        public void SetModified() {
			isModified = true;
        }
        #endregion
        /// <summary>
        /// Moves master data from the old tax keys to the new ones. ssek, ssvk, the old key IDs and
        /// the new account IDs must already be filled by DatenÜbernehmen or ÜbernehmenInFiBu. These
        /// updates are not wrapped in a transaction here, so a failure part-way leaves earlier
        /// tables already changed.
        /// </summary>
        public void ÜbernehmenInArtikelstammUndKunden(bool ArtikelkontenÄndern, bool StücklistenPositionenÄndern) {
            // Artikelstamm
            DbConnection.Current.UpdateValues("basisartikel", "StSchlEkID=" + stSchlEinkaufAltID.ToString(),
                new Parameter("StSchlEkID", ssek.ID));
            // Key updates run before account updates. The account update then selects by the new
            // key and also catches articles that were just switched. For example, an article on
            // old sales key ID 7 becomes new key ID 12 and afterwards gets erlöseIDNeu, along with
            // any article that already had key 12.
            DbConnection.Current.UpdateValues("basisartikel", "StSchlVKID=" + stSchlVerkaufAltID.ToString(),
                new Parameter("StSchlVKID", ssvk.ID));
            // When ArtikelkontenÄndern is false, articles keep their revenue and cost accounts and
            // only their keys change.
            if (ArtikelkontenÄndern) {
                DbConnection.Current.UpdateValues("basisartikel", "StSchlVKID=" + ssvk.ID.ToString(),
                    new Parameter("erloeskontoID", erlöseIDNeu));
                DbConnection.Current.UpdateValues("basisartikel", "StSchlEkID=" + ssek.ID.ToString(),
                    new Parameter("kostenkontoID", kostenIDNeu));
            }
            // Innergemeinschaftlich
            if (sserwerbNeu != null && sserwerbAlt != null) {
                DbConnection.Current.UpdateValues("basisartikel", "StSchlEkID=" + sserwerbAlt.ID.ToString(),
                    new Parameter("StSchlEkID", sserwerbNeu.ID));
                if (ArtikelkontenÄndern) {
                    DbConnection.Current.UpdateValues("basisartikel", "StSchlEkID=" + sserwerbNeu.ID.ToString(),
                        new Parameter("kostenkontoID", sserwerbNeu.Kostenkonto.ID));
                }
            }
            if (sserlösNeu != null && sserlösAlt != null) {
                DbConnection.Current.UpdateValues("basisartikel", "StSchlVkID=" + sserlösAlt.ID.ToString(),
                    new Parameter("StSchlVkID", sserlösNeu.ID));
                if (ArtikelkontenÄndern) {
                    DbConnection.Current.UpdateValues("basisartikel", "StSchlVkID=" + sserlösNeu.ID.ToString(),
                        new Parameter("erloeskontoID", sserlösNeu.Erlöskonto.ID));
                }
            }
            // Stücklisten
            DbConnection.Current.UpdateValues("stuecklisten", "StSchl_VK=" + stSchlVerkaufAltID.ToString(),
                new Parameter("StSchl_VK", ssvk.ID));
            if (sserlösNeu != null && sserlösAlt != null) {
                DbConnection.Current.UpdateValues("stuecklisten", "StSchl_VK=" + sserlösAlt.ID.ToString(),
                    new Parameter("StSchl_VK", sserlösNeu.ID));
            }
            if (StücklistenPositionenÄndern) {
                DbConnection.Current.UpdateValues("stklst_positionen", "StSchl_VK=" + stSchlVerkaufAltID.ToString(),
                    new Parameter("StSchl_VK", ssvk.ID));
                if (sserlösNeu != null && sserlösAlt != null) {
                    DbConnection.Current.UpdateValues("stklst_positionen", "StSchl_VK=" + sserlösAlt.ID.ToString(),
                        new Parameter("StSchl_VK", sserlösNeu.ID));
                }
            }
            //Kunden
            DbConnection.Current.UpdateValues("kunden", "StSchlID=" + stSchlEinkaufAltID.ToString(),
                new Parameter("StSchlID", ssek.ID));
            DbConnection.Current.UpdateValues("kunden", "StSchlID=" + stSchlVerkaufAltID.ToString(),
                    new Parameter("StSchlID", ssvk.ID));
            if (sserwerbNeu != null && sserwerbAlt != null) {
                DbConnection.Current.UpdateValues("kunden", "StSchlID=" + sserwerbAlt.ID.ToString(),
                    new Parameter("StSchlID", sserwerbNeu.ID));
            }
            if (sserlösNeu != null && sserlösAlt != null) {
                DbConnection.Current.UpdateValues("kunden", "StSchlID=" + sserlösAlt.ID.ToString(),
                    new Parameter("StSchlID", sserlösNeu.ID));
            }
        }

        /// <summary>
        /// Builds the new rate in the ledger. It loads every old and new account by number, copies
        /// each missing new account from its old counterpart, creates or updates the new purchase
        /// and sales keys, links the accounts back to those keys and, for the standard rate, makes
        /// them the FiBu defaults. It then does the same for intra-community revenues and
        /// acquisitions when their old account numbers are valid. It also refreshes the ID caches
        /// that ÜbernehmenInArtikelstammUndKunden relies on.
        /// </summary>
        public void ÜbernehmenInFiBu() {
            SachKonto kontoerlöseAlt = new SachKonto(ErlöseAlt, fibuParam.SKR.ID);
            // erlöseIDAlt and kostenIDAlt are overwritten unconditionally here, unlike the
            // on-demand lookup in DatenÜbernehmen.
            erlöseIDAlt = kontoerlöseAlt.ID;
            SachKonto kontokostenAlt = new SachKonto(KostenAlt, fibuParam.SKR.ID);
            kostenIDAlt = kontokostenAlt.ID;
            SachKonto kontomehrwertsteuerAlt = new SachKonto(MehrwertsteuerAlt, fibuParam.SKR.ID);
            SachKonto kontomehrwertsteuerNFAlt = new SachKonto(MehrwertsteuerNFAlt, fibuParam.SKR.ID);
            SachKonto kontovorsteuerAlt = new SachKonto(VorsteuerAlt, fibuParam.SKR.ID);
            SachKonto kontoskontikundenAlt = new SachKonto(SkontiKundenAlt, fibuParam.SKR.ID);
            SachKonto kontoskontilieferantenAlt = new SachKonto(SkontiLieferantenAlt, fibuParam.SKR.ID);
            kontoerlöseNeu = new SachKonto(ErlöseNeu, fibuParam.SKR.ID);
            kontokostenNeu = new SachKonto(KostenNeu, fibuParam.SKR.ID);
            SachKonto kontomehrwertsteuerNeu = new SachKonto(MehrwertsteuerNeu, fibuParam.SKR.ID);
            SachKonto kontomehrwertsteuerNFNeu = new SachKonto(MehrwertsteuerNFNeu, fibuParam.SKR.ID);
            SachKonto kontovorsteuerNeu = new SachKonto(VorsteuerNeu, fibuParam.SKR.ID);
            SachKonto kontoskontikundenNeu = new SachKonto(SkontiKundenNeu, fibuParam.SKR.ID);
            SachKonto kontoskontilieferantenNeu = new SachKonto(SkontiLieferantenNeu, fibuParam.SKR.ID);
            // A missing new account is created as a copy of the old one with the new number. The
            // copy is saved at once, so the keys further down can reference it. Revenue and cost
            // accounts get their description later, together with their key.
            if (!kontoerlöseNeu.Kontoexistiert) {
                kontoerlöseNeu = new SachKonto(kontoerlöseAlt);
                kontoerlöseNeu.KontoNr = ErlöseNeu;
                kontoerlöseNeu.Save();
                kontoerlöseNeu.LeaveEditmode();
            }
            erlöseIDNeu = kontoerlöseNeu.ID;
            if (!kontokostenNeu.Kontoexistiert) {
                kontokostenNeu = new SachKonto(kontokostenAlt);
                kontokostenNeu.KontoNr = KostenNeu;
                kontokostenNeu.Save();
                kontokostenNeu.LeaveEditmode();
            }
            kostenIDNeu = kontokostenNeu.ID;
            // The new VAT account gets a description built from the new rate, e.g. "Umsatzsteuer
            // 19%" when NeuerSteuersatz prints as 19.
            if (!kontomehrwertsteuerNeu.Kontoexistiert) {
                kontomehrwertsteuerNeu = new SachKonto(kontomehrwertsteuerAlt);
                kontomehrwertsteuerNeu.KontoNr = MehrwertsteuerNeu;
                kontomehrwertsteuerNeu.Bezeichnung = "Umsatzsteuer " + NeuerSteuersatz.ToString() + "%";
                kontomehrwertsteuerNeu.Save();
                kontomehrwertsteuerNeu.LeaveEditmode();
            }
            if (!kontomehrwertsteuerNFNeu.Kontoexistiert) {
                kontomehrwertsteuerNFNeu = new SachKonto(kontomehrwertsteuerNFAlt);
                kontomehrwertsteuerNFNeu.KontoNr = MehrwertsteuerNFNeu;
                kontomehrwertsteuerNFNeu.Bezeichnung = "Umsatzsteuer NF " + NeuerSteuersatz.ToString() + "%";
                kontomehrwertsteuerNFNeu.Save();
                kontomehrwertsteuerNFNeu.LeaveEditmode();
            }
            if (!kontovorsteuerNeu.Kontoexistiert) {
                kontovorsteuerNeu = new SachKonto(kontovorsteuerAlt);
                kontovorsteuerNeu.KontoNr = VorsteuerNeu;
                kontovorsteuerNeu.Bezeichnung = "Vorsteuer " + NeuerSteuersatz.ToString() + "%";
                kontovorsteuerNeu.Save();
                kontovorsteuerNeu.LeaveEditmode();
            }
            if (!kontoskontikundenNeu.Kontoexistiert) {
                kontoskontikundenNeu = new SachKonto(kontoskontikundenAlt);
                kontoskontikundenNeu.KontoNr = SkontiKundenNeu;
                kontoskontikundenNeu.Bezeichnung = "Skonti " + NeuerSteuersatz.ToString() + "% USt";
                kontoskontikundenNeu.Save();
                kontoskontikundenNeu.LeaveEditmode();
            }
            if (!kontoskontilieferantenNeu.Kontoexistiert) {
                kontoskontilieferantenNeu = new SachKonto(kontoskontilieferantenAlt);
                kontoskontilieferantenNeu.KontoNr = SkontiLieferantenNeu;
                kontoskontilieferantenNeu.Bezeichnung = "Skonti " + NeuerSteuersatz.ToString() + "% VSt";
                kontoskontilieferantenNeu.Save();
                kontoskontilieferantenNeu.LeaveEditmode();
            }
            // Neue Steuerschlüssel in FiBu Konfiguration anlegen
            Steuerschlüssel stSchlAltEinkauf = null;
            // The old key numbers must have been set through the validating setters. Their IDs are
            // stored for the later master-data update.
            Steuerschlüssel stSchlAltVerkauf = null;
            stSchlAltEinkauf = Steuerschlüssel.SteuerschlüsselLaden(User.Current, this.stSchlEinkaufAltNr);
            stSchlEinkaufAltID = stSchlAltEinkauf.ID;
            stSchlAltVerkauf = Steuerschlüssel.SteuerschlüsselLaden(User.Current, this.stSchlVerkaufAltNr);
            stSchlVerkaufAltID = stSchlAltVerkauf.ID;
            // If loading the new purchase key throws, the exception is swallowed and ssek keeps
            // its previous value, which may come from an earlier DatenÜbernehmen. A copy of the
            // old purchase key is built only when ssek is still null.
            try {
                ssek = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlEinkaufNeuNr);
            } catch {
            }
            if (ssek == null) {
                ssek = new Steuerschlüssel(stSchlAltEinkauf);
            }
            int datevID = 0;
            // Reads DatevStSchlID from the datevsteuerschluessel row whose Nummer depends on
            // ermäßigt, and takes the first value. If there is no row, indexing [0] or the
            // conversion throws before anything is saved for this key.
            datevID = Convert.ToInt32(dbConn.getSingleColumn("SELECT DatevStSchlID FROM datevsteuerschluessel WHERE Nummer =" + (ermäßigt ? "8" : "9"))[0]);
            ssek.DatevID = datevID;
            ssek.StSchlNr = stSchlEinkaufNeuNr;
            ssek.Steuersatz = NeuerSteuersatz;
            ssek.VstKonto = kontovorsteuerNeu;
            ssek.Kostenkonto = kontokostenNeu;
            ssek.SkontoKonto = kontoskontilieferantenNeu;
            ssek.Bezeichnung = "Vorsteuer " + NeuerSteuersatz.ToString() + "%";
            // The key is saved after its accounts exist. The accounts are pointed at the key only
            // afterwards, because each side references the other.
            ssek.Save();
            // The sales key follows the same load, swallow and copy pattern as the purchase key,
            // with its own DATEV row number.
            try {
                ssvk = Steuerschlüssel.SteuerschlüsselLaden(User.Current, stSchlVerkaufNeuNr);
            } catch {
            }
            if (ssvk == null) {
                ssvk = new Steuerschlüssel(stSchlAltVerkauf);
            }
            datevID = Convert.ToInt32(dbConn.getSingleColumn("SELECT DatevStSchlID FROM datevsteuerschluessel WHERE Nummer =" + (ermäßigt ? "2" : "3"))[0]);
            ssvk.DatevID = datevID;
            ssvk.StSchlNr = stSchlVerkaufNeuNr;
            ssvk.Steuersatz = NeuerSteuersatz;
            ssvk.Erlöskonto = kontoerlöseNeu;
            ssvk.MwStKonto = kontomehrwertsteuerNeu;
            ssvk.MwStNFKonto = kontomehrwertsteuerNFNeu;
            ssvk.SkontoKonto = kontoskontikundenNeu;
            ssvk.Bezeichnung = "Umsatzsteuer " + NeuerSteuersatz.ToString() + "%";
            ssvk.Save();
            // Second pass over accounts saved earlier. The edit mode is reopened so that
            // description, automatic-account flag and key can be set now that ssvk and ssek have
            // IDs. For example, with rates printing as 19 and 16 the revenue account becomes
            // "Erlöse 19/16% USt".
            kontoerlöseNeu.QueryEditmode();
            kontoerlöseNeu.Bezeichnung = "Erlöse " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "% USt";
            kontoerlöseNeu.Automatikkonto = true;
            kontoerlöseNeu.Steuerschlüssel = ssvk;
            kontoerlöseNeu.Save();
            kontoerlöseNeu.LeaveEditmode();
            kontoskontikundenNeu.QueryEditmode();
            kontoskontikundenNeu.Steuerschlüssel = ssvk;
            kontoskontikundenNeu.Save();
            kontoskontikundenNeu.LeaveEditmode();
            kontokostenNeu.QueryEditmode();
            kontokostenNeu.Bezeichnung = "Wareneingang " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "% VSt";
            kontokostenNeu.Automatikkonto = true;
            kontokostenNeu.Steuerschlüssel = ssek;
            kontokostenNeu.Save();
            kontokostenNeu.LeaveEditmode();
            kontoskontilieferantenNeu.QueryEditmode();
            kontoskontilieferantenNeu.Steuerschlüssel = ssek;
            kontoskontilieferantenNeu.Save();
            kontoskontilieferantenNeu.LeaveEditmode();
            // Only the standard rate replaces the default keys and accounts in the FiBu
            // parameters. A reduced-rate change leaves them untouched.
            if (!ermäßigt) {
                fibuParam.QueryEditmode();
                fibuParam.SteuerschlüsselEinkauf = ssek;
                fibuParam.SteuerschlüsselVerkauf = ssvk;
                fibuParam.Erlöskonto = kontoerlöseNeu;
                fibuParam.Kostenkonto = kontokostenNeu;
                fibuParam.MwStkonto = kontomehrwertsteuerNeu;
                fibuParam.Vorsteuerkonto = kontovorsteuerNeu;
                fibuParam.KuSkontikonto = kontoskontikundenNeu;
                fibuParam.LiSkontikonto = kontoskontilieferantenNeu;
                fibuParam.Save();
                fibuParam.LeaveEditmode();
            }

            // Innergemeinschaftliche Konten
            if (InnergErlöseAlt.IsValidID()) {
                // The old key is taken from the old revenue account. It is later the match value
                // for the master-data update.
                SachKonto kontoinnergerlöseAlt = new SachKonto(InnergErlöseAlt, fibuParam.SKR.ID);
                SachKonto kontoinnergerlöseMwStAlt = new SachKonto(InnergErlöseMwStAlt, fibuParam.SKR.ID);
                SachKonto kontoinnergerlöseVStAlt = new SachKonto(InnergErlöseVStAlt, fibuParam.SKR.ID);
                sserlösAlt = kontoinnergerlöseAlt.Steuerschlüssel;
                SachKonto kontoinnergerlöseNeu = new SachKonto(InnergErlöseNeu, fibuParam.SKR.ID);
                SachKonto kontoinnergerlöseMwStNeu = new SachKonto(InnergErlöseMwStNeu, fibuParam.SKR.ID);
                SachKonto kontoinnergerlöseVStNeu = new SachKonto(InnergErlöseVStNeu, fibuParam.SKR.ID);
                // The new VAT and input-tax sub-accounts are created first, because the new
                // revenue account references them as MwStKonto and VstKonto.
                if (!kontoinnergerlöseMwStNeu.Kontoexistiert) {
                    kontoinnergerlöseMwStNeu = new SachKonto(kontoinnergerlöseMwStAlt);
                    kontoinnergerlöseMwStNeu.KontoNr = InnergErlöseMwStNeu;
                    kontoinnergerlöseMwStNeu.Bezeichnung = "Umsatzsteuer aus innerg. Erlös " + NeuerSteuersatz.ToString() + "% USt";
                    kontoinnergerlöseMwStNeu.Save();
                    kontoinnergerlöseMwStNeu.LeaveEditmode();
                }
                if (!kontoinnergerlöseVStNeu.Kontoexistiert) {
                    kontoinnergerlöseVStNeu = new SachKonto(kontoinnergerlöseVStAlt);
                    kontoinnergerlöseVStNeu.KontoNr = InnergErlöseVStNeu;
                    kontoinnergerlöseVStNeu.Bezeichnung = "Vorsteuer aus innerg. Erlös " + NeuerSteuersatz.ToString() + "% USt";
                    kontoinnergerlöseVStNeu.Save();
                    kontoinnergerlöseVStNeu.LeaveEditmode();
                }
                // A copied revenue account is not saved here. The QueryEditmode/Save pair below
                // stores it with its follow-up-posting settings.
                if (!kontoinnergerlöseNeu.Kontoexistiert) {
                    kontoinnergerlöseNeu = new SachKonto(kontoinnergerlöseAlt);
                    kontoinnergerlöseNeu.KontoNr = InnergErlöseNeu;
                }
                kontoinnergerlöseNeu.QueryEditmode();
                kontoinnergerlöseNeu.Bezeichnung = "Innergemeinschaftliche Erlöse " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "% USt";
                kontoinnergerlöseNeu.Folgebuchung = true;
                kontoinnergerlöseNeu.MwStKonto = kontoinnergerlöseMwStNeu;
                kontoinnergerlöseNeu.VstKonto = kontoinnergerlöseVStNeu;
                kontoinnergerlöseNeu.Save();
                kontoinnergerlöseNeu.LeaveEditmode();
                // Looks for an existing account with follow-up accounts for the new rate (revenue
                // side). If one with a valid key is found, that key and its SkontoKonto and
                // MwStNFKonto are reused and updated. Otherwise copies are made from the old
                // revenue account's key.
                SachKonto kontoinnergerlöseSkontiNeu = SachKonto.KontoMitFolgekonten(NeuerSteuersatz, true);
                SachKonto kontoinnergerlösineMwStNFNeu = null;
                SachKonto kontoinnergerlösineNeu = null;
                // Reset so that a key left over from DatenÜbernehmen is not reused when no
                // matching account exists.
                sserlösNeu = null;
                if (kontoinnergerlöseSkontiNeu != null && kontoinnergerlöseSkontiNeu.SteuerschlüsselID.IsValidID()) {
                    // The variable kontoinnergerlösineMwStNFNeu holds the key's SkontoKonto and is
                    // labelled as the skonto account. kontoinnergerlösineNeu holds the
                    // MwStNFKonto.
                    kontoinnergerlösineMwStNFNeu = (SachKonto)kontoinnergerlöseSkontiNeu.Steuerschlüssel.SkontoKonto;
                    kontoinnergerlösineNeu = (SachKonto)kontoinnergerlöseSkontiNeu.Steuerschlüssel.MwStNFKonto;
                    sserlösNeu = kontoinnergerlöseSkontiNeu.Steuerschlüssel;
                }
                if (kontoinnergerlösineMwStNFNeu == null) {
                    kontoinnergerlösineMwStNFNeu = new SachKonto((SachKonto)kontoinnergerlöseAlt.Steuerschlüssel.SkontoKonto);
                } else {
                    kontoinnergerlösineMwStNFNeu.QueryEditmode();
                }
                kontoinnergerlösineMwStNFNeu.Bezeichnung = "Skonti innerg. Erlös " + NeuerSteuersatz.ToString() + "% USt";
                kontoinnergerlösineMwStNFNeu.Folgebuchung = true;
                kontoinnergerlösineMwStNFNeu.MwStKonto = kontoinnergerlöseMwStNeu;
                kontoinnergerlösineMwStNFNeu.VstKonto = kontoinnergerlöseVStNeu;
                kontoinnergerlösineMwStNFNeu.Save();
                kontoinnergerlösineMwStNFNeu.LeaveEditmode();
                if (kontoinnergerlösineNeu == null) {
                    kontoinnergerlösineNeu = new SachKonto((SachKonto)kontoinnergerlöseAlt.Steuerschlüssel.MwStNFKonto);
                } else {
                    kontoinnergerlösineNeu.QueryEditmode();
                }
                kontoinnergerlösineNeu.Bezeichnung = "Umsatzsteuer nicht fällig " + NeuerSteuersatz.ToString() + "% USt";
                kontoinnergerlösineNeu.Save();
                kontoinnergerlösineNeu.LeaveEditmode();
                // A new revenue key is copied from the old revenue account's key only when no
                // existing key was found. Its accounts are replaced with the new ones before
                // saving.
                if (sserlösNeu == null) {
                    sserlösNeu = new Steuerschlüssel(kontoinnergerlöseAlt.Steuerschlüssel);
                }
                sserlösNeu.Bezeichnung = "Innerg. Erlös " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "%";
                sserlösNeu.Erlöskonto = kontoinnergerlöseNeu;
                sserlösNeu.MwStKonto = kontoinnergerlöseMwStNeu;
                sserlösNeu.MwStNFKonto = kontoinnergerlösineNeu;
                sserlösNeu.SkontoKonto = kontoinnergerlösineMwStNFNeu;
                sserlösNeu.Save();
                // After the key is saved, the revenue and skonto accounts are pointed at it. This
                // closes the two-way link in the same order as for the standard keys.
                kontoinnergerlöseNeu.QueryEditmode();
                kontoinnergerlöseNeu.Steuerschlüssel = sserlösNeu;
                kontoinnergerlöseNeu.Save();
                kontoinnergerlöseNeu.LeaveEditmode();
                kontoinnergerlösineMwStNFNeu.QueryEditmode();
                kontoinnergerlösineMwStNFNeu.Steuerschlüssel = sserlösNeu;
                kontoinnergerlösineMwStNFNeu.Save();
                kontoinnergerlösineMwStNFNeu.LeaveEditmode();
            }
            // Mirrors the revenue block for intra-community acquisitions. Differences:
            // KontoMitFolgekonten is asked with false, only a SkontoKonto is reused from a found
            // key, and the key gets Kostenkonto and VstKonto instead of revenue and VAT accounts.
            if (InnergErwerbeAlt.IsValidID()) {
                SachKonto kontoinnergerwerbAlt = new SachKonto(InnergErwerbeAlt, fibuParam.SKR.ID);
                SachKonto kontoinnergerwerbMwStAlt = new SachKonto(InnergErwerbeMwStAlt, fibuParam.SKR.ID);
                SachKonto kontoinnergerwerbVStAlt = new SachKonto(InnergErwerbeVStAlt, fibuParam.SKR.ID);
                SachKonto kontoinnergerwerbNeu = new SachKonto(InnergErwerbeNeu, fibuParam.SKR.ID);
                SachKonto kontoinnergerwerbMwStNeu = new SachKonto(InnergErwerbeMwStNeu, fibuParam.SKR.ID);
                SachKonto kontoinnergerwerbVStNeu = new SachKonto(InnergErwerbeVStNeu, fibuParam.SKR.ID);
                sserwerbAlt = kontoinnergerwerbAlt.Steuerschlüssel;
                if (!kontoinnergerwerbMwStNeu.Kontoexistiert) {
                    kontoinnergerwerbMwStNeu = new SachKonto(kontoinnergerwerbMwStAlt);
                    kontoinnergerwerbMwStNeu.KontoNr = InnergErwerbeMwStNeu;
                    kontoinnergerwerbMwStNeu.Bezeichnung = "Umsatzsteuer aus innerg. Erwerb " + NeuerSteuersatz.ToString() + "% VSt";
                    kontoinnergerwerbMwStNeu.Save();
                    kontoinnergerwerbMwStNeu.LeaveEditmode();
                }
                if (!kontoinnergerwerbVStNeu.Kontoexistiert) {
                    kontoinnergerwerbVStNeu = new SachKonto(kontoinnergerwerbVStAlt);
                    kontoinnergerwerbVStNeu.KontoNr = InnergErwerbeVStNeu;
                    kontoinnergerwerbVStNeu.Bezeichnung = "Vorsteuer aus innerg. Erwerb " + NeuerSteuersatz.ToString() + "% VSt";
                    kontoinnergerwerbVStNeu.Save();
                    kontoinnergerwerbVStNeu.LeaveEditmode();
                }
                if (!kontoinnergerwerbNeu.Kontoexistiert) {
                    kontoinnergerwerbNeu = new SachKonto(kontoinnergerwerbAlt);
                    kontoinnergerwerbNeu.KontoNr = InnergErwerbeNeu;
                }
                kontoinnergerwerbNeu.QueryEditmode();
                kontoinnergerwerbNeu.Bezeichnung = "Innergemeinschaftliche Erwerbe " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "% VSt";
                kontoinnergerwerbNeu.Folgebuchung = true;
                kontoinnergerwerbNeu.MwStKonto = kontoinnergerwerbMwStNeu;
                kontoinnergerwerbNeu.VstKonto = kontoinnergerwerbVStNeu;
                kontoinnergerwerbNeu.Save();
                kontoinnergerwerbNeu.LeaveEditmode();
                SachKonto kontoinnergerwerbSkontiNeu = SachKonto.KontoMitFolgekonten(NeuerSteuersatz, false);
                SachKonto kontoinnergerwerbineNeu = null;
                // Reset for the same reason as sserlösNeu, so that only a key found for the new
                // rate, or a fresh copy, is used.
                sserwerbNeu = null;
                if (kontoinnergerwerbSkontiNeu != null && kontoinnergerwerbSkontiNeu.SteuerschlüsselID.IsValidID()) {
                    kontoinnergerwerbineNeu = (SachKonto)kontoinnergerwerbSkontiNeu.Steuerschlüssel.SkontoKonto;
                    sserwerbNeu = kontoinnergerwerbSkontiNeu.Steuerschlüssel;
                }
                if (kontoinnergerwerbineNeu == null) {
                    kontoinnergerwerbineNeu = new SachKonto((SachKonto)kontoinnergerwerbAlt.Steuerschlüssel.SkontoKonto);
                } else {
                    kontoinnergerwerbineNeu.QueryEditmode();
                }
                kontoinnergerwerbineNeu.Bezeichnung = "Skonti innerg. Erwerb " + NeuerSteuersatz.ToString() + "% VSt";
                kontoinnergerwerbineNeu.Folgebuchung = true;
                kontoinnergerwerbineNeu.MwStKonto = kontoinnergerwerbMwStNeu;
                kontoinnergerwerbineNeu.VstKonto = kontoinnergerwerbVStNeu;
                kontoinnergerwerbineNeu.Save();
                kontoinnergerwerbineNeu.LeaveEditmode();
                if (sserwerbNeu == null) {
                    sserwerbNeu = new Steuerschlüssel(kontoinnergerwerbAlt.Steuerschlüssel);
                }
                sserwerbNeu.Bezeichnung = "Innerg. Erwerbe " + NeuerSteuersatz.ToString() + "/" + AlterSteuersatz.ToString() + "%";
                sserwerbNeu.Kostenkonto = kontoinnergerwerbNeu;
                sserwerbNeu.VstKonto = kontoinnergerwerbVStNeu;
                sserwerbNeu.SkontoKonto = kontoinnergerwerbineNeu;
                sserwerbNeu.Save();
                kontoinnergerwerbNeu.QueryEditmode();
                kontoinnergerwerbNeu.Steuerschlüssel = sserwerbNeu;
                kontoinnergerwerbNeu.Save();
                kontoinnergerwerbNeu.LeaveEditmode();
                kontoinnergerwerbineNeu.QueryEditmode();
                kontoinnergerwerbineNeu.Steuerschlüssel = sserwerbNeu;
                kontoinnergerwerbineNeu.Save();
                kontoinnergerwerbineNeu.LeaveEditmode();
            }
        }
        /// <summary>
        /// Writes the two referenced rates to the row identified by ID. Unlike Save, it runs
        /// without a transaction and does not touch isModified.
        /// </summary>
        public void UpdateReferenzSteuersätze() {
            Parameter[] parameter = new Parameter[2];
            parameter[0] = new Parameter("fpSteuersatzNeuBeleg", ReferenzNeuerSteuersatz);
            parameter[1] = new Parameter("fpSteuersatzAltBeleg", ReferenzAlterSteuersatz);
            dbConn.UpdateValues("mwstumstellung", "MwStID=" + ID.ToString(), parameter);
        }

        public void UpdateUstVaKontenzuordnung() {
        }
        public void VorlageBelegeUmstellen() {
        }
    }
}
