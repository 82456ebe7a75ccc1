using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for GraphicsView.xaml
    /// </summary>
    public partial class GraphicsView : UserControl
    {
        public GraphicsView()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// This class provides helper methods to get pickable elements in the editor viewport.
    /// </summary>
    /// <remarks>
    /// This class allows to access methods to get pickable elements depending
    /// on the editor states (level, isolation active...)
    /// </remarks>
    public class HitElementHelper
    {
        private readonly PhotomontageView _sceneView;
        private readonly bool _selectedOnly;
        private readonly bool _smartInvisiblePanelSelect;
        private readonly bool _isDrillingEnabled;
        private readonly bool _includeRoot;
        private readonly bool _includeDesignRoot;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sceneView"> scene view </param>
        /// <param name="selectedOnly"> true to allow selected elements only </param>
        /// <param name="smartInvisiblePanelSelect"> Enable smart invisible panel selection. </param>
        /// <param name="isDrillingEnabled"> Enable nested scene elements picking. </param>
        /// <param name="includeRoot"> Include scene root </param>
        /// <param name="includeDesignRoot"> Treat "Design" as a transparent element </param>
        public HitElementHelper(PhotomontageView sceneView, bool selectedOnly, bool smartInvisiblePanelSelect, bool isDrillingEnabled, bool includeRoot = false, bool includeDesignRoot = false)
        {
            _sceneView = sceneView;
            _isDrillingEnabled = isDrillingEnabled;
            _selectedOnly = selectedOnly;
            _smartInvisiblePanelSelect = smartInvisiblePanelSelect;
            _includeRoot = includeRoot;
            _includeDesignRoot = includeDesignRoot;
        }

        /// <summary>
        /// Gets the selectable element at the point
        /// </summary>
        public SceneElement GetSelectableElementAtPoint(Point point)
        {
            return _sceneView.GetElementAtPoint(point, ModifyHit, null);
        }

        /// <summary>
        /// Gets the selectable element within the specified rectangle
        /// </summary>
        /// <param name="rectangle"> rectangle </param>
        public IList<SceneElement> GetSelectableElementsInRectangle(Rect rectangle)
        {
            return _sceneView.GetElementsInRectangle(rectangle, ModifyHit, true);
        }

        /// <summary>
        /// Gets the selectable elements hit
        /// </summary>
        public IList<SceneElement> GetSelectableElements(HitTestParameters hitParameters, bool stopAfterFirstHit, HitTestFilterCallback filterCallback)
        {
            return _sceneView.HitTestHelper.PerformHitTest(hitParameters, ModifyHit, null, stopAfterFirstHit, false, filterCallback).ToList();
        }

        /// <summary>
        /// Root and "Design" elements count as selectable only when the matching flag allows them.
        /// </summary>
        private static bool IsVisuallySelectable(SceneElement element, bool includeRoot, bool includeDesignRoot)
        {
            return element.GetIsVisuallySelectable(includeRoot, includeDesignRoot) ;
        }

        /// <summary>
        /// Maps a raw hit to the element the user may select, or null to drop it, so hit tests only
        /// return allowed elements.
        /// </summary>
        private SceneElement ModifyHit(SceneElement element)
        {
            // First resolves the hit to its selectable element.
            SceneElement hitElement = _sceneView.GetSelectableElement(element);
            if ((hitElement != null) && !IsVisuallySelectable(hitElement, _includeRoot, _includeDesignRoot))
            {
                hitElement = null;
            }
            // In selected-only mode, a hit outside the current selection is dropped.
            if (hitElement != null
                && _selectedOnly
                && !_sceneView.ViewModel.ElementSelectionSet.IsSelected(hitElement))
            {
                hitElement = null;
            }
            return hitElement;
        }
    }
}
