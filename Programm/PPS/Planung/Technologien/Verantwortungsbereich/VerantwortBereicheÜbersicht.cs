/*
 * Builds one read-only overview row for each unfinished responsibility area. Each row joins the
 * area with its assigned user, its organisational unit, its technology and that technology's last
 * editor. The static getVerantwortungsbereichÜbersicht runs a single query, optionally narrowed to
 * one user, and writes the private fields of fresh instances directly from the reader, because the
 * properties expose only getters. The parameterless constructor leaves every field at its default.
 * An instance not built by that method therefore reads as zero IDs, null strings, a null date and
 * a null status.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using PersonalModul.Unternehmensstruktur;
using PPS.Planung.Technologien.Verantwortungsbereich;

namespace PPS.Planung.Technologien.Verantwortungsbereich
{
    /// <summary>
    /// Die Klasse stellt ein Verantwortbereich für die Übersicht aller Technologien dar.
    /// </summary>
    public class VerantwortBereicheÜbersicht
    {
        /// <summary>
        /// ID of the technology the area belongs to, read null-safely because the technology comes
        /// from a left join.
        /// </summary>
        private int technologieID;
        private string technologieNummer;
        private string technologieBezeichnung;
        private ZephirDate techAngelegtDatum;
        /// <summary>
        /// User name, surname and first name of the technology's last editor, taken from the second
        /// User join on Technologie.bearbeiter.
        /// </summary>
        private string userNameLetzterBearbeiter;
        private string nameLetzterBearbeiter;
        private string vNameLetzterBearbeiter;
        private int verantwortungsbereichID;
        private string verantwortbereichTätigkeit;
        private StatusVerantwortungsBereich verantwortbereichStatus;
        /// <summary>
        /// Name fields of the user assigned to the area itself (the first User join), kept apart
        /// from the technology's last editor above.
        /// </summary>
        private string berarbeiterUserName;
        private string bearbeiterName;
        private string bearbeiterVName;
        /// <summary>
        /// Unit name already reduced from its stored ZJson text to the string for the session's ISO
        /// code.
        /// </summary>
        private string bereichBezeichnung;
        /// <summary>
        /// Eigenschaft für die technologieID.
        /// </summary>
        public int TechnologieID
        {
            get
            {
                return this.technologieID;
            }
        }

        /// <summary>
        /// Eigenschaft für die Technologienummer
        /// </summary>
        public string TechnologieNummer
        {
            get
            {
                return this.technologieNummer;
            }
        }

        /// <summary>
        /// Eigenschaft für die Technologiebezeichnung.
        /// </summary>
        public string TechnologieBezeichnung
        {
            get
            {
                return this.technologieBezeichnung;
            }
        }

        /// <summary>
        /// Eigenschaft für das Angelegt am Datum einer Technologie.
        /// </summary>
        public ZephirDate TechAngelegtDatum
        {
            get
            {
                return this.techAngelegtDatum;
            }
        }

        /// <summary>
        /// Eigenschaft für den "Usernamen" des letzten Bearbeiters einer Technologie.
        /// </summary>
        public string UserNameLetzterBearbeiter
        {
            get
            {
                return this.userNameLetzterBearbeiter;
            }
        }

        /// <summary>
        /// Eigenschaft für den Namen des letzten Bearbeiters einer Technologie.
        /// </summary>
        public string NameLetzterBearbeiter
        {
            get
            {
                return this.nameLetzterBearbeiter;
            }
        }

        /// <summary>
        /// Eigenschaft für den Vornamen des letzten Bearbeiters einer Technologie.
        /// </summary>
        public string VNameLetzterBearbeiter
        {
            get
            {
                return this.vNameLetzterBearbeiter;
            }
        }

        /// <summary>
        /// Eigenschaft für die VerantwortungsbereichID 
        /// </summary>
        public int VerantwortungsbereichID
        {
            get
            {
                return this.verantwortungsbereichID;
            }
        }

        /// <summary>
        /// Eigenschaft für die Tätigkeit des zugehörigen Verantwortungsbereichs.
        /// </summary>
        public string VerantwortbereichTätigkeit
        {
            get
            {
                return this.verantwortbereichTätigkeit;
            }
        }

        /// <summary>
        /// Eigenschaft für den Status des zugehörigen Verantwortungsbereichs.
        /// </summary>
        public StatusVerantwortungsBereich VerantwortbereichStatus
        {
            get
            {
                return this.verantwortbereichStatus;
            }
        }

        /// <summary>
        /// Eigenschaft für den "Usernamen" des Bearbeiters des Verantwortungsbereichs.
        /// </summary>
        public string BerarbeiterUserName
        {
            get
            {
                return this.berarbeiterUserName;
            }
        }

        /// <summary>
        /// Eigenschaft für den Namen des Bearbeiters des Verantwortungsbereichs.
        /// </summary>
        public string BearbeiterName
        {
            get
            {
                return this.bearbeiterName;
            }
        }

        /// <summary>
        /// Eigenschaft für den Vornamen des Bearbeiters des Verantwortungsbereichs.
        /// </summary>
        public string BearbeiterVName
        {
            get
            {
                return this.bearbeiterVName;
            }
        }

        /// <summary>
        /// Eigenschaft die die vollen Namen eines Bearbeiters liefert.
        /// </summary>
        public string BearbeiterVollname
        {
            get
            {
                // Joins first name and surname with one space when both are present; for example,
                // first name "F" and surname "S" give "F S". With only one present, that one is
                // returned, and with neither the result is an empty string rather than null.
                if (!string.IsNullOrEmpty(this.bearbeiterVName) && !string.IsNullOrEmpty(this.bearbeiterName))
                {
                    return this.bearbeiterVName + " " + this.bearbeiterName;
                }
                else if (!string.IsNullOrEmpty(this.bearbeiterVName))
                {
                    return this.bearbeiterVName;
                }
                else if (!string.IsNullOrEmpty(this.bearbeiterName))
                {
                    return this.bearbeiterName;
                }
                return "";
            }
        }

        /// <summary>
        /// Eigenschaft für die Bezeichnung des Bereichs des Verantwortungsbereichs.
        /// </summary>
        public string BereichBezeichnung
        {
            get
            {
                return this.bereichBezeichnung;
            }
        }
        
        /// <summary>
        /// Generischer Konstruktor (nötig z.B. für XmlSerializer).
        /// </summary>
        public VerantwortBereicheÜbersicht()
        {
        }
        /// <summary>
        /// quasi ein property für die verantwortungsbereichliste.
        /// </summary>
        /// <param name="bearbeiter">Der Bearbeiter der verantwortbereiche.</param>
        /// <returns>verantwortungsbereichliste.</returns>
        public static ArrayList getVerantwortungsbereichÜbersicht(User bearbeiter)
        {
            try
            {
                // Left joins keep an area even when its assigned user, unit, technology or
                // technology editor row is missing; the corresponding aliased columns are then
                // null.
                string qeryString = "SELECT v.technologieid as vTechnologieID, " + 
                    "v.aTaetigkeit as vTaetigkeit, v.verantwortbereichid as vID, v.eStatus as vStatus, " + 
                    "u.aName as uName, u.avName as uVName, u.aUserName as uUserName, b.aBez as bBezeichnung, " +
                    "t.aTechnologieNummer as TechnologieNummer, t.aBezeichnung as tBez, t.dateAngelegtAm as tAngelegt, " +
                    "u2.aName as u2Name, u2.avName as u2VName, u2.aUserName as u2UserName " +
                    "FROM verantwortungsbereich v left join User u on v.bearbeiterID = u.UserID " +
                    "left join bereiche b on b.BereicheID = v.BereicheID " +
                    "left join Technologie t on v.TechnologieID = t.TechnologieID " +
                    "left join User u2 on u2.UserID = t.bearbeiter";
                string tmp;
                // With a user, an area matches when it is assigned to that user directly or to the
                // unit of that user's personnel record. The subquery must yield at most one row
                // for the equality test to work. Both branches keep only areas whose status is
                // Unfertig.
                if (bearbeiter != null)
                {
                    tmp = " where (v.bearbeiterID = " + bearbeiter.UserID.ToString() +
                                    " or v.BereicheID = (SELECT pe.BereichID from User us left join Personal pe on us.PersID = pe.PersID where us.UserID= "
                                    + bearbeiter.UserID.ToString() +
                                    ")) and v.eStatus = " + StatusVerantwortungsBereich.Unfertig.ID.ToString();
                }
                else
                {
                    // Without a user, every unfinished area of every user and unit is listed.
                    tmp = " where v.eStatus = " + StatusVerantwortungsBereich.Unfertig.ID.ToString();
                }

                qeryString = qeryString + tmp;

                ArrayList returnCollection = new ArrayList();
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(qeryString))
                {
                    // The ISO code comes from the session's current user, not from the bearbeiter
                    // argument, and is read once before the loop for all unit names.
                    IsoCode isoCode = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;
                    while (reader.Read())
                    {
                        // Fields are assigned directly because the public properties have no
                        // setters.
                        VerantwortBereicheÜbersicht newVerBÜ = new VerantwortBereicheÜbersicht();
                        newVerBÜ.technologieID = reader.GetNullsafeInt("vTechnologieID");
                        newVerBÜ.technologieNummer = reader.GetString("TechnologieNummer");
                        newVerBÜ.technologieBezeichnung = reader.GetString("tBez");
                        newVerBÜ.techAngelegtDatum = reader.GetZephirDate("tAngelegt");
                        newVerBÜ.userNameLetzterBearbeiter = reader.GetString("u2UserName");
                        newVerBÜ.nameLetzterBearbeiter = reader.GetString("u2Name");
                        newVerBÜ.vNameLetzterBearbeiter = reader.GetString("u2VName");
                        // The area's own key and status come from the unjoined table and are read
                        // with GetInt32, not the null-safe variant used for vTechnologieID.
                        newVerBÜ.verantwortungsbereichID = reader.GetInt32("vID");
                        newVerBÜ.verantwortbereichTätigkeit = reader.GetString("vTaetigkeit");
                        // Maps the stored number back to a static StatusVerantwortungsBereich
                        // instance; because of the WHERE clause, every returned row has Unfertig
                        // (0).
                        newVerBÜ.verantwortbereichStatus = StatusVerantwortungsBereich.GetByID(reader.GetInt32("vStatus"));
                        newVerBÜ.berarbeiterUserName = reader.GetString("uUserName");
                        newVerBÜ.bearbeiterName = reader.GetString("uName");
                        newVerBÜ.bearbeiterVName = reader.GetString("uVName");
                        // The unit name column is parsed as ZJson and reduced to the string for
                        // the session's ISO code.
                        newVerBÜ.bereichBezeichnung = new DatabaseLibrary.JSON.ZJson(isoCode, reader.GetString("bBezeichnung")).GetString();
                        returnCollection.Add(newVerBÜ);
                    }
                }
                // An empty list, not null, is returned when no area matches.
                return returnCollection;
            }
            catch
            {
                // Any failure, in the query or while mapping a row, becomes one translated message
                // without the original exception as inner exception, and rows already read are
                // discarded.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Verantwortungsbereiche."));
            }
        }
    }
}
