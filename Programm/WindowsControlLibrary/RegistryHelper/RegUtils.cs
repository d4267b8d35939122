using System;
using Microsoft.Win32;
using System.IO;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.RegistryHelper
{
	/// <summary>
	/// Registry-Zugriff-Tools
	/// </summary>
	public static class RegUtils
	{
		/// <summary>
		/// Enumeration der Registry-Root-Keys
		/// </summary>
		public enum RegistryRootKeys
		{
			HKEY_CLASSES_ROOT,
			HKEY_CURRENT_CONFIG,
			HKEY_CURRENT_USER,
			HKEY_DYN_DATA,
			HKEY_LOCAL_MACHINE,
			HKEY_PERFORMANCE_DATA,
			HKEY_USERS
		}

		/// <summary>
		/// Löscht einen Schl&uuml;ssel in einem angegebenem Pfad in der Registry.
		/// </summary>
		/// <param name="RootKey">Registry-Root-Key</param>
		/// <param name="KeyPath">Pfad des Schl&uuml;ssels</param>
		public static void DeleteKey(RegistryRootKeys RootKey, string KeyPath)
		{
			// KeyPath must contain a backslash, otherwise LastIndexOf returns -1 and Substring
			// throws. For SOFTWARE\A\B the parent is SOFTWARE\A and the deleted key is B.
			int LastSlashPos = KeyPath.LastIndexOf(@"\");
			string Path = KeyPath.Substring(0, LastSlashPos);
			string KeyName = KeyPath.Substring(LastSlashPos + 1, KeyPath.Length - LastSlashPos - 1);
			RegistryKey rKey = GetRegistryRootKey(RootKey).OpenSubKey(Path, true);
			if (rKey != null)
			{
				// DeleteSubKey throws if the key has subkeys or does not exist.
				rKey.DeleteSubKey(KeyName);
			}
			else
				throw new Exception(Sprachtools.Translate("Schlüssel {0}\\{1} nicht gefunden", RootKey, KeyPath));
		}

		/// <summary>
		/// L&ouml;scht einen Wert in einem angegebenem Schl&uuml;ssel und Pfad in der Registry.
		/// </summary>
		/// <param name="RootKey">Registry-Root-Key</param>
		/// <param name="KeyPath">Pfad des Schl&uuml;ssels</param>
		/// <param name="ValueName">Wertname des Schl&uuml;ssels</param>
		public static void DeleteValue(RegistryRootKeys RootKey, string KeyPath, string ValueName)
		{
			// With throwOnMissingValue false a missing value is ignored; only a missing key
			// throws.
			RegistryKey rKey = GetRegistryRootKey(RootKey).OpenSubKey(KeyPath, true);
			if (rKey != null)
			{
				rKey.DeleteValue(ValueName, false);
			}
			else
				throw new Exception(Sprachtools.Translate("Schlüssel {0}\\{1} nicht gefunden", RootKey, KeyPath));
		}

		/// <summary>
		/// Root-Key zur&uuml;ckgeben.
		/// </summary>
		/// <param name="RootKey">Root-Key</param>
		private static RegistryKey GetRegistryRootKey(RegistryRootKeys RootKey)
		{
			// Members without a case here, such as HKEY_DYN_DATA, return null.
			RegistryKey rKey = null;
			switch (RootKey)
			{
				case RegistryRootKeys.HKEY_CLASSES_ROOT :
					rKey = Registry.ClassesRoot;
					break;
				case RegistryRootKeys.HKEY_CURRENT_CONFIG :
					rKey = Registry.CurrentConfig;
					break;
				case RegistryRootKeys.HKEY_CURRENT_USER :
					rKey = Registry.CurrentUser;
					break;
				case RegistryRootKeys.HKEY_LOCAL_MACHINE :
					rKey = Registry.LocalMachine;
					break;
				case RegistryRootKeys.HKEY_PERFORMANCE_DATA :
					rKey = Registry.PerformanceData;
					break;
				case RegistryRootKeys.HKEY_USERS :
					rKey = Registry.Users;
					break;
			}

			return rKey;
		}


        /// <summary>
		/// Liest einen Wert in einem angegebenem Schl&uuml;ssel und Pfad aus der Registry.
		/// </summary>
		/// <param name="RootKey">Registry-Root-Key</param>
		/// <param name="KeyPath">Pfad des Schl&uuml;ssels</param>
		/// <param name="ValueName">Name des Registry-Wertes</param>
		/// <param name="DefaultValue">Standardwert der zur&uuml;ckgegebenwerden soll, 
		///							   falls der Schl&uuml;ssel nicht gefunden wird</param>
		public static object ReadValue(RegistryRootKeys RootKey, string KeyPath, string ValueName, object DefaultValue)
		{
			// The key is opened read-only. DefaultValue applies only when the key cannot be
			// opened; a missing value under an existing key comes back as null from GetValue.
			RegistryKey rKey = GetRegistryRootKey(RootKey).OpenSubKey(KeyPath);
			object Value = DefaultValue;
			if (rKey != null)
			{
				Value = rKey.GetValue(ValueName);
			}

			return Value;
		}

		/// <summary>
		/// Schreibt einen Wert in einem angegebenem Schl&uuml;ssel und Pfad in die  Registry.
		/// </summary>
		/// <param name="RootKey">Registry-Root-Key</param>
		/// <param name="KeyPath">Pfad des Schl&uuml;ssels</param>
		/// <param name="ValueName">Name des Registry-Wertes</param>
		/// <param name="Value">Wert der geschrieben werden soll</param>
		/// <param name="CreateIfNotExist">Gibt an ob der Schl&uuml;ssel neu erzeugt werden soll wenn 
		///								dieser nicht existiert</param>
		public static void WriteValue(RegistryRootKeys RootKey, string KeyPath, string ValueName, 
												object Value, bool CreateIfNotExist)
		{
			RegistryKey rKey = GetRegistryRootKey(RootKey);
			string[] SubKeys = KeyPath.Split('\\');
			RegistryKey rCurrentKey = null;
			// Walks the path one segment at a time, opening each one writable; SOFTWARE\X\Y takes
			// three steps. A missing segment is created only with CreateIfNotExist. Otherwise rKey
			// becomes null, the remaining segments are skipped and the exception below is thrown.
			for(int i=0;i<SubKeys.Length;i++)
			{
				if (rKey != null)
				{
					rCurrentKey = rKey.OpenSubKey(SubKeys[i], true);
					if (rCurrentKey == null & CreateIfNotExist)
						rCurrentKey = rKey.CreateSubKey(SubKeys[i]);
					rKey = rCurrentKey;
				}
			}

			if (rKey != null)
			{
				rKey.SetValue(ValueName, Value);
			}
			else
				throw new Exception(Sprachtools.Translate("Schlüssel {0}\\{1} nicht gefunden", RootKey, KeyPath));
		}
	}
}
