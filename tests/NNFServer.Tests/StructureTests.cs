/*
 * Pins the binary layout that DataPacket.RawSerialize and RawDeserialize produce. Round trips must
 * reproduce the bytes exactly, and field offsets and struct sizes must match fixed values. At
 * reads a field's offset through Marshal.OffsetOf.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Hash_table;
using Structure;
using Xunit;

namespace NNFServer.Tests
{
    public class StructureTests
    {
        private static int At<T>(string field)
        {
            return (int)Marshal.OffsetOf(typeof(T), field);
        }

        [Fact]
        public void RawSerializeRoundTripsFixedArraysAndStringsByteExact()
        {
            var request = new MS_OE_REQUEST_TR
            {
                TransactionCode = 0x1234,
                Contr_dec_tr_Obj = new CONTRACT_DESC_TAKEOVER { InstrumentName = Encoding.ASCII.GetBytes("OPTIDX"), Symbol = Encoding.ASCII.GetBytes("NIFTY     ") },
                Open_Close = (byte)'O',
                nnffield = 7.5
            };
            var bytes = DataPacket.RawSerialize(request);
            Assert.Equal(110, bytes.Length);
            // 0x1234 comes out as 34 12, the host's little-endian order, so RawSerialize swaps no
            // bytes.
            Assert.Equal(new byte[] { 0x34, 0x12 }, new[] { bytes[0], bytes[1] });
            // Eleven bytes from offset 12 read "OPTIDXNIFTY": the 6-byte instrument name, then the
            // symbol directly after it with no padding.
            Assert.Equal("OPTIDXNIFTY", Encoding.ASCII.GetString(bytes, 12, 11));
            Assert.Equal((byte)'O', bytes[81]);
            // The last byte was never set and stays 0.
            Assert.Equal(0, bytes[109]);
            var back = (MS_OE_REQUEST_TR)DataPacket.RawDeserialize(bytes, typeof(MS_OE_REQUEST_TR));
            // Re-serializing the deserialized struct gives the same 110 bytes, and nnffield keeps
            // 7.5 unswapped.
            Assert.Equal(bytes, DataPacket.RawSerialize(back));
            Assert.Equal(7.5, back.nnffield);

            var lot = new C_LotIN { ClintId = 123100, contract_obj = new C_CONTRACT_DESC { InstrumentName = "OPTIDX", Symbol = "BANKNIFTY" }, AccountNumber = "ACC1" };
            var client = (C_LotIN)DataPacket.RawDeserialize(DataPacket.RawSerialize(lot), typeof(C_LotIN));
            Assert.Equal("OPTIDX", client.contract_obj.InstrumentName);
            Assert.Equal("BANKNIFTY", client.contract_obj.Symbol);
            Assert.Equal(123100, client.ClintId);
            // Reading the same bytes as C_PktCreck still yields ClintId, so C_PktCreck must share
            // C_LotIN's leading layout.
            var prefix = (C_PktCreck)DataPacket.RawDeserialize(DataPacket.RawSerialize(lot), typeof(C_PktCreck));
            Assert.Equal(123100, prefix.ClintId);
        }

        [Fact]
        public void WireOffsetsAndSizesHold()
        {
            Assert.Equal(26, Marshal.SizeOf(typeof(StrPacketFormate)));
            Assert.Equal(2, At<StrPacketFormate>("SequenceNumber"));
            Assert.Equal(8, At<StrPacketFormate>("CheckSum"));
            Assert.Equal(24, At<StrPacketFormate>("MsgCount"));
            Assert.Equal(24, Marshal.SizeOf(typeof(StrPacketFormatePacketCrack)));
            Assert.Equal(40, Marshal.SizeOf(typeof(Message_Header)));
            Assert.Equal(40, Marshal.SizeOf(typeof(INNER_MESSAGE_HEADER)));
            Assert.Equal(270 - 56, Marshal.SizeOf(typeof(MS_SIGNON)));
            Assert.Equal(56, At<MS_OE_RESPONSE_TR>("OrderNumber"));
            Assert.Equal(148, At<MS_OE_RESPONSE_TR>("NnfField"));
            Assert.Equal(224, At<MS_OE_REQUEST>("nnffield"));
            Assert.Equal(34, At<MS_TRADE_CONFIRM_TR>("ResponseOrderNumber"));
            Assert.Equal(110, Marshal.SizeOf(typeof(MS_OE_REQUEST_TR)));
            Assert.Equal(81, At<MS_OE_REQUEST_TR>("Open_Close"));
            // 26 here and on the next line is StrPacketFormate's size, asserted above.
            Assert.Equal(164 - 26, Marshal.SizeOf(typeof(MS_OM_REQUEST_TR)));
            Assert.Equal(430 - 26, Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST)));
            Assert.Equal(2, At<strStreamHeader>("stream_id"));
            Assert.Equal(4, At<strStreamHeader>("seq_no"));
        }
    }
}
