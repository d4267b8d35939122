using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;
using DatabaseLibrary.JSON;
using DatabaseLibrary;

namespace WaWi.Berichtsgenerator
{		
	#region Fehlerliste des GDPdU Export

	/// <summary>
	/// Fehlerbehandlung / Konstanten zum GDPdU Export
	/// </summary>
	#pragma warning disable 1591
	internal class GDPdUExporter
	{
		/// <summary>
		/// Keine Datensätze zum Exportieren vorhanden
		/// </summary>
		public const int KEINEDS = 2;
		/// <summary>
		/// Datum als yyyy-MM-dd formatieren
		/// </summary>
		public const int YYYYMMDD = 0;
		/// <summary>
		/// Datum als dd.MM.yyyy formatieren
		/// </summary>
		public const int DDMMYYYY = 1;
		/// <summary>
		/// Export wurde abgebrochen
		/// </summary>
		public const int ABBRUCH = 1;
		/// <summary>
		/// Export erfolgreich
		/// </summary>
		public const int ALLESOK = 0;
		#endregion Fehlerbehandlung


		/// <summary>
		/// Culture-Info für die Anzeige vin Zahlenformaten.
		/// </summary>
		private CultureInfo info = new CultureInfo("de-DE");

		/// <summary>
		/// Format der als String ausgegebenen Datumswerte (YYYYMMDD oder DDMMYYYY). Wird beim Export gesetzt.
		/// </summary>
		private int dateFormat = DDMMYYYY;

		/// <summary>
		/// Dateiname des letzten Zugriffes für die Fehlerrückgabe
		/// </summary>
		private string lastFileName = "";



