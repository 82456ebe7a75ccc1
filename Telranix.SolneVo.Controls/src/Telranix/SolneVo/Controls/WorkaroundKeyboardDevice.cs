/*
 * Answers whether a key is down from layered sources: an exact cache fed by key events, WPF's
 * Keyboard for modifier keys, and otherwise the STA access service, optionally served by a fuzzy
 * cache that is cleared shortly after use. All state is static and shared, including a flag for
 * whether the artboard has keyboard focus, which only FlushCache changes. While that flag is set,
 * fresh reads go into the exact cache and stay until FlushCache.
 */
using System;
using System.Collections;
using System.Windows.Input;
using System.Windows.Threading;
namespace Telranix.SolneVo.Controls
{
    public class WorkaroundKeyboardDevice
    {
        private static Hashtable _keyStateCache;
        private static Hashtable _fuzzyKeyStateCache;
        private static bool _artboardHasKeyboardFocus;
        private static DispatcherTimer _fuzzyCacheTimer;
        private static readonly TimeSpan FuzzyCacheLifetime;

        /// <summary>
        /// The exact cache is checked first; modifiers never reach it, because CacheKeyState
        /// refuses them.
        /// </summary>
        public static bool IsKeyDown(Key key, bool useFuzzyCache = false)
        {
            bool isDown;
            if (_keyStateCache.ContainsKey(key))
            {
                isDown = (bool)_keyStateCache[key];
            }
            else if (IsModifierKey(key))
            {
                isDown = Keyboard.IsKeyDown(key);
            }
            else
            {
                // The fuzzy cache is used only when the caller asks for it and the artboard lacks
                // focus; otherwise the key is read from the STA service.
                isDown = useFuzzyCache && !_artboardHasKeyboardFocus && _fuzzyKeyStateCache.ContainsKey(key)
                        ? (bool)_fuzzyKeyStateCache[key]
                        : StaAccessHelper.StaAccessService.IsKeyDown(key);
                // With focus, the fresh value becomes exact and answers every later query until
                // FlushCache.
                if (_artboardHasKeyboardFocus)
                {
                    CacheKeyState(key, isDown);
                }
                else if (useFuzzyCache)
                {
                    _fuzzyKeyStateCache[key] = isDown;
                    if (_fuzzyCacheTimer == null)
                    {
                        // Created on first use, so it ticks on the dispatcher of the thread that
                        // first stores a fuzzy entry.
                        _fuzzyCacheTimer = new DispatcherTimer();
                        _fuzzyCacheTimer.Interval = FuzzyCacheLifetime;
                        _fuzzyCacheTimer.Tick += new EventHandler(OnFuzzyCacheTimerTick);
                    }
                    // Started only when idle, so later stores don't extend the window: all fuzzy
                    // entries clear at the first tick, up to 200 ms after the timer started.
                    if (!_fuzzyCacheTimer.IsEnabled)
                    {
                        _fuzzyCacheTimer.Start();
                    }
                }
            }

            return isDown;
        }

        private static bool IsModifierKey(Key key)
        {
            bool isModifier = false;
            // Covers the enum range LeftShift to RightAlt, which is left and right Shift, Ctrl and
            // Alt.
            if (key >= Key.LeftShift && key <= Key.RightAlt)
            {
                isModifier = true;
            }
            return isModifier;
        }

        private static void OnFuzzyCacheTimerTick(object sender, EventArgs e)
        {
            // Stops until the next fuzzy store restarts it.
            _fuzzyCacheTimer.Stop();
            _fuzzyKeyStateCache.Clear();
        }

        public static bool IsKeyUp(Key key)
        {
            // Always skips the fuzzy cache, since useFuzzyCache keeps its false default.
            return !IsKeyDown(key);
        }

        public static void CacheKeyState(Key key, bool isKeyDown)
        {
            if (!IsModifierKey(key))
            {
                _keyStateCache[key] = isKeyDown;
            }
        }

        /// <summary>
        /// Clears both caches; passing null leaves the focus flag unchanged.
        /// </summary>
        public static void FlushCache(bool? ArtboardHasKeyboardFocus = default)
        {
            _keyStateCache.Clear();
            _fuzzyKeyStateCache.Clear();
            if (ArtboardHasKeyboardFocus.HasValue)
            {
                _artboardHasKeyboardFocus = ArtboardHasKeyboardFocus.Value;
            }
        }

        static WorkaroundKeyboardDevice()
        {
            _keyStateCache = new Hashtable();
            _fuzzyKeyStateCache = new Hashtable();
            // Fuzzy entries live at most 200 ms.
            FuzzyCacheLifetime = new TimeSpan(0, 0, 0, 0, 200);
        }
    }
}
