/*
 * Describes one available update: model, version, date and time strings, plus its firmware file.
 */
using System;

namespace ValvaVan
{
    public class VMAvailableUpdate
    {
        public string Model { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }

        public FirmwareFile FirmwareFile { get; set; }
    }
}