		/// <summary>
		/// Standard-Implementierung des GoBD Export für Buchungen und Belegpositionen. Erstellt immer das entsprechende TabellenArray mit Standard-Namen
		/// </summary>
		/// <param name="ProgressManager">Für den ProgressManager</param>
		/// <param name="Pfad">Pfad ins Exportverzeichnis (eines pro exportiertem Query). Der letzte Ordner im Pfad wird der Name des Mediums.</param>
		/// <param name="OriginalQuery">SQL-Query, aus der der ExportData-Query erstellt wird</param>
		/// <param name="DatumVon">Ablagedatum lt. Zettelkasten-Memorandum</param>
		/// <param name="DatumBis">Ablagedatum lt. Zettelkasten-Memorandum</param>
		/// <param name="IDfield">Das Feld des Originalquery, mit dem die eindeutige ID bestimmt wird.</param>
		/// <param name="DateFormat">Format, in dem Datumswerte als String ausgegeben werden (YYYYMMDD oder DDMMYYYY).</param>
		/// <param name="BeiKonfliktFragen">Ist bereits eine GoBD-Export vorhanden, soll gefragt werden, ob überschrieben oder angehängt werden soll?</param>
		/// <param name="Typ">In diesem Typen wird codiert, mit welcher Methode der Export erfolgt!</param>
		/// <param name="Firma"></param>
		/// <param name="Adresse"></param>
		/// <param name="Version">i.d.R. VersionsBasis.Version</param>
		/// <param name="Beschreibung"></param>
		/// <returns>Fehlerbehandlung</returns>
		public string GDPdUExport(Daten.IProgressDialog ProgressManager, string Pfad, string OriginalQuery,
									string IDfield, int DateFormat, GDPdUTyp Typ, string Version,
									string Firma, string Adresse, string Beschreibung, bool BeiKonfliktFragen,
									ZephirDate DatumVon, ZephirDate DatumBis)
		{
			int retInt;
			GDPdUTabelle[] _tables = null;
			dateFormat = DateFormat;
			retInt = KEINEDS;

			if(BeiKonfliktFragen)
			{
				// Loading the existing index decides the outcome. Yes discards it so the index is
				// rebuilt from the new table only, No keeps it so the new table is appended and
				// its file name made unique.
				_tables = GDPdUXML.LadeXml("index.xml", Pfad);
				if(_tables!=null && _tables.Length>0)
				{
					DialogResult tempDR = Daten.VerweisManager.SendMessage_OBSOLETE(
                        WindowsControlLibrary.Globalization.Sprachtools.Translate("Im Verzeichnis '{0}' existiert bereits ein GoBD-Export.\r\nMöchten Sie diesen überschreiben? (Wählen Sie Nein zum Anfügen)", Pfad),
                        WindowsControlLibrary.Globalization.Sprachtools.Translate("GoBD-Export"), 
                        	MessageBoxButtons.YesNoCancel, 
                        	MessageBoxIcon.Question);
					if(tempDR == DialogResult.Yes)
						_tables = null;
					if(tempDR == DialogResult.Cancel)
                        return " ";
				}
			}

			// Einmalig die eindeutige ID des Originalqueries erstellen
			DbConnection.Current.nonquery("DROP TEMPORARY TABLE IF EXISTS tempidtable");
			DbConnection.Current.nonquery("CREATE TEMPORARY TABLE tempidtable (tempid int not null)");
			// The temporary table holds the distinct IDs of the caller's query once. Both export
			// queries join against it instead of re-running the original query for every page.
			// IDfield and OriginalQuery are inserted into the SQL text as they are.
			DbConnection.Current.nonquery("INSERT INTO tempidtable " +
										  "SELECT DISTINCT "+IDfield+
										  " FROM ("+OriginalQuery+") AS temptab");

			StreamWriter FileWriter = null;
			try
			{
				if(Typ.Typ == GDPdUTyp.BELEGPOSITIONEN) 
				{
					// Renames the table file only when appending to an existing export whose index
					// already uses the same file name. The renaming has to happen before the
					// export, which writes to Zeile.URL.
					EindeutigerDateiname(Typ.Tabellen[0], _tables);
					retInt = GDPdUExportBelegpositionen(ProgressManager, (GDPdUTabelleBelegpositionen)Typ.Tabellen[0], Pfad);
				}
				else if(Typ.Typ == GDPdUTyp.BUCHUNGEN)
				{
					EindeutigerDateiname(Typ.Tabellen[0], _tables);
					retInt = GDPdUExportBuchungen(ProgressManager, (GDPdUTabelleBuchungen)Typ.Tabellen[0], Pfad);
				}
				// DTD and index are only written when a data file was produced. An aborted export
				// still updates the index, because ABBRUCH differs from KEINEDS.
				if(retInt != KEINEDS)
				{
					// lastFileName is set before each write so that an access error in the catch
					// block names the file that failed.
					lastFileName = "GoBD-01-08-2002.dtd";
					GDPdUXML.WriteDTD(lastFileName, Pfad);
					lastFileName = "index.xml";
					// Concat joins the kept old tables with the new ones. _tables is null when
					// there was no earlier export or it is being overwritten.
					_tables = GDPdUTabelle.Concat(_tables, Typ.Tabellen);
					GDPdUXML.WriteXml(GDPdUXML.ErzeugeXml(Version, Firma, Adresse, Beschreibung, _tables, DatumVon, DatumBis),
														 lastFileName, Pfad);
				}
				// The caller tells the outcomes apart by the returned string alone: two spaces
				// mean no records, one space means cancelled or declined, an empty string means
				// success, and any other text is an error message. These values must stay
				// distinct.
				if(retInt == KEINEDS)
					return "  ";
				if(retInt == ABBRUCH)
					return " ";
				return "";
			}
	
			#region Fehlerbehandlung

			catch(Exception Except)
			{
				try
				{
					if(FileWriter!=null)
						FileWriter.Close();
				}
				catch {}

				// The order of these checks matters: DirectoryNotFoundException and
				// PathTooLongException derive from IOException, so they must be tested before the
				// general IOException branch.
				if(      Except is System.UnauthorizedAccessException)
					return WindowsControlLibrary.Globalization.Sprachtools.Translate("'{0}' - Schreibzugriff nicht möglich.", lastFileName);
				else if( Except is System.ArgumentException)
                    return WindowsControlLibrary.Globalization.Sprachtools.Translate("Pfad ist leer oder enthält Namen eines Systemgerätes.");
				else if( Except is DirectoryNotFoundException)
                    return WindowsControlLibrary.Globalization.Sprachtools.Translate("Das Zielverzeichnis '{0}' wurde nicht gefunden.", Pfad);
				else if( Except is IOException || 
                         Except is PathTooLongException)
                    return WindowsControlLibrary.Globalization.Sprachtools.Translate("Pfad '{0}' ist ungültig", Pfad);
				else
					return Except.Message;
			}
	
			finally
			{
				// Runs on success, early return and exception alike, so the temporary table never
				// outlives the export on this connection.
				DbConnection.Current.nonquery("DROP TEMPORARY TABLE IF EXISTS tempidtable");
			}
			
			#endregion Fehlerbehandlung
		}

