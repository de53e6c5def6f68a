/*
 * Helpers for self-upgrade: checking a downloaded file's MD5 against an expected hash, opening
 * that file, and deciding from version strings whether an upgrade is due. Each method logs and
 * swallows its own exceptions, so a failure shows up as false or as nothing happening.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using VideoConferenceAddin.BusinessLogic;

namespace VideoConferencePlugin.BusinessLogic
{
    class Utils
    {
        /// <summary>
        /// To Check MD5sum
        /// </summary>
        /// <param name="md5Hash"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public Boolean MD5CheckSum(string md5Hash, string source)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(source))
                    {
                        // The hash is formatted as lowercase hex without dashes: bytes AB 01 give
                        // "AB-01", then "ab01". The expected hash is lowercased too, so case does
                        // not matter. A missing file or a null md5Hash ends in the catch and
                        // returns false.
                        string generatedHash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
                        if (generatedHash.Equals(md5Hash.ToLowerInvariant()))
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in MD5CheckSum in Utils " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// To start the installation
        /// </summary>
        /// <param name="fileSource"></param>
        public void RunInstaller(string fileSource)
        {
            try
            {
                // Mono's shell execute never reaches the desktop's opener, so on Unix the file
                // goes to xdg-open directly, as one quoted argument with Unix separators.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start("xdg-open", "\"" + fileSource.Replace('\\', '/') + "\"");
                else
                    System.Diagnostics.Process.Start(fileSource);
            }

            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in RunInstaller in Utils " + ex.Message);
            }

        }

        public Boolean CheckforNewVersion()
        {
            try
            {
                // Version needs two to four dot-separated numbers. A malformed or null string
                // throws, returns false and offers no upgrade.
                Version currentVersion = new Version(Globals.CurrentAppVersion);
                Version manifestVersion = new Version(Globals.Manifest.Version);
                Debug.DebugMessage(3, "Current Version: " + currentVersion + " Manifest Version: " + manifestVersion);

                // Parts compare as numbers, so "1.2.3" against "1.10.0" gives 2 < 10 and returns
                // true. A missing part counts as lower, so "1.2" is older than "1.2.0". Equal or
                // newer returns false.
                int result = currentVersion.CompareTo(manifestVersion);
                if (result < 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in checkforNewVersion in Utils " + ex.Message);
                return false;
            }
        }

    }
}
