using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Linq;

namespace Shopware_6.Data.Base
{
	/// <summary>
	/// Basis-Informationen, die im Verlauf des Tages abgerufen werden. 
	/// Sinnvoll ist es, diese einmal am Programmanfang zu laden und im Verlauf gelegentlich zu erneuern.
	/// </summary>
	public class Basics
	{
		#region Statische Größen

		/// <summary>
		/// Liste aller definierten Kategorien.
		/// </summary>
		public static ShopwareKategorie[] Categories { get; set; }

		/// <summary>
		/// Liste aller hinterlegten Länder.
		/// </summary>
		public static ShopwareLand[] Counties { get; set; }

		/// <summary>
		/// Liste aller definierten Bundesländer.
		/// </summary>
		public static ShopwareBundesland[] CountieStates { get; set; }

		/// <summary>
		/// Liste aller definierten Währungen.
		/// </summary>
		public static ShopwareWährung[] Currencies { get; set; }

		/// <summary>
		/// Das deutsche Sprachmerkmal. Kann null liefern!
		/// </summary>
		public static ShopwareSprache Deutsch { get; set; } = null;

		/// <summary>
		/// Das englische Sprachmerkmal. Kann null liefern!
		/// </summary>
		public static ShopwareSprache Englisch { get; set; } = null;

		/// <summary>
		/// Der Euro im Shopware-System.
		/// </summary>
		public static Guid EuroId { get; set; }

		/// <summary>
		/// Liste aller hinterlegten Sprachen.
		/// </summary>
		public static ShopwareSprache[] Languages { get; set; }

		/// <summary>
		/// Liste aller artbezogenen Root-Ordner.
		/// </summary>
		public static ShopwareMediumOrdner[] MediaFolders { get; set; }

		/// <summary>
		/// Liste aller artbezogenen Root-Ordner von Standardbildern.
		/// </summary>
		public static ShopwareMediumStdOrdner[] MediaStdFolders { get; set; }

		/// <summary>
		/// Liste der definierten Nummernkreise.
		/// </summary>
		public static ShopwareNummernkreis[] NumberRanges { get; set; }

		/// <summary>
		/// Liste der definierten Produkteinheiten.
		/// </summary>
		public static ShopwareProdukteinheit[] Units { get; set; }

		/// <summary>
		/// Alle definierten Regeln im System.
		/// </summary>
		public static ShopwareRegel[] Rules { get; set; }

		/// <summary>
		/// Alle definierten Verkaufskanäle im System.
		/// </summary>
		public static ShopwareVerkaufskanal[] SaleChannels { get; set; }

		/// <summary>
		/// Die aktuelle Shopware-Version.
		/// </summary>
		public static string ShopwareVersion { get; set; }

		/// <summary>
		/// Alle definierten Anreden.
		/// </summary>
		public static ShopwareAnrede[] Salutations { get; set; }

		/// <summary>
		/// Liste der Systemkonfigurationen. (erfordert die Bearbeitung von Configs)
		/// </summary>
		public static ShopwareSystem_Config[] SystemConfig { get; set; }

		/// <summary>
		/// Alle Steuerinformationen.
		/// </summary>
		public static ShopwareSteuer[] Taxes { get; set; }

		/// <summary>
		/// Alle definierten State-Maschinen.
		/// </summary>
		public static ShopwareStateMachineObj[] StateMchn { get; set; }

		/// <summary>
		/// Alle definierten State-Maschinen-States.
		/// </summary>
		public static ShopwareStateMachineStateObj[] StateMchnState { get; set; }

		/// <summary>
		/// Alle definierten Zahlungsarten.
		/// </summary>
		public static ShopwareZahlungsart[] PaymentMethode { get; set; }

		/// <summary>
		/// Die standardmäßige eBay-Preisregel.
		/// </summary>
		public static ShopwareRegel EbayPreisregel { get; set; }

		/// <summary>
		/// Die ebenfalls standardmäßige Preisregel.
		/// </summary>
		public static ShopwareRegel StandardPreisregel { get; set; }

		#endregion Statische Größen

		#region Statische Methoden

