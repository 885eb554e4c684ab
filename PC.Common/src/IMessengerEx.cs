/*
 * Wraps the MvvmLight Messenger.Default so that registrations can be found again by machine. Each
 * registration uses an MD5 key built from machine, recipient text and token. That key string is
 * handed to the messenger as the recipient, and the token name is used as the messenger token.
 * Every key is also recorded in a static list, which lets Unregister remove all registrations for
 * one machine. Send broadcasts on token.ToString(), so only handlers registered with the same
 * eNotifyType receive a message. Register and Unregister swallow every exception.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PC.Common
{
    public static class IMessengerEx
    {
        /// <summary>
        /// One tracked registration. key is the hash passed to the messenger, and the other fields
        /// allow filtering by machine and recipient text.
        /// </summary>
        private class MessengerVO
        {
            public string key { get; set; }
            public string machineId { get; set; }
            public string recipient { get; set; }
            public string token { get; set; }
        }

        /// <summary>
        /// 用来缓存生成的注册消息，方便根据条件取消注册.
        /// </summary>
        private static List<MessengerVO> cacheRegisterMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Registers action under a key built from machine, recipient and token. Any earlier
        /// registration with the same key is dropped first, so calling this again replaces the
        /// handler instead of adding a second one.
        /// </summary>
        public static void Register(string machineId, object recipient, eNotifyType token, Action<NotificationMessage> action)
        {
            try
            {
                if (cacheRegisterMessage == null)
                {
                    cacheRegisterMessage = new List<MessengerVO>();
                }

                MessengerVO tmp_item = getRegisterVO(machineId, recipient, token);
                // A null recipient yields no record, so nothing is registered.
                if (tmp_item == null)
                {
                    return;
                }

                var tmp_registers = cacheRegisterMessage.Where(A => A.key == tmp_item.key).ToList();
                tmp_registers.ForEach(A =>
                {
                    Messenger.Default.Unregister<NotificationMessage>(A.key, A.token);
                    cacheRegisterMessage.Remove(A);
                });

                Messenger.Default.Register<NotificationMessage>(tmp_item.key, tmp_item.token, action);
                cacheRegisterMessage.Add(tmp_item);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The as-cast succeeds only when T is NotificationMessage itself. For a derived T, the
        /// lambda casts each incoming message to T before calling action.
        /// </summary>
        public static void Register<T>(string machineId, object recipient, eNotifyType token, Action<T> action) where T : NotificationMessage
        {
            // Passed on as it is: the messenger holds handlers weakly, so a wrapping closure would be
            // collected at the next GC.
            Register(machineId, recipient, token, action as Action<NotificationMessage> ?? (A => action((T)A)));
        }

        /// <summary>
        /// 注销消息
        /// </summary>
        /// <param name="machineId">设备标识</param>
        /// <param name="is_common">是否取消所有注册（包括客户端的）.</param>
        public static void Unregister(string machineId, bool is_common = true)
        {
            try
            {
                if (cacheRegisterMessage == null)
                {
                    cacheRegisterMessage = new List<MessengerVO>();
                }

                // Calls made with the shared fixed identifier do nothing, so its registrations
                // survive every machine-based unregister.
                if (machineId == "SYVIZA-DORMEDOR-2015")
                {
                    return;
                }

                List<MessengerVO> tmp_register_items = null;
                if (is_common)
                {
                    tmp_register_items = cacheRegisterMessage.Where(A => A.machineId == machineId).ToList();
                }
                else
                {
                    tmp_register_items = cacheRegisterMessage.Where(A => A.machineId == machineId && !A.recipient.ToLower().Contains("SYVIZA-DORMEDOR-2015".ToLower())).ToList();
                }

                if (tmp_register_items == null || tmp_register_items.Count == 0)
                {
                    return;
                }

                tmp_register_items.ForEach(A =>
                {
                    Messenger.Default.Unregister<NotificationMessage>(A.key, A.token);
                    cacheRegisterMessage.Remove(A);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes only the registration matching this exact machine, recipient and token, by
        /// rebuilding the same hash Register used. A null recipient throws inside getRegisterVOKey,
        /// and the catch turns the call into a no-op.
        /// </summary>
        public static void Unregister(string machineId, object recipient, eNotifyType token)
        {
            try
            {
                if (cacheRegisterMessage == null)
                {
                    cacheRegisterMessage = new List<MessengerVO>();
                }

                string tmp_item_key = getRegisterVOKey(machineId, recipient, token);

                var tmp_registers = cacheRegisterMessage.Where(A => A.key == tmp_item_key).ToList();

                if (tmp_registers == null || tmp_registers.Count == 0)
                {
                    return;
                }

                tmp_registers.ForEach(A =>
                {
                    Messenger.Default.Unregister<NotificationMessage>(A.key, A.token);
                    cacheRegisterMessage.Remove(A);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// 将需要处理的消息，广播出去.
        /// </summary>
        /// <param name="message">消息.</param>
        /// <param name="token">标识.</param>
        public static void Send(NotificationMessage message, eNotifyType token)
        {
            try
            {
                if (cacheRegisterMessage == null)
                {
                    cacheRegisterMessage = new List<MessengerVO>();
                }
                Messenger.Default.Send<NotificationMessage>(message, token.ToString());
            }
            catch (Exception ex)
            {
                string tmp_message = ex.Message;
                ClientLog.ConsoleLog("IMessenger Send ：" + tmp_message);
            }
        }

        public static void Send<T>(T message, eNotifyType token) where T : NotificationMessage
        {
            Send((NotificationMessage)message, token);
        }

        private static MessengerVO getRegisterVO(string machineId, object recipient, eNotifyType token)
        {
            if (recipient == null)
            {
                return null;
            }

            MessengerVO result = new MessengerVO
            {
                key = getRegisterVOKey(machineId, recipient, token),
                machineId = machineId,
                recipient = recipient.ToString(),
                token = token.ToString()
            };
            return result;
        }

        /// <summary>
        /// Joins the three parts with commas and hashes the result. For example, machine "M1", a
        /// recipient whose ToString gives "X" and token T hash the text "M1,X,T". Two recipients
        /// with the same ToString therefore share a key.
        /// </summary>
        private static string getRegisterVOKey(string machineId, object recipient, eNotifyType token)
        {
            string tmp_key = string.Format("{0},{1},{2}", machineId, recipient.ToString(), token.ToString());
            tmp_key = JsonHelper.GetMD5String(tmp_key);
            return tmp_key;
        }
    }
}
