/*
 * Maps the fertigungsauftrag table with one readonly TableColumn field per column. All fields are
 * created in the constructor against this instance and the caller's alias. AuftragID is the
 * auto-incremented primary key. Fields are declared and constructed in the same order, so
 * comparing the two lists shows a missing or extra column. Several field names differ in case from
 * their column strings, and only the strings decide which column is named.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Datenbankimplementierung für Fertigungsaufträge.
    /// </summary>
    public sealed class FertigungsauftragTable : Table
    {
        public readonly TableColumn AuftragID;
        public readonly TableColumn TechnologieID;
        public readonly TableColumn OriginalTechnologieID;
        /// <summary>
        /// Four quantity columns each have a companion column with the same name plus WE:
        /// fpSollmenge, fpZusatzmenge, fpMinSollmenge and fpAusschuss. Each pair is declared and
        /// constructed side by side.
        /// </summary>
        public readonly TableColumn fpSollmenge;
        public readonly TableColumn fpSollmengeWE;
        public readonly TableColumn fpZusatzmenge;
        public readonly TableColumn fpZusatzmengeWE;
        public readonly TableColumn eArt;
        public readonly TableColumn eStatus;
        public readonly TableColumn aAuftragNummer;
        public readonly TableColumn dateAngelegt;
        public readonly TableColumn dateEinzusteuernBis;
        public readonly TableColumn dateEingesteuert;
        public readonly TableColumn dateFruehester;
        public readonly TableColumn dateSpaetester;
        public readonly TableColumn dateWunschStart;
        public readonly TableColumn dateWunschFertig;
        public readonly TableColumn dateFertiggestellt;
        public readonly TableColumn dateMHD;
        public readonly TableColumn dtLiefertermin;
        public readonly TableColumn bLohnschein;
        public readonly TableColumn bMaterialschein;
        public readonly TableColumn bKooperation;
        public readonly TableColumn bDurchlauf;
        public readonly TableColumn Bearbeiter;
        public readonly TableColumn bArchiv;
        public readonly TableColumn VersionHash;
        public readonly TableColumn bFertigungsauftragTyp;
        public readonly TableColumn eAuftragsmodus;
        /// <summary>
        /// Root, Lft and Rgt are PascalCase fields over the lowercase column strings root, lft and
        /// rgt.
        /// </summary>
        public readonly TableColumn Root;
        public readonly TableColumn Lft;
        public readonly TableColumn Rgt;
        public readonly TableColumn aZeichnungsNummer;
        /// <summary>
        /// VorkalkulationID maps to the column string vorkalkulationID, which starts with a
        /// lowercase letter.
        /// </summary>
        public readonly TableColumn VorkalkulationID;
        public readonly TableColumn LangtextID;
        public readonly TableColumn eAusschussStrategie;
        public readonly TableColumn xDruckoption;
        public readonly TableColumn fpMinSollmenge;
        public readonly TableColumn fpMinSollmengeWE;
        /// <summary>
        /// ParentFAPID and ParentFAP are two separate columns, and each has its own field.
        /// </summary>
        public readonly TableColumn ParentFAPID;
        public readonly TableColumn ParentFAP;
        public readonly TableColumn aVersion;
        public readonly TableColumn dateVersionVon;
        public readonly TableColumn aBez2;
        public readonly TableColumn ErstelltVon;
        public readonly TableColumn Optionen;
        public readonly TableColumn fpAusschuss;
        public readonly TableColumn fpAusschussWE;
        public readonly TableColumn WerkbereichID;
        public readonly TableColumn bPackanweisung;
        public readonly TableColumn PackplanID;
        /// <summary>
        /// FAZeit, MaschZeit and LohnZeit match their column strings exactly, unlike the
        /// case-shifted fields above.
        /// </summary>
        public readonly TableColumn FAZeit;
        public readonly TableColumn MaschZeit;
        public readonly TableColumn LohnZeit;
        public readonly TableColumn bRestriktiveBDE;
        public readonly TableColumn bMuster;
        public readonly TableColumn bFix;
        public readonly TableColumn dateFaStart;
        public readonly TableColumn dateFaEnde;
        /// <summary>
        /// Readonly fields can only be assigned here. A new column therefore needs both a field
        /// declaration and a line in this constructor, and a declared field left unassigned stays
        /// null.
        /// </summary>
        public FertigungsauftragTable(string alias) : base("fertigungsauftrag", alias)
        {
            AuftragID = new TableColumn(this, "AuftragID");
            // If PrimaryKey were assigned before AuftragID is created, it would store null.
            PrimaryKey = AuftragID;
            // AutoIncrement is set together with the key, in the same order as the other
            // auto-incremented tables in this folder.
            AutoIncrement = true;
            TechnologieID = new TableColumn(this, "TechnologieID");
            OriginalTechnologieID = new TableColumn(this, "OriginalTechnologieID");
            fpSollmenge = new TableColumn(this, "fpSollmenge");
            fpSollmengeWE = new TableColumn(this, "fpSollmengeWE");
            fpZusatzmenge = new TableColumn(this, "fpZusatzmenge");
            fpZusatzmengeWE = new TableColumn(this, "fpZusatzmengeWE");
            eArt = new TableColumn(this, "eArt");
            eStatus = new TableColumn(this, "eStatus");
            aAuftragNummer = new TableColumn(this, "aAuftragNummer");
            dateAngelegt = new TableColumn(this, "dateAngelegt");
            dateEinzusteuernBis = new TableColumn(this, "dateEinzusteuernBis");
            dateEingesteuert = new TableColumn(this, "dateEingesteuert");
            dateFruehester = new TableColumn(this, "dateFruehester");
            dateSpaetester = new TableColumn(this, "dateSpaetester");
            dateWunschStart = new TableColumn(this, "dateWunschStart");
            dateWunschFertig = new TableColumn(this, "dateWunschFertig");
            dateFertiggestellt = new TableColumn(this, "dateFertiggestellt");
            dateMHD = new TableColumn(this, "dateMHD");
            dtLiefertermin = new TableColumn(this, "dtLiefertermin");
            bLohnschein = new TableColumn(this, "bLohnschein");
            bMaterialschein = new TableColumn(this, "bMaterialschein");
            bKooperation = new TableColumn(this, "bKooperation");
            bDurchlauf = new TableColumn(this, "bDurchlauf");
            Bearbeiter = new TableColumn(this, "Bearbeiter");
            bArchiv = new TableColumn(this, "bArchiv");
            VersionHash = new TableColumn(this, "VersionHash");
            bFertigungsauftragTyp = new TableColumn(this, "bFertigungsauftragTyp");
            eAuftragsmodus = new TableColumn(this, "eAuftragsmodus");
            Root = new TableColumn(this, "root");
            Lft = new TableColumn(this, "lft");
            Rgt = new TableColumn(this, "rgt");
            aZeichnungsNummer = new TableColumn(this, "aZeichnungsNummer");
            VorkalkulationID = new TableColumn(this, "vorkalkulationID");
            LangtextID = new TableColumn(this, "LangtextID");
            eAusschussStrategie = new TableColumn(this, "eAusschussStrategie");
            xDruckoption = new TableColumn(this, "xDruckoption");
            fpMinSollmenge = new TableColumn(this, "fpMinSollmenge");
            fpMinSollmengeWE = new TableColumn(this, "fpMinSollmengeWE");
            ParentFAPID = new TableColumn(this, "ParentFAPID");
            ParentFAP = new TableColumn(this, "ParentFAP");
            aVersion = new TableColumn(this, "aVersion");
            dateVersionVon = new TableColumn(this, "dateVersionVon");
            aBez2 = new TableColumn(this, "aBez2");
            ErstelltVon = new TableColumn(this, "ErstelltVon");
            Optionen = new TableColumn(this, "Optionen");
            fpAusschuss = new TableColumn(this, "fpAusschuss");
            fpAusschussWE = new TableColumn(this, "fpAusschussWE");
            WerkbereichID = new TableColumn(this, "WerkbereichID");
            bPackanweisung = new TableColumn(this, "bPackanweisung");
            PackplanID = new TableColumn(this, "PackplanID");
            FAZeit = new TableColumn(this, "FAZeit");
            MaschZeit = new TableColumn(this, "MaschZeit");
            LohnZeit = new TableColumn(this, "LohnZeit");
            bRestriktiveBDE = new TableColumn(this, "bRestriktiveBDE");
            bMuster = new TableColumn(this, "bMuster");
            bFix = new TableColumn(this, "bFix");
            dateFaStart = new TableColumn(this, "dateFaStart");
            dateFaEnde = new TableColumn(this, "dateFaEnde");

        }
    }
}
