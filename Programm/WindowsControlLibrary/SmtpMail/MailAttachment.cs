using System;
using System.Collections.Generic;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.SmtpMail;

/// <summary>
/// String constants for MAPI attachment property tags as schema URIs, for use with
/// property-accessor style access. The private constructor prevents creating an instance.
/// </summary>
public sealed class OlAttachmentPropTags
{
    /// <summary>
    /// Specifies the file type OLE information for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string DateitypInfo = "http://schemas.microsoft.com/mapi/proptag/0x370F0102";

    /// <summary>
    /// Specifies the current contents of a RECIPIENT_ENTRY structure for a Messaging API (MAPI) message attachment.
    /// Allocate this tag ID by using the IMAPITable::QueryColumns method.
    /// </summary>
    public const string PR_ATTACH_CONTENT_BASE = "http://schemas.microsoft.com/mapi/proptag/0x3711001E";

    /// <summary>
    /// Specifies an identifier for a Messaging API (MAPI) attachment that is stored as a string. If the message is stored in Multipurpose Internet Mail Extensions (MIME) form, PR_ATTACH_CONTENT_ID is the MIME content ID.
    /// </summary>
    public const string ContentID = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";

    /// <summary>
    /// Specifies an identifier for a Messaging API (MAPI) attachment that is stored as a unicode string. If the message is stored in Multipurpose Internet Mail Extensions (MIME) form, PR_ATTACH_CONTENT_ID is the MIME content ID.
    /// </summary>
    public const string ContentIDUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

    /// <summary>
    /// Specifies the current contents of a relative name URL for a Messaging API (MAPI) message attachment object.
    /// </summary>
    public const string PR_ATTACH_CONTENT_LOCATION = "http://schemas.microsoft.com/mapi/proptag/0x3713001E";

    /// <summary>
    /// Specifies the typed OLE object that represents the data of a Messaging API (MAPI) attachment.
    /// </summary>
    public const string PR_ATTACH_DATA_OBJ = "http://schemas.microsoft.com/mapi/proptag/0x3701000D";

    /// <summary>
    /// Specifies the value of the PidTagAttachDataBinary property, which is a binary stream that contains file content.
    /// </summary>
    public const string PR_ATTACH_DATA_BIN = "http://schemas.microsoft.com/mapi/proptag/0x37010102";

    /// <summary>
    /// Specifies encoding information for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string PR_ATTACH_ENCODING = "http://schemas.microsoft.com/mapi/proptag/0x37020102";

    /// <summary>
    /// Specifies the extension string of the file name of a Messaging API (MAPI) attachment.
    /// This MAPI attachment property is unicode data.
    /// </summary>
    public const string Dateiendung = "http://schemas.microsoft.com/mapi/proptag/0x3703001F";

    /// <summary>
    /// Specifies the extension string of the file name of a Messaging API (MAPI) attachment.
    /// </summary>
    public const string DateiendungUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3703001F";

    /// <summary>
    /// Specifies the extension string of the file name of a Messaging API (MAPI) attachment.
    /// </summary>
    public const string DateiendungNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3703001E";

    /// <summary>
    /// Specifies the primary flag settings for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string PR_ATTACH_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x37140003";

    /// <summary>
    /// Specifies the file name of a Messaging API (MAPI) attachment, without the extension. 
    /// </summary>
    public const string BaseDateiname = "http://schemas.microsoft.com/mapi/proptag/0x3704001F";

    /// <summary>
    /// Specifies the file name of a Messaging API (MAPI) attachment, without the extension. 
    /// </summary>
    public const string BaseDateinameUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3704001F";

    /// <summary>
    /// Specifies the file name of a Messaging API (MAPI) attachment, without the extension. 
    /// </summary>
    public const string BaseDateinameNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3704001E";


    /// <summary>
    /// Specifies the access method for content in a Messaging API (MAPI) message attachment.
    /// </summary>
    public const string ContentAccessMethod = "http://schemas.microsoft.com/mapi/proptag/0x37050003";

    /// <summary>
    /// Represents a property used to set the secondary file flag setting for a file attachment.
    /// </summary>
    public const string PR_ATTACH_MIME_SEQUENCE = "http://schemas.microsoft.com/mapi/proptag/0x37100003";

    /// <summary>
    /// Specifies file format information for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string MimeFormatInfo = "http://schemas.microsoft.com/mapi/proptag/0x370E001F";

    /// <summary>
    /// Specifies file format information for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string MimeFormatInfoUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370E001F";

    /// <summary>
    /// Specifies file format information for a Messaging API (MAPI) attachment.
    /// </summary>
    public const string MimeFormatInfoNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370E001E";

    /// <summary>
    /// Specifies the index of a selected Messaging API (MAPI) message attachment in the array of attachments of the message.
    /// </summary>
    public const string PR_ATTACH_NUM = "http://schemas.microsoft.com/mapi/proptag/0x0E210003";

    /// <summary>
    /// Represents the property used to specify the long, base file name of a file attachment, excluding extension.
    /// </summary>
    public const string LangerDateiname = "http://schemas.microsoft.com/mapi/proptag/0x3707001F";

    /// <summary>
    /// Represents the property used to specify the long, base file name of a file attachment, excluding extension.
    /// </summary>
    public const string LangerDateinameUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3707001F";

