/*
 * Holds the setting groups that make up one photo edit and decides how they are written into
 * presets. Texture, Frame and Lut can be replaced inside this assembly; every other group is
 * created with the object and stays the same instance for its whole life. TryGetPropTo accepts
 * only the twelve group properties. For Adjustment it builds one entry per listed property by
 * comparing it against a freshly constructed default instance. Parse and Clone go through JSON
 * with embedded type names.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Newtonsoft.Json;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using System;
using System.Linq;
using System.Reflection;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
    /// <summary>
    /// Contains complete rendering settings.
    /// </summary>
    public class EditSettings : RenderSettings
    {
        #region Fields

        /// <summary>
        /// Readonly groups are created once and never replaced, so their getters always return the
        /// same instance and callers change settings by mutating it.
        /// </summary>
        private readonly CropSettings _CropSettings = new CropSettings();
        private readonly AdjustmentSettings _AdjustmentSettings = new AdjustmentSettings();
        private readonly DenoiseSettings _DenoiseSettings = new DenoiseSettings();
        private readonly SharpenSettings _SharpenSettings = new SharpenSettings();
        private readonly VignettingSettings _VignettingSettings = new VignettingSettings();
        private readonly GrainSettings _GrainSettings = new GrainSettings();
        private readonly OrientationSettings _OrientationSettings = new OrientationSettings();
        /// <summary>
        /// Texture, Frame and Lut are not readonly so their internal setters can swap in a whole
        /// new group.
        /// </summary>
        private TextureSettings _TextureSettings = new TextureSettings();
        private FrameSettings _FrameSettings = new FrameSettings();
        private LutSettings _LutSettings = new LutSettings();
        private readonly TiltShiftSettings _TiltShifTSettings = new TiltShiftSettings();
        private readonly FilterSettings _FilterSettings = new FilterSettings();

        #endregion

        #region Properties

        public CropSettings Crop
        {
            get { return _CropSettings; }
        }

        public AdjustmentSettings Adjustment
        {
            get { return _AdjustmentSettings; }
        }

        public DenoiseSettings Denoise
        {
            get { return _DenoiseSettings; }
        }

        public SharpenSettings Sharpen
        {
            get { return _SharpenSettings; }
        }

        public VignettingSettings Vignetting
        {
            get { return _VignettingSettings; }
        }

        public GrainSettings Grain
        {
            get { return _GrainSettings; }
        }

        public OrientationSettings Orientation
        {
            get { return _OrientationSettings; }
        }

        public TextureSettings Texture
        {
            get { return _TextureSettings; }
            internal set { _TextureSettings = value; }
        }

        public FrameSettings Frame
        {
            get { return _FrameSettings; }
            internal set { _FrameSettings = value; }
        }

        public LutSettings Lut
        {
            get { return _LutSettings; }
            internal set { _LutSettings = value; }
        }

        public TiltShiftSettings TiltShift
        {
            get { return _TiltShifTSettings; }
        }

        public FilterSettings Filter
        {
            get
            {
                return _FilterSettings;
            }
        }
        #endregion

        #region Methods
        public override bool TryGetPropTo(CorrectionSettings settingsBase, PropertyInfo property, CreatePresetMode createMode, out PropertyToSerialize propTo)
        {
            propTo = null;
            // Only the twelve setting groups of this class are handled; any other reflected
            // property returns false with propTo left null.
            if (property.Name != "Adjustment" && property.Name != "Crop" && property.Name != "Frame" && property.Name != "Texture"
                && property.Name != "TiltShift" && property.Name != "Vignetting"
                && property.Name != "Sharpen" && property.Name != "Denoise" && property.Name != "Grain" && property.Name != "Orientation" && property.Name != "Filter" && property.Name != "Lut")
            {
                return false;
            }

            // Both flags follow whether the whole group differs from its defaults; for groups
            // other than Adjustment this object is replaced by the one the base call assigns.
            propTo = new PropertyToSerialize(property.Name, !settingsBase.IsDefault, !settingsBase.IsDefault);

            if (property.Name == "Adjustment")
            {
                // A new instance of the same runtime type supplies the default values that each
                // adjustment property is compared against.
                var adjustmentSet = Activator.CreateInstance(settingsBase.GetType());

                // DeclaredOnly leaves out inherited properties, and only writable ones are
                // considered.
                var propertyInfoList = typeof(AdjustmentSettings).GetProperties(BindingFlags.DeclaredOnly
                            | BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite);

                foreach (var adProp in propertyInfoList)
                {
                    if (adProp.Name == "Temperature" || adProp.Name == "Vibrance" || adProp.Name == "Contrast" ||
                        adProp.Name == "Shadows" || adProp.Name == "Highlights" || adProp.Name == "Saturation"
                        || adProp.Name == "Exposure" || adProp.Name == "IsActive" || adProp.Name == "Clarity")
                    {
                        // True when this property's value in settingsBase differs from the fresh
                        // default instance.
                        var adjPropChanged = !settingsBase.IsPropertyDefault(adjustmentSet as CorrectionSettings,
                            adProp);

                        // In All mode an unchanged property gets false for the second flag, while
                        // in any other mode that flag is true. For example, Exposure left at
                        // default gives (false, false) under All and (true, false) otherwise.
                        // IsActive is always marked hidden.
                        var subProp = new PropertyToSerialize(adProp.Name,
                            createMode != CreatePresetMode.All || adjPropChanged,
                            adjPropChanged)
                        {
                            IsHidden = adProp.Name == "IsActive"
                        };

                        propTo.AddSubProperty(subProp);
                    }
                }
                return true;
            }
            else
            {
                return base.TryGetPropTo(settingsBase, property, createMode, out propTo);
            }
        }

        public override bool HasProFeatures()
        {
            // An edit counts as using pro features when any of these four groups affects the
            // render; the other groups are never checked.
            return TiltShift.AffectsRender || Denoise.AffectsRender || Sharpen.AffectsRender || Grain.AffectsRender;
        }

        /// <summary>
        /// Auto type names restore the concrete types of polymorphic members. Marking each error
        /// handled lets deserialization continue past a member that fails to read instead of
        /// throwing.
        /// </summary>
        private static JsonSerializerSettings _UpgradeSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Error = (sender, ev) => { ev.ErrorContext.Handled = true; }
        };

        public static EditSettings Parse(String text)
        {
            return JsonConvert.DeserializeObject<EditSettings>(text, _UpgradeSettings);
        }

        internal EditSettings Clone()
        {
            // Deep copy made by writing this object to compact JSON and reading it back, so only
            // what Save writes and Parse reads carries over into the clone.
            return Parse(Save(null, Formatting.None));
        }

        #endregion
    }
}
