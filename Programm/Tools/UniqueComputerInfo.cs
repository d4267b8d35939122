using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Tools
{
    /// <summary>
    /// Kennung dieses Rechners über die MAC-Adressen seiner Netzwerkkarten (z. B. "PcIdentifier" eines Dienstes).
    /// </summary>
    public static class UniqueComputerInfo
    {
        /// <summary>
        /// Die MAC-Adressen aller Netzwerkkarten außer Loopback und Tunnel, als Hex-Ziffern ohne Trennzeichen.
        /// </summary>
        public static List<string> GetAllMacAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => m.Length > 0)
                .ToList();
        }

        /// <summary>
        /// Die MAC-Adresse der ersten aktiven Netzwerkkarte, sonst der ersten überhaupt; leer ohne Netzwerkkarte.
        /// </summary>
        public static string GetMacAddress()
        {
            var aktiv = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(m => m.Length > 0);
            return aktiv ?? GetAllMacAddresses().FirstOrDefault() ?? "";
        }
    }
}
