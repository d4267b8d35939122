/*
 * Exports a fixed set of values from three registry keys under HKEY_CURRENT_USER into a .reg file
 * in the application's startup folder. The form itself holds no controls; Regkopieren is the entry
 * point. It builds the value-name lists, and the three getRegistryeinträge methods each turn one
 * list into a section header followed by "name"="value" lines. Speichern then writes those lines
 * after the registry-editor file header and reports success or failure through VerweisManager.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.RegistryHelper
{
	/// <summary>
	/// Zusammenfassung für RegistryHelperDialog.
	/// </summary>
	public class RegistryHelperDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		public RegistryHelperDialog()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designers.
			//
			this.InitializeComponent();
			Benutzerverwaltung.User benutzer = Benutzerverwaltung.User.Current;
		}

		/// <summary>
		/// Builds the section for the Mandant subkey: the header line, then one quoted line per
		/// requested value name.
		/// </summary>
		ArrayList getRegistryeinträgeMand(ArrayList Schlüssel)
		{
			ArrayList Reg = new ArrayList();
			Reg.Add(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\Mandant]");
			for (int i=0; i < Schlüssel.Count;i++)
			{
				string zeichenkette = Schlüssel[i].ToString();
				object defaultwert = "";
				// A missing key yields the default "" and a missing value yields null, which
				// Convert.ToString turns into "", so an absent value is written as an empty
				// string. Backslashes are doubled before quotes are escaped, as the .reg format
				// requires; C:\Daten is written as C:\\Daten.
				string zeichenfolge = Convert.ToString(RegUtils.ReadValue(RegUtils.RegistryRootKeys.HKEY_CURRENT_USER,@"SOFTWARE\Valnefen\ZEPHIR\Mandant", zeichenkette, defaultwert)).Replace("\\", "\\\\").Replace("\"", "\\\"");
				Reg.Add("\"" + zeichenkette + "\"=\"" + zeichenfolge + "\"");
			} 
			return Reg;
		}

		/// <summary>
		/// Same as the Mandant method, for the MySQL_Direct subkey.
		/// </summary>
		ArrayList getRegistryeinträgeMySqlDirect(ArrayList Schlüssel)
		{
			ArrayList Reg = new ArrayList();
			Reg.Add(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\MySQL_Direct]");
			for (int i=0; i < Schlüssel.Count;i++)
			{
				string zeichenkette = Schlüssel[i].ToString();
				object defaultwert = "";
				string zeichenfolge = Convert.ToString(RegUtils.ReadValue(RegUtils.RegistryRootKeys.HKEY_CURRENT_USER,@"SOFTWARE\Valnefen\ZEPHIR\MySQL_Direct", zeichenkette, defaultwert)).Replace("\\", "\\\\").Replace("\"", "\\\"");
				Reg.Add("\"" + zeichenkette + "\"=\"" + zeichenfolge + "\"");
			} 
			return Reg;
		}
		ArrayList getRegistryeinträgeZephir(ArrayList Schlüssel)
		{
			ArrayList Reg = new ArrayList();
			// Formatting the enum yields its member name, so this header reads the same as the
			// literal headers of the other two sections.
			Reg.Add(string.Format("[{0}\\{1}]", RegUtils.RegistryRootKeys.HKEY_CURRENT_USER, @"SOFTWARE\Valnefen\ZEPHIR"));
			for (int i=0; i < Schlüssel.Count;i++)
			{
				string zeichenkette = Schlüssel[i].ToString();
				object defaultwert = "";
				string zeichenfolge = Convert.ToString(RegUtils.ReadValue(RegUtils.RegistryRootKeys.HKEY_CURRENT_USER,@"SOFTWARE\Valnefen\ZEPHIR", zeichenkette, defaultwert)).Replace("\\", "\\\\").Replace("\"", "\\\"");
				Reg.Add("\"" + zeichenkette + "\"=\"" + zeichenfolge + "\"");
			} 
			return Reg;
		}

		/// <summary>
		/// Each list holds the value names read from one key: the base key, Mandant and
		/// MySQL_Direct. Values absent from the registry still appear in the file with an empty
		/// string.
		/// </summary>
		public void Regkopieren()
		{
			ArrayList Schlüssel = new ArrayList();
			Schlüssel.Add("User");
			Schlüssel.Add("Path");
			Schlüssel.Add("Port");
			Schlüssel.Add("Password");
			Schlüssel.Add("Database");
			Schlüssel.Add("Interface");
			Schlüssel.Add("Server");


			ArrayList SchlüsselMand = new ArrayList();
			SchlüsselMand.Add("Password");
			SchlüsselMand.Add("Mandant");
			ArrayList SchlüsselMySqlDirect = new ArrayList();
			SchlüsselMySqlDirect.Add("Option");
			SchlüsselMySqlDirect.Add("Compress");
			SchlüsselMySqlDirect.Add("Connection Timeout");
			SchlüsselMySqlDirect.Add("CR_Driver");

			ArrayList Region = new ArrayList();
			Region.AddRange(getRegistryeinträgeZephir(Schlüssel));
			// A bare "\n" entry marks a section break that Speichern writes as an empty line; data
			// lines always begin with a quote or bracket, so they never match it.
			Region.Add("\n");
			Region.AddRange(getRegistryeinträgeMand(SchlüsselMand));
			Region.Add("\n");
			Region.AddRange(getRegistryeinträgeMySqlDirect(SchlüsselMySqlDirect));

			Speichern(Region);
		}

		private void Speichern(ArrayList Ergebnis)
		{
			// The file is overwritten on every export and written with the system's default ANSI
			// encoding.
			string DateiName = Path.Combine(Application.StartupPath, "Zephirregistry.reg");
			try
			{
				using (StreamWriter datei = new StreamWriter(DateiName , false, System.Text.Encoding.Default ))
				{
					// Header line that the Windows registry editor requires before any key
					// sections.
					datei.WriteLine("Windows Registry Editor Version 5.00");
					datei.WriteLine();
					for (int i = 0;	i < Ergebnis.Count;	i++)
						if (Ergebnis[i].ToString() == "\n")
							datei.WriteLine();
						else
							datei.WriteLine(Ergebnis[i].ToString());
					datei.Close();
				}
			}
			catch (Exception fehler1)
			{
				// On failure the error is shown and the method returns before the success message
				// is sent.
				Daten.VerweisManager.SendeNachricht_OBSOLETE(
					Sprachtools.Translate("Fehler beim Schreiben der Datei '") + DateiName + "': " + fehler1.Message , 
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Export erfolgreich beendet"));
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// RegistryHelperDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "RegistryHelperDialog";
			this.Text = "Registry";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
