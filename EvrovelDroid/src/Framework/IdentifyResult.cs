namespace Evrovel.Framework
{
    /// <summary>
    /// The outcome of a sign-in or account call; FailureMessage says why it did not succeed.
    /// </summary>
    public class IdentifyResult
    {
        public bool Success { get; set; }
        public string UniqueID { get; set; }
        public string Email { get; set; }
        public bool IsNewUser { get; set; }
        public string DisplayName { get; set; }
        public string PhotoUrl { get; set; }
        public string FailureMessage { get; set; }
    }
}
