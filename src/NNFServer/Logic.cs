/*
 * Singleton of helper conversions: timestamps counted in seconds from 1 January 1980, byte-order
 * reversal of doubles, packing of eight flags into a byte, raw UTF-16 string bytes, and mapping of
 * order types to order-flag pairs. It also owns a Dealerdata object built from the current working
 * directory when the class is first used.
 */
using rmsdata;
using Structure;
using System;
using System.Linq;

namespace NNFServer
{
    public class Logic
    {
        private static readonly Logic instance = new Logic();
        /// <summary>
        /// Built once in the private constructor from Environment.CurrentDirectory, so the result
        /// depends on where the process was started.
        /// </summary>
        public Dealerdata dealerdata;

        private int _InvitationCount = 0;
        private int _SeqNo = 0;

        public int InvitationCount
        {
            get
            {
                return _InvitationCount;
            }
            set
            {
                _InvitationCount = value;
            }
        }

        public int SeqNo
        {
            get
            {
                return _SeqNo;
            }
            set
            {
                _SeqNo = value;
            }
        }

        private Logic()
        {
            dealerdata = new Dealerdata(Environment.CurrentDirectory);
        }

        public static Logic Instance
        {
            get
            {
                return instance;
            }
        }

        public double ConvertToTimestamp(DateTime date)
        {
            // Whole seconds since 1980-01-01 00:00:00, rounded down: 00:01:30.7 on that day gives
            // 90. Earlier dates give negative values, which floor away from zero, so -0.5 becomes
            // -1. Subtraction ignores DateTimeKind.
            TimeSpan span = (date - new DateTime(1980, 01, 01, 00, 00, 00, 00));
            return Math.Floor(span.TotalSeconds);
        }

        public DateTime ConvertFromTimestamp(double timestamp)
        {
            var dateTme = new DateTime(1980, 01, 01, 00, 00, 00, 00);
            // Inverse of ConvertToTimestamp; fractional seconds are kept, and the result has
            // DateTimeKind.Unspecified.
            return dateTme.AddSeconds(timestamp);
        }

        public double DoubleEndianChange(double value)
        {
            // Reverses all eight bytes, so applying it twice restores the original value.
            return BitConverter.ToDouble(BitConverter.GetBytes(value).Reverse().ToArray(), 0);
        }

        public byte GetBitsToByteValue(byte bit0, byte bit1, byte bit2, byte bit3, byte bit4, byte bit5, byte bit6, byte bit7)
        {
            byte[] bits = { bit0, bit1, bit2, bit3, bit4, bit5, bit6, bit7 };

            byte b = 0;
            for (byte i = 0; i < 8; i++)
            {
                // bit0 is the lowest bit, and only a value of exactly 1 sets a bit. For example,
                // bit0=1 and bit3=1 with the others 0 gives 9, while a 2 anywhere counts as 0.
                b |= (byte)(bits[i] == 1 ? (1 << i) : 0);
            }
            return b;
        }

        public byte[] GetBytes(string str)
        {
            // Two bytes per char in the machine's byte order, with no terminator: "AB" on a
            // little-endian host gives 41 00 42 00.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public ST_ORDER_FLAGS OrderTypeFlag(OrderType _type)
        {
            // Locks the singleton, so concurrent callers run one at a time.
            lock (this)
            {
                // Any order type without a case returns this default, with both flags zero.
                ST_ORDER_FLAGS flags = new ST_ORDER_FLAGS();
                switch (_type)
                {
                    case OrderType.DAY:
                        {
                            flags = new ST_ORDER_FLAGS()
                            {
                                STOrderFlagIn = 8,
                                STOrderFlagOut = 0
                            };
                        }
                        break;

                    // Each MOD case differs from its base type only by STOrderFlagOut = 16.
                    case OrderType.DAYMOD:
                        {
                            flags = new ST_ORDER_FLAGS()
                            {
                                STOrderFlagIn = 8,
                                STOrderFlagOut = 16
                            };
                        }
                        break;

                    case OrderType.DAYSL:
                        {
                            flags = new ST_ORDER_FLAGS()
                            {
                                STOrderFlagIn = 40,
                                STOrderFlagOut = 0
                            };
                        }
                        break;

                    case OrderType.DAYSLMOD:
                        {
                            flags = new ST_ORDER_FLAGS()
                            {
                                STOrderFlagIn = 40,
                                STOrderFlagOut = 16
                            };
                        }
                        break;

                    case OrderType.IOC:
                        {
                            flags = new ST_ORDER_FLAGS()
                            {
                                STOrderFlagIn = 2,
                                STOrderFlagOut = 0
                            };
                        }
                        break;
                }

                return flags;
            }
        }
    }
}
