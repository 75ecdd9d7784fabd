// Stand-in for the host's Config: user settings in one text file in the user's application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Rendazo.MeinGeld.Services.Configurations
{
    public static class Config
    {
        public enum Scope
        {
            User
        }

        private static readonly string UserFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MeinGeld", "user.config");
        private static Dictionary<string, string> _userValues;

        private static Dictionary<string, string> UserValues
        {
            get
            {
                if (_userValues == null)
                {
                    _userValues = new Dictionary<string, string>();
                    if (File.Exists(UserFile))
                    {
                        foreach (string line in File.ReadAllLines(UserFile))
                        {
                            int separator = line.IndexOf('=');
                            if (separator > 0)
                                _userValues[line.Substring(0, separator)] = line.Substring(separator + 1);
                        }
                    }
                }
                return _userValues;
            }
        }

        public static bool GetBoolProperty(string section, string key, bool defaultValue)
        {
            return UserValues.TryGetValue(section + "/" + key, out string value) ? bool.Parse(value) : defaultValue;
        }

        public static double GetDoubleProperty(string section, string key, double defaultValue)
        {
            return UserValues.TryGetValue(section + "/" + key, out string value) ? double.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetProperty(Scope scope, string section, string key, object value)
        {
            UserValues[section + "/" + key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(UserFile));
            File.WriteAllLines(UserFile, UserValues.Select(entry => entry.Key + "=" + entry.Value));
        }
    }
}
