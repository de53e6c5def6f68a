/*
 * Runs the external callback handler against the identity authority and inspects what it leaves in
 * the logins file: an encrypted LoginResult together with the user name and redirect address,
 * merged over keys already saved. The cases are a normal sign-in, a profile without an email, a
 * signed-in user with no profile, and an authority that cannot be reached.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace VideoConference.Tests
{
    public class CallbackHandlerTests : AddinTest
    {
        [Fact]
        public void SignInMergesTheEncryptedResultIntoLogins()
        {
            SaveLogins(new JObject { ["URL"] = "cm.example", ["Revision"] = "3", ["CoSpaceId"] = "cs-100", ["Password"] = "old" });

            RunHandler("http://localhost:" + ServerSettings["IdentityAuthorityPort"]);

            JObject logins = Logins;
            JObject result = Decrypt((string)logins["LoginResult"]);
            Assert.False(string.IsNullOrEmpty((string)result["AccessToken"]));
            Assert.False(string.IsNullOrEmpty((string)result["RefreshToken"]));
            // Success is marked by an empty Error string, not a missing key.
            Assert.Equal("", (string)result["Error"]);
            Assert.Equal("Alex Example", (string)logins["UserName"]);
            Assert.Equal("http://localhost:65010/callback/", (string)logins["RedirectUri"]);
            Assert.Equal("cm.example", (string)logins["URL"]);
            Assert.Equal("3", (string)logins["Revision"]);
            Assert.Equal("cs-100", (string)logins["CoSpaceId"]);
            // The saved password is the only existing key the sign-in removes; URL, Revision and
            // CoSpaceId survive the merge.
            Assert.Null((string)logins["Password"]);
        }

        [Fact]
        public void ProfileWithoutEmailOrWithoutAccountStillAnswersTheAddin()
        {
            // The name comes from its claims, whichever claims come before it.
            ChangeServer(s => ((JObject)s["Users"][0]).Remove("Email"));
            RunHandler("http://localhost:" + ServerSettings["IdentityAuthorityPort"]);
            Assert.Equal("Alex Example", (string)Logins["UserName"]);

            // The authority signs in a user it has no profile for: the error is stored.
            ChangeServer(s => s["SignInUser"] = "nobody");
            // The sign-in itself works but the userinfo lookup fails, so the stored result carries
            // that error and no access token.
            RunHandler("http://localhost:" + ServerSettings["IdentityAuthorityPort"]);
            JObject result = Decrypt((string)Logins["LoginResult"]);
            Assert.StartsWith("Error contacting userinfo endpoint", (string)result["Error"]);
            Assert.Null((string)result["AccessToken"]);
        }

        [Fact]
        public void UnreachableAuthorityStoresAConnectionIssue()
        {
            // Nothing answers at this address, so the handler stores the fixed Connection Issue
            // error in place of tokens.
            RunHandler("http://localhost:9");

            Assert.Equal("Connection Issue", (string)Decrypt((string)Logins["LoginResult"])["Error"]);
        }
    }
}
