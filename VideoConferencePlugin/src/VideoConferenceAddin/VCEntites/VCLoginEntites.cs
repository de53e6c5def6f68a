using VQCallbackHandler.Models;

namespace VideoConferenceAddin.VCEntites
{
    /// <summary>
    /// The logins.json record, the same one VQCallbackHandler writes.
    /// </summary>
    public class VCLoginEntites : LoginDetails
    {
    }
}
