/*
 * Computes the amount still to be invoiced for a customer over booked documents of type 4 that
 * have no invoice received and a non-zero total. GetBelegIDs picks these documents, filters them
 * by the DatumVon and DatumBis fields, requires at least one position not fully invoiced, and
 * keeps only documents with predecessor positions that do not trace back to a Bestellung.
 * ErrechneGesamtbetrag adds ErrechneTeilbetrag for each chosen ID. Errors are rethrown as
 * ApplicationException carrying only the message.
 */
using System;
using System.Collections.Generic;

using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using DatabaseLibrary;

namespace WaWi.Belege.Belegautomation
{
	internal class Belegautomation
	{	
		private ZephirDate datumVon;
		private ZephirDate datumBis;
		private bool autoDruck = false;
		private bool autoSuche = false;
		private bool mindestbetrag = false;
		private decimal mindestbetragAkt = 0;
		private decimal mindestbetragAlt = 0;


		/// <summary>
		/// Der letzte gueltige DatumBis-Parameter
		/// </summary>
        public ZephirDate DatumBis
		{
            get { return datumBis; }
			set	{ datumBis = value; }
		}
		/// <summary>
		/// der letzte gueltige DatumVon-Parameter
		/// </summary>
        public ZephirDate DatumVon
		{
            get { return datumVon; }
			set	{ datumVon = value; }
		}
		/// <summary>
		/// Ist der Auto-Druck aktiviert?
		/// </summary>
		public bool AutoDruckAktiv
		{
			get { return autoDruck; }
			set	{ autoDruck = value; }
		}
		/// <summary>
		/// Ist die Auto-Suche aktiviert?
		/// </summary>
		public bool AutoSucheAktiv
		{
			get { return autoSuche; }
			set	{ autoSuche = value; }
		}

		/// <summary>
		/// Ist die Suche nach Mindestbetrag aktiviert?
		/// </summary>
		public bool MindestbetragAktiv
		{
			get { return mindestbetrag; }
			set	{ mindestbetrag = value; }
		}
		/// <summary>
		/// der aktuelle Mindestbetrag
		/// </summary>
		public decimal MindestbetragAkt
		{
			get { return mindestbetragAkt; }
			set	{ mindestbetragAkt = value; }
		}
		/// <summary>
		/// der letzte Mindestbetrag
		/// </summary>
		public decimal MindestbetragAlt
		{
			get { return mindestbetragAlt; }
			set	{ mindestbetragAlt = value; }
		}

		//			Constructor
		public Belegautomation()
		{
		}
		/// <summary>
		/// Returns 0 when no document qualifies. Any failure, including the ApplicationException
		/// from GetBelegIDs, is wrapped again with only its message.
		/// </summary>
		public decimal ErrechneGesamtbetrag(int KundenID)
		{
            try{
				decimal gesamtBetrag = 0;
				List<int> belegids = new List<int>();
				
				belegids = GetBelegIDs(KundenID);
				int intCounter = belegids.Count;
				if(intCounter > 0)
				{
					for(int i = 0;i < intCounter;i++)
					{
                        gesamtBetrag += ErrechneTeilbetrag(belegids[i]);
					}
				}

				return gesamtBetrag;
            }
            catch(Exception e)
            {
                throw new ApplicationException(e.Message);
            }
		}
		public decimal ErrechneTeilbetrag(int BelegID)
		{
			decimal betrag = 0;
			decimal noch_abzurechnen, menge, ep, gp;

			// Selects only positions with a rest: a positive quantity invoiced below it, or a
			// negative quantity invoiced above it. Example: fpMenge -5 with fpInRechnung -2 is
			// selected.
			string strsql =	"SELECT BelegID,fpInRechnung,fpGesamtPreis,fpMenge,fpEinzelPreis" +
				string.Format(" FROM einkaufartikelpositionen WHERE BelegID={0}",BelegID) +
				" AND ((fpMenge>0 AND fpInRechnung<fpMenge)OR(fpMenge<0 AND fpInRechnung>fpMenge))";
			
			using (IDataReaderEx rreader = DbConnection.Current.getResultReaderEx(strsql))
			{
				while(rreader.Read())
				{
					noch_abzurechnen = menge = ep = gp = 0;
					
					noch_abzurechnen = rreader.GetDecimal("fpInRechnung");
					menge = rreader.GetDecimal("fpMenge");
					ep = rreader.GetDecimal("fpEinzelPreis");
					gp = rreader.GetDecimal("fpGesamtPreis");
                					
					// Only a positive invoiced quantity is treated as a partial invoice. Zero or
					// negative invoiced quantities add the full total price, so fpMenge 10,
					// fpInRechnung 0, gp 25 adds 25, and the negative example above adds its gp
					// unchanged.
					if(noch_abzurechnen > 0)
					{					
						decimal offen = menge - noch_abzurechnen;
						// Step width is menge*ep/gp, which is 1 when gp equals menge*ep. Example:
						// menge 10, invoiced 4, ep 2.50, gp 25 gives step 1 and offen 6, so ep is
						// added six times = 15. A fractional offen rounds up by whole steps: offen
						// 2.5 adds ep three times. With gp or ep at 0 nothing is added for the
						// position.
						decimal einzelpreisanzahl = (gp != 0 ? ((menge*ep)/gp) : 0);
						for(decimal x=0; einzelpreisanzahl != 0 && x<offen; x+=einzelpreisanzahl)
						{
							betrag += ep;
						}
					}
					else
					{
						betrag += gp;
					}
				}
			}
			return betrag;			
		}

