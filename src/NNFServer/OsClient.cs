/*
 * Keeps one client link to the Tap server at Global.Instance.TapIp and TapPort, signs on over it,
 * then moves packets both ways on two background tasks. Connect opens the socket, swaps in a new
 * cancellation token and starts Send, which spends invitations from Logic.Instance.InvitationCount
 * to stamp each queued order with a sequence number and checksum and write it. After a sign-on
 * reply with error code 0, SignIn starts Recv, which reads each header and body, checks sequence
 * numbers against Global.Instance.LastSeqNo, refreshes the invitation count from SequenceCheck
 * packets and raises ChkCaseEvent for the others. Both loops share Connectionsocket and the token,
 * and when they stop they report tapStatus false in a heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Structure;

namespace NNFServer
{
    class OsClient : OsCore
    {
        // Define a delegate type for NNFServerChkCase
        internal delegate void ChkCase(Int16 transactionCode, byte[] buffer);
        internal delegate void _dequeueOrder(Int32 i);

        /// <summary>
        /// Raised by Recv for every packet that passes the sequence check and is not a
        /// SequenceCheck packet. It gets the transaction code and the body, with the first two body
        /// bytes already removed.
        /// </summary>
        internal event ChkCase ChkCaseEvent;
        /// <summary>
        /// Token for the current link. Connect cancels it and puts a new one here, and Send and
        /// Recv each keep the instance that is present when they start.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Native C-convention routine from libMd5CheckSum.so. Send calls it to write a 16-byte
        /// checksum of the packet body into md5hash.
        /// </summary>
        [DllImport("libMd5CheckSum.so", CallingConvention = CallingConvention.Cdecl
                                , CharSet = CharSet.Ansi)]
        public static extern void md5CheckSum(byte[] Buffer, int BufferSize, byte[] dstBuffer);
        /// <summary>
        /// Managed hasher used only by verifyMd5Hash.
        /// </summary>
        private MD5 Md5HashVarify = MD5.Create();
        // A private constructor
        private OsClient()
        {
            try
            {
                cts = new CancellationTokenSource();
                // Routes every ChkCaseEvent raise to TapInOut.Instance.CheckCase. Exceptions here
                // are only printed, so the singleton is still built with no subscriber.
                ChkCaseEvent += new ChkCase(TapInOut.Instance.CheckCase);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        // Define a static field of its type that is initialized with
        // a new instance.
        private static readonly OsClient _instance = new OsClient();

        // Define a public static property to return the reference.
        public static OsClient Instance
        {
            get
            {
                // Every caller shares this one instance, and with it the socket, the token and the
                // event.
                return _instance;
            }
        }

        /// <summary>
        /// Runs the interactive sign-on: an optional new password, connect, read the first packet,
        /// send the sign-on request, read the reply and act on its error code. It returns true when
        /// the code is 0 and the system-information reply shows no error, or when the server says
        /// the user is already signed on. On failure it sets Exceptionthrown and LastError, except
        /// on the paths that just print or return false.
        /// </summary>
        internal bool SignIn()
        {
            // The count starts at zero here because the first packet read after connecting adds
            // one.
            Logic.Instance.InvitationCount = 0;
            Byte[] bytes = new Byte[1024];
            Int32 recvBytes;
            Int32 AutoSignInCnt = 0;
            string newPassword = "";
            Int16 errorCode = 0;

        // Reached again from the password-expired branch, so the Y/N question and the password
        // prompt come back on each such retry.
        SIGNIN:
            Console.WriteLine("Do you have New Password Y/N ");
            string Result = Console.ReadLine();
            if (Result != null && "Y".Equals(Result.ToUpper()))
            {
                do
                {
                    Console.WriteLine("Please enter  6-8 digit alpha numeric password ");
                    newPassword = Console.ReadLine();

                    // Loops until the entry holds a digit, a lowercase letter, an uppercase letter
                    // and an '@', with at least six characters from the matching position. The
                    // pattern has no ^ or $ anchors, so the 8 in {6,8} does not cap the whole
                    // length.
                    if (!Regex.IsMatch(newPassword, @"((?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@]).{6,8})"))
                    {
                        Console.WriteLine("Not a valid password, Please Try Again!  ");

                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }

        // Retries from here reuse the password already entered and skip the Y/N question.
        RESIGIN:

            Console.WriteLine("TapIP :" + Global.Instance.TapIp + " , TapPort : " + Global.Instance.TapPort);
            // Connect also cancels any earlier loops and starts a new Send loop before the sign-on
            // request goes out.
            if (Instance.Connect("connect " + Global.Instance.TapIp + " " + Global.Instance.TapPort))
            {
                Console.WriteLine("Connected Successfuly ");
                AutoSignInCnt++;
                errorCode = 0;
                recvBytes = Connectionsocket.Receive(bytes);
                if (recvBytes == 0)
                {
                    Exceptionthrown = true; LastError = "Received buffer size Zero while Connect"; return false;
                }
                Logic.Instance.InvitationCount++;
                try
                {
                    // Sends the sign-on request with newPassword, which is the empty string when
                    // no new password was given.
                    TapInOut.Instance.SIGN_ON_REQUEST_IN(newPassword);
                    recvBytes = Connectionsocket.Receive(bytes);
                    // The reply length picks the layout. For 30, a 30-byte packet came alone and
                    // the sign-on reply is in the next read, with its sequence number at offset 2
                    // and its body from 26. For 270, both came in one read, so the same fields sit
                    // at 30+2=32 and 30+26=56. Any other length leaves errorCode at 0.
                    switch (recvBytes)
                    {
                        case 0:
                            Exceptionthrown = true; LastError = "Received buffer size Zero"; return false;
                        case 30:
                            // The 30-byte packet is counted as one more invitation before the
                            // reply is read.
                            Logic.Instance.InvitationCount++;
                            recvBytes = Connectionsocket.Receive(bytes);
                            // LastSeqNo must hold the reply's number before Recv starts, because
                            // verifySeqNo expects each later packet to be exactly one higher.
                            Global.Instance.LastSeqNo = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(bytes, 2));

                            errorCode = TapInOut.Instance.SIGN_ON_REQUEST_OUT(bytes.Skip(26).
                                Take(recvBytes).ToArray());
                            break;
                        case 270:
                            Global.Instance.LastSeqNo = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(bytes, 32));
                            Logic.Instance.InvitationCount++;
                            // Cuts the buffer to just the sign-on body, sized by the MS_SIGNON
                            // struct layout.
                            bytes = bytes.Skip(56).Take(Marshal.SizeOf(typeof(MS_SIGNON))).ToArray();
                            errorCode = TapInOut.Instance.SIGN_ON_REQUEST_OUT(bytes);
                            break;
                    }
                    Console.WriteLine("SignIn errorCode: " + errorCode);
                    // On success, Recv must run before the system-information request, since its
                    // handler stores the reply in Holder.HolderDownload. The two-second sleep
                    // gives that reply time to arrive.
                    if (errorCode == 0)
                    {
                        Recv();
                        TapInOut.Instance.SYSTEM_INFORMATION_IN();
                        Thread.Sleep(2000);

                        if (Holder.HolderDownload.ContainsKey((Int16)TransactionCodes.QueryConnectTradingSystemOut))
                        {
                            var sysInfo = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(Int16)TransactionCodes.QueryConnectTradingSystemOut];
                            // The stored reply's header error code arrives in network order. Only
                            // zero counts as success.
                            if (!Convert.ToBoolean(IPAddress.HostToNetworkOrder(sysInfo.header_obj.ErrorCode)))
                            {
                                return true;
                            }
                            else
                            {
                                Exceptionthrown = true; LastError = "Invalid Data in Holder"; return false;
                            }
                        }

                        // Reached when no system-information reply was stored within the wait.
                        Exceptionthrown = true; LastError = "Invalid Data in Holder"; return false;
                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.invalidsignon))
                    {
                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Invalid sign-on.\n Would you want to try Re LogIn Press (Y)...");
                        // Resetting the sequence number and invitation count lets the next
                        // connection start numbering and sending from scratch.
                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        // AutoSignInCnt counts successful connects in this call. With
                        // AutoSignInAttemped set to 3, the third rejected sign-on returns false
                        // without asking.
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            // The prompt was printed before the wait, so the answer is read only
                            // after AutoReSignInWait has passed.
                            if (Console.ReadLine().ToUpper() == "Y")
                            {
                                goto RESIGIN;
                            }
                            else
                            {
                                return false;
                            }

                        }

                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.alreadysignedon))
                    {

                        Console.WriteLine("ErrorCode : " + errorCode + " Error : The user is already signed on");
                        // Returns true without starting Recv or asking for system information.
                        return true;
                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.signonrestricted))
                    {
                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Signing onto the trading system is restricted now." +
                            "\nWould you want to try Re LogIn Press (Y)...");
                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            if (Console.ReadLine().ToUpper() == "Y")
                            {
                                goto RESIGIN;
                            }
                            else
                            {
                                return false;
                            }

                        }

                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.passwordexpired))
                    {
                        // Closes the link and, while attempts remain, goes back to SIGNIN so a new
                        // password can be entered.
                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Your password has expired must be changed.\n Please enter new password to next LogIn attemped ");
                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            goto SIGNIN;
                        }
                    }
                    else
                    {
                        // Enum.GetName gives null for a code the enum does not define, so such
                        // codes print with an empty name.
                        Console.WriteLine(" SignIn  ErrorCode : " + errorCode + " Error : " + Enum.GetName(typeof(Structure.Enums.Error_Codes), errorCode)); return false;
                    }

                }
                catch (Exception exce)
                {
                    // An exception from the sign-on helpers or a receive ends sign-on with its
                    // stack trace in LastError.
                    Exceptionthrown = true; LastError = exce.StackTrace.ToString(); return false;
                }

            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Starts the sender task for the current link. The task runs until its token is cancelled,
        /// the socket reports not connected, or a send throws.
        /// </summary>
        public void Send()
        {
            Int32 TotalSend = 2;
            Int32 cnt = 0;
            Console.WriteLine("Sender Start");
            // This link's own token: a later Connect cancels it and puts a new one in the field.
            var cts = this.cts;
            // Passing the token means the task never starts if that token is already cancelled by
            // then.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    byte[] md5hash = new byte[16];
                    while (!cts.IsCancellationRequested)
                    {
                        // Orders go out only while invitations remain. The first packet read after
                        // connecting counts as one, SequenceCheck packets in Recv set a new count,
                        // and each send uses one.
                        if (Logic.Instance.InvitationCount > 0)
                        {
                            if (Holder._OrderQueue.Count > 0 || Holder._OrderQueueMkt.Count > 0)
                            {
                                if (Connectionsocket.Connected)
                                {
                                    byte[] buffertosend = new byte[1];
                                    // Market orders go first, so the normal queue is read only
                                    // while the market queue is empty.
                                    if (Holder._OrderQueueMkt.Count > 0)
                                        Holder._OrderQueueMkt.TryDequeue(out buffertosend);
                                    else
                                        Holder._OrderQueue.TryDequeue(out buffertosend);
                                    // Covers a TryDequeue that yields null, so nothing is stamped
                                    // or sent.
                                    if (buffertosend != null)
                                    {
                                        int seqno;
                                        // The next number comes from pre-incrementing
                                        // Logic.Instance.SeqNo. Once SeqNo has reached
                                        // int.MaxValue, 1 is used instead.
                                        if (Logic.Instance.SeqNo >= int.MaxValue)
                                            seqno = 1;
                                        else
                                            seqno = Logic.Instance.SeqNo += 1;

                                        // On a little-endian host, NetworkToHostOrder followed by
                                        // GetBytes gives big-endian bytes. Sequence number 1
                                        // becomes 00 00 00 01 in bytes 2 to 5 of the header.
                                        byte[] seqNo = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(seqno));
                                        buffertosend[2] = seqNo[0];
                                        buffertosend[3] = seqNo[1];
                                        buffertosend[4] = seqNo[2];
                                        buffertosend[5] = seqNo[3];
                                        // The checksum covers everything after the 24-byte header
                                        // and fills header bytes 8 to 23. A 100-byte packet has
                                        // its last 76 bytes hashed.
                                        md5CheckSum(buffertosend.Skip(24).Take(buffertosend.Length - 24).ToArray(),
                                            buffertosend.Length - 24, md5hash);
                                        md5hash.CopyTo(buffertosend, 8);

                                        // Locks the same object Recv locks when it replaces the
                                        // count from a SequenceCheck packet.
                                        lock (Logic.Instance) Logic.Instance.InvitationCount--;
                                        Connectionsocket.Send(buffertosend);
                                        cnt++;
                                        TotalSend++;
                                        // The log copy drops 26 bytes: the 24-byte header plus the
                                        // two bytes Recv also skips before the transaction code.
                                        Holder._LogQueueBuff.Enqueue(buffertosend.Skip(26).Take(buffertosend.Length - 26).ToArray());
                                        // Only the normal queue's depth is reported, cut to Int16.
                                        Global.Instance._heartBeatInfo.tapQueue = (Int16)Holder._OrderQueue.Count;


                                    }
                                }
                                else
                                {
                                    Console.WriteLine("TAP Connection : " + Connectionsocket.Connected);
                                    // Leaves the loop through the general catch, which records the
                                    // stack trace in LastError.
                                    throw new Exception();
                                }

                            }
                        }

                        // A cancellation that lands while the loop body runs surfaces as
                        // OperationCanceledException, which is only printed.
                        cts.Token.ThrowIfCancellationRequested();
                    }

                }
                catch (OperationCanceledException e)
                {
                    Console.WriteLine($"Cancellation invoked: {e.Message}");
                }
                catch (AggregateException ae)
                {
                    Exceptionthrown = true; LastError = ae.StackTrace.ToString(); Holder._LogQueueStr.Enqueue("Error :" + ae.StackTrace);
                    Console.WriteLine("Some unexpected exception ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception Raised " + ex.StackTrace);
                    Exceptionthrown = true; LastError = ex.StackTrace.ToString(); Holder._LogQueueStr.Enqueue("Error :" + ex.StackTrace);
                }
                finally
                {
                    // Runs on every exit, cancellation included, so the web client always gets a
                    // heartbeat showing the Tap link down.
                    Global.Instance._heartBeatInfo.tapStatus = false;
                    ClientHandler.Instance.PushServerPacket(MessageType.NNFServerWebClientHeartBeat, 0,
                                            DataPacket.RawSerialize(Global.Instance._heartBeatInfo));
                }
                Global.Instance._heartBeatInfo.tapStatus = false;
                Console.WriteLine("Tap DisConnected Sender Exit " + LastError);
            }, cts.Token);

        }


        /// <summary>
        /// Recieve data 
        /// </summary>
        internal void Recv()
        {
            // This is the token Send captured after the latest Connect. Cancelling it after a
            // receive error also stops that Send loop.
            var cts = this.cts;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    while (!cts.IsCancellationRequested)
                    {
                        // Every packet starts with a fixed 24-byte header. Its Length field counts
                        // the header too.
                        Byte[] bytes = new Byte[24];
                        // A packet may arrive in several segments: read until the buffer is full.
                        for (int got = 0, n; got < bytes.Length; got += n)
                        {
                            // SocketFlags.Partial lets a read return fewer bytes than asked. A
                            // return of 0 means the peer closed the link, which ends the loop.
                            if ((n = Connectionsocket.Receive(bytes, got, bytes.Length - got, SocketFlags.Partial)) == 0)
                                throw new Exception("0 Bytes received");
                        }
                        var packetHeader = (StrPacketFormatePacketCrack)DataPacket.RawDeserialize(bytes, typeof(StrPacketFormatePacketCrack));
                        // The length arrives in network order. For a value of 60, the body read
                        // below is 60-24=36 bytes.
                        Int32 packetLength = IPAddress.HostToNetworkOrder(packetHeader.Length);
                        // Rejects lengths shorter than the header, which would give a negative
                        // body size.
                        if (packetLength < bytes.Length)
                        {
                            throw new Exception("Invalid packet length " + packetLength);
                        }
                        bytes = new Byte[packetLength - 24];


                        for (int got = 0, n; got < bytes.Length; got += n)
                        {
                            if ((n = Connectionsocket.Receive(bytes, got, bytes.Length - got, SocketFlags.Partial)) == 0)
                                throw new Exception("0 Bytes received");
                        }
                        // verifySeqNo returns true or throws, so a gap or repeat ends the loop
                        // through the catch. That path cancels the token and closes the socket.
                        if (verifySeqNo(IPAddress.HostToNetworkOrder(packetHeader.SequenceNumber)))
                        {
                            Global.Instance.LastSeqNo = IPAddress.HostToNetworkOrder(packetHeader.SequenceNumber);
                            // The first two body bytes are dropped. The transaction code is then
                            // at offset 0.
                            bytes = bytes.Skip(2).ToArray();

                            Int16 transactionCode = IPAddress.HostToNetworkOrder(BitConverter.ToInt16(bytes, 0));
                            if (transactionCode == (Int16)(TransactionCodes.SequenceCheck))
                            {
                                // A SequenceCheck packet's Int16 at offset 2 replaces the
                                // invitation count rather than adding to it. It is neither raised
                                // as an event nor logged.
                                lock (Logic.Instance) Logic.Instance.InvitationCount = IPAddress.HostToNetworkOrder(BitConverter.ToInt16(bytes, 2));
                            }
                            else
                            {
                                // Runs the handler on this receive thread, so the next packet is
                                // not read until the handler returns.
                                ChkCaseEvent(transactionCode, bytes);
                                Holder._LogQueueBuff.Enqueue(bytes);
                            }

                        }
                        cts.Token.ThrowIfCancellationRequested();
                    }
                }
                catch (OperationCanceledException e)
                {
                    Console.WriteLine($"Cancellation invoked: {e.Message}");
                }
                catch (AggregateException ae)
                {
                    // Cancelling first stops the shared Send loop before the socket is closed
                    // beneath it.
                    cts.Cancel();
                    Exceptionthrown = true; LastError = ae.StackTrace; Holder._LogQueueStr.Enqueue("Error :" + ae.StackTrace);
                    Console.WriteLine("Exception Raised " + ae.StackTrace);
                    Instance.DisConnect();

                    Console.WriteLine("Some unexpected exception ");
                }
                catch (Exception ex)
                {
                    cts.Cancel();
                    Exceptionthrown = true; LastError = ex.StackTrace; Holder._LogQueueStr.Enqueue("Error :" + ex.StackTrace);
                    Console.WriteLine("Exception Raised " + ex.StackTrace);
                    Instance.DisConnect();
                }
                finally
                {
                    Global.Instance._heartBeatInfo.tapStatus = false;
                    ClientHandler.Instance.PushServerPacket(MessageType.NNFServerWebClientHeartBeat, 0,
                                            DataPacket.RawSerialize(Global.Instance._heartBeatInfo));

                }
                Global.Instance._heartBeatInfo.tapStatus = false;
                Console.WriteLine("Tap DisConnected Recever Exit " + LastError);
            }, cts.Token);
        }
        /// <summary>
        /// Repeats SignIn's connect and sign-on with an empty password and no prompt before
        /// connecting. Unlike SignIn, it leaves Logic.Instance.InvitationCount alone on connect and
        /// on the 30- and 270-byte replies. A password-expired reply ends in false instead of
        /// asking for a new password.
        /// </summary>
        private bool ReSignIn()
        {
            Byte[] bytes = new Byte[1024];
            Int32 recvBytes;
            Int32 AutoSignInCnt = 0;
        RESIGIN:
            if (Instance.Connect("connect " + Global.Instance.TapIp + " " + Global.Instance.TapPort))
            {
                Console.WriteLine("Auto Re-Connected Successfuly ");
                AutoSignInCnt++;
                Int16 errorCode = 0;
                recvBytes = Connectionsocket.Receive(bytes);
                if (recvBytes == 0)
                {
                    Exceptionthrown = true; LastError = "Auto Re- Received buffer size Zero while Connect"; return false;
                }
                try
                {
                    TapInOut.Instance.SIGN_ON_REQUEST_IN("");
                    recvBytes = Connectionsocket.Receive(bytes);
                    // The same reply layouts as SignIn: 30 means the sign-on reply comes in the
                    // next read, and 270 means it starts at offset 30 of this one.
                    switch (recvBytes)
                    {
                        case 0:
                            Exceptionthrown = true; LastError = "Auto Re- Received buffer size Zero"; return false;
                        case 30:
                            recvBytes = Connectionsocket.Receive(bytes);
                            Global.Instance.LastSeqNo = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(bytes, 2));

                            errorCode = TapInOut.Instance.SIGN_ON_REQUEST_OUT(bytes.Skip(26).
                                Take(recvBytes).ToArray());
                            break;
                        case 270:
                            Global.Instance.LastSeqNo = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(bytes, 32));

                            bytes = bytes.Skip(56).Take(Marshal.SizeOf(typeof(MS_SIGNON))).ToArray();
                            errorCode = TapInOut.Instance.SIGN_ON_REQUEST_OUT(bytes);
                            break;
                    }
                    if (errorCode == 0)
                    {
                        // Recv starts before the system-information request so the reply can be
                        // stored in Holder.HolderDownload during the two-second wait.
                        Instance.Recv();
                        TapInOut.Instance.SYSTEM_INFORMATION_IN();
                        Thread.Sleep(2000);
                        if (Holder.HolderDownload.ContainsKey((Int16)TransactionCodes.QueryConnectTradingSystemOut))
                        {
                            var sysInfo = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(Int16)TransactionCodes.QueryConnectTradingSystemOut];
                            if (!Convert.ToBoolean(IPAddress.HostToNetworkOrder(sysInfo.header_obj.ErrorCode)))
                            {
                                return true;
                            }
                            else
                            {
                                Exceptionthrown = true; LastError = "Invalid Data in Holder"; return false;
                            }
                        }
                        Exceptionthrown = true; LastError = "Invalid Data in Holder"; return false;
                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.invalidsignon))
                    {

                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Invalid sign-on.\n Would you want to try Re LogIn Press (Y)...");
                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        // AutoSignInCnt is local to this call, so the limit counts only connects
                        // made since ReSignIn was entered.
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            if (Console.ReadLine().ToUpper() == "Y")
                            {
                                goto RESIGIN;
                            }
                            else
                            {
                                return false;
                            }

                        }

                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.alreadysignedon))
                    {

                        Console.WriteLine("ErrorCode : " + errorCode + " Error : The user is already signed on");
                        return true;
                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.signonrestricted))
                    {
                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Signing onto the trading system is restricted now." +
                            "\nWould you want to try Re LogIn Press (Y)...");
                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            if (Console.ReadLine().ToUpper() == "Y")
                            {
                                goto RESIGIN;
                            }
                            else
                            {
                                return false;
                            }

                        }

                    }
                    else if (errorCode == (Int16)(Structure.Enums.Error_Codes.passwordexpired))
                    {
                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Your password has expired must be changed.\n Please enter new password to next LogIn attemped ");

                        Console.WriteLine("ErrorCode : " + errorCode + " Error : Your password has expired must be changed.\n Please enter new password to next LogIn attemped ");

                        Logic.Instance.SeqNo = 0;
                        Logic.Instance.InvitationCount = 0;
                        DisConnect();
                        Thread.Sleep(Global.Instance.AutoReSignInWait);
                        if (Global.Instance.AutoSignInAttemped <= AutoSignInCnt)
                        {
                            Exceptionthrown = true; LastError = "Attemped Max LogIn attemped "; return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        Console.WriteLine(" SignIn  ErrorCode : " + errorCode + " Error : " + Enum.GetName(typeof(Structure.Enums.Error_Codes), errorCode)); return false;
                    }

                }
                catch (Exception exce)
                {
                    Exceptionthrown = true; LastError = exce.StackTrace.ToString(); return false;
                }

            }
            else
            {
                return false;
            }


        }
        #region extraTapFunction

        /// <summary>
        /// Gives uppercase hex with no separators: bytes 0x0A and 0xFF become "0AFF".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            string hex = BitConverter.ToString(ba);
            return hex.Replace("-", "");
        }


        /// <summary>
        /// Passes only when SeqNo is exactly LastSeqNo plus one. Any other value throws instead of
        /// returning false.
        /// </summary>
        public bool verifySeqNo(Int32 SeqNo)
        {
            if (Global.Instance.LastSeqNo + 1 == SeqNo)
                return true;
            else
                throw new Exception("SeqNo");

        }
        /// <summary>
        /// Hashes buffer with the managed MD5 and compares the result with CheckSum. Both are
        /// decoded as UTF-8 text and compared ignoring case. A match returns true; anything else
        /// throws.
        /// </summary>
        public bool verifyMd5Hash(byte[] buffer, byte[] CheckSum)
        {
            byte[] calculatedChecksum = Md5HashVarify.ComputeHash(buffer);
            string cChecksumString = Encoding.UTF8.GetString(calculatedChecksum);
            string ChecksumString = Encoding.UTF8.GetString(CheckSum);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            if (comparer.Compare(cChecksumString, ChecksumString) == 0)
            {
                return true;
            }
            else
                throw new Exception("Md5");

        }
        /// <summary>
        /// Used to disconnect connection 
        /// </summary>
        public void DisConnect()
        {
            try
            {
                // Exceptions from Close are swallowed, so the retry paths and Recv's error handler
                // can call this without checking the socket's state.
                Connectionsocket.Close();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Builds the socket through CreateSocket, then connects to element 0 of the parsed
        /// parameters as host and element 1 as port. Only after that succeeds are the old loops
        /// cancelled and a new Send loop started. Any failure returns false with LastError set.
        /// </summary>
        public bool Connect(string cmdstring)
        {
            Exceptionthrown = false;
            if (CreateSocket(cmdstring))
            {
                try
                {
                    List<string> parseList;
                    parseList = OsUtil.ParseParams(cmdstring);
                    if (parseList.Count > 1)
                    {
                        Connectionsocket.Connect(CreateIpEndPoint(parseList[0], Convert.ToInt32(parseList[1])));
                        // Stops the previous link's loops, which share the socket and the sequence number.
                        cts.Cancel();
                        // The new token must be in the field before Send runs, because Send, and
                        // Recv started later, copy whatever is here when they begin.
                        cts = new CancellationTokenSource();
                        Send();
                        return true;
                    }
                    else
                    {
                        Exceptionthrown = true; LastError = "Server and Port not specified on client connection.";
                        Holder._LogQueueStr.Enqueue("Error :Server and Port not specified on client " +
                            "connection");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Exceptionthrown = true; LastError = ex.StackTrace.ToString();
                    Holder._LogQueueStr.Enqueue("Error :" + ex.StackTrace);
                    return false;

                }

            }
            return false;
        }


        public void Dispose()
        {
            // Cancelling ends both loops at their next check. Closing the socket also breaks a
            // Recv blocked in Receive.
            cts.Cancel();
            DisConnect();
        }

        #endregion

    }
}
