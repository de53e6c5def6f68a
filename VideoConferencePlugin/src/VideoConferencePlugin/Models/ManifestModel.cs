/*
 * Holds an upgrade manifest: raw authentication and upgrade mode strings, plus the version, hash
 * and file location strings. The two enum properties parse the raw strings again on every read.
 * Each falls back to a default instead of throwing when the text is not recognised.
 */
using System;
using VideoConferenceAddin.BusinessLogic;

namespace VideoConferencePlugin.Models
{
    public class ManifestModel
    {
        
        public string AuthenticationMode;
       
        public string UpgradeMode;
       

        public Authenticationtype AuthModeEnum
        {
            get
            {
                // An unrecognised or null string is logged and yields Auto.
                return GetManifestAuthMode(this.AuthenticationMode);
            }
        }

        public Upgradetype UpgradModeEnum
        {
            get
            {
                return GetManifestUpgradeMode(this.UpgradeMode);
            }
        }



        /// <summary>
        /// Return the Value matched with the enum
        /// </summary>
        /// <param name="manifestAuthMode"></param>
        /// <returns></returns>
        private Authenticationtype GetManifestAuthMode(string manifestAuthMode)
        {
            try
            {
                // Matching is exact and case-sensitive and includes the prefix, so a bare
                // "IdentityServer" falls to the default and then to Auto.
                switch (manifestAuthMode)
                {
                    case "AuthenticationMode.IdentityServer":
                        {
                            return Authenticationtype.IdentityServer;
                        }
                    case "AuthenticationMode.Legacy":
                        {
                            return Authenticationtype.Legacy;
                        }
                    case "AuthenticationMode.Auto":
                        {
                            return Authenticationtype.Auto;
                        }
                    default:
                        // The throw only routes control to the catch's fallback. The bad value is
                        // passed as the parameter name.
                        throw new ArgumentOutOfRangeException(manifestAuthMode);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetManifestAuthMode : in AuthenticationType " + ex.Message);
                return Authenticationtype.Auto;
            }
        }
        /// <summary>
        /// Return the Value matched with the enum
        /// </summary>
        /// <param name="manifestUpgradeMode"></param>
        /// <returns></returns>
        private Upgradetype GetManifestUpgradeMode(string manifestUpgradeMode)
        {
            try
            {
                // Per-machine installs are always Disabled, whatever the manifest says. The check
                // comes before the string is parsed, so even an invalid string gives Disabled here
                // without logging.
                if (Globals.SystemConfigObj.IsPerMachine)
                {
                    return Upgradetype.Disabled;
                }
                else
                {
                    switch (manifestUpgradeMode)
                    {
                        case "UpgradeMode.Mandatory":
                            {
                                return Upgradetype.Mandatory;
                            }
                        case "UpgradeMode.Optional":
                            {
                                return Upgradetype.Optional;
                            }
                        case "UpgradeMode.Disabled":
                            {
                                return Upgradetype.Disabled;
                            }
                        default:
                            // A null or unknown mode, or a null SystemConfigObj, ends in the catch
                            // and yields Disabled.
                            throw new ArgumentOutOfRangeException(manifestUpgradeMode);
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetManifestUpgradeMode : in UpgradeType " + ex.Message);
                return Upgradetype.Disabled;
            }
        }

        public string Version { get; set; }
        public string Hash { get; set; }
        public string FileLocation { get; set; }
    }

}
