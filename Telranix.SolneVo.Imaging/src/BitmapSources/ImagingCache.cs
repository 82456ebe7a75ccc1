using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// String-keyed store of computed tables, safe to share between threads. Get returns null for
    /// a key not set yet.
    /// </summary>
    public class ImagingCache
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public object Get(string key)
        {
            lock (_items)
            {
                return _items.TryGetValue(key, out object value) ? value : null;
            }
        }

        public void Set(string key, object value)
        {
            lock (_items)
            {
                _items[key] = value;
            }
        }
    }
}
