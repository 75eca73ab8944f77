// Stand-in for the outside library Zennorio_Tools.Net.Sockets.KeepAlive, which no registry
// serves: only the two Socket extensions that Form1 calls, written from their callers.
using System;
using System.Net.Sockets;

namespace Zennorio_Tools.Net.Sockets.KeepAlive
{
    public static class KeepAliveExtensions
    {
        /// <summary>
        /// Turns TCP keep-alive on: the first probe after time ms of silence, then one every
        /// interval ms.
        /// </summary>
        public static void SetKeepAlive(this Socket socket, uint time, uint interval)
        {
            byte[] values = new byte[12];
            BitConverter.GetBytes(1u).CopyTo(values, 0);
            BitConverter.GetBytes(time).CopyTo(values, 4);
            BitConverter.GetBytes(interval).CopyTo(values, 8);
            socket.IOControl(IOControlCode.KeepAliveValues, values, null);
        }

        /// <summary>
        /// False once the socket is closed or the peer has closed the connection.
        /// </summary>
        public static bool IsConnected(this Socket socket)
        {
            try
            {
                return socket.Connected && !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }
    }
}