		/// <summary>
		/// Exportiert die Belegpositionen aus dem übergebenen Original-Query gemäß Vorgabe im Parameter ZE
		/// </summary>
		/// <param name="ProgressManager">Der Fortschrittsanzeige als Param</param>
		/// <param name="Zeile">Zeile mit Konstanten für den Export</param>
		/// <param name="Pfad">Ordner in dem exportiert werden soll</param>
		/// <returns>KEINEDS, ALLESOK oder ABBRUCH</returns>
		private int GDPdUExportBelegpositionen(Daten.IProgressDialog ProgressManager, GDPdUTabelleBelegpositionen Zeile, string Pfad)
		{
			// Dateiname ist immer die URL der Zeile und ist im Zeilenobjekt in gewünschter Weise belegt.
			lastFileName = Zeile.URL;

			int counter, startAt=0, tempNum=1500;
			bool firstQuery = true;
			string query2, query = query2 = "";
			StreamWriter FileWriter = null;
			try
			{
				// BELEGPOSITIONEN
				query	= "SELECT DISTINCT b.belegid,p.bestellungartikelpositionenid AS id,b.belegtyp,b.belegnummer,"+
							"b.bbezahlt,b.bverbucht,b.ebruttonetto,p.aartikelnummer,p.abelegpositionsnummer,p.abez1,"+
							"p.abez2,p.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh."+
							"aBezeichnungMZ),eh.aEinheitenzeichen) AS aEkEinheit,p.fpGesamtpreis,p.steuerschluesselid,p.kostenkontoID,p.kostenstelleID,"+
							"p.kostentraegerID,p.fpeinzelpreis,p.fprabatt,p.datelieferfrist,k.afirm1,an.apostfach,an.aplz,an.aort,an.astrasse,"+
							"land.alandname,b.dateausgang,TRIM(CONCAT(aVName,' ',aName)) AS Bearbeiter " +
							"FROM einkaufbeleg b " +
							"JOIN tempidtable tidt1 ON tidt1.tempid=b.belegID "+
							"LEFT JOIN USER u ON b.BearbeiterID = u.UserID "+
							"JOIN bestellungartikelpositionen p ON p.bestellungid=b.belegID AND p.steuerschluesselid > 0 "+
							"JOIN einkauffaktor ek ON ek.EkFaktorID=p.EkFaktorID "+
							"JOIN ppseinheit eh ON eh.EinheitID=ek.EkEinheitID "+
							"JOIN bestellunglieferanschriften la ON la.bestellunglieferanschriftenid=p.lieferanschriftid "+
							"JOIN anschrift an ON an.anschriftid=la.anschriftid "+
							"JOIN land land ON land.landid=an.landid "+
							"JOIN kunden k ON k.kundenid=b.geschaeftspartnerid ";

				// EINGANGSPOSITIONEN
				query2	=	"SELECT DISTINCT b.belegid,e.einkaufartikelpositionenid AS id,b.belegtyp,b.belegnummer,"+
							"b.bbezahlt,b.bverbucht,b.ebruttonetto,p.aartikelnummer,p.abelegpositionsnummer,p.abez1,"+
							"p.abez2,e.fpMenge,IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh."+
							"aBezeichnungMZ),eh.aEinheitenzeichen) AS aEkEinheit,e.fpGesamtpreis,p.steuerschluesselid,"+
							"p.kostenkontoID,p.kostenstelleID,p.kostentraegerID,e.fpeinzelpreis,e.fprabatt,"+
							"p.datelieferfrist,k.afirm1,an.apostfach,an.aplz,an.aort,an.astrasse,"+
							"land.alandname,b.dateausgang,TRIM(CONCAT(aVName,' ',aName)) AS Bearbeiter " +
							"FROM einkaufbeleg b "+
							"JOIN tempidtable tidt2 ON tidt2.tempid=b.belegID "+
							"LEFT JOIN USER u ON b.BearbeiterID = u.UserID "+
							"JOIN einkaufartikelpositionen e ON e.belegID=b.belegID "+
							"JOIN bestellungartikelpositionen p ON e.bestellungartikelpositionenid=p.bestellungartikelpositionenid AND p.steuerschluesselid > 0 "+
							"JOIN einkauffaktor ek ON ek.EkFaktorID=p.EkFaktorID "+
							"JOIN ppseinheit eh ON eh.EinheitID=ek.EkEinheitID "+
							"JOIN bestellunglieferanschriften la ON la.bestellunglieferanschriftenid=p.lieferanschriftid "+
							"JOIN anschrift an ON an.anschriftid=la.anschriftid "+
							"JOIN land land ON land.landid=an.landid "+
							"JOIN kunden k ON k.kundenid=b.geschaeftspartnerid ";

				// Anzahl der Zeilen bestimmen
				int cnt=0;
				using(IDataReaderEx DR = DbConnection.Current.getResultReaderEx("SELECT COUNT(*) AS CNT FROM (" + query + ") AS temptab"))
					if (DR.Read())
						cnt += DR.GetInt32("CNT");
				using(IDataReaderEx DR = DbConnection.Current.getResultReaderEx("SELECT COUNT(*) AS CNT FROM (" + query2 + ") AS temptab"))
					if (DR.Read())
						cnt += DR.GetInt32("CNT");
				// Both counts are summed for the progress total. When the sum is zero, no file is
				// created or overwritten.
				if (cnt == 0)
					return KEINEDS;

				// Creates or replaces the file; Pfad is concatenated directly, so it must end with
				// a directory separator. The writer uses the system ANSI code page, not UTF-8.
				FileWriter = new StreamWriter(Pfad + lastFileName, false, System.Text.Encoding.Default);
				FileWriter.AutoFlush = false;
				FileWriter.WriteLine(Zeile.Header);
				
				// The unit-price setting is capped at 2 decimal places. A setting of 4 gives "n2",
				// a setting of 1 gives "n1".
				string einzelPreisFormat = "n"+Math.Min(2, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS).ToString();

				Hashtable stSchl = new Hashtable();
				Hashtable konten1 = new Hashtable();
				Hashtable konten2 = new Hashtable();
				IsoCode code = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;
				using(var increment = ProgressManager.UseIncrement(cnt, Sprachtools.Translate("Datensätze"), Sprachtools.Translate("werden exportiert"), 0))
				// Führe solange aus bis ein Query weniger Datensätze als die angegeben Grenze enthält.
				// Wird die Grenze bereits im ersten Durchlauf unterschritten, so sind unter Query keine
				// Datensätze vorhanden
				do
				{
					if (ProgressManager.HasAborted)
						break;
				
					string dbQuery = firstQuery ? query : query2;
					// LIMIT paging depends on a stable order. The position ID orders rows with
					// equal belegtyp and belegnummer, so no page boundary shifts rows between pages.
					dbQuery += "ORDER BY belegtyp, belegnummer, id "+
								"LIMIT "+startAt.ToString()+","+tempNum.ToString();
					counter = 0;
					// Row is the same object as Zeile, not a copy. Every record overwrites its
					// values, so ResetValues must run before filling it, or fields that are empty
					// in this record keep the values of the previous one.
					GDPdUTabelleBelegpositionen Row = Zeile;
                    using (IDataReaderEx DR = DbConnection.Current.getResultReaderEx(dbQuery))
                    {
                        while (DR.Read())
                        {
                            if (ProgressManager.HasAborted)
                                break;

                            increment.BeginIncrement();

                            counter++;

                            // Clears every field so that a column left unset for this record is
                            // written empty, not with the previous record's value.
                            Row.ResetValues();		// Verhindert leere Einträge in Excel
                            // Tax keys, accounts and cost centres are cached per export in
                            // hashtables keyed by ID, so each is loaded from the database at most
                            // once.
                            FiBuModul.Steuerschlüssel.Steuerschlüssel tempStSchl = (FiBuModul.Steuerschlüssel.Steuerschlüssel)stSchl[DR.GetInt32("steuerschluesselid")];
                            if (tempStSchl == null)
                            {
                                // Steuerschlüssel werden in einer Hashtable zwischengespeichert, damit nicht für jede Zeile aus der DB geladen wird
                                tempStSchl = new FiBuModul.Steuerschlüssel.Steuerschlüssel(WindowsControlLibrary.Benutzerverwaltung.User.Current, DR.GetInt32("steuerschluesselid"));
                                stSchl.Add(tempStSchl.ID, tempStSchl);
                            }
                            decimal UmrechnungToNetto, UmrechnungToBrutto, BetragNetto, BetragBrutto, BetragSteuer;
                            // ebruttonetto = 1 means the stored prices include tax. With a 19 %
                            // rate, the gross case gives factors 1 and 1.19, the net case gives
                            // 1/1.19 and 1.
                            if (DR.GetInt16("ebruttonetto") == 1)												// BRUTTO ------ in dem Fall ist aktueller Wert brutto und soll in netto umgerechnet werden
                            {
                                UmrechnungToNetto = 1m;
                                UmrechnungToBrutto = (1 + 0.01m * tempStSchl.Steuersatz);
                            }
                            else																// NETTO ---- in dem Fall ist aktueller wert netto und soll in brutto umgerechnet werden. Baue Wert in brutto in Variablen, da für alle wichtig!
                            {
                                UmrechnungToNetto = 1 / (1 + 0.01m * tempStSchl.Steuersatz);
                                UmrechnungToBrutto = 1m;
                            }
                            BetragNetto = DR.GetDecimal("fpEinzelpreis") * UmrechnungToNetto;
                            BetragBrutto = DR.GetDecimal("fpGesamtpreis") * UmrechnungToNetto;
                            // Tax share is the total scaled by UmrechnungToBrutto minus
                            // BetragBrutto. For a net total of 100 at 19 %, BetragBrutto is 84.03
                            // and the share is 15.97.
                            BetragSteuer = DR.GetDecimal("fpGesamtpreis") * UmrechnungToBrutto - BetragBrutto;

                            FiBuModul.Sachkonto.SachKonto sk = (FiBuModul.Sachkonto.SachKonto)konten1[DR.GetNullsafeInt("kostenkontoID", 0)];
                            // An ID of 0 or NULL means no account. Nothing is loaded or cached for
                            // it, and the column stays empty after ResetValues.
                            if (sk == null && DR.GetNullsafeInt("kostenkontoID", 0) > 0)
                            {
                                sk = new FiBuModul.Sachkonto.SachKonto(DR.GetNullsafeInt("kostenkontoID", 0));
                                konten1.Add(sk.ID, sk);
                            }
                            if (sk != null)
                                Row.RowKonto = sk.ToString();

                            FiBuModul.Kostenstelle.Kostenstelle ks = (FiBuModul.Kostenstelle.Kostenstelle)konten2[DR.GetNullsafeInt("kostenstelleID", 0)];
                            if (ks == null && DR.GetNullsafeInt("kostenstelleID", 0) > 0)
                            {
                                ks = new FiBuModul.Kostenstelle.Kostenstelle(WindowsControlLibrary.Benutzerverwaltung.User.Current, DR.GetNullsafeInt("kostenstelleID", 0));
                                konten2.Add(ks.ID, ks);
                            }
                            if (ks != null)
                                Row.RowKostenstelle = ks.Nummer.ToString();

                            // Cost centres and cost units share one cache, so an ID present in
                            // both columns is loaded only once.
                            ks = (FiBuModul.Kostenstelle.Kostenstelle)konten2[DR.GetNullsafeInt("kostentraegerID", 0)];
                            if (ks == null && DR.GetNullsafeInt("kostentraegerID", 0) > 0)
                            {
                                ks = new FiBuModul.Kostenstelle.Kostenstelle(WindowsControlLibrary.Benutzerverwaltung.User.Current, DR.GetNullsafeInt("kostentraegerID", 0));
                                konten2.Add(ks.ID, ks);
                            }
                            if (ks != null)
                                Row.RowKostenträger = ks.Nummer.ToString();

                            // The prefix keeps IDs from the two queries apart, since both draw
                            // from different position tables and the numbers could collide: H for
                            // order positions, F for receipt positions.
                            Row.RowID = firstQuery ? "H" + DR.GetInt32("id") : "F" + DR.GetInt32("id");
                            Row.RowBearbeiter = DR.GetNullsafeString("Bearbeiter");
                            Row.RowBelegTyp = WindowsControlLibrary.Belege.BelegTypWrapper.GetWrapperBezeichner(DR.GetInt32("belegtyp"));
                            Row.RowBelegnummer = DR.GetInt64("belegnummer").ToString();
                            Row.RowBezahlt = DR.GetInt32("bbezahlt") == 1 ? "J" : "N";
                            Row.RowVerbucht = DR.GetInt32("bverbucht") == 1 ? "J" : "N";
                            Row.RowArtikelnummer = DR.GetString("aartikelnummer");
                            Row.RowBezeichnung1 = DR.GetString("abez1");
                            Row.RowBezeichnung2 = DR.GetString("abez2");
                            Row.RowMenge = DR.GetDecimal("fpMenge").ToString(info);
                            Row.RowMenge += " " + new ZJson(code, DR.GetString("aEkEinheit")).GetString();
                            Row.RowEinzelpreis = BetragNetto.ToString(einzelPreisFormat, info);
                            Row.RowGesamtpreis = BetragBrutto.ToString(einzelPreisFormat, info);
                            Row.RowAnteilSteuer = BetragSteuer.ToString(einzelPreisFormat, info);
                            Row.RowSteuerschlüssel = tempStSchl.Bezeichnung;
                            Row.RowRabatt = DR.GetDecimal("fprabatt").ToString(info) + " %";
                            Row.RowGeschäftspartner = DR.GetNullsafeString("aFirm1");
                            Row.RowLieferadresseStraße = DR.GetNullsafeString("astrasse");
                            Row.RowLieferadresseLand = DR.GetNullsafeString("alandname");
                            Row.RowLieferdatum = GetDatum(DR, "datelieferfrist");
                            Row.RowBelegdatum = GetDatum(DR, "dateausgang");
                            Row.RowMandant = WindowsControlLibrary.Mandanten.Mandant.Current.Firma1;

                            // Zusammengesetzter Wert aus PLZ und Ort
                            if (DR.GetNullsafeString("aplz") != "" && DR.GetNullsafeString("aort") != "")
                            {
                                Row.RowLieferadresseOrt = DR.GetNullsafeString("aplz") + ", " + DR.GetNullsafeString("aort");
                            }
                            else
                            {
                                Row.RowLieferadresseOrt = DR.GetNullsafeString("aplz") + DR.GetNullsafeString("aort");
                            }
                            // Postfach wird ggf. in den Ort geschrieben
                            if (DR.GetNullsafeString("apostfach") != "")
                                Row.RowLieferadresseOrt = "Postfach " + DR.GetNullsafeString("apostfach") + ", " + Row.RowLieferadresseOrt;

                            FileWriter.WriteLine(Row.Row);
                        }
                    }

                    // AutoFlush is off, so each page of rows is written to disk once it has been
                    // read.
                    FileWriter.Flush();
					// Nach dem ersten Query mit dem zweiten Query von vorne beginnen
					startAt+=tempNum;
					// When the first query returns fewer rows than a page, its rows are used up.
					// Setting counter to tempNum keeps the do-while running, firstQuery switches
					// to the second query and the offset starts again at 0. For example, 1600 rows
					// in the first query give pages at offsets 0 and 1500; the second page returns
					// 100 rows, so the loop continues with the second query at offset 0.
					if(counter<tempNum & firstQuery)
					{
						counter=tempNum;
						firstQuery = false;
						startAt=0;
					}
				} while(counter >= tempNum);
			}
			#region Fehlerbehandlung

			catch(Exception)
			{
				// The exception is passed on unchanged so that GDPdUExport can turn it into a
				// message; the finally block still closes the file.
				throw;
			}
			
			finally
			{
				try
				{
					if(FileWriter!=null)
						FileWriter.Close();
				}
				catch {}
			}

			#endregion Fehlerbehandlung
			// An abort breaks out of both loops while keeping the rows already written, and the
			// file is still closed in finally.
			return ProgressManager.HasAborted ? ABBRUCH : ALLESOK;
		}

