/*
 * Chooses the tables for an export type: BELEGPOSITIONEN or BUCHUNGEN yields one matching table,
 * while any other value yields an empty array and leaves Typ at 0.
 */
namespace WaWi.Berichtsgenerator
{
	public class GDPdUTyp
	{
		private GDPdUTabelle[] tabellen;
		private int typ = 0;
		public static int BELEGPOSITIONEN = 1;
		public static int BUCHUNGEN = 2;

		public GDPdUTyp(int Typ)
		{
			
			if (Typ == BELEGPOSITIONEN)
			{
				typ = Typ;
				tabellen = new GDPdUTabelle[1];
				tabellen[0] = new GDPdUTabelleBelegpositionen();
			}
			else if(Typ == BUCHUNGEN)
			{
				typ = Typ;
				tabellen = new GDPdUTabelle[1];
				tabellen[0] = new GDPdUTabelleBuchungen();
			}
			else
			{
				tabellen = new GDPdUTabelle[0];
			}
		}

		
		public GDPdUTabelle[] Tabellen
		{
			get{
				return tabellen;
			}
		}
		public int Typ
		{
			get{
				return typ;
			}
		}
	}
}
