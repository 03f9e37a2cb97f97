/*
 * Describes one panel firmware update: the file path, its version, the earliest compatible option
 * set version and the panel models it applies to, in a shape XmlSerializer can write. The versions
 * are nullable decimals that start as null. Each setter raises PropertyChanged with its own name
 * only on an actual change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;

namespace ValvaVan
{
    public class PanelFirmwareUpdate: INotifyPropertyChanged
    {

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
        #region PropertyStores

        private string _FilePath;
        private decimal? _Version;
        private decimal? _VersionEarliestCompatibleOptionSet;
        private List<string> _Models;

        #endregion PropertyStores

        /// <summary>
        /// Assigning null to versions that are already null raises no event, because the values
        /// match. Models starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public PanelFirmwareUpdate()
        {
            this.Version = null;
            this.VersionEarliestCompatibleOptionSet = null;
            this.Models = new List<string>();
        }

        #region GetterSetters
        public string FilePath
        {
            get
            {
                return this._FilePath;
            }
            set {
                if (_FilePath != value)
                {
                    this._FilePath = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public Nullable<decimal> Version {
            get {
                return this._Version;
            }
            set {
                // This is a lifted comparison on decimal?. Null against null counts as equal,
                // while null against 1.5 counts as different and raises an event.
                if (_Version != value)
                {
                    this._Version = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        public Nullable<decimal> VersionEarliestCompatibleOptionSet
        {
            get
            {
                return this._VersionEarliestCompatibleOptionSet;
            }
            set
            {
                if (_VersionEarliestCompatibleOptionSet != value)
                {
                    this._VersionEarliestCompatibleOptionSet = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }

        /// <summary>
        /// XmlSerializer writes this list as a Models element with one Model child per string. For
        /// example, two entries give two Model elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(string), ElementName="Model")]
        public List<string> Models
        {
            get
            {
                return this._Models;
            }
            set
            {
                // Only swapping in a different list instance raises PropertyChanged. Adding or
                // removing items on the current list notifies no one.
                if (_Models != value)
                {
                    this._Models = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Substring(4));
                }
            }
        }
        #endregion GetterSetters
        #endregion NotifyPropertyChangedImplementation
    }
}
