using System;
using System.Runtime.InteropServices;

namespace PeriodenAbschluss.Elster
{
	/// <summary>
	/// Abstrakte Klasse des ERiC-Moduls.
	/// </summary>
	public abstract class ERiC_Modul
	{
		public const string DLL_NAME = "ericapi.dll";

		#region Models

		/// <summary>
		/// Base names for the XML files of the filing types; they are static fields and not
		/// constants, so they can be changed at run time.
		/// </summary>
		public static string UST_FILE_NAME = "UStVA";
		public static string USTE_FILE_NAME = "UStE";
		public static string USTEBescheidAnfrage_FILE_NAME = "UStE_Bescheidanfrage";
		public static string USTEBescheidBestätigung_FILE_NAME = "UStE_Bescheidbestätigung";
		public static string USTEBescheidAbholung_FILE_NAME = "UStE_Bescheidabholung_anfrage";
		public static string ZMDO_FILE_NAME = "ZMDO";

		#endregion


		#region ERIC-Methoden 

		#region EricInitialisiere
		/// <summary>
		/// Initialisieren des ERiC-Moduls.
		/// </summary>
		/// <param name="PluginPfad">Pfad zum Plugin Verzeichnis. Es wird der Pfad übergeben in dem das Plugin liegt.</param>
		/// <param name="LogPfad">Pfad zur Log-Datei. Erforderliche Rechte: Löschen, Lesen, Schreiben. existent.</param>
		/// <exception>Exception wenn ERiC nicht geladen werden konnte.</exception>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code =/</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricInitialisiere",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricInitialisiere(
			[MarshalAs(UnmanagedType.LPStr)]string PluginPfad,
			[MarshalAs(UnmanagedType.LPStr)]string LogPfad);

