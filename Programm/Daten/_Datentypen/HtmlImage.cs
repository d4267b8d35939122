/*
 * Bundles an image with a content ID and its file-type text, and derives from that text an
 * ImageFormat, an extension and an image MIME string.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Daten._Datentypen {

   public class HtmlImage {
      private readonly string _imageTypeString;

      public HtmlImage(string contentID, Image image, string imageTypeString) {
         ContentID = contentID;
         Image = image;
         _imageTypeString = imageTypeString;
         // Only the format lookup uses the lower-cased text. ImageExtension and MimeImageString
         // keep it as given, so "PNG" yields ImageFormat.Png but "image/PNG". A null type text
         // throws here.
         SetImageFormat(imageTypeString.ToLower());
      }

      public string ContentID { get; set; }
      public Image Image { get; set; }
      public ImageFormat ImageFormat { get; set; }
      public string ImageExtension => _imageTypeString;
      public string MimeImageString => "image/" + _imageTypeString;

      public void SetImageFormat(string imageExtension) {
         // Matching is case-sensitive and exact, so direct callers must pass lower case. Anything
         // unlisted, such as "tif" or "PNG", falls back to Jpeg.
         switch(imageExtension) {
            case "jpg":
            case "jpeg":
               ImageFormat = ImageFormat.Jpeg;
               break;
            case "png":
               ImageFormat = ImageFormat.Png;
               break;
            case "bmp":
               ImageFormat = ImageFormat.Bmp;
               break;
            case "gif":
               ImageFormat = ImageFormat.Gif;
               break;
            case "ico":
               ImageFormat = ImageFormat.Icon;
               break;
            case "tiff":
               ImageFormat = ImageFormat.Tiff;
               break;
            default:
               ImageFormat = ImageFormat.Jpeg;
               break;
         }
      }
   }
}
