using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

using DatabaseLibrary;

using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Pakete
{
    /// <summary>
    /// Objekte dieser Klasse stellen einen Protokolleinträg eines 4905-Imports dar.
    /// Es wird zwischen NEU und ÄNDERUNG unterschieden.
    /// </summary>
    public class VDA4905ImportHistorie
    {
        public const int NEU = 0;
        public const int ÄNDERUNG = 1;
        public const int ALLE = -1;


        int wawiAuftragID = -1;

        DateTime dfüDatum;
        int dfüNummer;
        int id;
        DateTime importZeit;
        int kundenID;
        DateTime lieferDatum;
        WertEinheit mengeAlt;
        WertEinheit mengeDifferenz;
        WertEinheit mengeNeu;
        bool änderung;

        int belegPosID;
        string auftragsnummer;
        string sachnummer;
        string vdaAbladestelle;
        string vdaWerk;
        int variantenID;

        /// <summary>
        /// Initialisiert eine neue Instanz der VDA4905ImportHistorie-Klasse. 
        /// </summary>
        private VDA4905ImportHistorie() { }

        /// <summary>
        /// Initialisiert eine neue Instanz der VDA4905ImportHistorie-Klasse. 
        /// </summary>
        /// <param name="KundenID">Die Wawi-Datenbank-ID des Kunden, von dem der Import stammt</param>
        /// <param name="VariantenID">Die Wawi-Datenbank-ID der Fahrzeugvariante, zu welcher der Import gehört</param>
        /// <param name="BelegPosID">Die Wawi-Datenbank-ID der dem Satz zugrundeliegenden Bestellartikelposition</param>
        /// <param name="Sachnummer">Die Sachnummer des ausgewiesenen Artikels</param>
        /// <param name="Auftragsnummer">Die Auftragsnummer des ausgewiesenen Artikels beim Kunden</param>
        /// <param name="MengeAlt">Die alte Liefermenge (Mengeneinheit ist enthalten).</param>
        /// <param name="MengeNeu">Die neue Liefermenge (Mengeneinheit ist enthalten)</param>
        /// <param name="LieferDatum">Das Liefersdatum des übermittelten Bestell- bzw. des geänderten Bestellsatzes</param>
        /// <param name="ImportZeit">Datum und Zeit, an denen der Import durchgeführt wurde</param>
        /// <param name="DfüDatum">Das Datum des führenden Datensatzes an dem die gegenständliche Änderung bzw. Neuverbuchung des Bestellsatzes angetroffen wird</param>
        /// <param name="DfüNummer">Die Nummer des führenden Datensatzes an dem die gegenständliche Änderung bzw. Neuverbuchung des Bestellsatzes angetroffen wird</param>
        /// <param name="Änderung">True, wenn an einem bestehenden Bestellsatz eine Änderungsanforderung importiert wurde</param>
        /// <param name="VdaWerk">Die im VDA-Datensatz enthaltene Werkskennzeichnung (nur als Protokollinformation)</param>
        /// <param name="VdaAbladestelle">Die im VDA-Datensatz enthaltene Abladestellennr (nur als Protokollinformation)</param>
        public VDA4905ImportHistorie(int KundenID, int VariantenID, int BelegPosID, string Sachnummer,
            string Auftragsnummer, WertEinheit MengeAlt, WertEinheit MengeNeu,
            DateTime LieferDatum, DateTime ImportZeit, DateTime DfüDatum, int DfüNummer,
            bool Änderung, string VdaWerk, string VdaAbladestelle)
        {
            // id starts at 0 (the value of NEU, not a row id); the row id is only set by Load, so
            // Delete on an unsaved entry targets ImportHistorieID=0.
            this.id = NEU;
            this.kundenID = KundenID;
            this.variantenID = VariantenID;
            this.belegPosID = BelegPosID;
            this.sachnummer = Sachnummer;
            this.auftragsnummer = Auftragsnummer;
            this.mengeAlt = MengeAlt;
            this.mengeNeu = MengeNeu;
            this.lieferDatum = LieferDatum;
            this.importZeit = ImportZeit;
            this.dfüDatum = DfüDatum;
            this.dfüNummer = DfüNummer;
            this.änderung = Änderung;
            this.vdaWerk = VdaWerk;
            this.vdaAbladestelle = VdaAbladestelle;
        }

        /// <summary>
        /// Das Datum des übermittelnden Datensatzes der Änderung
        /// </summary>
        public DateTime DFÜdatum { get { return this.dfüDatum; } }

        /// <summary>
        /// Zeitpunkt des Imports-
        /// </summary>
        public DateTime ImportZeit { get { return this.importZeit; } }

        /// <summary>
        /// Die neue Lieferzeit
        /// </summary>
        public DateTime LieferDatum { get { return this.lieferDatum; } }

        /// <summary>
        /// Die alte Liefermenge (Mengeneinheit ist enthalten).
        /// </summary>
        public WertEinheit MengeAlt { get { return this.mengeAlt; } }

        /// <summary>
        /// Die Differenz zwischen neuer und alter Menge. Muss die selbe Kategorie (Stk, Kg oder Meter) aufweisen.
        /// </summary>
        public WertEinheit MengeDifferenz
        {
            get
            {
                // A null AktEinheit on either side, or Stk against Kg, leaves the difference null,
                // so callers must handle a null result.
                if (this.mengeDifferenz == null &&
                    this.mengeAlt.AktEinheit != null &&
                    this.mengeNeu.AktEinheit != null &&
                    this.mengeAlt.AktEinheit.Kategorie == this.mengeNeu.AktEinheit.Kategorie)
                {
                    // Only computed when both quantities carry a unit of the same category;
                    // otherwise the property stays null. The result is cached, so later changes to
                    // the operands would not be reflected.
                    this.mengeDifferenz = this.mengeNeu - this.mengeAlt;
                }
                return this.mengeDifferenz;
            }
        }

        /// <summary>
        /// Die neue Liefermenge (Mengeneinheit ist enthalten)
        /// </summary>
        public WertEinheit MengeNeu { get { return this.mengeNeu; } }

        /// <summary>
        /// Wahr, wenn die VDA-Nachricht eine Änderung einer schon bestehenden
        /// Bestellzeile enthielt.
        /// </summary>
        public bool Änderung { get { return this.änderung; } }

        /// <summary>
        /// Die Wawi-Datenbank-ID der dem Satz zugrundeliegenden Bestellartikelposition
        /// </summary>
        public int BelegPosID { get { return this.belegPosID; } }

        /// <summary>
        /// Die Nummer des übermittelnden Datensatzes für die Änderung 
        /// </summary>
        public int DFÜnummer { get { return this.dfüNummer; } }

        /// <summary>
        /// Die Wawi-Datenbank-ID dieses Protokolleintrags.
        /// </summary>
        public int ID { get { return this.id; } }

        /// <summary>
        /// Die Wawi-Datenbank-ID des Kunden, von dem der Import stammt
        /// </summary>
        public int KundenID { get { return this.kundenID; } }

        /// <summary>
        /// Die Wawi-Datenbank-ID der Fahrzeugvariante, zu welcher der Import gehört
        /// </summary>
        public int VariantenID { get { return this.variantenID; } }

        public int WawiAuftragID
        {
            get
            {
                // -1 marks "not yet looked up"; setting 0 before the query means a missing
                // position or a failed read is not retried on the next access.
                if (wawiAuftragID == -1)
                {
                    wawiAuftragID = 0;
                    // Without a positive position id there is nothing to resolve, and 0 is
                    // returned.
                    if (belegPosID > 0)
                        using (IDataReaderEx dr =
                            DbConnection.Current.getResultReaderEx(
                            "SELECT BestellungID FROM bestellungartikelpositionen WHERE BestellungartikelPositionenID=" + belegPosID.ToString()))
                        {
                            if (dr.Read())
                                wawiAuftragID = dr.GetNullsafeInt("BestellungID", 0);
                        }
                }
                return wawiAuftragID;
            }
        }

        public string Auftragsnummer { get { return this.auftragsnummer; } }

        private static string DBinsert
        {
            get
            {
                // The column order must match DBinsertValues exactly, since the values are
                // appended positionally.
                return "(KundenID,VariantenID,BestellungartikelPositionenID,aSachnummer,aBestNr," +
                    "fpMengeAlt,fpMengeAltWE,fpMengeNeu,fpMengeNeuWE,dateLiefer,dateImport,dateDFUe,DFUeNr," +
                    "eTyp,aWerk,aAblst)";
            }
        }

        private string DBinsertValues
        {
            get
            {
                // IDs of 0 are written as NULL so that a missing customer, variant or position
                // does not point at a nonexistent row.
                return "(" + (kundenID == 0 ? "NULL" : kundenID.ToString()) + "," +
                    (variantenID == 0 ? "NULL" : variantenID.ToString()) + "," +
                    (belegPosID == 0 ? "NULL" : belegPosID.ToString()) + ",'" +
                    DbTools.Escape(sachnummer) + "','" + DbTools.Escape(auftragsnummer) + "','" +
                    mengeAlt.Wert.ToString(CultureInfo.InvariantCulture) + "'," +
                    (mengeAlt.AktEinheit == null ? "NULL" : mengeAlt.AktEinheit.ID.ToString()) + ",'" +
                    mengeNeu.Wert.ToString(CultureInfo.InvariantCulture) + "'," +
                    (mengeNeu.AktEinheit == null ? "NULL" : mengeNeu.AktEinheit.ID.ToString()) + ",'" +
                    DbTools.DateTimeToDBValue(lieferDatum) + "','" +
                    DbTools.DateTimeToDBValue(importZeit) + "'," + DbTools.DateToDBValue(dfüDatum) + "," +
                    dfüNummer.ToString() +
                    (änderung ? ",1,'" : ",0,'") + DbTools.Escape(vdaWerk) + "','" +
                    DbTools.Escape(vdaAbladestelle) + "')";
            }
        }

        public string Sachnummer { get { return this.sachnummer; } }
        public string VDAabladestelle { get { return this.vdaAbladestelle; } }
        public string VDAWerk { get { return this.vdaWerk; } }

        /// <summary>
        /// Löscht den Datensatz in der Datenbank
        /// </summary>
        public void Delete() { DbConnection.Current.nonquery("DELETE FROM vda4905importhistorie WHERE ImportHistorieID=" + this.id.ToString()); }

        /// <summary>
        /// Löscht die bis zu bestimmten Datum importierten Datensätze protokolldatensätze
        /// </summary>
        public static void Delete(DateTime Bis) { DbConnection.Current.nonquery("DELETE FROM vda4905importhistorie WHERE dateImport<'" + DbTools.DateTimeToDBValue(Bis) + "'"); }

        /// <summary>
        /// Lädt die zu bestimmten Kriterien passenden Historien-Datensätzel
        /// </summary>
        /// <param name="KundenID">Kennung des Kunden (0 für alle)</param>
        /// <param name="VariantenID">Kennung der Variante (0 für alle)</param>
        /// <param name="WawiAuftragID">Kennung des Kunden-Wawi-Auftrages (0 für alle)</param>
        /// <param name="Sachnummer">Sachnummer des Importartikels (Null für alle)</param>
        /// <param name="Auftragsnummer">Auftragsnummer-Auftragsnummer (Null für alle)</param>
        /// <param name="LieferDatumVon">Liefersdatum von (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="LieferDatumBis">Liefersdatum bis (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="ImportZeitVon">Importzeitpunkt von (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="ImportZeitBis">Importzeitpunkt bis (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="DfüDatumVon">DFÜ-Datum von (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="DfüDatumBis">DFÜ-Datum bis (MinValue oder MaxValue für unbeschränkt)</param>
        /// <param name="DfüNummerVon">DFÜ-Nummer von (-1 für unbeschränkt)</param>
        /// <param name="DfüNummerBis">DFÜ-Nummer bis (-1 für unbeschränkt)</param>
        /// <param name="Änderung">0 neue Belege, 1 Änderungsbelege, -1 alle</param>
        /// <param name="VdaWerk">Werk-Protokollinformation des importierten VDA-Datensatzes (Null für alle)</param>
        /// <param name="VdaAbladestelle">Abladestelle-Protokollinformation des importierten VDA-Datensatzes (Null für alle)</param>
        public static List<VDA4905ImportHistorie> Load(
            int KundenID, int VariantenID, int WawiAuftragID, string Sachnummer, string Auftragsnummer,
            DateTime LieferDatumVon, DateTime LieferDatumBis, DateTime ImportZeitVon, DateTime ImportZeitBis,
            DateTime DfüDatumVon, DateTime DfüDatumBis, int DfüNummerVon, int DfüNummerBis,
            int Änderung, string VdaWerk, string VdaAbladestelle
            )
        {
            // Every active filter appends "condition AND "; the trailing connector is removed
            // afterwards.
            string SQL = "SELECT * FROM vda4905importhistorie WHERE ";
            if (KundenID > 0) SQL += "KundenID=" + KundenID.ToString() + " AND ";
            if (VariantenID > 0) SQL += "VariantenID=" + VariantenID.ToString() + " AND ";
            if (WawiAuftragID > 0)
                SQL += "BestellungartikelPositionenID IN (SELECT BestellungartikelPositionenID FROM bestellungartikelpositionen WHERE BestellungID=" +
                    WawiAuftragID.ToString() + ") AND ";
            if (Sachnummer != null) SQL += "aSachnummer='" + DbTools.Escape(Sachnummer) + "' AND ";
            if (Auftragsnummer != null) SQL += "aBestNr='" + DbTools.Escape(Auftragsnummer) + "' AND ";
            if (LieferDatumVon != DateTime.MinValue && LieferDatumVon != DateTime.MaxValue) SQL += "dateLiefer>='" + DbTools.DateTimeToDBValue(LieferDatumVon) + "' AND ";
            if (LieferDatumBis != DateTime.MinValue && LieferDatumBis != DateTime.MaxValue) SQL += "dateLiefer<='" + DbTools.DateTimeToDBValue(LieferDatumBis) + "' AND ";
            if (ImportZeitVon != DateTime.MinValue && ImportZeitVon != DateTime.MaxValue) SQL += "dateImport>='" + DbTools.DateTimeToDBValue(ImportZeitVon) + "' AND ";
            if (ImportZeitBis != DateTime.MinValue && ImportZeitBis != DateTime.MaxValue) SQL += "dateImport<='" + DbTools.DateTimeToDBValue(ImportZeitBis) + "' AND ";
            // DFÜ dates are compared without quotes, matching how DBinsertValues writes them.
            if (DfüDatumVon != DateTime.MinValue && DfüDatumVon != DateTime.MaxValue) SQL += "dateDFUe>=" + DbTools.DateToDBValue(DfüDatumVon) + " AND ";
            if (DfüDatumBis != DateTime.MinValue && DfüDatumBis != DateTime.MaxValue) SQL += "dateDFUe<=" + DbTools.DateToDBValue(DfüDatumBis) + " AND ";
            // Only values above 0 filter, so 0 also means unrestricted, not just -1.
            if (DfüNummerVon > 0) SQL += "DFUeNr>=" + DfüNummerVon.ToString() + " AND ";
            if (DfüNummerBis > 0) SQL += "DFUeNr<=" + DfüNummerBis.ToString() + " AND ";
            if (VdaWerk != null) SQL += "aWerk='" + DbTools.Escape(VdaWerk) + "' AND ";
            if (VdaAbladestelle != null) SQL += "aAblst='" + DbTools.Escape(VdaAbladestelle) + "' AND ";
            // For any other value (ALLE = -1) no type condition is added, and the string ends in "
            // AND " or " WHERE ".
            if (Änderung == NEU)
                SQL += "eTyp=0";
            else if (Änderung == ÄNDERUNG)
                SQL += "eTyp=1";
            // Removes the dangling " AND " (5 characters) or, if no filter was set, the whole "
            // WHERE " (7 characters), so all rows are returned.
            if (SQL.EndsWith(" AND "))
                SQL = SQL.Substring(0, SQL.Length - 5);
            else if (SQL.EndsWith(" WHERE "))
                SQL = SQL.Substring(0, SQL.Length - 7);
            List<VDA4905ImportHistorie> res = new List<VDA4905ImportHistorie>();
            using (IDataReaderEx dr =
                DbConnection.Current.getResultReaderEx(SQL))
            {
                while (dr.Read())
                {
                    VDA4905ImportHistorie hd = new VDA4905ImportHistorie();
                    hd.id = dr.GetInt32("ImporthistorieID");
                    hd.kundenID = dr.GetNullsafeInt("KundenID", 0);
                    hd.variantenID = dr.GetNullsafeInt("VariantenID", 0);
                    hd.belegPosID = dr.GetNullsafeInt("BestellungartikelPositionenID", 0);
                    hd.sachnummer = dr.GetString("aSachnummer");
                    hd.auftragsnummer = dr.GetString("aBestNr");
                    hd.mengeAlt = dr.GetWertEinheit("fpMengeAlt");
                    hd.mengeNeu = dr.GetWertEinheit("fpMengeNeu");
                    hd.lieferDatum = dr.GetDateTime("dateLiefer");
                    hd.importZeit = dr.GetDateTime("dateImport");
                    hd.dfüDatum = dr.GetDateTime("dateDFUe");
                    hd.dfüNummer = dr.GetInt32("DFUeNr");
                    // Only eTyp 1 counts as a change; any other stored value reads back as new.
                    hd.änderung = dr.GetInt16("eTyp") == 1;
                    hd.vdaWerk = dr.GetString("aWerk");
                    hd.vdaAbladestelle = dr.GetString("aAblst");
                    res.Add(hd);
                }
            }
            return res;
        }

        /// <summary>
        /// Sends multi-row INSERTs of at most 20 rows each; for example, 45 entries give three
        /// statements with 20, 20 and 5 rows. An empty list sends nothing.
        /// </summary>
        public static void Save(List<VDA4905ImportHistorie> Liste)
        {
            string a = DBinsert;
            StringBuilder sb = null;
            // nue signals that a new INSERT header has to be started before the next value tuple.
            bool nue = true;
            for (int q = 0; q < Liste.Count; q++)
            {
                if (nue)
                {
                    sb = new StringBuilder();
                    sb.Append("INSERT INTO vda4905importhistorie ");
                    sb.Append(a);
                    sb.Append(" VALUES \n");
                    nue = false;
                }
                else
                    sb.Append(",\n");

                sb.Append(Liste[q].DBinsertValues);

                //sammeln von Datensätze und senden in kleineren Gruppen
                if (((q + 1) % 20) == 0 || q + 1 == Liste.Count)
                {
                    DbConnection.Current.nonquery(sb.ToString());
                    nue = true;
                }
            }

        }
    }
}
