/*
 * Declares IBeleg, the full member set a Beleg implementation offers to the rest of WaWi, and
 * IBelegFormular, which only hands out a Token. Through IDatensatzExt and ILagerbewegung every
 * IBeleg also carries those contracts. Header fields, partner and address links, totals,
 * statistics and currency conversions sit beside methods for loading, checking, transferring and
 * deleting. The Token type ties the two interfaces together: RowLockerToken, SetRowLockerToken,
 * QueryEditmode and LeaveEditmode all use it, so a form's Token can be handed to a Beleg's
 * edit-mode calls. Hauptbelege are tracked through a HauptbelegeHelper and lists of int IDs.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;
using PersonalModul;
using ProjektModul;
using Stammdaten.Rohstoffpreise;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;

namespace WaWi.Belege.Interfaces
{
    /// <summary>
    /// Implementers must also provide every member of IDatensatzExt and ILagerbewegung, so an
    /// IBeleg can be passed wherever either of those is expected.
    /// </summary>
    public interface IBeleg : IDatensatzExt, ILagerbewegung
    {

        WaWiEinrichtung.WaWiEinrichtung Wawieinrichtung { get; }

        /// <summary>
        /// Read-only here; the member that takes a replacement controller is ChangeBelegController,
        /// which receives both the old and the new one.
        /// </summary>
        BelegController Belegcontroller { get; }

        DatensatzHistory History { get; }

        WertEinheit Gesamtgewicht { get; set; }

        bool Abgeschlossen { get; set; }

        WindowsControlLibrary.AnschriftControls.Anschrift Anschrift { get; }

        bool AnschriftÄnderungsDialogAktiv { get; set; }

        bool Archiv { get; set; }

        int AngebotsStatusID { get; set; }

        int BankverbindungID { get; set; }

        bool Ausgedruckt { get; set; }

        bool Barzahlung { get; set; }

        bool Bestätigt { get; set; }

        bool Bezahlt { get; set; }

        /// <summary>
        /// Only this number is numeric (long); BelegNummerDruck and BelegNummer2 are strings, and
        /// VolleNummer cannot be set through the interface.
        /// </summary>
        long BelegNummer { get; set; }

        string BelegNummerDruck { get; set; }

        string BelegNummer2 { get; set; }

        string VolleNummer { get; }

        int Version { get; set; }

        int VertragID { get; set; }

        int Chance { get; set; }

        int ChargenAddon { get; set; }

        bool DatevAusgelagert { get; set; }

        int DefaultLieferanschriftID { get; set; }

        bool DirektLieferung { get; set; }

        bool DruckAsAUBestätigung { get; set; }

        bool DruckInBelegwährung { get; }

        bool EinlagerungErzeugen { get; }

        decimal EnergiekostenZuschlag { get; set; }

        bool FakturawerteGeschützt { get; }

        string Fakturahinweis { get; set; }

        int FixeLieferanschriftID { get; set; }

        int FormularID { get; set; }

        bool Geschützt { get; set; }

        /// <summary>
        /// The partner object is settable, while GeschäftspartnerID and GeschäftspartnerBez are
        /// read-only, so through this interface a partner is changed by assigning the object.
        /// </summary>
        WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner { get; set; }

        string GeschäftspartnerBez { get; }

        bool IsDeleted { get; }

        bool IstFremdwährung { get; set; }

        bool IstFix { get; set; }

        bool IstFolgeBelegVon(IBeleg Beleg);

        bool IstStandardRechnung();

        bool IstAbschlagsrechnung { get; }

        bool IstGaebBeleg { get; }

        bool IstGaebLock { get; }

        bool IstGaebRechnung { get; }

        bool IstSchlussrechnung { get; }

        bool IstVersteuerung { get; }

        /// <summary>
        /// Read-only; the write path offered here is AddWarning, which takes a message and one
        /// KonsistenzFehlerTyp, alongside the read-only WarningMessage string.
        /// </summary>
        KonsistenzFehlerTyp KonsistenzFehlerTypen { get; }

        bool KomplettLieferung { get; set; }

        bool Konsignation { get; set; }

        bool LagerpflegeBeleg { get; }

        int Lieferantennummer { get; }

        string LieferantenAnsp { get; set; }

        string LieferantenBez { get; }

        string LieferantenBez2 { get; }

        string LieferantenBez3 { get; }

        /// <summary>
        /// Both default representatives share one type, but only the second has a companion share
        /// value, DefaultVertreterAnteil2, held as an int.
        /// </summary>
        WaWi.Geschäftspartner.ProvisionsgruppenModul.Vertreter DefaultVertreter1 { get; set; }

        WaWi.Geschäftspartner.ProvisionsgruppenModul.Vertreter DefaultVertreter2 { get; set; }

        int DefaultVertreterAnteil2 { get; set; }

        /// <summary>
        /// NksPreise is read-only while NksBelegwährung is settable; both are plain int values.
        /// </summary>
        int NksPreise { get; }

        int NksBelegwährung { get; set; }

        string Notizen { get; set; }

        string ObjektBezeichnung { get; set; }

        int OrtID { get; set; }

        string OrtName { get; set; }

        Steuerschlüsselwrapper Steuerschlüssel { get; }

        int PositionsnummernSchrittweite { get; set; }

        int PreisListe { get; set; }

        string RechnungAnspBezeichnung { get; set; }

        bool RechnungErhalten { get; set; }

        bool Rechnungexportiert { get; set; }

        /// <summary>
        /// Both edit-mode flags are read-only; the members here whose names address edit mode are
        /// the QueryEditmode and LeaveEditmode overloads.
        /// </summary>
        bool RealEditiermodus { get; }

        bool Repariert { get; set; }

        bool RowLockerVersionChanged { get; }

        bool TempEditiermodus { get; }

        bool Umgerechnet { get; set; }

        bool Verbucht { get; set; }

        bool VertreterAbgerechnet { get; set; }

        bool VorgangAbgeschlossen { get; set; }

        bool WareErhalten { get; set; }

        string WarningMessage { get; }

        ProjektModul.Projekt DefaultProjekt { get; set; }

        FiBuModul.Sachkonto.SachKonto DefaultKonto { get; set; }

        FiBuModul.Kostenstelle.Kostenstelle DefaultKostenstelle { get; set; }

        Kostenstelle DefaultKostenstelle2 { get; set; }

        Kostenstelle DefaultKostenstelle3 { get; set; }

        Kostenstelle DefaultKostenträger { get; set; }

        Kostenstelle DefaultKostenträger2 { get; set; }

        Kostenstelle DefaultKostenträger3 { get; set; }

        int SerialAddon { get; set; }

        WaWi.Artikel.Serials.SerialVorgabe SerialVorgabe { get; set; }

        WaWi.Artikel.Serials.ChargenVorgabe ChargenVorgabe { get; set; }

        WaWi.Artikel.Serials.ZeichnungsnummerVorgabe ZeichnungsnummerVorgabe { get; set; }

        WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner Ansprechpartner { get; set; }
                
        WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner TempAnsprechpartner { get; set; }

        WaWi.Artikel.Lagerverwaltung.LagerPlatz DefaultLagerplatz { get; set; }

        WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner RechnungAnsp { get; set; }

        WaWi.Geschäftspartner.Geschäftspartner RechnungGeschäftspartner { get; set; }

        /// <summary>
        /// Read-only, like RowLockerVersionChanged and RowLockerToken; of the three, only the token
        /// has a setter-style method, SetRowLockerToken, which reports a bool.
        /// </summary>
        int RowLockerVersion { get; }

        int ZeichnungsAddon { get; set; }

        string ZahlungsbedingungMatchcode { get; }

        FiBuModul.Zahlungsbedingungen.Zahlungsbedingung Zahlungsbedingung { get; set; }

        decimal BasisBetragSkonto { get; }

        decimal BasisBetragSkontoGaeb { get; }

        decimal BelegRabatt { get; set; }

        decimal BereitsBezahlt { get; set; }

        /// <summary>
        /// Of these date properties only Erstellt and Geändert lack a setter; FälligkeitsDatumBez
        /// beside them is a read-only string.
        /// </summary>
        ZephirDate AUbestätigtAm { get; set; }
        ZephirDate BelegDatum { get; set; }
        ZephirDate Erstellt { get; }
        ZephirDate FälligkeitsDatum { get; set; }
        ZephirDate FälligkeitsDatum2 { get; set; }
        ZephirDate FälligkeitsDatumBestätigt { get; set; }
        string FälligkeitsDatumBez { get; }
        ZephirDate Geändert { get; }
        ZephirDate KursDatum { get; set; }
        ZephirDate LeistungsDatum { get; set; }
        ZephirDate LetzteZahlung { get; set; }
        ZephirDate MHD { get; set; }

        /// <summary>
        /// Many totals come as a plain and a Gaeb variant; SteuerBetragGaeb and NettoGesamtWertGaeb
        /// have setters although their plain counterparts SteuerBetrag and NettoGesamtWert are
        /// read-only.
        /// </summary>
        decimal BruttoGesamtWert { get; }

        decimal BruttoGesamtWertGaeb { get; }

        decimal Gesamtwert { get; }

        decimal GesamtwertGaeb { get; }

        /// <summary>
        /// These properties return decimal[]; the missing setter only stops a caller from replacing
        /// the array, not from writing into its elements.
        /// </summary>
        decimal[] SteuerschlüsselGesamtWert { get; }

        decimal[] SteuerschlüsselGesamtWertGaeb { get; }

        decimal[] SteuerschlüsselGesamtWertBrutto { get; }
        decimal[] SteuerschlüsselGesamtWertBruttoGaeb { get; }

        decimal[] SteuerschlüsselGesamtWertNetto { get; }

        decimal[] SteuerschlüsselGesamtWertNettoGaeb { get; }

        decimal[] SteuerschlüsselSteuerBetrag { get; }

        decimal[] SteuerschlüsselSteuerBetragGaeb { get; }

        decimal SteuerBetrag { get; }

        decimal SteuerBetragGaeb { get; set; }

        decimal Kurs { get; set; }

        decimal Marge { get; }

        decimal NettoGesamtWert { get; }

        decimal NettoGesamtWertGaeb { get; set; }

        decimal ProformarechnungBetrag { get; set; }

        decimal QStGesamtBetrag { get; }

        decimal QStGewinnBetrag { get; }

        decimal QStGwStBetrag { get; }

        decimal QStMwStBetrag { get; }

        decimal RabattAbsolutRohgesamtwertNetto { get; }

        decimal RabattAbsolutRohgesamtwertNettoGaeb { get; }

        decimal RohGesamtWert { get; }

        decimal RohGesamtWertBrutto { get; }

        decimal RohGesamtWertBruttoGaeb { get; }

        decimal RohGesamtWertNetto { get; }

        decimal RohGesamtWertNettoGaeb { get; }

        decimal Rohgewinn { get; }

        decimal SkontierbarSumme { get; }

        decimal Skontiert1 { get; }

        decimal Skontiert2 { get; }

        decimal Skontiert1GAEB { get; }

        decimal Skontiert2GAEB { get; }

        decimal Skontobetrag1 { get; }

        decimal Skontobetrag1GAEB { get; }

        decimal Skontobetrag2 { get; }

        decimal Skontobetrag2GAEB { get; }

        decimal Wechselgeld { get; set; }

        decimal Zahlbetrag { get; }

        decimal ZahlbetragGaeb { get; }

        decimal ZuschlagAbsolutRohgesamtwertNetto { get; }

        int GeschäftspartnerID { get; }

        Token RowLockerToken { get; }

        User Bearbeiter { get; set; }

        PersonalModul.Mitarbeiter Betreuer { get; set; }
        
        /// <summary>
        /// Positionen cannot be replaced through this interface, while PositionenKumuliert has a
        /// setter, so a caller may assign a different collection there.
        /// </summary>
        PositionsCollection Positionen { get; }

        PositionsCollection PositionenKumuliert { get; set; }

        ArtikelPositionsCollection ArtikelPositionen { get; }

        /// <summary>
        /// Get-only, but the returned List itself still allows Add, Remove and Clear by any caller.
        /// </summary>
        List<Stammdaten.Rohstoffpreise.Rohstoffpreis> TempRohstoffpreiseList { get; }

        WindowsControlLibrary.Währungen.Währung Währung { get; set; }

        WindowsControlLibrary.Währungen.Währung AnzeigeWährung { get; }

        /// <summary>
        /// Across these seven conversion methods the currency argument defaults to null except in
        /// KAW_zu_GUI, which needs KatArtWährung, and only GUI_zu_BW also defaults the decimal
        /// places, to 2.
        /// </summary>
        decimal BW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung = null);

        decimal GUI_zu_BW(decimal Wert, int AnzNKS = 2, Währung Währung = null);

        decimal GUI_zu_MW(decimal Wert, int AnzNKS, Währung Währung = null);

        decimal KAW_zu_GUI(decimal Wert, int AnzNKS, Währung KatArtWährung);

        decimal MW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung = null);

        decimal Wert_BW2MW(decimal Wert, int AnzNKS, Währung Währung = null);

        /// <summary>
        /// Wandelt einen Wert von der Zahlungswährung in die DB-Währung (=Basiswährung) um
        /// </summary>
        decimal Wert_MW2BW(decimal Wert, int AnzNKS, Währung Währung = null);

        /// <summary>
        /// Wandelt einen Wert von der DB-Währung (=Basiswährung) in die Anzeigewährung um
        /// </summary>
        decimal WertAnzeigen(decimal Wert);

        /// <summary>
        /// Adds an explicit decimal-place count to the single-argument form above; the four
        /// WertAnzeigen overloads combine an optional count with an optional Währung.
        /// </summary>
        decimal WertAnzeigen(decimal Wert, int AnzNKS);

        /// <summary>
        /// Wandelt einen Wert von der DB-Währung (=Basiswährung) in die Abrechnungswährung (Belegwährung) des Belegkopfes um
        /// </summary>
        decimal WertAnzeigen(decimal Wert, Währung Währung);

        decimal WertAnzeigen(decimal Wert, int AnzNKS, Währung Währung);

        /// <summary>
        /// A separate family with the same one- and two-argument shapes as WertAnzeigen, but
        /// without an overload that takes a Währung.
        /// </summary>
        decimal WertAnzeigen2(decimal Wert);

        decimal WertAnzeigen2(decimal Wert, int AnzNKS);

        /// <summary>
        /// Wandelt einen Wert von der Anzeigewährung in die DB-Währung (=Basiswährung) um
        /// </summary>
        decimal WertEingeben(decimal Wert);

        /// <summary>
        /// Input counterpart with an explicit decimal-place count; like WertAnzeigen2, WertEingeben
        /// has no Währung overload.
        /// </summary>
        decimal WertEingeben(decimal Wert, int AnzNKS);

        WindowsControlLibrary.Belege.BelegTyp BelegTyp { get; set; }

        WindowsControlLibrary.Belege.BruttoNetto BruttoNetto { get; set; }

        /// <summary>
        /// The default address is reached through this method with no setter counterpart, unlike
        /// the settable Lieferanschriften collection; DefaultLieferanschriftID and
        /// FixeLieferanschriftID are separate settable ints.
        /// </summary>
        Lieferanschrift GetDefaultLieferanschrift();


        LieferanschriftCollection Lieferanschriften { get; set; }

        Lieferanschrift LieferanschriftÜbernahme { get; set; }

        WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung Bankverbindung { get; set; }

        FiBuModul.Base.ZahlungsArt Zahlungsart { get; set; }

        WindowsControlLibrary.Belege.ArtikelDruckAnsicht DefaultArtikelDruckAnsicht { get; set; }
        WindowsControlLibrary.Belege.ArtikelDruckAnsicht DefaultArtikelDruckAnsichtVorbeleg { get; set; }

        /// <summary>
        /// Two separate BelegStatistik instances, distinguished only by the MW and BW suffixes also
        /// used by the conversion methods.
        /// </summary>
        BelegStatistik BelegStat_MW { get; }

        BelegStatistik BelegStat_BW { get; }

        Preisbasis PreisbasisÜberführung { get; set; }

        /// <summary>
        /// Takes the source Beleg, address header, HauptbelegeHelper and Belegüberführung as
        /// arguments, plus a Belegübernahme flag; Kunde_AP_ermitteln below takes the same first two
        /// arguments.
        /// </summary>
        void InitBelegÜberführung(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf, HauptbelegeHelper HauptBelege, Belegüberführung Überführung, bool Belegübernahme);


        void Kunde_AP_ermitteln(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf);


        WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner AP_für_Belegtyp_ermitteln(BelegTyp Belegtyp, Geschäftspartner.Geschäftspartner TempGP);

        FiBuModul.Steuerschlüssel.Steuerschlüssel TrySteuerschlüsselHinzufügen(int StSchlID, int Variantenid);

        FiBuModul.Steuerschlüssel.Steuerschlüssel SteuerschlüsselTest(int StSchlID);

        WindowsControlLibrary.Belege.BelegDruckeinstellungen BelegDruckeinstellungen { get; set; }

        HauptbelegeHelper HauptBelege { get; }

        /// <summary>
        /// Locked IDs are exposed as a ReadOnlyCollection, unlike HauptbelegeIDs, whose List
        /// callers can change; the third QueryEditmode overload accepts a collection of this same
        /// type.
        /// </summary>
        ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List { get; }

        List<int> HauptbelegeIDs { get; }

        void ChangeBelegController(BelegController BelegcontrollerOld, BelegController BelegcontrollerNew);
                        
        /// <summary>
        /// The second overload adds IgnorePPSconstraints; both require the Bestandzurücksetzen
        /// flag, so no call deletes without stating it.
        /// </summary>
        void Delete(bool Bestandzurücksetzen);

        void Delete(bool Bestandzurücksetzen, bool IgnorePPSconstraints);

        bool ExistierenSchlussoderTeilschlussrechnungen();

        void FälligkeitsDatumBerechnen();


        WaWi.Belege.Allgemein.Lieferanschrift GetLieferanschriftFromID(int LieferanschriftID);

        Form BelegeForm { get; set; }


        IArtikelPosition GetVerknüpftePosition(IArtikelPosition Ausgangsposition);


        BasisArtikelPosition GetBasisArtikelPositionByID(int ArtikelPositionID);

        FolgeArtikelPosition GetFolgeArtikelPositionByID(int ArtikelPositionID);

        IBeleg GetGesperrtenBeleg(int BelegID);

        string GetNewPosNumber(int EinfügenBeiIndex);


        void HauptBelege_KomplettPrüfung();

        bool HauptbelegeInRechnungStornierungÜberführt();


        void KomplettPrüfung();


        int LadeBuchungID();

        /// <summary>
        /// Both flags are required; LadePositionen is a separate parameterless method.
        /// </summary>
        void LadeBelegkopf(bool PositionenZurücksetzen, bool PrüfungGaebModus);

        void LadePositionen();

        /// <summary>
        /// Five overloads vary in whether they take the HauptbelegeEntsperren flag, a
        /// BelegController and a Token; every one takes the MasterBeleg, and only the longest adds
        /// NurHauptbelegeEntsperren plus WeitereBelegSperren (default true) and
        /// ZwischenbelegeSperren (default false).
        /// </summary>
        void LeaveEditmode(bool HauptbelegeEntsperren, IBeleg MasterBeleg);

        void LeaveEditmode(bool HauptbelegeEntsperren, Token Token, IBeleg MasterBeleg);

        void LeaveEditmode(BelegController Belegcontroller, Token Token, IBeleg MasterBeleg);

        void LeaveEditmode(bool HauptbelegeEntsperren, BelegController Belegcontroller, Token Token, IBeleg MasterBeleg);

        void LeaveEditmode(bool HauptbelegeEntsperren, bool NurHauptbelegeEntsperren, Token Token, IBeleg MasterBeleg, bool WeitereBelegSperren = true, bool ZwischenbelegeSperren = false);


        /// <summary>
        /// Both limits are returned as decimal per position, matching the decimal Abrufmenge passed
        /// to ArtikelPositionsÜberführung.
        /// </summary>
        decimal MaxRückführungsmenge(IArtikelPosition Pos);

        decimal MaxÜberführungsmenge(IArtikelPosition Pos);

        IArtikelPosition ArtikelPositionsÜberführung(IArtikelPosition QuellPos, decimal Abrufmenge);

        /// <summary>
        /// Returns the base IPosition rather than ITextPosition, so callers need a cast to reach
        /// text-specific members of the result.
        /// </summary>
        IPosition TextPositionsÜberführung(ITextPosition QuellPos);


        void NeuBerechnen();

        bool NeueLieferfristBerechnen();

        bool NeueLieferfristBerechnen(bool Override);

        void RegisterArtikelPosition(IArtikelPosition pos);


        void ResetModified();

        void LieferanschriftenNeuladen();


        /// <summary>
        /// All four overloads start with HauptbelegeSperren and return bool; the last takes the
        /// HauptbelegeHelper by ref, so the method may replace the caller's pool reference, not
        /// just change its contents.
        /// </summary>
        bool QueryEditmode(bool HauptbelegeSperren);

        bool QueryEditmode(bool HauptbelegeSperren, Token Token);

        bool QueryEditmode(bool HauptbelegeSperren, Token Token, ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List);

        bool QueryEditmode(bool HauptbelegeSperren, Token Token, ref HauptbelegeHelper GesperrteHauptbelegePool);

        WaWi.Belege.Base.BasisArtikelPosition QueryHauptBelegPos(int BestellungID, int BestellungsPositionID);

        void QuickSave(WaWi.Belege.Base.QuickSaveEnumBeleg Param);

        void SetGedruckt(bool Gedruckt);

        bool SetRowLockerToken(Token Token);

        /// <summary>
        /// Synchronisiert den Beleg-Lieferanschriften-Bestand mit einer übergebenen Lieferanschriften-Collection. Hierfür wird anhand der Lanschr-ID 
        /// in der Collection eine Lieferanschrift identifiziert und die neuen Attribute gesetzt. Sind einzelne Lieferanschriften des neuen
        /// Bestandes dem alten Bestand noch nicht bekannt werden sie hinzugefügt.
        /// </summary>
        void SynchronisiereLieferanschriften(LieferanschriftCollection Lanschriften);

        /// <summary>
        /// The flag defaults to false, so a call without arguments does not request
        /// StandardlieferanschriftNeusetzen.
        /// </summary>
        void LieferanschriftenLöschen(bool StandardlieferanschriftNeusetzen = false);

        bool MarkiereHauptbelegAlsGesperrt(int HauptbelegID);

        /// <summary>
        /// Both overloads use out parameters, so every implementation must assign IstBezahlt and
        /// GezahlterBetrag (and the list in this one) before returning, even when it returns false.
        /// </summary>
        bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, out List<ProformaRechnungen> ProformaRechnung);

        bool ProformarechnungFinden(out bool IstBezahlt, out decimal GezahlterBetrag, int PosID);

        void UpdateStats(bool Verify);

        bool GaebModus { get; set; }

        GAEB.GAEBInfo.GAEBversion GaebVersion { get; set; }

        void BelegVerifizieren();

        void AddWarning(string S, KonsistenzFehlerTyp Typ);

        WindowsControlLibrary.Belege.TypSchlüssel TypSchlüssel { get; set; }
        
        /// <summary>
        /// Returns IEcoDmsDokument items, the same element type that IEcoDmsClient.VerknüpfeDoks
        /// accepts in its Dokumente list.
        /// </summary>
        List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> EcodmsDokumenteLaden();

        bool ERechnungenvorhanden();

        WindowsControlLibrary.Belege.BelegTyp[] VorgängerBelegTypen();

    }

    /// <summary>
    /// Its Token is the type the IBeleg Token-taking members use, so a form's token fits
    /// QueryEditmode, LeaveEditmode and SetRowLockerToken without conversion.
    /// </summary>
    public interface IBelegFormular
    {
        Token Token { get; }
    }
}
