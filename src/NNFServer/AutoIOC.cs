/*
 * Registers QueueOrder with Global under an automatic client id derived from the manual one, and
 * enqueues every buffer it receives on Holder._OrderQueue. A 136-byte buffer has byte 107 set to
 * 'O' first. Buffers of 136 and 430 bytes are also read past a 26-byte header into order or spread
 * request structures. Dispose releases the registration under the same automatic id.
 */
using System;
using System.Linq;
using System.Data.Common;
using Structure;

namespace NNFServer
{
    public class AutoIOC : IDisposable
    {
        long ClientIdAuto;
        internal long ClientIdManual;
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoIOC"/> class.
        /// </summary>
        /// <param name="ClientId">Client Id</param>
        internal AutoIOC(long ClientId)
        {
			try
			{
                Console.WriteLine("  AutoIOC Stg started " + ClientId);
				ClientIdManual = ClientId;
				// The automatic id is 100 below the manual one, so 1100 gives 1000; Dispose must
				// use the same value.
				ClientIdAuto = ClientIdManual - 100;
				Global.PassRefOfMethod(QueueOrder, ClientIdAuto);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error from AutoIOC (long ClientId) " + ex.StackTrace);
			}
        }
		

		
		private void QueueOrder(byte[] value, int size)
        {
			var processData = value.Take(size).ToArray();
			if (processData.Length == 164)
			{
			}
			else if (size == 136)
			{
				processData[107] = Convert.ToByte('O');
				var orderRequest = (MS_OE_REQUEST_TR)DataPacket.RawDeserialize(processData.Skip(26).Take(size - 26).ToArray(), typeof(MS_OE_REQUEST_TR));
			}

			else if(size ==430)
			{
				var spreadRequest = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(processData.Skip(26).Take(size - 26).ToArray(), typeof(MS_SPD_OE_REQUEST));
			}

			Holder._OrderQueue.Enqueue(processData);
        } 


        /// <summary>
        /// Disposes of class and releases references
        /// </summary>
        public void Dispose()
        {
            Global.DisposeCPP(ClientIdAuto);
            Console.WriteLine(" Class Dispose SuccesFully");
        }
    }
}
