namespace Telranix.SolneVo.PhotoStudio.Core.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.SolneVo.PhotoStudio.Core.Properties.StringTable", typeof(StringTable).Assembly);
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
        
        public static string AiLoadingShort {
            get {
                return ResourceManager.GetString("AiLoadingShort", resourceCulture);
            }
        }
        
        public static string CannotLoadImageError {
            get {
                return ResourceManager.GetString("CannotLoadImageError", resourceCulture);
            }
        }
        
        public static string ExportDialog_Browse {
            get {
                return ResourceManager.GetString("ExportDialog_Browse", resourceCulture);
            }
        }
        
        public static string ExportDialog_Browse_ToolTip {
            get {
                return ResourceManager.GetString("ExportDialog_Browse_ToolTip", resourceCulture);
            }
        }
        
        public static string ExportDialog_DirectoryNotWriteable {
            get {
                return ResourceManager.GetString("ExportDialog_DirectoryNotWriteable", resourceCulture);
            }
        }
        
        public static string ExportDialog_DirectoryNotWriteableError {
            get {
                return ResourceManager.GetString("ExportDialog_DirectoryNotWriteableError", resourceCulture);
            }
        }
        
        public static string ExportDialog_DirectoryNotWriteableError2 {
            get {
                return ResourceManager.GetString("ExportDialog_DirectoryNotWriteableError2", resourceCulture);
            }
        }
        
        public static string ExportDialog_FileName {
            get {
                return ResourceManager.GetString("ExportDialog_FileName", resourceCulture);
            }
        }
        
        public static string ExportDialog_MyPictures {
            get {
                return ResourceManager.GetString("ExportDialog_MyPictures", resourceCulture);
            }
        }
        
        public static string ExportDialog_OriginalFolder {
            get {
                return ResourceManager.GetString("ExportDialog_OriginalFolder", resourceCulture);
            }
        }
        
        public static string ExportDialog_Quality {
            get {
                return ResourceManager.GetString("ExportDialog_Quality", resourceCulture);
            }
        }
        
        public static string ExportDialog_Quality_High {
            get {
                return ResourceManager.GetString("ExportDialog_Quality_High", resourceCulture);
            }
        }
        
        public static string ExportDialog_Quality_Low {
            get {
                return ResourceManager.GetString("ExportDialog_Quality_Low", resourceCulture);
            }
        }
        
        public static string ExportDialog_Quality_Max {
            get {
                return ResourceManager.GetString("ExportDialog_Quality_Max", resourceCulture);
            }
        }
        
        public static string ExportDialog_Quality_Medium {
            get {
                return ResourceManager.GetString("ExportDialog_Quality_Medium", resourceCulture);
            }
        }
        
        public static string ExportDialog_Resizing_BoxHeight {
            get {
                return ResourceManager.GetString("ExportDialog_Resizing_BoxHeight", resourceCulture);
            }
        }
        
        public static string ExportDialog_Resizing_BoxWidth {
            get {
                return ResourceManager.GetString("ExportDialog_Resizing_BoxWidth", resourceCulture);
            }
        }
        
        public static string ExportDialog_Resizing_Header {
            get {
                return ResourceManager.GetString("ExportDialog_Resizing_Header", resourceCulture);
            }
        }
        
        public static string ExportDialog_Resizing_Pixels {
            get {
                return ResourceManager.GetString("ExportDialog_Resizing_Pixels", resourceCulture);
            }
        }
        
        public static string ExportDialog_Save {
            get {
                return ResourceManager.GetString("ExportDialog_Save", resourceCulture);
            }
        }
        
        public static string ExportDialog_SaveTo {
            get {
                return ResourceManager.GetString("ExportDialog_SaveTo", resourceCulture);
            }
        }
        
        public static string ExportDialog_Title {
            get {
                return ResourceManager.GetString("ExportDialog_Title", resourceCulture);
            }
        }
        
        public static string ExportDialog_TitlePNG {
            get {
                return ResourceManager.GetString("ExportDialog_TitlePNG", resourceCulture);
            }
        }
        
        public static string ExportDialog_Unnamed {
            get {
                return ResourceManager.GetString("ExportDialog_Unnamed", resourceCulture);
            }
        }
        
        public static string ExportDialog_UseMyPicturesInsteadError {
            get {
                return ResourceManager.GetString("ExportDialog_UseMyPicturesInsteadError", resourceCulture);
            }
        }
        
        public static string Exporting {
            get {
                return ResourceManager.GetString("Exporting", resourceCulture);
            }
        }
        
        public static string SolneVoAI {
            get {
                return ResourceManager.GetString("SolneVoAI", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string Preprocessing {
            get {
                return ResourceManager.GetString("Preprocessing", resourceCulture);
            }
        }
        
        public static string UpdateAvailableMessage {
            get {
                return ResourceManager.GetString("UpdateAvailableMessage", resourceCulture);
            }
        }
        
        public static string UpdateAvailableTitle {
            get {
                return ResourceManager.GetString("UpdateAvailableTitle", resourceCulture);
            }
        }
        
        public static string UpdateLater {
            get {
                return ResourceManager.GetString("UpdateLater", resourceCulture);
            }
        }
        
        public static string UpdateNow {
            get {
                return ResourceManager.GetString("UpdateNow", resourceCulture);
            }
        }
        
        public static string ViewCommands_ActualSizeKeyGesture {
            get {
                return ResourceManager.GetString("ViewCommands_ActualSizeKeyGesture", resourceCulture);
            }
        }
        
        public static string ViewCommands_ActualSizeText {
            get {
                return ResourceManager.GetString("ViewCommands_ActualSizeText", resourceCulture);
            }
        }
        
        public static string ViewCommands_CenterText {
            get {
                return ResourceManager.GetString("ViewCommands_CenterText", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomInKeyDisplayString {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomInKeyDisplayString", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomInKeyGesture {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomInKeyGesture", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomInText {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomInText", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomOutKeyDisplayString {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomOutKeyDisplayString", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomOutKeyGesture {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomOutKeyGesture", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomOutText {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomOutText", resourceCulture);
            }
        }

        public static string ViewCommands_ZoomToFactorText
        {
            get
            {
                return ResourceManager.GetString("ViewCommands_ZoomToFactorText", resourceCulture);
            }
        }

        public static string ViewCommands_ZoomToFillText {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomToFillText", resourceCulture);
            }
        }
        
        public static string ViewCommands_ZoomToFitKeyGesture {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomToFitKeyGesture", resourceCulture);
            }
        }

        public static string ViewCommands_ZoomToFitText {
            get {
                return ResourceManager.GetString("ViewCommands_ZoomToFitText", resourceCulture);
            }
        }
    }
}
