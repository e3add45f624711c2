using System;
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
            Assert.True(Session.Refused);
            Assert.True(Session.SignedIn);
            var info = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[Enums.SessionData.SystemInfo];
            Assert.Equal('Y', (char)info.UpdatePortfolio);
        }

        [Fact]
        public void ConfirmationGoesToTheManualClientOrToTheStrategyByNnfField()
        {
            Assert.NotNull(StrategyHandler.Instance);
            Assert.NotNull(ClientHandler.Instance);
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
