using System;
using System.ComponentModel;
using WindowsControlLibrary.Belege;

namespace WaWi.Geschäftspartner
{
    /// <summary>
    /// Holds one document's figures for a partner: its type, total price, partner id, date and
    /// number. It carries no logic and checks nothing.
    /// </summary>
    public class RestLimit
    {
        public BelegTyp BelegTyp { get; set; }
        public decimal GesamtPreis { get; set; }
        public int GeschaeftspartnerID { get; set; }
        public string BelegDatum { get; set; }
        public string BelegNummer { get; set; }
    }
    #region class GeschäftspartnerConverter
    /// <summary>
    /// Lets a partner be shown and entered as its number, for example in a property grid.
    /// Converting to text works for any Geschäftspartner, but converting back always loads a
    /// Lieferant.
    /// </summary>
    public class GeschäftspartnerConverter: TypeConverter
    {
        /// <summary>
        /// Gibt einen Wert an, der angibt, ob dieser Konverter eine Konvertierung in den angegebenen Quelltyp durchführen kann.
        /// </summary>
        /// <param name="context">Eine <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see>, der einen Formatkontext angibt.Dieser Parameter kann null sein.Verwenden Sie zum Abrufen von Details zum Formatkontext stattdessen die Eigenschaft <see cref="P:System.ComponentModel.ITypeDescriptorContext.PropertyDescriptor"></see> der Eigenschaft.</param>
        /// <param name="sourceType">Ein <see cref="T:System.Type"></see>, der den Typ darstellt, aus dem Sie konvertieren möchten.</param>
        /// <returns>
        /// true, wenn dieser Konverter eine Konvertierung aus dem angegebenen Typ durchführen kann, andernfalls false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only text input is handled here; every other source type goes to the base converter.
            return ((sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType));
        }
        /// <summary>
        /// Gibt einen Wert an, der angibt, ob dieser Konverter die Konvertierung in den angegebenen Typ aus dem angegebenen Kontext durchführen kann.
        /// </summary>
        /// <param name="context">Eine <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see>, der einen Formatkontext angibt.Dieser Parameter kann null sein.Verwenden Sie zum Abrufen von Details zum Formatkontext stattdessen die Eigenschaft <see cref="P:System.ComponentModel.ITypeDescriptorContext.PropertyDescriptor"></see> der Eigenschaft.</param>
        /// <param name="destinationType">Ein <see cref="T:System.Type"></see>, der den Typ darstellt, in den Sie konvertieren möchten.</param>
        /// <returns>
        /// true, wenn dieser Konverter die Konvertierung in den angegebenen Typ durchführen kann, andernfalls false.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return ((destinationType == typeof(string)) || base.CanConvertTo(context, destinationType));
        }
        /// <summary>
        /// Konvertiert das angegebene Wert-Objekt in den angegebenen Typ.
        /// </summary>
        /// <param name="context">Eine <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see>, der einen Formatkontext angibt.Dieser Parameter kann null sein.Verwenden Sie zum Abrufen von Details zum Formatkontext stattdessen die Eigenschaft <see cref="P:System.ComponentModel.ITypeDescriptorContext.PropertyDescriptor"></see> der Eigenschaft.</param>
        /// <param name="destinationType">Der Typ, in den konvertiert werden soll.</param>
        /// <param name="culture">Eine <see cref="T:System.Globalization.CultureInfo"></see>.Wenn dieser Parameter nicht angegeben wird, wird die aktuelle Kultur verwendet.</param>
        /// <param name="value">Das in den angegebenen Typ zu konvertierende <see cref="T:System.Object"></see>-Objekt.</param>
        /// <returns>
        /// Ein <see cref="T:System.Object"></see>, der den konvertierten Wert darstellt.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">Der Zieltyp ist null.</exception>
        /// <exception cref="T:System.NotSupportedException">Der Wert kann nicht in den Zieltyp konvertiert werden.</exception>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null partner becomes the empty string, so an empty field round-trips: "" is
                // turned back into null in ConvertFrom.
                if (value != null)
                {
                    // The cast throws InvalidCastException if value is not a Geschäftspartner.
                    return ((Geschäftspartner)value).Nummer.ToString();
                }
                else
                {
                    return "";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// Konvertiert den angegebenen Wert in den Typ dieses Konverters.
        /// </summary>
        /// <param name="context">Eine <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see>, der einen Formatkontext angibt.Dieser Parameter kann null sein.Verwenden Sie zum Abrufen von Details zum Formatkontext stattdessen die Eigenschaft <see cref="P:System.ComponentModel.ITypeDescriptorContext.PropertyDescriptor"></see> der Eigenschaft.</param>
        /// <param name="culture">Ein <see cref="T:System.Globalization.CultureInfo"></see>.Wenn dieser Parameter nicht angegeben wird, wird die aktuelle Kultur verwendet.</param>
        /// <param name="value">Der zu konvertierende Wert.</param>
        /// <returns>
        /// Ein <see cref="T:System.Object"></see>, der den konvertierten Wert darstellt.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">Die Konvertierung konnte nicht ausgeführt werden.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // An empty field means no partner, not partner number zero.
                if (value.Equals(""))
                {
                    return null;
                }
                // Any failure, whether the text is not an integer or loading throws, is swallowed
                // and yields null, so an invalid entry clears the value instead of raising an
                // error in the UI.
                try
                {
                    // The text is read as the partner number and looked up through
                    // Lieferant.LieferantLaden, so a customer number typed here is resolved as a
                    // supplier.
                    return Lieferant.LieferantLaden(Convert.ToInt32(value));
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
    #endregion
    /// <summary>
    /// Adapts a Geschäftspartner to the shared contact-details interface. Phone, fax, mobile and
    /// email write straight through to the wrapped partner; number, address and full name are
    /// read-only.
    /// </summary>
    public class GeschäftspartnerKontaktdaten : WindowsControlLibrary.Interfaces.Personen.Kontaktdaten
    {
        Geschäftspartner gp;
        public GeschäftspartnerKontaktdaten(Geschäftspartner gp)
        {
            this.gp = gp;
        }
        public override string Nummer { get { return gp.Nummer.ToString(); } }
        public override WindowsControlLibrary.AnschriftControls.Anschrift Anschrift { get { return gp.Anschrift; } }
        /// <summary>
        /// The company name is used as the full name.
        /// </summary>
        public override string VollName { get { return gp.Firmenname; } }
        public override string Telefon { get { return gp.Telefon; } set { gp.Telefon = value; } }
        public override string TelefonVorw { get { return gp.TelefonVorw; } set { gp.TelefonVorw = value; } }
        public override string Fax { get { return gp.Fax; } set { gp.Fax = value; } }
        public override string FaxVorw { get { return gp.FaxVorw; } set { gp.FaxVorw = value; } }
        public override string Mobil { get { return gp.Mobil; } set { gp.Mobil = value; } }
        public override string MobilVorw { get { return gp.MobilVorw; } set { gp.MobilVorw = value; } }
        public override string Email { get { return gp.Email; } set { gp.Email = value; } }
    }
    /// <summary>
    /// Latest date and value for quote, order and invoice, one pair per document kind.
    /// </summary>
    public class LetzteWerte
    {
        public DatabaseLibrary.ZephirDate AngebotDate;
        public DatabaseLibrary.ZephirDate AuftragDate;
        public DatabaseLibrary.ZephirDate RechnungDate;
        public decimal AngebotWert;
        public decimal AuftragWert;
        public decimal RechnungWert;
    }
}
