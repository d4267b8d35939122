/*
 * Holds nine fixed Guid values, parsed from string literals when the class is first used, for
 * other code to compare identifiers against.
 */
using System;

namespace Daten.Basis.RALVENOR
  {
  public static class GUID
    {
    /// <summary>
    /// Guid.Parse runs in the static initializer, so a malformed literal here would make the first
    /// access to any field of the class fail.
    /// </summary>
    public static Guid Gehen = Guid.Parse ("12D2706B-C9E9-4237-B35F-D548B657B15B");
    public static Guid Pause = Guid.Parse ("46261EB4-3095-43BF-9B2A-ABE64C1053C7");
    public static Guid Kommen = Guid.Parse ("DA562F89-FE0B-4386-9115-9F4210BB9DBD");
    public static Guid Außendienst = Guid.Parse ("AB042061-5F67-4E85-ACEC-CB567D78ED04");
    public static Guid PINerfassen = Guid.Parse ("F891866D-36AF-427E-9898-AEBB1B219E66");
    public static Guid TokenErfassen = Guid.Parse ("03708364-5635-4907-BF0E-34B3226516D4");
    public static Guid SaldenAnzeigen = Guid.Parse ("CFC7F8CE-613B-4A6D-A864-3D37A7C7D0E7");
    public static Guid SaldenAnzHeute = Guid.Parse ("5F29DB43-45FD-4B4E-AB83-3A8798380A25");
    public static Guid UrlaubAnzeigen = Guid.Parse ("F9DAD6E1-65DD-4E70-8B7A-2DE311A5AA5B");
    }
  }
