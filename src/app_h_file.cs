using System.Runtime.InteropServices;

namespace ValvaVan
{
    /// <summary>
    /// Header at the start of a .lzs firmware file, read with PanelFlashReader.ReadStruct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct app_h_file
    {
        public app_compressed_header compressed_header;
    }

    /// <summary>
    /// NUL-padded ANSI text fields: app_name holds "MODEL Vx.yy", date and time the build's
    /// __DATE__ and __TIME__.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct app_compressed_header
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string app_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string date;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string time;
    }
}
