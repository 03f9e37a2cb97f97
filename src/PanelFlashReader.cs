/*
 * Reads marshaled structures out of a panel flash image in memory, walking its header-prefixed
 * records to find the Ethernet ID record.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ValvaVan
{
    public static class PanelFlashReader
    {
        public static object ReadStruct(MemoryStream stream, Type t) {
            // Reads exactly the struct's marshaled size, then pins the buffer so PtrToStructure
            // can copy from a fixed address.
            byte[] data = new byte[Marshal.SizeOf(t)];
            stream.Read(data, 0, Marshal.SizeOf(t));

            GCHandle hand = GCHandle.Alloc(data, GCHandleType.Pinned);
            object o = Marshal.PtrToStructure(hand.AddrOfPinnedObject(), t);
            hand.Free();
            return o;
        }

        public static flash_ethernet_id? Get_flash_ethernet_id(MemoryStream ms) {
            flash_ethernet_id? ethId = new flash_ethernet_id?();
            BinaryReader reader = new BinaryReader(ms);
            // Skips a leading four-byte value before the first record header.
            reader.ReadUInt32();
            while (ms.Position < ms.Length) {
                flash_header header = (flash_header)ReadStruct(ms, typeof(flash_header));
                if (header.data_type == flash_header.EnumFlashDataTypes.FLASH_ETHERNET_RECORD_TYPE) {
                    // Steps back over the header so the Ethernet struct is read from the start of
                    // its record, header included.
                    ms.Seek(-Marshal.SizeOf(typeof(flash_header)), SeekOrigin.Current);
                    ethId = (flash_ethernet_id)ReadStruct(ms, typeof(flash_ethernet_id));
                    break;
                } else {
                    // header.length counts the header as well, so subtracting its size moves to
                    // the next record. Returns null when no Ethernet record is found.
                    ms.Seek(header.length - Marshal.SizeOf(typeof(flash_header)), SeekOrigin.Current);
                }
            }

            return ethId;
        }


    }
}
