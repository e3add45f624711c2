using System;
using System.IO;

namespace NNFServer.Tests
{
    /// <summary>
    /// The program as the signin command leaves it: refused once by an exchange stand-in that
    /// holds another password, then signed in to one on the configured port, with the client
    /// listener started. Done once, as the link is one for the process.
    /// </summary>
    public static class Session
    {
        public static readonly bool Refused;
        public static readonly bool SignedIn;

        static Session()
        {
            var wrong = new TapServer.Exchange(10264, Global.Instance.UserId, "Other@12");
            wrong.Start();
            var port = Global.Instance.TapPort;
            Global.Instance.TapPort = "10264";
            Console.SetIn(new StringReader("N\nN\n"));
            Refused = !OsClient.Instance.SignIn();
            // Stops the refused link's sender, whose loop would spin on a pool thread for good.
            OsClient.Instance.Dispose();
            System.Threading.Thread.Sleep(100);
            Global.Instance.TapPort = port;
            wrong.Stop();

            new TapServer.Exchange(Convert.ToInt32(port), Global.Instance.UserId, Global.Instance.TapPassword).Start();
            Console.SetIn(new StringReader("N\n"));
            SignedIn = OsClient.Instance.SignIn();
            ClientHandler.Instance.RecieveDataAsServer();
        }
    }
}
