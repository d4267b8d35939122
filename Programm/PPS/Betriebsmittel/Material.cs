using System;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;

namespace PPS.Betriebsmittel;
#pragma warning disable

/// <summary>
/// 
/// Diese Klasse soll alle relevanten Artikeldaten aus der Wawi bereitstellen
/// 
/// </summary>
public class Material : AbstractDetaildatensatz, IMaterialInterface, DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow, ITechnologiePositionInterface
{
	/// <summary>
	/// Material is read-only over the warehouse article: Save, Delete, Discard, SetModified, IsNew
	/// and Modified all throw InvalidOperationException.
	/// </summary>
	private WindowsControlLibrary.Benutzerverwaltung.User user;
	private DatabaseLibrary.DbConnection dbConn;
	private WaWi.Artikel.Artikelstamm.Variante wawiArtikel;
	private int variantenID;
	private Einheit einheitPPS;

	#region std
	/// <summary>
	/// Konstruktor
	/// </summary>
	public Material(int VariantenID)
	{
		user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		dbConn = user.Datenbankverbindung;
		this.variantenID = VariantenID;
		Load();
	}
	/// <summary>
	/// Konstruktor
	/// </summary>
	public Material(string MaterialNummer)
	{
		user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		dbConn = user.Datenbankverbindung;
		// The article number is passed as a parameter, so a number containing a quote or a
		// backslash still matches literally; a null number is looked up as an empty one.
		using (DatabaseLibrary.IDataReaderEx reader = dbConn.getResultReaderEx("SELECT v.aArtikelNummer,v.VariantenID FROM Varianten v WHERE v.aArtikelNummer = @nummer", new DatabaseLibrary.Parameter("nummer", MaterialNummer ?? "")))
		{
			// An unknown article number throws ZephirRecordNotFoundException, so this constructor
			// never yields a Material without a variant ID.
			if (!reader.Read())
			{
				throw new DatabaseLibrary.ZephirRecordNotFoundException(Sprachtools.Translate("Das Betriebsmittel wurde nicht gefunden!"));
			}
			this.variantenID = reader.GetInt32("VariantenID");
		}

		Load();
	}

	/// <summary>
	/// Konstruktor
	/// </summary>
	public Material(WaWi.Artikel.Artikelstamm.Variante Artikel)
	{
		user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		dbConn = user.Datenbankverbindung;
		// Unlike the ID constructors, this one does not call Load, so cost centre, cost unit and
		// PPS unit stay unset until WaWiArtikeldatenLaden is called.
		WaWiArtikel = Artikel;
	}
	#endregion

	#region props
	/// <summary>
	/// Produktionseinheit
	/// </summary>
	public Einheit EinheitPPS
	{
		get =>
				this.einheitPPS ??= WaWiArtikel?.BasisArtikel.PPSEinheit;
		set => einheitPPS = value;
	}

