// Stands in for Xamarin.Essentials' DeviceDisplay: the main display's size in pixels, given by the device stand-in.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width)
        {
            Width = width;
        }

        public double Width { get; }
    }
}
