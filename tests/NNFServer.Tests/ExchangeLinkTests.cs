/*
 * Checks the exchange link that Session sets up once. It covers the refused and accepted sign-in,
 * the system information downloaded and the download request built from it, what clients hear when
 * the link drops and how signing in again restores it, and how order confirmations are routed by
 * their NNF field. Confirmations go straight into TapInOut.CheckCase as serialized response
 * structs, with the transaction code and doubles in wire byte order. The results are read from the
 * client publish port and the in-process strategy bus.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using NNanomsg.Protocols;
using Structure;
using Xunit;

namespace NNFServer.Tests
{
    public class ExchangeLinkTests
    {
        private static double Wire(double value)
        {
            // Doubles travel on the link byte-swapped. The same conversion builds the test values
            // and matches them in the output.
            return Logic.Instance.DoubleEndianChange(value);
        }

        [Fact]
        public void SignInIsRefusedOnAWrongPasswordAndTakenOnTheRightOne()
        {
            Assert.True(Session.Refused);
            Assert.True(Session.SignedIn);
            var info = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[Enums.SessionData.SystemInfo];
            Assert.Equal('Y', (char)info.UpdatePortfolio);

            // The download request carries the first character of the system information's alpha field.
            TapInOut.Instance.DOWNLOAD_REQUEST();
            byte[] sent = null;
            // Polls the outgoing log queue for up to 5 s for the message whose first two bytes,
            // read in network order, give transaction code 7000.
            Assert.True(SpinWait.SpinUntil(() => (sent = Holder._LogQueueBuff.ToArray().FirstOrDefault(m => IPAddress.HostToNetworkOrder(BitConverter.ToInt16(m, 0)) == 7000)) != null, 5000));
            // The expected two-byte AlphaChar is the first byte of the system information's alpha
            // field followed by a space.
            Assert.Equal(new[] { info.header_obj.AlphaChar[0], (byte)' ' }, ((MS_MESSAGE_DOWNLOAD)DataPacket.RawDeserialize(sent, typeof(MS_MESSAGE_DOWNLOAD))).header_obj.AlphaChar);
        }

        /// <summary>
        /// The link drops, as when the exchange closes it: clients hear that the link is down,
        /// and signing in again, as the operator does, takes a new link.
        /// </summary>
        [Fact]
        public void ADroppedLinkIsReportedToClientsAndSigningInAgainTakesANewOne()
        {
            Assert.True(Session.SignedIn);
            var clients = Bus.Subscriber("tcp://127.0.0.1:" + Global.Instance.ClientConPubPort, BitConverter.GetBytes((short)MessageType.NNFServerWebClientHeartBeat));
            try
            {
                // Both loops must end and report, so two heartbeats with tapStatus false are
                // awaited below.
                OsClient.Instance.DisConnect();
                // The receiver and the sender each report as they end.
                foreach (var loop in new[] { "receiver", "sender" })
                {
                    var heartbeat = Bus.Next(clients, m => true);
                    Assert.True(heartbeat != null, "no report from the " + loop);
                    Assert.False(((HeartBeatInfo)DataPacket.RawDeserialize(heartbeat.Skip(10).ToArray(), typeof(HeartBeatInfo))).tapStatus);
                }
            }
            finally
            {
                clients.Dispose();
                // The sign-in reads one "N" answer from Console. Doing it in finally restores the
                // link for the tests that follow, even when the asserts fail.
                Console.SetIn(new System.IO.StringReader("N\n"));
                Assert.True(OsClient.Instance.SignIn());
            }
        }

        [Fact]
        public void ConfirmationGoesToTheManualClientOrToTheStrategyByNnfField()
        {
            Assert.NotNull(StrategyHandler.Instance);
            Assert.NotNull(ClientHandler.Instance);
            var clients = Bus.Subscriber("tcp://127.0.0.1:" + Global.Instance.ClientConPubPort, BitConverter.GetBytes((short)MessageType.CONFIRMATION_OUT));
            // The strategy topic is the Int64 of the message type's decimal digits followed by
            // 123456000, so only that NNF's strategy channel is read.
            var strategies = Bus.Subscriber(Global.Instance.InProcAddress, BitConverter.GetBytes(Convert.ToInt64((short)MessageType.CONFIRMATION_OUT + "123456000")));
            try
            {
                foreach (var nnf in new long[] { 123456100, 123456000 })
                {
                    // The order number nnf + 7 keeps the two orders apart. The transaction code is
                    // a short in network order.
                    var confirmation = new MS_OE_RESPONSE_TR { TransactionCode = IPAddress.HostToNetworkOrder((short)20073), OrderNumber = Wire(nnf + 7), NnfField = Wire(nnf) };
                    TapInOut.Instance.CheckCase(20073, DataPacket.RawSerialize(confirmation));

                    Assert.Equal(nnf, Holder.holderOrderNNf[nnf + 7]);
                    Assert.Equal(Structure.OrderType.ORDER_CONFIRMATION_TR, holder.HolderOrder[nnf + 7].GetType());
                    // Offset 10 + 148 is the 10-byte bus prefix plus NnfField's offset of 148, so
                    // this picks out the confirmation for the current NNF.
                    var toClient = Bus.Next(clients, m => BitConverter.ToDouble(m, 10 + 148) == Wire(nnf));
                    // Both confirmations are expected at manual client 123456100, read from the
                    // eight bytes at offset 2.
                    Assert.Equal(123456100, BitConverter.ToInt64(toClient, 2));
                    // When nothing should reach the strategy, the shorter 500 ms wait keeps the
                    // test quick.
                    var toStrategy = Bus.Next(strategies, m => true, nnf == 123456000 ? 5000 : 500);
                    Assert.Equal(nnf == 123456000, toStrategy != null);
                }
                // A cancel confirmation of an order the program does not hold changes nothing.
                TapInOut.Instance.CheckCase(20075, DataPacket.RawSerialize(new MS_OE_RESPONSE_TR { TransactionCode = IPAddress.HostToNetworkOrder((short)20075), OrderNumber = Wire(424242) }));
                Assert.False(holder.HolderOrder.ContainsKey(424242));
            }
            finally
            {
                clients.Dispose();
                strategies.Dispose();
            }
        }
    }
}
