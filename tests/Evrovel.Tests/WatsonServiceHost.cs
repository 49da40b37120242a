/*
 * Starts one AnalysisServer on a free loopback port and publishes its base URL, plus that URL with
 * /identity/token appended, through two process-wide environment variables.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Evrovel.Stubs.WatsonService;

namespace Evrovel.Tests
{
    /// <summary>
    /// Starts the service stand-in once on a free port and points the engine's settings at it.
    /// </summary>
    public static class WatsonServiceHost
    {
        /// <summary>
        /// Lazy defers the start to the first PointEngineAtStandIn call, and later calls reuse the
        /// same server.
        /// </summary>
        private static readonly Lazy<AnalysisServer> Server = new Lazy<AnalysisServer>(() => AnalysisServer.Start(FreePort()));

        public static void PointEngineAtStandIn()
        {
            var url = Server.Value.BaseUrl;
            Environment.SetEnvironmentVariable("NATURAL_LANGUAGE_UNDERSTANDING_URL", url);
            Environment.SetEnvironmentVariable("NATURAL_LANGUAGE_UNDERSTANDING_AUTH_URL", url + "/identity/token");
        }

        public static int FreePort()
        {
            // Port 0 asks the operating system for any free port, which is read back and released
            // so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
