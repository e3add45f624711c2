/*
 * Runs an interactive console menu that drives a connection to a TAP server: connect, sign in,
 * start data and broadcast readers, recover data, log clients out and shut down. LogInAsyc builds
 * the helpers, then loops reading one command per line and sends it to OsClient, TapInOut,
 * ClientHandler or the data classes, most of them reached through their Instance members. Sign-in
 * runs on a worker thread that the menu joins, so only one thread reads the console at a time. The
 * static _clientconnected flag ties the two threads together: connect, disconnect and exit read
 * and set it, and sign-in sets or clears it.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using NNFServer.Fixlibrary;
using Structure;
using NNFServer.Enums;

namespace NNFServer
{
    public sealed class TapHandler
    {
        /// <summary>
        /// Created inside LogInAsyc rather than in the constructor, so it is null until that method
        /// runs; the menu loop relies on it to turn each input line into a command.
        /// </summary>
        private OsUtil _osUtil;
        /// <summary>
        /// Static and written from two threads: the menu loop sets it on connect, disconnect and
        /// exit, and the sign-in thread sets it on success and clears it on failure.
        /// </summary>
        private static bool _clientconnected;

        /// <summary>
        /// Does no setup; all helpers are built when LogInAsyc starts.
        /// </summary>
        public TapHandler()
        {
        }

        /// <summary>
        /// Blocks the calling thread in the menu loop and returns only through the exit command,
        /// after the links and the logger have been disposed.
        /// </summary>
        public void LogInAsyc()
        {
            Console.WriteLine("Logger");
            var _logger=new LogHandler();           
            _logger.Logger();

            Console.WriteLine("OsUtil");
            _osUtil = new OsUtil();
            Console.WriteLine("CancellationTokenSource");
            // Cancelled only in the exit branch, which then returns, so the loop ends by that
            // return.
            var cts = new CancellationTokenSource();
            

            Console.WriteLine("Clear");

            // Wipes the start-up progress lines before the first menu is printed.
            Console.Clear();
            while (!cts.IsCancellationRequested)
            {
                Console.WriteLine("connect\t  : Connect the client to the TAP Server");
                Console.WriteLine("disconnect: Disconnect from the TAP Server");
                Console.WriteLine("signin\t  : SignIn to the TAP Server");
                Console.WriteLine("data\t  : Start Data server");
                Console.WriteLine("clogout\t  : Log Out To Client");
                Console.WriteLine("status\t  : Status");
                Console.WriteLine("queue\t  : Queue");
                Console.WriteLine("thread\t  : Thread Count");
                Console.WriteLine("static\t  : Statistics");
                Console.WriteLine("recovery  : RecoverData");
                Console.WriteLine("cancel    :FOR CANCEL ALL CTCL ORDER ");
                Console.WriteLine("exit\t  : Quit the program\n");
                string osInput = Console.ReadLine();
                Console.WriteLine("\n\n\n\n");
                // Commands the switch does not name fall to the default case and do nothing;
                // OS_UNDEFINED prints its own message.
                switch (_osUtil.ParseCommand(osInput))
                {
                    // Shutdown order: sign off and drop the TAP link if connected, log clients
                    // out, cancel the loop token, then dispose the client and the log handler with
                    // fixed pauses between steps.
                    case OsUtil.OsCmd.OS_EXIT:
                        if (_clientconnected)
                        {
                            TapInOut.Instance.SIGN_OFF_REQUEST_IN();
                            // Lets the sender send the sign-off before the link closes.
                            Thread.Sleep(1000);
                            _clientconnected = false;
                            OsClient.Instance.DisConnect();
                        }
                        // Passes 0 as the client id, a value the clogout branch never sends, since
                        // that branch accepts only positive ids.
                        ClientHandler.Instance.LogOutClient(0, LogInStatus.Process_Shutdown);
                        cts.Cancel();
                        Thread.Sleep(2000);
                        // Disposed after the two-second pause that follows cancellation;
                        // LogHandler.Instance is disposed after it.
                        OsClient.Instance.Dispose();
                        LogHandler.Instance.Dispose();
                        Thread.Sleep(2000);
                        Console.WriteLine("=============");
                        Console.WriteLine("Sever LogOff SuccessFully ");
                        Console.WriteLine("=============");
                        return;

                    case OsUtil.OsCmd.OS_CONNECT:
                        if (!_clientconnected)
                        {
                            // Sends a single text command made of the word connect, the configured
                            // TAP address and port, separated by spaces.
                            var response = 
                                OsClient.Instance.Connect("connect " + Global.Instance.TapIp + " " + Global.Instance.TapPort);
                            if (!response)
                            {
                                Console.WriteLine("=============");
                                Console.WriteLine("Failed to connect Client.");
                                Console.WriteLine("=============");
                                // The error text goes to the log queue rather than the console,
                                // and continue reprints the menu without changing the flag.
                                Holder._LogQueueStr.Enqueue("Error: " + OsClient.Instance.GetLastError());
                                continue;
                            }
                            else
                            {
                                Console.WriteLine("=============");
                                Console.WriteLine("Client connected. ");
                                Console.WriteLine("=============");
                                _clientconnected = true;
                            }
                        }
                        else
                        {
                            Console.WriteLine("=============");
                            Console.WriteLine("Client is already connected");
                            Console.WriteLine("=============");
                        }
                        break;

                    // When no client is connected this branch prints nothing.
                    case OsUtil.OsCmd.OS_DISCONNECT:
                        if (_clientconnected)
                        {
                            OsClient.Instance.DisConnect();
                            _clientconnected = false;
                            Console.WriteLine("=============");
                            Console.WriteLine("Client dis-connected from server successfully.");
                            Console.WriteLine("=============");
                        }
                        break;

                    case OsUtil.OsCmd.OS_SIGNIN:
                        // Sign-in runs on its own thread, which also reads the portfolio,
                        // local-database and download answers from the console. The menu thread
                        // waits for it, so it reads none of the answers.
                        Thread signIn = new Thread(AttemptToSignIn);
                        signIn.Start();
                        signIn.Join();
                        break;
                    case OsUtil.OsCmd.OS_DATA:
                        Console.WriteLine("How many streams do you want to read ?");
                        var osInputFromUserNos = Console.ReadLine();
                        short osInputFromUserIn = -1;
                        // TryParse overwrites the -1 start value: on failure it writes 0, so "abc"
                        // or "40000" (above short.MaxValue) both become 0, and that 0 is what
                        // StartData and StartDataServer receive.
                        short.TryParse(osInputFromUserNos, out osInputFromUserIn);
                        Global.StartData(osInputFromUserIn);
                        new Data.Sigleton.DataServer().StartDataServer(osInputFromUserIn);
                        // The broadcast receiver is set up from the BCAST setting only after the
                        // data server has been started with the same stream count.
                        new UDP_Reciever(Data.Sigleton.DataServer.ReadSetting("BCAST")).UDPReciever();
                       
                        break;
                    case OsUtil.OsCmd.OS_CLOGOUT:
                        Console.WriteLine("Enter Client ID");
                        long ClientID;
                        // Only positive whole numbers pass: "0", "-5" and "abc" all print the
                        // invalid message and log nobody out.
                        if (long.TryParse(Console.ReadLine(), out ClientID) && ClientID > 0)
                            ClientHandler.Instance.LogOutClient(ClientID, LogInStatus.Process_Shutdown);
                        else
                        {
                            Console.WriteLine("=============");
                            Console.WriteLine("Client ID Not Valid");
                            Console.WriteLine("=============");
                        }
                            break;

                    // Prints only two separator lines and no figures.
                    case OsUtil.OsCmd.OS_STATUS:
                        Console.WriteLine("=============");
                        Console.WriteLine("=============");
                        break;

                    case OsUtil.OsCmd.OS_QUEUE:
                        Console.WriteLine("=============");
                        // Shows the number of entries held in the shared hash table as a plain
                        // number.
                        Console.WriteLine(Hash_table.Hash_Table.dataItems.Count);
                        Console.WriteLine("=============");
                        break;

                    case OsUtil.OsCmd.OS_THREAD:
                        Console.WriteLine("=============");
                        // Counts every operating-system thread in the process, not only those this
                        // class starts.
                        Console.WriteLine(Process.GetCurrentProcess().Threads.Count);
                        Console.WriteLine("=============");
                        break;

                    // Like status, prints only separator lines.
                    case OsUtil.OsCmd.OS_STATIC:
                        Console.WriteLine("=============");
                        Console.WriteLine("=============");
                        break;

                    case OsUtil.OsCmd.OS_CANCEL_ALL:
                     
                        Console.WriteLine("=============");
                        // Goes out as soon as the command is typed, with no confirmation prompt.
                        TapInOut.Instance.KILL_SWITCH_IN();
                        Console.WriteLine("=============");
                        break;

                    case OsUtil.OsCmd.OS_RECOVERY:
                        Console.WriteLine("=============");
                        Console.WriteLine(" Enter  StreamNumber , StartSequence, endSequence ");                
                        // The three values are read on the task thread, one per line, in this
                        // order: stream (short), start sequence (int), end sequence (int). A null
                        // line converts to 0, and non-numeric text throws inside the task, which is
                        // reported. The task reads all three first and the menu waits for it, so
                        // the menu reads none of them.
                        var recovery = Task.Factory.StartNew(() => 
                        {
                            var values = new[] { Console.ReadLine(), Console.ReadLine(), Console.ReadLine() };
                            new Data.Sigleton.RecoveryClass().RecoverData(Convert.ToInt16(values[0]), Convert.ToInt32(values[1]), Convert.ToInt32(values[2]));
                        });
                        // With a single task, WaitAny simply blocks until the recovery task ends,
                        // whether it finished or threw.
                        Task.WaitAny(recovery);
                        if (recovery.IsFaulted)
                            Console.WriteLine("Recovery not run: " + recovery.Exception.InnerException.Message);
                        Console.WriteLine("=============");
                        break;

                    // Lists a shorter set than the main menu: data, clogout and cancel are not
                    // shown here.
                    case OsUtil.OsCmd.OS_HELP:
                        Console.WriteLine("=============");
                        Console.WriteLine("Available Commands:");
                        Console.WriteLine("connect = Connect the client to the TAP Server");
                        Console.WriteLine("disconnect = Disconnect from the TAP Server");
                        Console.WriteLine("signin  = SignIn to the TAP Server");
                        Console.WriteLine("status : Status");
                        Console.WriteLine("queue : Queue");
                        Console.WriteLine("thread : Thread Count");
                        Console.WriteLine("static : Statistics");
                        Console.WriteLine("recovery : RecoverData");
                        Console.WriteLine("exit : Quit the program");
                        Console.WriteLine("=============");
                        break;

                    case OsUtil.OsCmd.OS_UNDEFINED:
                        Console.WriteLine("=============");
                        Console.WriteLine("UNDEFINED Command ");
                        Console.WriteLine("=============");
                        break;

                    default:
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// SignIn is always called first; which branch runs then depends on its result and on the
        /// SignInStatus flag left by an earlier sign-in.
        /// </summary>
        private void AttemptToSignIn()
        {
            if (OsClient.Instance.SignIn() && !Global.Instance.SignInStatus)
            {
                // Sets the shared flag even when the connect command was never used, so a later
                // exit will send a sign-off.
                _clientconnected = true;

                //Sends Signed-In Message To All Client.

                Global.Instance.SignInStatus = true;
                Global.Instance._heartBeatInfo.tapStatus = true;
                // The heartbeat structure, now marked with tapStatus true, is raw-serialized and
                // pushed under the sign-in info message type with 0 as the second argument.
                ClientHandler.Instance.PushServerPacket(MessageType.TAP_SERVER_SIGN_IN_INFO,0,DataPacket.RawSerialize(Global.Instance._heartBeatInfo));

                Console.WriteLine("=============");
                Console.WriteLine("SignIn on TAP Successfilly...");
                Holder._LogQueueStr.Enqueue("C:  |SignIn on TAP Successfilly...");
                Console.WriteLine("=============");

                // Asks about the portfolio only when the download holder has a system-info entry
                // and its UpdatePortfolio flag is 'Y'.
                if (Holder.HolderDownload.ContainsKey(SessionData.SystemInfo))
                {
                    var temp = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[SessionData.SystemInfo];
                    if (temp.UpdatePortfolio == 'Y')
                    {
                        Console.WriteLine("There is change available in portfolio, Are you want to download it or not (Y/N)");
                        var input = Console.ReadLine();
                        // Only the first character is checked after upper-casing, so "y", "Y" and
                        // "yes" all request the portfolio download.
                        if (!string.IsNullOrEmpty(input) && input.ToUpper().ToCharArray()[0] == 'Y')
                        {
                            TapInOut.Instance.EXCH_PORTF_IN();
                        }
                    }
                }
                ////=========================================UPDATE LOCAL DB ================
                Console.WriteLine(@"DO YOU WANT TO UPDATE_LOCALDB Y/N ");
                string Str = Console.ReadLine();
                // Unlike the portfolio question, the whole answer must be "Y" or "y", so "yes"
                // counts as no.
                if (Str != null && "Y".Equals(Str.ToUpper()))
                {
                    TapInOut.Instance.UPDATE_LOCALDB_IN();
                }

                ////============================================DOWNLOAD REQ =====================
                Console.WriteLine(@"DO YOU WANT TO Send DOWNLOAD_REQUEST Y/N ");
                Str = Console.ReadLine();
                if (Str != null && "Y".Equals(Str.ToUpper()))
                {
                    TapInOut.Instance.DOWNLOAD_REQUEST();
                }
                ////============================================OPEN ORDER UPDATE REQUEST=============
                Console.WriteLine(@"DO YOU WANT TO Update Open Order Y/N ");
                Str = Console.ReadLine();

                // Runs last, after all the prompts; because the menu thread joins this thread, the
                // menu returns only once this call does.
                ClientHandler.Instance.RecieveDataAsServer();
            }
            else if (Global.Instance.SignInStatus)
            {
                // Reached when SignIn succeeded but SignInStatus was already true, as after a
                // dropped link: the link is up again. The last error is appended to the message.
                Global.Instance._heartBeatInfo.tapStatus = true;
                Console.WriteLine("=============");
                Console.WriteLine("SignIn Already....." + OsClient.Instance.GetLastError());
                Console.WriteLine("=============");
            }
            else
            {
                // Disconnects and clears the shared flag, so the next connect command will try a
                // fresh connection.
                OsClient.Instance.DisConnect();
                _clientconnected = false;
                Console.WriteLine("=============");
                Holder._LogQueueStr.Enqueue("Error: " + OsClient.Instance.GetLastError());
                Console.WriteLine("SignIn Failed....." + OsClient.Instance.GetLastError());
                Console.WriteLine("=============");
            }
        }
    }
}
