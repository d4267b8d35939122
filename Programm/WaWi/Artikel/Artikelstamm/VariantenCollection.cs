/*
 * Names a List of Variante without adding members of its own.
 */
using System.Collections.Generic;

namespace WaWi.Artikel.Artikelstamm
{
	public class VariantenCollection : List<Variante>
	{
	}
}
