/*
 * Carries a person record with tri-state Gesperrt and Aktiv as a versioned binary block: a version
 * byte, MandantGuid, PersonGuid, the encoded Vollname and two signed bytes, read back in the same
 * order. Any stream error makes either direction return false. An empty name or a Guid.Empty
 * Mandant GUID only produces a trace line. DatensatzID, MandantID and the SuperPIN values are not
 * serialized.
 */
using DatabaseLibrary.Misc;
using System;
using System.Text;



using System.IO;
using System.Diagnostics;

namespace Daten.Basis.RALVENOR {
	/// <summary>
	/// Kommunikationsprotokoll für TERMINAL
	/// Personensynchronisation ...
	/// </summary>
	public class Protocol_RQ04 : TxRx_Helper<Protocol_RQ04>, IMandantGuid
	{
		#region Konstanten
		public static readonly byte DataVersion = 1;
		#endregion
		#region Konstruktoren

		public Protocol_RQ04()
		{ }

		public Protocol_RQ04(System.Text.Encoding encoding)
			=> ((IHeaderProperties)this).encoding = encoding;

		#endregion
		#region Eigenschaftsdeklarationen

		public static string NameStc
			=> "RQ04";

		public override string ProtocolName => NameStc;

		public int DatensatzID { get; set; }

		private string _vollname = "";
		public string Vollname { get => _vollname; set => _vollname = value ?? ""; }
		public Guid MandantGuid { get; set; } = Guid.Empty;
		public Guid PersonGuid { get; set; } = Guid.Empty;
		
		public eTriState Gesperrt { get; set; }

		public int MandantID { get; set; }

		public string SuperPIN { get; set; }
		public string SuperPIN_Prev { get; set; }

		/// <summary>
		/// Defaults to eTriState.ON, while Gesperrt starts at the enum's default value;
		/// deserialization overwrites both from the stream.
		/// </summary>
		public eTriState Aktiv { get; set; } = eTriState.ON;

		#endregion

		protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();
				// MandantGuid comes before PersonGuid, the opposite of Protocol_PSN1, so blocks of
				// the two protocols cannot be read with each other's reader.
				MandantGuid = new Guid(br.ReadBytes(16));
				PersonGuid = new Guid(br.ReadBytes(16));
				Vollname = DecodeReadString(br) ?? "";
				Gesperrt = (eTriState)br.ReadSByte();
				Aktiv = (eTriState)br.ReadSByte();
				// These checks run after all fields are read, so a logged warning still returns
				// true.
				if (string.IsNullOrEmpty(Vollname)) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubDeserialize RQ04 (Vollname ist leer)");
				if (MandantGuid == Guid.Empty) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubDeserialize RQ04 (MandantGUID ist leer)");

				return true;
			}
			catch
			{
				return false;
			}
		}

		protected override bool SubSerialize(BinaryWriter bw, bool InternalData = false)
		{
			if (string.IsNullOrEmpty(Vollname)) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubSerialize RQ04 (Vollname ist leer)");
			if (MandantGuid == Guid.Empty) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubSerialize RQ04 (MandantGUID ist leer)");
			try
			{
				bw.Write(DataVersion);
				bw.Write(MandantGuid.ToByteArray());
				bw.Write(PersonGuid.ToByteArray());
				EncodeWriteString(bw, Vollname);
				bw.Write((sbyte)Gesperrt);
				bw.Write((sbyte)Aktiv);
				return true;
			}
			catch
			{ return false; }
		}

		public static int MaxRecordsPerDataBlock = 25;
	}
}
