/*
 * Serializable sequence record with private fields and an empty constructor; OID and CurrValue are
 * kept out of serialized data.
 */
using System;

namespace UpdateLibrary
{
	[Serializable]
	public class SequenceDef
	{
		public readonly string Name="";
		private bool Overrun;
		[NonSerialized] private int  OID;
		private long Cache;
		[NonSerialized] private long CurrValue;
		private long Increment;
		private long Maximum;
		private long Minimum;
		private string Table;

		public SequenceDef()
		{
		}
	}
}
