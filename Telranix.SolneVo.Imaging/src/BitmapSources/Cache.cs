/*
 * A lock-guarded Hashtable that maps string keys to objects and holds at most MAX_CACHE_SIZE
 * entries. Adding a key that is already present always replaces its value. Adding a new key to a
 * full table first removes every entry whose value is a WeakReference with a collected target. If
 * no such entry exists, the new object is dropped without notice. Lookups return null for absent
 * keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class Cache
    {
        private Hashtable m_Cache = new Hashtable();

        public int MAX_CACHE_SIZE { get; private set; } = 300;

        public Cache(int capacity = 300)
        {
            this.MAX_CACHE_SIZE = capacity;
        }

        public void AddToCache(string uri, object obj)
        {
            lock (m_Cache)
            {
                if (m_Cache.Contains(uri) == false)
                {
                    // Purging runs only when the count equals the limit exactly. For example, a
                    // limit of 300 with 300 entries, two of them dead weak references, drops to
                    // 298 entries before the insert.
                    if (m_Cache.Count == MAX_CACHE_SIZE)
                    {
                        ArrayList cleanArr = new ArrayList();
                        foreach (DictionaryEntry de in m_Cache)
                        {
                            WeakReference wr = de.Value as WeakReference;
                            if (wr != null && wr.Target == null)
                                cleanArr.Add(de.Key);
                        }

                        foreach (object key in cleanArr)
                            m_Cache.Remove(key);
                    }

                    // The count is still at the limit only when the purge found nothing to remove,
                    // and in that case the object is not stored.
                    if (m_Cache.Count != MAX_CACHE_SIZE)
                        m_Cache[uri] = obj;
                }
                else
                {
                    m_Cache[uri] = obj;
                }
            }
        }

        public void RemoveFromCache(string uri)
        {
            lock (m_Cache)
            {
                if (m_Cache.Contains(uri))
                {
                    m_Cache.Remove(uri);
                }
            }
        }

        public object CheckCache(string uri)
        {
            object imageObject;

            lock (m_Cache)
            {
                imageObject = m_Cache[uri];
            }

            return imageObject;
        }
    }
}
