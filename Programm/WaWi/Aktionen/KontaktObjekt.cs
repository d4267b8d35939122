/*
 * Gathers the recipient data of an action into one flat object: key, recipient kind, address,
 * contact person, name and e-mail. The two-argument constructor reads a person object through
 * ErzeugeObjektAusIPerson. The three-argument constructor reads a picker through
 * ErzeugeObjektAusBasePicker, which branches on the recipient kind it is given. Both methods write
 * the private fields directly and can fall back to GetAnsprechpartnerEmail for the e-mail. A value
 * of -1 or an empty string marks a field that no branch filled. ToString joins the name and the
 * recipient kind.
 */
using System;
using WaWi.Belege.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using FiBuModul.Base;
using PersonalModul;
using PersonalModul.Leiharbeiter;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;

namespace WaWi.Aktionen
{
    /// <summary>
    /// Stellt eine einheitliche Datenstruktur für die Speicherung von Aktionen bereit.
    /// </summary>
    public class KontaktObjekt : IKontaktObjekt
    {
        #region Konstruktoren

        /// <summary>
        /// Acts only when Empfänger implements IPerson. For any other object, or for null, every
        /// field keeps its default, including the document type, which is then not stored.
        /// </summary>
        public KontaktObjekt(object Empfänger, DokumentTyp Typ)
        {
            if(Empfänger is IPerson)
                ErzeugeObjektAusIPerson(Empfänger, Typ);
        }

        /// <summary>
        /// A null Empfänger leaves all defaults and does not store TypDokument either. Otherwise
        /// TypEmpfänger decides which picker interface Empfänger is cast to, so an object of
        /// another kind throws InvalidCastException.
        /// </summary>
        public KontaktObjekt(object Empfänger, EmpfängerTyp TypEmpfänger, DokumentTyp TypDokument)
        {
            if(Empfänger != null)
            ErzeugeObjektAusBasePicker(Empfänger, TypEmpfänger, TypDokument);
        }

        /// <summary>
        /// Leaves every field at its initial value so that it can be filled through the properties.
        /// </summary>
        public KontaktObjekt()
        {
        }

        #endregion Konstruktoren

        #region Felder

        /// <summary>
        /// The value -1 means not set. belegID, kontaktID and postbuchID are never set by a
        /// constructor, only through their properties.
        /// </summary>
        private int anschriftID = -1;
        private int ansprechpartnerID = -1;
        private int belegID = -1;
        private int empfängerPrimaryKey = -1;
        private int kontaktID = -1;
        private int postbuchID = -1;

        /// <summary>
        /// These start as empty strings rather than null.
        /// </summary>
        private string ansprechpartnerVollName = string.Empty;
        private string email = string.Empty;
        private string vollName = string.Empty;

        /// <summary>
        /// Keep the default value of their enum when no constructor branch sets them.
        /// </summary>
        private EmpfängerTyp typEmpfänger;
        private DokumentTyp typDokument;

        private bool anhangSpeichern;

        #endregion Felder

        #region Eigenschaften

        public DokumentTyp DokumentTyp
        {
            get { return typDokument; }

            set { typDokument = value; }
        }

        public EmpfängerTyp EmpfängerTyp
        {
            get { return typEmpfänger; }

            set { typEmpfänger = value; }
        }

        public bool AnhangSpeichern
        {
            get { return anhangSpeichern; }

            set { anhangSpeichern = value; }
        }

        public int AnschriftID
        {
            get { return anschriftID; }

            set { anschriftID = value; }
        }

        public int AnsprechpartnerID
        {
            get { return ansprechpartnerID; }

            set { ansprechpartnerID = value; }
        }

        public int BelegID
        {
            get { return belegID; }

            set { belegID = value; }
        }

        public int EmpfängerPrimaryKey
        {
            get { return empfängerPrimaryKey; }

            set { empfängerPrimaryKey = value; }
        }

        public int KontaktID
        {
            get { return kontaktID; }

            set { kontaktID = value; }
        }

        public int PostbuchID
        {
            get { return postbuchID; }

            set { postbuchID = value; }
        }

        public string AnsprechpartnerVollName
        {
            get { return ansprechpartnerVollName; }

            set { ansprechpartnerVollName = value; }
        }

        public string EMail
        {
            get { return email; }

            set { email = value; }
        }

        public string VollName
        {
            get { return vollName; }

            set { vollName = value; }
        }

        #endregion Eigenschaften

        #region Methoden

