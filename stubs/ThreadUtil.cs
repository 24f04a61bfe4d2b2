// Small replacement for the maker's thread helpers, which no registry serves.
using System.Threading;

namespace Jallavia.HardwareSDK.Device.Util
{
    public static class ThreadUtil
    {
        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
