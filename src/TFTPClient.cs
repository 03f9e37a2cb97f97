using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PFPConfig
{
    /// <summary>
    /// TFTP client (RFC 1350) for the panel: requests go to UDP port 69 of the host, and the
    /// transfer goes on with the port that the panel answers from. Nothing is sent until Get or Put.
    /// </summary>
    public class TFTPClient
    {
        public enum Modes
        {
            Octet
        }

        private const int Port = 69;
        private const int BlockSize = 512;
        // A panel that does not answer within this time ends the transfer with a SocketException.
        private const int TimeoutMilliseconds = 5000;

        private const byte OpRead = 1;
        private const byte OpWrite = 2;
        private const byte OpData = 3;
        private const byte OpAck = 4;
        private const byte OpError = 5;

        private readonly IPEndPoint server;

        public TFTPClient(string host)
        {
            server = new IPEndPoint(IPAddress.Parse(host), Port);
        }

        /// <summary>
        /// Reads remoteFile from the panel into localFile; the transfer ends with a block shorter
        /// than 512 bytes.
        /// </summary>
        public void Get(string remoteFile, string localFile, Modes mode)
        {
            using (UdpClient udp = Open())
            using (FileStream file = File.Create(localFile))
            {
                IPEndPoint peer = null;
                byte[] request = Request(OpRead, remoteFile, mode);
                udp.Send(request, request.Length, server);

                ushort expected = 1;
                int length;
                do
                {
                    byte[] data = Receive(udp, OpData, ref peer);
                    ushort block = Number(data);
                    length = data.Length - 4;
                    // A block sent again because its ACK was lost is ACKed again but not written.
                    if (block == expected)
                    {
                        file.Write(data, 4, length);
                        expected++;
                    }
                    byte[] ack = Packet(OpAck, block, 0);
                    udp.Send(ack, ack.Length, peer);
                } while (length == BlockSize);
            }
        }

        /// <summary>
        /// Writes localFile to the panel as remoteFile. A file that is a multiple of 512 bytes ends
        /// with an empty block. progress, when given, gets the bytes sent and the file's size after
        /// each ACK.
        /// </summary>
        public void Put(string remoteFile, string localFile, Modes mode, Action<long, long> progress)
        {
            byte[] content = File.ReadAllBytes(localFile);
            using (UdpClient udp = Open())
            {
                IPEndPoint peer = null;
                byte[] request = Request(OpWrite, remoteFile, mode);
                udp.Send(request, request.Length, server);
                AwaitAck(udp, 0, ref peer);

                ushort block = 0;
                int offset = 0;
                int count;
                do
                {
                    count = Math.Min(BlockSize, content.Length - offset);
                    block++;
                    byte[] data = Packet(OpData, block, count);
                    Buffer.BlockCopy(content, offset, data, 4, count);
                    udp.Send(data, data.Length, peer);
                    AwaitAck(udp, block, ref peer);
                    offset += count;
                    if (progress != null)
                    {
                        progress(offset, content.Length);
                    }
                } while (count == BlockSize);
            }
        }

        private UdpClient Open()
        {
            UdpClient udp = new UdpClient(server.AddressFamily);
            udp.Client.ReceiveTimeout = TimeoutMilliseconds;
            return udp;
        }

        private void AwaitAck(UdpClient udp, ushort block, ref IPEndPoint peer)
        {
            // An ACK of an earlier block is a duplicate and is passed over.
            while (Number(Receive(udp, OpAck, ref peer)) != block)
            {
            }
        }

        /// <summary>
        /// Waits for a packet with the opcode from the panel. The first answer fixes the panel's
        /// port; packets from elsewhere are passed over, and an ERROR packet throws its message.
        /// </summary>
        private byte[] Receive(UdpClient udp, byte opcode, ref IPEndPoint peer)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet = udp.Receive(ref from);
                if (peer == null ? !from.Address.Equals(server.Address) : !from.Equals(peer))
                {
                    continue;
                }
                peer = from;
                if (packet[1] == OpError)
                {
                    throw new Exception("TFTP error " + Number(packet) + ": " +
                        Encoding.ASCII.GetString(packet, 4, packet.Length - 4).TrimEnd('\0'));
                }
                if (packet[1] == opcode)
                {
                    return packet;
                }
            }
        }

        private static byte[] Request(byte opcode, string file, Modes mode)
        {
            byte[] names = Encoding.ASCII.GetBytes(file + "\0" + mode.ToString().ToLowerInvariant() + "\0");
            byte[] packet = new byte[2 + names.Length];
            packet[1] = opcode;
            names.CopyTo(packet, 2);
            return packet;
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
