using System;
using System.Runtime.InteropServices;

namespace Structure
{
    /// <summary>
    /// Struct to bytes and back through Marshal, byte-exact for the Pack = 1 wire structs.
    /// </summary>
    public static class DataPacket
    {
        /// <summary>
        /// Bytes the struct does not cover (padding up to a declared size) stay zero.
        /// </summary>
        public static byte[] RawSerialize(object anything)
        {
            byte[] rawdata = new byte[Marshal.SizeOf(anything)];
            GCHandle handle = GCHandle.Alloc(rawdata, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(anything, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return rawdata;
        }

        /// <summary>
        /// A buffer shorter than the struct is zero-filled to its size; extra bytes are ignored.
        /// </summary>
        public static object RawDeserialize(byte[] rawdata, Type anytype)
        {
            byte[] data = new byte[Marshal.SizeOf(anytype)];
            Array.Copy(rawdata, data, Math.Min(data.Length, rawdata.Length));
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), anytype);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
