/*
 * Turns an unsigned 64-bit number into uppercase number words in German, English, French or
 * Spanish. Each language method handles the largest scale first (thousand-millions, millions,
 * thousands, hundreds). For each scale it writes the count by calling itself on the quotient,
 * appends the scale word and keeps only the remainder. The last two digits are then looked up in
 * the private word tables, which only works because the remainder is below 100 by then. The
 * Spanish method hands its hundreds to CientosPrüfungSp, which calls back into it for the
 * multiplier. Zero yields an empty string, because every branch needs a nonzero part.
 */
using System;
using System.Text;

namespace Daten.Converter.Math
{
    /// <summary>
    ///     Konvertiert eine mathematische Zahl in ein Zahlwort.
    /// </summary>
    public class ZahlwortConverter
    {
        /// <summary>
        ///     Konvertiert eine mathematische Zahl in ein Zahlwort in deutscher Schreibweise.
        /// </summary>
        /// <param name="number">Die zu konvertierende Zahl.</param>
        /// <returns>Das Zahlwort für die angegebene Zahl in deutscher Schreibweise.</returns>
        public string AsDeutschesZahlwort(ulong number)
        {
            var builder = new StringBuilder();
            // Quotients above 999 are split again by the recursive call, so 5,000,000,000,000
            // writes FÜNF TAUSEND before MILLIARDEN.
            if (number / 1000000000UL > 0UL)
            {
                // A count of one takes the feminine form: the recursion yields EIN, and the
                // appended E completes EINE MILLIARDE.
                if (number / 1000000000UL == 1UL)
                {
                    builder.Append(AsDeutschesZahlwort(number / 1000000000UL));
                    builder.Append("E MILLIARDE ");
                }
                else
                {
                    builder.Append(AsDeutschesZahlwort(number / 1000000000UL));
                    builder.Append(" MILLIARDEN ");
                }
                // Only the remainder goes on to the lower scales, e.g. 3,500,000,000 continues
                // with 500,000,000.
                number %= 1000000000UL;
            }
            if (number / 1000000UL > 0UL)
            {
                // As above, a count of one becomes EINE MILLION, and any other count takes the
                // plural MILLIONEN.
                if (number / 1000000UL == 1UL)
                {
                    builder.Append(AsDeutschesZahlwort(number / 1000000UL));
                    builder.Append("E MILLION ");
                }
                else
                {
                    builder.Append(AsDeutschesZahlwort(number / 1000000UL));
                    builder.Append(" MILLIONEN ");
                }
                number %= 1000000UL;
            }
            // Thousands and hundreds have no plural or feminine form here, so one pattern serves
            // every count; 1000 yields EIN TAUSEND with a trailing space.
            if (number / 1000UL > 0UL)
            {
                builder.Append(AsDeutschesZahlwort(number / 1000UL));
                builder.Append(" TAUSEND ");
                number %= 1000UL;
            }
            if (number / 100UL > 0UL)
            {
                builder.Append(AsDeutschesZahlwort(number / 100UL));
                builder.Append(" HUNDERT ");
                number %= 100UL;
            }
            // Here number is below 100. Values up to 20 index _einerwerteDe directly, and larger
            // ones put the unit before the tens, joined by UND.
            if (number > 0UL)
            {
                if (number > 20UL)
                {

                    // Round tens such as 40 skip the unit and UND and give just VIERZIG. Trace for
                    // 1234: EIN TAUSEND, then ZWEI HUNDERT, then 34 gives VIER UND DREIßIG.
                    if(number % 10UL > 0UL)
                    {
                        builder.Append(_einerwerteDe[(number % 10UL)]);
                        builder.Append(" UND ");
                    }

                    builder.Append(_zehnerworteDe[(number / 10UL)]);
                }
                else
                {
                    // Covers 1 to 20, including exactly 20, since the tens branch starts at 21.
                    builder.Append(_einerwerteDe[number]);
                }
            }
            // Groups are separated by the spaces added around each scale word, so the result ends
            // in a space when the lower groups are zero.
            return builder.ToString();
        }

