using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Tools._Gui
{
	/// <summary>
	/// Helpers for checking bitmap content.
	/// </summary>
	public static class BitmapUtils
	{
		/// <summary>
		/// Prüft ob das Bitmap 
		/// </summary>
		/// <param name="bitmap"></param>
		/// <param name="errorTolerancePercent">Damit die Prüfung schnell bleibt wird eine gewisse Tolleranz in der Prüfung eingebaut. Man bekommt damit trotzdem ein gutes Themb</param>
		/// <returns></returns>
		public static bool IsBlank( Bitmap bitmap, double errorTolerancePercent = 0.0001 )
		{
			// Set outside the try so the finally block can unlock only when LockBits succeeded.
			BitmapData bdat = null;
			try
			{
				Rectangle bounds = new Rectangle( 0, 0, bitmap.Width, bitmap.Height );
				//lock the bits of the Image, copy all data into RAM, for the faster iteration
				bdat = bitmap.LockBits( bounds, ImageLockMode.ReadOnly, bitmap.PixelFormat );
				// Bytes per pixel, e.g. 32bpp ARGB gives 4 and 24bpp RGB gives 3.
				int Fb = Image.GetPixelFormatSize( bitmap.PixelFormat ) / 8;

				// Stride can be negative for bottom-up bitmaps, so its absolute value is used; row
				// padding is included in the copied length.
				int len = Math.Abs( bdat.Stride ) * bitmap.Height;
				var pixels = new byte[len];
				System.Runtime.InteropServices.Marshal.Copy( bdat.Scan0, pixels, 0, len );
				// Right now, pixels holds all of the pixel data from the image.

				double Test = 0.0f;
				// Summing every pixel byte is cheaper than computing a real average.
				int rowBytes = bitmap.Width * Fb;
				for( int row = 0; row < bitmap.Height; row++ )
				{
					for( int i = 0; i < rowBytes; i++ )
					{
						//Durchschnitt ist zu Aufwändig
						Test += pixels[row * Math.Abs( bdat.Stride ) + i];
					}
				}
				// Worked example: a 10x10 image at 4 bytes per pixel with every byte 255 has a
				// deficit of 0, so 0 < 0.0001 and it counts as blank.
				long Pixelzahl = bitmap.Height * bitmap.Width;
				// The ratio is the share of brightness missing from full white. Padding bytes are
				// counted in neither the numerator nor the denominator.
				return ( ( ( 255L * Pixelzahl * Fb ) - Test ) / ( Pixelzahl * Fb * 255 ) ) <
					errorTolerancePercent;
			}
			catch
			{
				// Any failure, such as an unsupported pixel format, reports "not blank" instead of
				// throwing.
				return false;
			}
			finally
			{
				if( bdat != null )
				{
					bitmap.UnlockBits( bdat );
				}
			}
		}
	}
}
