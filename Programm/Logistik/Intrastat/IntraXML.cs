/*
 * Produces an Intrastat declaration as one indented XML string from an Intrastat object and the
 * current client's master data. The constructor stores its arguments, derives the sender ID mID in
 * Intialisierung, then calls ErstelleXML. ErstelleXML wraps the envelope header from
 * GruppenKopfErstellen and up to two Declaration blocks from PositionenErstellen in INSTAT and
 * Envelope elements. Indentation depth comes from the field at plus fixed offsets in each builder.
 * The text is assembled by string concatenation rather than an XML writer, so only values passed
 * through XmlText are escaped.
 */
using System;
using System.Xml;
using DatabaseLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace Logistik.Intrastat
{
	/// <summary>
	/// Builds the Intrastat declaration XML as a string in the constructor; the result is read from
	/// the public field xml.
	/// </summary>
	public class IntraXML
	{
		private User				user				= User.Current;
		private DbConnection		dbConn				= DbConnection.Current;

		/// <summary>
		/// Source of the declaration date, the reference month (Von), the remarks, the two
		/// direction flags and the position list.
		/// </summary>
		private Intrastat			aktIntrastat;
		/// <summary>
		/// When true, GruppenKopfErstellen appends a testIndicator element after the sender party.
		/// </summary>
		private bool				testsendung;
		/// <summary>
		/// Base indentation level. ErstelleXML sets it to 0, and every element is written at at
		/// plus a fixed offset from 0 to 5, so nesting in the output follows those offsets.
		/// </summary>
		private int					at;

		/// <summary>
		/// Static and public, so one value is shared by every instance.
		/// </summary>
		public static bool			allesok				= true;
		/// <summary>
		/// Written unescaped as the envelopeId. Nothing in this class opens or writes a file with
		/// it.
		/// </summary>
		private string				dateiname;
		/// <summary>
		/// Set once by Intialisierung and reused unescaped as the sender partyId and as the PSIId
		/// of each declaration.
		/// </summary>
		private string				mID;
		/// <summary>
		/// Holds the finished document once the constructor returns. Each ErstelleXML run replaces
		/// it completely.
		/// </summary>
		public string				xml;

		#region Konstruktor

		/// <summary>
		/// Any exception from Intialisierung or ErstelleXML leaves the constructor, so no instance
		/// exists with a half-built xml.
		/// </summary>
		public IntraXML(Intrastat AktIntrastat, string Dateiname, bool Testsendung)
		{
			aktIntrastat		= AktIntrastat;
			dateiname			= Dateiname;
			testsendung			= Testsendung;

			Intialisierung();
			ErstelleXML();
		}

		#endregion

		#region Methoden

		/// <summary>
		/// Nesting in the output: INSTAT at level 0, Envelope at 1, header elements and Declaration
		/// blocks at 2, and their children at 3 to 5.
		/// </summary>
		private void ErstelleXML()
		{
			// Resetting at here makes the indentation independent of any earlier value.
			at = 0;
			// The prolog declares ISO-8859-1, so whoever writes xml to a file has to encode it
			// that way.
			xml = "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + EscapesequenzErstellen(at) + "<INSTAT>" 
			    + EscapesequenzErstellen(at+1) + "<Envelope>";

			// The header is appended before the declarations, so the Envelope always lists its
			// header elements first.
			xml += GruppenKopfErstellen();
			xml += PositionenErstellen();

			// Closing tags use the same levels as their opening tags, so they line up under them.
			xml += EscapesequenzErstellen(at+1) 
				+ "</Envelope>" + EscapesequenzErstellen(at) + "</INSTAT>";
		}
        
		/// <summary>
		/// Line break plus one tab per level; for example 3 gives CR LF and three tabs.
		/// </summary>
		private string EscapesequenzErstellen(int Häufigkeit)
		{
			// Every result starts with CR LF, so each element begins on its own line. A count of 0
			// gives only the line break.
			string Escape = "\r\n";
			for (int i = 0; i < Häufigkeit; i++)
			{
				Escape += "\t";
			}
			return Escape;
		}

		/// <summary>
		/// Returns an empty string for null, which yields an empty element rather than an
		/// exception.
		/// </summary>
		private string XmlText(string Wert)
		{
			if (Wert == null)
				return "";
			// The ampersand is replaced first so that the entities produced by the later
			// replacements are not escaped again. Example: "A&B<C" becomes "A&amp;B&lt;C". Quotes
			// are left as they are, which is enough for element text but not for attribute values.
			return Wert.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		/// <summary>
		/// Assembles envelopeId, a DateTime block, a receiver Party of fixed literals, a sender
		/// Party filled from Mandant.Current, and the optional test flag. The returned string
		/// starts with a line break.
		/// </summary>
		private string GruppenKopfErstellen()
		{
			string GruppenKopf = "";
			// Free-text values (remark, street, city) are escaped with XmlText; the others are
			// concatenated as they are.
			GruppenKopf	+= EscapesequenzErstellen(at+2) + "<envelopeId>"	+ (dateiname)																			+ "</envelopeId>";
			GruppenKopf	+= EscapesequenzErstellen(at+2) + "<DateTime>";
			// .Date drops the time of day, so only the calendar date of IntraDatum is formatted.
			GruppenKopf += EscapesequenzErstellen(at+3) + "<date>"			+ (XmlConvert.ToString(aktIntrastat.IntraDatum.Date, "yyyy-MM-dd"))		+ "</date>";
			// Header time is the moment of generation, while the date comes from the declaration
			// date.
			GruppenKopf += EscapesequenzErstellen(at+3) + "<time>"			+ (XmlConvert.ToString(DateTime.Now, "HH:mm:ss"))					+ "</time>";
			GruppenKopf	+= EscapesequenzErstellen(at+2) + "</DateTime>";

			// Every value of the receiver party is a fixed literal and does not depend on the
			// client or the declaration.
			GruppenKopf	+= EscapesequenzErstellen(at+2) + "<Party partyType=\"CC\" partyRole=\"receiver\">";
			GruppenKopf	+= EscapesequenzErstellen(at+3) + "<partyId>00</partyId>";
			GruppenKopf	+= EscapesequenzErstellen(at+3) + "<partyName>Statistisches Bundesamt</partyName>";
			GruppenKopf += EscapesequenzErstellen(at+3) + "<Address>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<streetName>Gustav-Stresemann-Ring 11</streetName>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<postalCode>65189</postalCode>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<cityName>Wiesbaden</cityName>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<countryName>Deutschland</countryName>";
			GruppenKopf += EscapesequenzErstellen(at+3) + "</Address>";
			GruppenKopf	+= EscapesequenzErstellen(at+2) + "</Party>";

			GruppenKopf	+= EscapesequenzErstellen(at+2) + "<Party partyType=\"PSI\" partyRole=\"sender\">";
			GruppenKopf	+= EscapesequenzErstellen(at+3) + "<partyId>" +mID+ "</partyId>";
			// The party name is the client's database name from Mandant.Current.Datenbank. It is
			// inserted without escaping.
			GruppenKopf += EscapesequenzErstellen(at+3) + "<partyName>" + (Mandant.Current.Datenbank)									+ "</partyName>";
			// The declaration remarks are placed in interchangeAgreementId.
			GruppenKopf += EscapesequenzErstellen(at+3) + "<interchangeAgreementId>"+ XmlText(aktIntrastat.Bemerkungen)						+ "</interchangeAgreementId>";
			GruppenKopf += EscapesequenzErstellen(at+3) + "<Address>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<streetName>" + XmlText(Mandant.Current.Anschrift.Straße)							+ "</streetName>";
			// Postal code and country name are concatenated without XmlText.
			GruppenKopf += EscapesequenzErstellen(at+4) + "<postalCode>" + (Mandant.Current.Anschrift.Plz)								+ "</postalCode>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<cityName>"+ XmlText(Mandant.Current.Anschrift.Ort)									+ "</cityName>";
			GruppenKopf += EscapesequenzErstellen(at+4) + "<countryName>" + (Mandant.Current.Anschrift.Landname)						+ "</countryName>";
			// Phone, fax and e-mail are written only when non-empty.
			if (!string.IsNullOrEmpty(Mandant.Current.Telefon))
				GruppenKopf += EscapesequenzErstellen(at+4) + "<phoneNumber>"+ (Mandant.Current.Telefon)								+ "</phoneNumber>";

			if (!string.IsNullOrEmpty(Mandant.Current.Fax))
				GruppenKopf += EscapesequenzErstellen(at+4) + "<faxNumber>" + (Mandant.Current.Fax)										+ "</faxNumber>";
			
			if (!string.IsNullOrEmpty(Mandant.Current.Email))
				GruppenKopf += EscapesequenzErstellen(at+4) + "<e-mail>" + (Mandant.Current.Email)										+ "</e-mail>";

			GruppenKopf += EscapesequenzErstellen(at+3) + "</Address>";
			GruppenKopf += EscapesequenzErstellen(at+2) + "</Party>";

			// When testsendung is false, no testIndicator element is written at all.
			if (testsendung)
				GruppenKopf += EscapesequenzErstellen(at+2) + "<testIndicator>true</testIndicator>";

			return GruppenKopf;
		}

		/// <summary>
		/// Builds the sender ID from a two-digit state code, the tax number with slashes removed
		/// and trimmed, and a trailing "000". Example: state "09" and "123/456/7890" give "09" +
		/// "01234567890" + "000".
		/// </summary>
		private void Intialisierung()
		{
			// Stays empty unless one of the sixteen comparisons below matches.
			string BL = "";
			// Only Bundesland is read from this address.
			Anschrift Adr = Mandant.Current.Anschrift;
			// A null SteuerNr makes Replace throw, and construction fails. Slashes are removed
			// before trimming, so spaces around the whole value are cut as well.
			string StNr = Mandant.Current.SteuerNr.Replace("/", "");
			// Lengths other than ten pass through unchanged. For example, an eleven-digit number
			// is used as it is, with no check on its length.
			StNr = StNr.Trim();
			// A ten-digit tax number is padded with a leading zero to eleven digits.
			if (StNr.Length == 10)
				StNr = "0" + StNr;

			// State names are compared with their translated form, so the comparison follows the
			// current UI language.
			if (Adr.Bundesland == Sprachtools.Translate("Schleswig-Holstein"))
			{
				BL = "01";
			}
			else
			{
				// Each further state is compared only after all earlier ones failed. The codes run
				// from "01" to "16" in the order of the comparisons, and the first match wins.
				if (Adr.Bundesland == Sprachtools.Translate("Hamburg"))
				{
					BL = "02";
				}
				else
				{
					if (Adr.Bundesland == Sprachtools.Translate("Niedersachsen"))
					{
						BL = "03";
					}
					else
					{
						if (Adr.Bundesland == Sprachtools.Translate("Bremen"))
						{
							BL = "04";
						}
						else
						{
							if (Adr.Bundesland == Sprachtools.Translate("Nordrhein-Westfalen"))
							{
								BL = "05";
							}
							else
							{
								if (Adr.Bundesland == Sprachtools.Translate("Hessen"))
								{
									BL = "06";
								}
								else
								{
									if (Adr.Bundesland == Sprachtools.Translate("Rheinland-Pfalz"))
									{
										BL = "07";
									}
									else
									{
										if (Adr.Bundesland == Sprachtools.Translate("Baden-Württemberg"))
										{
											BL = "08";
										}
										else
										{
											if (Adr.Bundesland == Sprachtools.Translate("Bayern"))
											{
												// Example: a Bundesland equal to the translated
												// "Bayern" fails eight comparisons and sets "09".
												// With the tax number "01234567890" this gives mID
												// "0901234567890000".
												BL = "09";
											}
											else
											{
												if (Adr.Bundesland == Sprachtools.Translate("Saarland"))
												{
													BL = "10";
												}
												else
												{
													if (Adr.Bundesland == Sprachtools.Translate("Berlin"))
													{
														BL = "11";
													}
													else
													{
														if (Adr.Bundesland == Sprachtools.Translate("Brandenburg") )
														{
															BL = "12";
														}
														else
														{
															if (Adr.Bundesland == Sprachtools.Translate("Mecklenburg-Vorpommern"))
															{
																BL = "13";
															}
															else
															{
																if (Adr.Bundesland == Sprachtools.Translate("Sachsen"))
																{
																	BL = "14";
																}
																else
																{
																	if (Adr.Bundesland == Sprachtools.Translate("Sachsen-Anhalt"))
																	{
																		BL = "15";
																	}
																	else
																	{
																		if (Adr.Bundesland == Sprachtools.Translate("Thüringen"))
																		{
																			// An unmatched state leaves BL empty and the ID
																			// starts directly with the tax number.
																			BL = "16";
																		}
																	}
																}
															}
														}													
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Must run before the header and positions are built, since both embed mID.
			mID = BL + StNr + "000";
		}

		/// <summary>
		/// Each Declaration block is written only when its flag is true. A block whose flag is set
		/// but which has no matching positions still gets its full header and no Item. Positions
		/// whose BelegTyp matches neither filter appear in neither block.
		/// </summary>
		private string PositionenErstellen()
		{
			string PositionsGruppe = "";
			// Item numbers count from 1 within each declaration; pos is reset before the second
			// one.
			int pos = 0;

			// Declaration 1 with flow code A takes only goods-receipt positions.
			if (aktIntrastat.EnthältEingänge == true)
			{
				// The block header fields (function code "O", the empty previousDeclarationId and
				// declarationTypeCode, currencyCode 2) are literals, identical in both
				// declarations except for declarationId and flowCode.
				PositionsGruppe += EscapesequenzErstellen(at+2) + "<Declaration>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<declarationId>1</declarationId>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<DateTime>";
				PositionsGruppe += EscapesequenzErstellen(at+4) + "<date>"+ XmlConvert.ToString(aktIntrastat.IntraDatum.Date, "yyyy-MM-dd")+ "</date>";
				// DateTime.Now is read again here, so this time can differ from the envelope
				// header time if generation crosses a second boundary.
				PositionsGruppe += EscapesequenzErstellen(at+4) + "<time>"+ XmlConvert.ToString(DateTime.Now, "HH:mm:ss")+ "</time>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "</DateTime>";
				// The reference period is the year and month of Von, independent of IntraDatum.
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<referencePeriod>" + (XmlConvert.ToString(aktIntrastat.Von.Datum, "yyyy-MM")) + "</referencePeriod>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<PSIId>"+ (mID)+ "</PSIId>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<Function>";
				PositionsGruppe += EscapesequenzErstellen(at+4) + "<functionCode>"+ ("O") +"</functionCode>";
				PositionsGruppe += EscapesequenzErstellen(at+4) + "<previousDeclarationId/>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "</Function>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<declarationTypeCode/>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<flowCode>A</flowCode>";
				PositionsGruppe += EscapesequenzErstellen(at+3) + "<currencyCode>2</currencyCode>";
			
				// The whole position list is scanned, and the filter below picks the receipts.
				foreach (IntraMeldPos MeldPosition in aktIntrastat.MeldungPositionsListe)
				{
					if (MeldPosition.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Wareneingang)
					{
						pos++;
						PositionsGruppe += EscapesequenzErstellen(at+3) + "<Item>";
						// pos is incremented before use, so the first item of the block is number
						// 1.
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<itemNumber>"				+ (pos.ToString())														+ "</itemNumber>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<CN8>";
						// The commodity code is written as stored, without escaping.
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<CN8Code>"					+ (MeldPosition.WarenNummer)											+ "</CN8Code>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "</CN8>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<goodsDescription>"			+ XmlText(MeldPosition.WarenBezeichnung)										+ "</goodsDescription>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<MSConsDestCode>"			+ (MeldPosition.VersendungsBestimmungsLand)								+ "</MSConsDestCode>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<countryOfOriginCode>"		+ (MeldPosition.UrsprungsLand)											+ "</countryOfOriginCode>";
						// ToString() without a culture uses the current thread culture, so the
						// decimal separator in netMass, quantityInSU and the amounts follows the
						// user's regional settings.
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<netMass>"					+ (MeldPosition.EigenMasse.ToString())									+ "</netMass>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<quantityInSU>"				+ (MeldPosition.Menge.ToString())										+ "</quantityInSU>";
						// Invoiced amount and statistical value are written only when positive;
						// zero or negative values omit the element.
						if (MeldPosition.RechnungsBetrag > 0.00m)
							PositionsGruppe += EscapesequenzErstellen(at+4) + "<invoicedAmount>"			+ (MeldPosition.RechnungsBetrag.ToString())								+ "</invoicedAmount>";

						if (MeldPosition.StatistischerWarenwert > 0.00m)
							PositionsGruppe += EscapesequenzErstellen(at+4) + "<statisticalValue>"			+ (MeldPosition.StatistischerWarenwert.ToString())						+ "</statisticalValue>";

						PositionsGruppe += EscapesequenzErstellen(at+4) + "<NatureOfTransaction>";
						// The transaction-type code is split into its first and second character;
						// a value with fewer than two digits throws here.
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<natureOfTransactionACode>"	+ (MeldPosition.GeschaeftsArt.ToString().Substring(0,1))				+ "</natureOfTransactionACode>";
						// Example: a GeschaeftsArt printed as "12" gives A code "1" and B code
						// "2". Any third character is ignored.
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<natureOfTransactionBCode>"	+ (MeldPosition.GeschaeftsArt.ToString().Substring(1,1))				+ "</natureOfTransactionBCode>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "</NatureOfTransaction>";
						// The transport mode is the same fixed code for every item and is not read
						// from the position.
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<modeOfTransportCode>5</modeOfTransportCode>";
						// The region is taken from the position unescaped.
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<regionCode>"					+ (MeldPosition.BestimmungsUrsprungsRegion)								+ "</regionCode>";
						PositionsGruppe += EscapesequenzErstellen(at+3) + "</Item>";
					}
				}
				PositionsGruppe += EscapesequenzErstellen(at+2) + "</Declaration>";
			}

			// Restarting at 0 makes dispatch items number from 1 again, independent of how many
			// receipts were written.
			pos = 0;
			// Declaration 2 with flow code D takes delivery-note and invoice positions; it omits
			// country of origin.
			if (aktIntrastat.EnthältVersendungen == true)
			{
				PositionsGruppe	+= EscapesequenzErstellen(at+2) + "<Declaration>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<declarationId>2</declarationId>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<DateTime>";
				PositionsGruppe	+= EscapesequenzErstellen(at+4) + "<date>"+ (XmlConvert.ToString(aktIntrastat.IntraDatum.Date, "yyyy-MM-dd"))+ "</date>";
				PositionsGruppe	+= EscapesequenzErstellen(at+4) + "<time>"+ (XmlConvert.ToString(DateTime.Now, "HH:mm:ss"))+ "</time>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "</DateTime>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<referencePeriod>" + (XmlConvert.ToString(aktIntrastat.Von.Datum, "yyyy-MM")) + "</referencePeriod>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<PSIId>"+ (mID)+ "</PSIId>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<Function>";
				PositionsGruppe	+= EscapesequenzErstellen(at+4) + "<functionCode>"+ ("O") +"</functionCode>";
				PositionsGruppe	+= EscapesequenzErstellen(at+4) + "<previousDeclarationId/>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "</Function>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<declarationTypeCode/>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<flowCode>D</flowCode>";
				PositionsGruppe	+= EscapesequenzErstellen(at+3) + "<currencyCode>2</currencyCode>";
			
				foreach (IntraMeldPos MeldPosition in aktIntrastat.MeldungPositionsListe)
				{
					// Delivery notes and outgoing invoices share one numbering sequence within
					// declaration 2.
					if (MeldPosition.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein ||
						MeldPosition.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung)
					{
						pos++;
						PositionsGruppe += EscapesequenzErstellen(at+3) + "<Item>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<itemNumber>"				+ (pos.ToString())														+ "</itemNumber>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<CN8>";
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<CN8Code>"					+ (MeldPosition.WarenNummer)											+ "</CN8Code>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "</CN8>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<goodsDescription>"			+ XmlText(MeldPosition.WarenBezeichnung)										+ "</goodsDescription>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<MSConsDestCode>"			+ (MeldPosition.VersendungsBestimmungsLand)								+ "</MSConsDestCode>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<netMass>"					+ (MeldPosition.EigenMasse.ToString())									+ "</netMass>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<quantityInSU>"				+ (MeldPosition.Menge.ToString())										+ "</quantityInSU>";
						if (MeldPosition.RechnungsBetrag > 0.00m)
							PositionsGruppe += EscapesequenzErstellen(at+4) + "<invoicedAmount>"			+ (MeldPosition.RechnungsBetrag.ToString())								+ "</invoicedAmount>";

						if (MeldPosition.StatistischerWarenwert > 0.00m)
							PositionsGruppe += EscapesequenzErstellen(at+4) + "<statisticalValue>"			+ (MeldPosition.StatistischerWarenwert.ToString())						+ "</statisticalValue>";

						PositionsGruppe += EscapesequenzErstellen(at+4) + "<NatureOfTransaction>";
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<natureOfTransactionACode>"	+ (MeldPosition.GeschaeftsArt.ToString().Substring(0,1))				+ "</natureOfTransactionACode>";
						PositionsGruppe += EscapesequenzErstellen(at+5) + "<natureOfTransactionBCode>"	+ (MeldPosition.GeschaeftsArt.ToString().Substring(1,1))				+ "</natureOfTransactionBCode>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "</NatureOfTransaction>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<modeOfTransportCode>5</modeOfTransportCode>";
						PositionsGruppe += EscapesequenzErstellen(at+4) + "<regionCode>"					+ (MeldPosition.BestimmungsUrsprungsRegion)								+ "</regionCode>";
						PositionsGruppe += EscapesequenzErstellen(at+3) + "</Item>";
					}
				}
				// Closed at the same level as the opening Declaration tag.
				PositionsGruppe += EscapesequenzErstellen(at+2) + "</Declaration>";
			}
			// When both flags are false, the result is empty and the Envelope contains only the
			// header.
			return PositionsGruppe;
		}

		#endregion

	}
}
