/*
 * Holds the contact and document data of one recipient as an IKontaktObjekt, so it can be used
 * wherever that interface is expected. Each property reads and writes its own backing field with
 * no checks or side effects, so callers may assign properties in any order. The one exception is
 * AnsprechpartnerVollName, which has no backing field.
 */
namespace FormularModul
{
    public class KontaktHelper : WindowsControlLibrary.Interfaces.IKontaktObjekt
    {
        WindowsControlLibrary.Interfaces.DokumentTyp dokumenttyp;
        /// <summary>
        /// Defaults to Empfänger, so a new instance reports that recipient type until a caller sets
        /// another; dokumenttyp has no initializer and starts at its enum's zero value.
        /// </summary>
        WindowsControlLibrary.Interfaces.EmpfängerTyp empfängerTyp = WindowsControlLibrary.Interfaces.EmpfängerTyp.Empfänger;

        /// <summary>
        /// -1 marks each of these five IDs as not yet assigned; primarykey has no initializer and
        /// starts at 0, so EmpfängerPrimaryKey cannot tell an unset key from a real key of 0.
        /// </summary>
        int anschriftID = -1;
        int ansprechpartnerID = -1;
        int belegID = -1;
        int kontaktID = -1;
        int postbuchID = -1;
        int primarykey;

        /// <summary>
        /// Both strings start empty rather than null, so EMail and VollName return an empty string
        /// until set; their setters store whatever they get, null included.
        /// </summary>
        string email = "";
        bool anhangSpeichern;
        string vollname = "";

        #region IKontaktObjekt-Implementation

        public WindowsControlLibrary.Interfaces.DokumentTyp DokumentTyp
        {
            get
            {
                return dokumenttyp;
            }
            set
            {
                dokumenttyp = value;
            }
        }

        public WindowsControlLibrary.Interfaces.EmpfängerTyp EmpfängerTyp
        {
            get
            {
                return empfängerTyp;
            }
            set
            {
                empfängerTyp = value;
            }
        }

        public string EMail
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
            }
        }

        public string VollName
        {
            get
            {
                return vollname;
            }
            set
            {
                vollname = value;
            }
        }

        /// <summary>
        /// The getter always returns an empty string and the setter discards its value, so no
        /// contact person name is kept on this object whatever is assigned.
        /// </summary>
        public string AnsprechpartnerVollName
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public int AnschriftID
        {
            get
            {
                return anschriftID;
            }
            set
            {
                anschriftID = value;
            }
        }

        public int AnsprechpartnerID
        {
            get
            {
                return ansprechpartnerID;
            }
            set
            {
                ansprechpartnerID = value;
            }
        }

        public int PostbuchID
        {
            get
            {
                return postbuchID;
            }
            set
            {
                postbuchID = value;
            }
        }

        public int KontaktID
        {
            get
            {
                return kontaktID;
            }
            set
            {
                kontaktID = value;
            }
        }

        public int BelegID
        {
            get
            {
                return belegID;
            }
            set
            {
                belegID = value;
            }
        }

        /// <summary>
        /// Reads and writes primarykey, which stays 0 until a caller sets it.
        /// </summary>
        public int EmpfängerPrimaryKey
        {
            get
            {
                return primarykey;
            }
            set
            {
                primarykey = value;
            }
        }

        /// <summary>
        /// Starts false until a caller sets it, and is stored as given.
        /// </summary>
        public bool AnhangSpeichern
        {
            get
            {
                return anhangSpeichern;
            }
            set
            {
                anhangSpeichern = value;
            }
        }
        #endregion
    }


}
