using System;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Each higher level includes all lower bits, so Full equals all four flags (15).
	/// </summary>
	[Flags()]
	public enum RolleAccess : byte
	{
		None = 0,
		// Namen, wie das Kassenbuch sie nennt: kein Recht, Lesen und Schreiben, Schreiben auf der Admin-Rolle
		NoAccess = None,
		WriteRead = Read | Write,
		AdmWrite = Write,
		Read = 1,
		Write = 2,
		Create = 4,
		Delete = 8,
		WriteX = Read | Write,
		CreateX = WriteX | Create,
		DeleteX = CreateX | Delete,
		Full = DeleteX,
		All = Full,
		// Verwalten/Erstellen/alles: das volle Recht (der Generator verlangt es für System_Mandant_Admin)
		V_E_X = Full,
		// Deutsche Namen der vier Rechte (Benutzer- und Gruppenrechte)
		Lesen = Read,
		Schreiben = Write,
		Lesen_Erlaubt = Read,
		Schreiben_Erlaubt = Write,
		// Ändern eines Datensatzes (Belege speichern) ist das Schreibrecht
		Update = Write,
		Modify = Write,
		Read_Write = Read | Write,
		Insert_Update_Delete = Create | Write | Delete,
		Erstellen_Erlaubt = Create,
		Löschen_Erlaubt = Delete,
		// Neu/Kopieren in der Benutzerverwaltung: Anlegen, Ändern (unter Datensatzsperre) und Löschen; ein eigenes Sperrbit gibt es nicht
		Inser_Update_Delete_Lock = Insert_Update_Delete,
		// Benutzer deaktivieren (sperren) ändert den Benutzer: das Schreibrecht (UserPicker bietet damit die Benutzerverwaltung an)
		Deaktivieren = Write,
		// Oberes Halbbyte: in der Gruppe entzogene Rechte; wirksam ist (Recht & ~(Entzug >> 4)), siehe User.Read_User_Gruppen
		Lesen_Erlaubt_Gelehnt = 16,
		Schreiben_Erlaubt_Gelehnt = 32,
		Erstellen_Erlaubt_Gelehnt = 64,
		Löschen_Erlaubt_Gelehnt = 128,
		Read_Granted = Lesen_Erlaubt_Gelehnt,
		Write_Granted = Schreiben_Erlaubt_Gelehnt,
		Create_Granted = Erstellen_Erlaubt_Gelehnt,
		Delete_Granted = Löschen_Erlaubt_Gelehnt
	}
}
