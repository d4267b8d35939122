/*
 * Collects delivery notes of one customer into a single outgoing invoice. The constructor creates
 * the invoice through the given controller or the static factory, then sets customer and contact.
 * Überführung is called once per delivery note ID: the first note fixes the brutto/netto basis,
 * and each position's not yet invoiced quantity is moved into the invoice. After an error the flag
 * stays set and later calls transfer nothing. Speichern and LeaveEditmode pass through to the
 * invoice.
 */
using System;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;

using DatabaseLibrary;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Belegautomation
{
	internal class Sammelrechnung
	{
		private IBeleg ausgangsrechnung;
		private bool überführungFehlerhaft = false;
		private WindowsControlLibrary.Belege.BruttoNetto basis = WindowsControlLibrary.Belege.BruttoNetto.Netto;

		private bool ersterLieferschein = true;
		public string Fehlermeldung = "";
		private Sammelrechnung(BelegController Belegcontroller)
		{
			ausgangsrechnung = (Belegcontroller == null)?BelegController.BelegErzeugen(WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung, null):
                Belegcontroller.Erzeuge_Beleg(WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung,
				null,WindowsControlLibrary.Belege.TypSchlüssel.Standard);			
		}
		public Sammelrechnung(WaWi.Geschäftspartner.Geschäftspartner Kunde, BelegController Contoller) : this (Contoller)
		{
			ausgangsrechnung.Geschäftspartner = Kunde;
            ausgangsrechnung.Ansprechpartner = Base.Belege.AnspVorauswahl(ausgangsrechnung.BelegTyp, Kunde, true);		
		}

		public IBeleg Ausgangsrechnung
		{
			get {return ausgangsrechnung;}
		}
		public bool ÜberführungFehlerhaft
		{
			get{return überführungFehlerhaft;}
			set{überführungFehlerhaft = value;}
		}

		public string Rechnungnummer
		{
			get {return ausgangsrechnung.BelegNummer.ToString();}
		}

		public void LeaveEditmode()
		{
            ausgangsrechnung.LeaveEditmode();
		}

		public void Speichern()
		{
            ausgangsrechnung.Save();
		}

        public void Überführung(int BelegLSID)//Überbracht wird hier die ID des Lieferscheins
		{
			// Once the error flag is set, later calls skip the transfer but still reach the end of
			// the method.
			if(!überführungFehlerhaft)
			{
				decimal tmIArtikel_menge = 0,tmIArtikel_inRech = 0;
				IBeleg lsBeleg;
				try
				{
					lsBeleg = BelegController.BelegLaden(BelegLSID, false);

				}
				catch (Exception ex)
				{
					throw new ApplicationException(ex.Message);
				}
				
				// The first note fixes the brutto/netto basis; later notes must have the same
				// basis ID, otherwise a message is set and the note is skipped.
				if(ersterLieferschein)
				{
					 basis = lsBeleg.BruttoNetto;
					ausgangsrechnung.BruttoNetto = basis;
				}
				else
				{
					if (basis.ID != lsBeleg.BruttoNetto.ID)
					{
						Fehlermeldung = Sprachtools.Translate("Es dürfen keine Belege mit unterschiedlichem Bezug (Brutto/Netto) in einen Beleg gezogen werden.");
						überführungFehlerhaft = true;
						return;
					}
				}
			
			foreach (IArtikelPosition ia in lsBeleg.ArtikelPositionen)
			{
				tmIArtikel_menge = 0;
				tmIArtikel_inRech = 0;
				
				// Reads quantity and invoiced quantity of the position; if several rows come back,
				// the last one counts.
				IDataReaderEx tmDBDaten = DbConnection.Current.getResultReaderEx("SELECT fpMenge,fpInRechnung FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID=" + ia.ID);
                try
                {
                    while (tmDBDaten.Read())
                    {
                        tmIArtikel_menge = tmDBDaten.GetDecimal(0);
                        tmIArtikel_inRech = tmDBDaten.GetDecimal(1);
                    }
                }
                finally
                {
                    tmDBDaten?.Dispose();
                }

                // The rest is quantity minus invoiced: 10 and 4 transfer 6. Positions with
                // quantity 0 or already fully invoiced are skipped.
                if (tmIArtikel_menge != 0)
				{
					if(tmIArtikel_inRech != 0)
					{
						tmIArtikel_menge -= tmIArtikel_inRech;
					}
				
					try
					{
						if(tmIArtikel_menge != 0)
						{
							ausgangsrechnung.ArtikelPositionsÜberführung(ia,tmIArtikel_menge);
						}
					}
					catch(Exception e)
					{
						// An error stops the remaining positions of this note. Positions already
						// transferred stay in the invoice.
						Fehlermeldung = e.Message;
						überführungFehlerhaft = true;
						break;
					}
				}
				
			}
			}
			// Set even when this call did nothing. If loading the note throws, the exception
			// propagates and this line is not reached.
			ersterLieferschein = false;
		}
	}
}
