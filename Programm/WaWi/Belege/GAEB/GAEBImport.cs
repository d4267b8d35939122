/*
 * Imports a GAEB tender file (83) into a Beleg, then optionally a price file (84). ImportBeleg
 * picks a reader from the file extension, and for .x83 from the XML default namespace. It also
 * picks a codepage, lets the reader import the file and create the positions, and checks the price
 * keys against the Beleg's item positions before any price is assigned. FülleBeleg is the static
 * entry point: it wraps any exception with the file name and returns the number of positions
 * created. GAEBInfo maps format strings to a version enum and back to short names.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using Daten;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace WaWi.Belege.GAEB
{
	public class GAEBImportBeleg
	{
        /// <summary>
        /// Holds the result of ErzeugePositionen so that FülleBeleg can read it after ImportBeleg
        /// returns. It stays at that value even when the price checks later abort the import.
        /// </summary>
        private int positionenCount;

		public GAEBImportBeleg()
		{
		}

        /// <summary>
        /// Extensions are matched case-sensitively, which works because ImportBeleg lowercases the
        /// path first. Returns null for an unknown extension or an unknown XML namespace, and the
        /// caller reports that as an unsupported format.
        /// </summary>
        public IGAEBImport Datenausgeben83(string Erweiterung, String Datei83, IBeleg Beleg)
        {
            IGAEBImport ziel = null;

			switch (Erweiterung)
			{
				case ".d83":
                    ziel = new GAEB90Data(Beleg);
					break;
				case ".p83":
					ziel = new GAEB2000Data(Beleg);
					break;
				case ".x83":
					// Bei GAEB XML müssen wir die Version der Datei an Hand des Namespace bestimmen
					var root = XElement.Load(Datei83);
					var ns = root.GetDefaultNamespace();

					// Namespaces must match exactly, so any other GAEB XML version falls through
					// to null.
					if (ns.NamespaceName == "http://www.gaeb.de/GAEB_DA_XML/200407")
						ziel = SerializeGaebXml<GAEBXMLData_200407_83>(Datei83, Beleg);
					else if (ns.NamespaceName == "http://www.gaeb.de/GAEB_DA_XML/DA83/3.2")
						ziel = SerializeGaebXml<GAEBXMLData_DA83_32>(Datei83, Beleg);
					else if (ns.NamespaceName == "http://www.gaeb.de/GAEB_DA_XML/DA83/3.3")
						ziel = SerializeGaebXml<GAEBXMLData_DA83_33>(Datei83, Beleg);
					else
						ziel = null;

					break;

				default:
					ziel = null;
					break;
			}

			return (ziel);
        }

        public void ImportBeleg(string Datei83, string Datei84, IBeleg Beleg)
        {
            // Reset so that a reused instance does not report the count of an earlier import.
            this.positionenCount = 0;

            // Datei unbedingt in Kleinbuchstaben --> Umlaute koennen sonst Probleme machen !!!
            Datei83 = Datei83.ToLower();

            // Ermittelung des Qellfomats aus der Dateiendung
            var Erweiterung = Path.GetExtension(Datei83);
            // Derived from the extension: ".d83" gives 850, while ".p83" and ".x83" give 1252.
            var Codepage = GetCodepageFromExtension(Erweiterung);

            // Datei einlesen und entsprechende ByteFormat
            var daten83 = Datenausgeben83(Erweiterung, Datei83, Beleg);

            // Sollte daten83 leer sein, dann ist offenbar kein passendes GAEB-Format ausgewählt
			if (daten83 == null)
			{
				// Returns without throwing, so FülleBeleg completes normally and returns 0.
				VerweisManager.SendMessage(Sprachtools.Translate("Die eingelesene Datei entspricht keinem unterstützten GAEB-Format"), Sprachtools.Translate("Fehler"), MessageType.Error, null, null, MessageOutput.MessageBox);
				return;
			}

            // Import der Positionen
            daten83.ImportArtikelVonDatei(Datei83, Codepage);

            // Erzeugen der Artikelpositionen anhand der Position-Arraylise von Daten
            positionenCount = daten83.ErzeugePositionen(Beleg);

            // The price file is optional; with null, only the positions from the 83 file are
            // created.
            if (Datei84 != null)
            {
                // The price reader is built without a Beleg and replaces the 83 reader in the same
                // variable.
                daten83 = Datenausgeben84(Datei84);
                var matchPos = daten83.ImportPreiseVonDatei(Datei84);

                var bPosCol = Beleg.Positionen.GetArtikelPositionCollection();
                // A count mismatch is tolerated only when the prices match the item positions that
                // are not Bedarfspositionen. Example: 10 item positions, 2 of them
                // Bedarfspositionen, and 8 prices pass; 9 prices abort.
                if (matchPos.Count != bPosCol.Count)
                {
                    // Arikelpositionen ist unvollstaendig. Falls es um Textpositionen geht, so darf es fehlen
                    if (matchPos.Count != bPosCol.Where(aPos => !aPos.IsBedarfsposition).Count())
                    {
                        VerweisManager.SendMessage(Sprachtools.Translate("Die Anzahl der Preise stimmt nicht mit der " +
                            "Anzahl der Positionsnummern überein!"), null, null, null, null, MessageOutput.MessageBox);
                        return;
                    }
                }
                // Every item line except a Bedarfsposition must find its alternative position
                // number among the price keys, so a count match with foreign numbers still aborts
                // before any price is assigned.
                foreach (var aPos in bPosCol)
                {
                    decimal dummy;
                    if (!matchPos.TryGetValue(aPos.BelegPositionsNummerAlternativ, out dummy) && !aPos.IsBedarfsposition)
                    {
                        VerweisManager.SendMessage(Sprachtools.Translate("Ein oder mehrere Positionsnummern aus der Preisdatei" +
                            " stimmen nicht mit den Positionsnummern der Artikelpositionen überein"),
                            null, null, null, null, MessageOutput.MessageBox);
                        return;
                    }
                }

                // Nun die gefundenen Preise in Beleg zuordnen
                daten83.MatchPreiseInBeleg(Beleg, matchPos);
            }
        }

        /// <summary>
        /// XmlSerializer creates the object without the Beleg, so the Beleg is set afterwards. The
        /// stream is disposed before the object is returned.
        /// </summary>
        private IGAEBImport SerializeGaebXml<T>(string datei83, IBeleg beleg)
           where T : IGAEBImport
        {
            // A missing file yields null, which ImportBeleg treats like an unsupported format.
            if (!File.Exists(datei83))
                return null;

            var xmlSerializer = new XmlSerializer(typeof(T));
            // Unknown content is only traced and deserialization continues, so a file with extra
            // nodes still loads; elements missing from the model are simply skipped.
            AttachErrorEventHandlers(xmlSerializer);

            T returnValue;

            using (FileStream fileStream = new FileStream(datei83, FileMode.Open))
            {
                returnValue = (T)xmlSerializer.Deserialize(fileStream);
                returnValue.Beleg = beleg;
            }

            return returnValue;
        }

        private int GetCodepageFromExtension(string extension)
        {
            const int codePageGaeb90 = 850;
            const int codePageDefault = 1252;

            // EndsWith on the lowercased extension: ".d83" gives 850, anything else gives 1252.
            if (extension.EndsWith(".d83"))
                return codePageGaeb90;
            else
                return codePageDefault;
        }

        private void AttachErrorEventHandlers(XmlSerializer xmlSerializer)
        {
            // Event added to the serializer to catch unknown GAEB-nodes.
            xmlSerializer.UnknownNode += (s, e) =>
            {
                Trace.WriteLine(">>> XmlSerialization: Unknown node. " + String.Format("Der Knoten {0} (Z. {1}, Pos. {2}) ist dem verwendeten XML-Model unbekannt.", e.Name, e.LineNumber, e.LinePosition));
            };

            // Event added to the serializer to catch unknown GAEB-nodes.
            xmlSerializer.UnknownElement += ((s, e) =>
            {
                Trace.WriteLine(">>> XmlSerialization: Unknown element. " + String.Format("Das Element {0} (Z. {1}, Pos. {2}) ist dem verwendeten XML-Model unbekannt.", e.Element.Name, e.LineNumber, e.LinePosition));
            });

            // Event added to the serializer to catch unknown GAEB-nodes.
            xmlSerializer.UnknownAttribute += (s, e) =>
            {
                Trace.WriteLine(">>> XmlSerialization: Unknown attribute. " + String.Format("Das Attribut {0} (Z. {1}, Pos. {2}) ist dem verwendeten XML-Model unbekannt.", e.Attr.Name, e.LineNumber, e.LinePosition));
            };

            // Event added to the serializer to catch unknown GAEB-nodes.
            xmlSerializer.UnreferencedObject += (s, e) =>
            {
                Trace.WriteLine(">>> XmlSerialization: Unreferenced object. " +
                     String.Format("Das Element {0} nicht referenziert.", e.UnreferencedObject));
            };

        }

        /// <summary>
        /// Datei84 is not lowercased by ImportBeleg, so the extension is lowercased here. An
        /// unknown extension throws instead of returning null, and FülleBeleg wraps that exception.
        /// For ".x84", one XML reader is used without any namespace check.
        /// </summary>
        public static IGAEBImport Datenausgeben84(string DateiName)
        {
            FileInfo FI = new FileInfo(DateiName);

            IGAEBImport ziel;

            switch (FI.Extension.ToLower())
            {
                case ".d84":
                    ziel = new GAEB90Data(null);
                    break;
                case ".p84":
                    ziel = new GAEB2000Data(null);
                    break;
                case ".x84":
                    ziel = new GAEBXMLData(null);
                    break;

                default:
                    throw new Exception(Sprachtools.Translate("Der Beleg ist kein GAEB-Beleg. Importieren sie eine GAEB-Datei, um den Beleg umzuwandeln."));
            }

            return (ziel);
        }

		/// <summary>
		/// Any exception from the import becomes an ApplicationException whose text holds the file
		/// name and the original message.
		/// </summary>
		public static int FülleBeleg(IBeleg Beleg, string Datei83, string Datei84)
		{
			GAEBImportBeleg tempvar;
			try
			{
				tempvar = new GAEBImportBeleg();

				tempvar.ImportBeleg(Datei83, Datei84, Beleg);
			}
			catch (Exception ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Datei {0} konnte nicht gelesen werden.", Datei83) + "\r\n" + Sprachtools.Translate("Meldung") + ": " + ex.Message);
			}

			return tempvar.positionenCount;
		}
	}
	
	public static class GAEBInfo
    {
        /// <summary>
        /// The implicit values give GAEB2000 = 1 and GAEBXML = 2.
        /// </summary>
        public enum GAEBversion : byte
        {
            GAEB90 = 0,
            GAEB2000,
            GAEBXML,
            GAEB_Manuell = 9,
            NO_GAEB = 255
        }

        public static GAEBversion GetVersion(String Format)
        {
            // Null is treated as an empty string and gives NO_GAEB; case and surrounding blanks
            // are ignored, so " XML " gives GAEBXML.
            var Ziel = (Format ?? "").ToLower().Trim() switch
            {
                "90" => GAEBversion.GAEB90,
                "2000" => GAEBversion.GAEB2000,
                "xml" => GAEBversion.GAEBXML,
                "manuell" => GAEBversion.GAEB_Manuell,
                _ => GAEBversion.NO_GAEB,
            };
            return Ziel;
        }

        public static bool GaebLock(GAEBversion GV)
        {
            // True only for GAEB90, GAEB2000 and GAEBXML.
            return (GV != GAEBversion.NO_GAEB && GV != GAEBversion.GAEB_Manuell);
        }

        public static String ShortName(GAEBversion GV)
        {
            // The result matches what GetVersion accepts, so every version except NO_GAEB
            // round-trips. For example, GAEB_Manuell becomes "manuell" and NO_GAEB gives null.
            return GV == GAEBversion.NO_GAEB ? null : ShortName(GV.ToString());
        }

        public static String ShortName(String GVStr)
        {
            String r = GVStr;
            // "gaeb" is removed before "_", so "GAEB_Manuell" becomes "_manuell" and then
            // "manuell". A null argument throws here.
            return r.ToLower().Replace("gaeb", "").Replace("_", "").Trim();

        }

    }

}
