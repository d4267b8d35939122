/*
 * Holds delivery addresses, and its Contains compares addresses by ID rather than by reference.
 */
using System.Collections.Generic;

namespace WaWi.Belege.Allgemein
{
	public class LieferanschriftCollection : List<Lieferanschrift>
	{
		public bool Contains(Lieferanschrift anschrift)
		{
			foreach (Lieferanschrift la in this)
			{
				if (la.ID == anschrift.ID) return true;
			}

			return false;
		}
	}
}
