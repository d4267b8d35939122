/*
 * Describes a Mandant query: one Mandant GUID, a list of user GUIDs, a name and tri-state Aktiv
 * and Gesperrt filters. These are written as a version byte followed by the fields in a fixed
 * order and read back in the same order.
 */
using DatabaseLibrary.Misc;
using System;
using System.Collections.Generic;

namespace Daten.Basis.RALVENOR {
	/// <summary>
	/// Protokoll zur Auswahl der Mandanten
	/// </summary>
	public class Protocol_RQ02 : IPC.Protocol_Base {
		#region Konstanten
		public static readonly byte DataVersion = 1;
		#endregion
		#region Konstruktoren

		public Protocol_RQ02() { }
		#endregion
		#region Eigenschaftsdeklarationen statisch

		public static string NameStc
			=> "RQ02";

		#endregion
		#region Eigenschaftsdeklarationen

		public override string ProtocolName => NameStc;

		public List<Guid> UserGUIDs { get; set; } = new List<Guid>();
		public Guid MandGUID = Guid.Empty;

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

				MandGUID = new Guid(br.ReadBytes(16));
				// The user list is prefixed by its Int32 count. A negative count rejects the
				// block, and a count of 0 yields an empty list. For example, a count of 2 consumes
				// 32 bytes of GUID data before the name.
				int gc = br.ReadInt32();
				if (gc < 0) return false;
				UserGUIDs = new List<Guid>();

				for (int i = 0; i < gc; i++) UserGUIDs.Add(new Guid(br.ReadBytes(16)));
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

				bw.Write(MandGUID.ToByteArray());
				// A null list is written as count 0 with no entries, so it arrives as an empty
				// list.
				bw.Write(UserGUIDs?.Count ?? 0);
				if (UserGUIDs != null) for (int i = 0; i < UserGUIDs.Count; i++) bw.Write(UserGUIDs[i].ToByteArray());
				EncodeWriteString(bw, Name);
				bw.Write((sbyte)Aktiv);
				bw.Write((sbyte)Gesperrt);
				
				return true;
			}
			catch
			 { return false; }
		}
	}
}
