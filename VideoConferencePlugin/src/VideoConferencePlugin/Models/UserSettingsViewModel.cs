namespace VideoConferencePlugin.Models
{
    /// <summary>
    /// Holds a single id from user settings; it stays null until it is assigned.
    /// </summary>
    public class UserSettingsViewModel
    {
        /// <summary>
        /// Used to get DefaultCospaceId From UserSettings
        /// </summary>
        public string DefaultUriReservationId { get; set; }
    }
}
