using System.Collections.Concurrent;

namespace Structure
{
    /// <summary>
    /// Kinds of order record kept in holder.HolderOrder, as Order.GetType returns them.
    /// </summary>
    public static class OrderType
    {
        public const int BOARD_LOT_IN = 1;
        public const int ORDER_CONFIRMATION_TR = 2;
        public const int SP_ORDER_CONFIRMATION = 3;
    }

    /// <summary>
    /// The last exchange message seen for one order number; which field is filled depends on the kind.
    /// </summary>
    public class Order
    {
        private readonly int _type;
        public MS_OE_REQUEST MsOeRequest;
        public MS_OE_RESPONSE_TR MsOeResponseTr;
        public MS_SPD_OE_REQUEST MsSpdOeRequest;

        public Order(int type)
        {
            _type = type;
        }

        public new int GetType()
        {
            return _type;
        }
    }

    /// <summary>
    /// Open orders by exchange order number.
    /// </summary>
    public static class holder
    {
        public static ConcurrentDictionary<double, Order> HolderOrder = new ConcurrentDictionary<double, Order>();
    }
}
