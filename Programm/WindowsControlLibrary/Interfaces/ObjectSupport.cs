using System;
using System.Collections;
using System.Reflection;
using System.Security.Policy;

using Daten;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Eine Klasse, die statisch gute Hilfsmethoden für Reflection zur Verfügung stellt.
	/// </summary>
	public static class ObjectSupport
	{
		/// <summary>
		/// Diese Methode lädt zur Laufzeit ein Element (Typ von "className") der übergebenen "Dll".
		/// Wenn die Dll im Standardverzeichnis des Programms liegt, ist ein absoluter Pfad nicht zwingend erforderlich.
		/// Im anderen Fall muss der Pfad absolut angegeben werden. Der Pfad enthält auch den Dateinamen.
		/// </summary>
		/// <param name="dll">Die Dll, die das Element enthält.</param>
		/// <param name="className">Die Klasse, deren Instanz geholt werden soll </param>
		/// <param name="args">Eventuell benötigte Argumente zum Aufruf des Konstruktors.</param>
		/// <returns>Referenz auf eine neue Instanz des geladenen Typen.</returns>
		public static object ObjectLoader( Dlls dll, string className, params object[] args )
		{
			// Only TargetInvocationException is caught here. Every other loading or binding error
			// reaches the caller unchanged.
			try
			{
				object rc = null;

				// The value of Dlls.Bezeichnung is the file name with its extension, so it is
				// passed on as the DLL name.
				Type objectType = LoadClass( dll.Bezeichnung, className );

				// An unknown class name gives null here, and the method then returns null instead
				// of throwing.
				if( objectType != null )
				{
					rc = Activator.CreateInstance( objectType, args );
				}

				return rc;
			}
            catch (TargetInvocationException tiex)
            {
                // Unwraps the constructor's own exception. The caller sees it directly, but its
                // original stack trace is lost.
                throw tiex.InnerException;
            }
		}

		/// <summary>
		/// Holt sich eine Assembly
		/// </summary>
		public static Type LoadClass( string DllName, string className )
		{
			// Alle Teile sind in einer Assembly übersetzt: die Klasse steht dort, wie auch immer ihre Dll hieß.
			Type eigene = typeof( ObjectSupport ).Assembly.GetType( className );
			if( eigene != null )
				return eigene;

			Assembly TempAssembly = null;
			try
			{
				// Loading goes by assembly name without the extension, so the normal probing rules
				// decide which file is used.
				TempAssembly = Assembly.Load( Path.GetFileNameWithoutExtension( DllName ) );
			}
            catch(PolicyException)
            {
                //DCOM-Fehler oder so. Hier nochmal probieren
                Thread.Sleep(500);
                // The retry passes the name with its extension, unlike the first attempt.
                TempAssembly = Assembly.Load(DllName);
            }

			if( TempAssembly == null )
			{
				throw new ArgumentException( "Die Assembly '" + DllName + "' konnte nicht geladen werden." );
			}

			// Returns null when the assembly has no type with this full name.
			return TempAssembly.GetType( className );
		}

		/// <summary>
		/// Achtung! Hier wird der AppDomain die Referenz genommen und somit die Dll nicht freigegeben.
		/// Ist hier für den Plotter unerlässlich; da dieser die dlls out-of-domain benötigt.
		/// </summary>
		public static object LoadDLLFromPathWithoutAppDomain( string dllName, string klasse )
		{
			return LoadDLLFromPathWithoutAppDomain( dllName, klasse, null );
		}

        


        /// <summary>
        /// Lädt eine Assembly (Plugin oder dllname mit Standardverzeichnis Plugins)
        /// Dabei wird überprüft, ob die Assembly mit dem Zephir-Zertifikat signiert ist.
        /// </summary>
        public static Assembly LoadPluginAssembly(string dllName)
        {
            //Relativ oder Absoluter Pfad
            string realDllName;
            // Relative names are resolved against the Plugins folder under the application start
            // directory.
            if (Path.IsPathRooted(dllName)) realDllName = dllName;
            else realDllName = Application.StartupPath + @"\Plugins\" + dllName;

            Assembly myAssembly = null;
            try
            {
                // The reflection-only load exists just to read FullName. Nothing in the plugin
                // runs at this step.
                Assembly myRefAssembly = Assembly.ReflectionOnlyLoadFrom(realDllName);

                // check if assembly is signed by Zephir
                if (AppDomain.CurrentDomain.GetData(myRefAssembly.FullName) != null)
                {
                    // is not Zephir signed
                    AppDomain.CurrentDomain.SetData(myRefAssembly.FullName, null);
                    // The AppDomain entry is cleared before the message, and null is returned in
                    // this case.
                    Daten.VerweisManager.SendeNachricht_OBSOLETE("Die Assembly: " + myRefAssembly.FullName + 
                        "\rhat eine nicht zertifizierte Signatur und kann somit nicht geladen werden.",
                        "Falsche Signatur", System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
                else
                {
                    // assembly is Zephir signed, now load it into mem
                    myAssembly = Assembly.LoadFile(realDllName);
                }

            }
            catch (Exception ex)
            {
                // Every load error is reported to the user and swallowed, so callers get null
                // back.
                Daten.VerweisManager.SendeNachricht_OBSOLETE("Die Assembly: " + dllName + "\rhat beim Laden einen Fehler verursacht:\r\r" + ex.Message, "Fehler",
                 System.Windows.Forms.MessageBoxButtons.OK, 
                 System.Windows.Forms.MessageBoxIcon.Error);
            }
            // Null when loading failed or the assembly was refused.
            return myAssembly;
        }

        /// <summary>
        /// Achtung! Hier wird der AppDomain die Referenz genommen und somit die Dll nicht freigegeben.
        /// Ist hier für die Controls unerlässlich; da diese die dlls out-of-domain benötigen.
        /// </summary>
        /// <param name="dllName">Pfad mit Name der DLL.</param>
        /// <param name="klasse">Die Klasse, deren Instanz Rufgerufen werde soll.</param>
        /// <param name="obj">Argument(e) für den Konstruktor.</param>
        public static object LoadDLLFromPathWithoutAppDomain(string dllName, string klasse, object obj)
        {
            try
            {
                // A null assembly causes a NullReferenceException on the next line, which the
                // catch below wraps in the generic error.
                Assembly myAssembly = LoadPluginAssembly(dllName);
                Type myType = myAssembly.GetType(klasse);

                if (obj != null)
                {
                    // An ArrayList argument is split into exactly its first two elements as two
                    // constructor arguments. Any further elements are ignored.
                    object[] parm;
                    //Spezialbehandlung für Guidancecontrols
					if (obj is ArrayList)
						parm = new object[] { (obj as ArrayList)[0], (obj as ArrayList)[1] };
					else
						parm = new object[] { obj };

                    // Any other non-null argument is passed as the one constructor argument.
                    return Activator.CreateInstance(myType, parm);
                }
                else
                    return Activator.CreateInstance(myType);
            }
            catch (Exception e)
            {
				System.Diagnostics.Trace.WriteLine(e.Message, "ObjectSupport");
				string error = "Das Element konnte nicht geladen werden.\r\n\r\nMögliche Ursachen:\r\n- Das Element am angegebenen Pfad enthält eine unbekannte Klasse oder einen unbekannten Namespace.\r\n- Eine nicht abgefangene Ausnahme im Steuerelement, z.B. durch einen Cast auf ein falsches Interface.";
                error += "\r\n- Das Formular oder das Datenobjekt implementieren nicht die benötigten Schnittstellen\r\n  (Zephir.Interfaces.IBase/I<CurrentObject>).";

                // MissingMethodException keeps its type, so callers can still tell a missing
                // constructor apart from other errors.
                if (e is MissingMethodException)
                    throw new MissingMethodException(error, e);
                else
                    throw new Exception(error, e);
            }
        }

		/// <summary>
		/// Ruft eine statische Methode auf.
		/// </summary>
		public static object InvokeStaticMethod( Dlls dll, string className, string methodName, params object[] args )
		{
			// An unknown class leaves objectType null, and the call below then throws
			// NullReferenceException.
			Type objectType = LoadClass( dll.Bezeichnung, className );

			try
			{
				// Only public static methods are found. A null target is required for a static
				// call.
				return objectType.InvokeMember(
				   methodName,
				   BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
				   null,
				   null,
				   args );
			}
            catch (TargetInvocationException tiex)
            {
                // Passes on the exception the invoked method itself threw.
                throw tiex.InnerException;
            }
		}

		/// <summary>
		/// Wechselt zwei Controls aus.
		/// </summary>
		/// <param name="oldCtrl"></param>
		/// <param name="newCtrl"></param>
		public static void SwapControls( Control oldCtrl, Control newCtrl )
		{
            // oldCtrl must have a parent, or the next line throws.
            Control ctrlParent = oldCtrl.Parent;

            // Layout is held until the swap is complete, so the parent does not relayout after
            // each step.
            ctrlParent.SuspendLayout();

			//Index vom Control in Parent.Controls holen
            int index = ctrlParent.Controls.GetChildIndex(oldCtrl, false);

			//Größe des alten Controls holen. 
			Size s = oldCtrl.Size;

			// oldCtrl is only removed from the parent, not disposed. Its Location, Dock and Anchor
			// are still read afterwards.
			ctrlParent.Controls.Remove( oldCtrl );
            ctrlParent.Controls.Add(newCtrl);

			//Größe und sonstige Positionierung bekannt geben.
			newCtrl.Location = oldCtrl.Location;
			newCtrl.Dock = oldCtrl.Dock;
			newCtrl.Anchor = oldCtrl.Anchor;


			//Danach neue Größe setzen.
			newCtrl.Size = s;


            // Restores the old z-order position so docking order stays the same. GetChildIndex
            // with false returns -1 instead of throwing.
            if (index != -1)
                ctrlParent.Controls.SetChildIndex(newCtrl, index);

            ctrlParent.ResumeLayout();
		}
	}
}