		/// <summary>
		/// Builds the list of document IDs that ErrechneGesamtbetrag sums, in reader order.
		/// </summary>
		public List<int> GetBelegIDs(int KundenID)
		{
			try
			{
				List<int> belegids = new List<int>();
				int BelegID = 0;
				bool iSOK=false, iSOK2=false;
				
				string strsql =	"SELECT GeschaeftspartnerID,BelegTyp,bGebucht,BelegID,dateErstellung,dateFaellig FROM einkaufbeleg " +
                    string.Format(" WHERE bGebucht=1 AND BelegTyp=4 AND bRechnungErhalten=0 AND fpGesamtwert<>0 AND GeschaeftspartnerID={0}",KundenID);
				
				DbConnection dbConn = DbConnection.Current;
				using (IDataReaderEx rreader = dbConn.getResultReaderEx(strsql))
				{
					while(rreader.Read())
					{
						BelegID = rreader.GetInt32("BelegID");
						// A set DatumVon rejects documents created before it, and a set DatumBis
						// rejects documents due after it. Unset bounds accept all.
						iSOK = !(datumVon != null && datumVon > rreader.GetZephirDate("dateErstellung"));
						iSOK2 = !(datumBis != null && datumBis < rreader.GetZephirDate("dateFaellig"));
						
						try
						{
                            // The count query runs only when both date checks pass, because &&
                            // stops at the first false.
                            if (iSOK && iSOK2 && Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM einkaufartikelpositionen WHERE " +
                                string.Format("((fpMenge>0 AND fpInRechnung<fpMenge)OR(fpMenge<0 AND fpInRechnung>fpMenge)) AND BelegID={0}", BelegID))) > 0)
                            {
                                bool hatVorgaenger = false;
                                bool positionKannUberfuhrtWerden = true;

                                // Each position with a predecessor sets hatVorgaenger. A
                                // predecessor in a Bestellung rejects the document. A predecessor
                                // in a Lieferschein rejects it when any position of that
                                // Lieferschein has a Bestellung predecessor. Documents whose
                                // positions all lack predecessors are not added.
                                IBeleg beleg = BelegController.BelegLaden(BelegID, false);
                                foreach (IArtikelPosition iap in beleg.ArtikelPositionen)
                                {
                                    if (iap.VorgängerPosition != null)
                                    {
                                        hatVorgaenger = true;
                                        // The check on positionKannUberfuhrtWerden stops the outer
                                        // loop at the next position with a predecessor after the
                                        // inner scan has rejected the document.
                                        if (iap.VorgängerPosition.Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung || positionKannUberfuhrtWerden == false)
                                        {
                                            positionKannUberfuhrtWerden = false;
                                            break;
                                        }
                                        if (iap.VorgängerPosition.Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein)
                                        {
                                            foreach (IArtikelPosition iap2 in iap.VorgängerPosition.Beleg.ArtikelPositionen)
                                            {
                                                // The null-conditional access lets positions without
                                                // a predecessor compare as not equal instead of
                                                // throwing.
                                                if (iap2.VorgängerPosition?.Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung)
                                                {
                                                    positionKannUberfuhrtWerden = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (positionKannUberfuhrtWerden && hatVorgaenger) belegids.Add(BelegID);
                            }
                        }
                        catch(NullReferenceException e)
                        {
                            // Both handlers rethrow with only the message, and the outer catch
                            // wraps it once more.
                            throw new ApplicationException(e.Message);
                        }
						catch(Exception e)
						{
							throw new ApplicationException(e.Message);
						}
					}
				}
				return belegids;
			}
			catch(Exception e)
			{
				throw new ApplicationException(e.Message);
			}
		}		

		/// <summary>
		/// Counts the same base selection as GetBelegIDs without the date, open-position or
		/// predecessor checks, so it can be larger than the number of IDs GetBelegIDs returns.
		/// </summary>
		public int HatLieferschein(int KundenID)
		{
			try
			{				
                return Convert.ToInt32(DbConnection.Current.getScalar(
                    String.Format("SELECT COUNT(*) FROM einkaufbeleg WHERE bGebucht=1 AND BelegTyp=4 AND fpGesamtwert<>0 AND bRechnungErhalten=0 AND GeschaeftspartnerID={0}",KundenID)));
			}
			catch(Exception e)
			{
				throw new ApplicationException(e.Message);
			}
		}
    }
}
