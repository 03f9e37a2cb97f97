/*
 * Holds one panel's model, version, software part number and status flags, and raises
 * PropertyChanged so bound views update. It is filled in one of two ways: ParseFromVersionString
 * reads a firmware header name, and ParseFromString reads a login reply through LoginResult.
 * ModelWBootStatus has no field of its own, so the Model, InBoot and NoApp setters raise its
 * change as well. Setters fire only when the value actually changes.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;


namespace ValvaVan
{
   public class PanelVersionInfo: INotifyPropertyChanged 
   {
       /// <summary>
       /// The attribute targets the event's hidden backing field, which keeps subscribers out of
       /// binary serialization.
       /// </summary>
       [field:NonSerialized]
       public event PropertyChangedEventHandler PropertyChanged;
       /// <summary>
       /// When there are no subscribers this does nothing.
       /// </summary>
       private void NotifyPropertyChanged(String  info)
       {
           if (null != PropertyChanged)
           {
               PropertyChanged(this, new PropertyChangedEventArgs(info));
           }
       }
       private String _Model;
        public String  Model
        {
            get { return _Model; }
            set { if (_Model != value) 
            { _Model = value; NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
                NotifyPropertyChanged("ModelWBootStatus");
            } }
        }
        public String  ModelWBootStatus
        {
            // Appends status tags, e.g. "PFC6030 [In Boot] [No App]"; Model, InBoot and NoApp raise
            // the change for this property.
            get 
            {
                String ret = _Model;
                if (InBoot)
                {
                    ret = ret + " [In Boot]";
                }
                if (NoApp)
                {
                    ret = ret + " [No App]";
                }
                return ret; 
            
            }
        }
        /// <summary>
        /// The value stays null until one of the parse methods sets it.
        /// </summary>
        private decimal? _Version;
        public decimal?   Version
        {
            get { return _Version; }
            set 
            {
                if (_Version != value)
                {
                    _Version = value;
                    NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
                   
                }
            }
        }
        public String VersionAsString
        {
            // A null Version gives an empty string; otherwise the current culture formats the
            // number, so 1.2 can appear as "1,2".
            get { return Version.ToString(); }
        }
        private String _SoftwarePartNumber;
        public String   SoftwarePartNumber
        {
            get { return _SoftwarePartNumber; }
            set { if (_SoftwarePartNumber != value) { _SoftwarePartNumber = value; NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4)); } }
        }
        private bool _InBoot = false;
        public bool InBoot
        {
            get { return _InBoot; }
            set { if (_InBoot != value) { _InBoot = value; NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4)); NotifyPropertyChanged("ModelWBootStatus");} }
        }
       private bool _OldPanel = false;
        public bool OldPanel
        {
            get { return _OldPanel; }
            set { if (_OldPanel != value) { _OldPanel = value; NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4)); } }
        }

        public bool _NoApp = false;
        public bool NoApp
        {
            get { return _NoApp; }
            set { if (_NoApp != value) { _NoApp = value; NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4)); NotifyPropertyChanged("ModelWBootStatus"); } }
        }

        public void ParseFromVersionString(String s)
        {
            try
            {
                // Everything before the last 'V' is dropped. With no 'V', LastIndexOf returns -1
                // and Substring throws, which ends in the catch below. For example, "X V1.05\0"
                // becomes "V1.05\0", then "1.05", then 1.05.
                s = s.Substring(s.LastIndexOf('V'));
                // trim things like this V.0.8..\0\0   &   V.0.E..\0\0
                s = s.Replace("\0", "");
                // Removes the leading V left by the Substring above.
                s = s.Replace("V", "");
                s = s.Replace(" ", "");
                // The panel always sends a '.' as the decimal separator, whatever the locale.
                Version = decimal.Parse(s, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Any failure, null input included, comes out as this one message.
                throw new Exception("Unable to parse version info from panel");
            }
        }

        public void ParseFromString(String s)
        {
            try
            {
                // The status flags and the model and version strings used below all come from this
                // parsed reply.
                var loginResult = new LoginResult(s);
                InBoot = loginResult.InBoot;
                OldPanel = loginResult.OldPanel;
                NoApp = loginResult.NoApp;
                // With no application model string, the boot model and boot version are used
                // instead.
                if (String.IsNullOrEmpty(loginResult.ModelString))
                {
                    Model = loginResult.BootModelString;
                    // The minor part is padded to two digits, so major 2 and minor 5 give "2.05",
                    // which is 2.05; minor 12 gives 2.12.
                    Version = Decimal.Parse(String.Format("{0}.{1:00}", loginResult.BootVersion.Major, loginResult.BootVersion.Minor), CultureInfo.InvariantCulture);
                }
                else
                {
                    Model = loginResult.ModelString;
                    Version = Decimal.Parse(String.Format("{0}.{1:00}", loginResult.Version.Major, loginResult.Version.Minor), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                throw new Exception("Unable to parse version info from panel");
            }
        }
    }
}
