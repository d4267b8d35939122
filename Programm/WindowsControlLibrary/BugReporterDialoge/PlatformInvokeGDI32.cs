/*
 * Declares gdi32.dll entry points for working with device contexts and bitmaps. In the usual GDI
 * order, CreateCompatibleDC and CreateCompatibleBitmap create a memory context and bitmap, and
 * SelectObject puts the bitmap into that context. BitBlt then copies pixels, and DeleteObject and
 * DeleteDC free the objects.
 */
using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.BugReporterDialoge;
	/// <summary>
	/// GDI32.dll
    /// </summary>
public class PlatformInvokeGDI32
{
    /// <summary>
    /// Value for the RasterOp parameter of BitBlt; it copies the source rectangle unchanged to the
    /// destination.
    /// </summary>
    public const int SRCCOPY = 13369376;

    [DllImport("gdi32.dll")]
    public static extern IntPtr DeleteDC(IntPtr hDc);

    [DllImport("gdi32.dll")]
    public static extern IntPtr DeleteObject(IntPtr hDc);

    /// <summary>
    /// Returns false if GDI fails to copy.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern bool BitBlt
    (
        IntPtr hdcDest,
        int xDest,
        int yDest,
        int wDest,
        int hDest,
        IntPtr hdcSource,
        int xSrc,
        int ySrc,
        int RasterOp
    );

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleBitmap
    (
        IntPtr hdc,
        int nWidth,
        int nHeight
    );

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    /// <summary>
    /// Returns the object that was selected before, which can be selected back in before cleanup.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
}
