/*
 * Maps fixed numeric IDs to the file names of program assemblies and executables, as instances of
 * an EnumWrapper subclass. The file name is passed as the wrapper's Bezeichnung, so
 * ObjectSupport.LoadClass and InvokeStaticMethod receive it through dll.Bezeichnung. LoadClass
 * first looks for the class in its own assembly, and only otherwise loads an assembly named after
 * the file name without its extension. GetByID resolves a stored number back to one of these
 * instances.
 */
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Interfaces
{
    public sealed class Dlls: EnumWrapper
	{
		/// <summary>
		/// Data assemblies use IDs 0–4; form assemblies use IDs from 20 upward, grouped by area in
		/// steps of ten.
		/// </summary>
		public static readonly Dlls Daten_Mgmt_Projekt = new Dlls( 0, "Daten.Mgmt.Projekt.dll" );
		public static readonly Dlls Daten_Pim = new Dlls( 1, "Daten.Mgmt.Pim.dll" );
		public static readonly Dlls Daten_Pps = new Dlls( 2, "Daten.Pps.dll" );
		public static readonly Dlls Daten_Rewe = new Dlls( 3, "Daten.Rewe.dll" );
		public static readonly Dlls Daten_Wawi = new Dlls( 4, "Daten.Wawi.dll" );

		public static readonly Dlls Forms = new Dlls( 20, "Forms.dll" );
		public static readonly Dlls Forms_Basis_Formulare = new Dlls( 30, "Forms.Basis.Formulare.dll" );
		public static readonly Dlls Forms_Basis_Text = new Dlls( 31, "Forms.Basis.Text.dll" );
		public static readonly Dlls Forms_Mgmt_Kalender = new Dlls( 40, "Forms.Mgmt.Kalender.dll" );
		public static readonly Dlls Forms_Mgmt_Personal = new Dlls( 41, "Forms.Mgmt.Personal.dll" );
		public static readonly Dlls Forms_Mgmt_Qms = new Dlls( 43, "Forms.Mgmt.Qms.dll" );
		public static readonly Dlls Forms_Mgmt_Pim = new Dlls( 52, "Forms.Mgmt.Pim.dll" );
		public static readonly Dlls Forms_Pps = new Dlls( 60, "Forms.Pps.dll" );
		public static readonly Dlls Forms_Pps_Terminal = new Dlls( 61, "Forms.Pps.Terminal.dll" );
		public static readonly Dlls Forms_Rewe_Anlagenbuchhaltung = new Dlls( 70, "Forms.Rewe.Anlagenbuchhaltung.dll" );
		public static readonly Dlls Forms_Rewe_Belegbuchung = new Dlls( 71, "Forms.Rewe.Belegbuchung.dll" );
		public static readonly Dlls Forms_Wawi = new Dlls( 80, "Forms.Wawi.dll" );
		public static readonly Dlls Forms_Wawi_Marketing = new Dlls( 42, "Forms.Mgmt.Projekt.dll" );
		public static readonly Dlls Forms_Wawi_Logistik = new Dlls( 81, "Forms.Wawi.Logistik.dll" );

        public static readonly Dlls Dienst = new Dlls(100, "Dienst.dll");

		/// <summary>
		/// Interface assemblies use IDs 90 and above.
		/// </summary>
		public static readonly Dlls Schnittstelle_AsciiImport = new Dlls( 90, "Api.AsciiImport.dll" );
		public static readonly Dlls Schnittstelle_BcdScanner = new Dlls( 91, "Api.BcdScanner.dll" );
		public static readonly Dlls Schnittstelle_Edifact = new Dlls( 92, "Api.Edifact.dll" );
        public static readonly Dlls Schnittstelle_MapiNpProxyServer64 = new Dlls( 92, "MapiNpProxyServer_x64.exe" );
        
		/// <summary>
		/// The constructor is private, so the static fields below are the only instances.
		/// </summary>
		private Dlls( int id, string bez ): base( id, bez, null ) { }

		/// <summary>
		/// Delegates to EnumWrapper.GetByID, passing typeof(Dlls) to select this type's values.
		/// </summary>
		public static Dlls GetByID( int val )
		{
            return (Dlls)EnumWrapper.GetByID(typeof( Dlls ), val);
		}

    }
}
