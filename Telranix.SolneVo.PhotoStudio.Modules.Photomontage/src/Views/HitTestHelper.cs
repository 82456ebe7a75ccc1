/*
 * Turns WPF visual hit tests on the view's scene tree into a deduplicated list of scene elements.
 * PerformHitTest stores its arguments in fields, runs VisualTreeHelper.HitTest on the view's
 * _sceneTreeView and returns the list that ProcessHitTestResult fills as WPF reports each visual
 * hit. ProcessHitTestResult climbs from the hit visual to its SceneTreeViewItem with FindParent
 * and reads that item's Header as the element. The per-call state lives in fields, so each
 * PerformHitTest call starts a new result list, and two calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    public class HitTestHelper
    {
        #region members

        private HitTestModifier _hitTestModifier;
        private ICollection<SceneElement> _ignoredElements;
        private bool _stopAfterFirstHit;
        private IList<SceneElement> _result;
        /// <summary>
        /// Records the elements already added, so each element appears once in _result even when
        /// several of its visuals are hit.
        /// </summary>
        private Dictionary<SceneElement, bool> _dic;
        private bool _skipFullyContainedSelectionInObject;
        private HitTestParameters _hitTestParameters;
       
        private PhotomontageView _view;
        private HitTestFilterCallback _filterCallback;
        #endregion

        #region helper class

        #region constructor
        public HitTestHelper(PhotomontageView view)
        {
            _view = view;
        }
        #endregion
        #endregion

        #region public Functions

        /// <summary>
        /// Looks for the nearest parent of the specified type in the visual hierarchy
        /// </summary>
        public static T FindParent<T>(DependencyObject from) where T : class
        {
            // Testing starts at the parent, so from itself is never returned; the recursion ends
            // with null once GetParent yields null at the top of the tree.
            T found = null;
            DependencyObject current = VisualTreeHelper.GetParent(from);

            if (current is T)
            {
                found = current as T;
            }
            else if (current != null)
            {
                found = FindParent<T>(current);
            }
            return found;
        }

        #endregion

        #region private Functions
        public HitTestResultBehavior ProcessHitTestResult(HitTestResult result)
        {
            SceneTreeViewItem treeViewItem = FindParent<SceneTreeViewItem>(result.VisualHit);

            if (treeViewItem != null)
            {
                SceneElement element = treeViewItem.Header as SceneElement;

                if (element != null && (_ignoredElements == null || !_ignoredElements.Contains(element)))
                {
                    #region If the element is a group return its parent, the group can't be selected.
                    // A hit on a direct child of a GroupElement is reported as that group. Only
                    // one level is climbed, so a hit inside a group nested in another group yields
                    // the inner group.
                    if (element.ParentNode is GroupElement)
                        element = element.ParentNode;
                    #endregion

                    // The modifier may swap the element or return null, and null drops the hit.
                    if (_hitTestModifier != null)
                        element = _hitTestModifier(element);

                    // Elements with no parent, or whose parent is the RootElement, are never
                    // reported.
                    if (element != null && element.ParentNode != null && !(element.ParentNode is RootElement))
                    {
                        if (!_dic.ContainsKey(element))
                        {
                            _dic.Add(element, true);
                            _result.Add(element);
                            // With stopAfterFirstHit the walk ends at the first new element. WPF
                            // reports hits topmost first, so that is the topmost qualifying
                            // element.
                            if (_stopAfterFirstHit)
                                return HitTestResultBehavior.Stop;
                        }
                    }
                }
            }
            return HitTestResultBehavior.Continue;
        }

        public IEnumerable<SceneElement> PerformHitTest(HitTestParameters hitTestParameters, HitTestModifier hitTestModifier, ICollection<SceneElement> ignoredElements, bool stopAfterFirstHit, bool skipFullyContainedSelectionInObject, HitTestFilterCallback filterCallback = null)
        {
            if (hitTestParameters == null)
                throw new ArgumentNullException("hitTestParameters");

            _hitTestModifier = hitTestModifier;
            _ignoredElements = ignoredElements;
            _stopAfterFirstHit = stopAfterFirstHit;
            _result = new List<SceneElement>();
            _dic = new Dictionary<SceneElement, bool>();
            _skipFullyContainedSelectionInObject = skipFullyContainedSelectionInObject;
            _filterCallback = filterCallback;

            // Only PointHitTestParameters and GeometryHitTestParameters are handled; any other
            // subtype makes the cast in the else branch throw InvalidCastException.
            PointHitTestParameters point = hitTestParameters as PointHitTestParameters;
            if (point != null)
            {
                _hitTestParameters = new PointHitTestParameters(point.HitPoint);
            }
            else
            {
                _hitTestParameters = new GeometryHitTestParameters(((GeometryHitTestParameters)hitTestParameters).HitGeometry.Clone());
            }

            // The filter is wrapped in a new delegate, and passing null instead lets WPF visit
            // every visual. The returned list was created by this call, so later calls leave it
            // unchanged.
            VisualTreeHelper.HitTest(_view._sceneTreeView, filterCallback == null ? null : new HitTestFilterCallback(filterCallback.Invoke), ProcessHitTestResult, hitTestParameters);
            return _result;
        }
        #endregion
    }
}
