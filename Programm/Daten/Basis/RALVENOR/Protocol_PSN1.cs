/*
 * Carries one person record for terminal synchronisation as a versioned binary block: a version
 * byte, PersonGuid, MandantGuid, the encoded Vollname and three flags, which SubDeserialize reads
 * back in that order. Both directions return false on any stream error. Both also write a trace
 * line, without stopping, when the name is empty or the Mandant GUID is Guid.Empty. DatensatzID,
 * MandantID, the two SuperPIN values and LicensePriority are not part of the serialized block and
 * keep whatever the instance holds.
 */
using WindowsControlLibrary.Misc;
using System;

using System.IO;
using System.Diagnostics;

namespace Daten.Basis.RALVENOR
{
	/// <summary>
	/// Kommunikationsprotokoll für TERMINAL
	/// Personensynchronisation ...
	/// </summary>
	public class Protocol_PSN1 : TxRx_Helper<Protocol_PSN1>, IMandantGuid
	{
		#region Konstanten
		public static readonly byte DataVersion = 1;
		#endregion
		#region Konstruktoren

		public Protocol_PSN1()
		{ }

		public Protocol_PSN1(System.Text.Encoding encoding)
			=> ((IHeaderProperties)this).encoding = encoding;

		#endregion
		#region Eigenschaftsdeklarationen

		public static string NameStc
			=> "PSN1";

		public override string ProtocolName => NameStc;

		public int DatensatzID { get; set; }

		private string _vollname = "";
		public string Vollname { get => _vollname; set => _vollname = value ?? ""; }
		public Guid MandantGuid { get; set; } = Guid.Empty;
		public Guid PersonGuid { get; set; } = Guid.Empty;

		public bool ForceNew { get; set; }

		public int MandantID { get; set; }

		public string SuperPIN { get; set; }
		public string SuperPIN_Prev { get; set; }

		public bool Gesperrt { get; set; }

		private byte licensePriority = 3;
		public byte LicensePriority { 
			get => licensePriority; 
			// Every assignment goes through FMath.Clamp with bounds 1 and 3 before the byte cast;
			// without any assignment the value stays 3.
			set => licensePriority = (byte)FMath.Clamp(value, 1, 3); 
		}

		public bool Aktiv { get; set; } = true;


		public bool IsLicensed { get; }

		#endregion

		protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();
				// PersonGuid comes before MandantGuid here, the reverse of Protocol_RQ04, so each
				// reader must stay paired with its own class's writer.
				PersonGuid = new Guid(br.ReadBytes(16));
				MandantGuid = new Guid(br.ReadBytes(16));
				Vollname = DecodeReadString(br) ?? "";
				ForceNew = br.ReadBoolean();
				Gesperrt = br.ReadBoolean();
				Aktiv = br.ReadBoolean();
				if(string.IsNullOrEmpty(Vollname)) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubDeserialize PSN1 (Vollname ist leer)");
				if (MandantGuid == Guid.Empty) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubDeserialize PSN1 (MandantGUID ist leer)");
				return true;
			}
			catch
			{
				return false;
			}
		}

		protected override bool SubSerialize(BinaryWriter bw, bool InternalData = false)
		{
			// These checks run before the try block, so the trace is written even if the write
			// itself then fails.
			if (string.IsNullOrEmpty(Vollname)) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubSerialize PSN1 (Vollname ist leer)");
			if (MandantGuid == Guid.Empty) Trace.WriteLine($"{IPC.NamedPipeSupport.NPTag} SubSerialize PSN1 (MandantGUID ist leer)");
			try
			{
				bw.Write(DataVersion);
				bw.Write(PersonGuid.ToByteArray());
				bw.Write(MandantGuid.ToByteArray());
				EncodeWriteString(bw, Vollname);
				bw.Write(ForceNew);
				bw.Write(Gesperrt);
				bw.Write(Aktiv);
				return true;
			}
			catch
			{ return false; }
		}

		public static int MaxRecordsPerDataBlock = 25;
	}
}
