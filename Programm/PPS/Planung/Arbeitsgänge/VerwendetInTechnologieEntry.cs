/*
 * Holds one place where a technology is used, with its number, designation, position and assembly
 * path.
 */
namespace PPS.Planung.Arbeitsgänge
{
	internal class VerwendetInTechnologieEntry
	{
		internal string Baugruppenpfad = "";
		
		/// <summary>
		/// The two IDs are left out; Baugruppenpfad defaults to empty.
		/// </summary>
		internal string[] ToStringArray()
		{
			return new string[]{TechnologieNummer, TechnologieBezeichnung, Position, Baugruppenpfad};
		}
		
		internal string TechnologieNummer;
		internal string TechnologieBezeichnung;
		internal string Position;
		internal int TechnologieID;
		internal int LetzteOberTechnologieID;
	}
}
