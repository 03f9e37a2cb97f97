/*
 * Parses a panel's login reply, a NUL-separated list of fields, into read-only properties. Fields
 * are read by position: status text, model and version, an application model and version when the
 * first model is a boot code, "#"-prefixed serial, a UNIX timestamp, a VM1000 address and a second
 * UNIX timestamp. Missing trailing fields leave defaults: empty strings, version 0.0 and zero
 * timestamps.
 */
using System;
using System.Collections.Generic;

namespace ValvaVan
{
    public sealed class LoginResult {
        private const string LoginSuccessResponse = "Login Successful";
        private const string LoginFailResponse = "Login Failed";
        private const string UnixParameter = "UNIX";
        private const string Vm1000Parameter = "VM1000";

        private const string R32BootNumber = "5670047";
        private const string Rx62PanelBootNumber = "5670070";
        private const string Rx63BootNumber = "5670071";
        private const string Rx62InspvBootNumber = "5670076";

        public string ResultString { get; } = string.Empty;
        public bool IsSuccess { get; }

        public bool InBoot { get; }
        public string BootModelString { get; } = string.Empty;
        public Version BootVersion { get; } = new Version();
        public string BootVersionString {
            get { return string.Format("{0}.{1}", BootVersion.Major, BootVersion.Minor); }
        }
        /// <summary>
        /// Minor is taken as tenths: version 3.2 gives 3 + 2/10.0 = 3.2.
        /// </summary>
        public double BootVersionDouble {
            get { return BootVersion.Major + (BootVersion.Minor / 10.0); }
        }
        public bool OldPanel { get; }

        public string ModelString { get; } = string.Empty;
        public Version Version { get; } = new Version();
        public string VersionString {
            get { return string.Format("{0}.{1}", Version.Major, Version.Minor); }
        }
        public double VersionDouble {
            get { return Version.Major + (Version.Minor / 10.0); }
        }
        public bool NoApp { get; }

        public string SerialNumber { get; } = string.Empty;
        public uint DatabaseTimeStampUInt { get; }
        public DateTime DatabaseTimeStamp { get; }
        public string Vm1000IPString { get; } = string.Empty;
        public uint Vm1000DatabaseTimeStampUInt { get; }
        public DateTime Vm1000DatabaseTimeStamp { get; }

        /// <summary>
        /// Splits on spaces, takes the first word as the model and drops the first character of the
        /// second word before reading "major.minor". Example: "ABC v1.5" gives ("ABC", 1.5). Parts
        /// that fail to parse become 0, and anything other than exactly two parts leaves 0.0.
        /// </summary>
        private static Tuple<string, Version> GetModelAndVersion(string modelVersion) {
            string model = string.Empty;
            Version version = new Version();
            string[] tokens = modelVersion.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length >= 1) model = tokens[0];
            if (tokens.Length >= 2) {
                string[] vers = tokens[1].Substring(1).Split(new[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
                if (vers.Length == 2) {
                    int major; int.TryParse(vers[0], out major);
                    int minor; int.TryParse(vers[1], out minor);
                    version = new Version(major, minor);
                }
            }
            return new Tuple<string, Version>(model, version);
        }

        /// <summary>
        /// " unix : 3600 " gives ("UNIX", "3600"); any text without exactly one colon gives empty
        /// key and value, so the callers' key checks fail.
        /// </summary>
        private static Tuple<string, string> GetKeyValue(string keyValue) {
            string key = string.Empty;
            string value = string.Empty;
            string[] keyValueArray = keyValue.Split(new char[]{ ':' }, StringSplitOptions.RemoveEmptyEntries);
            if ( keyValueArray.Length == 2) {
                key = keyValueArray[0].Trim().ToUpperInvariant();
                value = keyValueArray[1].Trim();
            }
            return new Tuple<string, string>(key, value);
        }

        private static DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Model codes that mark a panel running its boot program rather than its application.
        /// </summary>
        private static HashSet<string> _bootAppModels = new HashSet<string>() {
            R32BootNumber, Rx62PanelBootNumber, Rx63BootNumber, Rx62InspvBootNumber
        };

        public LoginResult(string result) {
            // Empty fields are removed, so two adjacent NULs drop a field and shift every later
            // field forward by one position.
            string[] tokens = result.Split(new char[]{ '\0' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
 
            if (tokens.Length > i) {
                ResultString = tokens[i++];
                IsSuccess = (ResultString == LoginSuccessResponse);
            }

            if (tokens.Length > i) {
                Tuple<string, Version> modelVersion = GetModelAndVersion(tokens[i++]);
                // In boot mode the next field, when present, is the application's model and
                // version; NoApp marks an application version of 0.0.
                InBoot = _bootAppModels.Contains(modelVersion.Item1);
                if (InBoot) {
                    BootModelString = modelVersion.Item1;
                    BootVersion = modelVersion.Item2;
                    if (tokens.Length > i) {
                        Tuple<string, Version> appModelVersion = GetModelAndVersion(tokens[i++]);
                        ModelString = appModelVersion.Item1;
                        Version = appModelVersion.Item2;
                        NoApp = (Version.Major == 0) && (Version.Minor == 0);
                    } else {
                        // OldPanel is set only when no application field follows and the boot code
                        // is R32BootNumber.
                        OldPanel = (BootModelString == R32BootNumber);
                    }
                } else {
                    ModelString = modelVersion.Item1;
                    Version = modelVersion.Item2;
                    NoApp = (Version.Major == 0) && (Version.Minor == 0);
                }
            }

            if (tokens.Length > i) {
                string serialNumber = tokens[i++];
                // The serial needs a leading '#' plus at least one more character; otherwise
                // SerialNumber stays empty while the field is still consumed.
                if ((serialNumber.Length > 1) && (serialNumber[0] == '#')) SerialNumber = serialNumber.Substring(1);
            }

            // Each field is consumed even when its key or value fails, keeping later fields at
            // fixed positions.
            if (tokens.Length > i) {
                Tuple<string, string> keyValue = GetKeyValue(tokens[i++]);
                uint unixTime;
                if ((keyValue.Item1 == UnixParameter) && uint.TryParse(keyValue.Item2, out unixTime)) {
                    DatabaseTimeStampUInt = unixTime;
                    // Seconds are added to the UTC epoch, so 3600 gives one hour past the epoch in
                    // UTC.
                    DatabaseTimeStamp = _unixEpoch.AddSeconds(DatabaseTimeStampUInt);
                }
            }

            if (tokens.Length > i) {
                Tuple<string, string> keyValue = GetKeyValue(tokens[i++]);
                if (keyValue.Item1 == Vm1000Parameter) {
                    Vm1000IPString = keyValue.Item2;
                }
            }

            // The VM1000 timestamp uses the same UNIX key as the panel's own timestamp and is
            // parsed the same way.
            if (tokens.Length > i) {
                Tuple<string, string> keyValue = GetKeyValue(tokens[i++]);
                uint unixTime;
                if ((keyValue.Item1 == UnixParameter) && uint.TryParse(keyValue.Item2, out unixTime)) {
                    Vm1000DatabaseTimeStampUInt = unixTime;
                    Vm1000DatabaseTimeStamp = _unixEpoch.AddSeconds(Vm1000DatabaseTimeStampUInt);
                }
            }
        }
    }
}
