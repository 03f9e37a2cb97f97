/*
 * Builds firmware files and flash images in memory, byte by byte, and checks what PanelFlashReader
 * reads from them: the .lzs header, and the Ethernet record found among other records. The
 * builders follow the struct layouts, so any change to those structs must be matched here.
 */
using System;
using System.IO;
using System.Text;
using ValvaVan;
using Xunit;

namespace ValvaVan.Tests
{
    public class FirmwareFileTests
    {
        /// <summary>
        /// Puts the ASCII text at the start of a zeroed field of that size, which gives the NUL
        /// padding of the header's fixed-length text fields.
        /// </summary>
        private static byte[] Text(string text, int size)
        {
            byte[] field = new byte[size];
            Encoding.ASCII.GetBytes(text).CopyTo(field, 0);
            return field;
        }

        [Fact]
        public void Load_ReadsModelVersionDateAndTimeFromTheLzsHeader()
        {
            byte[] lzs;
            using (MemoryStream file = new MemoryStream())
            {
                // The 32, 12 and 9 byte fields match the SizeConst values of
                // app_compressed_header, and the three bytes after the header must not change what
                // is read.
                file.Write(Text("PFC6030 V1.06", 32));
                file.Write(Text("Dec 14 2026", 12));
                file.Write(Text("10:20:30", 9));
                file.Write(new byte[] { 0x1f, 0x8b, 0x55 });
                lzs = file.ToArray();
            }

            // As MainWindow.LoadFirmwareFile reads the file's bytes.
            using (MemoryStream ms = new MemoryStream(lzs))
            {
                app_h_file firmware = (app_h_file)PanelFlashReader.ReadStruct(ms, typeof(app_h_file));
                Assert.Equal("PFC6030", firmware.compressed_header.app_name.Split(' ')[0]);
                Assert.Equal("V1.06", firmware.compressed_header.app_name.Split(' ')[1]);
                Assert.Equal("Dec 14 2026", firmware.compressed_header.date);
                Assert.Equal("10:20:30", firmware.compressed_header.time);
            }
        }

        private static void Record(MemoryStream image, ushort type, byte[] body)
        {
            // The record length counts the 4-byte header too, so the 5-byte body below gives a
            // length of 9.
            image.Write(BitConverter.GetBytes(type));
            image.Write(BitConverter.GetBytes((ushort)(4 + body.Length)));
            image.Write(body);
        }

        [Fact]
        public void EthernetId_IsFoundPastOtherRecords_AndIsNullWhenMissing()
        {
            byte[] mac = { 0x00, 0x1b, 0x2c, 0x3d, 0x4e, 0x5f };
            using (MemoryStream image = new MemoryStream())
            {
                image.Write(BitConverter.GetBytes(0xA5A5A5A5u));
                Record(image, 7, new byte[] { 9, 9, 9, 9, 9 });
                Record(image, (ushort)flash_header.EnumFlashDataTypes.FLASH_ETHERNET_RECORD_TYPE, mac);
                image.Position = 0;

                flash_ethernet_id? id = PanelFlashReader.Get_flash_ethernet_id(image);
                Assert.Equal(mac, id.Value.mac_address);
            }

            using (MemoryStream image = new MemoryStream())
            {
                image.Write(BitConverter.GetBytes(0xA5A5A5A5u));
                // The body is the same size as a MAC address but the type is 7, so only the type
                // can tell the records apart, and the result must be null.
                Record(image, 7, mac);
                image.Position = 0;

                Assert.Null(PanelFlashReader.Get_flash_ethernet_id(image));
            }
        }
    }
}
