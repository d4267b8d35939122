/*
 * Builds an XML index describing exported tables, writes a fixed DTD text to disk and saves the
 * index with a DOCTYPE that points to that DTD. ErzeugeXml first validates the supplier data, then
 * creates the DataSet root with Version and DataSupplier. It groups the tables into Media elements
 * by their Datenträgernummer and lets TabelleErzeugen fill each Table from semicolon-separated
 * header and type lists. WriteXml then serialises the finished document, and WriteDTD supplies the
 * DTD file that the DOCTYPE names. Both write to Path + FileName, so the path must already end
 * with a directory separator.
 */
using System;
using System.Text;
using DatabaseLibrary;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
    class GDPdUXML
    {
        /// <summary>
        /// Column type element names; Format entries are turned into element names directly, so a
        /// table's Format list should use these values, which match the DTD's AlphaNumeric, Date
        /// and Numeric types.
        /// </summary>
        public const string AlphaNumeric = "AlphaNumeric";
        public const string Date = "Date";
        public const string Numeric = "Numeric";

        /// <summary>
        /// Returns the first failing check's message, or an empty string when all pass; the checks
        /// run in the order name, location, tables. SupplierComment is not checked, because an
        /// empty Comment element is allowed.
        /// </summary>
        static string CheckEingabe(string SupplierName, string SupplierLocation, string SupplierComment, GDPdUTabelle[] GDPdUTabellen)
        {
            if (SupplierName == null || SupplierName == "")
                return "Keine Organisation angegeben.";
            if (SupplierLocation == null || SupplierLocation == "")
                return "Keine Anschrift angegeben.";
            if (GDPdUTabellen == null || GDPdUTabellen.Length == 0)
                return "Keine Tabellen angegeben.";

            return "";
        }
        /// <summary>
        /// Throws ApplicationException carrying the CheckEingabe message before anything is built.
        /// Media elements appear in order of each number's first use. For example, tables with
        /// numbers "A", "B", "A" give two Media elements, and the first of them holds two Table
        /// elements.
        /// </summary>
        public static XmlDocument ErzeugeXml(string Version, string SupplierName, string SupplierLocation, string SupplierComment, GDPdUTabelle[] GDPdUTabellen, ZephirDate DatumVon, ZephirDate DatumBis)
        {
            string Fehler = CheckEingabe(SupplierName, SupplierLocation, SupplierComment, GDPdUTabellen);
            if (Fehler != "")
                throw new ApplicationException(Fehler);

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode Xn = xmlDoc.CreateElement("DataSet");
            xmlDoc.AppendChild(Xn);

            XmlNode _Version = xmlDoc.CreateElement("Version");
            // A null or empty Version falls back to "1.0", because the DTD requires a Version
            // element as the first child of DataSet.
            _Version.InnerText = (Version == null || Version == "") ? "1.0" : Version;
            Xn.AppendChild(_Version);

            XmlNode DataSupplier = xmlDoc.CreateElement("DataSupplier");
            Xn.AppendChild(DataSupplier);

            XmlNode Name = xmlDoc.CreateElement("Name");
            Name.InnerText = SupplierName;
            DataSupplier.AppendChild(Name);

            XmlNode Location = xmlDoc.CreateElement("Location");
            Location.InnerText = SupplierLocation;
            DataSupplier.AppendChild(Location);

            // Comment is always added, since the DTD lists Comment as required inside
            // DataSupplier; it stays empty when no comment is given.
            {
                XmlNode Comment = xmlDoc.CreateElement("Comment");
                Comment.InnerText = SupplierComment == null ? "" : SupplierComment;
                DataSupplier.AppendChild(Comment);
            }

            foreach (GDPdUTabelle Tabelle in GDPdUTabellen)
            {
                // This changes the caller's GDPdUTabelle object. An empty number becomes
                // "Datenträger", so all tables without a number share one Media element.
                if (Tabelle.Datenträgernummer == "")
                    Tabelle.Datenträgernummer = "Datenträger";
                XmlNode _Media = null;
                // Linear search of the root's children for a Media whose first child is a Name
                // with the same text. A Media is only created when none matches, so at most one
                // can match.
                foreach (XmlNode xn in Xn.ChildNodes)
                {
                    if (xn.Name == "Media" && xn.ChildNodes.Count > 0 && xn.ChildNodes[0].Name == "Name" && xn.ChildNodes[0].InnerText == Tabelle.Datenträgernummer)
                    {
                        _Media = xn;
                    }
                }
                if(_Media == null)
                {
                    // A new Media is appended to the root after any existing ones, with its Name
                    // as its first child. This keeps the DTD's content order of Name followed by
                    // Table+.
                    _Media = xmlDoc.CreateElement("Media");
                    Xn.AppendChild(_Media);

                    XmlNode _Name = xmlDoc.CreateElement("Name");
                    _Name.InnerText = Tabelle.Datenträgernummer;
                    _Media.AppendChild(_Name);
                }

                // A Table is appended after the Media's Name and after any earlier tables of the
                // same medium.
                XmlNode _Table = xmlDoc.CreateElement("Table");
                _Media.AppendChild(_Table);

                TabelleErzeugen(Tabelle, _Table, xmlDoc, DatumVon, DatumBis);

            }

            return xmlDoc;
        }

        public static GDPdUTabelle[] LadeXml(string FileName, string Path)
        {
            if (!System.IO.File.Exists(Path + FileName))
                return null;

            System.IO.File.Delete(Path + FileName);

            return null;
        }

        /// <summary>
        /// Emits the Table children in DTD order: URL, Name, Description, Validity, VariableLength.
        /// Header and Format are split on ';' and paired by index, so Format needs at least as many
        /// entries as Header or an IndexOutOfRangeException is thrown. Each Format entry becomes an
        /// element name, and a string that is not a valid XML name makes CreateElement throw.
        /// </summary>
        private static void TabelleErzeugen(GDPdUTabelle Tabelle, XmlNode _Table, XmlDocument Doc, ZephirDate DatumVon, ZephirDate DatumBis) 
        {
            XmlNode URL = Doc.CreateElement("URL");
            XmlNode Name = Doc.CreateElement("Name");
            XmlNode Description = Doc.CreateElement("Description");
            XmlNode _Range = Doc.CreateElement("Range");
            XmlNode From = Doc.CreateElement("From");
            XmlNode To = Doc.CreateElement("To");

            XmlNode _VariableLength = Doc.CreateElement("VariableLength");
            XmlNode _VariablePrimaryKey = Doc.CreateElement("VariablePrimaryKey");
            XmlNode _Name = Doc.CreateElement("Name");
            XmlNode _Typ;

            XmlNode _Validity = Doc.CreateElement("Validity");
            XmlNode _Accuracy;

            string[] Header = Tabelle.Header.Split(';');
            string[] Format = Tabelle.Format.Split(';');

            URL.InnerText = Tabelle.URL;
            _Table.AppendChild(URL);

            Name.InnerText = Tabelle.Bezeichnung;
            _Table.AppendChild(Name);

            Description.InnerText = Tabelle.Beschreibung;
            _Table.AppendChild(Description);

            // The validity range uses day.month.four-digit-year with literal dots, the DTD's
            // default date format. Both ends come from the same DatumVon and DatumBis for every
            // table.
            From.InnerText = DatumVon.Datum.ToString("dd.MM.yyyy");
            To.InnerText = DatumBis.Datum.ToString("dd.MM.yyyy");
            // Validity is attached before its Range is filled. The nodes are appended by
            // reference, so the later AppendChild calls still end up inside the document.
            _Table.AppendChild(_Validity);

            _Validity.AppendChild(_Range);
            _Range.AppendChild(From);  //Pflicht
            _Range.AppendChild(To);

            _Table.AppendChild(_VariableLength);
            _VariableLength.AppendChild(_VariablePrimaryKey);

            // The first header column becomes the only VariablePrimaryKey, and every later column
            // becomes a VariableColumn. For example, Header "Konto;Umsatz Soll;Text" with Format
            // "Numeric;Numeric;AlphaNumeric" gives key Konto as Numeric, column "Umsatz Soll" as
            // Numeric with Accuracy 2, and column Text as AlphaNumeric.
            _Name.InnerText = Header[0];
            _VariablePrimaryKey.AppendChild(_Name);

            _Typ = Doc.CreateElement(Format[0]);
            _VariablePrimaryKey.AppendChild(_Typ);

            for (int i = 1; i < Header.Length; i++)
            {
                // The key and name variables are reused for each column. Each pass creates fresh
                // nodes, so earlier columns already in the tree are not touched.
                _VariablePrimaryKey = Doc.CreateElement("VariableColumn");
                _VariableLength.AppendChild(_VariablePrimaryKey);

                _Name = Doc.CreateElement("Name");
                _Name.InnerText = Header[i];
                _VariablePrimaryKey.AppendChild(_Name);

                _Typ = Doc.CreateElement(Format[i]);

                // Accuracy 2 is added only for these two exact column names. It goes inside the
                // type element, which the DTD allows only under Numeric.
                if (_Name.InnerText == "Umsatz Soll" || _Name.InnerText == "Umsatz Haben")
                {
                    _Accuracy = Doc.CreateElement("Accuracy");
                    _Typ.AppendChild(_Accuracy);
                    _Accuracy.InnerText = "2";
                }

                _VariablePrimaryKey.AppendChild(_Typ);
            }
        }

        /// <summary>
        /// Returns an empty string, or a translated notice when FileName is not the one DTD name
        /// this code supports. The DTD text is written under the given name in either case, and any
        /// existing file is replaced because append is false.
        /// </summary>
        public static string WriteDTD(string FileName, string Pfad)
        {
            string ret = "";

            if (FileName != "GoBD-01-08-2002.dtd")
                ret = Sprachtools.Translate("Derzeit wird nur die DTD 01.08.2002 unterstützt");

            System.IO.StreamWriter w = null;
            try
            {
                string _DTD = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!--Versions available: 1.1 (August-01-2002) -->
<!-- Start Simple Types -->
<!-- Supplementary Vocabulary -->
<!ELEMENT Version (#PCDATA)>
<!ELEMENT Location (#PCDATA)>
<!ELEMENT Comment (#PCDATA)>
<!ELEMENT Length (#PCDATA)>
<!ELEMENT References (#PCDATA)>
<!ELEMENT From (#PCDATA)>
<!ELEMENT To (#PCDATA)>
<!-- Specifying a maximum length for a VariableLength column can 
	reduce a VariableLength tables' import time. If MaxLength 
	is not specified then we parse URL to determine the MaxLength 
	for each column.
	* Only applies to VariableLength tables. -->
<!ELEMENT MaxLength (#PCDATA)>
<!-- Specifies which character (if any) encapsulates a 
	VariableLength AlphaNumeric column. 
	Doublequote is the default TextEncapsulator ""
	* Only applies to VariableLength tables. (Optional) -->
<!ELEMENT TextEncapsulator (#PCDATA)>
<!-- Specifies how many	digits appear to the right of the decimal symbol. 
		CAUTION: Results are undefined when importing numeric data with 
						  greater Accuracy than the Accuracy defined in index.xml	
						  For example trying to import the value 1000,25 with an 
						  accuracy of 0 might result in 1000 or an error. This 
						  behavior is specific to the implementation. 
	Zero is the default Accuracy '0' (Optional)	
	-->
<!ELEMENT Accuracy (#PCDATA)>
<!-- The decimal place is not always stored with numbers. If each number 
	is supposed to have decimal places use ImpliedAccuracy -->
<!ELEMENT ImpliedAccuracy (#PCDATA)>
<!-- Enables you to change how GoBD displays dates. 
	DD.MM.YYYY is the default Format -->
<!ELEMENT Format (#PCDATA)>
<!-- Specifies the symbol that indicates decimal values. 
	Comma is the default DecimalSymbol. ','
	Specified once per Table. -->
<!ELEMENT DecimalSymbol (#PCDATA)>
<!-- Specifies the symbol that groups the digits in large numbers. 
	Dot is the default DigitGroupingSymbol or ThousandsSeparator. '.'
	Specified once per Table -->
<!ELEMENT DigitGroupingSymbol (#PCDATA)>

<!-- Command(s) are executed in the following manner 
	 * before the import process 
	 * after the import process 
	 * before a Media is imported 
	 * after a Media is imported -->
<!ELEMENT Command (#PCDATA)>
<!-- Only the file protocol is supported at this time. 
	 * The standard uses relative URLs. 
	Absolute URLs are not allowed. The following are all invalid: 
	 * http://www.somewhere.com/data/Accounts.dat 
	 * ftp://ftp.somewhere.com/data/Accounts.dat 
	 * file://localhost/Accounts.dat 
	 * file:///Accounts.dat 
	The following are valid examples 
	 * Accounts.dat	
	 * data/Accounts.dat 
	 * data/january/Accounts.dat 
	 * ../Accounts.dat -->
<!ELEMENT URL (#PCDATA)>
<!-- Textual description of specified element (Optional) -->
<!ELEMENT Description (#PCDATA)>
<!-- The logical name of specified element. 
	Sometimes referred to business name.	
	If missing, URL will be used in place of Name. -->
<!ELEMENT Name (#PCDATA)>
<!-- Y2K Window Any year before Epoch is 2000+ 
	Default value 30.  -->
<!ELEMENT Epoch (#PCDATA)>
<!-- Element(s) that separate columns or records. 
	Semicolon is the default ColumnDelimiter. ';'
	CRLF or &#13;&#10; is the default RecordDelimiter. -->
<!ELEMENT ColumnDelimiter (#PCDATA)>
<!ELEMENT RecordDelimiter (#PCDATA)>
<!-- The number of bytes skipped before reading of URL commences. 
	Zero is the default when not specified. '0' -->
<!ELEMENT SkipNumBytes (#PCDATA)>
<!-- End Simple Types -->
<!-- Start Complex Types -->
<!-- Self-explanatory -->
<!ELEMENT Range (From, (To | Length)?)>
<!ELEMENT FixedRange (From, (To | Length))>
<!-- The document element -->
<!ELEMENT DataSet (Version, DataSupplier?, Command*, Media+, Command*)>
<!-- Supported datatypes (mandatory) -->
<!ELEMENT AlphaNumeric EMPTY>
<!ELEMENT Date (Format?)>
<!ELEMENT Numeric ((ImpliedAccuracy | Accuracy)?)>
<!-- Supported codepages: 
	Be careful to explicitly define RecordDelimiter when using 
	a non-default codepage. 
	ANSI is the default codepage when not specified -->
<!ELEMENT ANSI EMPTY>
<!ELEMENT Macintosh EMPTY>
<!ELEMENT OEM EMPTY>
<!ELEMENT UTF16 EMPTY>
<!ELEMENT UTF7 EMPTY>
<!ELEMENT UTF8 EMPTY>
<!-- Supported file formats: 
	FixedLength 
	VariableLength -->
<!ELEMENT FixedLength ((Length | RecordDelimiter)?, ((FixedPrimaryKey+, FixedColumn*) | (FixedColumn+)), ForeignKey*)>
<!ELEMENT FixedColumn (Name, Description?, (Numeric | AlphaNumeric | Date), Map*, FixedRange)>
<!ELEMENT FixedPrimaryKey (Name, Description?, (Numeric | AlphaNumeric | Date), Map*, FixedRange)>
<!ELEMENT VariableLength (ColumnDelimiter?, RecordDelimiter?, TextEncapsulator?, ((VariablePrimaryKey+, VariableColumn*) | (VariableColumn+)), ForeignKey*)>
<!ELEMENT VariableColumn (Name, Description?, (Numeric | (AlphaNumeric, MaxLength?) | Date), Map*)>
<!ELEMENT VariablePrimaryKey (Name, Description?, (Numeric | (AlphaNumeric, MaxLength?) | Date), Map*)>
<!-- Description of the entity supplying the data. (Optional) -->
<!ELEMENT DataSupplier (Name, Location, Comment)>
<!-- The first Media will contain index.xml. Importing will process each media listed -->
<!ELEMENT Media (Name, Command*, Table+, Command*)>
<!-- Elements common to FixedLength & VariableLength are propagated to Table. -->
<!ELEMENT Table (URL, Name?, Description?, Validity?, (ANSI | Macintosh | OEM | UTF16 | UTF7 | UTF8)?, (DecimalSymbol, DigitGroupingSymbol)?, SkipNumBytes?, Range?, Epoch?, (VariableLength | FixedLength))>
<!-- ForeignKeys denote joins or relationships between tables. 
	To successfully join two tables make sure both the PrimaryKey 
	and the referenced column (foreignkey) are of the same datatype. 
	Results are undefined when joining two tables with different 
	key datatypes. Most likely an error will occur. -->
<!ELEMENT ForeignKey (Name+, References)>
<!-- Maps AlphaNumeric columns from 'From' to 'To' 
	ie. From         To 
		 ============ ============= 
		 True         1 
		 True         -1 
		 False        0 
	Basically, a map is an associative container.			
	The standard implementation only supports 
	AlphaNumeric datatypes. The following 
	conversions are NOT supported.	
	Numeric      -> AlphaNumeric 
	Date         -> AlphaNumeric 
	AplhaNumeric -> Date 
	AlphaNumeric -> Numeric -->
<!ELEMENT Map (Description?, From, To)>
<!-- Documentation for table validity. -->
<!ELEMENT Validity (Range, Format?)>
<!-- End Complex Types -->";

                // The file is written with the system default encoding. Path and name are
                // concatenated with no separator added.
                w = new System.IO.StreamWriter(Pfad + FileName, false, Encoding.Default);
                w.AutoFlush = false;
                w.Write(_DTD);
                w.Flush();
                w.Close();
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                // Closes the writer again if an exception struck before the Close in the try
                // block. Errors from this second close are swallowed so they cannot replace the
                // exception already thrown.
                try
                {
                    if (w != null)
                        w.Close();
                }
                catch { }
            }
            return ret;
        }

        /// <summary>
        /// Creates or truncates Path + FileName and writes the XML declaration, then the DOCTYPE
        /// naming DataSet and the DTD file, then the document. The declaration is written by hand
        /// because Doc itself holds only the DataSet element. Output is indented with one tab per
        /// level.
        /// </summary>
        public static void WriteXml(XmlDocument Doc, string FileName, string Path)
        {
            System.IO.FileStream fs = null;
            try
            {
                // Create the stream and XmlTextWriter objects.
                // Adding encoding for the new file.
                // Originally XmlDocument didn't care about any
                // encodings, but now since XmlDocument uses Unicode
                // it will save all files using UTF-8, so we need to let it know
                fs = new System.IO.FileStream(Path + FileName, System.IO.FileMode.Create);

                XmlTextWriter writer = new XmlTextWriter(fs, Encoding.UTF8);

                writer.Indentation = 1;
                writer.IndentChar = '\t';
                writer.Formatting = Formatting.Indented;
                // UTF8.BodyName gives the encoding label for the declaration, so it matches the
                // encoding the writer actually uses.
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\"");
                // The DTD is referenced only by its system identifier, the fixed file name. The
                // reader resolves it relative to the XML file, so WriteDTD should put the DTD in
                // the same directory.
                writer.WriteDocType("DataSet", null, "GoBD-01-08-2002.dtd", null);

                // Write the whole document to the file.
                Doc.WriteTo(writer);
                // Flush everything and close the streams.
                writer.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The stream is closed here as well, in case the writer was never closed because
                // WriteTo threw. Close errors are ignored.
                try
                {
                    if (fs != null)
                        fs.Close();
                }
                catch { }
            }
        }

    }
}
