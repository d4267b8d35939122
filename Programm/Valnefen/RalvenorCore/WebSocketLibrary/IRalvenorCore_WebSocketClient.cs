/*
 * Exposes the target Uri and socket state, a bool-returning connect, a DoWork step, text and
 * binary sends, and a close that defaults to normal closure.
 */
using System;
using System.Net.WebSockets;

namespace Valnefen.RalvenorCore.WebSocketLibrary
{
    /// <summary>Relais zwischen den Pipe-Strömen und einem WebSocket zum Ralvenor-Core-Dienst.</summary>
    public interface IRalvenorCore_WebSocketClient
    {
        Uri Uri { get; }
        WebSocketState WebSocketState { get; }
        bool Connect(Uri uri);
        void DoWork();
        void SendText(string text);
        int SendBinary(byte[] data);
        void Disconnect(WebSocketCloseStatus webSocketCloseStatus = WebSocketCloseStatus.NormalClosure, string statusDescription = "X");
    }
}
