/*
 * Describes a time-data query: Mandant and user GUIDs, an optional start and end date, a record
 * type and a LfdNr range, written as a version-2 block. Dates travel as DateTime ticks, with 0
 * standing for an absent date.
 */
using System;
using Basis = Daten.Basis;
using RALVENOR = Daten.Basis.RALVENOR;

namespace Daten.Basis.RALVENOR {
	/// <summary>
	/// Protkoll zur Auswahl der Zeitdaten
	/// </summary>
	public class Protocol_RQ01 : IPC.Protocol_Base 
	{
		#region Konstanten
		public static readonly byte DataVersion = 2;
		#endregion
		#region Eigenschaftsdeklarationen

		/// <summary>
		/// The defaults of -1 and int.MaxValue leave the LfdNr range open at both ends until a
		/// caller narrows it.
		/// </summary>
		public int LfdNrMin { get; set; } = -1;
		public int LfdNrMax { get; set; } = int.MaxValue;
		#endregion
		#region Konstruktoren

		public Protocol_RQ01()
		{ }
		#endregion
		#region Eigenschaftsdeklarationen statisch

		public static string NameStc
			=> "RQ01";

		#endregion
		#region Eigenschaftsdeklarationen

		public override string ProtocolName => NameStc;
		public DateTime? StartTermin { get; set; }
		public DateTime? EndTermin { get; set; } 
		public Guid MandGUID { get; set; }
		public Guid UserGUID { get; set; }
		public ZeitRecordTyp Typ { get;set; }
		#endregion
		protected override bool SubDeserialize(System.IO.BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();

				// Only version 2 or later carries fields; an older block still returns true and
				// leaves every property at its current value.
				if (dataVersion >= 2)
				{
					MandGUID = new Guid(br.ReadBytes(16));
					UserGUID = new Guid(br.ReadBytes(16));

					var t1 = br.ReadInt64();
					var t2 = br.ReadInt64();

					// Ticks rebuild a DateTime of unspecified Kind, and a date equal to
					// DateTime.MinValue, whose ticks are 0, comes back as null.
					StartTermin = t1 == 0 ? null : new DateTime(t1);
					EndTermin = t2 == 0 ? null : new DateTime(t2);

					LfdNrMin = br.ReadInt32();
					Typ = (ZeitRecordTyp)br.ReadByte();

					LfdNrMax = dataVersion < 2 ? int.MaxValue : br.ReadInt32();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		protected override bool SubSerialize(System.IO.BinaryWriter bw, bool InternalData = false)
		{
			try
			{
				bw.Write(DataVersion);
				bw.Write(MandGUID.ToByteArray());
				bw.Write(UserGUID.ToByteArray());
				bw.Write(StartTermin.HasValue ? StartTermin.Value.Ticks : 0L);
				bw.Write(EndTermin.HasValue ? EndTermin.Value.Ticks : 0L);
				bw.Write(LfdNrMin);
				bw.Write((byte)Typ);
				bw.Write(LfdNrMax);

				return true;
			}
			catch
			{ return false; }
		}


	}
}
