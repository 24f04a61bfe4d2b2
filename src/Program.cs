/*
 * Runs in one of three modes chosen by command-line flags. A flag starting with /s or /S starts a
 * simulated camera server, and /t or /T runs a timing comparison of thread-safe collections. With
 * neither flag, the program times an absorbance module over random matrices. The server mode takes
 * its data paths from GetPath and can switch to loopback with /l or /L. The collection test shares
 * static fields between a fill pass and a drain pass, so each pair of Run calls must keep that
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using NLog;
using Jallavia.Breeze.Api.RealTime.Module;
using Jallavia.Breeze.Api.Util.Matrix;
using Jallavia.Breeze.Runtime.ClientCamera.ServerCamera;
using Jallavia.Breeze.Runtime.SimulatedCamera;
using Jallavia.HardwareSDK.Device;
using Jallavia.HardwareSDK.Device.Devices.Cameras;
using Jallavia.HardwareSDK.Device.Util;

namespace BreezeMeasurement
{
    class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        [STAThread]
        static void Main(string[] args)
        {
            // The match is by prefix, so any argument beginning with /s (for example /server)
            // selects server mode, and server mode wins if /t is also given.
            if (args.ToList().FirstOrDefault(a=>a.StartsWith("/s") || a.StartsWith("/S")) != null)
            {
                RunServer(args);
                return;
            }
            if (args.ToList().FirstOrDefault(a=>a.StartsWith("/t") || a.StartsWith("/T")) != null)
            {
                TestProgram.Run();
                return;
            }
            // A fixed seed of 0 makes the input data identical on every run, so timings from
            // different runs compare like for like.
            Random r = new Random(0);
            FloatMatrix[] mat = new FloatMatrix[2000];

            for (int m = 0; m < mat.Length; m++)
            {
                // The 2000 matrices are built and filled before the stopwatch starts, so only the
                // Apply calls are timed.
                var matrix = mat[m] = new FloatMatrix(256, 1024);

                for (int e = 0; e < matrix.Data.Length; e++)
                {
                    // Next(1, 9) excludes its upper bound, so every element is an integer from 1
                    // to 8.
                    matrix.Data[e] = r.Next(1, 9);
                }
            }

            var module = new AbsorbanceRtModule();

            var sw = new Stopwatch();
            sw.Start();
            for (int i = 0; i < mat.Length; i++)
            {
                // The same module instance processes all 2000 matrices in order, and the printed
                // time is their total.
                module.Apply(mat[i], 0);
            }

            sw.Stop();

            Console.WriteLine($"Time: {sw.ElapsedMilliseconds}");
        }

        private static void RunServer(string[] args)
        {
            // Without an /l or /L argument, the server keeps the fixed client and server addresses
            // below.
            var isLocalTest = false;

            if (args != null)
            {
                if (args.ToList().FirstOrDefault(a=>a.StartsWith("/l") || a.StartsWith("/L")) != null)
                {
                    isLocalTest = true;
                }

            }
            Logger.Info("Starting generic camera server");
            string measPath = GetPath();

            string clientIP = "192.168.1.41";
            string serverIP = "192.168.1.39";

            if (isLocalTest)
            {
                // For local testing, client and server both use the loopback address, so both ends
                // can run on one machine.
                serverIP = clientIP = "127.0.0.1";
            }

            var ser = new Dictionary<string, string>();
            ser.Add("UseServerCameraForTest", "true");
            ser.Add("CameraType", "FX50");
            // Each file path is built by plain string concatenation, so it depends on GetPath
            // returning a directory that ends in a slash.
            ser.Add("RawDataFilePath", measPath + "/measurement.raw");
            ser.Add("DarkReferenceFilePath", measPath + "darkref_measurement.raw");
            ser.Add("WhiteReferenceFilePath", measPath + "whiteref_measurement.raw");

            using (ServerCameraRpc20 camServerProxy = new ServerCameraRpc20(new CommandArgs(ser), new SimulatorCamera(true), "[1,2,4,8]", "[1,2,4,8]", clientIP, serverIP))
            {

                ((SimulatorCamera)camServerProxy.Camera).RateKeeper.UpdateSettings(true, true, true);
                // The long sleep keeps the process and the camera server alive, and the using
                // block disposes the proxy only after the sleep returns.
                ThreadUtil.Sleep(1000000000);
            }
        }

        /// <summary>
        /// Returns the first IPv4 address that DNS lists for the local host name and skips IPv6
        /// entries, and throws if there is none.
        /// </summary>
        public static IPAddress GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip;
                }
            }

            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        private static string GetPath()
        {
            // Each platform check returns a fixed directory with a trailing slash, and any
            // platform other than Linux or macOS gets the drive-letter path.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return "/home/user/jallavia/Selraviost5/TestData/";
            }
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return "/Users/user/Jallavia/workspace/Selraviost5/TestData/";
            }
            return "F:/Data/Customer/Selraviost5/TestData/";
        }

        private class TestProgram
        {
            static List<int> list = new List<int>();
            static ConcurrentBag<int> bag = new ConcurrentBag<int>();
            static ConcurrentStack<int> stack = new ConcurrentStack<int>();
            static ConcurrentQueue<int> queue = new ConcurrentQueue<int>();
            static BlockingCollection<int> bc = new BlockingCollection<int>();

            public static void Run()
            {
                // Each collection is recreated before its add pass, then set to null and followed
                // by GC.Collect, so the memory from one test is reclaimed before the next test is
                // timed.
                list = new List<int>();
                // The take pass must follow the add pass, because it reads or removes the
                // 10,000,000 items that the add pass inserted.
                Run(AddList);
                Run(TakeList);
                list = null;
                GC.Collect();
                
                bag = new ConcurrentBag<int>();
                Run(AddBag);
                Run(TakeBag);
                bag = null;
                GC.Collect();

                stack = new ConcurrentStack<int>();
                Run(AddStack);
                Run(TakeStack);
                stack = null;
                GC.Collect();

                queue = new ConcurrentQueue<int>();
                Run(AddQueue);
                Run(TakeQueue);
                queue = null;
                GC.Collect();

                bc = new BlockingCollection<int>();
                Run(AddBc);
                Run(TakeBc);
                bc = null;
                GC.Collect();
                // Waits for Enter so the printed timings stay visible.
                Console.ReadLine();
            }

            private static void TakeList(int obj)
            {
                // List<T> is not thread-safe, so both the add and read passes lock it, while the
                // other collections handle concurrency themselves.
                lock (list)
                {
                    if (list.Count == 0)
                    {
                        return;
                    }
                    // This pass only reads by index and removes nothing, so the list keeps all its
                    // items and no index goes out of range.
                    var _ = list[obj];
                }
            }

            private static void TakeStack(int obj)
            {
                stack.TryPop(out var _);
            }

            private static void TakeQueue(int obj)
            {
                queue.TryDequeue(out var _);
            }

            private static void TakeBag(int obj)
            {
                bag.TryTake(out var _);
            }

            private static void TakeBc(int obj)
            {
                bc.TryTake(out var _);
            }

            private static void AddList(int obj)
            {
                lock (list)
                {
                    list.Add(obj);
                }
            }

            private static void AddStack(int obj)
            {
                stack.Push(obj);
            }

            private static void AddQueue(int obj)
            {
                queue.Enqueue(obj);
            }

            private static void AddBag(int obj)
            {
                bag.Add(obj);
            }

            private static void AddBc(int obj)
            {
                bc.Add(obj);
            }

            private static void Run(Action<int> action)
            {
                var sw = Stopwatch.StartNew();
                // The body runs 10,000,000 times with at most 8 concurrent workers, each call
                // receiving its loop index as the value.
                Parallel.For(0, 10000000, new ParallelOptions { MaxDegreeOfParallelism = 8 }, action);
                sw.Stop();
                // The delegate's method name labels each result, for example "AddQueue takes"
                // followed by the elapsed time.
                Console.WriteLine(action.Method.Name + " takes " + sw.Elapsed);
            }
        }
    }
}
