/*
 * Converts between wire messages and the program's order state, in both directions. Outgoing
 * requests are built as structs with every multi-byte field swapped into network (big-endian)
 * order and prefixed with a StrPacketFormate. Sign-on and system information are MD5-stamped and
 * sent straight on OsCore.Connectionsocket; every other request is queued on Holder._OrderQueue.
 * Incoming buffers enter through CheckCase, which switches on the transaction code; each handler
 * deserializes the buffer and may keep it in Holder.HolderDownload, add or remove an entry in
 * holder.HolderOrder, or forward it to ClientHandler and StrategyHandler. An nnf whose last three
 * digits are 100 marks a manual order: the 100 is stripped before the client push, and in most of
 * those paths the strategy is not pushed. Modify and cancel requests are rebuilt from the stored
 * confirmation, so that confirmation must have been handled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System.Configuration;
using Structure;

namespace NNFServer
{
    /// <summary>
    /// Everything runs through one shared instance. The only state held here is the hash object and
    /// a static record counter, so most behaviour depends on the Holder, holder, Global and Logic
    /// statics.
    /// </summary>
    public sealed class TapInOut
    {
        /// <summary>
        /// Created eagerly when the type is first used. The constructor below has no access
        /// modifier, so it is private and Instance is the only way to reach an object.
        /// </summary>
        private static readonly TapInOut instance = new TapInOut();
        /// <summary>
        /// Counts inner records unwrapped by UPDATE_LOCALDB and DOWNLOAD_RECORD. Both add to this
        /// one static, so the printed count runs across both kinds of download and is never reset.
        /// </summary>
        private static int count = 0;

        /// <summary>
        /// One MD5 instance, reused by SIGN_ON_REQUEST_IN and SYSTEM_INFORMATION_IN to stamp the
        /// packets they send directly.
        /// </summary>
        MD5 Md5Hash;

        TapInOut()
        {
            // Created once here, so each direct send reuses the same hash object instead of
            // allocating a new one.
            Md5Hash = MD5.Create();
        }

        public static TapInOut Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Handles the sign-on reply and returns its error code in host order, so the caller can
        /// tell 0 (accepted) from any other code.
        /// </summary>
        public short SIGN_ON_REQUEST_OUT(byte[] buffer)
        {
            // RawDeserialize lays the bytes onto the struct as they are, so every numeric field is
            // still in wire order. That is why each read below goes through HostToNetworkOrder.
            MS_SIGNON signInOut = (MS_SIGNON)DataPacket.RawDeserialize(buffer, typeof(MS_SIGNON));


            // Stores the reply under its own transaction code. The update lambda returns the new
            // value, so a repeated sign-on reply replaces the earlier one instead of being
            // rejected.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(signInOut.header_obj.TransactionCode), signInOut, (k, v) => signInOut);
            // A new password is taken only when the error code is 0 and NewPassword is not blank
            // after trimming whitespace. The UTF-8 decode and Trim are repeated on each use, so
            // all three uses see the same text.
            if (IPAddress.HostToNetworkOrder(signInOut.header_obj.ErrorCode) == 0 && Encoding.UTF8.GetString(signInOut.NewPassword).Trim() != "")
            {
                // Opens the executable's configuration. The TAPPassword key must already exist in
                // appSettings; otherwise the indexer yields null and the Value assignment throws.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings["TAPPassword"].Value = Encoding.UTF8.GetString(signInOut.NewPassword).Trim();
                // Saving with Modified writes the changed setting to disk, so the new password
                // outlasts a restart. The next line updates the in-memory copy that
                // SIGN_ON_REQUEST_IN reads for its next sign-on.
                config.Save(ConfigurationSaveMode.Modified);
                Global.Instance.TapPassword = Encoding.UTF8.GetString(signInOut.NewPassword).Trim();
            }
            Console.WriteLine("  SIGN_ON_REQUEST_OUT ErrorCode -> {0}, BranchId: {1} ", IPAddress.HostToNetworkOrder(signInOut.header_obj.ErrorCode), IPAddress.HostToNetworkOrder(signInOut.BranchId));
            // Swaps the code back to host order before returning it. For example, wire bytes 00 01
            // deserialize on a little-endian host as 256 and are returned as 1.
            return IPAddress.HostToNetworkOrder(signInOut.header_obj.ErrorCode);
        }
        /// <summary>
        /// The sign-off reply is only parsed. Nothing is stored or forwarded.
        /// </summary>
        public void SIGN_OFF_REQUEST_OUT(byte[] buffer)
        {
            SIGNOFF_OUT signOutOut = (SIGNOFF_OUT)DataPacket.RawDeserialize(buffer, typeof(SIGNOFF_OUT));
        }
        /// <summary>
        /// Stores the system information reply. UPDATE_LOCALDB_IN and DOWNLOAD_REQUEST later read
        /// it back under the SYSTEM_INFORMATION_OUT key.
        /// </summary>
        public void SYSTEM_INFORMATION_OUT(byte[] buffer)
        {
            MS_SYSTEM_INFO_DATA SystemInformationOut = (MS_SYSTEM_INFO_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_SYSTEM_INFO_DATA));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(SystemInformationOut.header_obj.TransactionCode), SystemInformationOut, (k, v) => SystemInformationOut);


            // Reads back through the fixed SYSTEM_INFORMATION_OUT key. This finds the entry just
            // stored only when the reply's header code equals that enum value, and the cast
            // requires the stored object to be an MS_SYSTEM_INFO_DATA.
            MS_SYSTEM_INFO_DATA temp = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(short)DownloadType.SYSTEM_INFORMATION_OUT];
            // Convert.ToBoolean maps any non-zero error code to true, so after the negation
            // isRecPre is true only for error code 0.
            bool isRecPre = !Convert.ToBoolean(IPAddress.HostToNetworkOrder(temp.header_obj.ErrorCode));
            // Enum.GetName returns null for a status value that MarketStatus does not define, and
            // null prints as nothing in the concatenation.
            Console.WriteLine(isRecPre + "  Market Status ->  " + IPAddress.HostToNetworkOrder(SystemInformationOut.st_obj.Normal) + " : " + Enum.GetName(typeof(Structure.Enums.MarketStatus), IPAddress.HostToNetworkOrder(SystemInformationOut.st_obj.Normal)));
        }
        /// <summary>
        /// The partial system information is parsed and logged but not stored. It never replaces
        /// the full reply that later requests read back.
        /// </summary>
        public void PARTIAL_SYSTEM_INFORMATION(byte[] buffer)
        {
            MS_SYSTEM_INFO_DATA PARTIAL_SYSTEM_InformationOut = (MS_SYSTEM_INFO_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_SYSTEM_INFO_DATA));
            Console.WriteLine("PARTIAL_SYSTEM_INFORMATION Received");
        }
        /// <summary>
        /// UPDATE_LOCALDB_HEADER and UPDATE_LOCALDB_TRAILER only log. The records in between arrive
        /// as UPDATE_LOCALDB wrappers.
        /// </summary>
        public void UPDATE_LOCALDB_HEADER(byte[] buffer)
        {
            Console.WriteLine("UPDATE_LOCALDB START");
        }
        /// <summary>
        /// Unwraps one record of a local database update. The inner message starts 40 bytes into
        /// the buffer.
        /// </summary>
        public void UPDATE_LOCALDB(byte[] buffer)
        {
            // Deserializes the 40 bytes at offset 40 only to learn the inner transaction code.
            // Skip and Take do not throw on a short buffer: below 80 bytes they simply return
            // fewer bytes.
            Message_Header messageHeader = (Message_Header)DataPacket.RawDeserialize(buffer.Skip(40).Take(40).ToArray(), typeof(Message_Header));
            Console.WriteLine("Inner Trans Code  " + IPAddress.HostToNetworkOrder(messageHeader.TransactionCode) + " Count  " + ++count);
            // Passes everything from offset 40 onward back into CheckCase, so the inner header
            // sits at index 0 as every handler expects. For example, a 300-byte wrapper yields a
            // 260-byte inner buffer. An inner UPDATE_LOCALDB would be peeled again the same way.
            CheckCase(IPAddress.HostToNetworkOrder(messageHeader.TransactionCode), buffer.Skip(40).Take(buffer.Length - 40).ToArray());
        }
        /// <summary>
        /// Index master and index map records are deserialized and then discarded on return.
        /// Nothing is kept.
        /// </summary>
        public void BCAST_INDEX_MSTR_CHG(byte[] buffer)
        {
            MS_DOWNLOAD_INDEX index_mstr_chg = (MS_DOWNLOAD_INDEX)DataPacket.RawDeserialize(buffer, typeof(MS_DOWNLOAD_INDEX));

        }
        public void BCAST_INDEX_MAP_TABLE(byte[] buffer)
        {
            MS_DOWNLOAD_INDEX_MAP BCAST_INDEX_MAP_TABLE = (MS_DOWNLOAD_INDEX_MAP)DataPacket.RawDeserialize(buffer, typeof(MS_DOWNLOAD_INDEX_MAP));

        }
        public void UPDATE_LOCALDB_TRAILER(byte[] buffer)
        {
            Console.WriteLine("UPDATE LOCALDB Completed");
        }
        /// <summary>
        /// Logs each record of an exchange portfolio reply, and says so when MoreRecords reports
        /// that the list is complete.
        /// </summary>
        public void EXCH_PORTF_OUT(byte[] buffer)
        {
            EXCH_PORTFOLIO_RESP EXCH_PORTFOLIO = (EXCH_PORTFOLIO_RESP)DataPacket.RawDeserialize(buffer, typeof(EXCH_PORTFOLIO_RESP));

            // The loop bound is NoOfRecords swapped to host order. A count larger than the
            // prt_data array would index past its end and throw.
            for (int i = 0; i < IPAddress.HostToNetworkOrder(EXCH_PORTFOLIO.NoOfRecords); i++)
            {
                // Portfolio is decoded as ASCII without trimming, so padding bytes appear in the
                // log. DeleteFlag is printed as stored.
                Console.WriteLine("Token : " + IPAddress.HostToNetworkOrder(EXCH_PORTFOLIO.prt_data[i].Token) + ", Portfolio : " + Encoding.ASCII.GetString(EXCH_PORTFOLIO.prt_data[i].Portfolio) + ", LastUpdtDtTime : " + IPAddress.HostToNetworkOrder(EXCH_PORTFOLIO.prt_data[i].LastUpdtDtTime) + ", DeleteFlag : " + EXCH_PORTFOLIO.prt_data[i].DeleteFlag);
            }
            // Compared against 'N'. Any other value means more replies follow, and nothing extra
            // is printed.
            if (EXCH_PORTFOLIO.MoreRecords == 'N')
            {
                Console.WriteLine("PortFolio Download Complete Successfully...");
            }

        }
        /// <summary>
        /// HEADER_RECORD and TRAILER_RECORD only log. The message download itself arrives as
        /// DOWNLOAD_RECORD wrappers between them.
        /// </summary>
        public void HEADER_RECORD(byte[] buffer)
        {
            Console.WriteLine("Download START");
        }
        /// <summary>
        /// Same unwrapping as UPDATE_LOCALDB, except the inner header is read as
        /// INNER_MESSAGE_HEADER. It advances the same static count.
        /// </summary>
        public void DOWNLOAD_RECORD(byte[] buffer)
        {
            INNER_MESSAGE_HEADER messageHeader = (INNER_MESSAGE_HEADER)DataPacket.RawDeserialize(buffer.Skip(40).Take(40).ToArray(), typeof(INNER_MESSAGE_HEADER));
            Console.WriteLine("Inner Trans Code  " + IPAddress.HostToNetworkOrder(messageHeader.TransactionCode) + " Count  " + ++count);
            // The inner buffer goes back through CheckCase. Downloaded order and trade messages
            // therefore run the same handlers and client pushes as live ones.
            CheckCase(IPAddress.HostToNetworkOrder(messageHeader.TransactionCode), buffer.Skip(40).Take(buffer.Length - 40).ToArray());
        }
        public void TRAILER_RECORD(byte[] buffer)
        {
            Console.WriteLine("Download Completed");
        }
        // **************************** ORDER TR
        public void ORDER_ERROR_TR(byte[] buffer)
        {
            // The TR reject handlers only deserialize. CheckCase has already given the raw buffer
            // to OrderResponce, and the held order is left untouched.
            MS_OE_RESPONSE_TR order_errorTr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
        }

        public void ORDER_MOD_REJECT_TR(byte[] buffer)
        {
            MS_OE_RESPONSE_TR order_mod_rej_Tr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
        }
        public void ORDER_CANCEL_REJECT_TR(byte[] buffer)
        {
            MS_OE_RESPONSE_TR order_canc_reject_Tr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
        }
        /// <summary>
        /// Records a confirmed TR order in holder.HolderOrder, keyed by its order number.
        /// </summary>
        public void ORDER_CONFIRMATION_TR(byte[] buffer)
        {
            MS_OE_RESPONSE_TR order_confirmation_Tr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));

            // TryAdd does nothing when the order number is already held, so an existing entry
            // keeps the order type it was first stored with. The key goes through
            // DoubleEndianChange, the same conversion the trade and cancel handlers apply before
            // looking the order up.
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(order_confirmation_Tr.OrderNumber), new Structure.Order(Structure.OrderType.ORDER_CONFIRMATION_TR));
            // The indexer then sets the response on the held Order object. The entry therefore
            // carries the latest confirmation, and ORDER_MOD_IN_TR and ORDER_CANCEL_IN_TR copy
            // from it.
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(order_confirmation_Tr.OrderNumber)].MsOeResponseTr = order_confirmation_Tr;
        }

        /// <summary>
        /// Returns whole seconds from the fixed epoch built below up to date, with Math.Floor
        /// dropping the fraction. For example, 90.7 seconds after the epoch gives 90, and a date
        /// just before the epoch gives -1.
        /// </summary>
        public double ConvertToTimestamp(DateTime date)
        {
            System.TimeSpan diff = date - new DateTime(1980, 1, 1);
            return Math.Floor(diff.TotalSeconds);
        }

        /// <summary>
        /// Inverse of ConvertToTimestamp for whole seconds: 3600 returns the epoch plus one hour.
        /// </summary>
        public DateTime ConvertFromTimestamp(int timestamp)
        {
            DateTime time = new DateTime(1980, 1, 1);
            return time.AddSeconds(timestamp);
        }
        /// <summary>
        /// Handles a modification confirmation like a new confirmation. It inserts the order with
        /// type ORDER_CONFIRMATION_TR if absent, then overwrites the stored response so later
        /// cancels and modifications copy the modified price and volume.
        /// </summary>
        public void ORDER_MOD_CONFIRMATION_TR(byte[] buffer)
        {
            MS_OE_RESPONSE_TR order_mod_con_Tr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(order_mod_con_Tr.OrderNumber), new Structure.Order(Structure.OrderType.ORDER_CONFIRMATION_TR));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(order_mod_con_Tr.OrderNumber)].MsOeResponseTr = order_mod_con_Tr;
        }
        public void ORDER_CXL_CONFIRMATION_TR(byte[] buffer)
        {
            // CheckCase has already pushed this cancel confirmation to the client and, for
            // non-manual orders, to the strategy. This handler only updates holder.HolderOrder.
            MS_OE_RESPONSE_TR order_cxl_con_Tr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
            Structure.Order cancelled;
            // An order the program does not hold (e.g. placed before a restart) has nothing to remove.
            switch (holder.HolderOrder.TryGetValue(Logic.Instance.DoubleEndianChange(order_cxl_con_Tr.OrderNumber), out cancelled) ? cancelled.GetType() : 0)
            {
                // Each of the three recognised order types is removed the same way. Any other
                // stored type leaves HolderOrder unchanged.
                case Structure.OrderType.BOARD_LOT_IN:
                    Structure.Order order1;
                    holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(order_cxl_con_Tr.OrderNumber), out order1);
                    break;
                case Structure.OrderType.ORDER_CONFIRMATION_TR:
                    Structure.Order order2;
                    holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(order_cxl_con_Tr.OrderNumber), out order2);
                    break;
                case Structure.OrderType.SP_ORDER_CONFIRMATION:
                    Structure.Order order3;
                    holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(order_cxl_con_Tr.OrderNumber), out order3);
                    break;
            }
        }

        /// <summary>
        /// A TR price confirmation is stored exactly like an order confirmation: same order type,
        /// with the response overwritten.
        /// </summary>
        public void PRICE_CONFIRMATION_TR(byte[] buffer)
        {
            MS_OE_RESPONSE_TR priceConfTr = (MS_OE_RESPONSE_TR)DataPacket.RawDeserialize(buffer, typeof(MS_OE_RESPONSE_TR));
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(priceConfTr.OrderNumber), new Structure.Order(Structure.OrderType.ORDER_CONFIRMATION_TR));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(priceConfTr.OrderNumber)].MsOeResponseTr = priceConfTr;
        }

        /// <summary>
        /// Handles a TR trade. It routes the raw buffer by the stored order type and nnf, and
        /// removes the order once no volume remains.
        /// </summary>
        public void TRADE_CONFIRMATION_TR(byte[] buffer)
        {
            // Reads the double at byte 34 straight from the buffer. This value keys
            // Holder.holderOrderNNf, which CheckCase fills from byte 56 of TR order confirmations
            // and the two-leg and three-leg confirmations fill from OrderNumber1.
            double respOrderTrans = Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 34));
            long nnf;
            MS_TRADE_CONFIRM_TR trade_confirm_tr = (MS_TRADE_CONFIRM_TR)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM_TR));
            // orderType stays 0 when the response order number is not held.
            int orderType = 0;
            if (holder.HolderOrder.ContainsKey(Logic.Instance.DoubleEndianChange(trade_confirm_tr.ResponseOrderNumber)))
            {
                // This GetType is Order's own method returning an order-type code, not
                // Object.GetType. Its result is assigned to an int and switched against OrderType
                // constants.
                orderType = holder.HolderOrder[Logic.Instance.DoubleEndianChange(trade_confirm_tr.ResponseOrderNumber)].GetType();
            }
            switch (orderType)
            {
                // An order stored as BOARD_LOT_IN is removed on its first trade. Remaining volume
                // is not checked, and this handler pushes nothing for it.
                case Structure.OrderType.BOARD_LOT_IN:
                    Structure.Order order;
                    holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(trade_confirm_tr.ResponseOrderNumber), out order);
                    break;
                case Structure.OrderType.ORDER_CONFIRMATION_TR:

                    // TryGetValue leaves nnf at 0 when there is no entry. Since 0 % 1000 is 0, a
                    // miss takes the else branch and pushes with nnf 0.
                    Holder.holderOrderNNf.TryGetValue(respOrderTrans, out nnf);
                    // An nnf whose last three digits are 100 marks a manual order. For example,
                    // 4567100 becomes 4567000, and only the client is told, through the Etx
                    // variant of the push.
                    if (nnf % 1000 == 100)
                    {
                        nnf = nnf - 100;
                        ClientHandler.Instance.PushServerPacketWithEtx(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    else
                    {
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }

                    // NetworkToHostOrder performs the same swap as HostToNetworkOrder, so this
                    // yields the host value. Zero or less means nothing remains, and the order is
                    // removed after forwarding.
                    if (IPAddress.NetworkToHostOrder(trade_confirm_tr.RemainingVolume) <= 0)
                    {
                        Structure.Order order1;
                        holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(trade_confirm_tr.ResponseOrderNumber), out order1);
                    }

                    break;
                // Spread orders follow the same routing and removal as the single orders above.
                case Structure.OrderType.SP_ORDER_CONFIRMATION:

                    Holder.holderOrderNNf.TryGetValue(respOrderTrans, out nnf);
                    if (nnf % 1000 == 100)
                    {
                        nnf = nnf - 100;
                        ClientHandler.Instance.PushServerPacketWithEtx(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    else
                    {
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }

                    if (IPAddress.NetworkToHostOrder(trade_confirm_tr.RemainingVolume) <= 0)
                    {
                        Structure.Order order1;
                        holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(trade_confirm_tr.ResponseOrderNumber), out order1);
                    }

                    break;
            }
        }

        // **************************** ORDER OUT
        public void ORDER_ERROR_OUT(byte[] buffer)
        {
            // The forwarding for ORDER_ERROR_OUT happens in CheckCase. This handler only
            // deserializes.
            MS_OE_REQUEST order_error_Out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
        }
        public void PRICE_CONFIRMATION(byte[] buffer)
        {
            MS_OE_REQUEST price_conf_Out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
            // Non-TR confirmations store the request-shaped structure in MsOeRequest under type
            // BOARD_LOT_IN. ORDER_MOD_IN and ORDER_CANCEL_IN rebuild their requests from that
            // field.
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(price_conf_Out.OrderNumber), new Structure.Order(Structure.OrderType.BOARD_LOT_IN));
            // As with the TR handlers, an existing entry keeps its original type and only the
            // stored request is replaced.
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(price_conf_Out.OrderNumber)].MsOeRequest = price_conf_Out;
        }
        public void ORDER_CONFIRMATION_OUT(byte[] buffer)
        {
            MS_OE_REQUEST order_con_Out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(order_con_Out.OrderNumber), new Structure.Order(Structure.OrderType.BOARD_LOT_IN));
            // Same insert-then-overwrite as PRICE_CONFIRMATION, so a later trade finds the order
            // under type BOARD_LOT_IN.
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(order_con_Out.OrderNumber)].MsOeRequest = order_con_Out;
        }
        public void FREEZE_TO_CONTROL(byte[] buffer)
        {
            MS_OE_REQUEST freeze_to_control_Out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
            // The freeze message is kept only as the latest entry for its transaction code.
            // holder.HolderOrder is not touched.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(freeze_to_control_Out.header_obj.TransactionCode), freeze_to_control_Out, (k, v) => freeze_to_control_Out);
        }
        public void ORDER_MOD_REJ_OUT(byte[] buffer)
        {
            MS_OE_REQUEST order_mod_rej_out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
        }
        public void ORDER_MOD_CONFIRM_OUT(byte[] buffer)
        {
            MS_OE_REQUEST order_mod_con_out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(order_mod_con_out.OrderNumber), new Structure.Order(Structure.OrderType.BOARD_LOT_IN));
            // A modification confirmation refreshes the stored request, so a following
            // ORDER_MOD_IN starts from the modified fields.
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(order_mod_con_out.OrderNumber)].MsOeRequest = order_mod_con_out;
        }
        public void ORDER_CANCEL_CONFIRM_OUT(byte[] buffer)
        {
            // The cancel confirmation is read as the spread structure, and its OrderNumber1 is the
            // key removed from holder.HolderOrder. TryRemove leaves the map unchanged when the key
            // is missing.
            MS_SPD_OE_REQUEST spd_order_cxl_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            Order Order1;
            holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(spd_order_cxl_con_out.OrderNumber1), out Order1);
        }
        public void BATCH_ORDER_CANCEL(byte[] buffer)
        {
            MS_OE_REQUEST batch_order_cxl = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
            // A batch cancel is stored only by transaction code. The orders it affects stay in
            // holder.HolderOrder.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(batch_order_cxl.header_obj.TransactionCode), batch_order_cxl, (k, v) => batch_order_cxl);
        }
        public void ORDER_CXL_REJ_OUT(byte[] buffer)
        {
            MS_OE_REQUEST order_cxl_rej_out = (MS_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_OE_REQUEST));
        }
        public void TRADE_ERROR(byte[] buffer)
        {
            MS_TRADE_INQ_DATA trade_error = (MS_TRADE_INQ_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_INQ_DATA));
            // Trade error and trade cancel replies are each kept as the latest MS_TRADE_INQ_DATA
            // under their own transaction codes.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_error.header_obj.TransactionCode), trade_error, (k, v) => trade_error);
        }
        public void TRADE_CANCEL_OUT(byte[] buffer)
        {
            MS_TRADE_INQ_DATA trade_can_out = (MS_TRADE_INQ_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_INQ_DATA));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_can_out.header_obj.TransactionCode), trade_can_out, (k, v) => trade_can_out);
        }
        public void SP_ORDER_CXL_REJ_OUT(byte[] buffer)
        {
            // The spread reject and error handlers only deserialize. CheckCase has already passed
            // the buffer to OrderResponce.
            MS_SPD_OE_REQUEST sp_order_cxl_rej = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
        }
        public void SP_ORDER_ERROR_out(byte[] buffer)
        {
            MS_SPD_OE_REQUEST sp_order_error_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
        }
        public void SP_ORDER_MOD_CON_OUT(byte[] buffer)
        {
            MS_SPD_OE_REQUEST sp_order_mod_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            // Stores the spread order under type SP_ORDER_CONFIRMATION. That type later selects
            // the spread branch in TRADE_CONFIRMATION_TR and the removal in
            // ORDER_CXL_CONFIRMATION_TR.
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(sp_order_mod_out.OrderNumber1), new Structure.Order(Structure.OrderType.SP_ORDER_CONFIRMATION));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(sp_order_mod_out.OrderNumber1)].MsSpdOeRequest = sp_order_mod_out;
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(sp_order_mod_out.NnfField);
            // The 100 suffix is stripped so the client receives its own id, for example 2100
            // becomes 2000. Unlike the two-leg and three-leg handlers, the strategy is not pushed
            // in either case.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
            }
            // This push comes after the OrderResponce call that CheckCase already made with the
            // same buffer.
            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
        }
        public void SP_ORDER_MOD_REJ_OUT(byte[] buffer)
        {
            MS_SPD_OE_REQUEST sp_order_mod_rej_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
        }
        public void SP_ORDER_CXL_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST sp_cxl_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(sp_cxl_con_out.OrderNumber1), new Structure.Order(Structure.OrderType.SP_ORDER_CONFIRMATION));
            // The cancel confirmation is inserted or overwritten in holder.HolderOrder in the same
            // way as a confirmation. This handler removes nothing.
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(sp_cxl_con_out.OrderNumber1)].MsSpdOeRequest = sp_cxl_con_out;
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(sp_cxl_con_out.NnfField);
            // Same manual-suffix rule: a value such as 9100 is pushed as 9000, and other values
            // pass unchanged.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
            }
            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
        }

        public void SP_ORDER_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST sp_order_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            // New spread confirmations are stored by OrderNumber1, with the spread request kept in
            // MsSpdOeRequest. SP_ORDER_MOD_IN and SP_ORDER_CANCEL_IN copy from that field.
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(sp_order_con_out.OrderNumber1), new Structure.Order(Structure.OrderType.SP_ORDER_CONFIRMATION));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(sp_order_con_out.OrderNumber1)].MsSpdOeRequest = sp_order_con_out;
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(sp_order_con_out.NnfField);
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
            }
            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
        }

        public void TWOL_ORDER_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST twol_order_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            // Records the nnf in Holder.holderOrderNNf under OrderNumber1 before any suffix is
            // stripped. TRADE_CONFIRMATION_TR and TRADE_CONFIRMATION can then route later trades
            // on this order, and each strips the 100 again itself.
            Holder.holderOrderNNf[Logic.Instance.DoubleEndianChange(twol_order_con_out.OrderNumber1)] = (Int64)Logic.Instance.DoubleEndianChange(twol_order_con_out.NnfField);
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(twol_order_con_out.OrderNumber1), new Structure.Order(Structure.OrderType.SP_ORDER_CONFIRMATION));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(twol_order_con_out.OrderNumber1)].MsSpdOeRequest = twol_order_con_out;
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(twol_order_con_out.NnfField);
            // Manual orders go to the client only. Other orders go to the strategy first and then
            // to the client.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
        }
        public void THRL_ORDER_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST thrl_order_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            // Same recording as the two-leg handler. The stored value keeps its 100 suffix.
            Holder.holderOrderNNf[Logic.Instance.DoubleEndianChange(thrl_order_con_out.OrderNumber1)] = (Int64)Logic.Instance.DoubleEndianChange(thrl_order_con_out.NnfField);
            holder.HolderOrder.TryAdd(Logic.Instance.DoubleEndianChange(thrl_order_con_out.OrderNumber1), new Structure.Order(Structure.OrderType.SP_ORDER_CONFIRMATION));
            holder.HolderOrder[Logic.Instance.DoubleEndianChange(thrl_order_con_out.OrderNumber1)].MsSpdOeRequest = thrl_order_con_out;
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(thrl_order_con_out.NnfField);
            // Same routing rule as the two-leg confirmation, with a log line in the manual branch.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                Console.WriteLine(DateTime.Now + " Manual Order Canceled");
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }

        }

        public void TWOL_ORDER_ERROR(byte[] buffer)
        {
            MS_SPD_OE_REQUEST twol_order_error_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(twol_order_error_out.NnfField);
            // Errors on two-leg orders neither add nor remove held orders. Only the routing rule
            // applies.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                Console.WriteLine(DateTime.Now + " Manual Order Canceled");
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
        }
        public void THRL_ORDER_ERROR(byte[] buffer)
        {
            MS_SPD_OE_REQUEST thrl_order_error_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(thrl_order_error_out.NnfField);
            // Three-leg errors are routed the same way. CheckCase also passes this buffer to
            // OrderResponce first, which it does not do for two-leg errors.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                Console.WriteLine(DateTime.Now + " Manual Order Canceled");
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
        }

        public void TWOL_ORDER_CXL_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST twol_cxl_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(twol_cxl_con_out.NnfField);
            // Routing happens first, using the nnf carried in the cancelled order's structure.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                Console.WriteLine(DateTime.Now + " Manual Order Canceled");
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
            Structure.Order Order2;
            // The held order is removed only after both pushes, using OrderNumber1 converted the
            // same way as when it was stored.
            holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(twol_cxl_con_out.OrderNumber1), out Order2);
        }
        public void THRL_ORDER_CXL_CONFIRMATION(byte[] buffer)
        {
            MS_SPD_OE_REQUEST thrl_cxl_con_out = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(buffer, typeof(MS_SPD_OE_REQUEST));
            //** Manul Order
            long nnf = (Int64)Logic.Instance.DoubleEndianChange(thrl_cxl_con_out.NnfField);
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                Console.WriteLine(DateTime.Now + " Manual Order Canceled");
            }
            else
            {
                StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
            Structure.Order Order2;
            // Same removal for three-leg orders. The entry in Holder.holderOrderNNf stays in
            // place.
            holder.HolderOrder.TryRemove(Logic.Instance.DoubleEndianChange(thrl_cxl_con_out.OrderNumber1), out Order2);
        }
        public void ON_STOP_NOTIFICATION(byte[] buffer)
        {
            MS_TRADE_INQ_DATA on_stp_not = (MS_TRADE_INQ_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_INQ_DATA));
            // The stop notification is kept by transaction code. CheckCase has already forwarded
            // it through OrderResponce.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(on_stp_not.header_obj.TransactionCode), on_stp_not, (k, v) => on_stp_not);
        }
        public void TRADE_CONFIRMATION(byte[] buffer)
        {
            // Non-TR trade confirmation: looks up the nnf stored for the response order number and
            // pushes the raw buffer to the client only.
            MS_TRADE_CONFIRM trade_con = (MS_TRADE_CONFIRM)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM));

            // ResponseOrderNumber goes through DoubleEndianChange so it matches keys that were
            // written in the same converted form.
            double respOrderTrans = Logic.Instance.DoubleEndianChange(trade_con.ResponseOrderNumber);
            long nnf;

            // A miss leaves nnf at 0, which reaches the client push unchanged.
            Holder.holderOrderNNf.TryGetValue(respOrderTrans, out nnf);
            // Both branches push to the client. The manual branch differs only in removing the 100
            // suffix first, for example 7100 becomes 7000.
            if (nnf % 1000 == 100)
            {
                nnf = nnf - 100;
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }
            else
            {
                ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
            }

            Console.WriteLine("TRADE_CONFIRMATION 2222");
        }
        public void TRADE_MODIFY_CONFIRM(byte[] buffer)
        {
            MS_TRADE_CONFIRM trade_mod_con = (MS_TRADE_CONFIRM)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM));
            // Trade modify and cancel replies are stored by transaction code only.
            // holder.HolderOrder is not involved.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_mod_con.header_obj.TransactionCode), trade_mod_con, (k, v) => trade_mod_con);
        }
        public void TRADE_MODIFY_REJECT(byte[] buffer)
        {
            MS_TRADE_CONFIRM trade_mod_rej = (MS_TRADE_CONFIRM)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_mod_rej.header_obj.TransactionCode), trade_mod_rej, (k, v) => trade_mod_rej);
        }
        public void TRADE_CANCEL_CONFIRM(byte[] buffer)
        {
            MS_TRADE_CONFIRM trade_canc_con = (MS_TRADE_CONFIRM)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_canc_con.header_obj.TransactionCode), trade_canc_con, (k, v) => trade_canc_con);
        }
        public void TRADE_CANCEL_REJECT(byte[] buffer)
        {
            MS_TRADE_CONFIRM trade_cxl_rej = (MS_TRADE_CONFIRM)DataPacket.RawDeserialize(buffer, typeof(MS_TRADE_CONFIRM));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(trade_cxl_rej.header_obj.TransactionCode), trade_cxl_rej, (k, v) => trade_cxl_rej);
        }
        public void USER_ORDER_LIMIT_UPDATE_OUT(byte[] buffer)
        {
            MS_USER_ORDER_VAL_LIMIT_DATA user_ord_lim_update = (MS_USER_ORDER_VAL_LIMIT_DATA)DataPacket.RawDeserialize(buffer, typeof(MS_USER_ORDER_VAL_LIMIT_DATA));
            // Limit updates of the three shapes are each kept as the latest entry for their
            // transaction code in Holder.HolderDownload.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(user_ord_lim_update.header_obj.TransactionCode), user_ord_lim_update, (k, v) => user_ord_lim_update);
        }
        public void DEALER_LIMIT_UPDATE_OUT(byte[] buffer)
        {
            DEALER_ORD_LMT dealer_lim_update = (DEALER_ORD_LMT)DataPacket.RawDeserialize(buffer, typeof(DEALER_ORD_LMT));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(dealer_lim_update.header_obj.TransactionCode), dealer_lim_update, (k, v) => dealer_lim_update);
        }
        public void SPD_ORD_LIMIT_UPDATE_OUT(byte[] buffer)
        {
            SPD_ORD_LMT spd_ord_lim_update = (SPD_ORD_LMT)DataPacket.RawDeserialize(buffer, typeof(SPD_ORD_LMT));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(spd_ord_lim_update.header_obj.TransactionCode), spd_ord_lim_update, (k, v) => spd_ord_lim_update);
        }

        public void MKT_IDX_RPT_DATA(byte[] buffer)
        {
            MKT_IDX_RPT_DATA mktIdxRpt = (MKT_IDX_RPT_DATA)DataPacket.RawDeserialize(buffer, typeof(MKT_IDX_RPT_DATA));
            // Market, industry and sector index reports use different structures but the same
            // keep-latest store, keyed by transaction code.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(mktIdxRpt.header_obj.TransactionCode), mktIdxRpt, (k, v) => mktIdxRpt);
        }

        public void IND_IDX_RPT_DATA(byte[] buffer)
        {
            IND_IDX_RPT_DATA indIdxRpt = (IND_IDX_RPT_DATA)DataPacket.RawDeserialize(buffer, typeof(IND_IDX_RPT_DATA));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(indIdxRpt.header_obj.TransactionCode), indIdxRpt, (k, v) => indIdxRpt);
        }
        public void SECT_IDX_RPT_DATA(byte[] buffer)
        {
            SECT_IDX_RPT_DATA sectIdxRpt = (SECT_IDX_RPT_DATA)DataPacket.RawDeserialize(buffer, typeof(SECT_IDX_RPT_DATA));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(sectIdxRpt.header_obj.TransactionCode), sectIdxRpt, (k, v) => sectIdxRpt);
        }


        public void EX_PL_ENTRY_OUT(byte[] buffer)
        {
            EX_PL_REQUEST ex_pl_entry_out = (EX_PL_REQUEST)DataPacket.RawDeserialize(buffer, typeof(EX_PL_REQUEST));
            // The EX_PL replies share one structure, and each is kept as the latest for its
            // transaction code. Order state is not involved.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ex_pl_entry_out.header_obj.TransactionCode), ex_pl_entry_out, (k, v) => ex_pl_entry_out);
        }
        public void EX_PL_CONFIRMATION(byte[] buffer)
        {
            EX_PL_REQUEST ex_pl_con_out = (EX_PL_REQUEST)DataPacket.RawDeserialize(buffer, typeof(EX_PL_REQUEST));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ex_pl_con_out.header_obj.TransactionCode), ex_pl_con_out, (k, v) => ex_pl_con_out);
        }
        public void EX_PL_MOD_CONFIRMATION(byte[] buffer)
        {
            EX_PL_REQUEST ex_pl_mod_con = (EX_PL_REQUEST)DataPacket.RawDeserialize(buffer, typeof(EX_PL_REQUEST));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ex_pl_mod_con.header_obj.TransactionCode), ex_pl_mod_con, (k, v) => ex_pl_mod_con);
        }
        public void EX_PL_CXL_OUT(byte[] buffer)
        {
            EX_PL_REQUEST ex_pl_cxl_out = (EX_PL_REQUEST)DataPacket.RawDeserialize(buffer, typeof(EX_PL_REQUEST));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ex_pl_cxl_out.header_obj.TransactionCode), ex_pl_cxl_out, (k, v) => ex_pl_cxl_out);
        }
        public void EX_PL_CXL_CONFIRMATION(byte[] buffer)
        {
            EX_PL_REQUEST ex_pl_cxl_con_out = (EX_PL_REQUEST)DataPacket.RawDeserialize(buffer, typeof(EX_PL_REQUEST));
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ex_pl_cxl_con_out.header_obj.TransactionCode), ex_pl_cxl_con_out, (k, v) => ex_pl_cxl_con_out);
        }
        public void RPRT_MARKET_STATS_OUT_RPT(byte[] buffer)
        {
            MS_RP_HDR mkt_stats_rpt = (MS_RP_HDR)DataPacket.RawDeserialize(buffer, typeof(MS_RP_HDR));
            // Only the market statistics report header is kept, under its transaction code.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(mkt_stats_rpt.header_obj.TransactionCode), mkt_stats_rpt, (k, v) => mkt_stats_rpt);
        }


        //**** Call Auction
        public void NEG_ORDER_BY_CPID(byte[] buffer)
        {

        }
        public void CTRL_MSG_TO_TRADER(byte[] buffer)
        {
            MS_TRADER_INT_MSG ctrl_msg_to_traders = (MS_TRADER_INT_MSG)DataPacket.RawDeserialize(buffer, typeof(MS_TRADER_INT_MSG));
            // Trader control messages are kept by transaction code only.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(ctrl_msg_to_traders.header_obj.TransactionCode), ctrl_msg_to_traders, (k, v) => ctrl_msg_to_traders);
        }
        /// <summary>
        /// Empty handler. CheckCase still routes this code here, so it is not logged as invalid.
        /// </summary>
        public void SECURITY_OPEN_PRICE(byte[] buffer)
        {
        }
        // **** Broadcast response Structure
        public void BCAST_JRNL_VCT_MSG(byte[] buffer)
        {
            MS_BCAST_MESSAGE bcast_jrnl_vct_msg_out = (MS_BCAST_MESSAGE)DataPacket.RawDeserialize(buffer, typeof(MS_BCAST_MESSAGE));
            // The journal message is the only broadcast in this group that is stored.
            Holder.HolderDownload.AddOrUpdate(IPAddress.HostToNetworkOrder(bcast_jrnl_vct_msg_out.header_obj.TransactionCode), bcast_jrnl_vct_msg_out, (k, v) => bcast_jrnl_vct_msg_out);
        }
        /// <summary>
        /// The broadcast handlers with empty bodies exist so CheckCase accepts their codes silently
        /// instead of reaching the default log line.
        /// </summary>
        public void BC_OPEN_MESSAGE(byte[] buffer)
        {
        }
        public void BC_CLOSE_MESSAGE(byte[] buffer)
        {
        }
        public void BC_PREOPEN_SHUTDOWN_MSG(byte[] buffer)
        {
        }
        public void BC_CIRCUIT_CHECK(byte[] buffer)
        {
        }
        public void BC_NORMAL_MKT_PREOPEN_ENDED(byte[] buffer)
        {
        }

        public void MKT_MVMT_CM_OI_IN(byte[] buffer)
        {
        }
        public void BCAST_MBO_MBP_UPDATE(byte[] buffer)
        {
        }
        public void BCAST_MW_ROUND_ROBIN(byte[] buffer)
        {
        }
        public void BCAST_TICKER_AND_MKT_INDEX(byte[] buffer)
        {
        }

        public void BCAST_INDUSTRY_INDEX_UPDATE(byte[] buffer)
        {

        }


        public void BCAST_SYSTEM_INFORMATION_OUT(byte[] buffer)
        {
        }
        public void BCAST_ONLY_MBP(byte[] buffer)
        {
        }
        public void BCAST_SECURITY_STATUS_CHG_PREOPEN(byte[] buffer)
        {
        }
        public void BCAST_SPD_MBP_DELTA(byte[] buffer)
        {
        }
        public void BCAST_SECURITY_MSTR_CHG(byte[] buffer)
        {
            // The master and status change broadcasts are deserialized and discarded. Nothing is
            // stored.
            MS_SECURITY_UPDATE_INFO secChgPbj = (MS_SECURITY_UPDATE_INFO)DataPacket.RawDeserialize(buffer, typeof(MS_SECURITY_UPDATE_INFO));
        }
        public void BCAST_PART_MSTR_CHG(byte[] buffer)
        {
            PARTICIPANT_UPDATE_INFO partMstChgOut = (PARTICIPANT_UPDATE_INFO)DataPacket.RawDeserialize(buffer, typeof(PARTICIPANT_UPDATE_INFO));
        }
        public void BCAST_SECURITY_STATUS_CHG(byte[] buffer)
        {
            MS_SECURITY_STATUS_UPDATE_INFO securityStatChgOut = (MS_SECURITY_STATUS_UPDATE_INFO)DataPacket.RawDeserialize(buffer, typeof(MS_SECURITY_STATUS_UPDATE_INFO));
        }
        public void BCAST_INSTR_MSTR_CHG(byte[] buffer)
        {
            MS_INSTRUMENT_UPDATE_INFO instMstChgOut = (MS_INSTRUMENT_UPDATE_INFO)DataPacket.RawDeserialize(buffer, typeof(MS_INSTRUMENT_UPDATE_INFO));
        }
        public void BCAST_TURNOVER_EXCEEDED(byte[] buffer)
        {
        }
        public void BROADCAST_BROKER_REACTIVATED(byte[] buffer)
        {
        }

        // Request Code

        public void SIGN_ON_REQUEST_IN(string newPassword)
        {
            // Both passwords are masked in the log. The real values go only into the packet.
            Console.WriteLine("OldPassword: ********");
            Console.WriteLine("newPassword: ********");
            // Resets the sequence so the pre-increment below numbers the sign-on packet 1.
            // SYSTEM_INFORMATION_IN then continues from that count.
            Logic.Instance.SeqNo = 0;
            // Numeric fields are swapped into network order. Strings are padded with spaces to
            // their field width, for example "AB" in a five-byte field becomes "AB" plus three
            // spaces. Most are upper-cased, but the passwords are not. PadRight never shortens, so
            // a longer value yields more bytes than its field width.
            MS_SIGNON signOnIn = new MS_SIGNON
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.Sign_On, "", Marshal.SizeOf(typeof(MS_SIGNON))),
                UserId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                Password = Encoding.ASCII.GetBytes(Global.Instance.TapPassword.PadRight(8)),
                TraderName = Encoding.ASCII.GetBytes("".ToUpper().PadRight(26)),
                LastPasswordChangeDate = IPAddress.NetworkToHostOrder(0),
                BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                VersionNumber = IPAddress.NetworkToHostOrder(Global.Instance.Version),
                Batch2StartTime = IPAddress.NetworkToHostOrder(0),
                HostSwitchContext = Convert.ToByte(' '),
                Colour = Encoding.ASCII.GetBytes("".ToUpper().PadRight(50)),
                UserType = IPAddress.NetworkToHostOrder((short)0),
                SequenceNumber = IPAddress.NetworkToHostOrder(0),
                WsClassName = Encoding.ASCII.GetBytes(Global.Instance.WsClassName.ToUpper().PadRight(14)),
                BrokerStatus = Convert.ToByte(' '),
                ShowIndex = Convert.ToByte(' '),
                st_brk_elig_prmk_obj = new ST_BROKER_ELIGIBILITY_PER_MKT() { market = Convert.ToByte('0') },
                MemberType = IPAddress.NetworkToHostOrder((short)0),
                ClearingStatus = Convert.ToByte(' '),
                BrokerName = Encoding.ASCII.GetBytes(Global.Instance.BrokerName.ToUpper().PadRight(25)),
                NewPassword = Encoding.ASCII.GetBytes(newPassword.PadRight(8))
            };

            // The prefix length comes from the marshalled size of the finished structure, so it is
            // built only after signOnIn is complete.
            StrPacketFormate StructdataPa = GetStrPacketFormate(Marshal.SizeOf(signOnIn));
            // Pre-increments the counter, so after the reset above this packet carries 1. Once the
            // counter reaches int.MaxValue, 1 is used instead of overflowing.
            StructdataPa.SequenceNumber = IPAddress.NetworkToHostOrder((Logic.Instance.SeqNo >= int.MaxValue) ? 1 : ++Logic.Instance.SeqNo);
            // Prefix and body are joined before hashing because the digest must cover the finished
            // bytes.
            var tempRec = DataPacket.RawSerialize(StructdataPa).Concat(DataPacket.RawSerialize(signOnIn)).ToArray();
            // The MD5 of every byte from index 24 to the end is written over bytes 8 to 23 of the
            // same array. Changing any byte from 24 onward after this line would leave the digest
            // stale.
            Md5Hash.ComputeHash(tempRec.Skip(24).Take(tempRec.Length - 24).ToArray()).CopyTo(tempRec, 8);
            // Sent straight on the socket rather than through Holder._OrderQueue.
            OsCore.Connectionsocket.Send(tempRec);
            // Uses up one invitation. SYSTEM_INFORMATION_IN does the same after its own direct
            // send.
            Logic.Instance.InvitationCount--;
        }

        public void SIGN_OFF_REQUEST_IN()
        {
            // A sign-off is a header alone: the length passed is 40 and no body follows.
            Message_Header signOffHeader = GetHeader((int)OsCore.TransactionCode.Sign_Off, "", 40);
            StrPacketFormate StructdataPa = GetStrPacketFormate(Marshal.SizeOf(signOffHeader));
            var mybuf = DataPacket.RawSerialize(StructdataPa).Concat(DataPacket.RawSerialize(signOffHeader)).ToArray();
            // Queued without a sequence number or MD5 stamp, unlike the two direct sends.
            Holder._OrderQueue.Enqueue(mybuf);
        }

        public void SYSTEM_INFORMATION_IN()
        {
            // The portfolio time sent is 1, swapped into network order inside
            // GetMS_SYSTEM_INFO_REQ.
            int lastUpdatePortfolioTime = 1;
            MS_SYSTEM_INFO_REQ sysInfoIn = GetMS_SYSTEM_INFO_REQ(lastUpdatePortfolioTime);
            StrPacketFormate StructdataPa = GetStrPacketFormate(Marshal.SizeOf(sysInfoIn));
            // Same wrap-around sequence as SIGN_ON_REQUEST_IN. It is assigned before serializing,
            // so the number is in the bytes that get hashed and sent.
            StructdataPa.SequenceNumber = IPAddress.NetworkToHostOrder((Logic.Instance.SeqNo >= int.MaxValue) ? 1 : ++Logic.Instance.SeqNo);
            var tem = DataPacket.RawSerialize(StructdataPa).Concat(DataPacket.RawSerialize(sysInfoIn)).ToArray();
            // Same MD5 stamp over bytes 24 onward, written at offset 8, after the buffer is
            // complete.
            Md5Hash.ComputeHash(tem.Skip(24).Take(tem.Length - 24).ToArray()).CopyTo(tem, 8);
            Console.WriteLine("SYSTEM_INFORMATION_IN");

            // These lines print fields still in network order. On a little-endian host a header
            // value sent as bytes 00 01 therefore prints as 256.
            Console.WriteLine("ErrorCode " + sysInfoIn.header_obj.ErrorCode);
            Console.WriteLine("LogTime " + sysInfoIn.header_obj.LogTime);
            Console.WriteLine("MessageLength " + sysInfoIn.header_obj.MessageLength);
            Console.WriteLine("TraderId " + sysInfoIn.header_obj.TraderId);
            Console.WriteLine("TransactionCode " + sysInfoIn.header_obj.TransactionCode);

            Console.WriteLine("LastUpdatePortfolioTime " + sysInfoIn.LastUpdatePortfolioTime);

            Console.WriteLine("Length " + StructdataPa.Length);
            Console.WriteLine("MsgCount " + StructdataPa.MsgCount);
            Console.WriteLine("ResrvSequenceNumber " + StructdataPa.ResrvSequenceNumber);
            Console.WriteLine("SequenceNumber " + StructdataPa.SequenceNumber);
            // Sent directly and then counted against InvitationCount, as in the sign-on.
            OsCore.Connectionsocket.Send(tem);
            Logic.Instance.InvitationCount--;
        }
        public void EXCH_PORTF_IN()
        {
            // A last-update time of 0 is sent, swapped into network order.
            int lastUpdateDateTime = 0;
            EXCH_PORFOLIO_REQ exchPortIn = new EXCH_PORFOLIO_REQ
            {
                header_obj = GetHeader(1775, "", Marshal.SizeOf(typeof(EXCH_PORFOLIO_REQ))),
                LastUpdateDtTime = IPAddress.NetworkToHostOrder(lastUpdateDateTime)
            };
            // Prefix and body are joined and queued in one step. No sequence number or hash is
            // applied here.
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(exchPortIn))).Concat(DataPacket.RawSerialize(exchPortIn)).ToArray());
        }
        public void UPDATE_LOCALDB_IN()
        {
            // Builds the local database request with every last-update time 0 and the open-orders
            // byte set to 'N'.
            MS_UPDATE_LOCAL_DATABASE locDBIn = new MS_UPDATE_LOCAL_DATABASE
            {
                header_obj = GetHeader((int)DownloadType.UPDATE_LOCALDB_IN, "", Marshal.SizeOf(typeof(MS_UPDATE_LOCAL_DATABASE))),
                RequestForOpenOrdersMessage = Convert.ToByte('N'),
                LastUpdateIndexTime = IPAddress.NetworkToHostOrder(0),
                LastUpdateInstrumentTime = IPAddress.NetworkToHostOrder(0),
                LastUpdateParticipantTime = IPAddress.NetworkToHostOrder(0),
                LastUpdateSecurityTime = IPAddress.NetworkToHostOrder(0)
            };
            // Requires the SYSTEM_INFORMATION_OUT reply to be in Holder.HolderDownload already.
            // The lookup fails when it is absent.
            MS_SYSTEM_INFO_DATA temp = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(short)DownloadType.SYSTEM_INFORMATION_OUT];
            // Normal is copied directly from the received structure; both sides are in network
            // order, so no swap is needed. The other three statuses are set to 0.
            locDBIn.st_ex_obj.Normal = temp.st_ex_obj.Normal;
            locDBIn.st_ex_obj.Auction = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_ex_obj.Oddlot = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_ex_obj.Spot = IPAddress.NetworkToHostOrder((short)0);

            MS_SYSTEM_INFO_DATA temp1 = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(short)DownloadType.SYSTEM_INFORMATION_OUT];
            // The same stored reply is read again for each status group, and only Normal is
            // carried over.
            locDBIn.st_obj.Normal = temp1.st_obj.Normal;
            locDBIn.st_obj.Auction = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_obj.Oddlot = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_obj.Spot = IPAddress.NetworkToHostOrder((short)0);

            MS_SYSTEM_INFO_DATA temp2 = (MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(short)DownloadType.SYSTEM_INFORMATION_OUT];
            // Third status group, filled the same way as the two above.
            locDBIn.st_pl_obj.Normal = temp2.st_pl_obj.Normal;
            locDBIn.st_pl_obj.Auction = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_pl_obj.Oddlot = IPAddress.NetworkToHostOrder((short)0);
            locDBIn.st_pl_obj.Spot = IPAddress.NetworkToHostOrder((short)0);
            // Queued with a prefix sized by Marshal.SizeOf of the finished request.
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(locDBIn))).Concat(DataPacket.RawSerialize(locDBIn)).ToArray());
        }
        public void DOWNLOAD_REQUEST()
        {
            MS_MESSAGE_DOWNLOAD REQ_DOWNLOAD = new MS_MESSAGE_DOWNLOAD();
            // The sequence number is a fixed constant, swapped into network order.
            REQ_DOWNLOAD.SequenceNumber = IPAddress.NetworkToHostOrder(1105888127L);
            REQ_DOWNLOAD.header_obj.TransactionCode = IPAddress.NetworkToHostOrder((short)DownloadType.DOWNLOAD_REQUEST);
            REQ_DOWNLOAD.header_obj.LogTime = IPAddress.NetworkToHostOrder(0);
            // Takes the first AlphaChar byte of the stored system information reply, turns it into
            // a one-character string, upper-cases it and pads it to two. A stored 'a' becomes the
            // bytes 'A' and a space. Like UPDATE_LOCALDB_IN, this needs that reply to be stored
            // first.
            REQ_DOWNLOAD.header_obj.AlphaChar = Encoding.ASCII.GetBytes(Convert.ToChar(((MS_SYSTEM_INFO_DATA)Holder.HolderDownload[(short)DownloadType.SYSTEM_INFORMATION_OUT]).header_obj.AlphaChar[0]).ToString(System.Globalization.CultureInfo.InvariantCulture).ToUpper().PadRight(2));
            REQ_DOWNLOAD.header_obj.TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId);
            REQ_DOWNLOAD.header_obj.ErrorCode = IPAddress.NetworkToHostOrder((short)0);
            REQ_DOWNLOAD.header_obj.Timestamp = Encoding.ASCII.GetBytes("0".ToUpper().PadRight(8));
            REQ_DOWNLOAD.header_obj.TimeStamp1 = Encoding.ASCII.GetBytes("0".ToUpper().PadRight(8));
            REQ_DOWNLOAD.header_obj.TimeStamp2 = Encoding.ASCII.GetBytes("0".ToUpper().PadRight(8));
            // MessageLength is the marshalled size of the whole request. Convert.ToInt16 throws if
            // that size exceeds short.MaxValue.
            REQ_DOWNLOAD.header_obj.MessageLength = IPAddress.NetworkToHostOrder(Convert.ToInt16(Marshal.SizeOf(REQ_DOWNLOAD)));

            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(REQ_DOWNLOAD))).Concat(DataPacket.RawSerialize(REQ_DOWNLOAD)).ToArray());
        }
        // ******************************* Order Entry************8
        public void BOARD_LOT_IN(C_LotIN objR)
        {
            // Builds a new regular-lot order from the client request, with fixed defaults for
            // fields the client does not supply: book type 3, pro/client 2, and STOrderFlagIn from
            // bits 3 and 5 (8 + 32 = 40). TotalVolumeRemaining starts equal to Volume. nnffield
            // carries the client id, converted to double and then through DoubleEndianChange. The
            // confirmation handlers read that field back as the nnf that routes replies to this
            // client.
            MS_OE_REQUEST BOARD_LOT_IN = new MS_OE_REQUEST
            {
                header_obj = new Message_Header
                {
                    TransactionCode = IPAddress.NetworkToHostOrder((short)OsCore.TransactionCode.BOARD_LOT_IN),
                    LogTime = IPAddress.NetworkToHostOrder(0),
                    AlphaChar = Encoding.ASCII.GetBytes("".ToUpper().PadRight(2)),
                    TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                    ErrorCode = IPAddress.NetworkToHostOrder((short)0),
                    Timestamp = new byte[8],
                    TimeStamp1 = new byte[8],
                    TimeStamp2 = new byte[8],
                    MessageLength = IPAddress.NetworkToHostOrder(Convert.ToInt16(Marshal.SizeOf(typeof(MS_OE_REQUEST))))
                },
                ParticipantType = Convert.ToByte('C'),
                CompetitorPeriod = IPAddress.NetworkToHostOrder((short)0),
                SolicitorPeriod = IPAddress.NetworkToHostOrder((short)0),
                Modified_CancelledBy = Convert.ToByte(' '),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                CounterPartyBrokerId = Encoding.ASCII.GetBytes("".ToUpper().PadRight(5)),
                CloseoutFlag = Convert.ToByte(' '),
                OrderType = Convert.ToByte(' '),
                OrderNumber = Convert.ToByte(' '),
                BookType = IPAddress.NetworkToHostOrder((short)3),
                DisclosedVolume = IPAddress.NetworkToHostOrder(0),
                DisclosedVolumeRemaining = IPAddress.NetworkToHostOrder(0),
                VolumeFilledToday = IPAddress.NetworkToHostOrder(0),
                GoodTillDate = IPAddress.NetworkToHostOrder((short)0),
                EntryDateTime = IPAddress.NetworkToHostOrder((short)0),
                MinimumFill_AONVolumel = IPAddress.NetworkToHostOrder(0),
                LastModified = IPAddress.NetworkToHostOrder((short)0),
                st_ord_flg_obj = new ST_ORDER_FLAGS
                {
                    STOrderFlagIn = Logic.Instance.GetBitsToByteValue(0, 0, 0, 1, 0, 1, 0, 0),
                    STOrderFlagOut = Logic.Instance.GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0)
                },
                Settlor = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                Pro_ClientIndicator = IPAddress.NetworkToHostOrder((short)2),
                SettlementPeriod = IPAddress.NetworkToHostOrder(Global.Instance.SettlementPeriod),
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                GiveupFlag1 = Convert.ToByte('P'),
                nnffield = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
                mkt_replay = IPAddress.NetworkToHostOrder((short)0),

                TokenNo = IPAddress.NetworkToHostOrder(objR.TokenNo),
                contract_obj = new CONTRACT_DESC
                {
                    InstrumentName = Encoding.ASCII.GetBytes(objR.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes(objR.contract_obj.Symbol.ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(objR.contract_obj.ExpiryDate),
                    StrikePrice = IPAddress.NetworkToHostOrder(objR.contract_obj.StrikePrice),
                    OptionType = Encoding.ASCII.GetBytes(objR.contract_obj.OptionType.ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder(objR.contract_obj.CALevel)
                },
                AccountNumber = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                Buy_SellIndicator = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator),
                Volume = IPAddress.NetworkToHostOrder(objR.Volume),
                TotalVolumeRemaining = IPAddress.NetworkToHostOrder(objR.Volume),
                Price = IPAddress.NetworkToHostOrder(objR.Price),
                TriggerPrice = IPAddress.NetworkToHostOrder(objR.TriggerPrice),
                Open_Close = objR.Open_Close,
                BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
            };



            // Queued with a prefix sized by Marshal.SizeOf of the body.
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(BOARD_LOT_IN))).Concat(DataPacket.RawSerialize(BOARD_LOT_IN)).ToArray());
        }



        public void BOARD_LOT_IN_TR(C_LotIN objR)
        {
            Console.WriteLine("BOARD_LOT_IN_TR");
            // TR orders use MS_OE_REQUEST_TR, which carries TransactionCode itself instead of a
            // Message_Header. STOrderFlagIn sets only bit 3 (value 8), and the book type is 1.
            MS_OE_REQUEST_TR request = new MS_OE_REQUEST_TR
            {
                TransactionCode = IPAddress.NetworkToHostOrder((short)OsCore.TransactionCode.BOARD_LOT_IN_TR),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                BookType = IPAddress.NetworkToHostOrder((short)1),
                GoodTillDate = IPAddress.NetworkToHostOrder(0),
                st_ord_flg_obj = new ST_ORDER_FLAGS
                {
                    STOrderFlagIn = Logic.Instance.GetBitsToByteValue(0, 0, 0, 1, 0, 0, 0, 0),
                    STOrderFlagOut = Logic.Instance.GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0)
                },
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },

                TokenNo = IPAddress.NetworkToHostOrder(objR.TokenNo),
                Contr_dec_tr_Obj = new CONTRACT_DESC_TAKEOVER
                {
                    InstrumentName = Encoding.ASCII.GetBytes(objR.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes(objR.contract_obj.Symbol.ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(objR.contract_obj.ExpiryDate),
                    StrikePrice = IPAddress.NetworkToHostOrder(objR.contract_obj.StrikePrice),
                    OptionType = Encoding.ASCII.GetBytes(objR.contract_obj.OptionType.ToUpper().PadRight(2)),
                },
                AccountNumber = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                Buy_SellIndicator = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator),
                DisclosedVolume = IPAddress.NetworkToHostOrder(objR.DisclosedVolume),
                Volume = IPAddress.NetworkToHostOrder(objR.Volume),
                Price = IPAddress.NetworkToHostOrder(objR.Price),
                Open_Close = objR.Open_Close,
                UserId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                Settlor = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                Pro_ClientIndicator = IPAddress.NetworkToHostOrder((short)2),
                nnffield = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
            };
            // Prints the price swapped back to host order, showing the value placed in the packet.
            Console.WriteLine("2000 price -> " + IPAddress.HostToNetworkOrder(request.Price));

            // Serialized first so the body's byte length can size the prefix.
            var buf = DataPacket.RawSerialize(request);

            // Length is the body length plus a fixed 26, rather than Marshal.SizeOf of the prefix
            // as in GetStrPacketFormate. For example, a 100-byte body gives 126.
            StrPacketFormate p = new StrPacketFormate
            {
                Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
            };

            // Prefix bytes come first, then the body, as in every queued request.
            var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();

            Holder._OrderQueue.Enqueue(sendbuf);
        }

        public void SP_BOARD_LOT_IN(C_Spread_lot_In objR)
        {
            // Spread order: the initializer sets leg one and a partial second leg, and the lines
            // after it finish leg two. Both legs set STOrderFlagIn from bit 3 only (value 8). Each
            // leg's remaining volume starts equal to the client volume.
            MS_SPD_OE_REQUEST SP_BOARD_LOT_IN = new MS_SPD_OE_REQUEST
            {
                header_obj = new Message_Header
                {
                    TransactionCode = IPAddress.NetworkToHostOrder((short)OsCore.TransactionCode.SP_BOARD_LOT_IN),
                    LogTime = IPAddress.NetworkToHostOrder(0),
                    AlphaChar = Encoding.ASCII.GetBytes("".ToUpper().PadRight(2)),
                    TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                    ErrorCode = IPAddress.NetworkToHostOrder((short)0),
                    Timestamp = new byte[8],
                    TimeStamp1 = new byte[8],
                    TimeStamp2 = new byte[8],
                    MessageLength = IPAddress.NetworkToHostOrder(Convert.ToInt16(Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST))))
                },
                ParticipantType1 = Convert.ToByte(' '),
                CompetitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                SolicitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                ModCxlBy1 = Convert.ToByte(' '),
                OrderType1 = IPAddress.NetworkToHostOrder((short)0),
                OrderNumber1 = 0,
                BookType1 = IPAddress.NetworkToHostOrder((short)1),
                DisclosedVol1 = IPAddress.NetworkToHostOrder(0),
                DisclosedVolRemaining1 = IPAddress.NetworkToHostOrder(0),
                TotalVolRemaining1 = IPAddress.NetworkToHostOrder(objR.Volume),
                VolumeFilledToday1 = IPAddress.NetworkToHostOrder(0),
                TriggerPrice1 = IPAddress.NetworkToHostOrder(0),
                GoodTillDate1 = IPAddress.NetworkToHostOrder(0),
                EntryDateTime1 = IPAddress.NetworkToHostOrder(0),
                MinFillAon1 = IPAddress.NetworkToHostOrder(0),
                LastModified1 = IPAddress.NetworkToHostOrder(0),
                st_ord_flg_obj = new ST_ORDER_FLAGS
                {
                    STOrderFlagIn = GetBitsToByteValue(0, 0, 0, 1, 0, 0, 0, 0),
                    STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0)
                },
                BranchId1 = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId1 = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId1 = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                Settlor1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                ProClient1 = IPAddress.NetworkToHostOrder((short)2),
                SettlementPeriod1 = IPAddress.NetworkToHostOrder((short)10),
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                NnfField = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
                MktReplay = IPAddress.NetworkToHostOrder((Int64)0),
                PriceDiff = IPAddress.NetworkToHostOrder(10),
                leg2 = new MS_SPD_LEG_INFO
                {
                    DisclosedVol2 = IPAddress.NetworkToHostOrder(0),
                    DisclosedVolRemaining2 = IPAddress.NetworkToHostOrder(0),
                    TotalVolRemaining2 = IPAddress.NetworkToHostOrder(objR.Volume),
                    VolumeFilledToday2 = IPAddress.NetworkToHostOrder(0),
                    Price2 = IPAddress.NetworkToHostOrder(0),
                    TriggerPrice2 = IPAddress.NetworkToHostOrder(0),
                    MinFillAon2 = IPAddress.NetworkToHostOrder(0),
                    st_ord_flg_obj2 = new ST_ORDER_FLAGS
                    {
                        STOrderFlagIn = GetBitsToByteValue(0, 0, 0, 1, 0, 0, 0, 0),
                        STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0)
                    },
                    objadd = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                },
                Token1 = IPAddress.NetworkToHostOrder(objR.TokenNo),
                ReasonCode1 = IPAddress.NetworkToHostOrder(objR.ReasonCode),
                ms_oe_obj = new CONTRACT_DESC
                {
                    InstrumentName = Encoding.ASCII.GetBytes(objR.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes(objR.contract_obj.Symbol.ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(objR.contract_obj.ExpiryDate),
                    StrikePrice = IPAddress.NetworkToHostOrder(objR.contract_obj.StrikePrice),
                    OptionType = Encoding.ASCII.GetBytes(objR.contract_obj.OptionType.ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder(objR.contract_obj.CALevel)
                },
                AccountNumber1 = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                BuySell1 = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator),
                Volume1 = IPAddress.NetworkToHostOrder(objR.Volume),
                Price1 = IPAddress.NetworkToHostOrder(objR.Price),
                OpenClose1 = Convert.ToByte(objR.Open_Close),
            };
            // Replaces the PriceDiff of 10 set in the initializer with the client's value.
            SP_BOARD_LOT_IN.PriceDiff = IPAddress.NetworkToHostOrder(objR.PriceDiff);
            // The initializer left leg two without token, contract, side, volume or open/close.
            // These assignments fill them in on the local structure before it is serialized.
            SP_BOARD_LOT_IN.leg2.token = IPAddress.NetworkToHostOrder(objR.obj_leg2.token);
            SP_BOARD_LOT_IN.leg2.ms_oe_obj = new CONTRACT_DESC
            {
                InstrumentName = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                Symbol = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.Symbol.ToUpper().PadRight(10)),
                ExpiryDate = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.ExpiryDate),
                StrikePrice = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.StrikePrice),
                OptionType = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.OptionType.ToUpper().PadRight(2)),
                CALevel = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.CALevel)
            };
            SP_BOARD_LOT_IN.leg2.BuySell2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.BuySell2);
            SP_BOARD_LOT_IN.leg2.Volume2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2);
            SP_BOARD_LOT_IN.leg2.OpenClose2 = Convert.ToByte(objR.obj_leg2.OpenClose2);


            // Serialized after all the leg-two edits so they are included.
            var buf = DataPacket.RawSerialize(SP_BOARD_LOT_IN);


            // Same body-length-plus-26 prefix as BOARD_LOT_IN_TR.
            StrPacketFormate p = new StrPacketFormate
            {
                Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
            };

            var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();

            Holder._OrderQueue.Enqueue(sendbuf);
        }
        public void TWOL_BOARD_LOT_IN(C_Spread_lot_In objR)
        {
            // Two-leg order built in one initializer. Both legs take their order flags from the
            // caller instead of computing them, and each leg's remaining volume starts equal to
            // that leg's own volume.
            MS_SPD_OE_REQUEST TWOLG_BOARD_LOT_IN = new MS_SPD_OE_REQUEST
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.TWOLEG_BOARD_LOT_IN, "", Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST))),
                ParticipantType1 = Convert.ToByte(' '),
                CompetitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                SolicitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                ModCxlBy1 = Convert.ToByte(' '),
                OrderType1 = IPAddress.NetworkToHostOrder((short)0),
                OrderNumber1 = 0,
                BookType1 = IPAddress.NetworkToHostOrder((short)1),
                DisclosedVol1 = IPAddress.NetworkToHostOrder(0),
                DisclosedVolRemaining1 = IPAddress.NetworkToHostOrder(0),
                VolumeFilledToday1 = IPAddress.NetworkToHostOrder(0),
                TriggerPrice1 = IPAddress.NetworkToHostOrder(0),
                GoodTillDate1 = IPAddress.NetworkToHostOrder(0),
                EntryDateTime1 = IPAddress.NetworkToHostOrder(0),
                MinFillAon1 = IPAddress.NetworkToHostOrder(0),
                LastModified1 = IPAddress.NetworkToHostOrder(0),
                st_ord_flg_obj = objR.st_ordFlg,
                BranchId1 = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId1 = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId1 = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                Settlor1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                ProClient1 = IPAddress.NetworkToHostOrder((short)2),
                SettlementPeriod1 = IPAddress.NetworkToHostOrder((short)10),
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                NnfField = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
                MktReplay = IPAddress.NetworkToHostOrder((long)0),
                leg2 = new MS_SPD_LEG_INFO
                {
                    token = IPAddress.NetworkToHostOrder(objR.obj_leg2.token),
                    ms_oe_obj = new CONTRACT_DESC
                    {
                        InstrumentName = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                        Symbol = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.Symbol.ToUpper().PadRight(10)),
                        ExpiryDate = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.ExpiryDate),
                        StrikePrice = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.StrikePrice),
                        OptionType = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.OptionType.ToUpper().PadRight(2)),
                        CALevel = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.CALevel)
                    },
                    BuySell2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.BuySell2),
                    Volume2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2),
                    OpenClose2 = Convert.ToByte(objR.obj_leg2.OpenClose2),
                    TotalVolRemaining2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2),
                    DisclosedVol2 = IPAddress.NetworkToHostOrder(0),
                    DisclosedVolRemaining2 = IPAddress.NetworkToHostOrder(0),
                    VolumeFilledToday2 = IPAddress.NetworkToHostOrder(0),
                    Price2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Price2),
                    TriggerPrice2 = IPAddress.NetworkToHostOrder(0),
                    MinFillAon2 = IPAddress.NetworkToHostOrder(0),
                    st_ord_flg_obj2 = objR.obj_leg2.st_ordFlg,
                    objadd = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                },
                Token1 = IPAddress.NetworkToHostOrder(objR.TokenNo),
                ReasonCode1 = IPAddress.NetworkToHostOrder(objR.ReasonCode),
                ms_oe_obj = new CONTRACT_DESC
                {
                    InstrumentName = Encoding.ASCII.GetBytes(objR.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes(objR.contract_obj.Symbol.ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(objR.contract_obj.ExpiryDate),
                    StrikePrice = IPAddress.NetworkToHostOrder(objR.contract_obj.StrikePrice),
                    OptionType = Encoding.ASCII.GetBytes(objR.contract_obj.OptionType.ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder(objR.contract_obj.CALevel)
                },
                AccountNumber1 = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                BuySell1 = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator),
                Volume1 = IPAddress.NetworkToHostOrder(objR.Volume),
                TotalVolRemaining1 = IPAddress.NetworkToHostOrder(objR.Volume),
                Price1 = IPAddress.NetworkToHostOrder(objR.Price),
                OpenClose1 = Convert.ToByte(objR.Open_Close),
                PriceDiff = IPAddress.NetworkToHostOrder(objR.PriceDiff),
            };
            // This prefix comes from GetStrPacketFormate, sized with Marshal.SizeOf of the
            // structure.
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(TWOLG_BOARD_LOT_IN))).Concat(DataPacket.RawSerialize(TWOLG_BOARD_LOT_IN)).ToArray());
        }

        public void THRL_BOARD_LOT_IN(C_Spread_lot_In objR)
        {
            // Three-leg order with book type 2, and every leg's STOrderFlagIn set from bit 1 only
            // (value 2). The Reserved1 values in the initializer are overwritten below by each
            // leg's res.
            MS_SPD_OE_REQUEST THROEG_BOARD_LOT_IN = new MS_SPD_OE_REQUEST
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.THROWEG_BOARD_LOT_IN, "", Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST))),
                ParticipantType1 = Convert.ToByte(' '),
                CompetitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                SolicitorPeriod1 = IPAddress.NetworkToHostOrder((short)0),
                ModCxlBy1 = Convert.ToByte(' '),
                OrderType1 = IPAddress.NetworkToHostOrder((short)0),
                OrderNumber1 = 0,
                BookType1 = IPAddress.NetworkToHostOrder((short)2),
                DisclosedVol1 = IPAddress.NetworkToHostOrder(0),
                DisclosedVolRemaining1 = IPAddress.NetworkToHostOrder(0),
                TotalVolRemaining1 = IPAddress.NetworkToHostOrder(objR.Volume),
                VolumeFilledToday1 = IPAddress.NetworkToHostOrder(0),
                TriggerPrice1 = IPAddress.NetworkToHostOrder(0),
                GoodTillDate1 = IPAddress.NetworkToHostOrder(0),
                EntryDateTime1 = IPAddress.NetworkToHostOrder(0),
                MinFillAon1 = IPAddress.NetworkToHostOrder(0),
                LastModified1 = IPAddress.NetworkToHostOrder(0),
                st_ord_flg_obj = { STOrderFlagIn = GetBitsToByteValue(0, 1, 0, 0, 0, 0, 0, 0), STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0) },
                BranchId1 = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId1 = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId1 = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                Settlor1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                ProClient1 = IPAddress.NetworkToHostOrder((short)2),
                SettlementPeriod1 = IPAddress.NetworkToHostOrder((short)10),
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                NnfField = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
                MktReplay = IPAddress.NetworkToHostOrder((long)0),

                leg2 = new MS_SPD_LEG_INFO
                {
                    DisclosedVol2 = IPAddress.NetworkToHostOrder(0),
                    DisclosedVolRemaining2 = IPAddress.NetworkToHostOrder(0),
                    TotalVolRemaining2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2),
                    VolumeFilledToday2 = IPAddress.NetworkToHostOrder(0),
                    Price2 = IPAddress.NetworkToHostOrder(0),
                    TriggerPrice2 = IPAddress.NetworkToHostOrder(0),
                    MinFillAon2 = IPAddress.NetworkToHostOrder(0),
                    st_ord_flg_obj2 = { STOrderFlagIn = GetBitsToByteValue(0, 1, 0, 0, 0, 0, 0, 0), STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0) },
                    objadd = { Reserved1 = 2 },
                },
                leg3 = new MS_SPD_LEG_INFO
                {
                    DisclosedVol2 = IPAddress.NetworkToHostOrder(0),
                    DisclosedVolRemaining2 = IPAddress.NetworkToHostOrder(0),
                    TotalVolRemaining2 = IPAddress.NetworkToHostOrder(objR.obj_leg3.Volume2),
                    VolumeFilledToday2 = IPAddress.NetworkToHostOrder(0),
                    Price2 = IPAddress.NetworkToHostOrder(0),
                    TriggerPrice2 = IPAddress.NetworkToHostOrder(0),
                    MinFillAon2 = IPAddress.NetworkToHostOrder(0),
                    st_ord_flg_obj2 = { STOrderFlagIn = GetBitsToByteValue(0, 1, 0, 0, 0, 0, 0, 0), STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0) },
                    objadd = { Reserved1 = System.Convert.ToByte('V') },
                },
                Token1 = IPAddress.NetworkToHostOrder(objR.TokenNo),
                ReasonCode1 = IPAddress.NetworkToHostOrder(objR.ReasonCode),
                ms_oe_obj = new CONTRACT_DESC
                {
                    InstrumentName = Encoding.ASCII.GetBytes(objR.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes(objR.contract_obj.Symbol.ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(objR.contract_obj.ExpiryDate),
                    StrikePrice = IPAddress.NetworkToHostOrder(objR.contract_obj.StrikePrice),
                    OptionType = Encoding.ASCII.GetBytes(objR.contract_obj.OptionType.ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder(objR.contract_obj.CALevel)
                },
                AccountNumber1 = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                BuySell1 = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator),
                Volume1 = IPAddress.NetworkToHostOrder(objR.Volume),
                Price1 = IPAddress.NetworkToHostOrder(objR.Price),
                OpenClose1 = Convert.ToByte(objR.Open_Close),
                PriceDiff = IPAddress.NetworkToHostOrder(objR.PriceDiff),
            };
            // Leg two's identifying fields are filled in after the initializer, as in
            // SP_BOARD_LOT_IN.
            THROEG_BOARD_LOT_IN.leg2.token = IPAddress.NetworkToHostOrder(objR.obj_leg2.token);
            THROEG_BOARD_LOT_IN.leg2.ms_oe_obj = new CONTRACT_DESC
            {
                InstrumentName = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                Symbol = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.Symbol.ToUpper().PadRight(10)),
                ExpiryDate = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.ExpiryDate),
                StrikePrice = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.StrikePrice),
                OptionType = Encoding.ASCII.GetBytes(objR.obj_leg2.contract_obj.OptionType.ToUpper().PadRight(2)),
                CALevel = IPAddress.NetworkToHostOrder(objR.obj_leg2.contract_obj.CALevel)
            };
            THROEG_BOARD_LOT_IN.leg2.BuySell2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.BuySell2);
            THROEG_BOARD_LOT_IN.leg2.Volume2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2);
            THROEG_BOARD_LOT_IN.leg2.OpenClose2 = Convert.ToByte(objR.obj_leg2.OpenClose2);
            // Replaces the 2 set in the initializer with the caller's value converted to a byte.
            THROEG_BOARD_LOT_IN.leg2.objadd.Reserved1 = Convert.ToByte(objR.obj_leg2.res);

            // Leg three is completed the same way from obj_leg3.
            THROEG_BOARD_LOT_IN.leg3.token = IPAddress.NetworkToHostOrder(objR.obj_leg3.token);
            THROEG_BOARD_LOT_IN.leg3.ms_oe_obj = new CONTRACT_DESC
            {
                InstrumentName = Encoding.ASCII.GetBytes(objR.obj_leg3.contract_obj.InstrumentName.ToUpper().PadRight(6)),
                Symbol = Encoding.ASCII.GetBytes(objR.obj_leg3.contract_obj.Symbol.ToUpper().PadRight(10)),
                ExpiryDate = IPAddress.NetworkToHostOrder(objR.obj_leg3.contract_obj.ExpiryDate),
                StrikePrice = IPAddress.NetworkToHostOrder(objR.obj_leg3.contract_obj.StrikePrice),
                OptionType = Encoding.ASCII.GetBytes(objR.obj_leg3.contract_obj.OptionType.ToUpper().PadRight(2)),
                CALevel = IPAddress.NetworkToHostOrder(objR.obj_leg3.contract_obj.CALevel)
            };
            THROEG_BOARD_LOT_IN.leg3.BuySell2 = IPAddress.NetworkToHostOrder(objR.obj_leg3.BuySell2);
            THROEG_BOARD_LOT_IN.leg3.Volume2 = IPAddress.NetworkToHostOrder(objR.obj_leg3.Volume2);
            THROEG_BOARD_LOT_IN.leg3.OpenClose2 = Convert.ToByte(objR.obj_leg3.OpenClose2);
            // Replaces the 'V' set in the initializer.
            THROEG_BOARD_LOT_IN.leg3.objadd.Reserved1 = Convert.ToByte(objR.obj_leg3.res);

            // Prefix from GetStrPacketFormate, then the body, queued together.
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(THROEG_BOARD_LOT_IN))).Concat(DataPacket.RawSerialize(THROEG_BOARD_LOT_IN)).ToArray());
        }
        //***********************  Order Modification*******************
        public void PRICE_MOD_IN(double orderNo)
        {
            // Starts with only a header. Order fields are copied in only when orderNo is held;
            // otherwise the structure is queued with its defaults.
            PRICE_VOL_MOD priceModIn = new PRICE_VOL_MOD
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.PRICE_VOL_MOD, "", Marshal.SizeOf(typeof(PRICE_VOL_MOD))),
            };
            // orderNo is used as the key without conversion, so callers must pass it in the same
            // form the confirmation handlers store.
            if (holder.HolderOrder.ContainsKey(orderNo))
            {
                // These values come from the stored TR response and are already in network order,
                // so they are copied without swapping.
                priceModIn.TokenNo = Structure.holder.HolderOrder[orderNo].MsOeResponseTr.TokenNo;
                priceModIn.Trader_ID = holder.HolderOrder[orderNo].MsOeResponseTr.TraderId;
                priceModIn.OrderNumber = holder.HolderOrder[orderNo].MsOeResponseTr.OrderNumber;
                priceModIn.LastModified = holder.HolderOrder[orderNo].MsOeResponseTr.LastModified;
                priceModIn.Price = holder.HolderOrder[orderNo].MsOeResponseTr.Price;
                priceModIn.Volume = holder.HolderOrder[orderNo].MsOeResponseTr.Volume;
            }

            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(priceModIn));
        }

        public void ORDER_CANCEL_IN_TR(C_LotIN objR)
        {
            // Cancels a TR order by sending the stored confirmation back under a new transaction
            // code.
            double orderNo = objR.OrderNo;
            // An order number that is not held gets a REJECT_ORDER packet with reason code 103,
            // sent to the requesting client, plus a log entry. Nothing goes to the exchange.
            if (!holder.HolderOrder.ContainsKey(orderNo))
            {
                ClientHandler.Instance.PushServerPacket(MessageType.REJECT_ORDER, objR.ClintId, DataPacket.RawSerialize(new C_OrderReject { OrderNo = objR.OrderNo, Reasoncode = 103 }));
                Holder._LogQueueStr.Enqueue("C: Reject Order  " +
            "TransactionCode: " + objR.TransectionCode + ", Order No: " + objR.OrderNo + ", ClintId: " + objR.ClintId + ", Record Not Exist");
            }
            else
            {
                // The order fields are copied from MsOeResponseTr, which only the TR confirmation
                // handlers set, so the order must have been confirmed through that path. Only
                // nnffield, the transaction code and the modified-by byte 'T' come from this
                // request. nnffield is the requesting client's id, so the cancel reply routes back
                // to that client.
                byte[] temp = DataPacket.RawSerialize(new MS_OM_REQUEST_TR
                {
                    UserId = holder.HolderOrder[orderNo].MsOeResponseTr.UserId,
                    TokenNo = holder.HolderOrder[orderNo].MsOeResponseTr.TokenNo,
                    Contr_dec_tr_Obj = holder.HolderOrder[orderNo].MsOeResponseTr.Contr_dec_tr_Obj,
                    OrderNumber = holder.HolderOrder[orderNo].MsOeResponseTr.OrderNumber,
                    AccountNumber = holder.HolderOrder[orderNo].MsOeResponseTr.AccountNumber,
                    BookType = holder.HolderOrder[orderNo].MsOeResponseTr.BookType,
                    Buy_SellIndicator = holder.HolderOrder[orderNo].MsOeResponseTr.Buy_SellIndicator,
                    DisclosedVolume = holder.HolderOrder[orderNo].MsOeResponseTr.DisclosedVolume,
                    DisclosedVolumeRemaining = holder.HolderOrder[orderNo].MsOeResponseTr.DisclosedVolumeRemaining,
                    TotalVolumeRemaining = holder.HolderOrder[orderNo].MsOeResponseTr.TotalVolumeRemaining,
                    Volume = holder.HolderOrder[orderNo].MsOeResponseTr.Volume,
                    VolumeFilledToday = holder.HolderOrder[orderNo].MsOeResponseTr.VolumeFilledToday,
                    Price = holder.HolderOrder[orderNo].MsOeResponseTr.Price,
                    GoodTillDate = holder.HolderOrder[orderNo].MsOeResponseTr.GoodTillDate,
                    EntryDateTime = holder.HolderOrder[orderNo].MsOeResponseTr.EntryDateTime,
                    LastModified = holder.HolderOrder[orderNo].MsOeResponseTr.LastModified,
                    st_ord_flg_obj = holder.HolderOrder[orderNo].MsOeResponseTr.st_ord_flg_obj,
                    BranchId = holder.HolderOrder[orderNo].MsOeResponseTr.BranchId,
                    TraderId = holder.HolderOrder[orderNo].MsOeResponseTr.TraderId,
                    BrokerId = holder.HolderOrder[orderNo].MsOeResponseTr.BrokerId,
                    Open_Close = holder.HolderOrder[orderNo].MsOeResponseTr.Open_Close,
                    Settlor = holder.HolderOrder[orderNo].MsOeResponseTr.Settlor,
                    Pro_ClientIndicator = holder.HolderOrder[orderNo].MsOeResponseTr.Pro_ClientIndicator,
                    obj_add_order_flg = holder.HolderOrder[orderNo].MsOeResponseTr.obj_add_order_flg,
                    filler = holder.HolderOrder[orderNo].MsOeResponseTr.filler,
                    nnffield = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId)),
                    TransactionCode = IPAddress.NetworkToHostOrder((Int16)OsCore.TransactionCode.ORDER_CANCEL_IN_TR),
                    Modified_CancelledBy = Convert.ToByte('T'),
                });
                // Same body-length-plus-26 prefix as the other TR requests.
                StrPacketFormate p = new StrPacketFormate
                {
                    Length = IPAddress.NetworkToHostOrder((Int16)(temp.Length + 26)),
                    MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
                };

                var sendbuf = DataPacket.RawSerialize(p).Concat(temp).ToArray();

                Holder._OrderQueue.Enqueue(sendbuf);
            }
        }
        public void ORDER_MOD_IN_TR(C_LotIN objR)
        {
            // Modifies a TR order: the stored response supplies the identity fields, and the
            // client supplies the new volume and price.
            double orderNo = objR.OrderNo;
            // Same reject-and-log path as the TR cancel when the order is not held.
            if (!holder.HolderOrder.ContainsKey(orderNo))
            {
                ClientHandler.Instance.PushServerPacket(MessageType.REJECT_ORDER, objR.ClintId, DataPacket.RawSerialize(new C_OrderReject { OrderNo = objR.OrderNo, Reasoncode = 103 }));
                Holder._LogQueueStr.Enqueue("C: Reject Order  " +
            "TransactionCode: " + objR.TransectionCode + ", Order No: " + objR.OrderNo + ", ClintId: " + objR.ClintId + ", Record Not Exist");
            }
            else
            {
                MS_OM_REQUEST_TR sp_ser_track = new MS_OM_REQUEST_TR();
                sp_ser_track.UserId = holder.HolderOrder[orderNo].MsOeResponseTr.UserId;
                sp_ser_track.TokenNo = holder.HolderOrder[orderNo].MsOeResponseTr.TokenNo;
                sp_ser_track.Contr_dec_tr_Obj = holder.HolderOrder[orderNo].MsOeResponseTr.Contr_dec_tr_Obj;
                sp_ser_track.OrderNumber = holder.HolderOrder[orderNo].MsOeResponseTr.OrderNumber;
                sp_ser_track.BookType = holder.HolderOrder[orderNo].MsOeResponseTr.BookType;
                sp_ser_track.Buy_SellIndicator = holder.HolderOrder[orderNo].MsOeResponseTr.Buy_SellIndicator;
                sp_ser_track.DisclosedVolume = holder.HolderOrder[orderNo].MsOeResponseTr.Buy_SellIndicator;
                sp_ser_track.DisclosedVolumeRemaining = holder.HolderOrder[orderNo].MsOeResponseTr.DisclosedVolumeRemaining;
                sp_ser_track.TotalVolumeRemaining = holder.HolderOrder[orderNo].MsOeResponseTr.TotalVolumeRemaining;
                sp_ser_track.VolumeFilledToday = holder.HolderOrder[orderNo].MsOeResponseTr.VolumeFilledToday;
                sp_ser_track.GoodTillDate = holder.HolderOrder[orderNo].MsOeResponseTr.GoodTillDate;
                sp_ser_track.EntryDateTime = holder.HolderOrder[orderNo].MsOeResponseTr.EntryDateTime;
                sp_ser_track.LastModified = holder.HolderOrder[orderNo].MsOeResponseTr.LastModified;
                sp_ser_track.BranchId = holder.HolderOrder[orderNo].MsOeResponseTr.BranchId;
                sp_ser_track.TraderId = holder.HolderOrder[orderNo].MsOeResponseTr.TraderId;
                sp_ser_track.BrokerId = holder.HolderOrder[orderNo].MsOeResponseTr.BrokerId;
                sp_ser_track.Open_Close = holder.HolderOrder[orderNo].MsOeResponseTr.Open_Close;
                sp_ser_track.Pro_ClientIndicator = holder.HolderOrder[orderNo].MsOeResponseTr.Pro_ClientIndicator;
                sp_ser_track.obj_add_order_flg = holder.HolderOrder[orderNo].MsOeResponseTr.obj_add_order_flg;
                sp_ser_track.filler = holder.HolderOrder[orderNo].MsOeResponseTr.filler;

                // nnffield takes the requesting client's id, so replies route to whoever sent the
                // modification.
                sp_ser_track.nnffield = Logic.Instance.DoubleEndianChange(Convert.ToDouble(objR.ClintId));
                sp_ser_track.TransactionCode = IPAddress.NetworkToHostOrder((short)OsCore.TransactionCode.ORDER_MOD_IN_TR);
                sp_ser_track.Volume = IPAddress.NetworkToHostOrder(objR.Volume);
                // Set after Volume has already been swapped, so both fields are in network order
                // without a second conversion.
                sp_ser_track.DisclosedVolume = sp_ser_track.Volume;
                sp_ser_track.Price = IPAddress.NetworkToHostOrder(objR.Price);
                sp_ser_track.Modified_CancelledBy = Convert.ToByte('T');
                // STOrderFlagIn gets bit 3 (8) and STOrderFlagOut gets bit 4 (16), replacing the
                // copied flags.
                sp_ser_track.st_ord_flg_obj.STOrderFlagIn = GetBitsToByteValue(0, 0, 0, 1, 0, 0, 0, 0);
                sp_ser_track.st_ord_flg_obj.STOrderFlagOut = GetBitsToByteValue(0, 0, 0, 0, 1, 0, 0, 0);
                // Account number and settlor are sent as spaces instead of the stored values.
                sp_ser_track.AccountNumber = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10));
                sp_ser_track.Settlor = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12));
                var buf = DataPacket.RawSerialize(sp_ser_track);

                StrPacketFormate p = new StrPacketFormate
                {
                    Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                    MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
                };

                var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();

                Holder._OrderQueue.Enqueue(sendbuf);
            }
        }
        public void ORDER_MOD_IN(C_LotIN objR)
        {
            // Modifies a non-TR order from MsOeRequest, which PRICE_CONFIRMATION,
            // ORDER_CONFIRMATION_OUT and ORDER_MOD_CONFIRM_OUT store.
            double orderNo = objR.OrderNo;
            // Same reject-and-log path as the TR requests when the order is not held.
            if (!holder.HolderOrder.ContainsKey(orderNo))
            {
                ClientHandler.Instance.PushServerPacket(MessageType.REJECT_ORDER, objR.ClintId, DataPacket.RawSerialize(new C_OrderReject { OrderNo = objR.OrderNo, Reasoncode = 103 }));
                Holder._LogQueueStr.Enqueue("C: Reject Order  " +
            "TransactionCode: " + objR.TransectionCode + ", Order No: " + objR.OrderNo + ", ClintId: " + objR.ClintId + ", Record Not Exist");
            }
            else
            {
                // The stored request is copied field by field, header_obj included, so the new
                // request keeps everything the exchange returned. Only the header's transaction
                // code is replaced further down.
                MS_OE_REQUEST track = new MS_OE_REQUEST();
                track.header_obj = holder.HolderOrder[orderNo].MsOeRequest.header_obj;
                track.ParticipantType = holder.HolderOrder[orderNo].MsOeRequest.ParticipantType;
                track.Reserved1 = holder.HolderOrder[orderNo].MsOeRequest.Reserved1;
                track.CompetitorPeriod = holder.HolderOrder[orderNo].MsOeRequest.CompetitorPeriod;
                track.SolicitorPeriod = holder.HolderOrder[orderNo].MsOeRequest.SolicitorPeriod;
                track.Reserved2 = holder.HolderOrder[orderNo].MsOeRequest.Reserved2;
                track.ReasonCode = holder.HolderOrder[orderNo].MsOeRequest.ReasonCode;
                track.Reserved3 = holder.HolderOrder[orderNo].MsOeRequest.Reserved3;
                // Token, side, volume, price, trigger price and open/close come from the client
                // and are swapped here. The copied fields are already in network order.
                track.TokenNo = IPAddress.NetworkToHostOrder(objR.TokenNo);
                track.contract_obj = holder.HolderOrder[orderNo].MsOeRequest.contract_obj;
                track.CounterPartyBrokerId = holder.HolderOrder[orderNo].MsOeRequest.CounterPartyBrokerId;
                track.Reserved4 = holder.HolderOrder[orderNo].MsOeRequest.Reserved4;
                track.Reserved5 = holder.HolderOrder[orderNo].MsOeRequest.Reserved5;
                track.CloseoutFlag = holder.HolderOrder[orderNo].MsOeRequest.CloseoutFlag;
                track.Reserved6 = holder.HolderOrder[orderNo].MsOeRequest.Reserved6;
                track.OrderType = holder.HolderOrder[orderNo].MsOeRequest.OrderType;
                track.OrderNumber = holder.HolderOrder[orderNo].MsOeRequest.OrderNumber;
                track.AccountNumber = holder.HolderOrder[orderNo].MsOeRequest.AccountNumber;
                track.BookType = holder.HolderOrder[orderNo].MsOeRequest.BookType;
                track.Buy_SellIndicator = IPAddress.NetworkToHostOrder(objR.Buy_SellIndicator);
                track.DisclosedVolume = holder.HolderOrder[orderNo].MsOeRequest.DisclosedVolume;
                track.DisclosedVolumeRemaining = holder.HolderOrder[orderNo].MsOeRequest.DisclosedVolumeRemaining;
                track.TotalVolumeRemaining = holder.HolderOrder[orderNo].MsOeRequest.TotalVolumeRemaining;
                track.Volume = IPAddress.NetworkToHostOrder(objR.Volume);
                track.VolumeFilledToday = holder.HolderOrder[orderNo].MsOeRequest.VolumeFilledToday;
                track.Price = IPAddress.NetworkToHostOrder(objR.Price);
                track.GoodTillDate = holder.HolderOrder[orderNo].MsOeRequest.GoodTillDate;
                track.EntryDateTime = holder.HolderOrder[orderNo].MsOeRequest.EntryDateTime;
                track.MinimumFill_AONVolumel = holder.HolderOrder[orderNo].MsOeRequest.MinimumFill_AONVolumel;
                track.LastModified = holder.HolderOrder[orderNo].MsOeRequest.LastModified;
                track.st_ord_flg_obj = holder.HolderOrder[orderNo].MsOeRequest.st_ord_flg_obj;
                track.BranchId = holder.HolderOrder[orderNo].MsOeRequest.BranchId;
                track.TraderId = holder.HolderOrder[orderNo].MsOeRequest.TraderId;
                track.BrokerId = holder.HolderOrder[orderNo].MsOeRequest.BrokerId;
                track.cOrdFiller = holder.HolderOrder[orderNo].MsOeRequest.cOrdFiller;
                track.Open_Close = objR.Open_Close;
                track.Settlor = holder.HolderOrder[orderNo].MsOeRequest.Settlor;
                track.Pro_ClientIndicator = holder.HolderOrder[orderNo].MsOeRequest.Pro_ClientIndicator;
                track.SettlementPeriod = holder.HolderOrder[orderNo].MsOeRequest.SettlementPeriod;
                track.obj_add_order_flg = holder.HolderOrder[orderNo].MsOeRequest.obj_add_order_flg;
                track.GiveupFlag1 = holder.HolderOrder[orderNo].MsOeRequest.GiveupFlag1;
                track.filler1 = holder.HolderOrder[orderNo].MsOeRequest.filler1;
                track.filler2 = holder.HolderOrder[orderNo].MsOeRequest.filler2;
                // Unlike the TR path, nnffield is kept from the stored request. The reply is
                // therefore routed by the original nnf, not by the client issuing the
                // modification.
                track.nnffield = holder.HolderOrder[orderNo].MsOeRequest.nnffield;
                track.mkt_replay = holder.HolderOrder[orderNo].MsOeRequest.mkt_replay;

                track.TriggerPrice = IPAddress.NetworkToHostOrder(objR.TriggerPrice);

                // Set after the header copy above, so the copy does not overwrite it.
                track.header_obj.TransactionCode = IPAddress.NetworkToHostOrder((Int16)OsCore.TransactionCode.ORDER_MOD_IN);
                track.Modified_CancelledBy = Convert.ToByte('T');
                // Replaces the copied flags: STOrderFlagIn is 40 (bits 3 and 5) and STOrderFlagOut
                // is 16 (bit 4).
                track.st_ord_flg_obj = new ST_ORDER_FLAGS
                {
                    STOrderFlagIn = Logic.Instance.GetBitsToByteValue(0, 0, 0, 1, 0, 1, 0, 0),
                    STOrderFlagOut = Logic.Instance.GetBitsToByteValue(0, 0, 0, 0, 1, 0, 0, 0)
                };
                // Account number and settlor go out as spaces, as in the TR modification.
                track.AccountNumber = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10));
                track.Settlor = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12));
                // Queued with a prefix sized by Marshal.SizeOf of the rebuilt request.
                Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(track))).Concat(DataPacket.RawSerialize(track)).ToArray());
            }
        }

        public void ORDER_CANCEL_IN(C_LotIN objR)
        {
            // Cancels a non-TR order with the stored request unchanged, apart from the transaction
            // code and the modified-by byte.
            double orderNo = objR.OrderNo;
            // A missing order gets the same 103 reject and log line as the modify paths.
            if (!holder.HolderOrder.ContainsKey(orderNo))
            {
                ClientHandler.Instance.PushServerPacket(MessageType.REJECT_ORDER, objR.ClintId, DataPacket.RawSerialize(new C_OrderReject { OrderNo = objR.OrderNo, Reasoncode = 103 }));
                Holder._LogQueueStr.Enqueue("C: Reject Order  " +
            "TransactionCode: " + objR.TransectionCode + ", Order No: " + objR.OrderNo + ", ClintId: " + objR.ClintId + ", Record Not Exist");
            }
            else
            {
                // Copies every field from the stored request, price and nnffield included, so the
                // exchange sees the order exactly as last confirmed.
                MS_OE_REQUEST track = new MS_OE_REQUEST();
                track.header_obj = holder.HolderOrder[orderNo].MsOeRequest.header_obj;
                track.ParticipantType = holder.HolderOrder[orderNo].MsOeRequest.ParticipantType;
                track.Reserved1 = holder.HolderOrder[orderNo].MsOeRequest.Reserved1;
                track.CompetitorPeriod = holder.HolderOrder[orderNo].MsOeRequest.CompetitorPeriod;
                track.SolicitorPeriod = holder.HolderOrder[orderNo].MsOeRequest.SolicitorPeriod;
                track.Reserved2 = holder.HolderOrder[orderNo].MsOeRequest.Reserved2;
                track.ReasonCode = holder.HolderOrder[orderNo].MsOeRequest.ReasonCode;
                track.Reserved3 = holder.HolderOrder[orderNo].MsOeRequest.Reserved3;
                track.TokenNo = holder.HolderOrder[orderNo].MsOeRequest.TokenNo;
                track.contract_obj = holder.HolderOrder[orderNo].MsOeRequest.contract_obj;
                track.CounterPartyBrokerId = holder.HolderOrder[orderNo].MsOeRequest.CounterPartyBrokerId;
                track.Reserved4 = holder.HolderOrder[orderNo].MsOeRequest.Reserved4;
                track.Reserved5 = holder.HolderOrder[orderNo].MsOeRequest.Reserved5;
                track.CloseoutFlag = holder.HolderOrder[orderNo].MsOeRequest.CloseoutFlag;
                track.Reserved6 = holder.HolderOrder[orderNo].MsOeRequest.Reserved6;
                track.OrderType = holder.HolderOrder[orderNo].MsOeRequest.OrderType;
                track.OrderNumber = holder.HolderOrder[orderNo].MsOeRequest.OrderNumber;
                track.AccountNumber = holder.HolderOrder[orderNo].MsOeRequest.AccountNumber;
                track.BookType = holder.HolderOrder[orderNo].MsOeRequest.BookType;
                track.Buy_SellIndicator = holder.HolderOrder[orderNo].MsOeRequest.Buy_SellIndicator;
                track.DisclosedVolume = holder.HolderOrder[orderNo].MsOeRequest.DisclosedVolume;
                track.DisclosedVolumeRemaining = holder.HolderOrder[orderNo].MsOeRequest.DisclosedVolumeRemaining;
                track.TotalVolumeRemaining = holder.HolderOrder[orderNo].MsOeRequest.TotalVolumeRemaining;
                track.Volume = holder.HolderOrder[orderNo].MsOeRequest.Volume;
                track.VolumeFilledToday = holder.HolderOrder[orderNo].MsOeRequest.VolumeFilledToday;
                track.Price = holder.HolderOrder[orderNo].MsOeRequest.Price;
                track.TriggerPrice = holder.HolderOrder[orderNo].MsOeRequest.TriggerPrice;
                track.GoodTillDate = holder.HolderOrder[orderNo].MsOeRequest.GoodTillDate;
                track.EntryDateTime = holder.HolderOrder[orderNo].MsOeRequest.EntryDateTime;
                track.MinimumFill_AONVolumel = holder.HolderOrder[orderNo].MsOeRequest.MinimumFill_AONVolumel;
                track.LastModified = holder.HolderOrder[orderNo].MsOeRequest.LastModified;
                track.st_ord_flg_obj = holder.HolderOrder[orderNo].MsOeRequest.st_ord_flg_obj;
                track.BranchId = holder.HolderOrder[orderNo].MsOeRequest.BranchId;
                track.TraderId = holder.HolderOrder[orderNo].MsOeRequest.TraderId;
                track.BrokerId = holder.HolderOrder[orderNo].MsOeRequest.BrokerId;
                track.cOrdFiller = holder.HolderOrder[orderNo].MsOeRequest.cOrdFiller;
                track.Open_Close = holder.HolderOrder[orderNo].MsOeRequest.Open_Close;
                track.Settlor = holder.HolderOrder[orderNo].MsOeRequest.Settlor;
                track.Pro_ClientIndicator = holder.HolderOrder[orderNo].MsOeRequest.Pro_ClientIndicator;
                track.SettlementPeriod = holder.HolderOrder[orderNo].MsOeRequest.SettlementPeriod;
                track.obj_add_order_flg = holder.HolderOrder[orderNo].MsOeRequest.obj_add_order_flg;
                track.GiveupFlag1 = holder.HolderOrder[orderNo].MsOeRequest.GiveupFlag1;
                track.filler1 = holder.HolderOrder[orderNo].MsOeRequest.filler1;
                track.filler2 = holder.HolderOrder[orderNo].MsOeRequest.filler2;
                track.nnffield = holder.HolderOrder[orderNo].MsOeRequest.nnffield;
                track.mkt_replay = holder.HolderOrder[orderNo].MsOeRequest.mkt_replay;
                // Set after the header was copied, so the stored code is replaced in the outgoing
                // copy.
                track.header_obj.TransactionCode = IPAddress.NetworkToHostOrder((Int16)OsCore.TransactionCode.ORDER_CANCEL_IN);
                track.Modified_CancelledBy = Convert.ToByte('T');

                Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(GetStrPacketFormate(Marshal.SizeOf(track))).Concat(DataPacket.RawSerialize(track)).ToArray());
            }
        }
        public void KILL_SWITCH_IN()
        {
            // Kill switch request: an MS_OE_REQUEST with token 0, a blank contract, and zero
            // volumes and prices, identified only by user, branch and broker. Its flags match a
            // new order (in = 40). nnffield comes from Global.Instance.Client_ID rather than from
            // a client request.
            MS_OE_REQUEST KillSwitchSchedule = new MS_OE_REQUEST
            {
                header_obj = new Message_Header
                {
                    TransactionCode = IPAddress.NetworkToHostOrder((Int16)OsCore.TransactionCode.KILL_SWITCH_IN),
                    LogTime = IPAddress.NetworkToHostOrder(0),
                    AlphaChar = Encoding.ASCII.GetBytes("".ToUpper().PadRight(2)),
                    TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                    ErrorCode = IPAddress.NetworkToHostOrder((short)0),
                    Timestamp = new byte[8],
                    TimeStamp1 = new byte[8],
                    TimeStamp2 = new byte[8],
                    MessageLength = IPAddress.NetworkToHostOrder(Convert.ToInt16(Marshal.SizeOf(typeof(MS_OE_REQUEST))))
                },
                ParticipantType = Convert.ToByte('C'),
                CompetitorPeriod = IPAddress.NetworkToHostOrder((short)0),
                SolicitorPeriod = IPAddress.NetworkToHostOrder((short)0),
                Modified_CancelledBy = Convert.ToByte(' '),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                CounterPartyBrokerId = Encoding.ASCII.GetBytes("".ToUpper().PadRight(5)),
                CloseoutFlag = Convert.ToByte(' '),
                OrderType = Convert.ToByte(' '),
                OrderNumber = Convert.ToByte(' '),
                BookType = IPAddress.NetworkToHostOrder((short)3),
                DisclosedVolume = IPAddress.NetworkToHostOrder(0),
                DisclosedVolumeRemaining = IPAddress.NetworkToHostOrder(0),
                VolumeFilledToday = IPAddress.NetworkToHostOrder(0),
                GoodTillDate = IPAddress.NetworkToHostOrder((short)0),
                EntryDateTime = IPAddress.NetworkToHostOrder((short)0),
                MinimumFill_AONVolumel = IPAddress.NetworkToHostOrder(0),
                LastModified = IPAddress.NetworkToHostOrder((short)0),
                st_ord_flg_obj = new ST_ORDER_FLAGS
                {
                    STOrderFlagIn = Logic.Instance.GetBitsToByteValue(0, 0, 0, 1, 0, 1, 0, 0),
                    STOrderFlagOut = Logic.Instance.GetBitsToByteValue(0, 0, 0, 0, 0, 0, 0, 0)
                },
                SettlementPeriod = IPAddress.NetworkToHostOrder(Global.Instance.SettlementPeriod),
                obj_add_order_flg = new ADDITIONAL_ORDER_FLAGS { Reserved1 = 2 },
                GiveupFlag1 = Convert.ToByte('P'),
                mkt_replay = IPAddress.NetworkToHostOrder((short)0),

                TokenNo = IPAddress.NetworkToHostOrder(0),
                contract_obj = new CONTRACT_DESC
                {
                    InstrumentName = Encoding.ASCII.GetBytes("".ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(0),
                    StrikePrice = IPAddress.NetworkToHostOrder(0),
                    OptionType = Encoding.ASCII.GetBytes("".ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder((short)0)
                },
                AccountNumber = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10)),
                Buy_SellIndicator = IPAddress.NetworkToHostOrder((short)0),
                Volume = IPAddress.NetworkToHostOrder(0),
                TotalVolumeRemaining = IPAddress.NetworkToHostOrder(0),
                Price = IPAddress.NetworkToHostOrder(0),
                TriggerPrice = IPAddress.NetworkToHostOrder(0),
                Open_Close = Convert.ToByte('O'),

                BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                Settlor = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                Pro_ClientIndicator = IPAddress.NetworkToHostOrder((short)2),
                nnffield = Logic.Instance.DoubleEndianChange(Global.Instance.Client_ID),
            };


            // Serialized first so its length can size the prefix.
            var buf = DataPacket.RawSerialize(KillSwitchSchedule);


            // Same body-length-plus-26 prefix as the TR requests.
            StrPacketFormate p = new StrPacketFormate
            {
                Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
            };

            var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();
            Holder._OrderQueue.Enqueue(sendbuf);
        }

        public void TRADE_MOD_IN()
        {
            // Queues a trade modification request that contains only a header.
            MS_TRADE_INQ_DATA obj = new MS_TRADE_INQ_DATA
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.TRADE_MOD_IN, "", Marshal.SizeOf(typeof(MS_TRADE_INQ_DATA))),
            };
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(obj));
        }
        public void TRADE_CANCEL_IN()
        {
            MS_TRADE_INQ_DATA objR = new MS_TRADE_INQ_DATA();
        }
        public void SP_ORDER_MOD_IN(C_Spread_lot_In objR)
        {
            // Modifies a spread order from the stored MsSpdOeRequest.
            double orderNo = objR.OrderNo;
            // When the order is not held, the method only logs. Unlike ORDER_MOD_IN, no reject
            // packet goes to the client.
            if (holder.HolderOrder.ContainsKey(orderNo))
            {
                // Identity fields are copied from the stored spread request. From the client come
                // the leg-one volume (also used as remaining volume), price, open/close and
                // PriceDiff, and in leg two only side, volume and open/close. Account and settlor
                // are sent as spaces, and ModCxlBy1 is 'T'.
                MS_SPD_OE_REQUEST track = new MS_SPD_OE_REQUEST
                {
                    header_obj = GetHeader((int)OsCore.TransactionCode.SP_ORDER_MOD_IN, "", Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST))),
                    Token1 = holder.HolderOrder[orderNo].MsSpdOeRequest.Token1,
                    ParticipantType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ParticipantType1,
                    CompetitorPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.CompetitorPeriod1,
                    SolicitorPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.SolicitorPeriod1,
                    ModCxlBy1 = Convert.ToByte('T'),
                    ReasonCode1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ReasonCode1,
                    ms_oe_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.ms_oe_obj,
                    OrderType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.OrderType1,
                    OrderNumber1 = holder.HolderOrder[orderNo].MsSpdOeRequest.OrderNumber1,
                    AccountNumber1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10)),
                    BookType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BookType1,
                    BuySell1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BuySell1,
                    DisclosedVol1 = holder.HolderOrder[orderNo].MsSpdOeRequest.DisclosedVol1,
                    DisclosedVolRemaining1 = holder.HolderOrder[orderNo].MsSpdOeRequest.DisclosedVolRemaining1,
                    TotalVolRemaining1 = IPAddress.NetworkToHostOrder(objR.Volume),
                    Volume1 = IPAddress.NetworkToHostOrder(objR.Volume),
                    VolumeFilledToday1 = holder.HolderOrder[orderNo].MsSpdOeRequest.VolumeFilledToday1,
                    Price1 = IPAddress.NetworkToHostOrder(objR.Price),
                    TriggerPrice1 = holder.HolderOrder[orderNo].MsSpdOeRequest.TriggerPrice1,
                    GoodTillDate1 = holder.HolderOrder[orderNo].MsSpdOeRequest.GoodTillDate1,
                    EntryDateTime1 = holder.HolderOrder[orderNo].MsSpdOeRequest.EntryDateTime1,
                    MinFillAon1 = holder.HolderOrder[orderNo].MsSpdOeRequest.MinFillAon1,
                    LastModified1 = holder.HolderOrder[orderNo].MsSpdOeRequest.LastModified1,
                    st_ord_flg_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.st_ord_flg_obj,
                    BranchId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BranchId1,
                    TraderId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.TraderId1,
                    BrokerId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BrokerId1,
                    OpenClose1 = Convert.ToByte(objR.Open_Close),
                    Settlor1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                    ProClient1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ProClient1,
                    SettlementPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.SettlementPeriod1,
                    obj_add_order_flg = holder.HolderOrder[orderNo].MsSpdOeRequest.obj_add_order_flg,
                    NnfField = holder.HolderOrder[orderNo].MsSpdOeRequest.NnfField,
                    MktReplay = holder.HolderOrder[orderNo].MsSpdOeRequest.MktReplay,
                    PriceDiff = IPAddress.NetworkToHostOrder(objR.PriceDiff),
                    leg2 = new MS_SPD_LEG_INFO
                    {
                        token = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.token,

                        ms_oe_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.ms_oe_obj,
                        BuySell2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.BuySell2),
                        DisclosedVol2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.DisclosedVol2,
                        DisclosedVolRemaining2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.DisclosedVolRemaining2,
                        TotalVolRemaining2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2),
                        Volume2 = IPAddress.NetworkToHostOrder(objR.obj_leg2.Volume2),
                        VolumeFilledToday2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.VolumeFilledToday2,
                        Price2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.Price2,
                        TriggerPrice2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.TriggerPrice2,
                        MinFillAon2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.MinFillAon2,
                        st_ord_flg_obj2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.st_ord_flg_obj2,
                        OpenClose2 = Convert.ToByte(objR.obj_leg2.OpenClose2),
                        objadd = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.objadd
                    }
                };

                // Serialized first, then given the body-length-plus-26 prefix.
                var buf = DataPacket.RawSerialize(track);

                StrPacketFormate p = new StrPacketFormate
                {
                    Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                    MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
                };

                var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();

                Holder._OrderQueue.Enqueue(sendbuf);
            }
            else
            {
                Console.WriteLine("check order number");
            }
        }
        public void SP_ORDER_CANCEL_IN(C_Spread_lot_In objR)
        {
            // Cancels a spread order by echoing the stored spread request.
            double orderNo = objR.OrderNo;
            // Proceeds when the order is held and the client is the admin or OE_rules allows it.
            // OE_rules returns true, so in practice the held check decides.
            if (holder.HolderOrder.ContainsKey(orderNo) && (objR.ClintId == Global.Instance.AdminId || OE_rules()))
            {
                // Everything is copied from the stored spread request except the header,
                // modified-by 'T', the client's account number and PriceDiff, and a blank settlor.
                MS_SPD_OE_REQUEST track = new MS_SPD_OE_REQUEST
                {
                    header_obj = GetHeader((int)OsCore.TransactionCode.SP_ORDER_CANCEL_IN, "", Marshal.SizeOf(typeof(MS_SPD_OE_REQUEST))),
                    Token1 = holder.HolderOrder[orderNo].MsSpdOeRequest.Token1,
                    ParticipantType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ParticipantType1,
                    CompetitorPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.CompetitorPeriod1,
                    SolicitorPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.SolicitorPeriod1,
                    ModCxlBy1 = Convert.ToByte('T'),
                    ReasonCode1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ReasonCode1,
                    ms_oe_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.ms_oe_obj,
                    OrderType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.OrderType1,
                    OrderNumber1 = holder.HolderOrder[orderNo].MsSpdOeRequest.OrderNumber1,
                    AccountNumber1 = Encoding.ASCII.GetBytes(objR.AccountNumber.ToUpper().PadRight(10)),
                    BookType1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BookType1,
                    BuySell1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BuySell1,
                    DisclosedVol1 = holder.HolderOrder[orderNo].MsSpdOeRequest.DisclosedVol1,
                    DisclosedVolRemaining1 = holder.HolderOrder[orderNo].MsSpdOeRequest.DisclosedVolRemaining1,
                    TotalVolRemaining1 = holder.HolderOrder[orderNo].MsSpdOeRequest.TotalVolRemaining1,
                    Volume1 = holder.HolderOrder[orderNo].MsSpdOeRequest.Volume1,
                    VolumeFilledToday1 = holder.HolderOrder[orderNo].MsSpdOeRequest.VolumeFilledToday1,
                    Price1 = holder.HolderOrder[orderNo].MsSpdOeRequest.Price1,
                    TriggerPrice1 = holder.HolderOrder[orderNo].MsSpdOeRequest.TriggerPrice1,
                    GoodTillDate1 = holder.HolderOrder[orderNo].MsSpdOeRequest.GoodTillDate1,
                    EntryDateTime1 = holder.HolderOrder[orderNo].MsSpdOeRequest.EntryDateTime1,
                    MinFillAon1 = holder.HolderOrder[orderNo].MsSpdOeRequest.MinFillAon1,
                    LastModified1 = holder.HolderOrder[orderNo].MsSpdOeRequest.LastModified1,
                    st_ord_flg_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.st_ord_flg_obj,
                    BranchId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BranchId1,
                    TraderId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.TraderId1,
                    BrokerId1 = holder.HolderOrder[orderNo].MsSpdOeRequest.BrokerId1,
                    OpenClose1 = holder.HolderOrder[orderNo].MsSpdOeRequest.OpenClose1,
                    Settlor1 = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12)),
                    ProClient1 = holder.HolderOrder[orderNo].MsSpdOeRequest.ProClient1,
                    SettlementPeriod1 = holder.HolderOrder[orderNo].MsSpdOeRequest.SettlementPeriod1,
                    obj_add_order_flg = holder.HolderOrder[orderNo].MsSpdOeRequest.obj_add_order_flg,
                    NnfField = holder.HolderOrder[orderNo].MsSpdOeRequest.NnfField,
                    MktReplay = holder.HolderOrder[orderNo].MsSpdOeRequest.MktReplay,
                    PriceDiff = IPAddress.NetworkToHostOrder(objR.PriceDiff),
                    leg2 = new MS_SPD_LEG_INFO
                    {
                        token = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.token,
                        ms_oe_obj = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.ms_oe_obj,
                        BuySell2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.BuySell2,
                        DisclosedVol2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.DisclosedVol2,
                        DisclosedVolRemaining2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.DisclosedVolRemaining2,
                        TotalVolRemaining2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.TotalVolRemaining2,
                        Volume2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.Volume2,
                        VolumeFilledToday2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.VolumeFilledToday2,
                        Price2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.Price2,
                        TriggerPrice2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.TriggerPrice2,
                        MinFillAon2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.MinFillAon2,
                        st_ord_flg_obj2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.st_ord_flg_obj2,
                        OpenClose2 = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.OpenClose2,
                        objadd = holder.HolderOrder[orderNo].MsSpdOeRequest.leg2.objadd
                    }
                };
                var buf = DataPacket.RawSerialize(track);

                StrPacketFormate p = new StrPacketFormate
                {
                    Length = IPAddress.NetworkToHostOrder((Int16)(buf.Length + 26)),
                    MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
                };

                var sendbuf = DataPacket.RawSerialize(p).Concat(buf).ToArray();

                Holder._OrderQueue.Enqueue(sendbuf);
            }
            else
            {
                // A missing order, or a refused rule check, is only logged.
                Console.WriteLine("check order number");
            }
        }
        public void EX_PL_ENTRY_IN()
        {
            // Builds the EX_PL entry request from GetEX_PL_REQUEST and queues the serialized
            // structure.
            EX_PL_REQUEST obj = GetEX_PL_REQUEST();
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(obj));
        }
        public void EX_PL_MOD_IN(double explNumber)
        {
            // Contract, quantity and account fields are fixed literals. EntryDateTime is the
            // result of Logic.Instance.ConvertToTimestamp, cast to short and then swapped.
            EX_PL_REQUEST track = new EX_PL_REQUEST
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.EX_PL_MOD_IN, "", Marshal.SizeOf(typeof(EX_PL_REQUEST))),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                obj_explinfo = new EX_PL_INFO
                {
                    Token = IPAddress.NetworkToHostOrder(41153),
                    InstrumentName = Encoding.ASCII.GetBytes("OPTIDX".ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes("BANKNIFTY".ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(1103898600),
                    StrikePrice = IPAddress.NetworkToHostOrder(1790000),
                    OptionType = Encoding.ASCII.GetBytes("CE".ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder((short)0),
                    ExplFlag = IPAddress.NetworkToHostOrder((short)1),
                    MarketType = IPAddress.NetworkToHostOrder((short)1),
                    AccountNumber = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(10)),
                    Quantity = IPAddress.NetworkToHostOrder((short)5),
                    ProCLi = IPAddress.NetworkToHostOrder((short)2),
                    ExerciseType = IPAddress.NetworkToHostOrder((short)0),
                    EntryDateTime = IPAddress.NetworkToHostOrder((short)Logic.Instance.ConvertToTimestamp(new DateTime(2014, 11, 24, 0, 0, 0, 0))),
                    BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                    TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                    BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                    ParticipantId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(12))
                }
            };
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(track));
        }
        public void EX_PL_CXL_IN(double explNumber)
        {
            // Built the same way as EX_PL_MOD_IN, with the EX_PL_CXL_IN transaction code.
            EX_PL_REQUEST track = new EX_PL_REQUEST
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.EX_PL_CXL_IN, "", Marshal.SizeOf(typeof(EX_PL_REQUEST))),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                obj_explinfo = new EX_PL_INFO
                {
                    Token = IPAddress.NetworkToHostOrder(41153),
                    InstrumentName = Encoding.ASCII.GetBytes("OPTIDX".ToUpper().PadRight(6)),
                    Symbol = Encoding.ASCII.GetBytes("BANKNIFTY".ToUpper().PadRight(10)),
                    ExpiryDate = IPAddress.NetworkToHostOrder(1103898600),
                    StrikePrice = IPAddress.NetworkToHostOrder(1790000),
                    OptionType = Encoding.ASCII.GetBytes("CE".ToUpper().PadRight(2)),
                    CALevel = IPAddress.NetworkToHostOrder((short)0),
                    ExplFlag = IPAddress.NetworkToHostOrder((short)1),
                    MarketType = IPAddress.NetworkToHostOrder((short)1),
                    AccountNumber = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(10)),
                    Quantity = IPAddress.NetworkToHostOrder((short)5),
                    ProCLi = IPAddress.NetworkToHostOrder((short)2),
                    ExerciseType = IPAddress.NetworkToHostOrder((short)0),
                    EntryDateTime = IPAddress.NetworkToHostOrder((short)Logic.Instance.ConvertToTimestamp(new DateTime(2014, 11, 20, 0, 0, 0, 0))),
                    BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                    TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                    BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                    ParticipantId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(12))
                }
            };
            Holder._OrderQueue.Enqueue(DataPacket.RawSerialize(track));
        }

        //***********************  Support functions************************8
        public static byte GetBitsToByteValue(byte bit0, byte bit1, byte bit2, byte bit3,
                                                         byte bit4, byte bit5, byte bit6, byte bit7)
        {
            // Argument k sets bit k of the result when it equals 1; any other value leaves the bit
            // clear. For example, (0,0,0,1,0,1,0,0) gives 8 + 32 = 40, and (0,1,0,0,0,0,0,0) gives
            // 2.
            byte[] bits = new byte[] { bit0, bit1, bit2, bit3, bit4, bit5, bit6, bit7 };
            byte value = 0;
            // The shift produces an int, so it is cast to byte before being OR-ed into value.
            for (byte i = 0; i < 8; i++)
                value |= (byte)(bits[i] == 1 ? 1 << i : 0);
            return value;
        }
        private Message_Header GetHeader(int transactionCode, string alphaChar, int length)
        {
            // Shared header for most requests: only the transaction code, trader id and length
            // vary. alphaChar is upper-cased and padded to two (PadRight does not truncate), the
            // timestamps are 8 zero bytes, and every number is swapped. length is cast to short,
            // so a size above 32767 wraps.
            Message_Header header = new Message_Header
            {
                TransactionCode = IPAddress.NetworkToHostOrder((short)transactionCode),
                LogTime = IPAddress.NetworkToHostOrder(0),
                AlphaChar = Encoding.ASCII.GetBytes(alphaChar.ToUpper().PadRight(2)),
                TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                ErrorCode = IPAddress.NetworkToHostOrder((short)0),
                Timestamp = new byte[8],
                TimeStamp1 = new byte[8],
                TimeStamp2 = new byte[8],
                MessageLength = IPAddress.NetworkToHostOrder((short)length)
            };
            return header;
        }
        private MS_SYSTEM_INFO_REQ GetMS_SYSTEM_INFO_REQ(int lastUpdatePortfolioTime)
        {
            // lastUpdatePortfolioTime is swapped here, so callers pass a host value.
            MS_SYSTEM_INFO_REQ track = new MS_SYSTEM_INFO_REQ
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.SYSTEM_INFORMATION, "",
                                         Marshal.SizeOf(typeof(MS_SYSTEM_INFO_REQ))),
                LastUpdatePortfolioTime = IPAddress.NetworkToHostOrder(lastUpdatePortfolioTime)
            };
            return track;
        }
        private MS_TRADE_INQ_DATA GetMS_TRADE_INQ_DATA()
        {
            // Header-only trade inquiry carrying the TRADE_MOD_IN code.
            MS_TRADE_INQ_DATA track = new MS_TRADE_INQ_DATA
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.TRADE_MOD_IN, "",
                             Marshal.SizeOf(typeof(MS_TRADE_INQ_DATA)))
            };
            return track;
        }
        private EX_PL_REQUEST GetEX_PL_REQUEST()
        {
            // Wraps the fixed EX_PL_INFO body in a header sized by Marshal.SizeOf of
            // EX_PL_REQUEST.
            EX_PL_REQUEST track = new EX_PL_REQUEST
            {
                header_obj = GetHeader((int)OsCore.TransactionCode.EX_PL_ENTRY_IN, "",
                Marshal.SizeOf(typeof(EX_PL_REQUEST))),
                ReasonCode = IPAddress.NetworkToHostOrder((short)0),
                obj_explinfo = GetEX_PL_INFO()
            };
            return track;
        }

        private EX_PL_INFO GetEX_PL_INFO()
        {
            // Fixed exercise body. Unlike the modify and cancel builders, account and participant
            // are spaces and the exercise type is 1.
            EX_PL_INFO track = new EX_PL_INFO
            {
                Token = IPAddress.NetworkToHostOrder(41153),
                InstrumentName = Encoding.ASCII.GetBytes("OPTIDX".ToUpper().PadRight(6)),
                Symbol = Encoding.ASCII.GetBytes("BANKNIFTY".ToUpper().PadRight(10)),
                ExpiryDate = IPAddress.NetworkToHostOrder(1103898600),
                StrikePrice = IPAddress.NetworkToHostOrder(1790000),
                OptionType = Encoding.ASCII.GetBytes("CE".ToUpper().PadRight(2)),
                CALevel = IPAddress.NetworkToHostOrder((short)0),
                ExplFlag = IPAddress.NetworkToHostOrder((short)1),
                MarketType = IPAddress.NetworkToHostOrder((short)1),
                AccountNumber = Encoding.ASCII.GetBytes("".ToUpper().PadRight(10)),
                Quantity = IPAddress.NetworkToHostOrder((short)5),
                ProCLi = IPAddress.NetworkToHostOrder((short)2),
                ExerciseType = IPAddress.NetworkToHostOrder((short)1),
                EntryDateTime = IPAddress.NetworkToHostOrder((short)Logic.Instance.ConvertToTimestamp(new DateTime(2014, 11, 22, 0, 0, 0, 0))),
                BranchId = IPAddress.NetworkToHostOrder(Global.Instance.BranchId),
                TraderId = IPAddress.NetworkToHostOrder(Global.Instance.UserId),
                BrokerId = Encoding.ASCII.GetBytes(Global.Instance.MemberId.ToUpper().PadRight(5)),
                ParticipantId = Encoding.ASCII.GetBytes("".ToUpper().PadRight(12))
            };
            return track;
        }
        private StrPacketFormate GetStrPacketFormate(int msgSize)
        {
            // Length is the marshalled size of StrPacketFormate plus msgSize, with a message count
            // of 1, both swapped. If the prefix marshals to 26 bytes and the body to 100, Length
            // holds 126.
            StrPacketFormate StructdataPa = new StrPacketFormate
            {
                Length = IPAddress.NetworkToHostOrder((Int16)(Marshal.SizeOf(typeof(StrPacketFormate)) + msgSize)),
                MsgCount = IPAddress.NetworkToHostOrder((Int16)1)
            };
            return StructdataPa;
        }
        public bool OE_rules()
        {
            return true;
        }




        public void CheckCase(Int16 transactionCode, byte[] buffer)
        {
            // Dispatches one received message by transaction code. UPDATE_LOCALDB and
            // DOWNLOAD_RECORD call back in with their inner message, so this switch also handles
            // nested records.
            switch (transactionCode)
            {
                // The DownloadType codes only update stored state and logs. None of them pushes to
                // a client.
                case (int)DownloadType.SIGN_ON_REQUEST_OUT:
                    SIGN_ON_REQUEST_OUT(buffer);
                    break;
                case (int)DownloadType.SYSTEM_INFORMATION_OUT:
                    SYSTEM_INFORMATION_OUT(buffer);
                    break;
                case (int)DownloadType.PARTIAL_SYSTEM_INFORMATION:
                    PARTIAL_SYSTEM_INFORMATION(buffer);
                    break;
                case (int)DownloadType.UPDATE_LOCALDB_HEADER:
                    UPDATE_LOCALDB_HEADER(buffer);
                    break;
                case (int)DownloadType.UPDATE_LOCALDB:
                    UPDATE_LOCALDB(buffer);
                    break;
                case (int)DownloadType.BCAST_SECURITY_MSTR_CHG:
                    BCAST_SECURITY_MSTR_CHG(buffer);
                    break;
                case (int)DownloadType.BCAST_SECURITY_STATUS_CHG:
                    BCAST_SECURITY_STATUS_CHG(buffer);
                    break;
                case (int)DownloadType.BCAST_PART_MSTR_CHG:
                    BCAST_PART_MSTR_CHG(buffer);
                    break;
                case (int)DownloadType.BCAST_INSTR_MSTR_CHG:
                    BCAST_INSTR_MSTR_CHG(buffer);
                    break;
                case (int)DownloadType.BCAST_INDEX_MSTR_CHG:
                    BCAST_INDEX_MSTR_CHG(buffer);
                    break;
                case (int)DownloadType.BCAST_INDEX_MAP_TABLE:
                    BCAST_INDEX_MAP_TABLE(buffer);
                    break;
                case (int)DownloadType.UPDATE_LOCALDB_TRAILER:
                    UPDATE_LOCALDB_TRAILER(buffer);
                    break;
                case (int)DownloadType.EXCH_PORTF_OUT:
                    EXCH_PORTF_OUT(buffer);
                    break;
                case (int)DownloadType.HEADER_RECORD:
                    HEADER_RECORD(buffer);
                    break;
                case (int)DownloadType.DOWNLOAD_RECORD:
                    DOWNLOAD_RECORD(buffer);
                    break;
                case (int)DownloadType.TRAILER_RECORD:
                    TRAILER_RECORD(buffer);
                    break;
                case (int)DownloadType.SIGN_OFF_REQUEST_OUT:
                    SIGN_OFF_REQUEST_OUT(buffer);
                    break;

                // Non-TR trade confirmations go straight to their handler, which does its own
                // client push.
                case (int)OsCore.TransactionCode.TRADE_CONFIRMATION_OUT:
                    TRADE_CONFIRMATION(buffer);
                    break;
                // For these codes the raw buffer is handed to OrderResponce first, and the handler
                // then deserializes it and stores what it needs.
                case (int)OsCore.TransactionCode.ON_STOP_NOTIFICATION:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ON_STOP_NOTIFICATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_ERROR_TR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ORDER_ERROR_TR(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_MOD_REJECT_TR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ORDER_MOD_REJECT_TR(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_CANCEL_REJECT_TR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ORDER_CANCEL_REJECT_TR(buffer);
                    break;
                // TR order confirmation: the nnf is read as a double at byte 148 and the order
                // number at byte 56, both straight from the buffer.
                case (int)OsCore.TransactionCode.ORDER_CONFIRMATION_TR:
                    {
                        // The cast to Int64 truncates any fraction, so 123100.0 becomes 123100.
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 148));
                        if (nnf % 1000 == 100)
                        {
                            // In the manual branch the map is written before the suffix is
                            // stripped. Holder.holderOrderNNf therefore keeps 123100, and the
                            // trade handlers strip the 100 themselves.
                            Holder.holderOrderNNf[Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 56))] = nnf;
                            nnf = nnf - 100;
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            Console.WriteLine(DateTime.Now + " Manual Order copnfirmation");
                        }
                        else
                        {
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            // The automated branch records the same unchanged nnf, but only after
                            // pushing to client and strategy.
                            Holder.holderOrderNNf[Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 56))] = nnf;
                        }
                    }
                    // The order is added to holder.HolderOrder only after the pushes above.
                    ORDER_CONFIRMATION_TR(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_MOD_CONFIRMATION_TR:
                    {

                        // Modification and cancel confirmations use the same byte-148 nnf and
                        // routing rule, but leave Holder.holderOrderNNf untouched.
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 148));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            Console.WriteLine(DateTime.Now + " Manual Order Modified");
                        }
                        else
                        {
                            StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        }
                        ORDER_MOD_CONFIRMATION_TR(buffer);
                    }
                    break;
                case (int)OsCore.TransactionCode.ORDER_CXL_CONFIRMATION_TR:
                    {

                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 148));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            Console.WriteLine(DateTime.Now + " Manual Order Canceled");
                        }
                        else
                        {
                            StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        }
                    }
                    // The held order is removed after the client, and the strategy for non-manual
                    // orders, have been told.
                    ORDER_CXL_CONFIRMATION_TR(buffer);
                    break;
                case (int)OsCore.TransactionCode.PRICE_CONFIRMATION_TR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    PRICE_CONFIRMATION_TR(buffer);
                    break;
                // TR trades do their own routing from Holder.holderOrderNNf inside
                // TRADE_CONFIRMATION_TR.
                case (int)OsCore.TransactionCode.TRADE_CONFIRMATION_TR:
                    TRADE_CONFIRMATION_TR(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_ERROR_OUT:
                    {
                        // Non-TR order structures carry the nnf at byte 224 instead of 148.
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 224));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        }
                        else
                        {
                            StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                            ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        }
                    }
                    ORDER_ERROR_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.PRICE_CONFIRMATION:
                    ClientHandler.Instance.OrderResponce(buffer);
                    PRICE_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_CONFIRMATION_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ORDER_CONFIRMATION_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.FREEZE_TO_CONTROL:
                    ClientHandler.Instance.OrderResponce(buffer);
                    FREEZE_TO_CONTROL(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_MOD_CONFIRM_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    ORDER_MOD_CONFIRM_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_MOD_REJ_OUT:
                    {
                        // For these non-TR results the suffix is stripped, but both strategy and
                        // client are pushed whatever the nnf. For example, 5100 reaches both as
                        // 5000.
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 224));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                        }
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    ORDER_MOD_REJ_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_CANCEL_CONFIRM_OUT:
                    {
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 224));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                        }
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    // The handler then removes the order, keyed by the spread structure's
                    // OrderNumber1.
                    ORDER_CANCEL_CONFIRM_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.BATCH_ORDER_CANCEL:
                    {
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 224));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                        }
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    BATCH_ORDER_CANCEL(buffer);
                    break;
                case (int)OsCore.TransactionCode.ORDER_CXL_REJ_OUT:
                    {
                        long nnf = (Int64)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(buffer, 224));
                        if (nnf % 1000 == 100)
                        {
                            nnf = nnf - 100;
                        }
                        StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, buffer);
                        ClientHandler.Instance.PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, buffer);
                    }
                    ORDER_CXL_REJ_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.TRADE_ERROR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    TRADE_ERROR(buffer);
                    break;
                case (int)OsCore.TransactionCode.TRADE_CANCEL_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    TRADE_CANCEL_OUT(buffer);
                    break;

                // Spread results pass the buffer to OrderResponce. The handlers then store the
                // order and push it to the client again.
                case (int)OsCore.TransactionCode.SP_ORDER_CONFIRMATION:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.SP_ORDER_MOD_CON_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_MOD_CON_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.SP_ORDER_CXL_CONFIRMATION:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_CXL_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.SP_ORDER_MOD_REJ_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_MOD_REJ_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.SP_ORDER_CXL_REJ_OUT:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_CXL_REJ_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.SP_ORDER_ERROR_out:
                    ClientHandler.Instance.OrderResponce(buffer);
                    SP_ORDER_ERROR_out(buffer);
                    break;

                // Two-leg codes go straight to their handlers, which route the buffer themselves.
                // Among the multi-leg codes, only THRL_ORDER_ERROR also goes through
                // OrderResponce.
                case (int)OsCore.TransactionCode.TWOL_ORDER_CONFIRMATION:
                    TWOL_ORDER_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.TWOL_ORDER_ERROR:
                    TWOL_ORDER_ERROR(buffer);
                    break;
                case (int)OsCore.TransactionCode.TWOL_ORDER_CXL_CONFIRMATION:
                    TWOL_ORDER_CXL_CONFIRMATION(buffer);
                    break;

                case (int)OsCore.TransactionCode.THRL_ORDER_CONFIRMATION:
                    THRL_ORDER_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.THRL_ORDER_ERROR:
                    ClientHandler.Instance.OrderResponce(buffer);
                    THRL_ORDER_ERROR(buffer);
                    break;
                case (int)OsCore.TransactionCode.THRL_ORDER_CXL_CONFIRMATION:
                    THRL_ORDER_CXL_CONFIRMATION(buffer);
                    break;

                case (int)OsCore.TransactionCode.EX_PL_ENTRY_OUT:
                    // The EX_PL and report codes only store the latest message per transaction
                    // code.
                    EX_PL_ENTRY_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.EX_PL_CONFIRMATION:
                    EX_PL_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.EX_PL_MOD_CONFIRMATION:
                    EX_PL_MOD_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.EX_PL_CXL_OUT:
                    EX_PL_CXL_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.EX_PL_CXL_CONFIRMATION:
                    EX_PL_CXL_CONFIRMATION(buffer);
                    break;
                case (int)OsCore.TransactionCode.RPRT_MARKET_STATS_OUT_RPT:
                    RPRT_MARKET_STATS_OUT_RPT(buffer);
                    break;

                //**** Call Auction   
                case (int)OsCore.TransactionCode.NEG_ORDER_BY_CPID:
                    NEG_ORDER_BY_CPID(buffer);
                    break;
                // Code 5295 is logged with the buffer length and not processed further.
                case 5295:
                    Console.WriteLine("5295: Not Handeled Due to Bugs => Buffer Size: " + buffer.Length);
                    break;
                case (int)OsCore.TransactionCode.SECURITY_OPEN_PRICE:
                    SECURITY_OPEN_PRICE(buffer);
                    break;

                //**** Broadcast response     
                case (int)OsCore.TransactionCode.BCAST_JRNL_VCT_MSG:
                    // The broadcast codes reach handlers that are mostly empty. Only the journal
                    // message is stored.
                    BCAST_JRNL_VCT_MSG(buffer);
                    break;
                case (int)OsCore.TransactionCode.BC_OPEN_MESSAGE:
                    BC_OPEN_MESSAGE(buffer);
                    break;
                case (int)OsCore.TransactionCode.BC_CLOSE_MESSAGE:
                    BC_CLOSE_MESSAGE(buffer);
                    break;
                case (int)OsCore.TransactionCode.BC_PREOPEN_SHUTDOWN_MSG:
                    BC_PREOPEN_SHUTDOWN_MSG(buffer);
                    break;
                case (int)OsCore.TransactionCode.BC_CIRCUIT_CHECK:
                    BC_CIRCUIT_CHECK(buffer);
                    break;
                case (int)OsCore.TransactionCode.BC_NORMAL_MKT_PREOPEN_ENDED:
                    BC_NORMAL_MKT_PREOPEN_ENDED(buffer);
                    break;

                case (int)OsCore.TransactionCode.MKT_MVMT_CM_OI_IN:
                    MKT_MVMT_CM_OI_IN(buffer);
                    break;

                case (int)OsCore.TransactionCode.BCAST_MBO_MBP_UPDATE:
                    BCAST_MBO_MBP_UPDATE(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_MW_ROUND_ROBIN:
                    BCAST_MW_ROUND_ROBIN(buffer);
                    break;

                //**** Broadcast Structure Code...            
                case (int)OsCore.TransactionCode.BCAST_TICKER_AND_MKT_INDEX:
                    BCAST_TICKER_AND_MKT_INDEX(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_INDUSTRY_INDEX_UPDATE:
                    BCAST_INDUSTRY_INDEX_UPDATE(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_SYSTEM_INFORMATION_OUT:
                    BCAST_SYSTEM_INFORMATION_OUT(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_ONLY_MBP:
                    BCAST_ONLY_MBP(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_SECURITY_STATUS_CHG_PREOPEN:
                    BCAST_SECURITY_STATUS_CHG_PREOPEN(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_SPD_MBP_DELTA:
                    BCAST_SPD_MBP_DELTA(buffer);
                    break;
                case (int)OsCore.TransactionCode.BCAST_TURNOVER_EXCEEDED:
                    BCAST_TURNOVER_EXCEEDED(buffer);
                    break;
                case (int)OsCore.TransactionCode.BROADCAST_BROKER_REACTIVATED:
                    BROADCAST_BROKER_REACTIVATED(buffer);
                    break;
                // Unknown codes are logged with their value and dropped. An unlisted inner
                // download record is skipped without stopping the download.
                default:
                    Console.WriteLine("Invalid TransactionCode Received By TAP: " + transactionCode);
                    break;
            }

        }
    }
}
