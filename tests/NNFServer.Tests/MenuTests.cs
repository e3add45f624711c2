/*
 * Tests the operator menu: OsUtil's parsing of command words and parameters, and the whole program
 * run as its own mono process driven through standard input. The assembly attribute turns off
 * parallel test runs, because tests in this assembly share one signed-in link, the configured
 * ports and Console input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NNFServer.Tests
{
    public class MenuTests
    {
        [Fact]
        public void ParseCommandKnowsEveryMenuWordAndNothingElse()
        {
            var util = new OsUtil();
            var words = new Dictionary<string, OsUtil.OsCmd>
            {
                { "connect", OsUtil.OsCmd.OS_CONNECT }, { "disconnect", OsUtil.OsCmd.OS_DISCONNECT },
                { "signin", OsUtil.OsCmd.OS_SIGNIN }, { "data", OsUtil.OsCmd.OS_DATA },
                { "clogout", OsUtil.OsCmd.OS_CLOGOUT }, { "status", OsUtil.OsCmd.OS_STATUS },
                { "queue", OsUtil.OsCmd.OS_QUEUE }, { "thread", OsUtil.OsCmd.OS_THREAD },
                { "static", OsUtil.OsCmd.OS_STATIC }, { "recovery", OsUtil.OsCmd.OS_RECOVERY },
                { "cancel", OsUtil.OsCmd.OS_CANCEL_ALL }, { "help", OsUtil.OsCmd.OS_HELP },
                { " EXIT ", OsUtil.OsCmd.OS_EXIT }, { "connects", OsUtil.OsCmd.OS_UNDEFINED },
                { "", OsUtil.OsCmd.OS_UNDEFINED }
            };
            foreach (var word in words)
            {
                // The expectations require matching to ignore surrounding spaces and case (" EXIT
                // "), to need the whole word ("connects" is undefined), and to treat an empty
                // string as undefined.
                Assert.Equal(word.Value, util.ParseCommand(word.Key));
            }
            Assert.Equal(OsUtil.OsCmd.OS_UNDEFINED, util.ParseCommand(null));
            // The command word and the empty token from the double space are dropped. With only an
            // address, one item comes back.
            Assert.Equal(new List<string> { "127.0.0.1", "10263" }, OsUtil.ParseParams("connect 127.0.0.1  10263"));
            Assert.Single(OsUtil.ParseParams("connect 127.0.0.1"));
        }

        /// <summary>
        /// The program itself, in a process of its own, as the operator starts it.
        /// </summary>
        [Fact]
        public void MenuRefusesAClientIdOrARecoveryValueThatIsNoNumberAndExits()
        {
            // A copy with client ports of its own: this process may hold the configured ones.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nnfserver-menu")).FullName;
            // Every file beside the test assembly is copied, so the program runs with its config
            // from a folder of its own.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(typeof(TapHandler).Assembly.Location)))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            var config = Path.Combine(folder, "NNFServer.exe.config");
            // The quoted values of the configured publish and subscribe ports are replaced with
            // 5586 and 5585.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"" + Global.Instance.ClientConPubPort + "\"", "\"5586\"").Replace("\"" + Global.Instance.ClientConSubPort + "\"", "\"5585\""));
            var start = new ProcessStartInfo("mono", "NNFServer.exe")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var program = Process.Start(start))
            {
                // The script runs clogout with "abc" as the client id, then queue, then recovery
                // answered with "x", then 1 and 3, then exit. Closing input ends the stream for
                // the program.
                program.StandardInput.Write("clogout\nabc\nqueue\nrecovery\nx\n1\n3\nexit\n");
                program.StandardInput.Close();
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                var text = program.StandardOutput.ReadToEnd();
                Assert.True(program.WaitForExit(30000));
                Assert.Contains("Contract file loaded successfully", text);
                Assert.Contains("Client ID Not Valid", text);
                // A recovery value that is no number is reported, and the values after it are not menu commands.
                Assert.Contains("Recovery not run", text);
                Assert.DoesNotContain("UNDEFINED Command", text);
                Assert.Contains("Sever LogOff SuccessFully", text);
            }
        }
    }
}
