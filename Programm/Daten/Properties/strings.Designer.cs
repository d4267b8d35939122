namespace Daten.Properties {
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // erneut aus, um die Datei zu erstellen.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daten.Properties.strings", typeof(strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abbrechen ähnelt.
        /// </summary>
        public static string Abbrechen {
            get {
                return ResourceManager.GetString("Abbrechen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abbrechen beendet das Programm ähnelt.
        /// </summary>
        public static string AbbrechenbeendetdasProgramm {
            get {
                return ResourceManager.GetString("AbbrechenbeendetdasProgramm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alternatives Loginfenster ähnelt.
        /// </summary>
        public static string AlternativesLoginfenster {
            get {
                return ResourceManager.GetString("AlternativesLoginfenster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anmeldung ähnelt.
        /// </summary>
        public static string Anmeldung {
            get {
                return ResourceManager.GetString("Anmeldung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beenden ähnelt.
        /// </summary>
        public static string Beenden {
            get {
                return ResourceManager.GetString("Beenden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beim Verbinden mit der Datenbank ist ein Fehler aufgetreten ähnelt.
        /// </summary>
        public static string BeimVerbindenmitderDatenbankisteinFehleraufgetreten {
            get {
                return ResourceManager.GetString("BeimVerbindenmitderDatenbankisteinFehleraufgetreten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzer ähnelt.
        /// </summary>
        public static string Benutzer {
            get {
                return ResourceManager.GetString("Benutzer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bezeichnung ähnelt.
        /// </summary>
        public static string Bezeichnung {
            get {
                return ResourceManager.GetString("Bezeichnung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte überprüfen Sie die Verbindungsdaten ähnelt.
        /// </summary>
        public static string BitteüberprüfenSiedieVerbindungsdaten {
            get {
                return ResourceManager.GetString("BitteüberprüfenSiedieVerbindungsdaten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte überprüfen Sie ihren Benutzernamen und ihr Kennwort ähnelt.
        /// </summary>
        public static string BitteüberprüfenSieihrenBenutzernamenundihrKennwort {
            get {
                return ResourceManager.GetString("BitteüberprüfenSieihrenBenutzernamenundihrKennwort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wenden Sie sich an ihren Systemadministrator ähnelt.
        /// </summary>
        public static string BittewendenSiesichanihrenSystemadministrator {
            get {
                return ResourceManager.GetString("BittewendenSiesichanihrenSystemadministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wenden Sie sich ggf an ihren Systemadministrator ähnelt.
        /// </summary>
        public static string BittewendenSiesichggfanihrenSystemadministrator {
            get {
                return ResourceManager.GetString("BittewendenSiesichggfanihrenSystemadministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datenbank ähnelt.
        /// </summary>
        public static string Datenbank {
            get {
                return ResourceManager.GetString("Datenbank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datum ähnelt.
        /// </summary>
        public static string Datum {
            get {
                return ResourceManager.GetString("Datum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der angegebene User hat keinen Zugriff auf die Datenbank, oder es wurde ein falsches Passwort eingegeben ähnelt.
        /// </summary>
        public static string DerangegebeneUserhatkeinenZugriffaufdieDatenbankodereswurdeeinfalschesPassworteingegeben {
            get {
                return ResourceManager.GetString("DerangegebeneUserhatkeinenZugriffaufdieDatenbankodereswurdeeinfalschesPassworteingegeben", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Anmeldung ist fehlgeschlagen ähnelt.
        /// </summary>
        public static string DieAnmeldungistfehlgeschlagen {
            get {
                return ResourceManager.GetString("DieAnmeldungistfehlgeschlagen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datei wurde nicht gefunden ähnelt.
        /// </summary>
        public static string DieDateiwurdenichtgefunden {
            get {
                return ResourceManager.GetString("DieDateiwurdenichtgefunden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es ist bereits ein User unter diesem Namen eingeloggt ähnelt.
        /// </summary>
        public static string EsistbereitseinUserunterdiesemNameneingeloggt {
            get {
                return ResourceManager.GetString("EsistbereitseinUserunterdiesemNameneingeloggt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es ist eine neue ZEPHIR AVENUE Version verfügbar ähnelt.
        /// </summary>
        public static string EsisteineneueZEPHIRVersionverfügbar {
            get {
                return ResourceManager.GetString("EsisteineneueZEPHIRVersionverfügbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es ist ein Fehler während der Aktualisierung aufgetreten ähnelt.
        /// </summary>
        public static string EsisteinFehlerwährendderAktualisierungaufgetreten {
            get {
                return ResourceManager.GetString("EsisteinFehlerwährendderAktualisierungaufgetreten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es ist während der Aktualisierung ein Fehler &lt;Stufe&gt; aufgetreten ähnelt.
        /// </summary>
        public static string EsistwährendderAktualisierungeinFehlerStufeaufgetreten {
            get {
                return ResourceManager.GetString("EsistwährendderAktualisierungeinFehlerStufeaufgetreten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Falsche ZEPHIR AVENUE Version. Die Anmeldung ist fehlgeschlagen ähnelt.
        /// </summary>
        public static string FalscheZEPHIRAvenueVersion {
            get {
                return ResourceManager.GetString("FalscheZEPHIRAvenueVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler ähnelt.
        /// </summary>
        public static string Fehler {
            get {
                return ResourceManager.GetString("Fehler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler bei der Anmeldung ähnelt.
        /// </summary>
        public static string FehlerbeiderAnmeldung {
            get {
                return ResourceManager.GetString("FehlerbeiderAnmeldung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler beim Schreiben der Datei %S ähnelt.
        /// </summary>
        public static string FehlerbeimSchreibenderDateizephirreg {
            get {
                return ResourceManager.GetString("FehlerbeimSchreibenderDateizephirreg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler beim Verbinden ähnelt.
        /// </summary>
        public static string FehlerbeimVerbinden {
            get {
                return ResourceManager.GetString("FehlerbeimVerbinden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler in der Datei %S ähnelt.
        /// </summary>
        public static string FehlerinderDateizephirreg {
            get {
                return ResourceManager.GetString("FehlerinderDateizephirreg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ignorieren ähnelt.
        /// </summary>
        public static string Ignorieren {
            get {
                return ResourceManager.GetString("Ignorieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ja ähnelt.
        /// </summary>
        public static string Ja {
            get {
                return ResourceManager.GetString("Ja", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kennwort ähnelt.
        /// </summary>
        public static string Kennwort {
            get {
                return ResourceManager.GetString("Kennwort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mandant ähnelt.
        /// </summary>
        public static string Mandant {
            get {
                return ResourceManager.GetString("Mandant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mit Nein zum Anmeldefensterwechseln ähnelt.
        /// </summary>
        public static string MitNeinzumAnmeldefensterwechseln {
            get {
                return ResourceManager.GetString("MitNeinzumAnmeldefensterwechseln", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Möchten sie ihre ZEPHIR AVENUE Version aktualisieren? ähnelt.
        /// </summary>
        public static string MöchtensieihreZEPHIRAvenueVersionaktualisieren {
            get {
                return ResourceManager.GetString("MöchtensieihreZEPHIRAvenueVersionaktualisieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nein ähnelt.
        /// </summary>
        public static string Nein {
            get {
                return ResourceManager.GetString("Nein", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neuer Verbindungsversuch ähnelt.
        /// </summary>
        public static string NeuerVerbindungsversuch {
            get {
                return ResourceManager.GetString("NeuerVerbindungsversuch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neue Version verfügbar ähnelt.
        /// </summary>
        public static string NeueVersionverfügbar {
            get {
                return ResourceManager.GetString("NeueVersionverfügbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neuigkeiten ähnelt.
        /// </summary>
        public static string Neuigkeiten {
            get {
                return ResourceManager.GetString("Neuigkeiten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nur valide Mandanten ähnelt.
        /// </summary>
        public static string NurValideMandanten {
            get {
                return ResourceManager.GetString("NurValideMandanten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK ähnelt.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Port ähnelt.
        /// </summary>
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Programmende ähnelt.
        /// </summary>
        public static string Programmende {
            get {
                return ResourceManager.GetString("Programmende", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server ähnelt.
        /// </summary>
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sie sind bereits an dieser Datenbank angemeldet ähnelt.
        /// </summary>
        public static string SiesindbereitsandieserDatenbankangemeldet {
            get {
                return ResourceManager.GetString("SiesindbereitsandieserDatenbankangemeldet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Soll die Anwendung automatisch aktualisiert werden? ähnelt.
        /// </summary>
        public static string SolldieAnwendungautomatischaktualisiertwerden {
            get {
                return ResourceManager.GetString("SolldieAnwendungautomatischaktualisiertwerden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Um mit dem Mandanten weiterarbeiten zu können, müssen Sie ihre Version aktualisieren ähnelt.
        /// </summary>
        public static string UmmitdemMandantweiterarbeitenzukönnenmüssenSieihreVersionaktualisieren {
            get {
                return ResourceManager.GetString("UmmitdemMandantweiterarbeitenzukönnenmüssenSieihreVersionaktualisieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Um Probleme zu vermeiden sollten Sie ihre Version aktualisieren ähnelt.
        /// </summary>
        public static string UmProblemezuvermeidensolltenSieihreVersionaktualisieren {
            get {
                return ResourceManager.GetString("UmProblemezuvermeidensolltenSieihreVersionaktualisieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version ähnelt.
        /// </summary>
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wiederholen ähnelt.
        /// </summary>
        public static string Wiederholen {
            get {
                return ResourceManager.GetString("Wiederholen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die zur Mandanten Datenbank ähnelt.
        /// </summary>
        public static string zurMandantenDatenbank {
            get {
                return ResourceManager.GetString("zurMandantenDatenbank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zurück zum Startfenster ähnelt.
        /// </summary>
        public static string ZurückzumStartfenster {
            get {
                return ResourceManager.GetString("ZurückzumStartfenster", resourceCulture);
            }
        }
    }
}
