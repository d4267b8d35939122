/*
 * Maps a Shopware payment method (active flag, name, availability rule id) from JSON and marks it
 * for caching, with the cache lifetime taken from the plural collection class. Deleting and both
 * save paths do nothing and report false.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
	#region Class ShopwareZahlungsart
	/// <summary>
	/// Repräsentiert ein Zahlungsart-Objekt in Shopware.
	/// </summary>
	public class ShopwareZahlungsart : Timestamps_CU, ICacher, IObjectLoaderSupport
	{
		#region Konstruktoren
		public ShopwareZahlungsart() { }
		#endregion Konstruktoren

		#region statische Felder

		[JsonIgnore] public const string className = nameof(ShopwareZahlungsart);
		/// <summary>
		/// Also serves as UrlTerm.
		/// </summary>
		public const string StaticApiAlias = "payment-method";
		public const string StaticKeyAlias = "payment_method";
		#endregion statische Felder

		#region Public Properties

		/// <summary>
		/// Any mode other than None makes Cacher.getAllItems clear the whole cache and refill it
		/// from each loaded list.
		/// </summary>
		public override CacheMode Cache => CacheMode.Permanent;
		/// <summary>
		/// Replace_Stub2Instance passes this to GetCachedValue_or_Reload as the number of seconds a
		/// cached entry counts as current.
		/// </summary>
		[JsonIgnore] public int CacheRefresh => ShopwareZahlungsarten.CacheRefresh;
		public string UrlTerm => StaticApiAlias;


		/// <summary>
		/// Legt fest, ob die Zahlungsart aktiv ist.
		/// </summary>
		[JsonProperty("active")]
		public bool Aktiv;

		/// <summary>
		/// Der Name der Zahlungsart.
		/// </summary>
		[JsonProperty("name")]
		public string Name = "";

		/// <summary>
		/// Die ID der Verfügbarkeitsregel.
		/// </summary>
		[JsonProperty("availabilityRuleId")]
		public object VerfügbareRegelId;





		#endregion Public Properties

		#region Public Methoden


		public override bool Löschen()
		{
			return false;
		}

		#endregion Public Methoden



		#region Protected Methoden




		protected override bool Speichern_Modifizieren()
		{
			return false;
		}

		protected override bool Speichern_Neu()
		{
			return false;
		}


		#endregion Protected Methoden

		#region Polymorphe Methoden


		public override string ToString()
		{
			return Name;
		}

		#endregion Polymorphe Methoden

	}
	#endregion Class ShopwareZahlungsart
}
