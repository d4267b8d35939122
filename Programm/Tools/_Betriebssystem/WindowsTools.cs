using System;
using System.IO;
using IWshRuntimeLibrary;

namespace Tools._Betriebssystem
{
	public static class WindowsTools
	{
		/// <summary>
		/// Gibt alle gefunden Desktop-Verknüpfungen mit diesem Muster zurück
		/// </summary>
		/// <param name="SearchPattern"></param>
		public static string[] GetDesktopShortcuts( string SearchPattern )
		{
			// Searches only the top level of the user's desktop folder; SearchPattern may contain
			// wildcards.
			return Directory.GetFiles( Environment.GetFolderPath( Environment.SpecialFolder.Desktop ), SearchPattern + ".lnk",
				SearchOption.TopDirectoryOnly );
		}

		public static void RemoveDesktopShortcuts( string[] Files )
		{
			string eFehler = null;
			foreach( var f in Files )
			{
				try
				{
					File.Delete( f );
				}
				catch( Exception ex )
				{
					// Only the last failure's message is kept; earlier ones are overwritten.
					eFehler = "Einige Desktop-Verknüpfungen konnten nicht gelöscht werden. " + ex.Message;
				}
			}

			// Exception erst NACH dem Versuch alle zu löschen werfen
			if( eFehler != null ) throw new Exception( eFehler );
		}

		/// <summary>
		/// Erstellt eine Desktop-Verknüpfung mit dem angegebenen Namen inklusiv .lnk für die gegebene Datei 
		/// </summary>
		/// <param name="TargetPath">Pfad zur Datei die verlinkt werden soll!</param>
		/// <param name="ShortcutName">Anzeigename der Verknüpfung ohne .lnk!</param>
		public static void CreateDesktopShortcut( string TargetPath, string ShortcutName )
		{
			try
			{
				// Partnerlink löschen falls noch vorhanden
				string lnkPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Desktop ), ShortcutName + ".lnk" );
				// The existing shortcut is deleted before a new one is saved to the same path.
				if( File.Exists( lnkPath ) )
				{
					File.Delete( lnkPath );
				}
				var wsh = new WshShell();
				// WshShell.CreateShortcut returns an IWshShortcut for a .lnk path.
				var shortcut = (IWshShortcut)wsh.CreateShortcut( lnkPath );
				shortcut.TargetPath = TargetPath;
				shortcut.Save();
			}
			catch( Exception ex )
			{
				// Wraps the error and keeps the original as the inner exception.
				throw new Exception( "Fehler beim Erstellen der Desktop-Verknüpfung. " + ex.Message, ex );
			}
		}

		/// <summary>
		/// Erstellt ein neues Verzeichnis unter %temp% und gibt den Pfad auf das neue Verzeichnis zurück. Dasselbe wird von Path.GetTempFileName ebenfalls gemacht, dort wird aber die entstehende Datei anschließend gelöscht, was wir ja gerade nicht wollen.
		/// </summary>
		/// <returns></returns>
		public static string CreateTempDirectory()
		{
			string path;
			do
			{
				// The extension of the random name is dropped so the result is a plain folder
				// name. The loop retries on a collision.
				path = Path.Combine( Path.GetTempPath(), Path.GetFileNameWithoutExtension( Path.GetRandomFileName() ) );
			} while( Directory.Exists( path ) );

			// A folder could still be created by someone else between the Exists check and this
			// call; CreateDirectory does not fail on an existing folder.
			Directory.CreateDirectory( path );
			return path;
		}
	}
}
