/*
 * Holds one status string per update stage (connecting, current version, erasing options, erasing
 * and sending update) as bindable properties. Each setter raises PropertyChanged, named from its
 * setter method, only on a real change. ClearAll resets all five stages to empty strings.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ValvaVan
{
    /// <summary>
    /// Marked serializable, with the event's backing field excluded below. Serializing a status
    /// therefore keeps the five strings but not its subscribers.
    /// </summary>
    [Serializable]
    public class VMJobStatus : INotifyPropertyChanged
    {
        private string _Connecting;
        private string _CurrentVersion;
        private string _ErasingOptions;
        private string _Erasing;
        private string _SendingUpdate;

        #region NotifyPropertyChangedImplementation
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public string Connecting
        {
            get { return _Connecting; }
            set
            {
                if (_Connecting != value)
                {
                    _Connecting = value;
                    // Substring(4) strips the "set_" prefix, so "set_Connecting" becomes
                    // "Connecting".
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string CurrentVersion
        {
            get { return _CurrentVersion; }
            set
            {
                if (_CurrentVersion != value)
                {
                    _CurrentVersion = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string ErasingOptions
        {
            get { return _ErasingOptions; }
            set
            {
                if (_ErasingOptions != value)
                {
                    _ErasingOptions = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string Erasing
        {
            get { return _Erasing; }
            set
            {
                if (_Erasing != value)
                {
                    _Erasing = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string SendingUpdate
        {
            get { return _SendingUpdate; }
            set
            {
                if (_SendingUpdate != value)
                {
                    _SendingUpdate = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }
        #endregion NotifyPropertyChangedImplementation

        /// <summary>
        /// Each assignment goes through its setter, so an event fires only for stages that are not
        /// already empty. A null stage becomes "" and does raise one. Events arrive in the order
        /// Connecting, CurrentVersion, Erasing, SendingUpdate, ErasingOptions.
        /// </summary>
        public void ClearAll()
        {
            Connecting = "";
            CurrentVersion = "";
            Erasing = "";
            SendingUpdate = "";
            ErasingOptions = "";
        }
    }
}
