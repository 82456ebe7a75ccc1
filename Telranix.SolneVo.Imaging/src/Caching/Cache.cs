/*
 * A process-wide static cache of up to 100 entries behind a lock. When full, it purges entries
 * whose WeakReference target has been collected before adding a new key. Unlike the per-instance
 * cache, it never replaces the value of an existing key. It writes every outcome to the console.
 */
using System.Collections;
using System;

namespace Telranix.SolneVo.Imaging.Caching
{
    internal static class Cache
    {
        private static Hashtable cache = new Hashtable();
        private static int capacity = 100;

        internal static void Add(string key, object value)
        {
            lock (cache)
            {
                if (cache.Contains(key) == false)
                {
                    // Purging happens only at exactly capacity and removes only dead WeakReference
                    // values.
                    if (cache.Count == capacity)
                    {
                        ArrayList cleanArr = new ArrayList();
                        foreach (DictionaryEntry de in cache)
                        {
                            WeakReference wr = de.Value as WeakReference;
                            if (wr != null && wr.Target == null)
                                cleanArr.Add(de.Key);
                        }

                        foreach (object key2 in cleanArr)
                            cache.Remove(key2);

                        // Prints the number of free slots after the purge, which equals the number
                        // of entries removed.
                        Console.WriteLine("[OK] Cleaned cache = " + (capacity - cache.Count));
                    }

                    // If the purge freed nothing, the value is not stored and an error line is
                    // printed instead.
                    if (cache.Count != capacity)
                    {
                        cache[key] = value;
                        Console.WriteLine("[OK] Cache size = " + cache.Count);
                    }
                    else
                        Console.WriteLine("[Error] Cache is full");
                }
                else
                    Console.WriteLine("[Warning] Already in the cache");
            }
        }

        internal static void Remove(string key)
        {
            lock (cache)
            {
                if (cache.Contains(key))
                {
                    cache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        internal static object Check(string key)
        {
            object value;

            lock (cache)
            {
                value = cache[key];
            }

            return value;
        }
    }
}
