/*
 * Declares a single-method contract that reports the Android version as an integer.
 */
namespace TALBEZO
{
    public interface IAndroidVersionDependencyService
    {
        int GetAndroidVersion();
    }
}
