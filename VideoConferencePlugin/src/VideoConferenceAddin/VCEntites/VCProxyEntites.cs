namespace VideoConferenceAddin.VCEntites
{
    /// <summary>
    /// Shape of ProxyDetails.json.
    /// </summary>
    public class VCProxyEntites
    {
    }
}
