/*
 * Carries a balance text for one person of one Mandant, split into four stored parts of at most
 * 127 characters, plus a SaldoTyp. SubSerialize always writes version 2 with the GUIDs, the four
 * encoded parts and the type byte. SubDeserialize reads the type only from version 2 or later.
 */
using System;
using System.IO;
using System.Text;

namespace Daten.Basis.RALVENOR {
	public class Protocol_SLD1 : TxRx_Helper<Protocol_SLD1>, IMandantGuid {

		public Guid MandantGuid { get; set; } = Guid.Empty;
		public Guid PersonGuid { get; set; } = Guid.Empty;


		private string saldenText1 = "";
		private string saldenText2;
		private string saldenText3;
		private string saldenText4;

		public SaldoTyp SaldoTyp { get; set; } = SaldoTyp.Heute;

		#region Konstruktoren

		public Protocol_SLD1()
		{ }

		public Protocol_SLD1(System.Text.Encoding encoding)
			=> ((IHeaderProperties)this).encoding = encoding;

		#endregion
		#region Eigenschaftsdeklarationen

		public static readonly byte DataVersion = 2;

		/// <summary>
		/// Name und Identifikation des Protokolls
		/// </summary>
		public static string NameStc
			=> "SLD1";

		public override string ProtocolName => NameStc;

		public string SaldenText
		{
			// Null parts concatenate as empty, so the getter returns only the filled parts.
			get => saldenText1 + saldenText2 + saldenText3 + saldenText4;
			set
			{
				// Splitting example: a 300-character value gives parts of 127, 127 and 46
				// characters with the fourth left null; anything past 508 characters is dropped.
				int maxw = 127;
				string t = value ?? "";

				saldenText2 = null;
				saldenText3 = null;
				saldenText4 = null;

				if (t.Length < maxw + 1)
				{
					saldenText1 = t;
					return;
				}
				else
					saldenText1 = t.Substring(0, maxw); t = t.Substring(maxw, t.Length - maxw);
				// The statement that shortens t stands outside the else but is reached only when
				// the preceding if branch did not return.
				if (t.Length <= maxw)
				{
					saldenText2 = t;
					return;
				}
				else
					saldenText2 = t.Substring(0, maxw); t = t.Substring(maxw, t.Length - maxw);
				if (t.Length <= maxw)
				{
					saldenText3 = t;
					return;
				}
				else
					saldenText3 = t.Substring(0, maxw); t = t.Substring(maxw, t.Length - maxw);
				saldenText4 = t.Length <= maxw ? t : t.Substring(0, maxw);
			}   
		}


		#endregion


		protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
		{
			try
			{
				var dataVersion = br.ReadByte();

				MandantGuid = new Guid(br.ReadBytes(16));
				PersonGuid = new Guid(br.ReadBytes(16));
				saldenText1 = DecodeReadString(br) ?? "";

				// Parts 2 to 4 may come back null, which the getter treats as empty.
				saldenText2 = DecodeReadString(br);
				saldenText3 = DecodeReadString(br);
				saldenText4 = DecodeReadString(br);
				// A version-1 block leaves SaldoTyp at its current value, which is Heute on a new
				// instance.
				if (dataVersion >= 2) this.SaldoTyp = (SaldoTyp) br.ReadByte();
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
				bw.Write(MandantGuid.ToByteArray());
				bw.Write(PersonGuid.ToByteArray());
				
				EncodeWriteString(bw, saldenText1);
				EncodeWriteString(bw, saldenText2);
				EncodeWriteString(bw, saldenText3);
				EncodeWriteString(bw, saldenText4);
				bw.Write((byte)this.SaldoTyp);
				return true;
			}
			catch 
			{ return false; }
		}

	}
}
