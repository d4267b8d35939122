/*
 * Maps the bestellungartikelobjekt table onto twenty TableColumn fields, with
 * BestellungArtikelObjektID as the auto-incremented primary key. The constructor first passes the
 * fixed table name and the caller's alias to Table. It then creates every column bound to this
 * instance, so each instance owns its own column objects.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BestellungartikelobjektTable : Table
	{
		/// <summary>
		/// All fields are readonly, so they can be set only in the constructor and stay fixed for
		/// the life of the instance.
		/// </summary>
		public readonly TableColumn BestellungArtikelObjektID;
		public readonly TableColumn BestellungArtikelPositionenID;
		public readonly TableColumn VariantenID;
		public readonly TableColumn LieferantID;
		public readonly TableColumn HerstellerID;
		public readonly TableColumn aSerial;
		public readonly TableColumn aCharge;
		public readonly TableColumn aZeichnungsnummer;
		public readonly TableColumn aVersion;
		public readonly TableColumn aBezeichnung;
		public readonly TableColumn aBemerkungen;
		public readonly TableColumn dateHerstellung;
		public readonly TableColumn dateVerfall;
		public readonly TableColumn dateEinkauf;
		public readonly TableColumn fpEKP;
		public readonly TableColumn fpMenge;
		public readonly TableColumn LagerplatzID;
		public readonly TableColumn EKFaktorID;
		public readonly TableColumn EtikettenProCharge;
		public readonly TableColumn bRetoureObjekt;

		public BestellungartikelobjektTable(String alias) : base("bestellungartikelobjekt", alias)
		{
			// The key column must exist before PrimaryKey and AutoIncrement are set. Otherwise
			// Table would receive a null reference for its key.
			BestellungArtikelObjektID = new TableColumn(this, "BestellungArtikelObjektID");
			this.PrimaryKey = BestellungArtikelObjektID;
			this.AutoIncrement = true;
			// The ID columns from here on get no key or auto-increment setting in this class; each
			// one is a plain TableColumn holding only its name.
			BestellungArtikelPositionenID = new TableColumn(this, "BestellungArtikelPositionenID");
			VariantenID = new TableColumn(this, "VariantenID");
			LieferantID = new TableColumn(this, "LieferantID");
			HerstellerID = new TableColumn(this, "HerstellerID");
			aSerial = new TableColumn(this, "aSerial");
			aCharge = new TableColumn(this, "aCharge");
			aZeichnungsnummer = new TableColumn(this, "aZeichnungsnummer");
			aVersion = new TableColumn(this, "aVersion");
			aBezeichnung = new TableColumn(this, "aBezeichnung");
			aBemerkungen = new TableColumn(this, "aBemerkungen");
			dateHerstellung = new TableColumn(this, "dateHerstellung");
			dateVerfall = new TableColumn(this, "dateVerfall");
			dateEinkauf = new TableColumn(this, "dateEinkauf");
			fpEKP = new TableColumn(this, "fpEKP");
			fpMenge = new TableColumn(this, "fpMenge");
			LagerplatzID = new TableColumn(this, "LagerplatzID");
			EKFaktorID = new TableColumn(this, "EKFaktorID");
			EtikettenProCharge = new TableColumn(this, "EtikettenProCharge");
			// This is the last column created, and it is only a TableColumn bound to this
			// instance. The class applies no default, type or other setting to it or to the
			// preceding columns.
			bRetoureObjekt = new TableColumn(this, "bRetoureObjekt");
		}
	}
}
