using System;
using System.IO;
using System.Linq;
using System.Net;
using NNanomsg.Protocols;
using Structure;
using Xunit;

namespace NNFServer.Tests
{
    public class ExchangeLinkTests
    {
        private static double Wire(double value)
        {
            return Logic.Instance.DoubleEndianChange(value);
        }

        [Fact]
        public void SignInIsRefusedOnAWrongPasswordAndTakenOnTheRightOne()
        {
            var wrong = new TapServer.Exchange(10264, Global.Instance.UserId, "Other@12");
            var right = new TapServer.Exchange(10265, Global.Instance.UserId, Global.Instance.TapPassword);
            wrong.Start();
            right.Start();
            var port = Global.Instance.TapPort;
            try
            {
                Global.Instance.TapPort = "10264";
                Console.SetIn(new StringReader("N\nN\n"));
                Assert.False(OsClient.Instance.SignIn());

                Global.Instance.TapPort = "10265";
                Console.SetIn(new StringReader("N\n"));
                Assert.True(OsClient.Instance.SignIn());
                var info = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[Enums.SessionData.SystemInfo];
                Assert.Equal('Y', (char)info.UpdatePortfolio);
            }
            finally
            {
                Global.Instance.TapPort = port;
                OsClient.Instance.DisConnect();
                wrong.Stop();
                right.Stop();
            }
        }

        [Fact]
        public void ConfirmationGoesToTheManualClientOrToTheStrategyByNnfField()
        {
            Assert.NotNull(StrategyHandler.Instance);
            var clients = Bus.Subscriber("tcp://127.0.0.1:" + Global.Instance.ClientConPubPort, BitConverter.GetBytes((short)MessageType.CONFIRMATION_OUT));
            var strategies = Bus.Subscriber(Global.Instance.InProcAddress, BitConverter.GetBytes(Convert.ToInt64((short)MessageType.CONFIRMATION_OUT + "123456000")));
            try
            {
                foreach (var nnf in new long[] { 123456100, 123456000 })
                {
                    var confirmation = new MS_OE_RESPONSE_TR { TransactionCode = IPAddress.HostToNetworkOrder((short)20073), OrderNumber = Wire(nnf + 7), NnfField = Wire(nnf) };
                    TapInOut.Instance.CheckCase(20073, DataPacket.RawSerialize(confirmation));

                    Assert.Equal(nnf, Holder.holderOrderNNf[nnf + 7]);
                    Assert.Equal(Structure.OrderType.ORDER_CONFIRMATION_TR, holder.HolderOrder[nnf + 7].GetType());
                    var toClient = Bus.Next(clients, m => BitConverter.ToDouble(m, 10 + 148) == Wire(nnf));
                    Assert.Equal(123456100, BitConverter.ToInt64(toClient, 2));
                    var toStrategy = Bus.Next(strategies, m => true, nnf == 123456000 ? 5000 : 500);
                    Assert.Equal(nnf == 123456000, toStrategy != null);
                }
            }
            finally
            {
                clients.Dispose();
                strategies.Dispose();
            }
        }
    }
}
