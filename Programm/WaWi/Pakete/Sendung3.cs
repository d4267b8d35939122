using System;
using System.Collections.Generic;
using DatabaseLibrary;
using System.Data;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WaWi.Geschäftspartner;

namespace WaWi.Pakete
{
   /// <summary>
   /// Wird eine Sendung geladen, werden sämtliche zugehörigen Positionen geladen.
   /// </summary>
   public class Sendung3 : IDatensatz, IDatabaseRow, IVersendungPosition
   {
      #region Instanzvariablen

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private DbConnection dbConn;
      

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      public bool BeimVerwerfenLöschen;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private bool deleted;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private WaWi.Belege.Interfaces.VDAfrankaturschlüssel frankSchlüssel = WaWi.Belege.Interfaces.VDAfrankaturschlüssel.Kein;

      /// <summary>
      /// Gibt an, ob die Sendung schon einmal mit einer Versandart wie z. B. der eines Hamburger Spediteurs gedruckt wurde.
      /// </summary>
      private bool gedruckt;

      /// <summary>
      /// Gibt an, ob die Sendung schon einmal mit einer der Versandart einer Spedition gedruckt wurde.
      /// </summary>
      private bool gedrucktFB;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      public bool LieferscheinModifiedMarker;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private bool modified;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private bool modifiedPositionsnummer;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private bool spediteurGesetzt;

      /// <summary>
      /// Datenbankeindeutige ID. Dies ist nicht die Sendungsnummer!
      /// </summary>
      private int id;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private WaWi.Belege.Interfaces.VDAtransportmittelschlüssel tmSchlüssel = WaWi.Belege.Interfaces.VDAtransportmittelschlüssel.Kein;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int nummer;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int positionsnummer;
      
      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int sendungKundeID;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int sendungKundeNummer;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int verladungID = 0;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private int versenderAdresseID = 0;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private string frachtführernummer = "";
      
      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private string notiz = "";
      
      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private string sendungKundeFirmBez = "";

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private string transportmittel = "";

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private string herstellernummer = "";

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private System.DateTime eintreffSoll = DateTime.MinValue;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private System.DateTime geändertAm = DateTime.MinValue;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private System.DateTime geändertAmCache = DateTime.MinValue;

      /// <summary>
      /// Datum und Uhrzeit der Übergabe an den Spediteur.
      /// </summary>
      private System.DateTime übergabe = DateTime.MinValue;
      
      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private Verladung verladung = null;

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      private WaWi.Geschäftspartner.Kunde sendungKunde = null;

      private List<Sendung3Position> positionen = new List<Sendung3Position>();
      private List<Sendung3Position> zuLöschendePositionen = new List<Sendung3Position>();

      #endregion

      #region Konstruktoren

      internal Sendung3(Verladung Verladung, int Nummer, int Positionsnummer)
      {
         // This constructor saves a new, empty Sendung right away, so it gets a database ID before
         // any position is added. SetModified is needed because Save does nothing unless modified
         // or modifiedPositionsnummer is set. BeimVerwerfenLöschen is set after
         // SpeichernAbschließen, because SpeichernAbschließen resets it to false.
         dbConn = DbConnection.Current;
         nummer = Nummer;
         this.verladung = Verladung;
         this.positionsnummer = Positionsnummer;
         SetModified();
         Save();
         SpeichernAbschließen();
         BeimVerwerfenLöschen = true;
      }

      public Sendung3(int ID, Verladung Verladung, int Nummer)
      {
         dbConn = DbConnection.Current;
         nummer = Nummer;

         // The lookup is by ID only. Nummer is overwritten by the loaded value, and the Verladung
         // is only attached if its ID matches the row.
         Load(this, Verladung, "s.sendung3id=" + ID.ToString());
      }

      private Sendung3()
      {
         dbConn = DbConnection.Current;
      }

      #endregion

      #region Eigenschaften

      /// <summary>
      /// Liefert das Verladungsobjekt, dem diese Sendung angehört.
      /// </summary>
      public Verladung Verladung
      {
         get { return verladung; }
         set
         {
            verladung = value;
            if (verladung == null)
            {
               // Clearing the Verladung only marks the Sendung as modified if an ID was set
               // before.
               if (verladungID == 0)
                  return;
               verladungID = 0;
            }
            else if (verladungID == verladung.ID)
               return;

            verladungID = value == null ? 0 : value.ID;
            SetModified();
         }
      }