        /// <summary>
        /// Stores the document type first. For Kunde and Lieferant the picker must carry a
        /// GeschäftspartnerID, otherwise ArgumentException is thrown with a translated message. If
        /// a contact person is selected, the name and e-mail come from that person; otherwise they
        /// come from the business partner. A recipient kind other than Kunde, Lieferant,
        /// Leiharbeiter or Personal sets nothing but the document type.
        /// </summary>
        private void ErzeugeObjektAusBasePicker(object Empfänger, EmpfängerTyp TypE, DokumentTyp TypD)
        {
            DokumentTyp = TypD;
            if(TypE == EmpfängerTyp.Kunde || TypE == EmpfängerTyp.Lieferant)
            {
                IGeschäftspartnerPicker gp = (IGeschäftspartnerPicker)Empfänger;
                if(gp.GeschäftspartnerID != null)
                {
                    empfängerPrimaryKey = ((int)gp.GeschäftspartnerID);
                    // This equals TypE, because the branch is only entered for Kunde or Lieferant.
                    typEmpfänger = (TypE == EmpfängerTyp.Kunde) ? EmpfängerTyp.Kunde : EmpfängerTyp.Lieferant;
                    // The address is taken from the business partner even when a contact person is
                    // selected.
                    anschriftID = gp.GeschäftspartnerAnschriftID;
                    if(gp.AnsprechpartnerID != null)
                    {
                        email = gp.AnsprechpartnerEmail;
                        ansprechpartnerID = ((int)gp.AnsprechpartnerID);
                        // The contact person's name fills both vollName and
                        // ansprechpartnerVollName.
                        vollName = ansprechpartnerVollName = gp.AnsprechpartnerVollerName;
                    }
                    else
                    {
                        vollName = gp.GeschäftspartnerVollerName;
                        email = gp.GeschäftspartnerEmail;
                    }
                }
                else
                {
                    throw new ArgumentException(Sprachtools.Translate("Bitte geben Sie einen Geschäftspartner an."));
                }
            }
            else if(TypE == EmpfängerTyp.Leiharbeiter)
            {
                ILeiharbeiterPicker lp = (ILeiharbeiterPicker)Empfänger;
                empfängerPrimaryKey = lp.LeihArbID;
                email = lp.Email;
                vollName = lp.VollerName;
                typEmpfänger = EmpfängerTyp.Leiharbeiter;
                anschriftID = lp.Anschrift.ID;
            }
            else if(TypE == EmpfängerTyp.Personal)
            {
                IPersonalPicker pp = (IPersonalPicker)Empfänger;
                empfängerPrimaryKey = pp.PersID;
                email = pp.Email;
                vollName = pp.VollerName;
                typEmpfänger = EmpfängerTyp.Personal;
                anschriftID = pp.Anschrift.ID;
            }
        }

