/*
 * Gives tests unique temporary folders, a loopback port that was free when asked for, the output
 * folder, and reflection access to private static entry points.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
namespace Tests
{
    internal static class TestSupport
    {
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public static string NewTempFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "zalrenix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port, and the listener is stopped so the
            // caller can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Calls a private static method of a type, as the program itself would.
        /// </summary>
        public static object CallPrivate(Type type, string name, params object[] args)
        {
            var method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception so callers see the program's own exception type
                // instead of the reflection wrapper.
                throw e.InnerException;
            }
        }
    }
}
