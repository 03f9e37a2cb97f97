/*
 * Collects available updates, raising change notifications as items are added, removed or
 * replaced.
 */
using System.Collections.ObjectModel;

namespace ValvaVan
{
    public class VMAvailableUpdates : ObservableCollection<VMAvailableUpdate>
    {
        public VMAvailableUpdates()
        {
        }
    }
}
