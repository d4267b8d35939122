/*
 * Carries one Mandant record between endpoints as a versioned binary block. SubSerialize writes a
 * version byte, an optional MandantID, the GUID, a secret flag with its optional 16-byte secret,
 * two encoded strings and a status byte, and SubDeserialize reads the same fields back in the same
 * order. Both return false instead of throwing when a write or read fails. Status can only be set
 * at construction, but deserialization writes its backing field directly, and Aktiv and Gesperrt
 * are derived from it.
 */
using System;
using System.IO;
using System.Text;

namespace Daten.Basis.RALVENOR
{
	/// <summary>
	/// Kommunikationsprotokoll für TERMINAL
	/// Mandantensynchronisation ...
	/// </summary>
	public class Protocol_MND1 : TxRx_Helper<Protocol_MND1>
	{
		#region Konstanten

		public const byte DataVersion = 1;
		#endregion
		#region Konstruktoren

		public Protocol_MND1()
		{ }

		public Protocol_MND1(Encoding encoding)
		    => ((IHeaderProperties)this).encoding = encoding;

		#endregion
		#region Eigenschaftsdeklarationen

		public static string NameStc
		    => "MND1";

		public override string ProtocolName => NameStc;

		public int DatensatzID { get; set; }
		public int MandantID { get; set; }

		private string _vollname = $"";
		public string Vollname { get => _vollname; set => _vollname = value ?? ""; }

		public string Kommentar { get; set; }

		public Guid GUID { get; set; }

		public Guid Secret { get; set; }

		public bool SecretValid { get; set; }

		private eDS_Status _status;
		public bool Aktiv => _status == eDS_Status.Enabled;
		public bool Gesperrt => _status == eDS_Status.Lost;

		public eDS_Status Status
		{
			get => _status;
			init { _status = value; }
		}
		#endregion

		protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();

				// InternalData must match on both sides: when set, the MandantID Int32 sits right
				// after the version byte, and a reader without the flag would take those four
				// bytes as the start of the GUID.
				if (InternalData) MandantID = br.ReadInt32();

				GUID = new Guid(br.ReadBytes(16));
				SecretValid = br.ReadBoolean();
				Secret = SecretValid ? new Guid(br.ReadBytes(16)) : Guid.Empty;

				Vollname = DecodeReadString(br) ?? "";

				Kommentar = DecodeReadString(br);

				_status = (eDS_Status)br.ReadSByte();

				return true;
			}
			catch
			{
				return false;
			}
		}

		protected override bool SubSerialize(BinaryWriter bw, bool InternalData = false)
		{
			try
			{
				bw.Write(DataVersion);

				if (InternalData) bw.Write(MandantID);

				bw.Write(GUID.ToByteArray());
				bw.Write(SecretValid);
				if (SecretValid) bw.Write(Secret.ToByteArray());

				EncodeWriteString(bw, Vollname);

				EncodeWriteString(bw, Kommentar);

				bw.Write((sbyte)_status);

				return true;
			}
			catch
			 { return false; }
		}

		public static int MaxRecordsPerDataBlock = 25;
	}
}
