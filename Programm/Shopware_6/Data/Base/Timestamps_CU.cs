using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Base
{
	#region Class Timestamps_CU
	/// <summary>
	/// Basisklasse für Objekte mit Erstellungs- und Aktualisierungszeitpunkt.
	/// </summary>
	public abstract class Timestamps_CU : BaseObject, ITimestamps_CU
	{
		#region statische Felder

		public const string C_CreatedAt = "createdAt";

		/// <summary>
		/// Upper date limit used as an open-ended end date.
		/// </summary>
		public const string C_MaxDate = "2999-12-31";

		public const string C_UpdatedAt = "updatedAt";


		#endregion statische Felder

		#region private Felder

		DateTime? akualisiertLocal;
		DateTime erstelltLocal;
		#endregion private Felder

		#region Konstruktoren

		protected Timestamps_CU()
		{
		}

		#endregion Konstruktoren

		#region Public Properties

		/// <summary>
		/// Das Datum und die Zeit des Datensatzes in der lokalen Zeitspanne, wenn der Datensatz aktualisiert wurde.
		/// </summary>
		[JsonProperty("updatedAt", Order = -100002)]
		public DateTime? AkualisiertLocal
		{
			get => akualisiertLocal;
			set 
			{
				if (value != null)
				{
					var dt = value.Value;
					// UTC values are stored as local time; Local and Unspecified values are kept
					// as given, so Unspecified is treated as local.
					akualisiertLocal = dt.Kind == DateTimeKind.Utc ? dt.ToLocalTime() : dt;
				}
				else
				{
					akualisiertLocal = null;
				}
			}
		}

		/// <summary>
		/// Das Datum und die Zeit des Datensatzes in der globalen Zeitspanne, wenn der Datensatz aktuallisiert wurde.
		/// </summary>
		[JsonIgnore] public DateTime? AkualisiertUtc => AkualisiertLocal?.ToUniversalTime();

		/// <summary>
		/// Das Datum und die Zeit des Datensatzes in der lokalen Zeitspanne, wenn der Datensatz erstellt wurde.
		/// </summary>
		[JsonProperty("createdAt", Order = -100003)]
		public DateTime ErstelltLocal
		{
			get => erstelltLocal;
			// Same conversion as for the update time; the default value stays unchanged.
			set => erstelltLocal = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
		}

		/// <summary>
		/// Das Datum und die Zeit des Datensatzes in der globalen Zeitspanne, wenn der Datensatz erstellt wurde.
		/// </summary>
		[JsonIgnore] public DateTime ErstelltUtc => ErstelltLocal.ToUniversalTime();

		/// <summary>
		/// Der Timestamp des Datensatzes in der lokalen Zeitspanne (entweder ist AkualisiertLocal oder ErstelltLocal anzusetzen.
		/// </summary>
		[JsonIgnore] public DateTime TimestampLocal => AkualisiertLocal ?? ErstelltLocal;

		/// <summary>
		/// Der Timestamp des Datensatzes in der globalen Zeitspanne (entweder ist AkualisiertLocal oder ErstelltLocal anzusetzen.
		/// </summary>
		[JsonIgnore] public DateTime TimestampUtc => TimestampLocal.ToUniversalTime();

		#endregion Public Properties

		#region Abstrakte Methoden

		#endregion Abstrakte Methoden

		#region Methoden

		#endregion Methoden

		#region Public Methoden

		/// <summary>
		/// Ruft die Datum-Informationen dieses Wertes ab (im Shopware-Server hinterlegte Zeitpunkte.
		/// </summary>
		/// <param name="Value"></param>
		public void UpdateTimestamps(ITimestamps_CU Value)
		{
			// Writes the backing fields directly, so no Kind conversion is applied to the copied
			// values.
			erstelltLocal = Value.ErstelltLocal;
			akualisiertLocal = Value.AkualisiertLocal;
		}

		#endregion Public Methoden

		#region Polymorphe Eigenschaften

		/// <summary>
		/// Empty by default; derived types provide their own alias.
		/// </summary>
		[JsonProperty("apiAlias")]
		[NotExportable]
		public override string ApiAlias => "";

		#endregion Polymorphe Eigenschaften
	}
	#endregion Class Timestamps_CU
}