    /// <summary>
    /// Represents the property used to specify the long, base file name of a file attachment, excluding extension.
    /// </summary>
    public const string LangerDateinameNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3707001E";

    /// <summary>
    /// Represents the property used to set the fully qualified long name and path to the file attachment.
    /// </summary>
    public const string VollständigerLangerPfad = "http://schemas.microsoft.com/mapi/proptag/0x370D001F";

    /// <summary>
    /// Represents the property used to set the fully qualified long name and path to the file attachment.
    /// </summary>
    public const string VollständigerLangerPfadUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370D001F";

    /// <summary>
    /// Represents the property used to set the fully qualified long name and path to the file attachment.
    /// </summary>
    public const string VollständigerLangerPfadNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370D001E";

    /// <summary>
    /// Represents the property used to set the fully qualified short name and path to the file attachment.
    /// </summary>
    public const string VollständigerPfad = "http://schemas.microsoft.com/mapi/proptag/0x3708001F";

    /// <summary>
    /// Represents the property used to set the fully qualified short name and path to the file attachment.
    /// </summary>
    public const string VollständigerPfadUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3708001F";

    /// <summary>
    /// Represents the property used to set the fully qualified short name and path to the file attachment.
    /// </summary>
    public const string VollständigerPfadNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x3708001E";

    /// <summary>
    /// Specifies rendering information for a Messaging API (MAPI) file attachment.
    /// </summary>
    public const string RenderInfo = "http://schemas.microsoft.com/mapi/proptag/0x37090102";

    /// <summary>
    /// Specifies the size, in bytes, of a Messaging API (MAPI) attachment.
    /// </summary>
    public const string PR_ATTACH_SIZE = "http://schemas.microsoft.com/mapi/proptag/0x0E200003";

    /// <summary>
    /// Reserved.
    /// </summary>
    public const string ASNObjectIdentifier = "http://schemas.microsoft.com/mapi/proptag/0x370A0102";

    /// <summary>
    /// Specifies the attachment name of the MAPI attachment object, if the data of the attachment came from a Transport-neutral Encapsulation Format (TNEF) object.
    /// </summary>
    /// <remarks>This MAPI attachmentMail property is unicode data. If this property exists, always use it when rendering the MAPI attachment.</remarks>
    public const string TNEFAttachmentName = "http://schemas.microsoft.com/mapi/proptag/0x370C001F";

    /// <summary>
    /// Specifies the attachment name of the MAPI attachment object, if the data of the attachment came from a Transport-neutral Encapsulation Format (TNEF) object.
    /// </summary>
    public const string TNEFAttachmentNameUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370C001F";

    /// <summary>
    /// Specifies the attachment name of the MAPI attachment object, if the data of the attachment came from a Transport-neutral Encapsulation Format (TNEF) object.
    /// </summary>
    public const string TNEFAttachmentNameNonUnicode = "http://schemas.microsoft.com/mapi/proptag/0x370C001E";

    /// <summary>
    /// Specifies the RENDERING_POSITION index of the MAPI attachment object.
    /// </summary>
    public const string RenderingOffset = "http://schemas.microsoft.com/mapi/proptag/0x370B0003";

    private OlAttachmentPropTags()
    {
    }
}

/// <summary>
/// One attachment can group several files, each keyed by path. The linked document may be null, as
/// ExtractMailAttachments passes it.
/// </summary>
public class MailAttachment
{
    internal AttachmentLocation location = AttachmentLocation.ATTACH_TO_MIME;
    /// <summary>
    /// Process-wide counters, raised on every Location assignment. They are not lowered again, so
    /// reassigning the location counts the attachment twice.
    /// </summary>
    internal static int inlineCount;
    internal static int attachCount;

    public MailAttachment(Dictionary<string, IEcoDmsDokument> Dateien) : this(Dateien, "application/octet-stream", AttachmentLocation.ATTACH_TO_MIME)
    {
    }

    public MailAttachment(Dictionary<string, IEcoDmsDokument> Dateien,
                          string InhaltTyp, AttachmentLocation Ort)
    {
        this.Dateien = Dateien;
        ContentType = InhaltTyp;
        Location = Ort;
    }

    /// <summary>
    /// The parameterless constructor does not go through the Location setter, so it leaves
    /// ContentType null and the counters unchanged while keeping ATTACH_TO_MIME.
    /// </summary>
    public MailAttachment()
    {
    }

    public string ContentType;

    public Dictionary<string, IEcoDmsDokument> Dateien = new();

    public AttachmentLocation Location
    {
        get => location;

        set
        {
            // Only the two known locations are accepted; any other value throws before the field
            // changes, so location stays valid.
            switch (value)
            {
                case AttachmentLocation.ATTACH_TO_MIME:
                    attachCount++;
                    break;
                case AttachmentLocation.ATTACH_AS_RELATED:
                    inlineCount++;
                    break;
                default:
                    throw new Exception("Invalid location.".Translate());
            }
            location = value;
        }
    }

    /// <summary>
    /// Lists the file keys each followed by "; ", for example "a.pdf; b.pdf; ".
    /// </summary>
    public override string ToString()
    {
        var dateienliste = "";

        foreach (var anel in Dateien) dateienliste += anel.Key + "; ";

        return dateienliste;
    }
}
