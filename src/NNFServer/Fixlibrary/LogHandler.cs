/*
 * Sends log lines and packets queued elsewhere in the program to log4net. The constructor attaches
 * a file appender and a UDP appender, sharing one layout, to the root logger and records itself in
 * Instance. Logger then starts a long-running task that polls both queues until Dispose cancels
 * the token and shuts log4net down, closing the appenders.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace NNFServer.Fixlibrary
{
    /// <summary>
    /// Drains Holder._LogQueueStr and Holder._LogQueueBuff into log4net: a file beside the program
    /// and UDP datagrams to Log4NetIp:Log4NetPort.
    /// </summary>
    public class LogHandler : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LogHandler));
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public static LogHandler Instance { get; private set; }

        public LogHandler()
        {
            // Instance is assigned before any setting is parsed, so it refers to this object even
            // if the constructor throws below.
            Instance = this;
            var layout = new PatternLayout("%date %message%newline");
            layout.ActivateOptions();
            var file = new FileAppender { File = "NNFServer.log", AppendToFile = true, Layout = layout };
            file.ActivateOptions();
            // A malformed Log4NetIp or Log4NetPort throws here, out of the constructor.
            var udp = new UdpAppender
            {
                RemoteAddress = IPAddress.Parse(Global.Instance.Log4NetIp),
                RemotePort = Convert.ToInt32(Global.Instance.Log4NetPort),
                Layout = layout
            };
            udp.ActivateOptions();
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(LogHandler).Assembly);
            hierarchy.Root.AddAppender(file);
            hierarchy.Root.AddAppender(udp);
            hierarchy.Configured = true;
        }

        /// <summary>
        /// Starts draining both queues on a task until Dispose; packets are logged as hex.
        /// </summary>
        public void Logger()
        {
            Task.Factory.StartNew(() =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    string text;
                    byte[] packet;
                    bool idle = true;
                    // Each pass takes at most one item from each queue, so a busy queue cannot
                    // hold back the other.
                    if (Holder._LogQueueStr.TryDequeue(out text))
                    {
                        Log.Info(text);
                        idle = false;
                    }
                    if (Holder._LogQueueBuff.TryDequeue(out packet))
                    {
                        // BitConverter gives text such as 0A-1F, and removing the dashes logs
                        // 0A1F.
                        Log.Info(BitConverter.ToString(packet).Replace("-", ""));
                        idle = false;
                    }
                    // The 10 ms sleep happens only when both queues were empty, so while idle the
                    // loop checks cancellation about that often.
                    if (idle)
                    {
                        Thread.Sleep(10);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            // Cancelling first keeps the loop from starting another pass once log4net is shut
            // down.
            _cts.Cancel();
            LogManager.Shutdown();
        }
    }
}
