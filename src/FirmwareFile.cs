/*
 * Holds a firmware file's path, date, time and panel version details as bindable properties. Each
 * setter stores a new value only when it differs from the current one, then raises PropertyChanged
 * with the property's name, so bound views refresh without redundant notifications.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ValvaVan
{

    public class FirmwareFile : INotifyPropertyChanged
    {

        #region NotifyPropertyChangedImplementation
        /// <summary>
        /// The attribute targets the event's hidden backing field, so the subscribers are left out
        /// by serializers that honour NonSerialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. With no subscribers
        /// the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region PropertyStores
        private string _FilePath;
        private PanelVersionInfo _PanelVersionInfo;
        public string _Date;
        private string _Time;
        #endregion PropertyStores
        
        /// <summary>
        /// Starts with a new PanelVersionInfo instead of leaving the property unset.
        /// </summary>
        public FirmwareFile()
        {
            PanelVersionInfo = new PanelVersionInfo();
        }

        #region GetterSetters
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                if (_FilePath != value)
                {
                    _FilePath = value;
                    // The setter's method name is "set_FilePath". Dropping its first four
                    // characters gives "FilePath", the name that bindings listen for.
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public PanelVersionInfo PanelVersionInfo
        {
            get { return _PanelVersionInfo; }
            set
            {
                if (_PanelVersionInfo != value)
                {
                    _PanelVersionInfo = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string Date
        {
            get { return _Date; }
            set
            {
                if (_Date != value)
                {
                    _Date = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public string Time
        {
            get { return _Time; }
            set
            {
                if (_Time != value)
                {
                    _Time = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }
        #endregion GetterSetters
        #endregion NotifyPropertyChangedImplementation
    }
}
