// Plain stand-in for the maker's camera type, a device, which no registry serves.
namespace Jallavia.HardwareSDK.Device.Devices.Cameras
{
    public interface ICamera
    {
    }
}
