/*
 * Holds process-wide settings, loaded once from appSettings when the class is first touched, and
 * declares the entry points of the native libStretgy.so library. The private constructor reads
 * each key through ReadSetting, converts the numeric ones and prints them with the password
 * masked. Other classes then reach the values through Instance.
 */
using Structure;
using System;
using System.Configuration;
using System.Runtime.InteropServices;

namespace NNFServer
{
    public sealed class Global
    {
        /// <summary>
        /// Built by the static initializer, so any exception from the constructor, such as a
        /// setting that does not convert, surfaces as a TypeInitializationException on first use of
        /// Global.
        /// </summary>
        private static readonly Global instance = new Global();

        internal string TapIp;
        internal string TapPort;
        internal string Log4NetIp;
        internal string Log4NetPort;
        internal string ClientConIp;
        internal string ClientConPubPort;
        internal string ClientConSubPort;
        internal double Client_ID;
        internal string LanIP;
        internal string McastIp;
        internal int Mcastport;
        internal string MemberId;
        /// <summary>
        /// nanomsg inter-process endpoint; StrategyHandler binds its publish socket here.
        /// </summary>
        internal string InProcAddress = @"ipc:///tmp/eventpubsub.ipc";
        internal int UserId;
        internal short BranchId;
        internal string TapPassword;
        internal string BrokerName;
        internal string WsClassName;
        internal short SettlementPeriod;
        internal short WarningPercentLimit;
        internal short VolumeFreezePercentLimit;
        internal short AutoReSignInWait;
        internal short AutoSignInAttemped;
        internal bool SignInStatus;
        internal short ClientPasswordExpDays;
        internal int LastSeqNo;
        internal int Version;
        internal double HeartBeatInterval;
        internal double HeartBeatMissingInterval;

        internal long AdminId = 123456789012345;
        /// <summary>
        /// UDP_Reciever sets its dataStatus from the market-data stream and sends it to clients as
        /// a HEARTBEAT packet when the data server reports a failure.
        /// </summary>
        internal HeartBeatInfo _heartBeatInfo = new HeartBeatInfo();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressCallback([MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, int size);

        [DllImport("libStretgy.so")]
        public static extern void PassRefOfMethod([MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallback callbackPointer, long ClientId);

        [DllImport("libStretgy.so")]
        public static extern void DisposeCPP(long ClientId);

        [DllImport("libStretgy.so")]
        public static extern void StartData(short NumStream);

        [DllImport("libStretgy.so")]
        public static extern void DisposeData();

        private Global()
        {
            TapIp = ReadSetting("TapIp");
            TapPort = ReadSetting("TapPort");
            Log4NetIp = ReadSetting("Log4NetIp");
            Log4NetPort = ReadSetting("Log4NetPort");
            ClientConIp = ReadSetting("ClientConIp");
            ClientConPubPort = ReadSetting("ClientConPUBPort");
            ClientConSubPort = ReadSetting("ClientConSUBPort");
            // Each numeric key must be present and parse: a missing key yields "Not Found", which
            // Convert rejects with FormatException and stops construction. Decimal values are
            // parsed with the current culture.
            Client_ID = Convert.ToDouble(ReadSetting("Client_ID"));
            LanIP = ReadSetting("LanIP");
            McastIp = ReadSetting("McastIp");
            Mcastport = Convert.ToInt32(ReadSetting("Mcastport"));
            MemberId = ReadSetting("MemberId");
            UserId = Convert.ToInt32(ReadSetting("UserId"));
            BranchId = Convert.ToInt16(ReadSetting("BranchId"));
            BrokerName = ReadSetting("BrokerName");
            WsClassName = ReadSetting("WsClassName");
            TapPassword = ReadSetting("TAPPassword");
            Version = Convert.ToInt32(ReadSetting("Version"));
            SettlementPeriod = Convert.ToInt16(ReadSetting("SettlementPeriod"));
            WarningPercentLimit = Convert.ToInt16(ReadSetting("WarningPercentLimit"));
            VolumeFreezePercentLimit = Convert.ToInt16(ReadSetting("VolumeFreezePercentLimit"));
            AutoReSignInWait = Convert.ToInt16(ReadSetting("AutoReSignInWait"));
            AutoSignInAttemped = Convert.ToInt16(ReadSetting("AutoSignInAttemped"));
            ClientPasswordExpDays = Convert.ToInt16(ReadSetting("ClientPasswordExpDays"));
            // Kept in milliseconds; only the printed value is divided, so 3000 prints as 3.
            HeartBeatInterval = Convert.ToDouble(ReadSetting("HeartBeatInterval"));
            // Configured in milliseconds but stored in seconds, so 5000 becomes 5.
            HeartBeatMissingInterval = TimeSpan.FromMilliseconds(Convert.ToDouble(ReadSetting("HeartBeatMissingInterval"))).TotalSeconds;
            SignInStatus = false;
            Console.WriteLine("TapIp :" + TapIp);
            Console.WriteLine("TapPort :" + TapPort);
            Console.WriteLine("Log4NetIp :" + Log4NetIp);
            Console.WriteLine("Log4NetPort :" + Log4NetPort);
            Console.WriteLine("ClientConIp :" + ClientConIp);
            Console.WriteLine("ClientConPubPort :" + ClientConPubPort);
            Console.WriteLine("ClientConSubPort :" + ClientConSubPort);
            Console.WriteLine("McastIp :" + McastIp);
            Console.WriteLine("Mcastport :" + Mcastport);
            Console.WriteLine("LanIP :" + LanIP);
            Console.WriteLine("UserId :" + UserId);
            Console.WriteLine("MemberId :" + MemberId);
            Console.WriteLine("BranchId :" + BranchId);
            // Prints only whether a password is set, never its value.
            Console.WriteLine("TapPassword :" + (string.IsNullOrEmpty(TapPassword) ? "" : "********"));
            Console.WriteLine("HeartBeatInterval :" + HeartBeatInterval / 1000);
            Console.WriteLine("HeartBeatMissingInterval :" + HeartBeatMissingInterval);
            Console.WriteLine("BrokerName :" + BrokerName);
        }

        /// <summary>
        /// Returns the single instance that the static field already holds; nothing is created
        /// lazily here.
        /// </summary>
        public static Global Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Returns "Not Found" for a missing key; a configuration that cannot be read stops the program.
        /// </summary>
        public string ReadSetting(string key)
        {
            string result = null;
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                result = appSettings[key] ?? "Not Found";
            }
            catch (Exception)
            {
                // Logs before rethrowing; throw without an argument keeps the original stack
                // trace.
                Console.WriteLine("Error reading app settings");
                throw;
            }
            return result;
        }
    }
}