		/// <summary>
		/// Alle Basiswerte initial.
		/// </summary>
		public static void Init()
		{
			(_, var H_Obj) = HttpHelper2<string>.AllObjects("_info/version", null);
			// If the version response is missing, is not an object or has no "version" value,
			// "???" is used so Init still goes on.
			try
			{
				ShopwareVersion = ((JValue)(H_Obj as JObject).GetValue("version")).Value.ToString();
			}
			catch
			{
				ShopwareVersion = "???";
			}

			Languages = ShopwareSprachen.AlleEx();

			// German needs the exact tag "de-DE"; when found, it also becomes the default request
			// language.
			Deutsch = Languages.FirstOrDefault(x => x.LoCaLe?.IetfLanguageTag == "de-DE");
			if (Deutsch != null)
			{
				HttpHelper.SwLanguageId_GER = Deutsch.Id.ToHexString();
				HttpHelper.SwLanguageIdx = HttpHelper.SwLanguageId_GER;
			}


			// ??= keeps an English language set before Init; otherwise the first tag starting with
			// "en-" wins.
			Englisch ??= Languages.FirstOrDefault(x => x.LoCaLe?.IetfLanguageTag.StartsWith("en-") ?? false);

			if (Englisch != null)
			{
				HttpHelper.SwLanguageId_ENG = Englisch.Id.ToHexString();
				// English becomes the default request language only if none was set, so German
				// takes precedence.
				HttpHelper.SwLanguageIdx ??= HttpHelper.SwLanguageId_ENG;
			}

			// Rules must be loaded before RegelnLaden, which searches and extends this array.
			Rules = ShopwareRegeln.Alle();
			Taxes = ShopwareSteuern.Alle();
			Counties = ShopwareLänder.Alle();
			Salutations = ShopwareAnreden.Alle();

			MediaFolders = ShopwareMedienOrdner.Alle();

			MediaStdFolders = ShopwareMedienStdOrdner.Alle();

			NumberRanges = ShopwareNummernkreise.Alle();

			SaleChannels = ShopwareVerkaufskanäle.Alle();

			SystemConfig = ShopwareSystem_Config_Prlr.Alle();

			CountieStates = ShopwareBundesländer.Alle();

			Units = ShopwareProdukteinheiten.Alle();

			Categories = ShopwareKategorien.Alle();

			Currencies = ShopwareWährungen.Alle();

			StateMchn = ShopwareStateMachineObjs.Alle();

			StateMchnState = ShopwareStateMachineStateObjs.Alle();

			PaymentMethode = ShopwareZahlungsarten.Alle();

			// Runs after all lists are loaded; it may create rules in the shop and throws if that
			// fails, which ends Init.
			RegelnLaden();

			// The name is compared without regard to case and only the first match is used;
			// without a match EuroId keeps its previous value.
			foreach (var currency in Currencies.Where(currency => (currency.Name.ToLower() == "euro")))
			{
				EuroId = currency.Id;

				Console.WriteLine("Standard-Währung: " + currency.Name);
				break;
			}

			// Groups each state under its state machine; a state whose machine is not in StateMchn
			// is skipped. A machine's list is created on its first state.
			foreach (var sms in StateMchnState)
			{
				if (StateMchn.FirstOrDefault(x => x.Id == sms.StateMachineId) is var cp && cp != null)
				{
					if (!ShopwareStateMachineObjs.TheStateMachineStateList.TryGetValue(cp, out var sml))
					{
						sml = [];

						ShopwareStateMachineObjs.TheStateMachineStateList.Add(cp, sml);
					}

					sml.Add(sms);
				}
			}
		}

		private static void RegelnLaden()
		{
			// The rule is found only by exact name and if valid; an invalid rule with the same
			// name leads to a new one being created.
			StandardPreisregel = Rules.FirstOrDefault(x => x.Gültig && (x.Name == "Alle Kunden der Standard-Kundengruppe"));

			if (StandardPreisregel == null)
			{
				StandardPreisregel = ShopwareRegel.Neu("Alle Kunden der Standard-Kundengruppe", "", 1, true);
				if (StandardPreisregel != null)
				{
					_ = StandardPreisregel.Id;
				}
				else
				{
					throw new Exception("Die Standardpreisregel konnte nicht angelegt werden.");
				}

				// Appended so that later lookups in Rules see the new rule without reloading from
				// the shop.
				Rules = [.. Rules.Append(StandardPreisregel)];
			}

			EbayPreisregel = Rules.FirstOrDefault(x => x.Gültig && (x.Name == "eBay-Preisliste"));

			if (EbayPreisregel == null)
			{
				EbayPreisregel = ShopwareRegel.Neu("eBay-Preisliste", "", 1, true);
				if (EbayPreisregel != null)
				{
					_ = EbayPreisregel.Id;
				}
				else
				{
					throw new Exception("Die eBay-Preisregel konnte nicht angelegt werden.");
				}

				// Same as for the standard rule: the new eBay rule becomes part of Rules at once.
				Rules = [.. Rules.Append(EbayPreisregel)];
			}
		}

		#endregion Statische Methoden
	}
}
