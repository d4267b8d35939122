/*
 * Abstract base for detail records that act as cost objects (it implements IPPSKostenobjekt);
 * subclasses fill its protected fields. Kategorie, KST and KTR are built from their stored IDs on
 * first read and then cached. MatchCode and Bezeichnung prefer a non-empty ZJson value over the
 * plain string, and their setters write to both.
 */
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using FiBuModul.Kostenstelle;
using PPS.Planung;
using System;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;

namespace PPS.Betriebsmittel;

public abstract class AbstractDetaildatensatz : IPPSKostenobjekt
{
    protected string matchCode;

    protected ZJson zjMatchCode;

    protected string bezeichnung;

    protected ZJson zjBezeichnung;

    protected string nummer;

    protected string beschreibungHistoryRTF;

    protected string beschreibungRTF;

    protected int kategorieID;

    protected Kategorie kategorie;

    protected int kstID;

    protected int ktrID;

    protected Kostenstelle kst;

    protected Kostenstelle ktr;

    public int DetailDatensatzID { get; protected set; }

    public virtual Kategorie Kategorie
    {
        get
        {
            // The cached object wins; an ID of 0 means no category and gives null. Assigning null
            // clears only the cache, so the next read rebuilds the category from kategorieID.
            if (kategorie != null)
            {
                return kategorie;
            }
            if (kategorieID != 0)
            {
                return kategorie = new Kategorie(kategorieID);
            }
            return null;
        }
        set
        {
            kategorie = value;
        }
    }

    public virtual string MatchCode
    {
        get
        {
            // The ZJson value is used only when it exists and is not empty; otherwise the plain
            // field is returned.
            if (zjMatchCode != null && !zjMatchCode.IsEmpty)
            {
                return zjMatchCode.GetString();
            }
            return matchCode;
        }
        set
        {
            // Both stores get the value, so the getter's choice between them returns the same
            // text; without a ZJson only the plain field changes.
            zjMatchCode?.SetString(value);
            matchCode = value;
        }
    }

    public virtual string BeschreibungRTF
    {
        get
        {
            // The stored text is passed through RichTextConverter.ConvertToRtfIfNot on every read,
            // while the setter stores the value as given.
            return RichTextConverter.ConvertToRtfIfNot(beschreibungRTF);
        }
        set
        {
            beschreibungRTF = value;
        }
    }

    public virtual string BeschreibungHistoryRTF
    {
        get
        {
            return RichTextConverter.ConvertToRtfIfNot(beschreibungHistoryRTF);
        }
        set
        {
            beschreibungHistoryRTF = value;
        }
    }

    public virtual string Bezeichnung
    {
        get
        {
            if (zjBezeichnung != null && !zjBezeichnung.IsEmpty)
            {
                return zjBezeichnung.GetString();
            }
            return bezeichnung;
        }
        set
        {
            zjBezeichnung?.SetString(value);
            bezeichnung = value;
        }
    }

    public virtual string Nummer
    {
        get
        {
            return nummer;
        }
        set
        {
            nummer = value;
        }
    }

    public virtual DateTime AngelegtAm { get; protected set; }

    public virtual ZephirDate LetzteÄnderung { get; protected set; }

    public virtual ZephirDate GültigVon { get; set; }

    public virtual ZephirDate GültigBis { get; set; }

    public virtual Kostenstelle KST
    {
        get
        {
            if (kst != null)
            {
                return kst;
            }
            // Built for User.Current on first access and cached; assigning null makes the next
            // read load it again from kstID.
            if (kstID != 0)
            {
                kst = new Kostenstelle(User.Current, kstID);
                return kst;
            }
            return null;
        }
        set
        {
            kst = value;
        }
    }

    public Kostenstelle KTR
    {
        // Same lazy pattern as KST, but it reads ktrID and the property is not virtual.
        get
        {
            if (ktr != null)
            {
                return ktr;
            }
            if (ktrID != 0)
            {
                ktr = new Kostenstelle(User.Current, ktrID);
                return ktr;
            }
            return null;
        }
        set
        {
            ktr = value;
        }
    }

    public virtual Kostenobjekt Kostenobjekt { get; set; }
}
