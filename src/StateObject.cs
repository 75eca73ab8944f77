using System.Net.Sockets;

namespace RMP_8
{
    /// <summary>
    /// One connection's receive state, handed from ConnectCallback to ReceiveCallback.
    /// </summary>
    public class StateObject
    {
        public Socket workSocket = null;
        public int workUnit;
        public NetworkStream strm;
        public byte[] buffer = new byte[1024];
    }
}
