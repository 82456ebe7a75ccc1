namespace Telranix.SolneVo.PhotoStudio.Controls.Properties {
    
    
    /// <summary>
    /// The seven favourite swatches of ColorPicker, saved per user when a picker unloads.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    public sealed partial class ColorPickerSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ColorPickerSettings defaultInstance = ((ColorPickerSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ColorPickerSettings())));
        
        public static ColorPickerSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color FavoriteColor1 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor1"]));
            }
            set {
                this["FavoriteColor1"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color FavoriteColor2 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor2"]));
            }
            set {
                this["FavoriteColor2"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color FavoriteColor3 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor3"]));
            }
            set {
                this["FavoriteColor3"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public global::System.Drawing.Color FavoriteColor4 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor4"]));
            }
            set {
                this["FavoriteColor4"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color FavoriteColor5 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor5"]));
            }
            set {
                this["FavoriteColor5"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Blue")]
        public global::System.Drawing.Color FavoriteColor6 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor6"]));
            }
            set {
                this["FavoriteColor6"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Magenta")]
        public global::System.Drawing.Color FavoriteColor7 {
            get {
                return ((global::System.Drawing.Color)(this["FavoriteColor7"]));
            }
            set {
                this["FavoriteColor7"] = value;
            }
        }
    }
}
