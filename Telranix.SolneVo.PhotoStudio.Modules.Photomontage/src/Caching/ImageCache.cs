/*
 * Keeps one process-wide table of cached objects keyed by string and caps it at maxCount entries.
 * The public methods are thin wrappers over private helpers, and each helper locks the same table.
 * Release and SetTarget let a key string act as a named slot. Values stored as WeakReference are
 * dropped once their targets are collected, either when an add finds the table full or on any
 * Clean call.
 */
using System;
using System.Collections;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching
{
internal static class ImageCache
{
    /// <summary>
    /// Shared by every caller; the private helpers lock this instance, so any new access to it must
    /// take the same lock.
    /// </summary>
    private static Hashtable cache = new Hashtable();
    /// <summary>
    /// Once Count reaches this, an add first prunes collected weak references, and it stores
    /// nothing if none were freed.
    /// </summary>
    private static int maxCount = 300;

    internal static void Add(string str, object value)
    {
        AddToCache(str, value, cache);
    }

    internal static void Remove(string str)
    {
        RemoveFromCache(str, cache);
    }

    internal static object Get(string str)
    {
        return GetFromCache(str, cache);
    }

    internal static void Clean(CleanCacheEnum cleanCache)
    {
        CleanCache(cache, cleanCache);
    }

    /// <summary>
    /// Empties the slot named by the key (such as ImageDocumentNode.MainImage).
    /// </summary>
    internal static void Release(this string str)
    {
        Remove(str);
    }

    /// <summary>
    /// Puts the target in the slot named by the key, replacing what it held.
    /// </summary>
    internal static void SetTarget(this string str, WeakReference target)
    {
        // Remove comes first because Add leaves an existing key untouched, so without it the old
        // value would stay.
        Remove(str);
        Add(str, target);
    }

    private static void AddToCache(string str, object value, Hashtable hashtable)
    {
        lock (hashtable)
        {
            // An existing key keeps its value; replacing one goes through SetTarget.
            if (hashtable.Contains(str))
            {
                return;
            }

            if (hashtable.Count == maxCount)
            {
                ArrayList keysToRemove = new ArrayList();
                // Keys are gathered first and removed afterwards, since changing a Hashtable while
                // enumerating it throws.
                foreach (DictionaryEntry entry in hashtable)
                {
                    WeakReference target = entry.Value as WeakReference;
                    if ((target != null) && (target.Target == null))
                    {
                        keysToRemove.Add(entry.Key);
                    }
                }
                foreach (object key in keysToRemove)
                {
                    hashtable.Remove(key);
                }
            }

            // Example: with 300 live entries nothing is pruned, Count stays 300 and the new value
            // is dropped without notice.
            if (hashtable.Count != maxCount)
            {
                hashtable[str] = value;
            }
        }
    }

    private static void CleanCache(Hashtable hashtable, CleanCacheEnum cleanCache)
    {
        lock (hashtable)
        {
            ArrayList keysToRemove = new ArrayList();
            foreach (DictionaryEntry entry in hashtable)
            {
                WeakReference target = entry.Value as WeakReference;
                // Collected weak references are removed under every mode; live entries and values
                // that are not WeakReference are handled by the mode checks below.
                if ((target != null) && (target.Target == null))
                {
                    keysToRemove.Add(entry.Key);
                }
                else if (cleanCache == CleanCacheEnum.All)
                {
                    keysToRemove.Add(entry.Key);
                }
                else if (cleanCache == CleanCacheEnum.AllButMainAndCutOutImage && !Equals(entry.Key, ImageDocumentNode.MainImage)
                    && !Equals(entry.Key, ImageDocumentNode.CutOutImage))
                {
                    // Keeps only the keys equal to ImageDocumentNode.MainImage and CutOutImage;
                    // any other mode value removes only collected entries.
                    keysToRemove.Add(entry.Key);
                }
            }

            foreach (object key in keysToRemove)
            {
                hashtable.Remove(key);
            }
        }
    }

    private static void RemoveFromCache(string str, Hashtable hashtable)
    {
        lock (hashtable)
        {
            if (hashtable.Contains(str))
            {
                hashtable.Remove(str);
            }
        }
    }

    private static object GetFromCache(string str, Hashtable hashtable)
    {
        lock (hashtable)
        {
            // Hashtable returns null for a missing key, so callers cannot tell a missing key from
            // a stored null.
            return hashtable[str];
        }
    }
}
}
