using System;
using System.Configuration;
using System.IO;

namespace CleanupFileUploadsNetFx
{
    /// <summary>
    /// Rebuilds a connection string from configuration text, decrypting the parts marked as
    /// protected.
    /// </summary>
    public class ClandestineConfigItem
    {
        // ******* ClandestineConfigItem.DecryptConnectionString *******
        public static string DecryptConnectionString(string reqitem
                                                   , string section, string webconfig)
        {
            string strDecripted = "";

            using (var generator = new ConfigurationGenerator(webconfig))
            {
                var configuration = generator.Generate();

                var encryptType = configuration.AppSettings.Settings["ConnectionStrings" + reqitem].Value;
                // "encrypted" decrypts only password parts; "encrypted2" also decrypts user ID
                // parts. Any other value returns "Conn" unchanged.
                if (encryptType == "encrypted" || encryptType == "encrypted2")
	            {
                    var conn = configuration.AppSettings.Settings["Conn"].Value;
                    // Keys are matched by prefix ignoring case, so "Password=abc" matches but
                    // "password" with no value does not.
                    var connParts = conn.Split(';');
                    foreach (var part in connParts)
                    {
                        if ((part.Length > 8 && String.Compare(part.Substring(0, 8), "password", true) == 0) ||
                            (part.Length > 3 && String.Compare(part.Substring(0, 3), "pwd", true) == 0) ||
                            (encryptType == "encrypted2" && 
                             (part.Length > 7 && String.Compare(part.Substring(0, 7), "user id", true) == 0 ||
                              part.Length > 3 && String.Compare(part.Substring(0, 3), "UID", true) == 0)
                            )
                           )
                        {
                            int pos = part.IndexOf('=');
                            // A matching part with no '=' is dropped from the result.
                            if (pos > -1)
                            {
                                strDecripted += part.Substring(0, pos + 1);
                                // Each rebuilt part ends with ';', so "Data Source=x;Pwd=Q" gives
                                // "Data Source=x;Pwd=<plain>;".
                                strDecripted += DataProtection.Decrypt(part.Substring(pos + 1)) + ";";
                            }
                        }
                        else
                        {
                            strDecripted += part + ";";
                        }
                    }
                }
                else
                {
		            strDecripted = configuration.AppSettings.Settings["Conn"].Value;
                }
            }
            return strDecripted;
        }

        /// <summary>
        /// Configuration can only be opened from a file, so the text is written to a temp file that
        /// Dispose deletes.
        /// </summary>
        sealed class ConfigurationGenerator : IDisposable
        {
            string _tempFileName;
            public ConfigurationGenerator(string configurationData)
            {
                if (string.IsNullOrEmpty(configurationData))
                {
                    throw new ArgumentNullException("configurationData");
                }
                _tempFileName = Path.GetTempFileName();
                File.WriteAllText(_tempFileName, configurationData);
            }
            public Configuration Generate()
            {
                return ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap { ExeConfigFilename = _tempFileName },
                    ConfigurationUserLevel.None);
            }
            public void Dispose()
            {
                // Clearing the field first makes a second Dispose call a no-op.
                if (_tempFileName != null)
                {
                    string tempFileName = _tempFileName;
                    _tempFileName = null;
                    File.Delete(tempFileName);
                }
            }
        }
    }        
}
