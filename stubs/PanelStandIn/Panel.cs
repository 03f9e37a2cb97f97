// Stands in for the fire-alarm panel, a device that is not rebuilt here. It is a TFTP server
// (RFC 1350, octet) on UDP port 69 of 127.0.0.1 that answers what the program asks of a panel:
// the login read and the version read, and the files written to it, which it stores in a folder.
// It answers only from what it was started with and what it receives.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PanelStandIn
{
    public sealed class Panel : IDisposable
    {
        private const int BlockSize = 512;

        private readonly string model;
        private readonly string version;
        private readonly string login;
        private readonly string folder;
        private readonly UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 69));
        private volatile bool stopped;

        public Panel(string model, string version, string user, string password, string folder)
        {
            this.model = model;
            this.version = version;
            this.login = user + "_" + password + ".Fenrevel_update";
            this.folder = folder;
        }

        /// <summary>
        /// Serves one request after another until Dispose closes the port.
        /// </summary>
        public void Run()
        {
            try
            {
                while (!stopped)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = listener.Receive(ref client);
                    // Closing the port can end the wait with an empty packet.
                    if (!stopped)
                    {
                        Serve(request, client);
                    }
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Close();
        }

        private void Serve(byte[] request, IPEndPoint client)
        {
            string name = Encoding.ASCII.GetString(request, 2, request.Length - 2).Split('\0')[0];
            // Each transfer has a port of its own, as RFC 1350 has it.
            using (UdpClient transfer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                transfer.Client.ReceiveTimeout = 5000;
                transfer.Connect(client);
                try
                {
                    if (request[1] == 1)
                    {
                        Answer(transfer, name);
                    }
                    else if (request[1] == 2)
                    {
                        Store(transfer, name);
                    }
                }
                catch (SocketException ex)
                {
                    Console.WriteLine("transfer of {0} failed: {1}", name, ex.Message);
                }
            }
        }

        private void Answer(UdpClient transfer, string name)
        {
            // Any read but the login with the right user name and password gets the login
            // reply: NUL-separated fields, the result, then the model and version.
            string reply = (name == login)
                ? "Jumping to boot " + model + " " + version
                : "Login Failed\0" + model + " " + version;
            // The reply is shorter than 512 bytes, so one DATA block ends the transfer.
            byte[] content = Encoding.ASCII.GetBytes(reply);
            byte[] data = Packet(3, 1, content.Length);
            content.CopyTo(data, 4);
            transfer.Send(data, data.Length);
            Receive(transfer);
        }

        private void Store(UdpClient transfer, string name)
        {
            FileStream file;
            try
            {
                file = File.Create(Path.Combine(folder, name));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                byte[] message = Encoding.ASCII.GetBytes(ex.Message + "\0");
                byte[] error = Packet(5, 2, message.Length);
                message.CopyTo(error, 4);
                transfer.Send(error, error.Length);
                return;
            }
            using (file)
            {
                ushort expected = 1;
                byte[] ack = Packet(4, 0, 0);
                transfer.Send(ack, ack.Length);
                int length;
                do
                {
                    byte[] data = Receive(transfer);
                    ushort block = Number(data);
                    length = data.Length - 4;
                    if (block == expected)
                    {
                        file.Write(data, 4, length);
                        expected++;
                    }
                    if (length < BlockSize)
                    {
                        // The file is whole and closed before the last ACK says so.
                        Console.WriteLine("received {0}: {1} bytes", name, file.Length);
                        file.Close();
                    }
                    ack = Packet(4, block, 0);
                    transfer.Send(ack, ack.Length);
                } while (length == BlockSize);
            }
        }

        private static byte[] Receive(UdpClient transfer)
        {
            IPEndPoint from = null;
            return transfer.Receive(ref from);
        }

        private static byte[] Packet(byte opcode, ushort number, int dataLength)
        {
            byte[] packet = new byte[4 + dataLength];
            packet[1] = opcode;
            packet[2] = (byte)(number >> 8);
            packet[3] = (byte)number;
            return packet;
        }

        private static ushort Number(byte[] packet)
        {
            return (ushort)((packet[2] << 8) | packet[3]);
        }
    }
}
