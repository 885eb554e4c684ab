/*
 * Keeps named system mutexes in a static dictionary keyed by name. CreateMutex creates or opens a
 * mutex and stores it; ExistMutex checks by name whether any process has created it; the two
 * ReleaseMutex overloads close and drop one stored handle or all of them. The dictionary is
 * created lazily on the first CreateMutex call.
 */
using System.Collections.Generic;
using System.Threading;

namespace PC.Common
{
    /// <summary>
    /// 互斥体
    /// </summary>
    public class JMutex
    {

        private static Dictionary<string, Mutex> _dic_mutex = null;
        /// <summary>
        /// 检查互斥体是否已存在
        /// </summary>
        /// <param name="mutexValue"></param>
        /// <returns></returns>
        public static bool ExistMutex(string mutexValue)
        {
            try
            {
                // OpenExisting throws when no mutex of that name exists, and the catch turns that
                // into false.
                Mutex m = Mutex.OpenExisting(mutexValue);
                return m != null;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 创建互斥体
        /// </summary>
        /// <param name="mutexValue"></param>
        /// <returns></returns>
        public static bool CreateMutex(string mutexValue)
        {
            if (_dic_mutex == null) { _dic_mutex = new Dictionary<string, Mutex>(); }

            // A name already stored returns true without creating a second handle.
            if (_dic_mutex.ContainsKey(mutexValue)) { return true; }

            try
            {
                var value_get = false;
                // With initiallyOwned true, the calling thread gets ownership only when value_get
                // comes back true, meaning the mutex was newly created. The method returns true
                // either way once the handle is stored.
                Mutex m = new Mutex(true, mutexValue, out value_get);

                _dic_mutex.Add(mutexValue, m);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 释放互斥体
        /// </summary>
        public static void ReleaseMutex()
        {
            if (_dic_mutex == null || _dic_mutex.Count == 0)
            {
                return;
            }

            foreach (var item in _dic_mutex)
            {
                item.Value.Close();
                item.Value.Dispose();
            }
            _dic_mutex.Clear();
        }

        /// <summary>
        /// 释放互斥体
        /// </summary>
        /// <param name="mutexValue"></param>
        public static void ReleaseMutex(string mutexValue)
        {
            if (_dic_mutex == null || _dic_mutex.Count == 0) { return; }
            if (string.IsNullOrEmpty(mutexValue)) { return; }
            if (!_dic_mutex.ContainsKey(mutexValue)) { return; }

            try
            {
                _dic_mutex[mutexValue].Close();
                _dic_mutex[mutexValue].Dispose();
                _dic_mutex.Remove(mutexValue);
            }
            catch
            {

            }
        }
    }
}
