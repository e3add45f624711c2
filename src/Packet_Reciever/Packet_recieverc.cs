using Data.Sigleton;
using Hash_table;
using Structure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Packet_Reciever
{
    /// <summary>
    /// Keeps each token's order book from the tick-by-tick messages and publishes the token's
    /// best bid, best ask and last traded price after every message.
    /// </summary>
    public class Packet_recieverc
    {
        private class Book
        {
            public readonly Dictionary<double, strOrderMessage> Orders = new Dictionary<double, strOrderMessage>();
            public int LTP;
        }

        /// <summary>
        /// One book per token for the whole process, shared by the stream consumers and recovery.
        /// </summary>
        private static readonly ConcurrentDictionary<int, Book> Books = new ConcurrentDictionary<int, Book>();

        /// <summary>
        /// Returns the token's prices after the packet, or a FinalPrice with token 0 for a packet
        /// of no known message type.
        /// </summary>
        public FinalPrice processd_Request(byte[] packet)
        {
            FinalPrice price = new FinalPrice();
            int headerSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(strStreamHeader));
            switch ((char)packet[headerSize])
            {
                case 'N':
                case 'M':
                case 'X':
                    {
                        var order = (strOrderMessage)DataPacket.RawDeserialize(packet, typeof(strOrderMessage));
                        var book = Books.GetOrAdd(order.Token, t => new Book());
                        lock (book)
                        {
                            if (order.msgType == 'X')
                                book.Orders.Remove(order.OrderId);
                            else
                                book.Orders[order.OrderId] = order;
                            price = Prices(order.Token, book);
                        }
                        break;
                    }
                case 'T':
                    {
                        var trade = (strTradeMessage)DataPacket.RawDeserialize(packet, typeof(strTradeMessage));
                        var book = Books.GetOrAdd(trade.Token, t => new Book());
                        lock (book)
                        {
                            book.LTP = trade.TradePrice;
                            Fill(book, trade.BuyOrderId, trade.TradeQuantity);
                            Fill(book, trade.SellOrderId, trade.TradeQuantity);
                            price = Prices(trade.Token, book);
                        }
                        break;
                    }
                default:
                    return price;
            }
            Senddata_to_Client.GetInstance.Publisher(price.Token, DataPacket.RawSerialize(price));
            return price;
        }

        /// <summary>
        /// A traded order loses the traded quantity and leaves the book when nothing remains.
        /// </summary>
        private static void Fill(Book book, double orderId, int quantity)
        {
            strOrderMessage order;
            if (book.Orders.TryGetValue(orderId, out order))
            {
                order.Quantity -= quantity;
                if (order.Quantity > 0)
                    book.Orders[orderId] = order;
                else
                    book.Orders.Remove(orderId);
            }
        }

        private static FinalPrice Prices(int token, Book book)
        {
            var bids = book.Orders.Values.Where(o => o.OrderType == 'B').Select(o => o.Price);
            var asks = book.Orders.Values.Where(o => o.OrderType == 'S').Select(o => o.Price);
            return new FinalPrice
            {
                Token = token,
                MAXBID = bids.DefaultIfEmpty(0).Max(),
                MINASK = asks.DefaultIfEmpty(0).Min(),
                LTP = book.LTP
            };
        }
    }
}
