/*
 * Holds one follow-up article rule attached to a parent article: which variant to add, in what
 * quantity, at what price and under which conditions. A rule is built empty, copied from another
 * rule, or read from a folgeartikel row. Save inserts it when new and otherwise updates it by id.
 * The follow-up variant is kept both as an id and as a lazily loaded object.
 */
using System;
using System.Data;
using FiBuBasis = FiBuModul.Base;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Globalization;

using WaWi.Belege.Base;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
public class Folgeartikel: FolgeverarbeitungsObjekt
{
	private Variante folgeArtikel;
	private FolgeartikelAnwendung fbaa;
	private FiBuBasis.WaWiBereich gültigkeitsBereich = FiBuBasis.WaWiBereich.EinkaufUndVerkauf;
	private bool kbs;
	private bool lbs;
	private bool listenpreis = true;
	private bool mengeFixiert;
	private bool skontierbar;
	private decimal einzelpreis;
	private decimal menge = 1;
	private decimal oberSchwellenwert;
	private decimal unterschwellenwert;
	private int folgeArtikelID;

	/// <summary>
	/// The copy reads through the public properties. When Listenpreis is set and the follow-up
	/// variant can be loaded, the copied einzelpreis therefore becomes that variant's first list
	/// price rather than the source's stored field.
	/// </summary>
	public Folgeartikel( Folgeartikel FA )
	: base( FA )
	{
		this.folgeArtikel 	= FA.FolgeArtikel;
		this.fbaa 			= FA.FolgeartikelAnwendung;
		this.gültigkeitsBereich = FA.GültigkeitsBereich;
		this.kbs 			= FA.KBS;
		this.lbs 			= FA.LBS;
		this.listenpreis 	= FA.Listenpreis;
		this.mengeFixiert 	= FA.MengeFixiert;
		this.skontierbar 	= FA.Skontierbar;
		this.einzelpreis 	= FA.Einzelpreis;
		this.menge 			= FA.Menge;
		this.oberSchwellenwert = FA.OberSchwellenwert;
		this.unterschwellenwert = FA.UnterSchwellenwert;
		this.folgeArtikelID = FA.FolgeArtikel.GetNullSafeID();
	}

	public Folgeartikel( Variante Artikel )
	: base( Artikel, FolgeverarbeitungsTyp.FolgeArtikel )
	{
	}

	public Folgeartikel( Variante Artikel, IDataReaderEx RD )
	: base( Artikel, FolgeverarbeitungsTyp.FolgeArtikel, RD.GetInt32("FolgeArtikel") )
	{
		// eVorschlagen packs three values: the low two bits hold the application mode, 4 sets KBS
		// and 8 sets LBS. Example: 13 = 8 + 4 + 1 gives mode 1 with both KBS and LBS true.
		int bits = RD.GetInt32("eVorschlagen");
		this.listenpreis = RD.GetBoolean("bListenpreis");
		this.skontierbar = RD.GetBoolean("bSkontierbar");
		this.mengeFixiert = RD.GetBoolean("bMengeFixiert");
		this.gültigkeitsBereich = FiBuBasis.WaWiBereich.GetByID( RD.GetInt32("eWaWiBereich" ) );
		try
		{
			this.fbaa = (FolgeartikelAnwendung)(bits % 4);
		}
		catch { ;}
		this.kbs = (bits & 4) == 4;
		this.lbs = (bits & 8) == 8;
		// Thresholds are read as decimals and stored without sign, so a stored -5 loads as 5.
		this.oberSchwellenwert = Math.Abs( RD.GetDecimal("fpSchwelleBis") );
		this.unterschwellenwert = Math.Abs( RD.GetDecimal("fpSchwelle") );
		this.menge = RD.GetDecimal("fpMenge");
		this.einzelpreis = RD.GetDecimal("fpEinzelpreis");
		this.folgeArtikelID = RD.GetInt32("FolgeArtikelID");
	}

	public Variante FolgeArtikel
	{
		get
		{
			// The variant is fetched only when a valid id is known and no object is cached yet;
			// later reads reuse the cached object.
			if (this.folgeArtikelID.IsValidID() && this.folgeArtikel == null)
			{
				this.folgeArtikel = Variante.Load(this.folgeArtikelID);
			}
			return this.folgeArtikel;
		}
		set
		{
			this.folgeArtikel = value;
			this.folgeArtikelID = value.GetNullSafeID();
		}
	}

