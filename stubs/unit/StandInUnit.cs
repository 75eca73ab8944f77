// Stand-in for the preamp units themselves, a device that is not rebuilt: a console program that
// plays the units named on its command line, unit n (from 0) at 127.0.0.(n+2). It answers
// discovery requests on UDP port 54330 at 127.0.0.2 and holds the values that "set" lines send
// on TCP port 49280 at each unit's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandInUnit
{
    public sealed class Units : IDisposable
    {
        private readonly string[] names;
        private readonly UdpClient discovery = new UdpClient();
        private readonly List<Unit> units = new List<Unit>();

        public static IPAddress AddressOf(int n)
        {
            return new IPAddress(new byte[] { 127, 0, 0, (byte)(n + 2) });
        }

        public Units(params string[] names)
        {
            this.names = names;
            discovery.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            discovery.Client.Bind(new IPEndPoint(AddressOf(0), 54330));
            for (int n = 0; n < names.Length; n++)
                units.Add(new Unit(AddressOf(n)));
            new Thread(AnswerDiscovery) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One reply per unit to each request, sent to the request's source: "YSDP" in bytes 0-3,
        /// the unit's address in bytes 8-11, the name's length in byte 57, the name from byte 58.
        /// </summary>
        private void AnswerDiscovery()
        {
            try
            {
                while (true)
                {
                    IPEndPoint source = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = discovery.Receive(ref source);
                    if (request.Length < 4 || Encoding.ASCII.GetString(request, 0, 4) != "YSDP") continue;
                    for (int n = 0; n < names.Length; n++)
                    {
                        byte[] reply = new byte[58 + names[n].Length];
                        Encoding.ASCII.GetBytes("YSDP").CopyTo(reply, 0);
                        AddressOf(n).GetAddressBytes().CopyTo(reply, 8);
                        reply[57] = (byte)names[n].Length;
                        Encoding.ASCII.GetBytes(names[n]).CopyTo(reply, 58);
                        discovery.Send(reply, reply.Length, source);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            discovery.Close();
            foreach (Unit unit in units) unit.Stop();
        }

        public static void Main(string[] args)
        {
            using (new Units(args))
            {
                for (int n = 0; n < args.Length; n++)
                    Console.WriteLine("Unit " + args[n] + " at " + AddressOf(n));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// One unit's control port. "set a c i v" stores v under "a c i", answers "OK set a c i v" and
    /// tells the unit's other clients "NOTIFY set a c i v"; "get a c i" answers "OK get a c i v".
    /// </summary>
    internal sealed class Unit
    {
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Unit(IPAddress address)
        {
            listener = new TcpListener(address, 49280);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] words = line.Split(' ');
                    if (words.Length < 4) continue;
                    string key = words[1] + " " + words[2] + " " + words[3];
                    if (words[0] == "set" && words.Length >= 5)
                    {
                        string value = string.Join(" ", words, 4, words.Length - 4);
                        lock (values) values[key] = value;
                        lock (clients)
                        {
                            foreach (TcpClient other in clients)
                                Write(other, (other == client ? "OK set " : "NOTIFY set ") + key + " " + value);
                        }
                    }
                    else if (words[0] == "get" && words.Length == 4)
                    {
                        string value;
                        lock (values)
                        {
                            if (!values.TryGetValue(key, out value))
                                value = words[1].EndsWith("Name") ? "Input" : "0";
                            values[key] = value;
                        }
                        lock (clients) Write(client, "OK get " + key + " " + value);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (clients) clients.Remove(client);
            client.Close();
        }

        private static void Write(TcpClient client, string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
            try
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }
    }
}