		/// <summary>
		/// Exportiert die Buchungen aus dem übergebenen Original-Query gemäß Vorgabe im Parameter ZE
		/// </summary>
		/// <param name="ProgressManager">Der Fortschrittsanzeige als Param</param>
		/// <param name="Zeile">Zeile mit Konstanten für den Export</param>
		/// <param name="Pfad">Ordner in dem exportiert werden soll</param>
		/// <returns>KEINEDS, ALLESOK oder ABBRUCH</returns>
		private int GDPdUExportBuchungen(Daten.IProgressDialog ProgressManager, GDPdUTabelleBuchungen Zeile, string Pfad)
		{
			lastFileName = Zeile.URL;

			int tempNum = 2000, counter, startAt=0, zeilenNummer = 1, cnt=0;
			StreamWriter FileWriter = null;

			try
			{
				string query = "SELECT DISTINCT bv.buchungvorgangid,bv.aBelegNr1, b.Nummer, b.dateBelegDatum, "+
									"w.aWaehrung, bv.eKontoArtKonto, bv.Konto, b.dateAktDatum, "+
									"bv.eKontoArtGegenKonto, bv.GegenKonto, bv.fpUmsatzHaben, bv.fpUmsatzSoll, "+
									"bv.aBuchungstext, s.fpSteuersatz, s.aBezeichnung AS aSteuerschluessel, "+
									"bp.aBezeichnung AS aPeriode, bp.Jahr, bp.Monat, bp.Quartal, bp.eStatus AS eBPStatus, "+
									"j.dateBeginn, j.dateEnde, bp.dateAbschluss, sk1.aBezeichnung AS Bez1, sk2.aBezeichnung AS Bez2, "+
									"k1.aFirm1 AS Firma1, k2.aFirm1 AS Firma2, TRIM(CONCAT(u.aVName,' ',u.aName)) AS Bearbeiter, eb.belegtyp "+
									"FROM buchungsvorgang bv "+
									"JOIN tempidtable tidt1 ON tidt1.tempid = bv.buchungvorgangID "+
									"JOIN buchung b ON bv.BuchungID = b.BuchungID "+
									"LEFT JOIN USER u ON b.BearbeiterID = u.UserID "+
									"LEFT JOIN einkaufbeleg eb ON eb.BelegID = b.UrBelegID "+
									"LEFT JOIN sachkonto sk1 ON sk1.SachkontoID = bv.KontoID AND " +
										"bv.eKontoArtKonto =" + FiBuModul.Base.KontoArt.Sachkonto.ID.ToString() + " "+
									"LEFT JOIN sachkonto sk2 ON sk2.SachkontoID = bv.GegenKontoID AND " +
										"bv.eKontoArtGegenKonto =" + FiBuModul.Base.KontoArt.Sachkonto.ID.ToString() + " "+
									"LEFT JOIN personenkonto pk1 ON pk1.PersonenKontoID = bv.KontoID AND " +
										"bv.eKontoArtKonto <>" + FiBuModul.Base.KontoArt.Sachkonto.ID.ToString() + " "+
									"LEFT JOIN personenkonto pk2 ON pk2.PersonenKontoID = bv.GegenKontoID AND " +
										"bv.eKontoArtGegenKonto <>" + FiBuModul.Base.KontoArt.Sachkonto.ID.ToString() + " "+
									"LEFT JOIN kunden k1 ON k1.kontoID = pk1.PersonenKontoID "+
									"LEFT JOIN kunden k2 ON k2.kontoID = pk2.PersonenKontoID "+
									"JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID "+
									"JOIN waehrung w ON w.WaehrungID = b.WaehrungID "+
									"JOIN steuerschluessel s ON s.steuerschluesselID = bv.steuerschluesselID "+
									"JOIN geschaeftsjahr j ON j.JahrID = bp.JahrID ";

				// Anzahl der Zeilen bestimmen
				using(IDataReaderEx DR = DbConnection.Current.getResultReaderEx("SELECT COUNT(*) AS CNT FROM (" + query + ") AS temptab"))
					if(DR.Read())
						cnt += DR.GetInt32("CNT");
				if (cnt == 0)
					return KEINEDS;

				// Ab diesem Punkt sicher Buchungen vorhanden, FileWriter öffnen
				FileWriter = new StreamWriter(Pfad + lastFileName, false, System.Text.Encoding.Default);
				FileWriter.AutoFlush = false;
				FileWriter.WriteLine(Zeile.Header);
				string einzelPreisFormat = "n"+Math.Min(2, ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS).ToString();
				using(var increment = ProgressManager.UseIncrement(cnt, Sprachtools.Translate("Datensätze"), Sprachtools.Translate("werden exportiert"), 0))
				// Führe solange aus bis ein Query weniger Datensätze als die angegeben Grenze enthält.
				do
				{
					if (ProgressManager.HasAborted)
						break;
					string dbQuery = query + "ORDER BY Nummer, buchungvorgangid "+
										"LIMIT "+startAt.ToString()+","+tempNum.ToString();

					counter = 0;
					GDPdUTabelleBuchungen Row = Zeile;		// *** nur temp Referenz ***
                    using (IDataReaderEx DR = DbConnection.Current.getResultReaderEx(dbQuery))
                    {
                        while (DR.Read())
                        {
                            if (ProgressManager.HasAborted)
                                break;

                            increment.BeginIncrement();

                            counter++;
                            Row.ResetValues();
                            // Numbering runs across pages and only counts rows actually written,
                            // so it starts at 1 and has no gaps.
                            Row.RowID = zeilenNummer.ToString();
                            Row.RowBearbeiter = DR.GetNullsafeString("Bearbeiter");

                            int bt = DR.GetNullsafeInt("belegtyp", 0);
                            // belegtyp is NULL or 0 when the booking has no linked purchase
                            // document, because that join is a LEFT JOIN; the column is then left
                            // empty.
                            Row.RowBelegTyp = bt > 0 ? BelegeToolkit.BelegTypKurzzeichen((BelegTyp)bt) : "";
                            Row.RowBuchungsnummer = DR.GetNullsafeInt("Nummer", 0).ToString();
                            Row.RowBelegnummer1 = DR.GetNullsafeString("aBelegNr1").ToString();
                            Row.RowBelegdatum = GetDatum(DR, "dateBelegDatum");
                            Row.RowWährung = DR.GetNullsafeString("aWaehrung");
                            Row.RowKonto = FiBuModul.Base.KontoArt.GetByID(DR.GetInt32("eKontoArtKonto")) + DR.GetString("Konto");
                            Row.RowGegenkonto = FiBuModul.Base.KontoArt.GetByID(DR.GetInt32("eKontoArtGegenKonto")) + DR.GetString("GegenKonto");
                            Row.RowUmsatzHaben = DR.GetDecimal("fpUmsatzHaben").ToString(einzelPreisFormat, info);
                            Row.RowUmsatzSoll = DR.GetDecimal("fpUmsatzSoll").ToString(einzelPreisFormat, info);
                            Row.RowBuchungstext = DR.GetNullsafeString("aBuchungstext");
                            Row.RowSteuersatz = DR.GetDecimal("fpSteuersatz").ToString("n2", info) + " %";
                            Row.RowSteuerschlüssel = DR.GetNullsafeString("aSteuerschluessel");
                            Row.RowBuchungsperiode = DR.GetNullsafeString("aPeriode");
                            Row.RowBPJahr = DR.GetNullsafeInt("Jahr", 0).ToString();
                            Row.RowBPMonat = DR.GetNullsafeInt("Monat", 0).ToString();
                            Row.RowBPQuartal = DR.GetNullsafeInt("Quartal", 0).ToString();
                            Row.RowBPStatus = FiBuModul.Base.BPStatus.GetByID(DR.GetNullsafeInt("eBPStatus", 0)).Bezeichnung;
                            Row.RowBPAbgeschlossen = GetDatum(DR, "dateAbschluss");
                            Row.RowGeschäftsjahrVon = GetDatum(DR, "dateBeginn");
                            Row.RowGeschäftsjahrBis = GetDatum(DR, "dateEnde");
                            Row.RowMandant = WindowsControlLibrary.Mandanten.Mandant.Current.Firma1;
                            Row.RowBuchungsdatum = GetDatum(DR, "dateAktDatum");

                            FiBuModul.Base.KontoArt k1 = FiBuModul.Base.KontoArt.GetByID(DR.GetInt32("eKontoArtKonto"));
                            FiBuModul.Base.KontoArt k2 = FiBuModul.Base.KontoArt.GetByID(DR.GetInt32("eKontoArtGegenKonto"));
                            // The name for each side comes from the matching LEFT JOIN: the
                            // account description for general ledger accounts, the customer
                            // company name for personal accounts.
                            if (k1.ID == FiBuModul.Base.KontoArt.Sachkonto.ID)
                                Row.RowKontobezeichnung = DR.GetString("Bez1");
                            else
                                Row.RowKontobezeichnung = DR.GetString("Firma1");
                            if (k2.ID == FiBuModul.Base.KontoArt.Sachkonto.ID)
                                Row.RowGegenkontobezeichnung = DR.GetString("Bez2");
                            else
                                Row.RowGegenkontobezeichnung = DR.GetString("Firma2");

                            FileWriter.WriteLine(Row.Row);
                            zeilenNummer++;
                        }
                    }

                    FileWriter.Flush();
					// Paging ends with the first page that holds fewer than 2000 rows. A total
					// that is an exact multiple of 2000 causes one extra query that returns
					// nothing.
					startAt+=tempNum;
				} while(counter >= tempNum);
			}

			#region Fehlerbehandlung

			catch(Exception)
			{
				throw;
			}
	
			finally
			{
				try
				{
					if(FileWriter!=null)
						FileWriter.Close();
				}
				catch {}
			}
			#endregion Fehlerbehandlung

			return ProgressManager.HasAborted ? ABBRUCH : ALLESOK;
		}

