/*
 * Mutable per-order value type holding two sets of token, side, price and quantity, plus status
 * counters; assigning or passing it copies every field.
 */
using Structure;

namespace NNFServer
{
    internal struct OrderDetails
    {
        public int Token;
        public int Token2;
        public BUYSELL side;
        public BUYSELL SIDE2;
        public long OrderNumber;
        public int Price;
        public int Price2;
        public int Qty;
        public int Qty2;
        public int ReplaceCount;
        public int OrderType;
        public int orderstat;
        public int TotalTraded;
        public string FarOrNear;

        /// <summary>
        /// The int argument is ignored; the constructor sets both sides to BUYSELL.NONE and every
        /// other field to zero or null.
        /// </summary>
        public OrderDetails(int i)
        {
            Token = 0;
            Token2 = 0;
            side = BUYSELL.NONE;
            SIDE2 = BUYSELL.NONE;
            OrderNumber = 0;
            Price = 0;
            Qty = 0;
            Price2 = 0;
            Qty2 = 0;
            ReplaceCount = 0;
            OrderType = 0;
            orderstat = 0;
            TotalTraded = 0;
            FarOrNear = null;
        }
    }
}
