// Plain stand-in for the maker's simulated camera, a device, which no registry serves. It makes no
// frames.
using Jallavia.HardwareSDK.Device.Devices.Cameras;

namespace Jallavia.Breeze.Runtime.SimulatedCamera
{
    public class SimulatorCamera : ICamera
    {
        public SimulatorCamera(bool enabled)
        {
        }

        public RateKeeper RateKeeper { get; } = new RateKeeper();
    }

    public class RateKeeper
    {
        // The stand-in keeps no rate, so the settings change nothing.
        public void UpdateSettings(bool first, bool second, bool third)
        {
        }
    }
}
