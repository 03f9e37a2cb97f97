/*
 * Pairs a firmware update job with a status object and a new version string, as bindable
 * properties for a log display. Each setter raises PropertyChanged, with the name taken from the
 * setter via reflection, only when the assigned value differs from the stored one.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ValvaVan
{

    public class LogEntry : INotifyPropertyChanged
    {

        #region NotifyPropertyChangedImplementation
        /// <summary>
        /// Excludes the event's backing field from serialization, so handlers are not carried along
        /// with the entry.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region PropertyStores
        private FirmwareUpdateJob _UpdateJob;
        private VMJobStatus _JobStatus;
        private string _NewVersion;
        #endregion PropertyStores

        #region GetterSetters
        public FirmwareUpdateJob UpdateJob
        {
            get { return _UpdateJob; }
            set
            {
                if (_UpdateJob != value)
                {
                    _UpdateJob = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        /// <summary>
        /// Only replacing the whole status object raises an event here. Changes to the status's own
        /// properties are announced by that object, not by this entry.
        /// </summary>
        public VMJobStatus JobStatus
        {
            get { return _JobStatus; }
            set
            {
                if (_JobStatus != value)
                {
                    _JobStatus = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string NewVersion
        {
            get { return _NewVersion; }
            set
            {
                // For strings, != compares contents, so assigning an equal string raises nothing.
                if (_NewVersion != value)
                {
                    _NewVersion = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }
        #endregion GetterSetters
        #endregion NotifyPropertyChangedImplementation
    }
}