        /// <summary>
        /// Stores the document type and the name from the contact data first. It then compares the
        /// exact runtime type with ==, so a subclass of these types matches no branch and keeps
        /// only the name and the document type. Customer and supplier record their first contact
        /// person, if any, and fall back to GetAnsprechpartnerEmail when their own e-mail is empty.
        /// Contact person, employee and temp worker keep an empty e-mail when their own is empty.
        /// </summary>
        private void ErzeugeObjektAusIPerson(object Empfänger, DokumentTyp Typ)
        {
            typDokument = Typ;
            vollName = ((IPerson)Empfänger).Kontaktdaten.VollName;
            if(Empfänger.GetType() == typeof(Geschäftspartner.Kunde))
            {
                Geschäftspartner.Kunde k = Empfänger as Geschäftspartner.Kunde;
                if(k == null)
                    return;
                empfängerPrimaryKey = k.ID;
                typEmpfänger = EmpfängerTyp.Kunde;
                anschriftID = k.Anschrift.ID;
                if(k.Ansprechpartner.Count > 0)
                {
                    ansprechpartnerID = k.Ansprechpartner[0].ID;
                    ansprechpartnerVollName = k.Ansprechpartner[0].VollName;
                }
                // Example: a customer with no e-mail has contact persons 1 without e-mail and 2
                // with one. The e-mail then comes from person 2, and vollName changes to person
                // 2's name, while ansprechpartnerID stays at person 1.
                email = (string.IsNullOrEmpty(k.Email)) ? GetAnsprechpartnerEmail(k, typEmpfänger) : k.Email;
            }
            else if(Empfänger.GetType() == typeof(Geschäftspartner.Lieferant))
            {
                Geschäftspartner.Lieferant l = Empfänger as Geschäftspartner.Lieferant;
                if(l == null)
                    return;
                empfängerPrimaryKey = l.ID;
                typEmpfänger = EmpfängerTyp.Lieferant;
                anschriftID = l.Anschrift.ID;
                if(l.Ansprechpartner.Count > 0)
                {
                    ansprechpartnerID = l.Ansprechpartner[0].ID;
                    ansprechpartnerVollName = l.Ansprechpartner[0].VollName;
                }
                email = (string.IsNullOrEmpty(l.Email)) ? GetAnsprechpartnerEmail(l, typEmpfänger) : l.Email;
            }
            else if(Empfänger.GetType() == typeof(Ansprechpartner))
            {
                Geschäftspartner.Ansprechpartner.Ansprechpartner a = Empfänger as Geschäftspartner.Ansprechpartner.Ansprechpartner;
                if (a == null)
                    return;
                // A contact person whose Firma has a type other than Kein is recorded under that
                // firm: the firm's key, Kunde for a customer firm and Lieferant for any other
                // type, and the contact person's own ID and name. Otherwise the contact person is
                // the recipient under its own ID.
                if (a.Firma != null && a.Firma.Typ != GeschäftspartnerTyp.Kein)
                {
                    empfängerPrimaryKey = a.Firma.ID;
                    typEmpfänger = (a.Firma.Typ == GeschäftspartnerTyp.Kunde) ? EmpfängerTyp.Kunde : EmpfängerTyp.Lieferant;
                    AnsprechpartnerID = a.ID;
                    AnsprechpartnerVollName = a.VollName;
                }
                else
                {
                    empfängerPrimaryKey = a.ID;
                    typEmpfänger = EmpfängerTyp.Ansprechpartner;
                }
                anschriftID = a.Anschrift.ID;
                if(!(string.IsNullOrEmpty(a.EMail)))
                    email = a.EMail;
            }
            else if(Empfänger.GetType() == typeof(Mitarbeiter))
            {
                Mitarbeiter m = Empfänger as Mitarbeiter;
                if (m == null)
                    return;
                empfängerPrimaryKey = m.ID;
                typEmpfänger = EmpfängerTyp.Personal;
                anschriftID = m.Anschrift.ID;
                if (!(string.IsNullOrEmpty(m.Email)))
                    email = m.Email;
            }
            else if(Empfänger.GetType() == typeof(Leiharbeiter))
            {
                Leiharbeiter leiharbeiter = Empfänger as Leiharbeiter;
                if (leiharbeiter == null)
                    return;
                empfängerPrimaryKey = leiharbeiter.ID;
                typEmpfänger = EmpfängerTyp.Leiharbeiter;
                anschriftID = leiharbeiter.Anschrift.ID;
                if (!(string.IsNullOrEmpty(leiharbeiter.Email)))
                    email = leiharbeiter.Email;
            }
        }

        /// <summary>
        /// Returns the first non-empty contact-person e-mail in list order and, as a side effect,
        /// overwrites vollName with that person's name. If none has an e-mail, or Typ is neither
        /// Kunde nor Lieferant, it returns an empty string and leaves vollName unchanged. Typ
        /// decides the cast, so it must match the runtime type of O.
        /// </summary>
        private string GetAnsprechpartnerEmail(object O, EmpfängerTyp Typ)
        {
            if(Typ == EmpfängerTyp.Kunde)
            {
                Geschäftspartner.Kunde k = (Geschäftspartner.Kunde)O;
                for(int i = 0; i < k.Ansprechpartner.Count; i++)
                {
                    if(!(string.IsNullOrEmpty(k.Ansprechpartner[i].EMail)))
                    {
                        vollName = k.Ansprechpartner[i].VollName;
                        return k.Ansprechpartner[i].EMail;
                    }
                }
            }
            else if(Typ == EmpfängerTyp.Lieferant)
            {
                Geschäftspartner.Lieferant l = (Geschäftspartner.Lieferant)O;
                for(int i = 0; i < l.Ansprechpartner.Count; i++)
                {
                    if(!(string.IsNullOrEmpty(l.Ansprechpartner[i].EMail)))
                    {
                        VollName = l.Ansprechpartner[i].VollName;
                        return l.Ansprechpartner[i].EMail;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Example: VollName "Nord" with recipient kind Kunde gives "Nord (Kunde)", because the
        /// enum value prints as its member name.
        /// </summary>
        public override string ToString()
        {
            return(vollName + " (" + typEmpfänger.ToString() + ")");
        }

        #endregion Methoden
    }
}
