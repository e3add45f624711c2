/*
 * Registers a static callback with the native strategy library and copies every packet it delivers
 * into the shared order queue. The registration uses an id 100 below the one given, and Dispose
 * releases that same id.
 */
using Structure;
using System;
using System.Linq;
using System.Net;

namespace NNFServer
{
    internal class AutoClient : IDisposable
    {
        long ClientIdAuto;
        long ClientIdManual;

        static Global.ProgressCallback progressCallback;

        internal AutoClient(long ClientId)
        {
            ClientIdManual = ClientId;
            // For example, client 1100 is registered, and later disposed, as 1000.
            ClientIdAuto = ClientIdManual - 100;
            Global.PassRefOfMethod(QueueOrder, ClientIdAuto);
        }

        public static void QueueOrder(byte[] value, int size)
        {
            byte[] data = value.Take(size).ToArray();

            var message = (StrPacketFormate)DataPacket.RawDeserialize(data, typeof(StrPacketFormate));

            Console.WriteLine("\n\n\nRecv  by C# pf.Length " + IPAddress.HostToNetworkOrder(message.Length) + " value: " + value.Length);

            if (data.Length == 164)
            {
            }
            else if (size == 136)
            {
                // Only the trimmed copy is changed, so the queued 136-byte packet carries 'O' at
                // offset 107.
                data[107] = Convert.ToByte('O');

                var orderRequest = (MS_OE_REQUEST_TR)DataPacket.RawDeserialize(data.Skip(26).Take(size - 26).ToArray(), typeof(MS_OE_REQUEST_TR));
            }

            Holder._OrderQueue.Enqueue(data);
        }

        public void Dispose()
        {
            Global.DisposeCPP(ClientIdAuto);
            Console.WriteLine(" Class Dispose SuccesFully");
        }
    }
}