		#endregion
		#region EricBeende
		/// <summary>
		/// Schließt das ERiC-Modul (dereferenzieren einiger variablen, usw..)
		/// </summary>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. </returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricBeende",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricBeende();
		#endregion
		#region EricBearbeiteVorgang
		/// <summary>
		/// Bearbeitet die übergebene Datei und versendet diese an die angegebe Addresse im Elster-Netz.
		/// </summary>
		/// <param name="Datenpuffer">Datenpuffer mit UTF8Encoding! XML-Daten</param>
		/// <param name="DatenartVersion">z.B. "UStVA_201001"</param>
		/// <param name="BearbeitungsFlags">Parameter für die Übermittlung.!! Enthält ERIC_VALIDIEREN,ERIC_SENDEN siehe BESCHR.txt!!</param>
		/// <param name="DruckParameter">Liefert die Druck-Parameter des ERiC-Moduls.</param>
		/// <param name="CryptoParameter">Enthält die Sicherheits- und Authentifizierungsparameter.</param>
		/// <param name="TransferHandle">Enthält eine eindeutige ID für den übertragenen Auftrag.</param>
		/// <param name="RueckgabeXmlPuffer">Rückgabepuffer, erzeugt durch Aufruf von EricRueckgabepufferErzeugen. In ihm wird ein Protokoll über die Datenübermittlung gespeichert. Der Puffer kann jederzeit gelesen werden. Mit dem TransferHandle kann der Puffer später wieder erneut geöffnet werden (EricRueckgabepufferErzeugen).</param>
		/// <param name="ServerAntwortXmlPuffer">Rückgabepuffer, erzeugt durch Aufruf von EricRueckgabepufferErzeugen. In ihm wird die Server-Antwort gespeichert. Der Puffer kann jederzeit gelesen werden. Mit dem TransferHandle kann der Puffer später wieder erneut geöffnet werden (EricRueckgabepufferErzeugen).</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricBearbeiteVorgang",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		unsafe public static extern int EricBearbeiteVorgang(
			[MarshalAs(UnmanagedType.LPStr)]string Datenpuffer, 
			[MarshalAs(UnmanagedType.LPStr)]string DatenartVersion,
			[MarshalAs(UnmanagedType.U4)]int BearbeitungsFlags,
			[MarshalAs(UnmanagedType.Struct)]ref druck_parameter DruckParameter,
			[MarshalAs(UnmanagedType.Struct)]ref crypto_parameter CryptoParameter,
			[MarshalAs(UnmanagedType.U4)]ref int TransferHandle,
			IntPtr RueckgabeXmlPuffer,
			IntPtr ServerAntwortXmlPuffer);

    /// <summary>
    /// Bearbeitet die übergebene Datei und versendet diese an die angegebe Addresse im Elster-Netz.
    /// </summary>
    /// <param name="Datenpuffer">Datenpuffer mit UTF8Encoding! XML-Daten</param>
    /// <param name="DatenartVersion">z.B. "UStVA_201001"</param>
    /// <param name="BearbeitungsFlags">Parameter für die Übermittlung.!! Enthält ERIC_VALIDIEREN,ERIC_SENDEN siehe BESCHR.txt!!</param>
    /// <param name="DruckParameter">Liefert die Druck-Parameter des ERiC-Moduls.</param>
    /// <param name="CryptoParameter">Enthält die Sicherheits- und Authentifizierungsparameter.</param>
    /// <param name="TransferHandle">Enthält eine eindeutige ID für den übertragenen Auftrag.</param>
    /// <param name="RueckgabeXmlPuffer">Rückgabepuffer, erzeugt durch Aufruf von EricRueckgabepufferErzeugen. In ihm wird ein Protokoll über die Datenübermittlung gespeichert. Der Puffer kann jederzeit gelesen werden. Mit dem TransferHandle kann der Puffer später wieder erneut geöffnet werden (EricRueckgabepufferErzeugen).</param>
    /// <param name="ServerAntwortXmlPuffer">Rückgabepuffer, erzeugt durch Aufruf von EricRueckgabepufferErzeugen. In ihm wird die Server-Antwort gespeichert. Der Puffer kann jederzeit gelesen werden. Mit dem TransferHandle kann der Puffer später wieder erneut geöffnet werden (EricRueckgabepufferErzeugen).</param>
    /// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint = "EricBearbeiteVorgang",ExactSpelling = true,SetLastError = true,CharSet = CharSet.Ansi)]
    unsafe public static extern int EricBearbeiteVorgang(
    [MarshalAs(UnmanagedType.LPStr)]string Datenpuffer,
    [MarshalAs(UnmanagedType.LPStr)]string DatenartVersion,
    [MarshalAs(UnmanagedType.U4)]int BearbeitungsFlags,
    [MarshalAs(UnmanagedType.Struct)]ref druck_parameter DruckParameter,
    [MarshalAs(UnmanagedType.SysInt)]IntPtr CryptoParameter,
    [MarshalAs(UnmanagedType.U4)]ref int TransferHandle,
    IntPtr RueckgabeXmlPuffer,
    IntPtr ServerAntwortXmlPuffer);

    #endregion
		#region EricMakeElsterStnr
		/// <summary>
		/// Nummer:	Steuernummer (ggf. mit Trennzeichen), Nummer des Steuerbescheids (ggf. mit Trennzeichen), zusammengesetzte Steuernummer (ggf. mit Trennzeichen) oder Nummer nach § 139c Abs. 5b AO bzw. § 139a Abs. 7b AO
		/// </summary>
    /// <param name="SteuernBescheid">Nummer des Steuerbescheides dez.,	Bei nicht vorhandener Nummer "NULL"</param>
		/// <param name="Landesnr">Kode für das Bundesland (siehe BESCHR.txt)</param>
		/// <param name="Bundesfinanzamtsnt">die vom Land vergebene Finanzamtsnummer</param>
		/// <param name="SteuernrPuffer">liefert Rückgabepuffer mit Steuererkode, oder eine QueryBuffer-Länge</param>
    /// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricMakeElsterStnr",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    //INT EricMakeElsterStnr(PCHAR  Nummer, PCHAR  Landesnr, PCHAR  Bundesfinanzamtsnt, PCHAR RueckgabePuffer)
    public static extern int EricMakeElsterStnr(
			[MarshalAs(UnmanagedType.LPStr)]string SteuernBescheid, //UTF-8-codierte Steuernummer mit freien Zeichen wie '/' und ' ', ELSTER- oder BuFa-Nummer
			[MarshalAs(UnmanagedType.LPStr)]string Landesnr, //einstelliger Kode für das Bundesland oder NULL
			[MarshalAs(UnmanagedType.LPStr)]string Bundesfinanzamtsnt, //Dreistellige Bundesfinanzamtsnummer oder NULL
			IntPtr SteuernrPuffer //Zeiger auf Rückgabepuffer mit ELSTERSteuernummer, ELSTERBuFaNummer, oder wenn Ziel == NULL, zur Rückgabe der Länge des benötigten Puffers
			);
		#endregion
		#region EricGetHandleToCertificate
		/// <summary>
		/// Initialisiert die Verbindung mit einer einzelnen Chipkarte oder einem Softzertifikat, das
		/// Zertifikat wird zum Signieren eingelesen.
		/// </summary>
		/// <param name="HToken">Zeiger auf uint-var, der ein Handle für den Aufruf von EricBearbeiteVorgang aufnimmt.</param>
		/// <param name="IInfo_Pin_Support">Zeiger auf 32-bit-var, der die Zertifikats-Information nach der Operation enthält.</param>
    /// <param name="Path_to_keystore">Pfad zur PSE-Datei, UTF-8-„0“Stringz. Wenn HToken als Wert NULL übergeben wird, muss der Dateiname mit ERIC_SteuerSW_-Zertifikat_ beginnen, oder er endet mit .pfx oder .p12.</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul, oder der Chipkarten-Fehlercode</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricGetHandleToCertificate",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricGetHandleToCertificate(
			[MarshalAs(UnmanagedType.I4)]ref uint HToken,
			[MarshalAs(UnmanagedType.I4)]ref int IInfo_Pin_Support,
			[MarshalAs(UnmanagedType.LPStr)]string Path_to_keystore);
		#endregion
		#region EricCloseHandleToCertificate
		/// <summary>
		/// Beendet die Verbindung mit dem Zertifikat-Handle.
		/// </summary>
		/// <param name="HToken">Handle auf das Zertifikat.</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul, oder der Chipkarten-Fehlercode</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricCloseHandleToCertificate",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricCloseHandleToCertificate(
			[MarshalAs(UnmanagedType.I4)]uint HToken);
		#endregion
		#region EricCheckXML
		/// <summary>
		/// Prüft einen XML-Datenstrom auf syntaktische Gültigkeit anhand eines Datenartschemas.
		/// </summary>
		/// <param name="XNL">Zeichenkette im UTF-8-Format, die zu prüfen ist.</param>
		/// <param name="DatenartVersion">Kennung, ÜG-v, welches e-message-Datenartschema genutzt wird. z.B. "UStVA_201001"</param>
		/// <param name="FehlertextPuffer">Ist „NIL“ (=0) oder ein Zeiger auf einen Puffer mit der Zeichenkette zum Lesen im UTF-8-Format nach dem Aufruf.</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricCheckXML",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricCheckXML(
			[MarshalAs(UnmanagedType.LPStr)]string XNL,
			[MarshalAs(UnmanagedType.LPStr)]string DatenartVersion,
			IntPtr FehlertextPuffer);
		#endregion

		#region EricGetPublicKey
		/// <summary>
		/// Liefert den öffentlichen Schlüssel des Verfahren Zertifikats (der Chipkarte) im XML-Schema-Format
    /// Der öffentliche Schlüssel wird in PEM(Base 64 Code)übergeben
		/// </summary>
		/// <param name="Cryptparameter">Informationen zu einer signaturkarte und dem entsprechenden Zertifikat</param>
		/// <param name="RueckgabePuffer">liefert Rückgabepuffer der key-Informationen im XML-Schema-Format, oder eine QueryBuffer-Länge</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul, oder der Chipkarten-Fehlercode</returns>
		[DllImport(ERiC_Modul.DLL_NAME, EntryPoint = "EricGetPublicKey",ExactSpelling = true,SetLastError = true)]
		public static extern int EricGetPublicKey(
			[MarshalAs(UnmanagedType.Struct)]ref crypto_parameter Cryptparameter,
			IntPtr RueckgabePuffer);
		#endregion

		#region EricHoleFehlerText
		/// <summary>
		/// Ermittelt den Fehlertext zu einem ERiC-Fehlercode (in UTF-8) und kopiert diesen in den Puffer. Gibt die Größe des benötigten Puffers -FehlertextGroesse zurück, falls der Puffer zu klein ist.
		/// </summary>
		/// <param name="Fehlerkode">negativ zurückgegebener Fehlercode, z.B. von EricVersion()</param>
		/// <param name="RueckgabePuffer">zu füllender Rückgabepuffer, "NULL" falls die Größe des benötigten Puffers ermittelt werden soll</param>
		/// <returns>Fehlertext oder Größe des benötigten Puffers</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricHoleFehlerText",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricHoleFehlerText(
			int Fehlerkode,
			IntPtr RueckgabePuffer);
		#endregion
		#region EricChangePassword
		/// <summary>
		/// Ändert den Schutzcode (auf PIN-basierenden Chipkarten: die TransportPIN) der Zertifikats-PSE (neu) mit der Möglichkeit, die Operation abzubrechen (Abbruch per Callback).
		/// </summary>
		/// <param name="PSEPath">Pfad zur PSE-Datei: Konvention Dateiname ist mit ERiC_Softzertifikat_ beginnen, oder er endet mit .pfx - UTF-8-„0“Stringz, "NULL" für den Standardwert</param>
		/// <param name="OldPin">alter Schutzcode - UTF-8-„0“Stringz</param>
		/// <param name="NewPin">neuer Schutzcode - UTF-8-„0“Stringz</param>
		/// <param name="FehlertextPuffer">Puffer zur Rückgabe des evtl. Fehlertext, oder "NULL"</param>
		/// <returns> Rückgabewert, z.B. ERIC_CERT_CHANGED wenn erfolgreich</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricChangePassword",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricChangePassword(
			[MarshalAs(UnmanagedType.LPStr)]string PSEPath, // UTF-8 encoded path to PSE, null for default path
			[MarshalAs(UnmanagedType.LPStr)]string OldPin, // actual password, e.g. transport PIN (if is < 6 current PIN for Smartcard!)
			[MarshalAs(UnmanagedType.LPStr)]string NewPin, // new password
			IntPtr FehlertextPuffer); // to retrieve explanation of ERIC return code
		#endregion


		#region EricGetPinStatus
		/// <summary>
		/// Fragt den Status von Medium/PIN ab.
		/// </summary>
    /// <param name="HToken">Handle auf das Zertifikat (siehe EricGetHandleToCertificate).</param>
		/// <param name="PinStatus">Status des Mediums, definiert über die Konstanten in der ENUM_ERIC_PINSTATUS_TYPE des ERiC-Modul.</param>
    /// <param name="Keytype">Bezieht sich auf verfahren z.b. ERIC_KEYTYPE_ELSTER.</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul, oder der Chipkarten-Fehlercode</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricGetPinStatus",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricGetPinStatus(
			[MarshalAs(UnmanagedType.I4)]uint HToken, //HSCToken
			[MarshalAs(UnmanagedType.I4)]ref int PinStatus, //PSPinStatus
			[MarshalAs(UnmanagedType.I4)]int Keytype); //int keytype
		#endregion


		#region EricCreateKey
		/// <summary>
		/// Zertifikat ins Dateisystem als PSE speichern, passwortgeschützt.
		/// </summary>
    /// <param name="Pin">Pin - UTF-8-„0“Stringz, oder Callback-Interface für einen Plugin-Dialog.Falls der Schutzcode (PIN) auch später für die Bearbeitung benötigt wird, muss er hier ab 6 Stellen zum Schutz gesetzt werden.</param>
		/// <param name="Pfad">Pfad der PSE-Datei - UTF-8-„0“Stringz (kann NULL sein) der im Konfigurationsparameter Path_to_keystore die gewünschten Datei übergeben wird.</param>
		/// <param name="ZertifikatInfo">Informationen zu einer signaturkarte und dem entsprechenden Zertifikat.</param>
		/// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul, oder der Chipkarten-Fehlercode.</returns>
		[DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricCreateKey",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
		public static extern int EricCreateKey(
			[MarshalAs(UnmanagedType.LPStr)]string Pin,
			[MarshalAs(UnmanagedType.LPStr)]string Pfad,
			[MarshalAs(UnmanagedType.Struct)]ref zertifikat_parameter ZertifikatInfo);
		#endregion

    #region EricEinstellungSetzen
    /// <summary>
    /// Zentrale Funktion zur Steuerung der zusätzlichen, nicht durch die ERiC-Kernfunktionen intern bearbeiteten Einstellungen (siehe unten).
    /// </summary>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint="EricEinstellungSetzen",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern int EricEinstellungSetzen(
      [MarshalAs(UnmanagedType.LPStr)]string Name,
      [MarshalAs(UnmanagedType.LPStr)]string Value);
    #endregion




    #region EricVersion
    /// <summary>
    /// Ermittelt die Versionsnummer der verwendeten ERiC-Bibliothek in Form einer Of-by-one-Zahl, z.B. 1100 = Version 1.10.0
    /// </summary>
    /// <param name="RueckgabeXmlPuffer">Rückgabepuffer von EricRueckgabepufferErzeugen</param>
    /// <returns>Of-by-one: MMmmmm (MM = Major Version, mmmm = Minor Version)</returns>
    [DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricVersion",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern int EricVersion(IntPtr RueckgabeXmlPuffer);
    #endregion

    #region EricHoleZertifikatFingerabdruck
    /// <summary>
    /// Ermittelt den öffentlichen Schlüssel des als „Verfahren“ bezeichneten Zertifikats (geöffnet mit EricGetHandleToCertificate()) sowie die zugehörige Signatur zurück in HEX-Darstellung.
    /// </summary>
    /// <param name="CryptoParameter">Siehe Erläuterungen zu „defines.h“, ist bei EricGetHandleToCertificate() schon teilweise mitgegeben worden.</param>
    /// <param name="FingerabdruckPuffer">zur Übernahme der Signatur, "NULL" falls die Länge des zu übernehmenden Signatur ermittelt werden soll (siehe Hints)</param>
    /// <param name="SignaturPuffer">zur Übernahme des öffentlichen Schlüssels, "NULL" falls die Länge des zu übernehmenden öffentlichen Schlüssels ermittelt werden soll (siehe Hints)</param>
    /// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint = "EricHoleZertifikatFingerabdruck",ExactSpelling = true,SetLastError = true,CharSet = CharSet.Ansi)]
    unsafe public static extern int EricHoleZertifikatFingerabdruck(
      [MarshalAs(UnmanagedType.Struct)]ref crypto_parameter CryptoParameter,
      IntPtr FingerabdruckPuffer,
      IntPtr SignaturPuffer);
    #endregion

    #region EricDekodiere_VB
    /// <summary>
    /// Führt die Schritte EricDekompress(HexCodErgebnis): 	
    /// </summary>
    /// - Hexadezimaldekodierung: aus einer Hexadezimaldarstellung wird Binärdaten erzeugt.	
    /// - Dekodierung des Verfahrens: aus den Binärdaten wird die XML-Zeichenfolge extrahiert.	
    /// - Optional Dekompression: die XML-Zeichenfolge wird von einem komprimierten ins einem unkomprimierten Format umgewandelt.
    /// - Aufräumen: der Zustand einer laufenden Transaktion wird wieder auf „nicht in Bearbeitung“ gesetzt.	
    /// <param name="CryptoParameter">Siehe Erläuterungen zu „defines.h“, ist bei EricGetHandleToCertificate() schon teilweise mitgegeben worden.</param>
    /// <param name="Eingabe">Zeichenfolge des PDF-Dokuments.</param>
    /// <param name="Verfahren">Der Typ des Verfahrens, es steht für Klartextdown (ERIC_VERSCHLUESSELUNG_NICHT) die Konstante für das ElsterVerfahren(ERIC_VERSCHLUESSELUNG_ELSTER) zur Auswahl.</param>
    /// <param name="RueckgabePuffer">Enthält die pdf-Zeichenfolge (PNR = 2.3.2.2), liegt nach dem Aufruf von EricCreatePDF() im entsprechenden Puffer vor.</param>
    /// <returns>Wenn alles O.K. ist wird 0 zurückgeliefert, sonst ein negativer Fehler-Code. Liste der Fehlercodes siehe ENUM_ERIC_RUECKGABEWERT im ERiC-Modul.</returns>
    [DllImport(ERiC_Modul.DLL_NAME,EntryPoint="EricDekodiere_VB",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern int EricDekodiere_VB(
      [MarshalAs(UnmanagedType.Struct)]ref crypto_parameter CryptoParameter,
      [MarshalAs(UnmanagedType.LPStr)]string Eingabe,
      [MarshalAs(UnmanagedType.LPStr)]string Verfahren,
      IntPtr RueckgabePuffer);
    #endregion

    #region EricCreateTH
    /// <summary>
    /// Erstellt den Transport-Header (TH).
    /// </summary>
    /// <param name="xml">xml file to sign</param>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint = "EricCreateTH",CharSet = CharSet.Ansi,CallingConvention = CallingConvention.StdCall,BestFitMapping = true,ThrowOnUnmappableChar = false)]
    unsafe public static extern int EricCreateTH(
    IntPtr xml, // xml file to sign
    IntPtr verfahren, // e.g. ERIC_VERSCHLUESSELUNG_MODEL_1
    IntPtr datenart, // e.g. SonstigeDaten
    IntPtr vorgang, // e.g. ERIC_SENDEN
    IntPtr testmerker, // e.g. ERIC_TESTMERKER_HERSTELLER
    IntPtr herstellerId, // Hersteller-Id bzw. aufrufende Anwendung mit Versionsnummer-String, bzw. wenn null(NULL) dann wird Standardwert "ERiCLib-<version>" verwendet
    IntPtr datenLieferant, // Datenlieferant, wenn null(NULL) dann wird Standardwert "<Benutzername> <Bearbeiter>" verwendet, wobei die nicht vorhanden Daten weggelassen werden
    IntPtr versionClient, // Versionsstring wird entspr. der Vorgabe (12-Felder) in die E-Mail-Adresse eingebaut
    [MarshalAs(UnmanagedType.LPStr)]String publicKey, // öffentliche(r) Schlüssel im XML-Schema-Format
    IntPtr rueckgabeXmlPuffer); // bereits allozierter Rückgabepuffer
    #endregion
    #region EricRueckgabepufferErzeugen
    /// <summary>
    /// Reserviert Speicher für einen neuen Puffer für den Empfang einer Zwischenantwort oder einer Rückgabezeichenfolge.
    /// </summary>
    /// <returns>Als Rückgabewert steht das Handle auf den erzeugten Puffer zur Verfügung.</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint="EricRueckgabepufferErzeugen",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern IntPtr EricRueckgabepufferErzeugen();
    #endregion
    #region EricRueckgabepufferInhalt
    /// <summary>
    /// Liefert den Inhalt des Puffers.
    /// </summary>
    /// <param name="Handle">Handle des Puffers, dessen Inhalt zurückgegeben werden soll.</param>
    /// <returns>Den Wert des Puffer(s) in Form einer Zeichenkette.</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint = "EricRueckgabepufferInhalt",ExactSpelling = true,SetLastError = true,CharSet = CharSet.Ansi)]
    public static extern IntPtr EricRueckgabepufferInhalt(IntPtr Handle);
    #endregion
    #region EricRueckgabepufferLaenge
    /// <summary>
    /// Bestimmt die Länge des, vom Übergabeparameter „Handle“ angegebenen, Puffers.
    /// </summary>
    /// <param name="Handle">Handle des Puffers, dessen Länge bestimmt werden soll.</param>
    /// <returns>Der Wert des Puffers in Form einer ganzen Zahl.</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint="EricRueckgabepufferLaenge",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern int EricRueckgabepufferLaenge(IntPtr Handle);
    #endregion
    #region EricRueckgabepufferFreigeben
    /// <summary>
    /// Gibt den von EricRueckgabepufferErzeugen() angeforderten Speicher wieder frei.
    /// </summary>
    /// <param name="Handle">Zeiger auf Handle des freizugebenden Puffers. Aufräumen EricRueckgabepufferFreigeben(Handle).</param>
    /// <returns>Gibt im Erfolgsfall den Leerstring(CharPtr) zurück</returns>
    [DllImport(ERiC_Modul.DLL_NAME, EntryPoint="EricRueckgabepufferFreigeben",ExactSpelling=true,SetLastError=true,CharSet=CharSet.Ansi)]
    public static extern int EricRueckgabepufferFreigeben(IntPtr Handle);
    #endregion
    #endregion

  }
}
