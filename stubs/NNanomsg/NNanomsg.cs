// Stand-in for the NNanomsg binding, which no registry serves: a thin DllImport layer over
// Debian's libnanomsg5, with only the members the program calls. The sockets are real nanomsg
// sockets, so other processes can talk to the program.
using System;
using System.Runtime.InteropServices;

namespace NNanomsg.Protocols
{
    /// <summary>
    /// Wraps nanomsg's C calls: each socket class opens a socket of its own protocol number, Check
    /// turns any negative return code into an exception carrying nanomsg's error text, and the two
    /// Immediate calls pass NN_DONTWAIT so that they report failure or an empty queue at once
    /// instead of waiting.
    /// </summary>
    internal static class Interop
    {
        private const string Lib = "libnanomsg.so.5";
        internal const int AF_SP = 1;
        internal const int NN_SOL_SOCKET = 0;
        internal const int NN_RECONNECT_IVL = 6;
        internal const int NN_SUB_SUBSCRIBE = 1;
        internal const int NN_SUB_UNSUBSCRIBE = 2;
        internal const int NN_DONTWAIT = 1;
        internal const int EAGAIN = 11;

        [DllImport(Lib)] internal static extern int nn_socket(int domain, int protocol);
        [DllImport(Lib)] internal static extern int nn_close(int s);
        [DllImport(Lib)] internal static extern int nn_bind(int s, string addr);
        [DllImport(Lib)] internal static extern int nn_connect(int s, string addr);
        [DllImport(Lib)] internal static extern int nn_setsockopt(int s, int level, int option, byte[] optval, UIntPtr optvallen);
        [DllImport(Lib)] internal static extern int nn_send(int s, byte[] buf, UIntPtr len, int flags);
        [DllImport(Lib)] internal static extern int nn_recv(int s, ref IntPtr buf, UIntPtr len, int flags);
        [DllImport(Lib)] internal static extern int nn_freemsg(IntPtr msg);
        [DllImport(Lib)] internal static extern int nn_errno();
        [DllImport(Lib)] private static extern IntPtr nn_strerror(int errnum);

        internal static int Check(int rc)
        {
            if (rc < 0)
            {
                throw new Exception("nanomsg: " + Marshal.PtrToStringAnsi(nn_strerror(nn_errno())));
            }
            return rc;
        }
    }

    public abstract class NanomsgSocketBase : IDisposable
    {
        protected readonly int Socket;
        private readonly int _protocol;

        protected NanomsgSocketBase(int protocol)
        {
            _protocol = protocol;
            Socket = Interop.Check(Interop.nn_socket(Interop.AF_SP, protocol));
            Options = new SocketOptions(Socket);
        }

        public SocketOptions Options { get; private set; }

        public void Bind(string address)
        {
            Interop.Check(Interop.nn_bind(Socket, address));
        }

        public void Connect(string address)
        {
            Interop.Check(Interop.nn_connect(Socket, address));
        }

        protected void SetOption(int option, byte[] value)
        {
            Interop.Check(Interop.nn_setsockopt(Socket, _protocol, option, value, (UIntPtr)value.Length));
        }

        /// <summary>
        /// Returns false when the message could not be sent at once.
        /// </summary>
        public bool SendImmediate(byte[] message)
        {
            return Interop.nn_send(Socket, message, (UIntPtr)message.Length, Interop.NN_DONTWAIT) >= 0;
        }

        /// <summary>
        /// Returns null when no message is waiting.
        /// </summary>
        public byte[] ReceiveImmediate()
        {
            IntPtr buffer = IntPtr.Zero;
            int size = Interop.nn_recv(Socket, ref buffer, new UIntPtr(ulong.MaxValue), Interop.NN_DONTWAIT);
            if (size < 0)
            {
                if (Interop.nn_errno() == Interop.EAGAIN)
                {
                    return null;
                }
                Interop.Check(size);
            }
            byte[] message = new byte[size];
            Marshal.Copy(buffer, message, 0, size);
            Interop.nn_freemsg(buffer);
            return message;
        }

        public void Dispose()
        {
            Interop.nn_close(Socket);
        }
    }

    public class SocketOptions
    {
        private readonly int _socket;

        internal SocketOptions(int socket)
        {
            _socket = socket;
        }

        public TimeSpan ReconnectInterval
        {
            set
            {
                byte[] ms = BitConverter.GetBytes((int)value.TotalMilliseconds);
                Interop.Check(Interop.nn_setsockopt(_socket, Interop.NN_SOL_SOCKET, Interop.NN_RECONNECT_IVL, ms, (UIntPtr)ms.Length));
            }
        }
    }

    public class PublishSocket : NanomsgSocketBase
    {
        public PublishSocket() : base(32) { }
    }

    public class SubscribeSocket : NanomsgSocketBase
    {
        public SubscribeSocket() : base(33) { }

        public void Subscribe(byte[] topic)
        {
            SetOption(Interop.NN_SUB_SUBSCRIBE, topic);
        }

        public void Unsubscribe(byte[] topic)
        {
            SetOption(Interop.NN_SUB_UNSUBSCRIBE, topic);
        }
    }

    public class ReplySocket : NanomsgSocketBase
    {
        public ReplySocket() : base(49) { }
    }
}
