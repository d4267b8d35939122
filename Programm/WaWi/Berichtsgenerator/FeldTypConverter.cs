/*
 * Converts report field types into lookup data used when reading report data. For enum-backed
 * types it yields a SQL CASE expression that turns stored IDs into labels. For two table-backed
 * types it reads an ID-to-label dictionary from the database. It also maps a field type to its
 * EnumWrapper type. Any unsupported field type raises an ArgumentException.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
    public class FeldTypConverter
    {
        #region Eigene Methoden

        /// <summary>
        /// Gibt eine case-anweisung zurück, anhand derer aus einem Feld vom
        /// Typ EnumWrappers anstatt der ID die Bezeichnung zurückgeliefert wird.
        /// </summary>
        /// <param name="Feld"></param>
        /// <param name="Type">Enum-Typ</param>
        /// <returns></returns>
        public static string CreateEnumCase(BoundBenutzerlistenFeld Feld, Type Type)
        {
            //Constraint-Check
            if (!typeof(EnumWrapper).IsAssignableFrom(Type))
            {
                // Fails before reflection is attempted when a type outside the EnumWrapper
                // hierarchy is passed.
                throw new ArgumentException(Sprachtools.Translate("Parameter type muss ein von EnumWrapper abgeleiteter typ sein."));
            }

            // Calls the type's public static GetValues through reflection. The type must declare
            // such a method, and it must return an array that can be cast to EnumWrapper[].
            var enums = (EnumWrapper[])Type.GetMethod("GetValues").Invoke(null, new object[0]);

            // The expression compares the field's qualified column name against each enum ID, for
            // example "case t.Typ when 1 then 'Ist gleich' when 2 then ...".
            var str = new System.Text.StringBuilder("case " + Feld.Qualified);

            //Für die Berichtsliste wird immer die Bezeichnung verwendet
            foreach (var enu3 in enums)
            {
                // Single quotes in labels are escaped with a backslash, so that a label cannot
                // close the SQL string literal early.
                var bezeichnung = enu3.Bezeichnung.Replace("'", "\\'");

                //Es gibt zwei Belegtypen in der Datenbank die dasselbe ID ergeben. Diese einmal umschreiben.
                if (Type.Equals(typeof(WindowsControlLibrary.Belege.BelegTypenEnum)))
                {
                    // For document types only, "A." and "E." are removed from each label.
                    bezeichnung = bezeichnung.Replace("A.", "");
                    bezeichnung = bezeichnung.Replace("E.", "");
                }

                str.Append(" when ");
                str.Append(enu3.ID);
                str.Append(" then ");
                str.Append('\'');
                str.Append(bezeichnung);
                str.Append('\'');
            }

            // IDs without a matching enum value yield an empty string.
            str.Append("else '' end");
            return str.ToString();
        }
        /// <summary>
        /// Liefert je nach Typ einen Eintrag aus einer Tabelle in einer Dictionary-Liste der Form
        /// ID/Bezeichnung. Wird zur Aufloesung der Referenzen auf die Tabelle bei
        /// Holen der Daten für den Report verwendet
        /// </summary>
        /// <param name="Typ"></param>
        public static Dictionary<int, string> GetDictByFeldTyp(FeldTyp Typ)
        {
            // Only two field types are backed by a table query; any other type throws.
            var retVal = new Dictionary<int, string>();

            if (Typ == FeldTyp.Kontaktart)
            {
                using (var reader = DbConnection.Current.getResultReaderEx("SELECT KontaktartID,aKontaktArt FROM kontaktart ORDER BY 2"))
                {
                    while (reader.Read())
                    {
                        // Dictionary.Add throws if the query returns the same ID twice.
                        retVal.Add(reader.GetInt32(0), reader.GetString(1));
                    }
                }
            }
            else if (Typ == FeldTyp.Sprachetyp)
            {
                using (var reader = DbConnection.Current.getResultReaderEx("SELECT glSprachID,aSprache FROM sprache"))
                {
                    while (reader.Read())
                    {
                        retVal.Add(reader.GetInt32(0), reader.GetString(1));
                    }
                }
            }
            else
            {
                throw new ArgumentException();
            }
            return retVal;
        }
        /// <summary>
        /// Liefert je nach Typ den von EnumWrapper abgeleiteten Typ, der eine
        /// List der Form ID/Bezeichnung liefern kann.
        /// </summary>
        /// <param name="Typ"></param>
        public static Type GetEnumByFeldTyp(FeldTyp Typ)
        {
            Type retValue;
            if (Typ == FeldTyp.Belegtyp)
            {
                retValue = typeof(WindowsControlLibrary.Belege.BelegTypenEnum);
            }
            else if (Typ == FeldTyp.BruttoNetto)
            {
                retValue = typeof(WindowsControlLibrary.Belege.BruttoNetto);
            }
            else if (Typ == FeldTyp.GeschäftspartnerStatus)
            {
                retValue = typeof(FiBuModul.Base.GeschäftspartnerStatus);
            }
            else if (Typ == FeldTyp.GeschäftspartnerTyp)
            {
                retValue = typeof(FiBuModul.Base.GeschäftspartnerTyp);
            }
            else if (Typ == FeldTyp.LieferantenTyp)
            {
                retValue = typeof(FiBuModul.Base.LieferantenTyp);
            }
            else if (Typ == FeldTyp.Mehrwertsteuerberechnungsart)
            {
                retValue = typeof(WindowsControlLibrary.Belege.MwStBerechungsart);
            }
            else if (Typ == FeldTyp.Zahlungsart)
            {
                retValue = typeof(FiBuModul.Base.ZahlungsArt);
            }
            else if (Typ == FeldTyp.SerienNrVerw)
            {
                retValue = typeof(WaWi.Artikel.Artikelstamm.SerienNrVerw);
            }
            else if (Typ == FeldTyp.ChargenNrVerw)
            {
                retValue = typeof(WaWi.Artikel.Artikelstamm.ChargenNrVerw);
            }
            else if (Typ == FeldTyp.ArtikelTyp)
            {
                retValue = typeof(WaWi.Artikel.Artikelstamm.ArtikelTyp);
            }
            else if (Typ == FeldTyp.BuchungsperiodenStatus)
            {
                retValue = typeof(FiBuModul.Base.BPStatus);
            }
            else if (Typ == FeldTyp.TeilnehmerTyp)
            {
                retValue = typeof(WindowsControlLibrary.Interfaces.TeilnehmerTyp);
            }
            else if (Typ == FeldTyp.NiederlassungTyp)
            {
                retValue = typeof(WindowsControlLibrary.Belege.NiederlassungsTyp);
            }
            else if (Typ == FeldTyp.EKPSchema)
            {
                retValue = typeof(WaWi.Artikel.Artikelstamm.EkpSchema);
            }
            else if (Typ == FeldTyp.FertigungsauftragStatus)
            {
                retValue = typeof(WindowsControlLibrary.Interfaces.FertigungsauftragStatus);
            }
            else if (Typ == FeldTyp.FertigungsauftragPositionstyp)
            {
                retValue = typeof(WindowsControlLibrary.Interfaces.FapTyp);
            }
            else
            {
                // Field types without a mapping, including the table-backed ones handled by
                // GetDictByFeldTyp, throw here.
                throw new ArgumentException();
            }

            // Checks the mapped type as well, so that any entry in the chain that is not an
            // EnumWrapper type fails here instead of inside CreateEnumCase.
            if (!typeof(EnumWrapper).IsAssignableFrom(retValue))
            {
                throw new ArgumentException(Sprachtools.Translate("Parameter type muss ein von EnumWrapper abgeleiteter typ sein."));
            }
            return retValue;
        }

        #endregion
    }

}
