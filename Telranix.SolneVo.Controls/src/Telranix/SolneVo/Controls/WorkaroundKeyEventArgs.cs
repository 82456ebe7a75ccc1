/*
 * Wraps a WPF KeyEventArgs together with a down/up flag given by the caller, passing the key,
 * source and handled state through to the wrapped args. Building one records the key's state in
 * WorkaroundKeyboardDevice's exact cache, so later queries for that key return this flag rather
 * than a fresh keyboard read. The implicit conversion hands back the wrapped args.
 */
using System.Windows.Input;
namespace Telranix.SolneVo.Controls
{
    public class WorkaroundKeyEventArgs
    {
        private KeyEventArgs _originalArgs;
        /// <summary>
        /// Comes from the constructor argument, not from the wrapped args; IsDown and IsUp are its
        /// two readings.
        /// </summary>
        private bool _isKeyDown;

        public bool IsDown
        {
            get
            {
                return this._isKeyDown;
            }
        }

        public bool IsUp
        {
            get
            {
                return !this._isKeyDown;
            }
        }

        public bool IsRepeat
        {
            get
            {
                return this._originalArgs.IsRepeat;
            }
        }

        public Key Key
        {
            get
            {
                return this._originalArgs.Key;
            }
        }

        public Key SystemKey
        {
            get
            {
                return this._originalArgs.SystemKey;
            }
        }

        public bool Handled
        {
            get
            {
                return this._originalArgs.Handled;
            }
            // Writes through, so marking this handled also marks the wrapped event that WPF
            // routes.
            set
            {
                this._originalArgs.Handled = value;
            }
        }

        public object OriginalSource
        {
            get
            {
                return this._originalArgs.OriginalSource;
            }
        }

        public object Source
        {
            get
            {
                return this._originalArgs.Source;
            }
        }

        public KeyboardDevice KeyboardDevice
        {
            get
            {
                return this._originalArgs.KeyboardDevice;
            }
        }

        public KeyStates KeyStates
        {
            get
            {
                return this._originalArgs.KeyStates;
            }
        }

        public WorkaroundKeyEventArgs(KeyEventArgs originalArgs, bool isKeyDown)
        {
            // When Alt turns a key into Key.System, the real key is in SystemKey; caching
            // Key.System would leave the pressed key unrecorded. CacheKeyState skips modifier
            // keys, so Shift, Ctrl and Alt are never cached here.
            WorkaroundKeyboardDevice.CacheKeyState(originalArgs.Key == Key.System ? originalArgs.SystemKey : originalArgs.Key, isKeyDown);
            this._originalArgs = originalArgs;
            this._isKeyDown = isKeyDown;
        }

        public static implicit operator KeyEventArgs(WorkaroundKeyEventArgs args)
        {
            // Returns the same wrapped object, so changes such as Handled are seen through both.
            return args._originalArgs;
        }
    }
}
