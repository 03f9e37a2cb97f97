/*
 * Runs TFTPClient against the Panel server from PanelStandIn on loopback port 69. Each test starts
 * a Panel on a background thread and disposes it to free the port. Local files go in a temporary
 * folder, and its panel subfolder receives what the Panel stores; Dispose deletes both.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PanelStandIn;
using PFPConfig;
using ValvaVan;
using Xunit;

namespace ValvaVan.Tests
{
    /// <summary>
    /// The project's TFTPClient against the panel stand-in on 127.0.0.1 port 69; the tests share
    /// that port, so they stay in this one class and run one at a time.
    /// </summary>
    public class TftpTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string received;

        public TftpTests()
        {
            received = Directory.CreateDirectory(Path.Combine(folder, "panel")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private Panel StartPanel()
        {
            Panel panel = new Panel("PFC6030", "V1.5", "admin", "secret", received);
            // The background thread keeps a Run blocked in Receive from holding the test process
            // open. Disposing the Panel closes the port and ends Run.
            new Thread(panel.Run) { IsBackground = true }.Start();
            return panel;
        }

        private string Local(string name)
        {
            return Path.Combine(folder, name);
        }

        [Fact]
        public void Connect_ReadsThePanelModelAndVersion()
        {
            using (StartPanel())
            {
                // As MainWindow.GetPanelVersionFromPanel does.
                new TFTPClient("127.0.0.1").Get("foo.txt", Local("ver.txt"), TFTPClient.Modes.Octet);
                PanelVersionInfo info = new PanelVersionInfo();
                // Any read name other than the login gets the Login Failed reply with the model
                // and version, which parses like a real panel's reply.
                info.ParseFromString(File.ReadAllText(Local("ver.txt")));

                Assert.Equal("PFC6030", info.Model);
                Assert.Equal(1.05m, info.Version);
            }
        }

        [Fact]
        public void Update_LogsInThenSendsEraseFirmwareAndRestart()
        {
            using (StartPanel())
            {
                TFTPClient client = new TFTPClient("127.0.0.1");
                // A wrong password gets the failure reply. Only user_password with the right pair
                // gets Jumping to boot.
                client.Get("admin_wrong.Fenrevel_update", Local("loginresult.txt"), TFTPClient.Modes.Octet);
                Assert.DoesNotContain("Jumping to boot", File.ReadAllText(Local("loginresult.txt")));
                client.Get("admin_secret.Fenrevel_update", Local("loginresult.txt"), TFTPClient.Modes.Octet);
                Assert.Equal("Jumping to boot PFC6030 V1.5", File.ReadAllText(Local("loginresult.txt")));

                Random random = new Random(1);
                // 1300 bytes go as blocks of 512, 512 and 276, while 1024 bytes need an empty
                // third block to end the transfer. Seed 1 gives the same bytes on each run.
                byte[] firmware = new byte[1300];
                byte[] firmwareOfWholeBlocks = new byte[1024];
                random.NextBytes(firmware);
                random.NextBytes(firmwareOfWholeBlocks);
                File.WriteAllText(Local("erase512.txt"), "ESFFF80000\r\nESFFF90000\r\n");
                File.WriteAllBytes(Local("sm_panel.lzs"), firmware);
                File.WriteAllBytes(Local("blocks.lzs"), firmwareOfWholeBlocks);
                File.WriteAllText(Local("jr.txt"), "JR");

                foreach (string name in new[] { "erase512.txt", "sm_panel.lzs", "blocks.lzs", "jr.txt" })
                {
                    client.Put(name, Local(name), TFTPClient.Modes.Octet, null);
                    // The Panel closes the file before sending its last ACK, so the stored copy is
                    // complete when Put returns.
                    Assert.Equal(File.ReadAllBytes(Local(name)), File.ReadAllBytes(Path.Combine(received, name)));
                }
            }
        }

        [Fact]
        public void Errors_AnErrorPacketOrNoAnswerThrows()
        {
            File.WriteAllText(Local("jr.txt"), "JR");
            TFTPClient client = new TFTPClient("127.0.0.1");
            using (StartPanel())
            {
                // The stand-in cannot store a file in a folder that does not exist.
                Exception ex = Assert.Throws<Exception>(() =>
                    client.Put("missing/jr.txt", Local("jr.txt"), TFTPClient.Modes.Octet, null));
                // File.Create fails for the missing subfolder, so the Panel answers with ERROR
                // code 2 and its message, and the client's Receive throws it.
                Assert.StartsWith("TFTP error 2: ", ex.Message);
            }

            // A panel that takes the request and never answers.
            using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 69)))
            {
                // Binding port 69 works only after the Panel above is disposed. The silent socket
                // makes the read wait out the client's 5-second receive timeout.
                Assert.Throws<SocketException>(() =>
                    client.Get("foo.txt", Local("ver.txt"), TFTPClient.Modes.Octet));
            }
        }
    }
}
