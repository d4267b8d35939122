/*
 * Imports a translation file (plain XML or bzip2-compressed XML) into the language tables.
 * ReadXMLDatei first fills the instance dictionaries and the language fields; Import2 then finds
 * or creates the mandantensprache row and adds any missing sprachstring rows. It then matches each
 * XML entry to a stringkey row by checksum or converted key and writes changed texts. Language 1
 * is the reference language the queries compare against. Only a language-1 import creates new
 * keys, flags keys absent from the file and rebuilds the source-file relations. Import is the
 * public entry and runs everything inside one transaction; the parsed state lives in fields, so
 * instances must not run imports concurrently.
 */
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Daten;
using Mehrsprachigkeit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Bzip2;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using Fenvito.Dal.Schema;

namespace Mehrsprachigkeit
{
    /// <summary>
    /// Holds the header values and parsed entries of the last file read; every import clears and
    /// refills them, so the public properties describe the most recent Import call.
    /// </summary>
    public class SprachImport
    {
        /// <summary>
        /// Combination of three flags kept in a shared static field; any caller can change it for
        /// all instances.
        /// </summary>
        public static FlagX ignoreFlags = FlagX.Client | FlagX.Cursor | FlagX.NoUpdate;

        /// <summary>
        /// Versions for which the update date is not written: bVersionsPrüfung in Import2 becomes
        /// false only when the passed DBVersion is listed here and the current client is missing or
        /// also runs a listed version.
        /// </summary>
        public static readonly List<string> SchwarzeListe = new()
		{
			"4.3.01",
			"4.3.02",
		};

		/// <summary>
		/// Database time taken during the import; reset to null at the start of Import2 and written
		/// into AktualisierungsDatum when the version check is active.
		/// </summary>
		public ZephirDate Aktualisierungsdatum;
		public string CultureName { get; set; } = "";
		public string Eigenesprache { get; set; } = "";
		/// <summary>
		/// Set by Import2 to FlagX.Updated when the running application is newer than the file's
		/// version and to FlagX.Deleted when it is older; left unchanged when both are equal.
		/// </summary>
		public FlagX PermanentFlags { get; set; }
		public string ISO639_2B { get; set; } = "";
		/// <summary>
		/// Gibt die MandantenspracheID der Sprache an, die für den gesamten Import Vorgang verwendet wurde.
		/// Wurde noch kein Import durchgeführt, wird 0 zurückgegeben.
		/// </summary>
		public int MandSprachID { get; set; } = 0;
		/// <summary>
		/// Bestimmt die TopLevel Sprache, auf welcher die Masterdatei basiert, im Falle neuer oder noch leerer Übersetzungen.
		/// </summary>
		public string Standardsprache { get; set; } = "";

		/// <summary>
		/// Maps a source file ID to its path, filled from StringFileKey elements; only the first
		/// path seen for an ID is kept.
		/// </summary>
		Dictionary<int, string> dictSourcePathXML = new Dictionary<int, string>(3000);

		/// <summary>
		/// Separates table name and column name in source paths of the form datenbank\table•column,
		/// which Import2 splits to find localized database columns.
		/// </summary>
		const char sep1 = '•';

