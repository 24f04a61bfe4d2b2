// Plain stand-in for the maker's camera server, a device's server, which no registry serves. It
// listens on the server address and logs what it serves, but answers and sends nothing.
using System;
using System.Net;
using System.Net.Sockets;
using NLog;
using Jallavia.HardwareSDK.Device;
using Jallavia.HardwareSDK.Device.Devices.Cameras;

namespace Jallavia.Breeze.Runtime.ClientCamera.ServerCamera
{
    public class ServerCameraRpc20 : IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly TcpListener listener;

        public ServerCameraRpc20(CommandArgs args, ICamera camera, string firstList, string secondList, string clientIP, string serverIP)
        {
            Camera = camera;
            // Port 0 lets the system pick a free port.
            listener = new TcpListener(IPAddress.Parse(serverIP), 0);
            listener.Start();
            Logger.Info($"Camera server for {args["CameraType"]} listening on {listener.LocalEndpoint}, client {clientIP}");
        }

        public ICamera Camera { get; }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
