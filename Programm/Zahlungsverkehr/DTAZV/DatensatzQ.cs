/*
 * Builds one fixed-width Q record for a foreign transfer from a payment and the payment
 * parameters, entirely inside the constructor. The payment is checked first, then the fields are
 * appended in record order, and the finished text is read through Satz.
 */
using System;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using FiBuModul.Base;
using WindowsControlLibrary.Währungen;
using Zahlungsverkehr;
using Zahlungsverkehr.Bearbeiten;
using Zahlungsverkehr.Einrichtung;

namespace Zahlungsverkehr.DTAZV
{
	/// <summary>
	/// Builds the Q record of a DTAZV file.
	/// </summary>
	public class DatensatzQ
	{
		private StringBuilder Q_Datensatz;
	
		private const string SATZ_ART				= "Q";
		private const string ZAHLUNGSART_LASTSCHRIFT		= "LK";
		private const string ZAHLUNGSART_ÜBERWEISUNG				= "GK";


		public DatensatzQ(ReWeModul.Buchung.Data.Zahlung AktZahlung, ZahlParameter AktZahlParameter)
		{
			Q_Datensatz = new StringBuilder();

			// Both checks run before anything is appended, so a rejected payment throws and no
			// object with a partial record exists.
			if (AktZahlung.Firmenname == "")
			{
				throw new ApplicationException(Sprachtools.Translate("Die Mandantendaten sind nicht exakt"));
			}
			if (AktZahlung.ZahlungsArt != ZahlungsArt.Auslandsüberweisung)
			{
				throw new ApplicationException(Sprachtools.Translate("Diese Zahlungsart wird nicht unterstützt"));
			}

			// The widths appended below add up to 256 (4+1+8+10+4×35+6+2+6+11+68), matching this
			// length prefix.
			Q_Datensatz.Append("0256");						// Länge des Datensatzes
			Q_Datensatz.Append(SATZ_ART);					// konstante Satzart
			DatensatzHelper.NummernFormatieren(Q_Datensatz, AktZahlung.BLZ.ToString(), 8, false);			// BLZ des Auftraggebers
			DatensatzHelper.NummernFormatieren(Q_Datensatz, AktZahlung.Kontonummer.ToString(), 10, false);	// Kontonummer des Auftraggebers

			DatensatzHelper.StringFormatieren(Q_Datensatz, AktZahlung.Firmenname, 35);			// Firmenname 1
			DatensatzHelper.StringFormatieren(Q_Datensatz, AktZahlung.Firmenname2, 35);			// Firmenname 2
			DatensatzHelper.StringFormatieren(Q_Datensatz, AktZahlung.Strasse, 35);				// Strasse
			DatensatzHelper.StringFormatieren(Q_Datensatz, AktZahlung.Ort, 35);					// Ort
			Q_Datensatz.Append(AktZahlung.DatumErstellt.Datum.ToString("yyMMdd"));				// Datum Erstellung
			DatensatzHelper.NummernFormatieren(Q_Datensatz, AktZahlung.Nummer.Nummer, 2, false);			// DTAUS-Bankverlagsnr
			Q_Datensatz.Append(AktZahlung.DatumFällig.Datum.ToString("yyMMdd"));				// Datum Fälligkeit
			// Both branches use the same widths (a 1-character flag, then 2 and 8 positions), so
			// the trailing filler lands at the same offset either way.
			if (AktZahlung.AWVMeldung == true)
			{
				Q_Datensatz.Append("J");
				DatensatzHelper.NummernFormatieren(Q_Datensatz, AktZahlParameter.Bundeslandnummer.ToString(), 2, true);
				DatensatzHelper.NummernFormatieren(Q_Datensatz, AktZahlParameter.Firmennummer.ToString(), 8, true);
			}
			else
			{
				Q_Datensatz.Append("N");
				DatensatzHelper.LeerString(Q_Datensatz, 2);
				DatensatzHelper.LeerString(Q_Datensatz, 8);
			}
			DatensatzHelper.LeerString(Q_Datensatz, 68);
		}

		public StringBuilder Satz
		{
			// Returns the builder itself rather than a copy, so changes made by a caller alter
			// this record.
			get {return Q_Datensatz;}
		}
	}
}
