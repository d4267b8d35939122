/*
 * Describes a selection by a list of Mandant GUIDs plus a name and tri-state Aktiv and Gesperrt
 * filters; the layout matches Protocol_RQ02 without the single leading Mandant GUID.
 */
using DatabaseLibrary.Misc;
using System;
using System.Collections.Generic;

namespace Daten.Basis.RALVENOR {
	/// <summary>
	/// Protokoll zur Auswahl der Mandanten
	/// </summary>
	public class Protocol_RQ03 : IPC.Protocol_Base {
		#region Konstanten
		public static readonly byte DataVersion = 1;
		#endregion
		#region Konstruktoren

		public Protocol_RQ03() { }
		#endregion
		#region Eigenschaftsdeklarationen statisch

		public static string NameStc
			=> "RQ03";

		#endregion
		#region Eigenschaftsdeklarationen

		public override string ProtocolName => NameStc;

		public List<Guid> MandantGUIDs { get; set; } = new List<Guid>();

		private string _name = $"";
		public string Name { get => _name; set => _name = value ?? ""; }

		public eTriState Aktiv { get; set; } = eTriState.ON;
		public eTriState Gesperrt { get; set; }
		#endregion

		protected override bool SubDeserialize(System.IO.BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();

				// A negative count rejects the block; otherwise count times 16 bytes are read, so
				// 3 GUIDs take 48 bytes before the encoded name.
				int gc = br.ReadInt32();
				if (gc < 0) return false;
				MandantGUIDs = new List<Guid>();

				for (int i = 0; i < gc; i++) MandantGUIDs.Add(new Guid(br.ReadBytes(16)));
				Name = DecodeReadString(br) ?? "";
				Aktiv = (eTriState)br.ReadSByte();
				Gesperrt = (eTriState)br.ReadSByte();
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

				// A null list is sent as count 0 and deserializes as an empty list.
				bw.Write(MandantGUIDs?.Count ?? 0);
				if (MandantGUIDs != null) for (int i = 0; i < MandantGUIDs.Count; i++) bw.Write(MandantGUIDs[i].ToByteArray());
				EncodeWriteString(bw, Name);
				// Each tri-state is cast to a signed byte and read back with ReadSByte, so both
				// sides depend on the enum values fitting in -128 to 127.
				bw.Write((sbyte)Aktiv);
				bw.Write((sbyte)Gesperrt);

				return true;
			}
			catch
			{ return false; }
		}
	}
}
