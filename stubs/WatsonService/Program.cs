// Stand-in for the IBM Watson Natural Language Understanding service and IBM Cloud's IAM token service,
// which cannot be reached here: a console program that serves both on 127.0.0.1.
using System;
using System.Threading;

namespace Evrovel.Stubs.WatsonService
{
    public static class Program
    {
        public const int DefaultPort = 5085;

        /// <summary>
        /// Usage: WatsonService [port]. Serves until Ctrl+C.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            using (var server = AnalysisServer.Start(port))
            {
                Console.WriteLine($"NATURAL_LANGUAGE_UNDERSTANDING_URL={server.BaseUrl}");
                Console.WriteLine($"NATURAL_LANGUAGE_UNDERSTANDING_AUTH_URL={server.BaseUrl}/identity/token");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
