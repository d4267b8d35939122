using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace DatabaseLibrary
{
    /// <summary>Löst einen Rechnernamen (ohne Namen: diesen Rechner) in seine IPv4-Adressen auf.</summary>
    public class Resolver
    {
        private readonly IPAddress[] adressen;

        public Resolver() : this(Dns.GetHostName())
        {
        }

        public Resolver(string Host)
        {
            try
            {
                adressen = IPAddress.TryParse(Host, out var ip) ? new[] { ip }
                    : Dns.GetHostAddresses(Host).Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
            }
            catch (SocketException)
            {
                adressen = new IPAddress[0];
            }
        }

        /// <summary>Die Adresse Nummer <paramref name="Index"/> in Punktschreibweise, <see langword="null"/>, wenn es sie nicht gibt.</summary>
        public string DottetAddress(int Index = 0) => Index >= 0 && Index < adressen.Length ? adressen[Index].ToString() : null;
    }
}