        /// <summary>
        ///     Konvertiert eine mathematische Zahl in ein Zahlwort in englischer Schreibweise.
        /// </summary>
        /// <param name="number">Die zu konvertierende Zahl.</param>
        /// <returns>Das Zahlwort für die angegebene Zahl in englischer Schreibweise.</returns>
        public string AsEnglischesZahlwort(ulong number)
        {
            var builder = new StringBuilder();
            // Same descending split as the German method, but 10^9 is BILLION and no scale word
            // changes form with its count.
            if (number / 1000000000UL > 0UL)
            {
                builder.Append(AsEnglischesZahlwort(number / 1000000000UL));
                builder.Append(" BILLION ");
                number %= 1000000000UL;
            }
            if (number / 1000000UL > 0UL)
            {
                builder.Append(AsEnglischesZahlwort(number / 1000000UL));
                builder.Append(" MILLION ");
                number %= 1000000UL;
            }
            if (number / 1000UL > 0UL)
            {
                builder.Append(AsEnglischesZahlwort(number / 1000UL));
                builder.Append(" THOUSAND ");
                number %= 1000UL;
            }
            if (number / 100UL > 0UL)
            {
                builder.Append(AsEnglischesZahlwort(number / 100UL));
                builder.Append(" HUNDRED ");
                number %= 100UL;
            }
            if (number > 0UL)
            {
                if (number > 20UL)
                {
                    // Above 20 the tens come first and a nonzero unit follows after a spaced
                    // hyphen, so 45 gives FORTY - FIVE; 20 itself comes from the unit table.
                    builder.Append(_zehnerworteEng[number / 10UL]);
                    if (number % 10UL > 0UL)
                    {
                        builder.Append(" - ");
                        builder.Append(_einerwerteEng[number % 10UL]);
                    }
                }
                else
                {
                    builder.Append(_einerwerteEng[number]);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        ///     Konvertiert eine mathematische Zahl in ein Zahlwort in französischer Schreibweise.
        /// </summary>
        /// <param name="number">Die zu konvertierende Zahl.</param>
        /// <returns>Das Zahlwort für die angegebene Zahl in französischer Schreibweise.</returns>
        public string AsFranzösischesZahlwort(ulong number)
        {
            var builder = new StringBuilder();
            if (number / 1000000000UL > 0UL)
            {
                // A count of one takes MILLIARD and any other count MILLIARDS; the count is
                // written recursively, so 2,000,000,000 starts with DEUX MILLIARDS.
                if (number / 1000000000UL == 1UL)
                {
                    builder.Append(AsFranzösischesZahlwort(number / 1000000000UL));
                    builder.Append(" MILLIARD ");
                }
                else
                {
                    builder.Append(AsFranzösischesZahlwort(number / 1000000000UL));
                    builder.Append(" MILLIARDS ");
                }
                number %= 1000000000UL;
            }
            if (number / 1000000UL > 0UL)
            {
                if (number / 1000000UL == 1UL)
                {
                    builder.Append(AsFranzösischesZahlwort(number / 1000000UL));
                    builder.Append(" MILLION ");
                }
                else
                {
                    builder.Append(AsFranzösischesZahlwort(number / 1000000UL));
                    builder.Append(" MILLIONS ");
                }
                number %= 1000000UL;
            }
            if (number / 1000UL > 0UL)
            {
                // Exactly one thousand is written as MILLE alone, with no UN before it; 2000
                // becomes DEUX MILLE, and MILLE takes no plural.
                if (number / 1000UL == 1UL)
                {
                    builder.Append(" MILLE ");
                }
                else
                {
                    builder.Append(AsFranzösischesZahlwort(number / 1000UL));
                    builder.Append(" MILLE ");
                }
                number %= 1000UL;
            }
            if (number / 100UL > 0UL)
            {
                // Likewise a single hundred is just CENT, while 300 gives TROIS CENT; both
                // branches keep the remainder below 100.
                if (number / 100UL == 1UL)
                {
                    builder.Append(" CENT ");
                    number %= 100UL;
                }
                else
                {
                    builder.Append(AsFranzösischesZahlwort(number / 100UL));
                    builder.Append(" CENT ");
                    number %= 100UL;
                }
            }
            if (number > 0UL)
            {
                // The remainder below 100 is split into ranges, because 70–79 and 90–99 are built
                // as sixty or eighty plus a teen word.
                if (number <= 20UL)
                {
                    // Values up to 20 come straight from _einerwerteFra; the range checks below
                    // all exclude them.
                    builder.Append(_einerwerteFra[(int)number]);
                }
                // 21 to 70 use the tens table. A unit of one is joined with ET (31 gives TRENTE ET
                // UN) and other units with a hyphen; 70 is the table entry SOIXANTE-DIX.
                if (number > 20 && number <= 70)
                {
                    builder.Append(_zehnerworteFra[(number / 10UL)]);
                    if (number % 10 == 1UL)
                    {
                        builder.Append(" ET ");
                        builder.Append(_einerwerteFra[(int)(number % 10UL)]);
                    }
                    else if (number % 10UL != 0UL)
                    {
                        builder.Append("-");
                        builder.Append(_einerwerteFra[(int)(number % 10UL)]);
                    }
                }
                else if (number > 70 && number < 80)
                {
                    // 71 to 79 are SOIXANTE plus the teen word for the unit digit from
                    // _dizaineMapFra, e.g. 72 gives SOIXANTE-DOUZE.
                    builder.Append("SOIXANTE");
                    builder.Append("-");
                    if (number % 10UL > 0UL)
                    {
                        builder.Append(_dizaineMapFra[(int)(number % 10UL)]);
                        builder.Append(" ");
                    }
                }
                else if (number >= 80 && number <= 90)
                {
                    // 80 to 90 read index 8 or 9 of the tens table, so 90 is QUATRE-VINGT-DIX with
                    // no unit.
                    builder.Append(_zehnerworteFra[(number / 10UL)]);
                    if (number % 10 == 1UL)
                    {
                        builder.Append(" ET ");
                        builder.Append(_einerwerteFra[(int)(number % 10UL)]);
                    }
                    else if (number % 10UL != 0UL)
                    {
                        builder.Append("-");
                        builder.Append(_einerwerteFra[(int)(number % 10UL)]);
                        builder.Append(" ");
                    }
                }
                else if (number > 90 && number < 100)
                {
                    // 91 to 99 follow the seventies pattern with QUATRE-VINGT- and the teen word,
                    // e.g. 97 gives QUATRE-VINGT-DIX-SEPT.
                    builder.Append("QUATRE-VINGT-");
                    if (number % 10UL > 0UL)
                    {
                        builder.Append(_dizaineMapFra[(int)(number % 10UL)]);
                        builder.Append(" ");
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        ///     Konvertiert eine mathematische Zahl in ein Zahlwort in spanischer Schreibweise.
        /// </summary>
        /// <param name="number">Die zu konvertierende Zahl.</param>
        /// <returns>Das Zahlwort für die angegebene Zahl in spanischer Schreibweise.</returns>
        public string AsSpanischesZahlwort(ulong number)
        {
            var builder = new StringBuilder();
            // Millions are the top scale here, so counts of 10^9 and above stay in the millions
            // group and are written recursively: 2,000,000,000 writes DOS MIL before MILLONES.
            if (number / 1000000UL > 0UL)
            {
                // A count of one takes the singular, so 1,000,000 gives UN MILLÓN.
                if (number / 1000000UL == 1UL)
                {
                    builder.Append(AsSpanischesZahlwort(number / 1000000UL));
                    builder.Append(" MILLÓN ");
                }
                else
                {
                    builder.Append(AsSpanischesZahlwort(number / 1000000UL));
                    builder.Append(" MILLONES ");
                }
                number %= 1000000UL;
            }
            if (number / 1000UL > 0UL)
            {
                builder.Append(AsSpanischesZahlwort(number / 1000UL));
                builder.Append(" MIL ");
                number %= 1000UL;
            }
            if (number / 100UL > 0UL)
            {
                // The whole remainder below 1000 is passed on, not just the hundreds digit,
                // because the choice between CIEN and CIENTO depends on whether tens or units
                // follow.
                builder.Append(CientosPrüfungSp(number));
                number %= 100UL;
            }
            if (number > 0UL)
            {
                // 21 to 29 form one word from VEINTI and the unit, e.g. 23 gives VEINTITRES.
                if (number > 20 && number < 30)
                {
                    builder.Append("VEINTI");
                    if (number % 10UL > 0UL)
                    {
                        builder.Append(_einerwerteSpa[(int)(number % 10UL)]);
                        builder.Append(" ");
                    }
                }
                else if (number >= 30UL)
                {
                    // From 30 up, the tens word is joined to a nonzero unit by Y, e.g. 45 gives
                    // CUARENTA Y CINCO.
                    builder.Append(_zehnerworteSpa[(number / 10UL)]);

                    if (number % 10UL > 0UL)
                    {
                        builder.Append(" Y ");
                        builder.Append(_einerwerteSpa[(int)(number % 10UL)]);
                        builder.Append(" ");
                    }
                }
                else
                {
                    // Covers 1 to 20, since 20 matches neither range above.
                    builder.Append(_einerwerteSpa[(int)number]);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes only the hundreds part of a value expected between 100 and 999 and leaves the
        /// tens and units to the caller. Exactly 100 is CIEN, 101–199 is CIENTO, and the 500s, 700s
        /// and 900s use fixed words. Every other hundreds digit becomes its unit word fused with
        /// CIENTOS, e.g. 250 gives DOSCIENTOS, and the caller then adds CINCUENTA.
        /// </summary>
        public string CientosPrüfungSp(ulong number)
        {
            var builder = new StringBuilder();

            if (number == 100)
            {
                builder.Append("CIEN");
            }
            else if (number > 100 && number < 200)
            {
                builder.Append("CIENTO ");
            }
            else if (number >= 500 && number <= 599)
            {
                builder.Append("QUINIENTOS ");
            }
            else if (number >= 700 && number <= 799)
            {
                builder.Append("SETECIENTOS ");
            }
            else if (number >= 900 && number <= 999)
            {
                builder.Append("NOVECIENTOS ");
            }
            else
            {
                // Used for the 200s–400s, 600s and 800s. The recursive call on the hundreds digit
                // returns one unit word with no trailing space, so it fuses with CIENTOS into
                // DOSCIENTOS or OCHOCIENTOS.
                builder.Append(AsSpanischesZahlwort(number / 100));
                builder.Append("CIENTOS ");
            }
            return builder.ToString();
        }

        /// <summary>
        ///     Die Wörter für die Einerstellen in deutscher Schreibweise.
        /// </summary>
        private readonly string[] _einerwerteDe = {
                     "NULL", "EIN", "ZWEI", "DREI", "VIER", "FÜNF", "SECHS", "SIEBEN", "ACHT", "NEUN", "ZEHN",
                     "ELF", "ZWÖLF", "DREIZEHN", "VIERZEHN", "FÜNFZEHN", "SECHSZEHN", "SIEBZEHN", "ACHTZEHN",
                     "NEUNZEHN", "ZWANZIG"
                };

        /// <summary>
        ///     Die Wörter für die Einerstellen in englischer Schreibweise.
        /// </summary>
        private readonly string[] _einerwerteEng = {
                     "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN",
                     "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN",
                     "NINETEEN", "TWENTY"
                };

        /// <summary>
        ///     Die Wörter für die Einerstellen in französischer Schreibweise.
        /// </summary>
        private readonly string[] _einerwerteFra = {
                     "ZERO", "UN", "DEUX", "TROIS", "QUATRE", "CINQ", "SIX", "SEPT", "HUIT", "NEUF", "DIX",
                     "ONZE", "DOUZE", "TREIZE", "QUATORZE", "QUINZE", "SEIZE", "DIX-SEPT", "DIX-HUIT",
                     "DIX-NEUF", "VINGT"
                };

        /// <summary>
        ///     Die Wörter für die Einerstellen in spanischer Schreibweise.
        /// </summary>
        private readonly string[] _einerwerteSpa = {
                     "ZERO", "UN", "DOS", "TRES", "CUATRO", "CINCO", "SEIS", "SIETE", "OCHO", "NUEVE", "DIEZ", "ONCE", "DOCE", "TRECE", "CATORCE", "QUINZE", "DIEZ Y SEIS", "DIEZ Y SIETE", "DIECIOCHO", "DIECINUEVE", "VEINTE"
                };

        /// <summary>
        ///     Die Wörter für die Zehnerstellen in deutscher Schreibweise.
        /// </summary>
        private readonly string[] _zehnerworteDe = {
                     "NULL", "ZEHN", "ZWANZIG", "DREIßIG", "VIERZIG", "FÜNFZIG", "SECHZIG",
                     "SIEBZIG", "ACHTZIG", "NEUNZIG"
                };

        /// <summary>
        ///     Die Wörter für die Zehnerstellen in englischer Schreibweise.
        /// </summary>
        private readonly string[] _zehnerworteEng = {
                     "ZERO", "TEN", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY",
                     "SEVENTY", "EIGHTY", "NINETY"
                };

        /// <summary>
        ///     Die Wörter für die Zehnerstellen in französischer Schreibweise.
        /// </summary>
        private readonly string[] _zehnerworteFra = {
                     "ZERO", "DIX", "VINGT", "TRENTE", "QUARANTE", "CINQUANTE", "SOIXANTE",
                     "SOIXANTE-DIX", "QUATRE-VINGTS", "QUATRE-VINGT-DIX"
                };

        /// <summary>
        ///     Die Wörter für die Zehnerstellen in spanischer Schreibweise.
        /// </summary>
        private readonly string[] _zehnerworteSpa = {
                     "ZERO", "DIEZ", "VEINTE", "TREINTA", "CUARENTA", "CINCUENTA", "SESENTA",
                     "SETENTA", "OCHENTA", "NOVENTA"
                };

        /// <summary>
        /// Teen words indexed by the unit digit 1–9, used for 71–79 and 91–99, where a teen follows
        /// SOIXANTE or QUATRE-VINGT. Those branches always have a nonzero unit, so index 0 is not
        /// read.
        /// </summary>
        private readonly string[] _dizaineMapFra = {
                     "ZERO", "ONZE", "DOUZE", "TREIZE", "QUATORZE", "QUINZE", "SEIZE",
                     "DIX-SEPT", "DIX-HUIT", "DIX-NEUF"
                };
    }
}
