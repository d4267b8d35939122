/*
 * Stores a text position that carries a position number in the order text-position table. Save
 * inserts a new row and keeps the returned ID, or updates the existing row by that ID, and flags
 * the document as changed.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Base
{
	public class GAEBTextPosition : BestellungTextPosition
	{
		public GAEBTextPosition(IBeleg Beleg) : base(Beleg) { }

		public string Positionsnummer
		{
			// A null number reads back as an empty string, so Save writes an empty position number
			// rather than null.
			get { return positionsnummer ?? ""; }
			set { positionsnummer = value; }
		}

		public void Save()
		{
			this.beleg.SetModified();
			string text = this.Rtf == null ? "" : this.Rtf;
			bool isLinie = formatPositionsTyp == FormatPositionsTyp.Linie;

			DatabaseLibrary.Parameter[] parameter = new Parameter[11];
			parameter[0] = new Parameter("QuellBelegID", DbConnection.NullsafeInt(quellBelegID));
			parameter[1] = new Parameter("BestellungID", beleg.ID);
			parameter[2] = new Parameter("aText", text);
			parameter[3] = new Parameter("BelegPosition", belegPosition);
			parameter[4] = new Parameter("xDruckansicht", artikelDruckAnsicht);
			parameter[5] = new Parameter("aBezeichnung", bezeichnung);
			parameter[6] = new Parameter("eFormatPositionsTyp", formatPositionsTyp);
			// The line subtype is stored only for line-type positions; every other type writes
			// null.
			parameter[7] = new Parameter("eFormatLiniePositionsTyp", isLinie ? formatLiniePositionsTyp : null);
			parameter[8] = new Parameter("TextBausteinID", DbConnection.NullsafeInt(textBausteinID));
			parameter[9] = new Parameter("eVertragsstatus", vertragsStatus);
			parameter[10] = new Parameter("aPositionsnummer", Positionsnummer);

			if (isnew)
			{
				// Once the ID is kept and the new flag is cleared, the next Save updates this row
				// instead of inserting another.
				this.id = this.dbConn.InsertValues_ID("BestellungTextPositionen", parameter);
				this.isnew = false;
				this.beleg.SetModifiedExt();
			}
			else
			{
				// SetModifiedExt runs only when the update changed at least one row.
				if (this.dbConn.UpdateValues("bestellungtextpositionen", "BestellungTextPositionenID=" + this.ID.ToString(), parameter) > 0) this.beleg.SetModifiedExt();
			}
		}
	}
}
