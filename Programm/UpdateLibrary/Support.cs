/*
 * Maps update steps 0 to 6 for one program version to private methods found by reflection, and
 * runs them on request. The constructor turns the version into six digits and keeps each
 * non-public instance method whose name ends in them. Aktiv and LadeBeschreibung report on a step,
 * and TueAktion invokes it. Datenbankverbindung must be set before a step that uses it runs.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using Daten;
using Logik;
using DatabaseLibrary;


namespace UpdateLibrary
{
	public class Support
	{
		long version;
		/// <summary>
		/// One slot per step 0 to 6; a null slot means the step does nothing.
		/// </summary>
		MethodInfo[] miArray;
		public DbConnection Datenbankverbindung;


		public Support(long Version)
		{
			version = Version;
			miArray = new MethodInfo[7];
			MethodInfo[] lmi = typeof(Support).GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
			// E.g. version 2000000 gives 20000 and so "020000"; in Stufe_4_020000 (14 characters)
			// index 6 holds '4', so that method lands in slot 4.
			string ZahlenTeil = (version / 100).ToString("D6");

			foreach (MethodInfo mi in lmi)
			{
				string name = mi.Name;
				if (name.EndsWith(ZahlenTeil))
				{
					// Convert.ToInt32 on a char gives its code, so subtracting '0' turns the
					// digits '0' to '7' into 0 to 7, and the check below skips any other
					// character.
					int NummernStelle = Convert.ToInt32(name[name.Length - 8]) - '0';
					if (NummernStelle >= 0 && NummernStelle <= 7)
						miArray[NummernStelle] = mi;
				}
				// This match ignores the version digits, so step 4 can be active for other
				// versions too, but never when the digits begin with 0201.
				if (name.EndsWith("_4_020000"))
					if (!ZahlenTeil.StartsWith("0201"))
						miArray[4] = mi;
			}

		}


		/// <summary>
		/// True when the constructor found a method for this step; Stufe outside 0 to 6 makes the
		/// array index throw.
		/// </summary>
		public bool Aktiv(int Stufe)
			=> miArray[Stufe] != null;


		/// <summary>
		/// Kontrollusrausgabe-Bezeichner für einen Arbeitsbereich
		/// </summary>
		public string LadeBeschreibung(int Stufe)
		{
			// Only step 4 has a descriptive label; an unmapped step or a Stufe outside 0 to 6
			// yields null.
			switch (Stufe)
			{
				case 0:
					if (miArray[0] != null)
						return "DLL_0";
					break;
				case 1:
					if (miArray[1] != null)
						return "DLL_1";
					break;
				case 2:
					if (miArray[2] != null)
						return "DLL_2";
					break;
				case 3:
					if (miArray[3] != null)
						return "DLL_3";
					break;
				case 4:
					if (miArray[4] != null)
						return "DLL_4 Update 'Bereiche' für Postbuch";
					break;
				case 5:
					if (miArray[5] != null)
						return "DLL_5";
					break;
				case 6:
					if (miArray[6] != null)
						return "DLL_6";
					break;
			}

			return null;
		}



		bool Stufe_0(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 0", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_1(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 1", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_2(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 2", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_3(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 3", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_4(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 4", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_5(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 5", null, null, null, null, MessageOutput.FileLog);
			return true;
		}

		bool Stufe_6(bool BCheck)
		{
			Daten.VerweisManager.SendeNachricht("Stufe 6", null, null, null, null, MessageOutput.FileLog);
			return true;
		}


		/// <summary>
		/// Runs only when the root area is the sole row (MAX(BereicheID) reads back as "0"): the
		/// root's bounds become 1..4 and area 1 is inserted with bounds 2..3, nesting inside them.
		/// Errors are traced and rolled back, and true is still returned so the update goes on.
		/// </summary>
		bool Stufe_4_020000()
		{
			DbConnection DBC = Datenbankverbindung;
			try
			{
				DBC.EnableExceptions();
				if (DBC.gettext("SELECT MAX(BereicheID) FROM bereiche") == "0")
				{
					// Only when the root area is the only entry
					DBC.BeginTransaction();
					DBC.EnableExceptions();
					DBC.nonquery("UPDATE bereiche SET lft=1, rgt=4 WHERE BereicheID=0");
					DBC.EnableExceptions();
					DBC.nonquery("INSERT INTO Bereiche(BereicheID, aBez, typID, lft, rgt, root) VALUES (1, 'Unternehmen', 1, 2, 3, 0)");
					DBC.Commit();
				}
			}
			catch (Exception Ex)
			{
				Trace.WriteLine(Ex.Message, "Stufe_4_020000");
				DBC.Rollback();
			}
			return true;
		}



		/// <summary>
		/// Unmapped or out-of-range steps count as success. A step is invoked without arguments and
		/// its bool returned; if it throws, the message appears in an OK/Cancel box and OK means
		/// carry on.
		/// </summary>
		public bool TueAktion(int Stufe)
		{
			if (Stufe >= 0 && Stufe <= 7 && miArray[Stufe] != null)
				try
				{
					return (bool)miArray[Stufe].Invoke(this, null);
				}
				catch (Exception Ex)
				{
					return Daten.VerweisManager.SendeNachricht_OBSOLETE(Ex.Message, "Exception Stage " + Stufe.ToString(), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.OK;
				}
			else
				return true;
		}
	}
}
