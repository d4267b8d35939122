using System;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Summary description for RechteAccess.
	/// </summary>
	[Flags()]
	public enum RechteAccess
	{
		/// <summary>
		/// Bits are spread across the int; each flag must keep a distinct single bit apart from the
		/// composites.
		/// </summary>
		None = 0x0000000,
		CurrentUser_Read = 1,
		CurrentUser_Write = 2,
		CurrentUser_ChangePassword = 0x1000000,
		/// <summary>
		/// Read, Write and ChangePassword together: 0x1000003.
		/// </summary>
		CurrentUser_Full = CurrentUser_Read | CurrentUser_Write | 0x1000000,

		AllUser_Rename = 4,
		AllUser_ChangePassword = 8,
		AllUser_Read = 16,
		AllUser_Write = 0x0020,
		AllUser_Create = 0x0040,
		AllUser_Delete = 0x0080,	
		AllUser_Lock = 0x10000000,
		/// <summary>
		/// AllUser_Full also includes every CurrentUser right, so granting it grants
		/// CurrentUser_Full.
		/// </summary>
		AllUser_Full= CurrentUser_Full | AllUser_Rename | AllUser_ChangePassword |AllUser_Read|AllUser_Write|AllUser_Create|AllUser_Delete|AllUser_Lock,

		Groups_Rename = 0x00010000,
		Groups_Read = 0x00020000,
		Groups_Write = 0x00040000,
		Groups_Create = 0x00080000,
		/// <summary>
		/// 0x0100000 is bit 20, directly above Groups_Create at bit 19.
		/// </summary>
		Groups_Delete = 0x0100000,	
		Groups_Lock = 0x40000000,
		Groups_Full= Groups_Rename | Groups_Read | Groups_Write | Groups_Create | Groups_Delete|Groups_Lock,

		CurrentMandant_Read = 0x0100,
		CurrentMandant_Write = 0x0200,
		CurrentMandant_Full = CurrentMandant_Read | CurrentMandant_Write,

		/// <summary>
		/// Union of all composite groups; a new single flag is not covered until added here.
		/// </summary>
		Full = CurrentUser_Full | AllUser_Full | Groups_Full | CurrentMandant_Full,

		// Namen der Suchpanels und Formulare: Admin darf alle Benutzer verwalten, Viewer nur sich selbst sehen;
		// Read-/WriteAccess sind die Rechte am aktuellen Mandanten (Mandanteneinrichtung).
		Admin = AllUser_Full,
		Viewer = CurrentUser_Read,
		ReadAccess = CurrentMandant_Read,
		WriteAccess = CurrentMandant_Write,
		// Namen der Benutzerverwaltung: kein Recht bzw. alle Rechte
		NoPermission = None,
		AllRechte = Full
	}
}
