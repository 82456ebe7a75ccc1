namespace Telranix.SolneVo.Controls.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringTable() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.SolneVo.Controls.Properties.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mixed.
        /// </summary>
        public static string Mixed {
            get {
                return ResourceManager.GetString("Mixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is not a valid file name..
        /// </summary>
        public static string FileNameValidator_FileNameIsInvalid {
            get {
                return ResourceManager.GetString("FileNameValidator_FileNameIsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be empty..
        /// </summary>
        public static string FilePathValidator_EmptyPathError {
            get {
                return ResourceManager.GetString("FilePathValidator_EmptyPathError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is a reserved name..
        /// </summary>
        public static string NameValidator_NameIsReservedNameError {
            get {
                return ResourceManager.GetString("NameValidator_NameIsReservedNameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must have one of these extensions: {1}..
        /// </summary>
        public static string NameValidator_FileExtensions_Invalid {
            get {
                return ResourceManager.GetString("NameValidator_FileExtensions_Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} contains characters that are not allowed..
        /// </summary>
        public static string NameValidator_InvalidCharacters {
            get {
                return ResourceManager.GetString("NameValidator_InvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ultra Light.
        /// </summary>
        public static string FontWeights_UltraLight {
            get {
                return ResourceManager.GetString("FontWeights_UltraLight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra Light.
        /// </summary>
        public static string FontWeights_ExtraLight {
            get {
                return ResourceManager.GetString("FontWeights_ExtraLight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Light.
        /// </summary>
        public static string FontWeights_Light {
            get {
                return ResourceManager.GetString("FontWeights_Light", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Light.
        /// </summary>
        public static string FontWeights_SemiLight {
            get {
                return ResourceManager.GetString("FontWeights_SemiLight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string FontWeights_Normal {
            get {
                return ResourceManager.GetString("FontWeights_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regular.
        /// </summary>
        public static string FontWeights_Regular {
            get {
                return ResourceManager.GetString("FontWeights_Regular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string FontWeights_Medium {
            get {
                return ResourceManager.GetString("FontWeights_Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Bold.
        /// </summary>
        public static string FontWeights_SemiBold {
            get {
                return ResourceManager.GetString("FontWeights_SemiBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bold.
        /// </summary>
        public static string FontWeights_Bold {
            get {
                return ResourceManager.GetString("FontWeights_Bold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra Bold.
        /// </summary>
        public static string FontWeights_ExtraBold {
            get {
                return ResourceManager.GetString("FontWeights_ExtraBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Black.
        /// </summary>
        public static string FontWeights_Black {
            get {
                return ResourceManager.GetString("FontWeights_Black", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra Black.
        /// </summary>
        public static string FontWeights_ExtraBlack {
            get {
                return ResourceManager.GetString("FontWeights_ExtraBlack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ultra Condensed.
        /// </summary>
        public static string FontStretches_UltraCondensed {
            get {
                return ResourceManager.GetString("FontStretches_UltraCondensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra Condensed.
        /// </summary>
        public static string FontStretches_ExtraCondensed {
            get {
                return ResourceManager.GetString("FontStretches_ExtraCondensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condensed.
        /// </summary>
        public static string FontStretches_Condensed {
            get {
                return ResourceManager.GetString("FontStretches_Condensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Condensed.
        /// </summary>
        public static string FontStretches_SemiCondensed {
            get {
                return ResourceManager.GetString("FontStretches_SemiCondensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string FontStretches_Normal {
            get {
                return ResourceManager.GetString("FontStretches_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semi Expanded.
        /// </summary>
        public static string FontStretches_SemiExpanded {
            get {
                return ResourceManager.GetString("FontStretches_SemiExpanded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expanded.
        /// </summary>
        public static string FontStretches_Expanded {
            get {
                return ResourceManager.GetString("FontStretches_Expanded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra Expanded.
        /// </summary>
        public static string FontStretches_ExtraExpanded {
            get {
                return ResourceManager.GetString("FontStretches_ExtraExpanded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ultra Expanded.
        /// </summary>
        public static string FontStretches_UltraExpanded {
            get {
                return ResourceManager.GetString("FontStretches_UltraExpanded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string FontStyles_Normal {
            get {
                return ResourceManager.GetString("FontStyles_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Italic.
        /// </summary>
        public static string FontStyles_Italic {
            get {
                return ResourceManager.GetString("FontStyles_Italic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Oblique.
        /// </summary>
        public static string FontStyles_Oblique {
            get {
                return ResourceManager.GetString("FontStyles_Oblique", resourceCulture);
            }
        }
    }
}
