namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties {
    
    
    /// <summary>
    /// User settings of the erase module: the tools' last brush and patch options, and the
    /// object detection score threshold (a percentage) and its measured phase durations in
    /// seconds (-1 until a first detection has run).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    internal sealed class EraserSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static EraserSettings defaultInstance = ((EraserSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new EraserSettings())));
        
        public static EraserSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int ObjectDetectionPhaseOneLoadEstimatedDuration {
            get {
                return ((int)(this["ObjectDetectionPhaseOneLoadEstimatedDuration"]));
            }
            set {
                this["ObjectDetectionPhaseOneLoadEstimatedDuration"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int ObjectDetectionPhaseOneEstimatedDuration {
            get {
                return ((int)(this["ObjectDetectionPhaseOneEstimatedDuration"]));
            }
            set {
                this["ObjectDetectionPhaseOneEstimatedDuration"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int ObjectDetectionPhaseTwoEstimatedDuration {
            get {
                return ((int)(this["ObjectDetectionPhaseTwoEstimatedDuration"]));
            }
            set {
                this["ObjectDetectionPhaseTwoEstimatedDuration"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int ObjectDetectionThreshold {
            get {
                return ((int)(this["ObjectDetectionThreshold"]));
            }
            set {
                this["ObjectDetectionThreshold"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int BrushSelection_BrushSize {
            get {
                return ((int)(this["BrushSelection_BrushSize"]));
            }
            set {
                this["BrushSelection_BrushSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int CloneStamp_BrushSize {
            get {
                return ((int)(this["CloneStamp_BrushSize"]));
            }
            set {
                this["CloneStamp_BrushSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double CloneStamp_Hardness {
            get {
                return ((double)(this["CloneStamp_Hardness"]));
            }
            set {
                this["CloneStamp_Hardness"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double CloneStamp_Opacity {
            get {
                return ((double)(this["CloneStamp_Opacity"]));
            }
            set {
                this["CloneStamp_Opacity"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double CloneStamp_Flow {
            get {
                return ((double)(this["CloneStamp_Flow"]));
            }
            set {
                this["CloneStamp_Flow"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CloneStamp_IsAligned {
            get {
                return ((bool)(this["CloneStamp_IsAligned"]));
            }
            set {
                this["CloneStamp_IsAligned"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Patch_IsSource {
            get {
                return ((bool)(this["Patch_IsSource"]));
            }
            set {
                this["Patch_IsSource"] = value;
            }
        }
    }
}
