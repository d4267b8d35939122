/*
 * Serializable index entry holding only a status tag that serialization skips.
 */
using System;

namespace UpdateLibrary
{
	[Serializable]
	public class IndexDef
	{
		[NonSerialized] public StatusTag Tag;

		public IndexDef()
		{
		}
	}
}