	public FolgeartikelAnwendung FolgeartikelAnwendung
	{
		get
		{
			return this.fbaa;
		}
		set
		{
			this.fbaa = value;
		}
	}

	public FiBuBasis.WaWiBereich GültigkeitsBereich
	{
		get
		{
			return this.gültigkeitsBereich;
		}
		set
		{
			this.gültigkeitsBereich = value;
		}
	}

	public bool KBS
	{
		get
		{
			return this.kbs;
		}
		set
		{
			this.kbs = value;
		}
	}

	public bool LBS
	{
		get
		{
			return this.lbs;
		}
		set
		{
			this.lbs = value;
		}
	}

	public bool Listenpreis
	{
		get
		{
			return this.listenpreis;
		}
		set
		{
			this.listenpreis = value;
		}
	}

	public bool MengeFixiert
	{
		get
		{
			return this.mengeFixiert;
		}
		set
		{
			this.mengeFixiert = value;
		}
	}

	public bool Skontierbar
	{
		get
		{
			return this.skontierbar;
		}
		set
		{
			this.skontierbar = value;
		}
	}

	public decimal Einzelpreis
	{
		get
		{
			// With Listenpreis set, the price comes from the follow-up variant's first price-list
			// entry and the stored einzelpreis is ignored. The stored value applies only when
			// Listenpreis is off or no variant is available.
			if (this.Listenpreis
			 	&& this.FolgeArtikel != null)
			{
				return this.FolgeArtikel.PreisListe[0];
			}
			return this.einzelpreis;
		}
		set
		{
			this.einzelpreis = value;
		}
	}

	public decimal Menge
	{
		get
		{
			return this.menge;
		}
		set
		{
			this.menge = value;
		}
	}

	public decimal OberSchwellenwert
	{
		get
		{
			return this.oberSchwellenwert;
		}
		set
		{
			this.oberSchwellenwert = Math.Abs(value);
		}
	}

	public decimal UnterSchwellenwert
	{
		get
		{
			return this.unterschwellenwert;
		}
		set
		{
			this.unterschwellenwert = Math.Abs(value);
		}
	}

	public override String Beschreibung
	{
		get
		{
			// Example: Menge 2 and a variant with Bezeichnung X give "2 mal X", with " mal "
			// passed through the translation lookup.
			return this.Menge.ToString() + " mal ".Translate() + this.FolgeArtikel.Bezeichnung;
		}
	}

	public override void Delete()
	{
		DbConnection.Current.DeleteRow("folgeartikel", "FolgeArtikel=" + this.id);
	}

	public override void Save()
	{
		// The row's ArtikelID comes from the parent article, so a rule without one cannot be
		// saved.
		if (this.ElterArtikel == null)
		{
			throw new ZephirIllegalOperationException();
		}

		// eVorschlagen is re-encoded as mode + 4 for KBS + 8 for LBS, which matches the decoding
		// in the reader constructor as long as the mode stays within 0 to 3. Einzelpreis goes
		// through its property, so with Listenpreis set the current list price is what gets
		// stored.
		Parameter[] pl = { new Parameter("eTyp", FolgeverarbeitungsTyp.FolgeArtikel.ID),
						   new Parameter("bListenpreis", this.Listenpreis),
						   new Parameter("bSkontierbar", this.Skontierbar),
						   new Parameter("bMengeFixiert", this.MengeFixiert),
						   new Parameter("fpEinzelpreis", this.Einzelpreis),
						   new Parameter("eWaWiBereich", this.GültigkeitsBereich),
						   new Parameter("eVorschlagen", (short)this.fbaa
														 +(short)(this.kbs?4:0)
														 +(short)(this.lbs?8:0) ),
						   new Parameter("fpMenge", this.Menge),
						   new Parameter("FolgeArtikelID", this.FolgeArtikel),
						   new Parameter("ArtikelID", this.ElterArtikel),
						   new Parameter("fpSchwelleBis", Math.Abs(this.oberSchwellenwert) ),
						   new Parameter("fpSchwelle", Math.Abs(this.unterschwellenwert) ) };
		// For a new rule, the insert returns the new key and it is stored in id, so later Save and
		// Delete calls address the same row.
		if (this.IsNew)
		{
			this.id = DbConnection.Current.InsertValues_ID("folgeartikel", pl);
		}
		else
		{
			DbConnection.Current.UpdateValues("folgeartikel", "FolgeArtikel=" + this.id, pl);
		}
	}

}
}