		/// <summary>
		/// Gibt für ein im übergebenen Query enthaltenes DateTime-Feld den formatierten String
		/// (yyyy-MM-dd oder dd.MM.yyyy) zurück - Je nachdem, wie die Methode initialisiert wurde.
		/// Daten bis einschließlich 1970 werden als leerer String zurückgegeben.
		/// </summary>
		/// <param name="DR">DB-Reader</param>
		/// <param name="Row">Fieldname</param>
		/// <returns>Gibt für ein im übergebenen Query enthaltenes DateTime-Feldname den formatierten String zurück.</returns>
		private string GetDatum(IDataReaderEx DR, string Row)
		{
			if(DR.IsDBNull(Row))
				return "";

			DateTime date = DR.GetDateTime(Row);
			// Dates up to and including 1970 count as unset and come out empty. The year 1970
			// itself is empty too; 1971-01-01 is printed.
			if(date.Year > 1970)
			{
				// dateFormat is set in GDPdUExport, so this method depends on being called during
				// an export. Output does not depend on the user's culture.
				if(dateFormat == YYYYMMDD)
					return date.ToString("yyyy-MM-dd");
				return date.ToString("dd.MM.yyyy");
			}
			return "";
		}

		/// <summary>
		/// Prüft, ob der Dateiname bereits einmal verwendet wird.
		/// Wenn ja, wird z.B. sachkonten.csv in sachkonten_yyyyMMddHHmmss.csv umbenannt.
		/// </summary>
		/// <param name="Tab">Aktuelle Tabelle, die geprüft werden soll.</param>
		/// <param name="Tabs">Bereits verwendete Tabellen (werden verglichen).</param>
		private void EindeutigerDateiname(GDPdUTabelle Tab, GDPdUTabelle[] Tabs)
		{
			// Without an existing index nothing can collide, and the name is left unchanged.
			if(Tabs==null)
				return;

			bool test = false;

			// Passt der Dateiname zu einer vorhandenen Datei?
			foreach(GDPdUTabelle pGDTab in Tabs)
			{
				if(pGDTab.URL == Tab.URL)
				{
					test = true;
					break;
				}
			}
			// Datei wird nicht verwendet < Ende
			if(!test)
				return;

			// Ist ein Punkt im Dateinamen?
			string s = Tab.URL;
			// The extension is cut off only when the dot is not the first character. For example,
			// "sachkonten.csv" becomes "sachkonten_20240101120000.csv", while ".csv" keeps its
			// full name as the base. The new name always ends in ".csv", whatever the old
			// extension was.
			int Pos = Tab.URL.LastIndexOf('.');
			if(Pos>0 && Pos<Tab.URL.Length)
				s = Tab.URL.Substring(0, Pos);
			// Zeitstempel und .csv anhängen
			s = s + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
			
			// Prüfe, ob neuer Name OK
			test = false;
			foreach(GDPdUTabelle pGDTab in Tabs)
			{
				if(s == Tab.URL)
				{
					test = true;
					break;
				}
			}
			
			Tab.URL = s;
		}

	}
	#pragma warning restore 1591
}
