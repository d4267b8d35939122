/*
 * Represents one row of the ecodmsdokumente table as an editable object that also carries ecoDMS
 * classification data. The static loaders run a SELECT joined to the document-type and status
 * tables and build one object per row. Instances change fields in memory, and Speichern or Löschen
 * then writes them through the database connection captured when the object was created.
 * DokumenteLadenHistorie follows FolgeDmsID links backwards by calling itself, and collects a
 * document together with all its predecessors into one list. The dynamic classification accessors
 * need both DokumentInfo and KlassifizierungsDetails to be set before they are called.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Dokumentenverwaltung;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;

namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDmsDokument : DmsDokument, IEcoDmsDokument
	{
		private string dokumentart;

		private string dokumentstatus;

		/// <summary>
		/// Taken from the current user once, when the instance is created, so Speichern and Löschen
		/// use this connection even if the current user changes later. The static methods instead
		/// read User.Current at call time.
		/// </summary>
		private DatabaseLibrary.DbConnection dbConn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;
		/// <summary>
		/// Built once for the whole type under the system temp folder. Every instance shares this
		/// path.
		/// </summary>
		public static string TempVerzeichnispfad { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZephirAnzeigeDMS");

		/// <summary>
		/// Holds the classification values keyed by detail ID. AktualisiereKlassifizierung and the
		/// dynamic value methods read it without a null check.
		/// </summary>
		public Daten.Basis.Dms.ecoDms.DTOs.EcoDmsDocumentInfo DokumentInfo { get; set; }
        public WindowsControlLibrary.Belege.BelegTyp Belegtyp { get; set; }
        public DmsOrdnerEnum Ordner { get; set; }

		public DateTime DatumArchiv { get; set; }

		public DateTime Änderungsdatum { get; set; }

		public DateTime? BelegDatum { get; set; }

		public DateTime? GültigAbDatum { get; set; }

		public DateTime? GültigBisDatum { get; set; }

		public DateTime? WiedervorlageDatum { get; set; }

		public bool ERechnung { get; set; }

		public bool Geladen { get; set; }

        public bool Gültig
        {
            get
            {
                // Both bounds are compared by date only, so the time of day is ignored, and a null
                // or DateTime.MinValue bound counts as open. The loaders map NULL columns to
                // MinValue, so loaded rows reach the MinValue case. Example: today is the 10th,
                // GültigAb is the 5th and GültigBis is the 10th, so the result is true. If
                // GültigBis were the 9th, the result would be false.
                if ((!GültigBisDatum.HasValue || (GültigBisDatum.GetValueOrDefault().Date == DateTime.MinValue || GültigBisDatum.GetValueOrDefault().Date >= DateTime.Now.Date)) && (!GültigAbDatum.HasValue || GültigAbDatum.GetValueOrDefault().Date == DateTime.MinValue || GültigAbDatum.GetValueOrDefault().Date <= DateTime.Now.Date))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// A null GültigAbDatum becomes DateTime.MinValue here, so it never counts as in the
        /// future.
        /// </summary>
        public bool GültigAbInZukunft => GültigAbDatum.GetValueOrDefault().Date > DateTime.Now.Date;
		public bool Inkonsistent { get; set; }

		public bool Original { get; set; }

		public int DokartID { get; set; }

		public int DokstatusID { get; set; }

        /// <summary>
        /// Not stored separately; it always reflects the current Ordner.
        /// </summary>
        public int HauptordnerID => this.Ordner.ID;

        public int KlassifizierungsdokumentID { get; set; }

		public int UnterordnerID { get; set; }

		public long Dateigröße { get; set; }

		public string Ansprechpartnername { get; set; }

		public string Belegnummer { get; set; }

		public string Beschreibung { get; set; }

		public string ComputerName { get; set; }

		public string Dateiname { get; set; }

		public string DateiTyp { get; set; }

		public string DatensatzNummer { get; set; }

		/// <summary>
		/// The setter removes every occurrence of "ZA-" from the text, so "ZA-Rechnung" is stored
		/// and returned as "Rechnung". A null value is stored as null.
		/// </summary>
		public string Dokumentart
		{
			get
			{
				return this.dokumentart;
			}
			set
			{
				if (value != null)
				{
					value = value.Replace("ZA-", "");
				}
				this.dokumentart = value;
			}
		}

		public string Dokumentstatus
		{
			get
			{
				return this.dokumentstatus;
			}
			set
			{
				this.dokumentstatus = value;
			}
		}

		public string Firma { get; set; }

		public string Hauptbelegnummer { get; set; }

		public string Kundennummer { get; set; }

		public string Rechnungsnummer { get; set; }

		public string Revision { get; set; }

        public IEnumerable<EcoDmsClassificationDetails> KlassifizierungsDetails { get; set; }

        public EcoDmsDokument() : base("") { }
		public EcoDmsDokument(int DMSID, int KlassifizierungsdokumentID) : base("")
		{
			this.DmsID = DMSID;
			this.KlassifizierungsdokumentID = KlassifizierungsdokumentID;
		}
		/// <summary>
		/// Assigns each argument to its property one to one. Name goes to Ansprechpartnername, and
		/// Dokart passes through the Dokumentart setter. DokumentInfo and KlassifizierungsDetails
		/// are left unset.
		/// </summary>
		public EcoDmsDokument(int DMSID, int KlassifizierungsdokumentID, DmsOrdnerEnum Ordner, int? ObjektID, string Dateiname, long Dateigröße, string DateiTyp, DateTime DatumGeändert, DateTime DatumArchiv, string ComputerName, DateTime? GültigAbDatum, DateTime? GültigBisDatum, DateTime? WiedervorlageDatum, string Beschreibung, int DokartID, DateTime? BelegDatum, bool Original, int DokstatusID, string Belegnummer, string Firma, string Kundennummer, string Name, string Rechnungsnummer, string Revision, string Hauptbelegnummer, string Dokart, string DokStatus, int UnterordnerID, string DatensatzNummer, int FolgeDMSID, bool ERechnung, WindowsControlLibrary.Belege.BelegTyp Belegtyp) : base(Dateiname)
		{
			this.DmsID = DMSID;
			this.KlassifizierungsdokumentID = KlassifizierungsdokumentID;
			// ObjektID must have a value, because reading Value on an empty nullable throws
			// InvalidOperationException. The loaders always wrap the column in a non-null int?.
			this.DatensatzID = ObjektID.Value;
			this.Dateiname = Dateiname;
			this.Änderungsdatum = DatumGeändert;
			this.DatumArchiv = DatumArchiv;
			this.ComputerName = ComputerName;
			this.DateiTyp = DateiTyp;
			this.Dateigröße = Dateigröße;
			this.GültigAbDatum = GültigAbDatum;
			this.GültigBisDatum = GültigBisDatum;
			this.Ordner = Ordner;
			this.WiedervorlageDatum = WiedervorlageDatum;
			this.Beschreibung = Beschreibung;
			this.DokartID = DokartID;
			this.BelegDatum = BelegDatum;
			this.Original = Original;
			this.DokstatusID = DokstatusID;
			this.Belegnummer = Belegnummer;
			this.Firma = Firma;
			this.Kundennummer = Kundennummer;
			this.Ansprechpartnername = Name;
			this.Rechnungsnummer = Rechnungsnummer;
			this.Revision = Revision;
			this.Hauptbelegnummer = Hauptbelegnummer;
			this.Dokumentart = Dokart;
			this.Dokumentstatus = DokStatus;
			this.UnterordnerID = UnterordnerID;
			this.DatensatzNummer = DatensatzNummer;
			this.FolgeDmsID = FolgeDMSID;
			this.ERechnung = ERechnung;
            this.Belegtyp = Belegtyp;
		}

        /// <summary>
        /// Replaces the classification only when the incoming info has the same ID as the current
        /// one, and otherwise returns without doing anything. The current DokumentInfo must already
        /// be set for the comparison.
        /// </summary>
        public void AktualisiereKlassifizierung(EcoDmsDocumentInfo DokumentInfo)
        {
            if (DokumentInfo.ID != this.DokumentInfo.ID)
                return;
            this.DokumentInfo = DokumentInfo;
        }

        /// <summary>
        /// Resolves the display name to a classification detail, then looks up that detail's ID in
        /// DokumentInfo.KlassifizierungsWerte. It returns null when either the name or the value is
        /// missing.
        /// </summary>
        public object LadeDynamischenKlassifizierungswert(string Name)
        {
            // SingleOrDefault throws InvalidOperationException if two details share the same name.
            var details = KlassifizierungsDetails.SingleOrDefault(k => k.Name == Name);
            if (details == null)
                return null;
            if (DokumentInfo.KlassifizierungsWerte.TryGetValue(details.ID, out var result))
                return result;
            return null;
        }

        /// <summary>
        /// Deletes by DmsID alone when KlassifizierungsdokumentID is not a valid ID, which removes
        /// every row with that DmsID. Otherwise it narrows the match to the one clDocID. Speichern
        /// builds the same filter for updates.
        /// </summary>
        public void Löschen()
        {
            dbConn.DeleteRow("ecodmsdokumente", "DmsID = " + DmsID.ToString() + (DatensatzToolkit.IsValidID(KlassifizierungsdokumentID) ? " AND clDocID = " + KlassifizierungsdokumentID.ToString() : ""));
        }
        /// <summary>
        /// Changes only the in-memory Revision, so Speichern must be called afterwards to persist
        /// it.
        /// </summary>
        public void RevisionErhöhen()
        {
            Revision = DokDokument.Revisionerhöhen(Revision);
        }
        /// <summary>
        /// Mirror of LadeDynamischenKlassifizierungswert. An unknown name is ignored, and a known
        /// one adds or overwrites the entry with the value's string form. Wert must not be null,
        /// because ToString is called on it.
        /// </summary>
        public void SetzeDynamischenKlassifizierungswert(string Name, object Wert)
        {
            var details = KlassifizierungsDetails.SingleOrDefault(k => k.Name == Name);
            if (details == null)
                return;
            DokumentInfo.KlassifizierungsWerte[details.ID] = Wert.ToString();
        }

        /// <summary>
        /// Neu chooses between INSERT and UPDATE. The key columns DmsID and clDocID are written
        /// only on insert. An update keeps them and rewrites every other column from the current
        /// properties.
        /// </summary>
        public void Speichern(bool Neu)
		{
			try
			{
				// The single write runs inside a transaction, so a failure is rolled back before
				// the exception leaves this method.
				dbConn.BeginTransaction_OBSOLETE();
				if (Neu)
				{
					dbConn.InsertValues("ecodmsdokumente", new DatabaseLibrary.Parameter("DmsID", DmsID),
                                                       new DatabaseLibrary.Parameter("clDocID", KlassifizierungsdokumentID),
                                                       new DatabaseLibrary.Parameter("eTabellenname", Ordner),
                                                       new DatabaseLibrary.Parameter("DatensatzID", DatensatzID),
                                                       new DatabaseLibrary.Parameter("aDateiname", Dateiname),
                                                       new DatabaseLibrary.Parameter("DateigroesseBytes", Dateigröße),
                                                       new DatabaseLibrary.Parameter("aDateityp", DateiTyp),
                                                       new DatabaseLibrary.Parameter("dateGeaendert", Änderungsdatum),
                                                       new DatabaseLibrary.Parameter("dateArchiviert", DatumArchiv),
                                                       new DatabaseLibrary.Parameter("aComputername", ComputerName),
                                                       new DatabaseLibrary.Parameter("dateGueltigAb", GültigAbDatum),
                                                       new DatabaseLibrary.Parameter("dateGueltigBis", GültigBisDatum),
                                                       new DatabaseLibrary.Parameter("dateWiedervorlage", WiedervorlageDatum),
                                                       new DatabaseLibrary.Parameter("aBeschreibung", Beschreibung),
                                                       new DatabaseLibrary.Parameter("dokArtID", DokartID),
                                                       new DatabaseLibrary.Parameter("datebelegdatum", BelegDatum),
                                                       new DatabaseLibrary.Parameter("bOriginal", Original),
                                                       new DatabaseLibrary.Parameter("dokStatusID", DokstatusID),
                                                       new DatabaseLibrary.Parameter("bERechnung", ERechnung),
                                                       new DatabaseLibrary.Parameter("aBelegnummer", Belegnummer),
                                                       new DatabaseLibrary.Parameter("aFirma", Firma),
                                                       new DatabaseLibrary.Parameter("aKundenNr", Kundennummer),
                                                       new DatabaseLibrary.Parameter("aName", Ansprechpartnername),
                                                       new DatabaseLibrary.Parameter("aRechnungsNr", Rechnungsnummer),
                                                       new DatabaseLibrary.Parameter("aRevision", Revision),
                                                       new DatabaseLibrary.Parameter("HauptbelegNr", Hauptbelegnummer),
                                                       new DatabaseLibrary.Parameter("UnterordnerID", DatabaseLibrary.DbConnection.NullsafeInt(UnterordnerID)),
                                                       new DatabaseLibrary.Parameter("aDatensatzNummer", DatabaseLibrary.DbConnection.NullsafeString(DatensatzNummer)),
                                                       new DatabaseLibrary.Parameter("FolgeDmsID", DatabaseLibrary.DbConnection.NullsafeInt(FolgeDmsID)));
				}
				else
				{
					// The WHERE filter is the same as in Löschen. Without a valid
					// KlassifizierungsdokumentID, every row with this DmsID receives the same
					// values.
					dbConn.UpdateValues("ecodmsdokumente", "DmsID = " + DmsID.ToString() + (DatensatzToolkit.IsValidID(KlassifizierungsdokumentID) ? " AND clDocID = " + KlassifizierungsdokumentID.ToString() : ""), new DatabaseLibrary.Parameter("eTabellenname", Ordner),
																																									  new DatabaseLibrary.Parameter("DatensatzID", DatensatzID),
																																									  new DatabaseLibrary.Parameter("aDateiname", Dateiname),
																																									  new DatabaseLibrary.Parameter("DateigroesseBytes", Dateigröße),
																																									  new DatabaseLibrary.Parameter("aDateityp", DateiTyp),
																																									  new DatabaseLibrary.Parameter("dateGeaendert", Änderungsdatum),
																																									  new DatabaseLibrary.Parameter("dateArchiviert", DatumArchiv),
																																									  new DatabaseLibrary.Parameter("aComputername", ComputerName),
																																									  new DatabaseLibrary.Parameter("dateGueltigAb", GültigAbDatum),
																																									  new DatabaseLibrary.Parameter("dateGueltigBis", GültigBisDatum),
																																									  new DatabaseLibrary.Parameter("dateWiedervorlage", WiedervorlageDatum),
																																									  new DatabaseLibrary.Parameter("aBeschreibung", Beschreibung),
																																									  new DatabaseLibrary.Parameter("dokArtID", DokartID),
																																									  new DatabaseLibrary.Parameter("datebelegdatum", BelegDatum),
																																									  new DatabaseLibrary.Parameter("bOriginal", Original),
																																									  new DatabaseLibrary.Parameter("dokStatusID", DokstatusID),
																																									  new DatabaseLibrary.Parameter("bERechnung", ERechnung),
																																									  new DatabaseLibrary.Parameter("aBelegnummer", Belegnummer),
																																									  new DatabaseLibrary.Parameter("aFirma", Firma), new DatabaseLibrary.Parameter("aKundenNr", Kundennummer),
																																									  new DatabaseLibrary.Parameter("aName", Ansprechpartnername),
																																									  new DatabaseLibrary.Parameter("aRechnungsNr", Rechnungsnummer),
																																									  new DatabaseLibrary.Parameter("aRevision", Revision),
																																									  new DatabaseLibrary.Parameter("HauptbelegNr", Hauptbelegnummer),
                                                                                                                                                                      new DatabaseLibrary.Parameter("UnterordnerID", DatabaseLibrary.DbConnection.NullsafeInt(UnterordnerID)),
                                                                                                                                                                      new DatabaseLibrary.Parameter("aDatensatzNummer", DatabaseLibrary.DbConnection.NullsafeString(DatensatzNummer)),
                                                                                                                                                                      new DatabaseLibrary.Parameter("FolgeDmsID", DatabaseLibrary.DbConnection.NullsafeInt(FolgeDmsID)));
				}
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				// Rethrows the original exception with its stack trace intact, instead of wrapping
				// it or losing the trace.
				ExceptionDispatchInfo.Capture(ex).Throw();
			}
		}

        /// <summary>
        /// Where is appended to the SELECT as it is, so it must be a complete clause starting with
        /// WHERE or ORDER BY, or be empty. Each row is built with BelegTyp.Unknown, regardless of
        /// stored data.
        /// </summary>
        public static List<IEcoDmsDokument> DokumenteLaden(string Where)
		{
            List<IEcoDmsDokument> dokuments = new List<IEcoDmsDokument>();
            // LEFT JOINs keep documents whose type or status row is missing. The joined names
            // arrive as DokartBez and DokstatusBez and then feed Dokumentart and Dokumentstatus.
            string sql = "SELECT dok.*, art.aBezeichnung AS DokartBez, stati.aBezeichnung AS DokstatusBez \r\nFROM ecodmsdokumente dok \r\nLEFT JOIN ecodmsdokumentarten art ON art.dokArtID = dok.dokArtID\r\nLEFT JOIN ecodmsstati stati ON stati.dokStatusID = dok.dokStatusID \r\n" + Where;
			using (DataReaderEx dataReaderEx = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.getResultReaderEx(sql, new Parameter[0])) {
                while (dataReaderEx.Read())
                {
                    // Missing integer columns become 0, and missing date columns become
                    // DateTime.MinValue wrapped in a non-null DateTime?. Loaded objects therefore
                    // never have null dates, and Gültig treats MinValue as unset. The argument
                    // order must match the long constructor exactly.
                    dokuments.Add(new EcoDmsDokument(dataReaderEx.GetInt32("DmsID"), dataReaderEx.GetNullsafeInt("clDocID", 0), WindowsControlLibrary.Base.EnumWrapper.GetByID<DmsOrdnerEnum>(dataReaderEx.GetNullsafeInt("eTabellenname", 0)), new int?(dataReaderEx.GetNullsafeInt("DatensatzID", 0)), dataReaderEx.GetNullsafeString("aDateiname"), dataReaderEx.GetNullsafeLong("DateigroesseBytes", 0), dataReaderEx.GetNullsafeString("aDateityp"), dataReaderEx.GetDateTime("dateGeaendert"), dataReaderEx.GetDateTime("dateArchiviert"), dataReaderEx.GetNullsafeString("aComputername"), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateGueltigAb", DateTime.MinValue)), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateGueltigBis", DateTime.MinValue)), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateWiedervorlage", DateTime.MinValue)), dataReaderEx.GetNullsafeString("aBeschreibung"), dataReaderEx.GetNullsafeInt("dokArtID", 0), new DateTime?(dataReaderEx.GetNullsafeDateTime("datebelegdatum", DateTime.MinValue)), dataReaderEx.GetBoolean("bOriginal"), dataReaderEx.GetNullsafeInt("dokStatusID", 0), dataReaderEx.GetNullsafeString("aBelegnummer"), dataReaderEx.GetNullsafeString("aFirma"), dataReaderEx.GetNullsafeString("aKundenNr"), dataReaderEx.GetNullsafeString("aName"), dataReaderEx.GetNullsafeString("aRechnungsNr"), dataReaderEx.GetNullsafeString("aRevision"), dataReaderEx.GetNullsafeString("HauptbelegNr"), dataReaderEx.GetNullsafeString("DokartBez"), dataReaderEx.GetNullsafeString("DokstatusBez"), dataReaderEx.GetNullsafeInt("UnterordnerID", 0), dataReaderEx.GetNullsafeString("aDatensatzNummer"), dataReaderEx.GetNullsafeInt("FolgeDmsID", 0), dataReaderEx.GetBoolean("bERechnung"), BelegTyp.Unknown));
                }
			}
			return dokuments;
		}

        /// <summary>
        /// HistorieDokumente is filled in place and passed down each level. Anfang is true only for
        /// the outermost call, which sorts the result; the recursive calls pass false.
        /// </summary>
        public static List<IEcoDmsDokument> DokumenteLadenHistorie(string Where, List<IEcoDmsDokument> HistorieDokumente, bool Anfang = true)
		{
            string sql = "SELECT dok.*, art.aBezeichnung AS DokartBez, stati.aBezeichnung AS DokstatusBez \r\nFROM ecodmsdokumente dok \r\nLEFT JOIN ecodmsdokumentarten art ON art.dokArtID = dok.dokArtID\r\nLEFT JOIN ecodmsstati stati ON stati.dokStatusID = dok.dokStatusID \r\n" + Where;
			using (DataReaderEx dataReaderEx = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.getResultReaderEx(sql, new Parameter[0])) {
                while (dataReaderEx.Read())
                {
                    // Reads a row exactly as DokumenteLaden does, and adds it before its
                    // predecessors are searched, so the list is built depth-first.
                    EcoDmsDokument ecoDmsDokument = new EcoDmsDokument(dataReaderEx.GetInt32("DmsID"), dataReaderEx.GetNullsafeInt("clDocID", 0), WindowsControlLibrary.Base.EnumWrapper.GetByID<DmsOrdnerEnum>(dataReaderEx.GetNullsafeInt("eTabellenname", 0)), new int?(dataReaderEx.GetNullsafeInt("DatensatzID", 0)), dataReaderEx.GetNullsafeString("aDateiname"), dataReaderEx.GetNullsafeLong("DateigroesseBytes", 0), dataReaderEx.GetNullsafeString("aDateityp"), dataReaderEx.GetDateTime("dateGeaendert"), dataReaderEx.GetDateTime("dateArchiviert"), dataReaderEx.GetNullsafeString("aComputername"), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateGueltigAb", DateTime.MinValue)), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateGueltigBis", DateTime.MinValue)), new DateTime?(dataReaderEx.GetNullsafeDateTime("dateWiedervorlage", DateTime.MinValue)), dataReaderEx.GetNullsafeString("aBeschreibung"), dataReaderEx.GetNullsafeInt("dokArtID", 0), new DateTime?(dataReaderEx.GetNullsafeDateTime("datebelegdatum", DateTime.MinValue)), dataReaderEx.GetBoolean("bOriginal"), dataReaderEx.GetNullsafeInt("dokStatusID", 0), dataReaderEx.GetNullsafeString("aBelegnummer"), dataReaderEx.GetNullsafeString("aFirma"), dataReaderEx.GetNullsafeString("aKundenNr"), dataReaderEx.GetNullsafeString("aName"), dataReaderEx.GetNullsafeString("aRechnungsNr"), dataReaderEx.GetNullsafeString("aRevision"), dataReaderEx.GetNullsafeString("HauptbelegNr"), dataReaderEx.GetNullsafeString("DokartBez"), dataReaderEx.GetNullsafeString("DokstatusBez"), dataReaderEx.GetNullsafeInt("UnterordnerID", 0), dataReaderEx.GetNullsafeString("aDatensatzNummer"), dataReaderEx.GetNullsafeInt("FolgeDmsID", 0), dataReaderEx.GetBoolean("bERechnung"), BelegTyp.Unknown);
					HistorieDokumente.Add(ecoDmsDokument);
                    // Finds the documents whose FolgeDmsID points at this one, meaning their
                    // follow-up is this document, and appends them along with their own
                    // predecessors. Example: starting at DmsID 30, a row 20 with FolgeDmsID 30 and
                    // a row 10 with FolgeDmsID 20 give the list 30, 20, 10.
                    HistorieDokumente = EcoDmsDokument.DokumenteLadenHistorie(" WHERE FolgeDmsID IN (" + ecoDmsDokument.DmsID.ToString() + ")", HistorieDokumente, false);
				}
			}
			if (Anfang)
			{
                // Sorting creates a new list ordered by DmsID, so the example above ends up as 10,
                // 20, 30. The caller should use the returned list rather than the one it passed
                // in.
                HistorieDokumente = Enumerable.OrderBy(HistorieDokumente, (IEcoDmsDokument d) => d.DmsID).ToList();
			}
			return HistorieDokumente;
		}

		/// <summary>
		/// Deletes every row of ecodmsdokumente without any filter and outside a transaction.
		/// </summary>
		public static void AllesLöschen()
		{
			WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung.nonquery("DELETE FROM ecodmsdokumente", new Parameter[0]);
		}
	}
}
