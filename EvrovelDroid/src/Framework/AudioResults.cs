/*
 * Result codes for loading or recording audio, and the states a recording passes through.
 */
namespace Evrovel.Framework
{
    public enum AudioResults
    {
        UnknownError,
        PermissionDenied,
        Recording,
        ExtentLoaded,
    }

    public enum RecordingStatus
    {
        Initialized,
        Recording,
        Paused,
    }
}
