/*
 * Prints a contract. Builds a DataSet with one row of contract data and one row per
 * Ausgangsrechnung that follows the contract's main document. Links both tables by VertragID and
 * returns a PreviewForm loaded with that data for the contract placeholder mask.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using DatabaseLibrary;

namespace WaWi.Belege.Verträge
{
	public class VerträgeDruck
	{
		Vertrag vertrag;

		public VerträgeDruck(Vertrag Vertrag)
		{
			vertrag = Vertrag;
		}

		public FormularModul.PreviewForm Druck()
		{
			DataSet datensatz = new DataSet();
			DataTable vertraege = new DataTable("Verträge");
			DataTable belege = new DataTable("Belege");

			DataColumn id = vertraege.Columns.Add("VertragID", typeof(int));
			DataColumn vertragsnummer = vertraege.Columns.Add("Nummer", typeof(string));
			DataColumn bezeichnung = vertraege.Columns.Add("Bezeichnung", typeof(string));
			DataColumn notizen = vertraege.Columns.Add("Notizen", typeof(string));
			DataColumn bearbeiter = vertraege.Columns.Add("Bearbeiter", typeof(string));
			DataColumn startdatum = vertraege.Columns.Add("StartDatum", typeof(DateTime));
			// EndeDatum and NächsterTermin are string columns so that they can hold the
			// placeholder texts used when there is no end or no next date.
			DataColumn endedatum = vertraege.Columns.Add("EndeDatum", typeof(string));
			DataColumn kündbarab = vertraege.Columns.Add("KündbarAb", typeof(DateTime));
			DataColumn periodenAmAnfang = vertraege.Columns.Add("PeriodenAnfang", typeof(string));
			DataColumn periodenDauer = vertraege.Columns.Add("Periode", typeof(string));
			DataColumn nächsterTermin = vertraege.Columns.Add("NächsterTermin", typeof(string));
			DataColumn geschäftspartnerbez = vertraege.Columns.Add("GeschäftspartnerBez", typeof(string));
			DataColumn geschäftspartnernumbez = vertraege.Columns.Add("GeschäftspartnerNummerBez", typeof(string));
			DataColumn geschäftspartner = vertraege.Columns.Add("Geschäftspartner", typeof(string));
			DataColumn geschäftspartnernum = vertraege.Columns.Add("GeschäftspartnerNummer", typeof(int));

			DataRow vertrag = vertraege.NewRow();
			vertrag[id] = this.vertrag.ID;
			vertrag[vertragsnummer] = this.vertrag.Vertragsnummer;
			vertrag[bezeichnung] = this.vertrag.Bezeichnung;
			vertrag[notizen] = this.vertrag.Notizen;
			vertrag[bearbeiter] = this.vertrag.Bearbeiter.VollName;
			vertrag[startdatum] = this.vertrag.StartDatum;
			// An end date equal to the max date counts as no end.
			vertrag[endedatum] = ZephirDate.IsMaxDate(this.vertrag.EndeDatum) ? "<kein Ende>" : this.vertrag.EndeDatum.ToShortDateString();
			vertrag[kündbarab] = this.vertrag.KündbarAb;
			vertrag[periodenAmAnfang] = (this.vertrag.BelegeAmPeriodenanfangErstellen) ? "Belege am Periodenanfang erstellen" : "Belege am Periodenende erstellen";
			vertrag[periodenDauer] = this.vertrag.PeriodenDauer.ToString() + " " + this.vertrag.PeriodenTyp.Bezeichnung;
			vertrag[nächsterTermin] = this.vertrag.NächsterTermin == null ? "<kein>" : this.vertrag.NächsterTermin.Datum.ToShortDateString();
			vertrag[geschäftspartnerbez] = this.vertrag.VorlageBeleg.GeschäftspartnerBez;
			// The number label follows the target document type: sales documents show a customer
			// number, all others a supplier number.
			vertrag[geschäftspartnernumbez] = WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(this.vertrag.ZielBelegTyp) ? "Kunden-Nr." : "Lieferanten-Nr.";
			vertrag[geschäftspartner] = this.vertrag.VorlageBeleg.LieferantenBez;
			vertrag[geschäftspartnernum] = this.vertrag.VorlageBeleg.Lieferantennummer;
			vertraege.Rows.Add(vertrag);

			belege.Columns.Add("VertragID", typeof(int));
			DataColumn nummern = belege.Columns.Add("BelegNummer", typeof(long));
			DataColumn datum = belege.Columns.Add("BelegDatum", typeof(DateTime));
			DataColumn betrag = belege.Columns.Add("Betrag", typeof(decimal));

			// Only Ausgangsrechnung documents among the follow-up documents of the main document
			// are listed; without a main document, the query is built for ID 0.
			string condition = Fenvito.Dal.Schema.Tables.Einkaufbeleg.BelegTyp.ColumnName + "=" + ((int)WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung).ToString();
			string query = WaWi.Belege.Allgemein.BelegSuche.FolgeBelegeQuery(this.vertrag.HauptBeleg == null ? 0 : this.vertrag.HauptBeleg.ID, true, condition, true);

			using (IDataReaderEx items = DbConnection.Current.getResultReaderEx(query))
			{
				while (items.Read())
				{
					DataRow item = belege.NewRow();
					// Every document row carries the contract's ID so that the relation below can
					// link it.
					item["VertragID"] = vertrag[id];
					item[nummern] = items.GetString(Fenvito.Dal.Schema.Tables.Einkaufbeleg.BelegNummer.ColumnName);
					item[datum] = items.GetDateTime(Fenvito.Dal.Schema.Tables.Einkaufbeleg.dateAusgang.ColumnName);
					item[betrag] = items.GetString(Fenvito.Dal.Schema.Tables.Einkaufbeleg.fpGesamtwert.ColumnName);
					belege.Rows.Add(item);
				}
			}

			datensatz.Tables.Add(vertraege);
			datensatz.Tables.Add(belege);
			// VertragID is the first column added to each table, so ordinal 0 from the contract
			// table also picks VertragID in the document table. Passing true creates the matching
			// constraints.
			datensatz.Relations.Add("VerträgeBelegeReferenz", vertraege.Columns[id.Ordinal], belege.Columns[id.Ordinal], true);

			ArrayList error;
			error = new ArrayList();
			FormularModul.PreviewForm preview = new FormularModul.PreviewForm();
			preview.DataSet = datensatz;
			preview.DatenbankAnmeldung = true;
			preview.KomplettesDataSet = true;
			preview.Laden(FormularModul.ModulNummer.WaWiBelegeModul, FormularModul.Formularmasken.Maske.LesezeichenBelegArtikelPositionDruckvorlage, FormularModul.Formularmasken.SubMaske.PlatzhalterVertrag, 0, null, -1, 0, false, true, error);
			return preview;
		}
	}
}
