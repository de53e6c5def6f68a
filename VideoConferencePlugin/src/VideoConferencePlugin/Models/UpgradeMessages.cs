/*
 * User-facing text for the upgrade flow: prompts, the dialog title, and messages for cancelling,
 * download failures and a hash mismatch. The class cannot be instantiated, but its fields are not
 * readonly.
 */
namespace VideoConferencePlugin.Models
{
    static class UpgradeMessages
    {
      
        public static string NewVersionMessage = "Please upgrade to the latest version";
     
        public static string NewVersionMessageExtention = "Do you want to upgrade now ?";
      

        public static string UpgradeTitle = "Upgrade PELVENOR Plugin";

       
        public static string UpgradeCancelMessage = "You have chosen not to upgrade.";
      
        public static string ExitMessage = "The plug-in will now exit.";
      
        public static string HashError = "Installer file has been changed. Cannot do the upgrade. Please, contact support";

       
        public static string ManifestError = "Error Downloading the Manifest. Please contact your network administrator";
       
        public static string MsiDownloadError = "Error Downloading the updates. Please contact your network administrator";

    }
}
