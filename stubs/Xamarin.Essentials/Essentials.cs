// Stand-in for the phone's half of Xamarin.Essentials: the app compiles against the real package,
// whose netstandard build throws on every device call; this assembly of the same name is the one
// loaded at run time, as a phone's own is.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static void Track() { }
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(DisplayOrientation orientation) => Orientation = orientation;

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(DisplayOrientation.Portrait);
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri)
        {
            Console.WriteLine($"Opening {uri}");
            return Task.FromResult(true);
        }
    }
}
