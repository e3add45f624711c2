/*
 * Starts the server. It stops Ctrl+C from ending the process, runs and joins a thread that only
 * prints a load message, starts the TapHandler login, and then keeps running until a line is read
 * from the console. Test registers a client straight into Holder and sends its login to
 * StrategyHandler without going through LogIn.
 */
using System;
using System.Threading;
using Structure;
using System.Collections.Concurrent;

namespace NNFServer
{
    class MainClass
    {
        
        public MainClass()
        {
        }

        protected static void myHandler (object sender, ConsoleCancelEventArgs args)
        {
            Console.WriteLine ("Please LoOff Server Properly,  Using Command Exit ");
            // Setting Cancel keeps the process running when Ctrl+C is pressed.
            args.Cancel = true;
        }

        public static void Main(string[] args)
        {
			Console.CancelKeyPress += new ConsoleCancelEventHandler (myHandler);
            ThreadStart loadContract = delegate
            {
                Console.WriteLine("Contract file loaded successfully");
            };
            Thread contractThread = new Thread(loadContract);
            contractThread.Start();
            contractThread.Join();

            Console.WriteLine("LogInAsyc");
            new TapHandler().LogInAsyc();
            Console.WriteLine("\nPress Any Key to Exit....");
            Console.ReadLine();
        }

		private static void Test()
		{

			Console.WriteLine("LogIn");
			C_SignIn lIn = new C_SignIn { StgType = STGTYPE.AUTO_CLIENT, ClintId = 123456789012100 };
			int a;
			Holder.clintMsgCount.TryRemove(lIn.ClintId, out a);
			Holder.clintMsgCount.TryRemove(lIn.ClintId - 100, out a);
			Holder.holderClient[lIn.ClintId] = new StrategyRunUp
			{
				stgtype = lIn.StgType,
				ClientIdManual = lIn.ClintId,
				logInstatus = true,
				lastHB = DateTime.Now,
				_objStg = (lIn.StgType == STGTYPE.AUTO_CLIENT) ? (object)new AutoClient(lIn.ClintId) : (object)new AutoIOC(lIn.ClintId)
			};

			// The id is passed with 100 subtracted, as the receive loop does: 123456789012100
			// becomes 123456789012000.
			StrategyHandler.Instance.PushToStrategy(MessageType.login, lIn.ClintId - 100, DataPacket.RawSerialize(new FOPAIR { PORTFOLIONAME = 1, TokenNear = 44932, TokenFar = 44293 }));
		}
	}
}
