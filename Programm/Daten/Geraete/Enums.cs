/*
 * Names the scanner driver kinds and gathers WIA device property names as string constants, so
 * code can look up properties by their exact WIA names instead of repeating literals.
 */
using System;

namespace Daten.Geraete
{
    /// <summary>
    /// WIA has value 0, so an unset ScannerTreiberTyp field defaults to WIA.
    /// </summary>
    public enum ScannerTreiberTyp { WIA, TWAIN }

    /// <summary>
    /// Each constant's value is the literal property name; because they are const, callers compile
    /// the text in, so changing a value needs the callers rebuilt.
    /// </summary>
    public static class WiaDeviceProperties
    {
        /// <summary>
        /// Identity and naming properties of a device or item.
        /// </summary>
        public const String UserName = "User Name";
        public const String ItemName = "Item Name";
        public const String FullItemName = "Full Item Name";
        public const String ItemFlags = "Item Flags";
        public const String UniqueDeviceID = "Unique Device ID";
        /// <summary>
        /// Descriptive and connection properties: maker, description, type, port, name, server,
        /// remote ID, UI class, hardware configuration and baud rate.
        /// </summary>
        public const String Manufacturer = "Manufacturer";
        public const String Description = "Description";
        public const String Type = "Type";
        public const String Port = "Port";
        public const String Name = "Name";
        public const String Server = "Server";
        public const String RemoteDeviceID = "Remote Device ID";
        public const String UiClassID = "UI Class ID";
        public const String HardwareConfiguration = "Hardware Configuration";
        public const String BaudRate = "BaudRate";
        public const String StiGenericCapabilities = "STI Generic Capabilities";
        /// <summary>
        /// Version and Plug and Play identifier properties.
        /// </summary>
        public const String WiaVersion = "WIA Version";
        public const String DriverVersion = "Driver Version";
        public const String PnpIdString = "PnP ID String";
        public const String StiDriverVersion = "STI Driver Version";
        public const String ItemCategory = "Item Category";
        /// <summary>
        /// Document handling capability and status; the matching selection property is
        /// DocumentHandlingSelect further down.
        /// </summary>
        public const String DocumentHandlingCapabilities = "Document Handling Capabilities";
        public const String DocumentHandlingStatus = "Document Handling Status";
        public const String MaxScanTime = "Max Scan Time";
        public const String AccessRights = "Access Rights";
        /// <summary>
        /// Bed size limits and registration; the sheet feeder equivalents follow from
        /// HorizontalSheetFeedSize on.
        /// </summary>
        public const String MaximumHorizontalScanSize = "Maximum Horizontal Scan Size";
        public const String MaximumVerticalScanSize = "Maximum Vertical Scan Size";
        public const String MinimumVerticalScanSize = "Minimum Vertical Scan Size";
        public const String MinimumHorizontalScanSize = "Minimum Horizontal Scan Size";
        public const String HorizontalBedRegistration = "Horizontal Bed Registration";
        public const String VerticalBedRegistration = "Vertical Bed Registration";
        public const String FirmwareVersion = "Firmware Version";
        /// <summary>
        /// Deskew offsets and raw bits per channel.
        /// </summary>
        public const String DeskewX = "DeskewX";
        public const String DeskewY = "DeskewY";
        public const String RawBitsPerChannel = "Raw Bits Per Channel";
        public const String HorizontalOpticalResolution = "Horizontal Optical Resolution";
        public const String VerticalOpticalResolution = "Vertical Optical Resolution";
        public const String Preview = "Preview";
        public const String ShowPreviewControl = "Show preview control";
        public const String HorizontalSheetFeedSize = "Horizontal Sheet Feed Size";
        public const String VerticalSheetFeedSize = "Vertical Sheet Feed Size";
        public const String SheetFeederRegistration = "Sheet Feeder Registration";
        public const String MiniumVerticalSheetFeedSize = "Minimum Vertical Sheet Feed Size";
        public const String MinimumHorizontalSheetFeedSize = "Minimum Horizontal Sheet Feed Size";
        public const String DocumentHandlingSelect = "Document Handling Select";
        /// <summary>
        /// Page count and page size properties; PageWidth and PageHeight give the dimensions
        /// separately.
        /// </summary>
        public const String Pages = "Pages";
        public const String PagesSize = "Page Size";
        public const String PageWidth = "Page Width";
        public const String PageHeight = "Page Height";
    }
}
