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
            Assert.Equal("", (string)result["Error"]);
            Assert.Equal("Alex Example", (string)logins["UserName"]);
            Assert.Equal("http://localhost:65010/callback/", (string)logins["RedirectUri"]);
            Assert.Equal("cm.example", (string)logins["URL"]);
            Assert.Equal("3", (string)logins["Revision"]);
            Assert.Equal("cs-100", (string)logins["CoSpaceId"]);
            Assert.Null((string)logins["Password"]);
        }

        [Fact]
        public void UnreachableAuthorityStoresAConnectionIssue()
        {
            RunHandler("http://localhost:9");

            Assert.Equal("Connection Issue", (string)Decrypt((string)Logins["LoginResult"])["Error"]);
        }
    }
}