		/// <summary>
		/// Version from the aVersion element packed into two digits per part; see ReadXMLDatei for
		/// a worked value.
		/// </summary>
		private int importVersion_I32;
		/// <summary>
		/// Same version packed into three digits per part; compared with the application version,
		/// which VersionHelper.ConvertToLong presumably packs the same way.
		/// </summary>
		private long importVersion_I64;
		/// <summary>
		/// Liest die Sprachdatei aus und importiert sie.
		/// </summary>
		public int Import (IProgressDialog ProgressDialog, string Datei, out string Sprachname, Func<StringErrorHelper, string> ErrorHandler, string? DBVersion = "")
		{
			// Every database change of the import shares this transaction; any exception rolls it
			// back before being rethrown, so a failed import leaves no partial rows behind.
			using (var t = Transaction.Wrap(DbConnection.Current))
			{
				try
				{
					return this.Import2 (ProgressDialog, Datei, out Sprachname, ErrorHandler, DBVersion);
				}
				catch
				{
					t.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the MandantenspracheID the file was imported into and reports the language's own
		/// name through Sprachname. Steps must stay in this order: parse file, resolve language
		/// row, ensure per-language rows, index tables, match entries, then the language-1-only
		/// cleanup and the name update at the end.
		/// </summary>
		private int Import2 (IProgressDialog ProgressDialog, string Datei, out string Sprachname, Func<StringErrorHelper, string> ErrorHandler, string? DBVersion = "")
		{
			// Instance built through the first non-public constructor; it is only passed to
			// FieldInfo.GetValue when resolving table metadata further down.
			Tables Tb = typeof(Tables).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0].Invoke(null) as Tables;
			// Collects, per database source path, the lowercase table name, column name and
			// primary-key column found via reflection.
			Dictionary<string, string[]> dictProxys = new Dictionary<string, string[]>();
			this.MandSprachID = 0;
			this.Aktualisierungsdatum = null;

			int SprachID;
			int MandantenspracheVersion, SpracheVersion;
			DbConnection dbc = DbConnection.Current;
			ReadXMLDatei (Datei);
			Sprachname = this.Eigenesprache;

			// Loaded once and reused later to give new keys a row in every language, which is why
			// it is resynchronised after inserting a new language.
			ZephirDataTable tabMandantenSprache = new ZephirDataTable(dbc, "SELECT MandantenspracheID,Version,aCultureName FROM mandantensprache");

			SprachID = Convert.ToInt32 (dbc.getScalar ("SELECT glSprachID FROM sprache WHERE aSprache=" + DbTools.ValueToDBValue (this.Standardsprache)));

			bool bMandantenspracheExistiert = false;
			// Worked cases: DBVersion "4.3.01" with no current client gives false; the default
			// empty DBVersion is not listed and always gives true.
			bool bVersionsPrüfung = (Mandant.Current != null &&
										!SchwarzeListe.Contains(Mandant.Current.ZephirVersion)) ||
									!SchwarzeListe.Contains(DBVersion);

			List<Parameter> pc = new List<Parameter>();
			// First match is by culture name; a stored Version of Int32.MaxValue is treated as 0
			// so that any file version counts as newer.
			if (!string.IsNullOrEmpty(this.CultureName) && tabMandantenSprache.Locate("aCultureName", this.CultureName))
			{   //gibt es mit der aktuellen CultureName bereits eine Sprache in der Datenbank?
				this.MandSprachID = tabMandantenSprache.GetInt32("MandantenspracheID");
				MandantenspracheVersion = tabMandantenSprache.GetInt32("Version");
				if (MandantenspracheVersion == Int32.MaxValue)
					MandantenspracheVersion = 0;
				this.Aktualisierungsdatum = dbc.GetDateTime(false);
				bMandantenspracheExistiert = true;
			}
			else
			{
				// Fallback match by name: the LIKE pattern finds a JSON pair in aBezeichnung whose
				// key is any three characters and whose value equals the file's own language name.
				IList li = dbc.getSingleRow_Raw("SELECT MandantenspracheID,Version FROM mandantensprache WHERE aBezeichnung LIKE " + DbTools.ValueToDBValue("%\"___\":\"" + this.Eigenesprache + "\"%"));
				this.Aktualisierungsdatum = dbc.GetDateTime(false);
				if (li == null)
				{
					pc.Add(new Parameter("SprachID", SprachID));
					pc.Add(new Parameter("aBezeichnung", this.Eigenesprache));
					pc.Add(new Parameter("aCultureName", this.CultureName));
					pc.Add(new Parameter("ISO639_2B", this.ISO639_2B));
					// A new language starts with the file's version, so the comparison below
					// treats it as up to date (stored equals import).
					pc.Add(new Parameter("Version", this.importVersion_I32));
					if (bVersionsPrüfung)
						pc.Add(new Parameter("AktualisierungsDatum", this.Aktualisierungsdatum));
					MandSprachID = dbc.InsertValues_ID("mandantensprache", pc.ToArray());
					tabMandantenSprache.Resync();   //die neue Sprache MUSS neu eingelesen werden!
					MandantenspracheVersion = 0;
				}
				else
				{
					MandSprachID = Convert.ToInt32(li[0]);
					MandantenspracheVersion = Convert.ToInt32(li[1]);
					bMandantenspracheExistiert = true;
				}
			}

			// Only an existing language gets its update date refreshed here; a new one received it
			// in the insert.
			if (bMandantenspracheExistiert)
			{
				pc.Clear();
				if (bVersionsPrüfung)
				{
					pc.Add(new Parameter("AktualisierungsDatum", this.Aktualisierungsdatum));
					dbc.UpdateValues("mandantensprache", "MandantenspracheID=" + this.MandSprachID.ToString(), pc.ToArray());
				}
			}

			long VnummerZephir = VersionHelper.ConvertToLong(CurrentAnwendung.Version, true);
			// im MandantenspracheVersion-Feld wird die ImportVersion gespeichert, die angibt, bis zu welchem Übersetzungsstand die XML schon importiert wurde
			if (VnummerZephir>this.importVersion_I64)
				PermanentFlags = FlagX.Updated;
			else if(VnummerZephir<this.importVersion_I64)
				PermanentFlags = FlagX.Deleted;

			// Equal versions mean the same file version is re-imported; a stored version at or
			// below the file's lets the import refresh all users.
			bool bAktualisiereVersionZurückSetzen = MandantenspracheVersion == this.importVersion_I32;
			bool bAktualisiereFürAlleBenutzer = MandantenspracheVersion <= this.importVersion_I32;
			if (bAktualisiereFürAlleBenutzer)
			{
				// Stores the new version and masks aTextupdate with 0xB0, which keeps only bits 4,
				// 5 and 7; for example 0xFFFF becomes 0xB0 and 0x01 becomes 0, so rows without
				// those bits count as plain in the next query.
				dbc.nonquery("UPDATE mandantensprache SET Version=" + this.importVersion_I32.ToString() + " WHERE MandantenspracheID=" + this.MandSprachID.ToString());
				dbc.nonquery("UPDATE sprachstring SET aTextupdate=aTextupdate & 0xB0 WHERE MandantenspracheID=" + this.MandSprachID.ToString());
			}
			// Counts rows of this language with aTextupdate 0; zero means the language has no
			// string rows yet and needs a full copy of the key list.
			SpracheVersion = Convert.ToInt32(dbc.getScalar("SELECT COUNT(*) FROM sprachstring WHERE aTextupdate=0 AND MandantenspracheID=" + this.MandSprachID.ToString()));
			if (SpracheVersion == 0)
			{   //bei einer neuen Sprache müssen also noch die leeren Sprachstrings erstellt werden
				NeueSpracheErstellen(dbc, MandSprachID);
			}
			//kann passieren, wenn manuell bestehende Sprachen eingelesen werden (ohne resynchronisation)
			//oder neue Datenbankstrings seit einem Update hinzugekommen sind
			else
			{
				// Counts the same rows for language 1; fewer rows here than there means keys were
				// added since this language was filled.
				int MasterVersion = Convert.ToInt32(dbc.getScalar("SELECT COUNT(*) FROM sprachstring WHERE aTextupdate=0 AND MandantenspracheID=1"));
				if (SpracheVersion < MasterVersion)
				{
					// The LEFT JOIN with HAVING ID IS NULL returns language-1 keys that have no
					// row in this language; each one gets an empty text row, and INSERT IGNORE
					// skips duplicates.
					using (DataReaderEx dre = dbc.getResultReaderEx("SELECT spGER.SprachStringID,spGER.StringKeyID,spFRN.StringKeyID AS ID FROM sprachstring spGER LEFT JOIN sprachstring spFRN ON spGER.StringKeyID=spFRN.StringKeyID AND spFRN.MandantenspracheID=" + MandSprachID.ToString() + " WHERE spGER.aTextupdate=0 AND spGER.MandantenspracheID=1 HAVING ID IS NULL"))
					{
						while (dre.Read())
						{
							dbc.nonquery("INSERT IGNORE INTO sprachstring (SprachStringID,StringKeyID,MandantenspracheID,aText,aTextupdate,aComment)" + string.Format(" VALUES (NULL,{0},{1},'',0,NULL)", dre.GetString("StringKeyID"), MandSprachID));
						}
					}
				}
			}

			// The extra bAktiv column exists only in memory and marks keys seen in this import;
			// every row starts as false.
			ZephirDataTable tabStringkey = new ZephirDataTable(dbc,
															"stringkey",
															"SELECT * FROM stringkey",
															new ColumnDescriptor[] { new ColumnDescriptor("bAktiv") },
															"StringKeyID"
															);

			// CRC32 of a key mapped to its table cursor for fast lookup; a checksum shared by
			// several rows is stored as -1, which forces a real table search later. Rows with
			// checksum 0 are not indexed.
			SortedList<uint, int> dctStringkeyRows = new SortedList<uint, int>();
			// TryGetOrdinal is used because the ZpAv_Version column may be missing; the code
			// guards this index only in the fallback branch near the loop end.
			int hVersionOrdinal = tabStringkey.TryGetOrdinal("ZpAv_Version");
			int hCrcOrdinal = tabStringkey.GetOrdinal("hCRC32");
			int hAktivOrdinal = tabStringkey.GetOrdinal("bAktiv");
			tabStringkey.First();
			while (!tabStringkey.EOF)
			{
				tabStringkey[hAktivOrdinal] = false;
				uint CRC = tabStringkey.GetUInt32(hCrcOrdinal);
				if (CRC != 0)
				{
					if (dctStringkeyRows.ContainsKey(CRC))
						dctStringkeyRows[CRC] = -1;
					else
						dctStringkeyRows.Add(CRC, tabStringkey.Cursor);
				}
				tabStringkey.Next();
			}

			ZephirDataTable tabSprachstring = new ZephirDataTable(dbc,
															"sprachstring",
															"SELECT * FROM sprachstring WHERE MandantenspracheID=" + this.MandSprachID.ToString(),
															new ColumnDescriptor[] { new ColumnDescriptor("bAktiv") },
															"SprachStringID"
															);

			// Indexes this language's rows by (StringKeyID << 32) + MandantenspracheID; for
			// StringKeyID 5 and language 3 the key is 5 × 4294967296 + 3 = 21474836483.
			SortedList<long, int> dctSprachStringRows = new SortedList<long, int>(20000);

			// Maps string keys to source paths under the datenbank prefix; these entries hold
			// texts that also live in columns of other tables.
			ZephirDataTable tab_land = new ZephirDataTable(dbc, "SELECT ssf.StringKeyID,Filepath FROM sprachstringfile ssf JOIN stringkeysourcefiles sksf ON ssf.FileID=sksf.FileID WHERE sksf.Filepath LIKE 'datenbank\\\\\\%'");
			string? sUpdLandname = null;
			string? sUpdBundname = null;
			ZephirDataTable? tabLand = null;
			ZephirDataTable? tabBundesland = null;

			IsoCode.GetByCode(this.ISO639_2B, true);

			// Only English, Spanish and French have localized columns in land and bundesland,
			// named from the upper-case code, for example aLandnameENG and aBundnameENG.
			if (this.ISO639_2B == "eng" || this.ISO639_2B == "spa" || this.ISO639_2B == "fre")
			{
				//die Abfragen als Join zu gestalten, habe ich nicht hinbekommen
				string ct = "aLandname" + this.ISO639_2B.ToUpper();
				sUpdLandname = "UPDATE land SET " + ct + "=";
				tabLand = new ZephirDataTable(dbc, "SELECT aLandname," + ct + " FROM land");
				ct = "aBundname" + this.ISO639_2B.ToUpper();
				sUpdBundname = "UPDATE bundesland SET " + ct + "=";
				tabBundesland = new ZephirDataTable(dbc, "SELECT aBundname," + ct + " FROM bundesland");
			}


			// hAktivOrdinal is reused for three tables; it points into sprachstring here and is
			// read again for stringkey before the main loop, which must stay that way.
			hAktivOrdinal = tabSprachstring.GetOrdinal("bAktiv");
			int SKKIDorder = tabSprachstring.GetOrdinal("StringKeyID");
			int MandantenspracheID_Order = tabSprachstring.GetOrdinal("MandantenspracheID");
			tabSprachstring.First();
			while (!tabSprachstring.EOF)
			{
				long key = (tabSprachstring.GetInt64(SKKIDorder) << 32) + tabSprachstring.GetInt64(MandantenspracheID_Order);
				// Add throws on a repeated key, so two rows with the same StringKeyID for one
				// language would abort the import.
				dctSprachStringRows.Add(key, tabSprachstring.Cursor);
				tabSprachstring[hAktivOrdinal] = false;
				tabSprachstring.Next();
			}

			// Matched key IDs are removed from this list as entries are processed.
			List<int> alle_StringKeyId_ausder_KeyTabelle = dbc.getSingleColumn_Int32("SELECT StringKeyID FROM stringkey");

			// The keys are copied to an array because entries in dictStringKeyXML are reassigned
			// inside the loop.
			string[] keys = new string[dictStringKeyXML.Count];
			dictStringKeyXML.Keys.CopyTo(keys, 0);
			hAktivOrdinal = tabStringkey.GetOrdinal("bAktiv");
			// Held as long so the composite lookup key below is built in 64-bit arithmetic.
			long xMandSprachID = this.MandSprachID;
			using (IProgressIncrement prgInc = ProgressDialog.UseIncrement(keys.Length, Sprachtools.Translate("Datensätze"), Sprachtools.Translate("werden verarbeitet"), 0))
			{
				foreach (string key in keys)
				{
					prgInc.BeginIncrement(key);
					SprachTupel st = dictStringKeyXML[key];
					int i2 = 0;
					bool KeyLocate = false;
					bool erledigt = false;
					// Runs at most twice: first by checksum; if that fails, the key text is looked
					// up and, when found, the next pass enters the match branch because KeyLocate
					// is true. Leaving with erledigt false means no row was matched.
					while (true)
					{
						int FoundingRow;
						bool CrcLocate = dctStringkeyRows.TryGetValue(st.kCRC32, out FoundingRow);
						if (CrcLocate)
						{
							// A shared checksum forces a table search on hCRC32; a unique one
							// moves straight to the indexed cursor.
							if (FoundingRow == -1)
								CrcLocate = tabStringkey.Locate2("hCRC32", st.kCRC32, true);
							else
								tabStringkey.MoveTo(FoundingRow);
						}
						if (KeyLocate || CrcLocate)
						{
							KeyLocate = false;
							tabStringkey[hAktivOrdinal] = true;
							i2 = tabStringkey.GetInt32("StringKeyID");
							// Matched keys get their ID stored in the entry; later relation
							// syncing skips entries whose ID is still 0.
							alle_StringKeyId_ausder_KeyTabelle.Remove(i2);
							st.ID = i2;
							if (dctSprachStringRows.TryGetValue((((long) i2) << 32) + xMandSprachID, out FoundingRow) && FoundingRow != -1)
							{
								tabSprachstring.MoveTo(FoundingRow);

								// Only translations are checked; the master text is needed as
								// reference for spacing and format placeholders.
								if (this.MandSprachID != 1)
								{
									string bemerkung_aus_dem_MasterString = st.aMasterText;
									if (!string.IsNullOrEmpty(bemerkung_aus_dem_MasterString) && !string.IsNullOrEmpty(st.aText))
									{
										string fremdspracheString = st.aText.Trim();
										StringErrorHelper plausi_result = Plausi_Scanner_POST(bemerkung_aus_dem_MasterString, ref fremdspracheString);
										if (plausi_result != null)
										{
											// The handler may return a corrected text; a null
											// result, or no handler at all, skips this entry
											// without writing anything.
											fremdspracheString = ErrorHandler?.Invoke(plausi_result);
											if (fremdspracheString == null)
											{
												erledigt = true;
												break;
											}
										}
										if (st.aText != fremdspracheString)
										{
											st.aText = fremdspracheString;
											dictStringKeyXML[st.aKey] = st;
										}
										// Walks every source path of this key under the datenbank
										// prefix; the first Locate2 call passes true and later
										// calls pass false, and the loop ends when no further row
										// matches or a path leaves that prefix.
										bool Reverse = true;
										while (true)
										{
											if (!tab_land.Locate2("StringKeyID", st.ID.ToString(), Reverse) || !tab_land.GetString(1).StartsWith("datenbank\\"))
												break;

											string bMaster = tab_land.GetString(1);
											// Country names are written into the language's land
											// column, matched by the master text; an empty
											// translation stores NULL and errors from the update
											// are ignored.
											if (bMaster.StartsWith("datenbank\\land" + sep1))
											{
												if (tabLand != null && tabLand.Locate("aLandname", st.aMasterText))
												{
													string sUpdKonfigQuery = tabLand.GetString(1);
													if (sUpdKonfigQuery != fremdspracheString)
													{
														try
														{
															string Ling = fremdspracheString;
															dbc.EnableExceptions();
															dbc.nonquery(sUpdLandname + DbTools.ValueToDBValue(Ling == "" ? DBNull.Value : Ling) + " WHERE aLandname=" + DbTools.ValueToDBValue(st.aMasterText));
														}
														catch
														{
														}
													}
												}
											}
											else if (bMaster.StartsWith("datenbank\\bundesland" + sep1))
											{
												if (tabBundesland != null && tabBundesland.Locate("aBundname", st.aMasterText))
												{
													string sUpdKonfigQuery = tabBundesland.GetString(1);
													if (sUpdKonfigQuery != fremdspracheString)
													{
														try
														{
															string Bund = fremdspracheString;
															dbc.EnableExceptions();
															dbc.nonquery(sUpdBundname + DbTools.ValueToDBValue(Bund == "" ? DBNull.Value : Bund) + " WHERE aBundname=" + DbTools.ValueToDBValue(st.aMasterText));
														}
														catch
														{
														}
													}
												}
											}
											else if (bMaster.StartsWith("datenbank\\"))
											{
												try
												{
													if (!dictProxys.ContainsKey(bMaster))
													{
														// A path like datenbank\land_info•aName yields the
														// parts "land_info" and "aName"; the table part
														// becomes "LandInfo" and is looked up as a public
														// static field of Tables.
														string[] stringKeyStuff = bMaster.Split('\\')[1].Split(sep1);
														if (stringKeyStuff.Length > 1)
														{
															string tabellenName = "";
															foreach (string profixnormierte_tabelle in stringKeyStuff[0].Split('_'))
																tabellenName += profixnormierte_tabelle[0].ToString().ToUpper() + profixnormierte_tabelle.Substring(1);
															FieldInfo? dRelClassColumn = typeof(Tables).GetField(tabellenName, BindingFlags.Public | BindingFlags.Static);
															if (dRelClassColumn != null)
															{
																string primaerschluessel = (dRelClassColumn.GetValue(Tb) as DatabaseLibrary.Dal.Table).PrimaryKey.ColumnName;
																dictProxys.Add(bMaster, new string[] { tabellenName.ToLower(), stringKeyStuff[1], primaerschluessel });
															}
														}
													}
												}
												catch (Exception ex)
												{
													VerweisManager.SendeAusnahme(ex);
												}
											}
											Reverse = false;
										}
									}
								}

								// An empty database text is always filled from the file. Otherwise
								// the text is overwritten only when it differs and the key's
								// stored import version is not newer than the file's.
								string sDataBaseText = tabSprachstring.GetString("aText");

								if (String.IsNullOrWhiteSpace(sDataBaseText) && String.IsNullOrWhiteSpace(st.aText) == false)
								{
									tabSprachstring["aText"] = st.aText;
									tabSprachstring["hCRC32"] = st.tCRC32;
									tabSprachstring.Update(false);
								}
								else if (tabStringkey.GetInt32(hVersionOrdinal) <= this.importVersion_I32 && sDataBaseText != st.aText)
								{
									//Datenbank wird mit den Übersetzungsstrings der XML-Datei aktualisiert, diese wurden noch nicht importiert oder wurden in einer neuereren Version verändert
									tabSprachstring["aText"] = st.aText;
									tabSprachstring["hCRC32"] = st.tCRC32;
									tabSprachstring.Update(false);
								}
							}

							int ox;
							// Clears the Updated flag on matched keys; the value 0xFFFF, which new
							// key rows in other places use, is reset to 0 instead of keeping its
							// other bits.
							ox = Convert.ToInt32(tabStringkey.GetInt32("Version"));
							if ((ox & (int)FlagX.Updated) != 0)
							{
								tabStringkey["Version"] = ox == 0xFFFF ? 0 : ox & ~(int)FlagX.Updated;
							}
							// The key's import version only grows; a re-import of an older file
							// never lowers it.
							if (tabStringkey.GetInt32(hVersionOrdinal) < this.importVersion_I32)
								tabStringkey[hVersionOrdinal] = this.importVersion_I32;

							erledigt = true;
							break;
						}

						// Keys whose second character has code 182 are never matched by text, only
						// by checksum.
						if (st.aKey.Length > 2 && st.aKey[1] == 182)
							KeyLocate = false;      //aber keine Discriminierung der "CompletionWordKeys"
						else
						{
							// Language 1 derives the key from its own text; translations derive it
							// from the master text, which is in language 1.
							string _TextStringline = this.MandSprachID == 1 ? st.aText : st.aMasterText;
							if (string.IsNullOrEmpty(_TextStringline))
								KeyLocate = false;
							else
							{
								string kString = Sprachtools.KeyKonvertieren_V3(_TextStringline);
								// Both the checksum and this text lookup must fail before a
								// language-1 import creates a new key.
								KeyLocate = tabStringkey.Locate("aKey", kString);
							}
						}

						if (!KeyLocate)
							break;

						//String kompatibillity -> falsche Gross-/Kleinschreibung -> Korregiere nun!
						if (tabStringkey.GetString("aKey") != st.aKey)
						{
							tabStringkey["aKey"] = st.aKey;
							tabStringkey[hVersionOrdinal] = this.importVersion_I32;
						}
					}

					if (erledigt)
						continue;

					// New keys are created only when importing language 1 into a language whose
					// stored version is not newer than the file's.
					bool doUpdate = this.MandSprachID == 1;
					if (doUpdate && (bAktualisiereVersionZurückSetzen || bAktualisiereFürAlleBenutzer))
					{
						// The new key row is saved at once so its generated StringKeyID can be
						// read back for the language rows.
						tabStringkey.AddRow();
						tabStringkey["aKey"] = st.aKey;
						tabStringkey["MaxPixelBreite"] = st.MaxPixel;
						tabStringkey["Version"] = st.Flags;
						tabStringkey[hAktivOrdinal] = true;
						tabStringkey["hCRC32"] = st.kCRC32;
						if (tabStringkey.GetInt32(hVersionOrdinal) < this.importVersion_I32)
							tabStringkey[hVersionOrdinal] = this.importVersion_I32;
						tabStringkey.Update(false);
						i2 = tabStringkey.GetInt32("StringKeyID");
						st.ID = i2;
						try
						{
							// Every language gets a row for the new key with aTextupdate 0xFFFF:
							// the imported language receives the text and checksum, all others an
							// empty text. The first failing insert stops this loop and is only
							// reported.
							tabMandantenSprache.First();
							while (!tabMandantenSprache.EOF)
							{
								dbc.EnableExceptions();
								ParameterArray SpracheValues = new ParameterArray
								{
									new Parameter("MandantenspracheID",tabMandantenSprache.GetString(0)),
									new Parameter("StringKeyID",i2),
									new Parameter("aTextupdate",0xFFFF)
								};
								if (tabMandantenSprache.GetInt32(0) == this.MandSprachID)
								{
									SpracheValues.Add(new Parameter("aText", st.aText));
									SpracheValues.Add(new Parameter("hCRC32", st.tCRC32));
								}
								else
								{
									SpracheValues.Add(new Parameter("aText", ""));
									SpracheValues.Add(new Parameter("hCRC32", 0));
								}
								dbc.InsertValues("sprachstring", SpracheValues);
								tabMandantenSprache.Next();
							}
						}
						catch (Exception ex)
						{
							VerweisManager.SendeAusnahme(ex);
						}
						continue;
					}

					// Entry not matched and not created: when the cursor still points at a row,
					// language 1 marks it NoUpdate and the import version is raised.
					if (tabStringkey.Cursor != -1)
					{
						if (this.MandSprachID == 1)
							tabStringkey["Version"] = (int)FlagX.NoUpdate; //Wert 256

						if (hVersionOrdinal > -1 && tabStringkey.GetInt32(hVersionOrdinal) < this.importVersion_I32)
							tabStringkey[hVersionOrdinal] = this.importVersion_I32;
					}

				}
			}

			// Writes all pending stringkey changes, including rows added in the loop, before the
			// follow-up queries read the database.
			tabStringkey.Update(false);
			if (bAktualisiereFürAlleBenutzer && this.MandSprachID == 1)
			{
				// The list is rebuilt: keys not seen in this file (bAktiv false) whose Version is
				// neither 0xFFFF nor NoUpdate.
				alle_StringKeyId_ausder_KeyTabelle.Clear();
				hAktivOrdinal = tabStringkey.GetOrdinal("bAktiv");
				int hVersionIfInactive = tabStringkey.GetOrdinal("Version");
				SKKIDorder = tabStringkey.GetOrdinal("StringKeyID");
				tabStringkey.First();
				while (!tabStringkey.EOF)
				{
					if (tabStringkey.GetBoolean(hAktivOrdinal) == false && tabStringkey.GetInt32(hVersionIfInactive) != 0xFFFF && tabStringkey.GetInt32(hVersionIfInactive) != (int)FlagX.NoUpdate)
						alle_StringKeyId_ausder_KeyTabelle.Add(tabStringkey.GetInt32(SKKIDorder));
					tabStringkey.Next();
				}
			}
			if (bAktualisiereFürAlleBenutzer && this.MandSprachID == 1 && alle_StringKeyId_ausder_KeyTabelle.Count > 0)
			{
				int restList = alle_StringKeyId_ausder_KeyTabelle.Count;
				// IDs are sent in chunks of 100; for 250 IDs the ranges are (0,100), (100,100) and
				// (200,50), after which restList drops from 50 to -50 and the loop ends.
				string updateAlleKeys = "UPDATE stringkey SET Version=Version | {0} WHERE StringKeyID IN {1}";
				int indiKeys = 0;
				while (restList > 0)
				{
					dbc.nonquery(string.Format(updateAlleKeys, (int)FlagX.NoUpdate, DbTools.Tuple2String(alle_StringKeyId_ausder_KeyTabelle.GetRange(indiKeys, restList > 100 ? 100 : restList))));
					restList -= 100;
					indiKeys += 100;
				}
			}

			if (this.MandSprachID != 1)
			{
				// Finds language-1 keys with aTextupdate at most 1 that have no row in any other
				// language and gives each an empty row in this language.
				List<int> notAvaiableAtT1Id = dbc.getSingleColumn_Int32
					("SELECT sp1.StringKeyID FROM sprachstring sp1 LEFT JOIN sprachstring sp2 ON sp1.StringKeyID=sp2.StringKeyID AND sp2.MandantenspracheID<>1 WHERE sp1.MandantenspracheID=1 AND sp2.StringKeyID IS NULL" +
						" AND sp1.aTextupdate<=1");
				if (notAvaiableAtT1Id.Count > 0)
				{
					foreach (int item in notAvaiableAtT1Id)
					{
						dbc.InsertValues("sprachstring", new Parameter("MandantenspracheID", this.MandSprachID), new Parameter("aText", ""), new Parameter("StringKeyID", item));
					}
				}
			}

			// Only a language-1 file carries the source-file lists that are synchronised here.
			if (this.MandSprachID == 1 && this.dictSourcePathXML.Count > 0)
			{
				ZephirDataTable tabStringkeySrcPool = new ZephirDataTable(dbc,
															"stringkeysourcefiles",
															"SELECT * FROM stringkeysourcefiles",
															new ColumnDescriptor[] { new ColumnDescriptor("bAktiv") },
															false,
															"FileID"
															);

				hAktivOrdinal = tabStringkeySrcPool.GetOrdinal("bAktiv");
				tabStringkeySrcPool.First();
				// Marks every known file inactive first, so after the XML pass only files missing
				// from the file stay inactive.
				while (!tabStringkeySrcPool.EOF)
				{
					tabStringkeySrcPool[hAktivOrdinal] = false;
					tabStringkeySrcPool.Next();
				}
				foreach (var path_in_XML in dictSourcePathXML.Keys)
				{
					if (tabStringkeySrcPool.Locate("FileID", path_in_XML.ToString()))
						tabStringkeySrcPool[hAktivOrdinal] = true;
					else
					{
						tabStringkeySrcPool.AddRow();
						tabStringkeySrcPool["FileID"] = path_in_XML;
						tabStringkeySrcPool["Filepath"] = dictSourcePathXML[path_in_XML];
						tabStringkeySrcPool[hAktivOrdinal] = true;
					}
				}
				tabStringkeySrcPool.First();
				// Advances with Next only on kept rows; after DeleteRow the loop reads the cursor
				// again without calling Next.
				while (!tabStringkeySrcPool.EOF)
				{
					if (tabStringkeySrcPool.GetBoolean(hAktivOrdinal))
						tabStringkeySrcPool.Next();
					else
						tabStringkeySrcPool.DeleteRow();
				}

				tabStringkeySrcPool.Update(false);

				Dictionary<int, List<int>> dictFileIDs = new Dictionary<int, List<int>>();
				// The relation table is read sorted by key and file, and each key's row cursors
				// are gathered so its files can be visited without searching.
				ZephirDataTable tabSprachstringFile = new ZephirDataTable(dbc,
																"sprachstringfile",
																"SELECT StringKeyID,FileID FROM sprachstringfile ORDER BY StringKeyID,FileID",
																new ColumnDescriptor[] { new ColumnDescriptor("bAktiv") },
																"StringKeyID",
																"FileID"
																);
				hAktivOrdinal = tabSprachstringFile.GetOrdinal("bAktiv");
				int iOrdStringKeyID = tabSprachstringFile.GetOrdinal("StringKeyID");
				tabSprachstringFile.First();
				while (!tabSprachstringFile.EOF)
				{
					int keyID = tabSprachstringFile.GetInt32(iOrdStringKeyID);
					List<int> cursors;
					if (!dictFileIDs.TryGetValue(keyID, out cursors))
					{
						cursors = new List<int>();
						dictFileIDs.Add(keyID, cursors);
					}
					cursors.Add(tabSprachstringFile.Cursor);
					tabSprachstringFile[hAktivOrdinal] = false;
					tabSprachstringFile.Next();
				}

				// For each matched entry, existing relations listed in the XML are kept and
				// removed from listFID; whatever remains in listFID is added as new rows, and rows
				// not confirmed stay inactive and are deleted below.
				List<int> cursors2 = null;
				foreach (string key in dictStringKeyXML.Keys)
				{
					SprachTupel tp = dictStringKeyXML[key];
					// ID 0 means the entry was neither matched nor created, so it has no key to
					// relate files to.
					if (tp.ID == 0)
						continue;
					int j = 0;
					if (dictFileIDs.TryGetValue(tp.ID, out cursors2))  //Performance
					{
						if (cursors2.Count != 0)
						{
							tabSprachstringFile.MoveTo(cursors2[0]);
							while (true)
							{
								int iFile = tabSprachstringFile.GetInt32(1);
								if (tp.listFID.Contains(iFile))
								{
									tabSprachstringFile[hAktivOrdinal] = true;
									// Removing the ID from the entry's list changes the parsed
									// entry itself; a second sync in the same run would see only
									// the remaining IDs.
									tp.listFID.Remove(iFile);
								}
								j++;
								if (j >= cursors2.Count)
									break;
								tabSprachstringFile.MoveTo(cursors2[j]);
							}

							foreach (int item in tp.listFID)
							{   //restliche Relationen hinzufügen
								tabSprachstringFile.AddRow();
								tabSprachstringFile["FileID"] = item;
								tabSprachstringFile["StringKeyID"] = tp.ID;
								tabSprachstringFile[hAktivOrdinal] = true;
							}
						}
					}
					else
					{
						foreach (int item in tp.listFID)
						{   //einfach alle Relationen hinzufügen
							tabSprachstringFile.AddRow();
							if (tp.ID != 0)
							{
								tabSprachstringFile["StringKeyID"] = tp.ID;
								tabSprachstringFile["FileID"] = item;
								tabSprachstringFile[hAktivOrdinal] = true;
							}
						}
					}
				}
				tabSprachstringFile.First();
				while (!tabSprachstringFile.EOF)
				{
					if (tabSprachstringFile.GetBoolean(hAktivOrdinal))
						tabSprachstringFile.Next();
					else
						tabSprachstringFile.DeleteRow();
				}
				tabSprachstringFile.Update(false);
			}

			// Rebuilds the language's display name as JSON: a default value in the user's
			// language, or GER without a user, plus one translation per known language. A language
			// that fails to load is skipped.
			ZJson hName = new ZJson(User.Current?.IsoCode ?? IsoCode.GER);
			hName.SetString(Sprachtools.TranslateVar(this.Eigenesprache));
			foreach (int ix2 in dbc.getSingleColumn_Int32("SELECT MandantenspracheID FROM mandantensprache"))
			{
				try
				{
					Sprache hSprache = new Sprache(ix2);
					hName.SetString(hSprache.IsoCode, Sprachtools.TranslateVar(hSprache, this.Eigenesprache));
				}
				catch
				{
				}
			}
			dbc.UpdateValues("mandantensprache", "MandantenspracheID=" + this.MandSprachID.ToString(), new Parameter("aBezeichnung", hName.JSON));
			// Also stored in MandSprachID, so the caller can read it from the instance after the
			// call.
			return this.MandSprachID;
		}

		/// <summary>
		/// Resets ISO639_2B and both dictionaries, then fills them and the language properties from
		/// the file. Any read or parse failure is rethrown with the file name and translated
		/// message, and the reader is closed.
		/// </summary>
		private void ReadXMLDatei (string Datei)
		{
			char[] trim = { '\n', '\r', '\t' };
			this.ISO639_2B = "";
			this.dictStringKeyXML.Clear();
			this.dictSourcePathXML.Clear();
			XmlTextReader dr;
			try
			{
				// A name ending in .xml.bz2 is decompressed fully into memory; any other name is
				// opened as plain XML.
				if (Datei.EndsWith(".xml.bz2"))
				{
					dr = new XmlTextReader(new MemoryStream(BzipStream.Decompress(File.ReadAllBytes(Datei))));
                }
				else
                {
					dr = new XmlTextReader(Datei);
				}
			}
			catch (Exception e)
			{
				throw new Exception(Sprachtools.Translate("Fehler beim Einlesen der XML-Datei '{0}': {1}", Datei, e.Message), e);
			}

			try
			{
				bool readTranslateString = false;
				bool finishXmlNode = false;
				// Current entry being built; null means the reader is outside a StringKey element,
				// so top-level elements set language data instead.
				SprachTupel _SprachTupel = null;
				while (dr.Read())
				{

					switch (dr.NodeType)
					{
						case XmlNodeType.Comment:
						case XmlNodeType.XmlDeclaration:
						case XmlNodeType.Whitespace:
							continue;
					}

					if (dr.NodeType == XmlNodeType.Element)
					{
						if (_SprachTupel == null)
						{
							if (dr.Name == "StringKey")
							{
								readTranslateString = false;
								finishXmlNode = false;
								_SprachTupel = new SprachTupel();
								if (dr.HasAttributes)
								{
									if (dr.MoveToAttribute("aKey"))
									{
										// In keys the marker sequences become real newline,
										// carriage return and quote characters, while in texts
										// they become backslash escapes.
										_SprachTupel.aKey = dr.Value.Replace("&apos;n", "\n").Replace("&apos;r", "\r").Replace("&apos;\"", "\"").Replace("&apos;'", "'").TrimStart(trim).TrimEnd(trim);
									}
									if (dr.MoveToAttribute("MaxPixel"))
									{
										_SprachTupel.MaxPixel = dr.ReadContentAsInt();
									}
									if (dr.MoveToAttribute("Flags"))
									{
										_SprachTupel.Flags = (FlagX)dr.ReadContentAsInt();
									}
									if (dr.MoveToAttribute("CRC32"))
									{
										// Checksum attributes are hexadecimal and parsed with base
										// 16.
										_SprachTupel.kCRC32 = Convert.ToUInt32(dr.ReadContentAsString(), 16);
									}
								}
							}
							else if (dr.Name == "aSprache")
							{
								if (dr.HasAttributes)
								{
									if (dr.MoveToAttribute("ISO639-2B") || dr.MoveToAttribute("ISO639-2-B"))
									{
										this.ISO639_2B = dr.Value;
									}
								}
								if (dr.HasAttributes && dr.MoveToAttribute("CultureName"))
								{
									this.CultureName = dr.Value;
								}
								// The element content names the base language, which Import2 looks
								// up in the sprache table.
								this.Standardsprache = dr.ReadString();
							}
							else if (dr.Name == "aBezeichnung")
							{
								this.Eigenesprache = dr.ReadString()!;
							}
							else if (dr.Name == "aVersion")
							{
								importVersion_I32 = 0;
								importVersion_I64 = 0;
								try
								{
									string[] arrVer = dr.ReadString().Split('.');
									int x = 10000000;
									long u = 1000000000;
									foreach (var a in arrVer)
									{
										int n;
										if (Int32.TryParse(a, out n))
										{
											importVersion_I32 += x > 10 ? n * x : n;
											importVersion_I64 += n * u;
										}
										x /= 100;
										u /= 1000;
										if (u == 0) break;
									}
								}
								catch
								{

								}
							}
							else if (dr.Name == "StringFileKey")
							{
								if (dr.HasAttributes)
								{
									if (dr.MoveToAttribute("ID"))
									{
										int id = dr.ReadContentAsInt();
										if (!this.dictSourcePathXML.ContainsKey(id))
											this.dictSourcePathXML.Add(id, dr.ReadString());
									}
								}
							}
							else if (dr.Name == "aKeyGenVersion")
							{
								// The content is read and discarded so the reader moves past the
								// element.
								dr.ReadElementContentAsInt();
							}
							else if (dr.Name == "Master")
							{
								dr.ReadElementContentAsInt();
							}
						}
						else if (dr.Name == "FID")
						{
							_SprachTupel!.listFID.Add(dr.ReadElementContentAsInt());
						}
						else if (dr.Name == "Text")
						{
							if (dr.MoveToAttribute("CRC32"))
							{
								_SprachTupel.tCRC32 = Convert.ToUInt32(dr.ReadContentAsString(), 16);
							}
							_SprachTupel.aText = dr.ReadString().Replace("&apos;n", "\\n").Replace("&apos;r", "\\r").Replace("&apos;t", "\\t").Replace("&apos;\"", "\"").Replace("&apos;'", "'").TrimStart(trim).TrimEnd(trim);
							finishXmlNode = true;
							// Until a MasterText element is read, the text doubles as master text,
							// which is what a language-1 file relies on.
							if (!readTranslateString && _SprachTupel.aMasterText == null)
							{
								_SprachTupel.aMasterText = _SprachTupel.aText;
							}
						}
						else if (dr.Name == "MasterText")
						{
							if (dr.MoveToContent() != XmlNodeType.None)
							{
								_SprachTupel.aMasterText = dr.ReadString().Replace("&apos;n", "\\n").Replace("&apos;r", "\\r").Replace("&apos;t", "\\t").Replace("&apos;\"", "\"").Replace("&apos;'", "'").TrimStart(trim).TrimEnd(trim);
								readTranslateString = true;
							}
						}
						else if (dr.Name == "MaxPixel")
						{
							if (dr.MoveToContent() != XmlNodeType.None)
							{
								_SprachTupel.MaxPixel = dr.ReadElementContentAsInt();
							}
						}
					}
					else if (finishXmlNode && dr.NodeType == XmlNodeType.EndElement && _SprachTupel != null && _SprachTupel.aKey != null)
					{
						dictStringKeyXML.Add(_SprachTupel.aKey, _SprachTupel);
						finishXmlNode = false;
						_SprachTupel = null;
					}
				}
			}
			catch (Exception ex)
			{
				dr.Close();
				throw new Exception(Sprachtools.Translate("Fehler beim Einlesen der XML-Datei '{0}': {1}", Datei, ex.Message), ex);
			}
			dr.Close();
		}

		/// <summary>
		/// Returns true when the entry carries the NoUserUpdate flag.
		/// </summary>
		private bool Scheibschutz (SprachTupel T)
		{
			if ((T.Flags & FlagX.NoUserUpdate) != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Kompressor For German
		/// </summary>
		private static string Kompressor (string DeutschString, string FremdspracheString)
		{
			if (!string.IsNullOrEmpty(DeutschString))
			{
				FremdspracheString = FremdspracheString.Replace(" \n", " ").Replace("\n ", " ").Replace("\n", " ");

				if (DeutschString.IndexOf("  ") == -1)
				{
					FremdspracheString = FremdspracheString.Replace("  ", " ").Replace("  ", " ");
				}
				if (!DeutschString.StartsWith(" "))
				{
					FremdspracheString = FremdspracheString.TrimStart(' ');
				}
				if (!DeutschString.EndsWith(" "))
				{
					FremdspracheString = FremdspracheString.TrimEnd(' ');
				}
			}
			return FremdspracheString;
		}

		/// <summary>
		/// Copies language 1's key IDs into a temporary table and inserts an empty row per key for
		/// MandID; the temporary table is dropped before and after so repeated calls in one session
		/// start clean.
		/// </summary>
		public static void NeueSpracheErstellen (DbConnection DBConn, int MandID)
		{
			//"INSERT IGNORE": damit es in eine mit Fehlern durch eine unterbrochene Synchronisation ergebende Lücke an Strings trotzdem die erforderlichen StringKeys anlegen lässt -> erfordert uniqueIndex Schlüssel :((
			DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmpsprachstring");
			DBConn.nonquery("CREATE TEMPORARY TABLE tmpsprachstring SELECT StringKeyID FROM sprachstring WHERE MandantenspracheID=1");
			DBConn.nonquery("INSERT IGNORE INTO sprachstring (SprachStringID,StringKeyID,MandantenspracheID,aText,aTextupdate,aComment) SELECT NULL AS SprachStringID,StringKeyID," + MandID.ToString() + " AS MandantenspracheID,'' AS aText,0 AS aTextupdate,NULL AS aComment FROM tmpsprachstring");
			DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmpsprachstring");
		}

		/// <summary>
		/// Normalises the translation through Kompressor, then returns the first problem found or
		/// null. A "\ " is accepted only when preceded by another backslash or when "plugins" ends
		/// right before it, for example "plugins\ ". Each {…} of the master must appear in a
		/// non-blank translation: master "Datei {0} fehlt" accepts "File {0} missing" but rejects
		/// "File missing".
		/// </summary>
		public static StringErrorHelper? Plausi_Scanner_POST (string DeutschString, ref string FremdspracheString)
		{
			//erst einmal versteckte Fehler kompensieren
			FremdspracheString = SprachImport.Kompressor(DeutschString, FremdspracheString);

			// Only the first occurrence of the sequence is checked.
			int Sensindex1 = FremdspracheString.IndexOf("\\ ");
			if (Sensindex1 > -1)
			{
				if (Sensindex1 < 1 || FremdspracheString[Sensindex1 - 1] != '\\')
				{
					if (Sensindex1 < 7 || FremdspracheString.IndexOf("plugins", StringComparison.InvariantCultureIgnoreCase) != Sensindex1 - 7)
					{
						return new StringErrorHelper("Die Escapesequenz: '\\ ' ist fehlerhaft.", DeutschString, FremdspracheString);
					}
				}
			}

			if (DeutschString != null)
			{
				string rest = DeutschString;
				while (rest != "")
				{
					int start = rest.IndexOf('{');
					if (start == -1)
						break;
					int ende = rest.IndexOf('}');
					if (ende == -1)
						break;
					// A '}' before the next '{' is skipped and the search resumes after it.
					if (ende > start)
					{
						string formatanweisung = rest.Substring(start, ende - start + 1);
						if (FremdspracheString.Trim() != "" && FremdspracheString.IndexOf(formatanweisung) == -1)
						{
							return new StringErrorHelper("Die Formatierungsanweisung: " + formatanweisung + "\nfehlt oder ist fehlerhaft.", DeutschString, FremdspracheString);
						}
					}
					rest = rest.Substring(ende + 1);
				}
			}
			return null;
		}

		/// <summary>
		/// suche alle formatmerkmale der uebersetzung im master und setze diese her.
		/// deshalb ist die bemerkung der mastersprache vom installateur zu pflegen
		/// </summary>
		private static List<int> Plausi_Scanner_PRE (string SuchString, string TextString)
		{
			List<int> CheckString = new List<int>();

			if (TextString != null)
			{
				while (TextString != "")
				{
					int indexpositionoffset = TextString.IndexOf(SuchString);
					if (indexpositionoffset == -1) break;
					CheckString.Add(indexpositionoffset);
					TextString = TextString.Substring(indexpositionoffset + SuchString.Length);
				}
			}
			return CheckString;
		}

		/// <summary>
		/// Maps each entry's aKey to its parsed data; filled by ReadXMLDatei and read and updated
		/// by Import2.
		/// </summary>
		private readonly Dictionary<string, SprachTupel> dictStringKeyXML = new Dictionary<string, SprachTupel>(20000);

		/// <summary>
		/// One StringKey element of the file: kCRC32 is the key checksum, tCRC32 the text checksum,
		/// ID the matched or created StringKeyID (0 until then) and listFID the related file IDs.
		/// </summary>
		private class SprachTupel
		{
			public List<int> listFID;
			public FlagX Flags;
			public int ID;
			public int MaxPixel;
			public string aKey;
			public string aMasterText;
			public string aText;
			public uint kCRC32;
			public uint tCRC32;
			public SprachTupel()
			{
				this.listFID = new List<int>();
			}
		}
	}
}
