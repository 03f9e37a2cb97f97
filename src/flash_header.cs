using System.Runtime.InteropServices;

namespace ValvaVan
{
    /// <summary>
    /// Header of a record in the panel's flash image; length counts the whole record, header
    /// included.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct flash_header
    {
        public enum EnumFlashDataTypes : ushort
        {
            FLASH_ETHERNET_RECORD_TYPE = 1
        }

        public EnumFlashDataTypes data_type;
        public ushort length;
    }

    /// <summary>
    /// The Ethernet record: its header, then the six bytes of the MAC address.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct flash_ethernet_id
    {
        public flash_header header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] mac_address;
    }
}
