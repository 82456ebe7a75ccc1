/*
 * Models one node in a tree of settings that can each be picked for serialization, with a display
 * name taken from resources and flags derived from fixed name lists. The tri-state IsSerialized
 * flag links parents and children. A root with children pushes any definite value down to all of
 * them. A change on a child makes its parent recompute, and the parent becomes null when its
 * children disagree. Children must be attached through AddSubProperty so the parent link exists.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class PropertyToSerialize : NotificationObject
    {
        private PropertyToSerialize _parentProp;
        private ObservableCollection<PropertyToSerialize> _subProperties;

        private string _name;
        public string PropertyName
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _localizedName;
        public string LocalizedPropertyName
        {
            get { return _localizedName; }
            set { _localizedName = value; }
        }

        public PropertyToSerialize(string name, bool isSerialized, bool affectsRender)
        {
            this.PropertyName = name;
            // The name "Adjustment" gets a fixed display string instead of a resource lookup.
            if (name == "Adjustment")
            {
                this.LocalizedPropertyName = "Adjustement";
            }
            else
            {
                // Tries the key "Correction_" plus the name, then "Adjustment_" plus the name, and
                // ResourceManager returns null for a missing key; for "Crop" with neither key
                // present, the display name falls back to "Crop".
                this.LocalizedPropertyName = StringTable.ResourceManager.GetString(string.Format("Correction_{0}", name), StringTable.Culture)
                                             ?? StringTable.ResourceManager.GetString(string.Format("Adjustment_{0}", name), StringTable.Culture)
                                             ?? this.PropertyName;
            }

            // "Internal" is always hidden and serialized, whatever isSerialized was passed.
            if (name == "Internal")
            {
                this.IsHidden = true;
                this.IsSerialized = true;
            }
            else
            {
                this.IsSerialized = isSerialized;
            }
            // These nine names are global; every other name, unknown ones included, is local.
            this.IsLocal = name != "Crop"
                && name != "GraduatedFilter"
                && name != "Orientation"
                && name != "RadialFilter"
                && name != "PaintFilter"
                && name != "Dust"
                && name != "Text"
                && name != "Overlay"
                && name != "Perspective";
            // Minimal mode in RenderSettings copies IsStandard into IsSerialized, so these eight
            // names are left out of a minimal preset.
            this.IsStandard = name != "Crop"
                 && name != "Orientation"
                 && name != "Text"
                 && name != "Overlay"
                 && name != "Frame"
                 && name != "AutoSmart"
                 && name != "Perspective"
                 && name != "LensCorrections";
            this.AffectsRender = affectsRender;

            _subProperties = new ObservableCollection<PropertyToSerialize>();
        }

        private bool _isLocal;
        public bool IsLocal
        {
            get { return _isLocal; }
            internal set { _isLocal = value; }
        }
        public bool IsGlobal
        {
            get { return !this.IsLocal; }
        }

        private bool _isStandard;
        /// <summary>
        /// Standard indicate it should be included in minimal serialization
        /// </summary>
        public bool IsStandard
        {
            get { return _isStandard; }
            internal set { _isStandard = value; }
        }

        private bool _affectsRender;
        public bool AffectsRender
        {
            get { return _affectsRender; }
            internal set { _affectsRender = value; }
        }

        private bool _isHidden;
        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; }
        }

        private bool? _isSerialized;
        public bool? IsSerialized
        {
            get { return _isSerialized; }
            set
            {
                if (this._isSerialized != value)
                {
                    this._isSerialized = value;

                    this.RaisePropertyChanged("IsSerialized");

                    // A node with a parent only reports upward and never pushes its value down to
                    // its own children.
                    if (_parentProp != null)
                    {
                        _parentProp.UpdateSerializedState();
                    }
                    else if (HasSubProperties && !isUpdating && _isSerialized != null)
                    {
                        isUpdating = true;
                        foreach (PropertyToSerialize p in SubProperties)
                        {
                            p.IsSerialized = _isSerialized;
                        }
                        isUpdating = false;
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes from the children: all true gives true, all false gives false, otherwise null
        /// (children true and false give null). Because isUpdating is set, the new value is not
        /// pushed back down, but a change still reaches this node's own parent. With no children
        /// both All checks pass, and the result is true.
        /// </summary>
        internal void UpdateSerializedState()
        {
            if (!isUpdating)
            {
                isUpdating = true;

                if (SubProperties.All(p => p.IsSerialized == true))
                {
                    this.IsSerialized = true;
                }
                else if (SubProperties.All(p => p.IsSerialized == false))
                {
                    this.IsSerialized = false;
                }
                else
                {
                    this.IsSerialized = null;
                }

                isUpdating = false;
            }
        }

        public ObservableCollection<PropertyToSerialize> SubProperties
        {
            get { return _subProperties; }
        }
        public void AddSubProperty(PropertyToSerialize subProp)
        {
            this.SubProperties.Add(subProp);
            // Without the parent link, later changes to this child would not reach the parent; the
            // recompute lets the new child count at once.
            subProp._parentProp = this;
            UpdateSerializedState();
        }
        public bool HasSubProperties
        {
            get
            {
                return _subProperties != null && _subProperties.Count > 0;
            }
        }

        /// <summary>
        /// Per-node re-entry guard shared by the IsSerialized setter and UpdateSerializedState.
        /// </summary>
        private bool isUpdating = false;
    }
}
