/*
 * Plain holder for a co-space's customer, owner and name strings.
 */
namespace VideoConferencePlugin.Models
{
    class CoSpaceData
    {
        public string customer { get; set; }
        public string owner { get; set; }
        public string name { get; set; }
    }
}
