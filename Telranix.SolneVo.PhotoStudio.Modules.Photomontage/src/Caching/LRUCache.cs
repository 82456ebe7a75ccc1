namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching
{
    /// <summary>
    /// The document loader's view of the process-wide image store (ImageCache), so the bitmaps
    /// it caches and the main and cut-out image slots set by the view model are one store.
    /// Entries are weak references; ImageCache drops dead ones when it is full.
    /// </summary>
    internal sealed class LRUCache
    {
        public static LRUCache Current { get; } = new LRUCache();

        /// <summary>
        /// A missing key gives null; setting replaces what the key held.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return ImageCache.Get(key);
            }
            set
            {
                ImageCache.Remove(key);
                ImageCache.Add(key, value);
            }
        }

        public void Remove(string key)
        {
            ImageCache.Remove(key);
        }
    }
}
