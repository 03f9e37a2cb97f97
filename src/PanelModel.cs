/*
 * Pairs a panel model name with a file path in two settable properties.
 */
using System;

namespace ValvaVan
{
    class PanelModel
    {
        public String Model { set; get; }
        public String  FilePath { set; get; }
    }
}
