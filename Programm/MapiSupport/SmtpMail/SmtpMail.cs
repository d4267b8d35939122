/*
 * Holds e-mail address data in two forms. AdressObjekt keeps a name and an address as plain
 * strings that are trimmed and never null once set. EMailAdresse extends
 * System.Net.Mail.MailAddress, so its address is parsed by the base constructor, and it adds extra
 * fields plus a "Name <address>" formatter that ToString returns.
 */
using System;
using System.Net.Mail;


namespace MapiSupport.SmtpMail
{
   //*******************************************************************************
   // A new AdressObjekt. A new AdressObjekt for every Recipient/Mail
   public class AdressObjekt
   {
      private string org_adresse;
      private string name = string.Empty;
      private string adresse = string.Empty;
      public string Error;

      //*****************************************************************************
      // Adressobjekt. Adress Objekt erwartet Name und EMail,
      public AdressObjekt(){}
      /// <summary>
      /// Goes through the property setters, so null becomes "" and surrounding spaces are removed.
      /// </summary>
      public AdressObjekt(string Name, string Adresse)
      {
         this.Name = Name;
         this.Adresse = Adresse;
      }
      #region Properties
      public string Name
      {
         get
         {
            return name;
         }
         set
         {
            if (string.IsNullOrEmpty(value))
               name = "";
            else
               name = value.Trim();
         }
      }

      public string Adresse
      {
         get
         {
            return adresse;
         }
         set
         {
            if (string.IsNullOrEmpty(value))
               adresse = "";
            else
               adresse = value.Trim();
         }
      }
      /// <summary>
      /// Unlike name and adresse, org_adresse starts as null and becomes "" or a trimmed value only
      /// after this setter runs.
      /// </summary>
      public string Org_Adresse
      {
         set
         {
            if (string.IsNullOrEmpty(value))
               org_adresse = "";
            else
               org_adresse = value.Trim();
         }
         get
         {
            return org_adresse;
         }
      }
      #endregion
   } // Ende Klasse AdressObjekt

   //*******************************************************************************
   public class EMailAdresse : MailAddress
   {
      private string org_adresse;
      public int AnspID;

      public EMailAdresse(string email) : base(email)
      {
      }
      /// <summary>
      /// MailAddress takes the address first, so the arguments are swapped here; the base
      /// constructor throws FormatException for a malformed address.
      /// </summary>
      public EMailAdresse(string name, string email) : base(email, name)
      {
      }

      public string Anrede
      {
         get;
         set;
      }

      public string Org_Adresse
      {
         set
         {
            if (string.IsNullOrEmpty(value))
               org_adresse = "";
            else
               org_adresse = value.Trim();
         }
         get
         {
            return org_adresse;
         }
      }
      public string Error
      {
         get;
         set;
      }

      /// <summary>
      /// Returns just the trimmed address when the display name is empty, and otherwise "Name
      /// &lt;address&gt;". For example, a display name of " Sales " yields "Sales &lt;" plus the
      /// address plus "&gt;".
      /// </summary>
      public string GetFormatierteAdresse()
      {
         string name = DisplayName == null ? string.Empty : DisplayName.Trim();
         string adresse = Address == null ? string.Empty : Address.Trim();

         if (name == "")
            return adresse;
         else
            name = name == string.Empty ? adresse : (name + " <" + adresse + ">");
         return name;
      }

      public override string ToString()
      {
         return GetFormatierteAdresse();
      }
   } // Ende Klasse EMailAdresse
} // Ende Namespace
