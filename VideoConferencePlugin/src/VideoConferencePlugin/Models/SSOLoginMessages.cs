/*
 * User-facing text for the sign-in flow. LoggedInMsg and DefaultCospaceName end in a separator and
 * expect a value appended. The fields are static but not readonly, so any code can reassign them.
 */
namespace VideoConferencePlugin.Models
{
    class SSOLoginMessages
    {

        public static string LoggedInMsg = "You are logged in as : ";
        public static string DefaultCospaceName = "Default Space: ";
     
        public static string NetworkIssue = "We are not able to connect to your system." +
                                            "Please check your network connection" +
                                            ",if this error persists please contact your network administrator";

        public static string CredentialIsssue = "Sorry,We are unable to connect to the system using your credentials.";
        public static string Emptyurl = "IdentityAuthorityUri parameter in the installer property is not set in Video Conference Plugin,contact support";
    }
}