      /// <summary>
      /// Gibt einen grob einschätzenden Schlüsselwert über die erwarteten Transportkosten an.
      /// </summary>
      public WaWi.Belege.Interfaces.VDAfrankaturschlüssel Frankaturschlüssel
      {
         get { return frankSchlüssel; }
         set
         {
            // A null value is stored as Frei, not as Kein.
            WaWi.Belege.Interfaces.VDAfrankaturschlüssel tmp =
               value == null ? WaWi.Belege.Interfaces.VDAfrankaturschlüssel.Frei : value;

            if (tmp != frankSchlüssel)
            {
               frankSchlüssel = tmp;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Gibt die Art des Transportmittels für diese Sendung an.
      /// </summary>
      public WaWi.Belege.Interfaces.VDAtransportmittelschlüssel Transportmittelschlüssel
      {
         get { return tmSchlüssel; }
         set
         {
            WaWi.Belege.Interfaces.VDAtransportmittelschlüssel tmp =
               value == null ? WaWi.Belege.Interfaces.VDAtransportmittelschlüssel.Kein : value;

            if (tmp != tmSchlüssel)
            {
               tmSchlüssel = tmp;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Soll-Ankunftszeit beim Empfänger. Eine Abweichung hiervon wird nicht protokolliert.
      /// <br>Es handelt sich um eine reine Information für den Empfänger.</br>
      /// </summary>
      public DateTime EintreffSoll
      {
         get { return eintreffSoll; }
         set
         {
            if (value != eintreffSoll)
            {
               eintreffSoll = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Liefert, wann der letzte speichernde Zugriff hierauf, d. h. Einfügen, Ändern oder Löschen (letzteres im Zugriffszähler),
      /// stattgefunden hat.
      /// </summary>
      public DateTime LetzteÄnderung
      {
         get { return geändertAm; }
      }

      /// <summary>
      /// Zeitpunkt der Übergabe dieser Sendung an den Spediteur.
      /// </summary>
      public DateTime Übergabe
      {
         get { return übergabe; }
         set
         {
            if (value != übergabe)
            {
               übergabe = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Gibt eine Referenz auf alle Unterpositionen zurück, also auch auf die Positionen jeder vorhandenen Unterposition.
      /// </summary>
      public List<Sendung3Position> AllePositionen
      {
         get
         {
            List<Sendung3Position> temp = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in positionen)
            {
               temp.Add(S3p);
               temp.AddRange(S3p.AllePositionen);
            }
            return temp;
         }
      }

      /// <summary>
      /// Gibt die sämtlichen enthaltenen Artikelpositionen zurück (mit allen Lieferscheinen).
      /// </summary>
      public List<Sendung3Position> ArtikelPositionen
      {
         get
         {
            List<Sendung3Position> result = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in positionen)
            {
               if (S3p.PositionTyp == Sendung3PositionTyp.Artikel)
               {
                  result.Add(S3p); //Ist sie ein Artikel
               }
               else if (S3p.PositionTyp == Sendung3PositionTyp.Verpackung)
               {
                  result.AddRange(S3p.ArtikelPositionen); //Ist sie ein Verpackung
               }
            }
            return result;
         }
      }

      /// <summary>
      /// Gibt die enthaltenen Artikelpositionen zurück, wobei sie jedoch mengenmäßig je Artikel zusammengefasst erscheinen.
      /// </summary>
      public List<Sendung3Position> ArtikelPositionenZusammengefasst
      {
         get
         {
            List<Sendung3Position> result = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in ArtikelPositionen)
            {
               Sendung3Position gefunden = null;
               foreach (Sendung3Position EnthaltText3p in result)
               {
                  // Every earlier entry that matches receives the quantity. A new shallow copy is
                  // added only if none matched, so the originals stay unchanged.
                  if (S3p.EntsprichtÜbergeordneterPackposition(EnthaltText3p))
                  {
                     gefunden = EnthaltText3p; //enthaltende Treffer suchen für Mengenübernahme
                     gefunden.Einzelmenge += S3p.Einzelmenge;
                  }
               }
               if (gefunden == null)
               {
                  gefunden = S3p.FlacheKopie(false);
                  result.Add(gefunden);
               }
            }
            return result;
         }
      }

      /// <summary>
      /// Liefert alle Packhilfsmittelpositionen auf unterster Stufe, also nicht die, die andere Positionen enthalten (sowohl Verpackungen, aber auch
      /// direkt am Artikel eingefügten Packhilfsmitteln).
      /// </summary>
      public List<Sendung3Position> DirektePackhilfsmittelPositionen
      {
         get
         {
            List<Sendung3Position> result = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in positionen)
            {
               if (S3p.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
               {
                  result.Add(S3p); //Ist sie ein Packhilfsmittel?
               }
            }
            return result;
         }
      }

      /// <summary>
      /// Gibt alle direkten Verpackungspositionen zurück.
      /// </summary>
      public List<Sendung3Position> DirekteVerpackungPositionen
      {
         get
         {
            List<Sendung3Position> res = new List<Sendung3Position>();
            foreach (Sendung3Position s3p in positionen)
            {
               if (s3p.PositionTyp == Sendung3PositionTyp.Verpackung)
               {
                  res.Add(s3p);
               }
            }
            return res;
         }
      }

      /// <summary>
      /// Liefert alle Packhilfsmittelpositionen.
      /// </summary>
      public List<Sendung3Position> PackhilfsmittelPositionen
      {
         get
         {
            List<Sendung3Position> result = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in positionen)
            {
               if (S3p.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
               {
                  result.Add(S3p); //Ist sie ein Packhilfsmittel?
               }
               result.AddRange(S3p.PackhilfsmittelPositionen);
            }
            return result;
         }
      }

      /// <summary>
      /// Gibt die (sichtbaren) Unterpositionen zurück.
      /// </summary>
      public IList<Sendung3Position> Positionen
      {
         get { return positionen.AsReadOnly(); }
      }

      /// <summary>
      /// Gibt alle Verpackungen, also auch Unterverpackungen, zurück.
      /// </summary>
      public List<Sendung3Position> VerpackungPositionen
      {
         get
         {
            List<Sendung3Position> result = new List<Sendung3Position>();
            foreach (Sendung3Position S3p in positionen)
            {
               if (S3p.PositionTyp == Sendung3PositionTyp.Verpackung)
               {
                  result.Add(S3p);
               }
               result.AddRange(S3p.VerpackungPositionen);
            }
            return result;
         }
      }

      public SortedList<int, Sendung3Lieferschein> Lieferscheine
      {
         get
         {
            SortedList<int, Sendung3Lieferschein> list;
            // Delivery notes are kept per Sendung ID in the Verladung cache. An empty list is
            // created and registered on first access, so later additions go into the shared cache.
            // Before the first save the key is 0, and that entry is shared by all unsaved
            // Sendungen.
            if (!verladung.Lieferscheine.TryGetValue(id, out list))
            {
               list = new SortedList<int, Sendung3Lieferschein>();
               verladung.Lieferscheine.Add(id, list);
            }
            return list;
         }
      }

      /// <summary>
      /// Liefert die Sendung zurück, d. h. this.
      /// <br>Implementierung des Interface IVersendungPosition</br>
      /// </summary>
      public Sendung3 Sendung
      {
         get { return this; }
      }

      /// <summary>
      /// Interfacemitglied, immer gibt null zurück, da Sendungen keinen Parent haben.
      /// </summary>
      public IVersendungPosition Parent
      {
         get { return null; }
      }

      #region "Versender"

      public WaWi.Geschäftspartner.Kunde SendungKunde
      {
         get
         {
            //Abruf bei Bedarf
            if (sendungKunde == null && sendungKundeID > 0)
            {
               try
               {
                  // A customer that cannot be loaded gives null, and because sendungKundeID stays
                  // set, the next access tries again.
                  sendungKunde = new WaWi.Geschäftspartner.Kunde(sendungKundeID);
               }
               catch
               {
                  sendungKunde = null;
               }
            }
            return sendungKunde;
         }
         set
         {
            // Setting null clears the customer only if one was set. Setting the same customer
            // again refreshes the cached name and number without marking the Sendung as modified.
            if (sendungKundeID != 0 && value == null)
            {
               sendungKundeID = 0;
               sendungKunde = null;
               sendungKundeFirmBez = "";
               sendungKundeNummer = 0;
               SetModified();
            }
            else if (value != null)
            {
               if (sendungKundeID != value.ID)
               {
                  sendungKundeID = value.ID;
                  SetModified();
               }
               sendungKunde = value;
               sendungKundeFirmBez = value.FirmBez1;
               sendungKundeNummer = value.Nummer;
            }
         }
      }

      public Versenderadresse Versenderadresse
      {
         get
         {
            if (VersenderAdresseID != 0)
            {
               return new Versenderadresse(VersenderAdresseID);
            }

            return null;
         }
      }
      #endregion

      /// <summary>
      /// Gibt an, ob diese Position gelöscht wurde (und damit inkonsistente Eigenschaftswerte und Zustände hat, sodass
      /// allenfalls noch Lese-, aber keine Schreibaktionen darauf folgen dürfen).
      /// </summary>
      public bool Deleted
      {
         get { return deleted; }
      }

      /// <summary>
      /// Gibt an, ob der Spediteur über diese Sendung schon unterrichtet wurde.
      /// </summary>
      public bool DFÜnachVDA4920
      {
         get { return spediteurGesetzt; }
         set
         {
            if (value != spediteurGesetzt)
            {
               spediteurGesetzt = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Gibt an ob die Sendung schon einmal mit einer Versandart wie z. B. der eines Hamburger Spediteurs gedruckt wurde.
      /// </summary>
      public bool Gedruckt
      {
         get { return gedruckt; }
         set
         {
            if (value != gedruckt)
            {
               gedruckt = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Gibt an ob die Sendung schon einmal mit der Versandart einer Spedition gedruckt wurde.
      /// </summary>
      public bool GedrucktFB
      {
         get { return gedrucktFB; }
         set
         {
            if (value != gedrucktFB)
            {
               gedrucktFB = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Liefert true zurück, da Sendungen immer sowohl Position als auch Container sind.
      /// </summary>
      public bool IsContainer
      {
         get { return true; }
      }

      /// <summary>
      /// Gibt an, ob diese Sendung noch gar nicht existierte.
      /// </summary>
      public bool IsNew
      {
         get { return id == 0; }
      }

      /// <summary>
      /// Gibt an, ob diese Sendung noch nicht zur Datenbank gespeichert wurde.
      /// <br>Sie ist also nicht mit den Werten der Datenbank synchron.</br>
      /// </summary>
      public bool Modified
      {
         get { return modified; }
      }

      /// <summary>
      /// Liefert 1 zurück, da die Sendung selbst immer als Einzelmenge existiert.
      /// </summary>
      public decimal FaktorUnterposition
      {
         get { return 1; }
      }

      /// <summary>
      /// Gibt das rekursiv ermittelte Masse (Nettogewicht) zurück.
      /// </summary>
      public decimal RekursiveMasse
      {
         get
         {
            decimal result = 0;
            foreach (Sendung3Position S3P in positionen)
            {
               result += S3P.RekursiveMasse;
            }
            return result;
         }
      }

      /// <summary>
      /// Datenbankeindeutige ID. Dies ist nicht die Sendungsnummer!
      /// </summary>
      public int ID
      {
         get { return id; }
      }

      /// <summary>
      /// Gibt 0 zurück, da in diesem Container-Sinnbeitrag die Position der obersten Ebene zugeordnet ist.
      /// </summary>
      public int Level
      {
         get { return 0; }
      }

      /// <summary>
      /// Liefert die Sendungsnummer.
      /// </summary>
      public int Nummer
      {
         // Example: prefix 1234 and nummer 5 give 123405. This only works as long as nummer stays
         // below 100.
         get { return verladung.SendungsnummerPräfix * 100 + nummer; }
      }

      /// <summary>
      /// Liefert den die Sendungsnummer ergänzenden Nummernteil (8. bis 10. Ziffer der Sendungsnummer).
      /// <br>Dieser Nummernteil kann keine Ziffer darstellen, jedoch dieselbe Nummer wie ein anderer Satz.</br>
      /// <br>Damit ist mit der Kombination Verladungsnummer-NummerPostfix ein eindeutiger Satz definiert, und zwar
      /// sehr einfach.</br>
      /// </summary>
      public int NummerPostfix
      {
         get { return nummer; }
         set
         {
            if (value != nummer)
            {
               nummer = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Gibt die Positionsnummer dieser Sendung im Rahmen der Verladung an.
      /// </summary>
      public int Positionsnummer
      {
         get { return positionsnummer; }
         set
         {
            if (value != positionsnummer)
            {
               positionsnummer = value;
               modifiedPositionsnummer = true;
            }
         }
      }

      public int SendungKundenID
      {
         get { return sendungKundeID; }
         set
         {
            if (value != sendungKundeID)
            {
               sendungKundeID = value;
               // When the ID changes, all cached customer data is cleared. SetModified is not
               // called here, so this alone does not cause a save.
               sendungKundeFirmBez = ""; //Cache-Leerung
               sendungKundeNummer = 0;
               sendungKunde = null;
            }
         }
      }

      /// <summary>
      /// Liefert die Kundennummer des Kunden dieser Sendung.
      /// </summary>
      public int SendungKundeNummer
      {
         get { return sendungKundeNummer; }
      }

      public int VersenderAdresseID
      {
         get { return versenderAdresseID; }
         set
         {
            // Changing this does not call SetModified, so it is only written to the database
            // together with some other change.
            versenderAdresseID = value;
         }
      }
      #region "ferner Mengenspalten"

      public string Anschrift
      {
         get
         {
            string res = "";
            // The address is taken from the delivery note with the lowest ID.
            if (Lieferscheine != null && Lieferscheine.Count > 0)
            {
               foreach (Sendung3Lieferschein S3Ls in Lieferscheine.Values)
               {
                  res = S3Ls.Lieferadresse;
                  break;
               }
            }
            return res;
         }
      }

      public string ColBelegposition
      {
         get { return ""; }
      }

      public string ColBezeichnung
      {
         get { return notiz; }
      }

      public string ColBezeichnung2
      {
         get { return ""; }
      }

      public string ColChargennummer
      {
         get { return ""; }
      }

      public string ColEinzelmenge
      {
         get { return ""; }
      }

      public string ColKundenauftrag
      {
         get { return ""; }
      }

      public string ColMengeInSendung
      {
         get { return ""; }
      }

      /// <summary>
      /// Liefert die Sendungsnummer.
      /// </summary>
      public string ColNummer
      {
         get
         {
            // The prefix is padded to six digits and the suffix to two. Example: prefix 123,
            // nummer 7 gives "00012307". Numbers above 99 are cut to their last two digits.
            string tmp = "00000" + verladung.SendungsnummerPräfix.ToString();
            string tmp2 = "0" + nummer.ToString();
            return tmp.Substring(tmp.Length - 6, 6) + tmp2.Substring(tmp2.Length - 2, 2);
         }
      }

      public string ColNummer2
      {
         get { return ""; }
      }

      public string ColVDAschlüssel
      {
         get { return frankSchlüssel.ToString(); }
      }

      /// <summary>
      /// Instanzvariable.
      /// <br>FNr</br>
      /// </summary>
      public string Frachtführernummer
      {
         get { return frachtführernummer; }
         set
         {
            if (value != frachtführernummer)
            {
               frachtführernummer = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Notizfeld für diese Sendung.
      /// </summary>
      public string Notiz
      {
         get { return notiz; }
         set
         {
            if (value != notiz)
            {
               notiz = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Liefert den Namen des Sendungskunden.
      /// </summary>
      public string SendungKundeBez
      {
         get { return sendungKundeFirmBez; }
      }

      /// <summary>
      /// Instanzvariable.
      /// </summary>
      public string Transportmittel
      {
         get { return transportmittel; }
         set
         {
            if (value != transportmittel)
            {
               transportmittel = value;
               SetModified();
            }
         }
      }

      /// <summary>
      /// Liefert den VDA-LS-Code der ersten Lieferscheinposition in der Sendung (aber natürlich sollte er in allen derselbe sein).
      /// </summary>
      public string VDACode
      {
         get
         {
            string result = ""; //muss hier gesetzt sein, sonst folgt kein return-Check!
            if (Lieferscheine != null && Lieferscheine.Count > 0)
            {
               foreach (Sendung3Lieferschein S3Ls in Lieferscheine.Values)
               {
                  result = S3Ls.VDAcode;
                  break;
               }
            }
            return result;
         }
      }

      public string VollePositionsnummer
      {
         get { return positionsnummer.ToString(); }
      }

      public string ColHerstellerNr
      {
         get { return herstellernummer; }
      }

      #endregion

      #endregion
      
      #region Methoden

      /// <summary>
      /// Fügt der Sendung den gegebenen Lieferschein hinzu.
      /// </summary>
      public void AddLieferschein(Sendung3Lieferschein LS)
      {
         SortedList<int, Sendung3Lieferschein> list = this.Lieferscheine;
         if (!list.ContainsKey(LS.ID))
         {
            LieferscheinModifiedMarker = true;
            list.Add(LS.ID, LS);
         }
      }

      /// <summary>
      /// Fügt dieser Sendung die gegebene Positions auf Ebene 1, also nicht verpackt, hinzu.
      /// </summary>
      /// <param name="Position">Einzufügende Sendungsposition</param>
      /// <param name="PositionsNummer">Positionsnummer, an der dieser Teil eingefügt werden soll. -1, falls die Position ans Ende gesetzt werden soll.</param>
      public void AddPosition(Sendung3Position Position, int PositionsNummer)
      {
         // A negative number puts the position at the end. Example: with 4 positions it gets
         // number 5.
         Position.Positionsnummer = PositionsNummer < 0 ? positionen.Count + 1 : PositionsNummer;
         InsertIntoPositionen(Position);
         Position.SetNewParent(this);
         Position.AktualisiereMengen();
      }

      /// <summary>
      /// Erzeugt für jede gegebene BelegPosZuSendung3Position eine Sendung-Position.<br></br>
      /// Falls ein Packplan vorliegt, erstellt diese Methode passend zum Packplan möglicherweise mehrere Sendung3Positionen.
      /// </summary>
      /// <param name="Poslist">Liste mit BelegPosZuSendung3Position-Objekten</param>
      /// <param name="PPZ">Packplanzuordnung</param>
      public void CreateMehrerePositionenNachEinemPackplan(List<BelegPosZuSendung3Position> Poslist, WaWi.Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung PPZ)
      {
         //alle Positionenen in die Sendung einfügen

         IVersendungPosition ins = this;

         // Without a packing plan, or with depth 0, every document position is placed directly at
         // the top level of this Sendung.
         if (PPZ == null || PPZ.Packplan.Tiefe == 0)
         {
            foreach (BelegPosZuSendung3Position BP in Poslist)
            {
               BP.Ziel = ins;
               BP.Create();
            }
         }
         else
         {
            int i = PPZ.Packplan.Tiefe; //Tiefe des Packplans mindestens 1

            SetModified();

            List<Sendung3Position> PotentiellePositionen = new List<Sendung3Position>();
            List<PackplanPosition> PackHierarchie = PPZ.Packplan.PackHierarchie;

            if (i > 0)
            {
               foreach (BelegPosZuSendung3Position BP in Poslist)
               {
                  // Document positions with a quantity of zero or less are skipped entirely.
                  if (BP.Menge <= 0)
                     continue;

                  PotentiellePositionen = FindePotentiellePackpositionen(PackHierarchie, PPZ.Artikel.ID);

                  // No matching packaging exists yet, so the article is created through the
                  // packing plan with its full quantity.
                  if (PotentiellePositionen.Count == 0)
                  {
                     //lege Artikel an
                     BP.Create(PPZ, this);
                     continue;
                  }

                  // Only the remainder that did not fit into existing packagings is created as a
                  // new position.
                  decimal BPuebrige = ErstelleZusätzlicheArtikelPositionenNachPackplan(PotentiellePositionen, PackHierarchie, BP, PPZ);

                  if (BPuebrige > 0)
                     BP.Create(PPZ, this, BPuebrige);
               }
            }
         }
      }
      
      /// <summary>
      /// Löscht diese Sendung aus der Datenbank.
      /// </summary>
      public void Delete()
      {
         // The flag is cleared only after the commit. So a failure in DeleteRow or in the commit
         // leads to a rollback, and on success the id is reset to 0, which makes IsNew true again.
         bool isCompleted = true;
         try
         {
            dbConn.BeginTransaction_OBSOLETE();
            dbConn.DeleteRow("sendung3", "sendung3id=" + this.ID.ToString());
            dbConn.Commit_OBSOLETE();
            isCompleted = false;
            id = 0;
            deleted = true;
         }
         finally
         {
            if (isCompleted) dbConn.Rollback_OBSOLETE();
         }
      }

      public void ErsetzeLieferschein(Sendung3Lieferschein Neu, Sendung3Lieferschein Alt)
      {
         // Nothing happens unless both delivery notes belong to this Sendung and are different.
         if (Alt.SendungID != this.id || Neu.SendungID != this.id || Alt.ID == Neu.ID)
         {
            return;
         }

         SortedList<int, Sendung3Lieferschein> list = this.Lieferscheine; // kein TryGetValue; list wird sonst beim Neuen nicht eingetragen!

         if (!list.ContainsKey(Neu.ID))
         {
            list.Add(Neu.ID, Neu);
         }

         // Every top-level position is repointed and saved right away, before the old delivery
         // note is removed from the cache and deleted.
         foreach (Sendung3Position pos in this.positionen)
         {
            pos.ErsetzeLieferschein(Neu, Alt);
            pos.Save();
         }

         if (list.ContainsKey(Alt.ID))
         {
            list.Remove(Alt.ID);
         }
         // The old delivery note is deleted only after all positions have been repointed, so no
         // position still refers to it.
         Alt.Delete();
         LieferscheinModifiedMarker = true;
      }
      
      /// <summary>
      /// Verteilt die Menge der gegebenen Belegposition auf die potenziellen Packpositionen, soweit in diesen noch
      /// Platz ist, und liefert die nicht zugeordnete Restmenge zurück.
      /// </summary>
      /// <param name="PotentiellePositionen">Die große Ausgangsmenge</param>
      /// <param name="PackHierarchie">Gegebene Packhierarchie, die durch den Packplan vorgegeben ist und von innnen
      /// nach außen arbeitet, d. h. die letzte Pos ist die äußerste Verpackung, die erste die innerste Verpackung, die
      /// als Artikel zugewiesen wird.</param>
      /// <returns>Noch nicht zugeordnete Restmenge</returns>
      private decimal ErstelleZusätzlicheArtikelPositionenNachPackplan(List<Sendung3Position> PotentiellePositionen, List<PackplanPosition> PackHierarchie, BelegPosZuSendung3Position Belegpos, WaWi.Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung PPZ)
      {
         decimal zuÜberführen = Belegpos.Menge;
         Packplan PP = PPZ.Packplan;

         //ungültige PackHierarchie
         if (PackHierarchie.Count == 0)
            return zuÜberführen; //nichts zu tun

         //Positionen, deren Artikel mit dem enthalteten Artikel des Packplan-Operators
         foreach (Sendung3Position S3p in PotentiellePositionen)
         {
            if (zuÜberführen <= 0)
               return zuÜberführen;

            //Mittelwert-Berechnung nach der Relation "Falls alles in dieser Verpackung versendet wird, wie voll ist sie"
            decimal bestehendeMengeInVerpackung = 0;
            foreach (Sendung3Position S3p2 in S3p.Positionen)
            {
               if (S3p2.PositionTyp != Sendung3PositionTyp.Artikel)
                  continue;
               bestehendeMengeInVerpackung += S3p2.MengeInSendungPosition;
            }

            // The capacity is the packing-plan quantity times the quantity of the packaging.
            // Example: PPZ.Menge 10 and 3 packages give 30, and with 12 already inside, 18 are
            // free.
            decimal zuverladendeMengeBeimPackplan = PPZ.Menge * S3p.MengeInSendungPosition;
            decimal freieMengeInVerpackung = zuverladendeMengeBeimPackplan - bestehendeMengeInVerpackung;

            //caclculate which amount of articles can fit into this package
            decimal wirdUeberfuehrt = 0;
            // The quantity is divided by the package count and cut to whole numbers. Example: 18
            // free over 3 packages gives 6. That count, not 18, is subtracted from zuÜberführen. A
            // package quantity of 0 throws DivideByZeroException.
            if (zuÜberführen <= freieMengeInVerpackung) //alles passt in ein Packstück
               wirdUeberfuehrt = decimal.Truncate(zuÜberführen/S3p.MengeInSendungPosition); //nur ganze Artikel zulassen
            else //z. B. BP-Menge > des Packstücks, also Menge reduzieren
               wirdUeberfuehrt = decimal.Truncate(freieMengeInVerpackung/S3p.MengeInSendungPosition); //nur ganze Artikel zulassen
            if (wirdUeberfuehrt > 0)
            {
               zuÜberführen -= wirdUeberfuehrt;
               //Artikel an gegebenen Parent in neuem Sendung3-Objekt anlegen
               Belegpos.Create(S3p, PPZ, wirdUeberfuehrt, PPZ.Gesamtmenge, PP.Tiefe, false);
            }
         }

         // The second pass fills free space on the outer packaging levels with whatever is left
         // over.
         foreach (Sendung3Position S3p in PotentiellePositionen)
         {
            if (zuÜberführen <= 0)
               return zuÜberführen;

            zuÜberführen = FülleFreieVerpackungsposition(PackHierarchie, S3p, Belegpos, PPZ, zuÜberführen);
         }

         return zuÜberführen;
      }
      
      public Sendung3Position ErzeugePosition(Sendung3PositionTyp Typ)
      {
         Sendung3Position temp = null;
         bool isCompleted = false;
         try
         {
            dbConn.BeginTransaction_OBSOLETE();
            // Nummer bestimmen: Max + 1
            temp = new Sendung3Position(this, this.GetHöchstePositionsnummer() + 1, Typ);
            // The position is inserted sorted by Positionsnummer. If the ID is already present,
            // the transaction is rolled back and null is returned.
            isCompleted = this.InsertIntoPositionen(temp);
         }
         finally
         {
            if (isCompleted) dbConn.Commit_OBSOLETE();
            else dbConn.Rollback_OBSOLETE();
         }
         if (!isCompleted) return null;
         return temp;
      }
      
      /// <summary>
      /// Ruft alle Packpositionen ab, die denselben Artikel wie den per Parameter gegebenen haben.
      /// </summary>
      /// <param name="PotentiellePositionen">Packpositionen</param>
      /// <param name="EnthalteneVariantenID">ArtikelID</param>
      /// <returns>Liste mit den Packpositionen, deren Artikel EnthalteneVariantenID ist</returns>
      private List<Sendung3Position> FiltereVerpackungenNachArtikel(List<Sendung3Position> PotentiellePositionen, int EnthalteneVariantenID)
      {
         List<Sendung3Position> Results = new List<Sendung3Position>();
         foreach (Sendung3Position S3p in PotentiellePositionen)
         {
            // Only the first child is looked at. A packaging is kept only if its first child is an
            // article with the given variant, and one such child adds the packaging once.
            foreach (Sendung3Position S3pos in S3p.Positionen)
            {
               if (S3pos.PositionTyp != Sendung3PositionTyp.Artikel)
                  break;
               if (S3pos.VariantenID != EnthalteneVariantenID)
                  break;

               //hier einordnen
               Results.Add(S3p);
               break;
            }
         }
         return Results;
      }

      /// <param name="PotentiellePositionen">Liste mit Packpositionen, die die gesuchte Packhierarchie enthalten.</param>
      /// <param name="PackHierarchie">Packplanhierarchie mit dem gesuchten Artikeln, dessen Dervative eine Mindestpackanzahl in einer Verpackung haben sollen.</param>
      /// <returns>Liste mit Packpositionen, die der gegebenen PackHierarchie entsprechen.</returns>
      private List<Sendung3Position> FiltereVerpackungenNachHierarchie(List<Sendung3Position> PotentiellePositionen, List<PackplanPosition> PackHierarchie)
      {
         List<Sendung3Position> Results = new List<Sendung3Position>();
         foreach (Sendung3Position S3p in PotentiellePositionen)
         {
            //überprüfe im Einzelnen, ob die Packebene entsprechend der, die in der Hierarchie angegeben wird, in den Packpositionen vorliegt
            bool match = true;
            //ansteigende Hierarchie durchlaufen, bis die des Packplans erreicht ist
            Sendung3Position S3p2 = S3p;
            // The hierarchy is walked from the last entry backwards while climbing up through the
            // parents. If the top of the tree is reached early, the packaging still counts as a
            // match.
            for (int i = PackHierarchie.Count - 1; i >= 0; i--)
            {
               if (PackHierarchie[i].Artikel.ID != S3p2.VariantenID)
               {
                  match = false;
                  break;
               }

               if (!(S3p2.Parent is Sendung3Position))
                  break;

               S3p2 = (Sendung3Position) S3p2.Parent;
            }
            if (match)
            {
               Results.Add(S3p);
            }
         }
         return Results;
      }
      
      /// <param name="PackHierarchie">Operator-Parameter-Beziehung</param>
      /// <param name="EnthalteneVariantenId">Artikel, der in PackHierarchie enthalten sind.</param>
      private List<Sendung3Position> FindePotentiellePackpositionen(List<PackplanPosition> PackHierarchie, int EnthalteneVariantenId)
      {
         // Only the last hierarchy entry is searched for. An empty hierarchy throws here, before
         // the filters run.
         PackplanPosition PPos = PackHierarchie[PackHierarchie.Count - 1]; //aktuell prüfende Hierarchie, ist die Leafposition

         List<Sendung3Position> res = new List<Sendung3Position>(); //Ergebnisliste
         //Rekursive Suche, Start auf der obersten Ebene, d. h. den Einzelpositionen der Sendung3
         foreach (Sendung3Position S3p in this.Positionen)
         {
            FindePotentielleInnereVerpackungen(res, S3p, PPos);
         }

         //Verpackungen, deren enthaltene Positionen den gegebenen Artikel haben
         res = FiltereVerpackungenNachArtikel(res, EnthalteneVariantenId);

         //im Einzelnen die Verpackungen raussuchen, die der Packhierarchie entsprechen
         res = FiltereVerpackungenNachHierarchie(res, PackHierarchie);

         return res;
      }

      private void FindePotentielleInnereVerpackungen(List<Sendung3Position> PotentiellePositionen, Sendung3Position S3p, PackplanPosition ZuFindendePackplanPosition)
      {
         // The search goes down through packagings only. Articles and packing aids below them are
         // not visited.
         if (S3p.PositionTyp != Sendung3PositionTyp.Verpackung)
            return;

         if (S3p.PositionTyp == Sendung3PositionTyp.Verpackung &&
             S3p.VariantenID == ZuFindendePackplanPosition.VariantenID)
         {
            PotentiellePositionen.Add(S3p);
         }

         foreach (Sendung3Position S3p2 in S3p.Positionen)
         {
            FindePotentielleInnereVerpackungen(PotentiellePositionen, S3p2, ZuFindendePackplanPosition);
         }
      }

      private decimal FülleFreieVerpackungsposition(List<PackplanPosition> PackHierarchie,
         Sendung3Position S3p, BelegPosZuSendung3Position Belegpos, WaWi.Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung PPZ, decimal ZuÜberführendeMenge)
      {
         //ungültige PackHierarchie
         if (PackHierarchie.Count == 0)
            return ZuÜberführendeMenge; //nichts zu tun

         PackplanPosition PPos = null;
         for (int i = PackHierarchie.Count - 1; i >= 0; i--)
         {
            PPos = PackHierarchie[i]; //aktuell prüfende Hierarchie

            // The packaging at each level has to be the article the packing plan expects.
            // Otherwise the operation is aborted with a translated message.
            if (S3p.Artikel.ID != PPos.Artikel.ID)
            {
               string msg = Sprachtools.Translate("Für die Verwendung von Packplänen wurde eine unpassende Sendungsposition übergeben.\r\n\r\nErwartete Verpackung laut Packplan: {0}\r\nErhaltene Verpackung: {1}",
                  PPos.Artikel.Artikelnummer + " (" + PPos.Artikel.Bezeichnung + ")",
                  S3p.Artikel.Artikelnummer + " (" + S3p.Artikel.Bezeichnung + ")");
               throw new ZephirIllegalOperationException(msg);
            }

            // Index 0 is not filled here. Only the outer levels with i > 0 are filled.
            if (i > 0) //also soll S3p  nicht die äußerste Verpackung gewesen sein
            {
               if (S3p.Parent is Sendung3Position) //also: S3p ist Verpackung (hier)
               {
                  // The free space is measured before moving up to the parent, because it refers
                  // to the current packaging level.
                  decimal restmengeInNachfolgendemPackmittel = S3p.GetFreieVerpackungsRestMenge(PackHierarchie, i);
                  S3p = (Sendung3Position) S3p.Parent; //immer am Parent wieder ansetzen, also die Packebene nach oben erhöhen

                  //calc remaining space for possible matching in Sendung position, to prevent overfilling

                  if (restmengeInNachfolgendemPackmittel > 0)
                  {
                     decimal füllmenge = 0;
                     decimal einzelmengeneinheiten = PackHierarchie[i].Menge;
                     // The free space and the unit count are multiplied by the quantity of every
                     // outer level, and finally by PPZ.Menge. Example: 2 left, outer quantity 5
                     // and PPZ.Menge 4 give 2*5*4 = 40 articles.
                     for (int j = i + 1; j <= PackHierarchie.Count; j++)
                        //PackHierarchie[i] -> Eintragsverpackung [+1]
                     {
                        if (j < PackHierarchie.Count)
                        {
                           restmengeInNachfolgendemPackmittel *= PackHierarchie[j].Menge;
                           einzelmengeneinheiten *= PackHierarchie[j].Menge;
                        }
                        else
                        {
                           füllmenge = restmengeInNachfolgendemPackmittel*PPZ.Menge;
                           einzelmengeneinheiten *= PPZ.Menge;
                           break;
                        }
                     }

                     // Either everything that is left is transferred, or only as much as fits.
                     decimal wirdUeberfuehrt = ZuÜberführendeMenge - füllmenge <= 0
                        ? ZuÜberführendeMenge
                        : füllmenge;
                     ZuÜberführendeMenge -= wirdUeberfuehrt;

                     Belegpos.Create(S3p, PPZ, wirdUeberfuehrt, einzelmengeneinheiten, i, false);
                  }
               }
               else
               {
                  string msg =
                     Sprachtools.Translate(
                        "Für die Verwendung von Packplänen wurde eine unpassende Sendungsposition übergeben.\r\n\r\nErwartete Verpackung laut Packplan: {0}\r\nErhaltene Verpackung: {1}",
                        PPos.Artikel.Artikelnummer + " (" + PPos.Artikel.Bezeichnung + ")",
                        Sprachtools.Translate("Keine gültige Verpackung gefunden"));
                  throw new ZephirIllegalOperationException(msg);
               }
            }
         }
         return ZuÜberführendeMenge;
      }
      
      /// <summary>
      /// Gibt die möglicherweise sich in einem anderen Container befindende Position unter der gegebenen in der Liste zurück.
      /// </summary>
      public Sendung3Position GetNächstePosition(Sendung3Position Pos)
      {
         if (positionen.Count == 0)
         {
            return null;
         }

         // The last position has no successor. A position that is not found, or the last one,
         // returns the position itself.
         for (int i = 0; i < positionen.Count - 1; i++)
         {
            if (positionen[i] == Pos)
            {
               return positionen[i + 1];
            }
         }
         return Pos;
      }

      /// <summary>
      /// Holt die Summe des Nettogewichts und des Bruttogewichts aller Positionen, jeweils unter Berücksichtigng
      /// der <see cref="Sendung3Position.RekursiveMasse"/>, somit also die Verpackungs- und Packhilfsmittel.
      /// <br>Dabei werden die Ergebnisparameter Netto und Brutto diesen Werten gleichgesetzt, also nicht zum bestehenden
      /// Wert addiert.</br>
      /// </summary>
      public void GetGewicht(out decimal Brutto, out decimal Netto, out int AnzahlPackstücke)
      {
         // The output values are reset first. The positions then add up into them recursively.
         Brutto = 0;
         Netto = 0;
         AnzahlPackstücke = 0;
         foreach (Sendung3Position S3P in positionen)
         {
            S3P.GetGewicht(ref Brutto, ref Netto, ref AnzahlPackstücke);
         }
      }

      /// <summary>
      /// Gibt die höchste Positionsnummer zurück, die von den zugeordneter Sendungen belegt sind.
      /// </summary>
      public int GetHöchstePositionsnummer()
      {
         if (positionen == null)
            return 0;
         int max = 0;
         foreach (Sendung3Position S3P in positionen)
         {
            if (S3P.Positionsnummer > max)
            {
               max = S3P.Positionsnummer;
            }
         }
         return max;
      }

      public string GetLieferadressen()
      {
         SortedList<int, Sendung3Lieferschein> cache;
         List<string> uniqueAdressen = new List<string>();

         if (verladung.Lieferscheine.TryGetValue(id, out cache))
         {
            foreach (Sendung3Lieferschein s3Ls in cache.Values)
            {
               string adresse = s3Ls.Lieferadresse;
               if (adresse != "")
                  if (!uniqueAdressen.Contains(adresse))
                     uniqueAdressen.Add(adresse);
            }
         }

         string res = "";
         foreach (string ads in uniqueAdressen)
         {
            res += "; " + ads;
         }
         // The leading "; " is removed. Example: "; A; B" becomes "A; B".
         if (res.Length > 1)
            res = res.Substring(2);
         return res;
      }

      /// <summary>
      /// Gibt alle Maschinencodes, die sich in der Sendung befinden, durch Komma getrennt zurück als wären sie
      /// an die Kunden (als VDASubmaschcode) gesendet worden.
      /// </summary>
      public string GetVDAwerkAblCodes()
      {
         SortedList<string, int> res = new SortedList<string, int>();
         foreach (Sendung3Position S3P in Positionen)
         {
            S3P.AddVDAwerkAblCodes(res);
         }

         // The keys come out sorted, because SortedList orders them.
         string result = res.Count > 0 ? res.Keys[0] : "";
         for (int i = 1; i < res.Count; i++)
         {
            result += ", " + res.Keys[i];
         }
         return result;
      }

      /// <summary>
      /// Gibt die möglicherweise sich in einem anderen Container befindende Position vor der gegebenen in der Liste zurück.
      /// </summary>
      public Sendung3Position GetVorherigePosition(Sendung3Position Pos)
      {
         if (positionen.Count == 0)
         {
            return null;
         }
         // Index 0 has no predecessor, so the first position and unknown positions return the
         // position itself.
         for (int i = positionen.Count - 1; i > 0; i--)
         {
            //erster Eintrag wird nicht abgefragt
            if (positionen[i] == Pos)
            {
               return positionen[i - 1];
            }
         }
         return Pos;
      }

      public bool InsertIntoPositionen(Sendung3Position Position)
      {
         //Child enthalten?
         foreach (Sendung3Position S3P2 in positionen)
         {
            // The same ID counts as a duplicate. Unsaved positions that still have ID 0 would also
            // match each other.
            if (S3P2.ID == Position.ID)
            {
               return false;
            }
         }
         // The list is scanned from the back, and the position goes in after the last smaller
         // number. Equal numbers are therefore placed in front of the existing entry.
         for (int i = positionen.Count - 1; i >= 0; i--)
         {
            if (positionen[i].Positionsnummer < Position.Positionsnummer)
            {
               positionen.Insert(i + 1, Position);
               return true;
            }
         }
         positionen.Insert(0, Position);
         return true;
      }


      /// <summary>
      /// Hier werden vor allem noch Verbindungsprobleme (aus alten Zeitracümen abgefangen, mit VDA-im-Kunden-Parameter)
      /// und ein backward-compatible-Fehler aus der Postgres-Version (reduziert):
      /// Wurde bei der Pos Analyse der diestbringenden Firmierung der Kunde 
      /// nicht oder ein falscher zugewiesen, so wird er hier zugewiesen
      /// (und zusätzlich geprüft, ob der Master im Zusammenhang mit der Firmierung der Position stimmig ist.)
      /// </summary>
      internal void Konsistenzcheck()
      {
         if (sendungKundeID == 0)
         {
            int kid = 0;
            int mastkid = 0;
            // Only the first position that is linked to a purchase document is used to find the
            // customer. LIMIT 1 ties this query to a database that supports that syntax.
            using (IDataReaderEx dralbgp = DbConnection.Current.getResultReaderEx
               ("SELECT b.geschaeftspartnerid FROM sendung3position s3p JOIN einkaufartikelpositionen e ON " +
                "s3p.einkaufartikelpositionenid=e.einkaufartikelpositionenid AND s3p.sendung3id=" +
                id.ToString() + " JOIN einkaufbeleg b ON b.belegid=e.belegid LIMIT 1"))
            {
               if (dralbgp.Read())
               {
                  kid = dralbgp.GetInt32("geschaeftspartnerid");
                  mastkid = WaWi.Geschäftspartner.Geschäftspartner.GetVDAmasterGPID(kid);
               }
            }
            // The check only runs when a business partner was found and its master differs from
            // the master of the Verladung.
            if (mastkid != verladung.MasterKundenID && kid > 0)
            {
               // With no master on the partner, the partner is unmastered and then assigned to the
               // master of the Verladung.
               if (mastkid == 0) // Postgres-Mangel: bei alten PGs hat der Master nach der Zuweisung gefehlt
               {
                  WaWi.Geschäftspartner.Kunde WrkKdAlt = new Geschäftspartner.Kunde(kid);

                  VDAhelper.Unmaster(WrkKdAlt);
                  VDAhelper.SetMaster(new WaWi.Geschäftspartner.Kunde(verladung.MasterKundenID));
                  VDAhelper.SetMaster(WrkKdAlt, verladung.MasterKunde);

               }
               else if (verladung.MasterKundenID == 0)
               {
                  verladung.KonsistenzcheckMasterKundeSpeichern(mastkid);
               }
            }
            if (kid > 0)
            {
               // The modified state is saved and put back around the write, because this repair
               // writes directly to the database. The SendungKundenID setter does not call
               // SetModified, but keeping the state still stops the repair from looking like a
               // pending user change.
               bool besave = modified;
               this.SendungKundenID = kid;
               sendungKundeFirmBez = WaWi.Geschäftspartner.Geschäftspartner.FirmenBezeichnung(kid, ref sendungKundeNummer);
               // The column receives the same customer ID as the in-memory field, kid.
               dbConn.nonquery("UPDATE sendung3 SET kundeid=" + kid.ToString() + " WHERE sendung3id=" +
                               this.id.ToString());
               modified = besave;
            }
         }
      }

      /// <summary>
      /// Erstellt für jede Packposition dieser Sendung die Lieferscheinpositionen auf Basis der übergebenen Lieferscheine.
      /// </summary>
      internal void LieferscheinZuweisen()
      {
         foreach (Sendung3Position S3p in positionen)
         {
            S3p.LieferscheinZuweisen();
         }
      }

      public void LoadVerladung()
      {
         if (verladungID > 0)
            verladung = new Verladung(verladungID);
      }

      public void PositionsnummernNeuVergeben()
      {
         for (int i = 0; i < positionen.Count; i++)
         {
            positionen[i].Positionsnummer = i + 1;
            this.positionen[i].PositionsnummernNeuVergeben();
         }
      }

      public void Discard()
      {
         if (IsNew)
         {
            Delete();
         }
         else
         {
            // The list is walked backwards, so removing entries does not skip any.
            for (int i = positionen.Count - 1; i >= 0; i--)
            {
               Sendung3Position cur = positionen[i];
               cur.Discard();
               if (cur.Deleted)
               {
                  positionen.RemoveAt(i);
               }
            }
         }
         modified = false;
      }
      
      /// <summary>
      /// Entfernt die übergebene Position aus der <see cref="Positionen"/>-Liste, löscht sie jedoch nicht aus der Datenbank.
      /// <br>Dies sollte bei Bedarf erfolgen, wenn dieser Aufruf erfolgt.</br>
      /// </summary>
      public void RemovePosition(Sendung3Position Position)
      {
         // After RemoveAt the index is not corrected, so an immediately following duplicate of the
         // same position would not be removed.
         for (int i = 0; i < positionen.Count; i++)
         {
            if (positionen[i] == Position)
            {
               positionen.RemoveAt(i);
            }
         }
      }


      public void RequestPosNum(int PosNum)
      {

         if (PosNum != positionsnummer)
         {
            // Numbers are renumbered before the move so the index matches positionsnummer - 1, and
            // renumbered again afterwards.
            verladung.PositionsnummernNeuVergeben();
            verladung.VerschiebePositionIndex(this.positionsnummer - 1, PosNum - 1);
            verladung.PositionsnummernNeuVergeben();
         }

      }

      public void Save()
      {
         // Nothing is written without a Verladung or for a deleted Sendung. Changing only the
         // position number also triggers a full save.
         if (verladung != null && (modified || modifiedPositionsnummer) && !deleted)
         {
            int idCache = id;
            DateTime dtCur = dbConn.GetDateTime(false);

            try
            {
               dbConn.BeginTransaction_OBSOLETE();
               
               // The flags are packed into one integer that Load splits up again: spediteurGesetzt
               // adds 1, gedruckt adds 2, gedrucktFB adds 4. Example: printed and printed FB gives
               // 6.
               int fuescha = (this.spediteurGesetzt ? 1 : 0);
               if (gedruckt) fuescha +=  2;
               if (gedrucktFB) fuescha += 4;

               Parameter[] pm =
               {
                   new Parameter("slbnummerpostfix", this.nummer),
                   new Parameter("verladungid", verladung.ID),
                   sendungKundeID == 0 ? new Parameter("kundeid", null) : new Parameter("kundeid", sendungKundeID),
                   new Parameter("abeschreibung", notiz),
                   new Parameter("afrachtfnr", frachtführernummer),
                   new Parameter("dtuebergabe",übergabe),
                   new Parameter("bdfueschl", fuescha),
                   new Parameter("etranspmschl", tmSchlüssel.ID),
                   new Parameter("efrankschl", Frankaturschlüssel.ID),
                   new Parameter("atransportmittel", transportmittel),
                   new Parameter("dteintreffsoll", eintreffSoll),
                   new Parameter("position",positionsnummer),
                   new Parameter("barchiv",this.verladung.Archiviert ? 1 : 0),
                   new Parameter("dtgeaendert",dtCur),
                   new Parameter("VersenderadresseID",DbConnection.NullsafeInt(this.versenderAdresseID))
               };
               if (IsNew)
                  id = dbConn.InsertValues_ID("sendung3", pm);
               else
                  dbConn.UpdateValues("sendung3", "sendung3id=" + this.id.ToString(), pm);

               dbConn.Commit_OBSOLETE();
               // geändertAm itself is only updated in SpeichernAbschließen. Until then the
               // timestamp waits in geändertAmCache.
               if (modified)
                  this.geändertAmCache = dtCur;
            }
            catch
            {
               dbConn.Rollback_OBSOLETE();
               id = idCache;
               throw;
            }

            // All positions are saved first, and only then is each save finished.
            // SpeichernAbschließen for this Sendung itself is left to the caller.
            foreach (Sendung3Position s in positionen)
            {
               s.Save();
            }

            foreach (Sendung3Position s3p in positionen)
            {
               s3p.SpeichernAbschließen();
            }
         }
      }

      public void SavePosNum()
      {
         Parameter[] pm =
         {
            new Parameter("position", positionsnummer)
         };
         // Only the position column is written, outside of any transaction, and then the positions
         // do the same recursively.
         dbConn.UpdateValues("sendung3", "sendung3id=" + this.id.ToString(), pm);
         modifiedPositionsnummer = false;
         foreach (Sendung3Position s in positionen)
         {
            s.SavePosNum();
         }
      }

      /// <summary>
      /// Ordnet diese Position den gegebenen Lieferscheinen zu, soweit nicht schon zugeordnet.
      /// </summary>
      internal void SetLieferscheinBeimLaden()
      {
         SortedList<int, Sendung3Lieferschein> cache = this.Lieferscheine;
         foreach (Sendung3Position S3P in positionen)
         {
            // Packing aids are not assigned to delivery notes.
            if (S3P.PositionTyp != Sendung3PositionTyp.Packhilfsmittel)
               S3P.SetLieferscheinBeimLaden(cache);
         }
      }

      public void SetModified()
      {
         modified = true;
      }

      public void SofortLöschen(Sendung3Position Position)
      {
         for (int i = 0; i < positionen.Count; i++)
         {
            if (positionen[i] == Position)
            {
               positionen.RemoveAt(i);
               Position.Delete();
            }
         }
      }

      public void SpeichernAbschließen()
      {
         if (modified)
         {
            geändertAm = geändertAmCache;
         }
         this.BeimVerwerfenLöschen = false;
         modified = false;
         modifiedPositionsnummer = false;
      }

      public void VerschiebePositionIndex(int IndexAlt, int IndexNeu)
      {
         if ((positionen.Count > IndexAlt) && (IndexAlt >= 0))
         {
            //Normiere neuen Index
            IndexNeu = System.Math.Max(0, System.Math.Min(positionen.Count - 1, IndexNeu));
            Sendung3Position tmp = positionen[IndexAlt];
            positionen.RemoveAt(IndexAlt);
            positionen.Insert(IndexNeu, tmp);
         }
      }

      public void VerwaisteLieferscheineLöschen()
      {
         List<int> deleteKeys = Sendung3Lieferschein.VerwaisteEinträgeLöschen(this);
         SortedList<int, Sendung3Lieferschein> cache = this.Lieferscheine;
         foreach (int key in deleteKeys)
         {
            if (cache.ContainsKey(key))
            {
               LieferscheinModifiedMarker = true;
               cache.Remove(key);
            }
         }
      }

      /// <summary>
      /// Lädt alle Sendungen der Verladung mit dem gegebenen Parameter aus der Datenbank.
      /// </summary>
      public static List<Sendung3> LadeSendungen(Verladung Verladung)
      {
         if (Verladung == null)
            return new List<Sendung3>();

         return Sendung3.Load(null, Verladung, "s.verladungid=" + Verladung.ID.ToString());
      }

      /// <summary>
      /// Lädt alle Sendungen der Verladung mit dem gegebenen Parameter aus der Datenbank.
      /// </summary>
      public static List<Sendung3> LadeSendungen(int VerladungID)
      {
         if (VerladungID == 0)
            return new List<Sendung3>();

         return Sendung3.Load(null, null, "s.verladungid=" + VerladungID.ToString());
      }

      internal static List<Sendung3> Load(Verladung Verladung)
      {
         return Sendung3.Load(null, Verladung, "s.verladungid=" + Verladung.ID.ToString());
      }

      /// <summary>
      /// Dient zum Laden der Sendungen aus der Datenbank, ist in den öffentlichen Methoden gekapselt.
      /// </summary>
      private static List<Sendung3> Load(Sendung3 Sendung, Verladung Verl, string Condition)
      {
         List<Sendung3> res = new List<Sendung3>();
         using (IDataReaderEx drale = DbConnection.Current.getResultReaderEx(
            "SELECT s.*,k.afirm1,k.nummer AS knummer FROM sendung3 s LEFT JOIN kunden k ON k.kundenid=s.kundeid WHERE " +
            Condition + " ORDER BY s.position"))
         {
            while (drale.Read())
            {
               // When a single Sendung is loaded, the given instance is filled and the method
               // returns after the first row. If there is no row, the exception below is thrown. A
               // bulk load creates one new object per row.
               Sendung3 s = Sendung == null ? new Sendung3() : Sendung;
               s.id = drale.GetInt32("sendung3id");
               s.nummer = drale.GetInt32("slbnummerpostfix");
               s.verladungID = drale.GetInt32("verladungid");
               // The Verladung object is only attached when its ID matches the row. Otherwise
               // verladung stays null and only verladungID is set, and LoadVerladung can resolve
               // it later.
               if (Verl != null && Verl.ID == s.verladungID)
                  s.verladung = Verl;
               s.notiz = drale.GetString("abeschreibung");
               s.frachtführernummer = drale.GetString("afrachtfnr");
               s.übergabe = drale.GetDateTime("dtuebergabe");
               // This goes through the property setter, which calls SetModified. That is why
               // modified is reset to false at the end of the row.
               s.Frankaturschlüssel =
                  WaWi.Belege.Interfaces.VDAfrankaturschlüssel.GetByID(drale.GetInt16("efrankschl"));
               int fuescha = drale.GetInt16("bdfueschl");
               // The three flags share one column as bits: 1 = carrier informed, 2 = printed, 4 =
               // printed FB. Example: 6 reads as printed and printed FB, carrier not informed.
               // Save writes the same encoding, so both places must change together.
               s.spediteurGesetzt = (fuescha % 2 == 1);
               s.gedruckt = ((fuescha >> 1) % 2 == 1);
               // This test is true only for values 4 to 7. A stored value of 8 or more reads as
               // false, which is not the same as testing bit 2.
               s.gedrucktFB = (fuescha / 4 == 1);
               s.Transportmittelschlüssel =
                  WaWi.Belege.Interfaces.VDAtransportmittelschlüssel.GetByID(drale.GetInt16("etranspmschl"));
               s.transportmittel = drale.GetString("atransportmittel");
               s.eintreffSoll = drale.GetDateTime("dteintreffsoll");
               s.geändertAm = drale.GetDateTime("dtgeaendert");
               // kundeid can be NULL in the database, and it is mapped to 0 here. Save writes 0
               // back as NULL.
               s.sendungKundeID = drale.GetNullsafeInt("kundeid", 0);
               s.sendungKundeFirmBez = drale.GetNullsafeString("afirm1");
               s.sendungKundeNummer = drale.GetNullsafeInt("knummer", 0);
               s.versenderAdresseID = drale.GetNullsafeInt("VersenderadresseID", 0);

               s.modified = false;
               res.Add(s);
               if (Sendung != null)
                  return res;
            }
         }
         if (Sendung != null)
            throw new ApplicationException(Sprachtools.Translate("Sendung nicht gefunden"));
         return res;
      }

      #endregion
   }
}
