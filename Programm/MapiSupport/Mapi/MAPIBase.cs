/*
 * Holds shared values for talking to the MAPI proxy: the recipient kinds and the name of the named
 * pipe the proxy offers when it starts.
 */
using Daten.Basis.IPC;
using MapiSupport.Mapi;
using Daten.Basis.NamedPipe;

namespace MapiSupport.Mapi
{
    public static class MAPIBase
    {
        /// <summary>
        /// The service reads the numeric value, which comes from declaration order, so inserting or
        /// reordering members would shift TO, CC and BCC.
        /// </summary>
        public enum RcpType
        {
            /// <summary>
            /// Will be send to the service with enumeration value 0.
            /// </summary>
            Originator,
            /// <summary>
            /// Will be send to the service with enumeration value 1.
            /// </summary>
            TO,
            /// <summary>
            /// Will be send to the service with enumeration value 2.
            /// </summary>
            CC,
            /// <summary>
            /// Will be send to the service with enumeration value 3.
            /// </summary>
            BCC
        }


        /// <summary>
        /// the name of the name-pipe, which the proxy offers at startup
        /// </summary>
        public static string NamedpipeProxy = "ZEPHIR-Avenue.MAPI-Proxy.x64";

    }
}
