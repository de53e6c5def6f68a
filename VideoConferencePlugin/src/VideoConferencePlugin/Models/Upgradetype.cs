/*
 * Option sets for how the user logs in and how plugin upgrades are offered.
 */
namespace VideoConferencePlugin.Models
{
    public enum Authenticationtype
    {
        IdentityServer,
        Legacy,
        Auto
    };

    public enum Upgradetype
    {
        Mandatory,
        Optional,
        Disabled
    };
}
