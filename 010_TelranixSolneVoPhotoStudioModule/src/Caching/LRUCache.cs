using System.Collections.Generic;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching
{
    /// <summary>
    /// Process-wide store keyed by string that keeps the most recently used entries. Reading or
    /// writing an entry makes it the most recent; adding one beyond the capacity drops the least
    /// recently used. All access locks the table.
    /// </summary>
    internal sealed class LRUCache
    {
        private const int Capacity = 64;

        private readonly Dictionary<string, LinkedListNode<KeyValuePair<string, object>>> _map = new Dictionary<string, LinkedListNode<KeyValuePair<string, object>>>();
        private readonly LinkedList<KeyValuePair<string, object>> _order = new LinkedList<KeyValuePair<string, object>>();

        public static LRUCache Current { get; } = new LRUCache();

        /// <summary>
        /// A missing key gives null.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (_map)
                {
                    if (!_map.TryGetValue(key, out var node))
                        return null;
                    _order.Remove(node);
                    _order.AddFirst(node);
                    return node.Value.Value;
                }
            }
            set
            {
                lock (_map)
                {
                    if (_map.TryGetValue(key, out var node))
                    {
                        _order.Remove(node);
                        _map.Remove(key);
                    }
                    _map[key] = _order.AddFirst(new KeyValuePair<string, object>(key, value));
                    if (_map.Count > Capacity)
                    {
                        var last = _order.Last;
                        _order.RemoveLast();
                        _map.Remove(last.Value.Key);
                    }
                }
            }
        }

        public void Remove(string key)
        {
            lock (_map)
            {
                if (_map.TryGetValue(key, out var node))
                {
                    _order.Remove(node);
                    _map.Remove(key);
                }
            }
        }
    }
}
