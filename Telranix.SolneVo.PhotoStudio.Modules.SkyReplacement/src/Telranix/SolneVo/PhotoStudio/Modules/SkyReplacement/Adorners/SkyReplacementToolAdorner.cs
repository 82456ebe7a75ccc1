/*
 * Shows an adorner only while the view's active tool behavior is of type T, and redraws it when
 * chosen properties of that behavior change. The constructor and OnActiveToolBehaviorChanged both
 * read the event router's active behavior and assign it through Behavior. The Behavior setter
 * detaches listeners from the old behavior and attaches them to the new one, one for each name in
 * RenderPropertyNames. Notifications then arrive in OnReceivePropertyChanged, which invalidates
 * the visual for listed names and passes the rest to the base class.
 */
using System.ComponentModel;
using System.Linq;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Adorners
{
    /// <summary>
    /// Base class of active tools with adornment displayed over active object
    /// </summary>
    public class SkyReplacementToolAdorner<T> : SkyReplacementAdorner where T : PhotoStudioToolBehavior
    {
        public SkyReplacementToolAdorner(SkyReplacementView view, System.Windows.UIElement adornedElement)
            : base(view, adornedElement)
        {
            // The "as T" cast gives null when there is no active behavior or it is another type,
            // which hides the adorner; Hidden still keeps its layout space.
            Behavior = View.EventRouter.ActiveBehavior as T;
            Visibility = Behavior != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        protected override void OnActiveToolChanged(Tool tool)
        {
            base.OnActiveToolChanged(tool);
            // Do not make adorner visible here,
            // we rely on OnActiveToolBehaviorChanged to make it visible
        }

        /// <summary>
        /// Re-reads the router instead of using toolBehavior, so the result always matches the
        /// constructor's check.
        /// </summary>
        protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
        {
            Behavior = View.EventRouter.ActiveBehavior as T;
            Visibility = Behavior != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        #region Property Behavior

        /// <summary>
        /// Only the Behavior setter assigns this, so every subscription is paired with a later
        /// removal.
        /// </summary>
        private T _behavior;

        /// <summary>
        /// Gets or sets the behavior
        /// </summary>
        public T Behavior
        {
            get => _behavior;
            set
            {
                // Assigning the same behavior again does nothing, so listeners are never
                // registered twice.
                if (_behavior != value)
                {
                    // Remove previous handler
                    if (_behavior != null)
                    {
                        // Runs before the field changes because OnUninitialize reads Behavior to
                        // find the old source; in the other order the old behavior would stay
                        // subscribed.
                        OnUninitialize();
                    }

                    _behavior = value;

                    // Add new handler
                    if (_behavior != null)
                    {
                        // Runs after assignment so OnInitialize subscribes to the new behavior.
                        OnInitialize();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the rendering property names.
        /// </summary>
        protected virtual string[] RenderPropertyNames => new string[0];

        protected virtual void OnInitialize()
        {
            foreach (string propertyName in RenderPropertyNames)
            {
                // One weak listener per name, so only those properties reach
                // OnReceivePropertyChanged; the default empty array subscribes nothing.
                PropertyChangedEventManager.AddListener(Behavior, this, propertyName);
            }
        }

        /// <summary>
        /// Overrides must return the same names here as during OnInitialize, or some listeners stay
        /// registered on the old behavior.
        /// </summary>
        protected virtual void OnUninitialize()
        {
            foreach (string propertyName in RenderPropertyNames)
            {
                PropertyChangedEventManager.RemoveListener(Behavior, this, propertyName);
            }
        }

        #endregion

        /// <summary>
        /// Called when a property is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyName"></param>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // Names match exactly; returning true marks the notification as handled.
            if (RenderPropertyNames.Contains(propertyName))
            {
                InvalidateVisual();
                return true;
            }
            return base.OnReceivePropertyChanged(sender, propertyName);
        }
    }
}