	/// <summary>
	/// Standard-Lieferant
	/// </summary>
	public WaWi.Geschäftspartner.Lieferant StandardLieferant
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.BasisArtikel.Lieferant : null;
		}
	}

	/// <summary>
	/// Letztes EKPDatum
	/// </summary>
	public DatabaseLibrary.ZephirDate EKPDatum
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.DateLetzterEKP : null;
		}
	}

	/// <summary>
	/// Datum: gültig bis
	/// </summary>
	public override DatabaseLibrary.ZephirDate GültigBis
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.GültigBis : null;
		}
	}

	/// <summary>
	/// Datum: gültig von
	/// </summary>
	public override DatabaseLibrary.ZephirDate GültigVon
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.GültigAb : null;
		}
	}

	/// <summary>
	/// EKP
	/// </summary>
	public decimal EKP
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.EKP : 0;
		}
	}

	/// <summary>
	/// WaWi-Artikel
	/// </summary>
	public WaWi.Artikel.Artikelstamm.Variante WaWiArtikel
	{
		get
		{
			// The variant is loaded lazily from variantenID and cached; with ID 0 and no variant
			// assigned, every article-based property falls back to null, 0 or an empty string.
			if (wawiArtikel != null)
			{
				return wawiArtikel;
			}
			else if (variantenID != 0)
			{
				wawiArtikel = WaWi.Artikel.Artikelstamm.Variante.Load(variantenID);
				return wawiArtikel;
			}
			return null;
		}
		set
		{
			wawiArtikel = value;
		}
	}

	/// <summary>
	/// Die VariantenID muss von den Ableitungen genutzt werden, wenn es für den Artikel keinen WaWiArtikel gibt!
	/// </summary>
	protected int VariantenID
	{
		get
		{
			// When only a variant object was given, its ID is copied into variantenID on first
			// read, so later reads no longer depend on the variant.
			if (variantenID == 0)
			{
				if (wawiArtikel != null)
				{
					return variantenID = wawiArtikel.ID;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return variantenID;
			}
		}
		set
		{
			variantenID = value;
		}
	}
	#endregion

	#region IDatensatz Members

	#region prop
	/// <summary>
	/// ID
	/// </summary>
	public int ID => VariantenID;

	/// <summary>
	/// IsNew
	/// </summary>
	public bool IsNew => throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));

	/// <summary>
	/// Modified
	/// </summary>
	public bool Modified => throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));

	public override string Bezeichnung
	{
		get
		{
			// Reading comes from the warehouse article, but writing goes to the base class, so a
			// set value is not returned by this getter.
			return WaWiArtikel != null ? WaWiArtikel.Bezeichnung : "";
		}
		set
		{
			base.Bezeichnung = value;
		}
	}

	public override string Nummer
	{
		get
		{
			return WaWiArtikel != null ? WaWiArtikel.Artikelnummer : "";
		}
	}
	#endregion

	#region Methoden
	protected void WaWiArtikeldatenLaden()
	{
		if (WaWiArtikel != null)
		{
			decimal lBestand = 0, lBestellt = 0, lVerfuegt = 0;
			// Stock, ordered and allocated quantities are summed over all storage locations, e.g.
			// stocks 5 and 7 give 12; the per-location min, max and norm values are read but not
			// added up.
			foreach (WaWi.Artikel.Lagerverwaltung.LagerVariante lagerVariante in WaWiArtikel.LagerVarianten)
			{
				decimal lagerBestand = lagerVariante.Bestand,
						lagerBestellt = lagerVariante.Bestellt,
						lagerVerfuegt = lagerVariante.Verfügt,
						lagerMin = lagerVariante.Min,
						lagerMax = lagerVariante.Max,
						LagerNorm = lagerVariante.Norm;

				lBestand += lagerBestand;
				lVerfuegt += lagerVerfuegt;
				lBestellt += lagerBestellt;
			}

			// This checks the cached field, not the property; both are set here because
			// WaWiArtikel was just read non-null above.
			if (wawiArtikel.BasisArtikel != null)
			{
				KST = WaWiArtikel.BasisArtikel.Kostenstelle;
				KTR = WaWiArtikel.BasisArtikel.Kostenträger;
				// The purchase price is only copied when a cost object already exists; none is
				// created here.
				if (Kostenobjekt != null)
				{
					Kostenobjekt.EKP = WaWiArtikel.EKP;
				}
				EinheitPPS = WaWiArtikel.BasisArtikel.PPSEinheit;
			}
		}
	}
	#endregion

	/// <summary>
	/// Löscht den Datensatz aus der Datenbank
	/// </summary>
	public void Delete()
	{
		throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));
	}

	private void Load()
	{
		WaWiArtikeldatenLaden();
	}

	/// <summary>
	/// Verwirft alle Änderungen des Datensatzes bzw. eliminiert einen neuen Datensatz
	/// </summary>
	public void Discard()
	{
		throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));
	}

	/// <summary>
	/// Speichert die Änderungen des Datensatzes
	/// </summary>
	public void Save()
	{
		throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));
	}

	/// <summary>
	/// Setzt den Datensatz als modifiziert
	/// </summary>
	public void SetModified()
	{
		throw new InvalidOperationException(Sprachtools.Translate("Wird nicht vom Material unterstützt!"));
	}

	#endregion
}
#pragma warning restore
