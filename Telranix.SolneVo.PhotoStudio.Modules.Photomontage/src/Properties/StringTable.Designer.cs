namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable", typeof(StringTable).Assembly);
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
        
        public static string AddImages {
            get {
                return ResourceManager.GetString("AddImages", resourceCulture);
            }
        }
        
        public static string AddImagesAndRemoveBg {
            get {
                return ResourceManager.GetString("AddImagesAndRemoveBg", resourceCulture);
            }
        }
        
        public static string AddingAndClippingImages {
            get {
                return ResourceManager.GetString("AddingAndClippingImages", resourceCulture);
            }
        }
        
        public static string AddingImages {
            get {
                return ResourceManager.GetString("AddingImages", resourceCulture);
            }
        }
        
        public static string AddSvgs {
            get {
                return ResourceManager.GetString("AddSvgs", resourceCulture);
            }
        }
        
        public static string AddText {
            get {
                return ResourceManager.GetString("AddText", resourceCulture);
            }
        }
        
        public static string AiLoading {
            get {
                return ResourceManager.GetString("AiLoading", resourceCulture);
            }
        }
        
        public static string Busy_Processing {
            get {
                return ResourceManager.GetString("Busy_Processing", resourceCulture);
            }
        }
        
        public static string Category_Graphics_Birthday {
            get {
                return ResourceManager.GetString("Category_Graphics_Birthday", resourceCulture);
            }
        }
        
        public static string Category_Graphics_MyGraphics {
            get {
                return ResourceManager.GetString("Category_Graphics_MyGraphics", resourceCulture);
            }
        }
        
        public static string Category_Graphics_Romantic {
            get {
                return ResourceManager.GetString("Category_Graphics_Romantic", resourceCulture);
            }
        }
        
        public static string Category_Graphics_Shapes {
            get {
                return ResourceManager.GetString("Category_Graphics_Shapes", resourceCulture);
            }
        }
        
        public static string Category_Images_Beards {
            get {
                return ResourceManager.GetString("Category_Images_Beards", resourceCulture);
            }
        }
        
        public static string Category_Images_Glasses {
            get {
                return ResourceManager.GetString("Category_Images_Glasses", resourceCulture);
            }
        }
        
        public static string Category_Images_Hats {
            get {
                return ResourceManager.GetString("Category_Images_Hats", resourceCulture);
            }
        }
        
        public static string Category_Images_MyImages {
            get {
                return ResourceManager.GetString("Category_Images_MyImages", resourceCulture);
            }
        }
        
        public static string Category_Templates_Cards {
            get {
                return ResourceManager.GetString("Category_Templates_Cards", resourceCulture);
            }
        }
        
        public static string Category_Templates_Covers {
            get {
                return ResourceManager.GetString("Category_Templates_Covers", resourceCulture);
            }
        }
        
        public static string Category_Templates_Custom {
            get {
                return ResourceManager.GetString("Category_Templates_Custom", resourceCulture);
            }
        }
        
        public static string Category_Templates_Funny {
            get {
                return ResourceManager.GetString("Category_Templates_Funny", resourceCulture);
            }
        }
        
        public static string Category_Texts_Celebration {
            get {
                return ResourceManager.GetString("Category_Texts_Celebration", resourceCulture);
            }
        }
        
        public static string Category_Texts_Thanks {
            get {
                return ResourceManager.GetString("Category_Texts_Thanks", resourceCulture);
            }
        }
        
        public static string Category_Texts_Travel {
            get {
                return ResourceManager.GetString("Category_Texts_Travel", resourceCulture);
            }
        }
        
        public static string ClickHereToEditText {
            get {
                return ResourceManager.GetString("ClickHereToEditText", resourceCulture);
            }
        }
        
        public static string Command_Align {
            get {
                return ResourceManager.GetString("Command_Align", resourceCulture);
            }
        }
        
        public static string Command_Arrange {
            get {
                return ResourceManager.GetString("Command_Arrange", resourceCulture);
            }
        }
        
        public static string Command_Distribute {
            get {
                return ResourceManager.GetString("Command_Distribute", resourceCulture);
            }
        }
        
        public static string Command_Edit {
            get {
                return ResourceManager.GetString("Command_Edit", resourceCulture);
            }
        }
        
        public static string Command_Group {
            get {
                return ResourceManager.GetString("Command_Group", resourceCulture);
            }
        }
        
        public static string Command_Lock {
            get {
                return ResourceManager.GetString("Command_Lock", resourceCulture);
            }
        }
        
        public static string Command_MakeSame {
            get {
                return ResourceManager.GetString("Command_MakeSame", resourceCulture);
            }
        }
        
        public static string Command_View {
            get {
                return ResourceManager.GetString("Command_View", resourceCulture);
            }
        }
        
        public static string Command_Visibility {
            get {
                return ResourceManager.GetString("Command_Visibility", resourceCulture);
            }
        }
        
        public static string Graphics {
            get {
                return ResourceManager.GetString("Graphics", resourceCulture);
            }
        }
        
        public static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }
        
        public static string ImportDialog_Graphics_Filter {
            get {
                return ResourceManager.GetString("ImportDialog_Graphics_Filter", resourceCulture);
            }
        }
        
        public static string ImportDialog_Graphics_Title {
            get {
                return ResourceManager.GetString("ImportDialog_Graphics_Title", resourceCulture);
            }
        }
        
        public static string ImportDialog_Images_Title {
            get {
                return ResourceManager.GetString("ImportDialog_Images_Title", resourceCulture);
            }
        }
        
        public static string MoreItems {
            get {
                return ResourceManager.GetString("MoreItems", resourceCulture);
            }
        }
        
        public static string Photomontage {
            get {
                return ResourceManager.GetString("Photomontage", resourceCulture);
            }
        }
        
        public static string Photomontage_Description {
            get {
                return ResourceManager.GetString("Photomontage_Description", resourceCulture);
            }
        }
        
        public static string Photomontage_Name {
            get {
                return ResourceManager.GetString("Photomontage_Name", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AddTextText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AddTextText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignBottomText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignBottomText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignCenterText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignCenterText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignLeftText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignLeftText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignMiddleText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignMiddleText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignRightText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignRightText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_AlignTopText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_AlignTopText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_BringForwardText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_BringForwardText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_BringInFrontOfTextText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_BringInFrontOfTextText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_BringToFrontText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_BringToFrontText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CenterText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CenterText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_ConvertToPathText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_ConvertToPathText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CopyKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CopyKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CopyKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CopyKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CopyText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CopyText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CutKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CutKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CutKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CutKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_CutText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_CutText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DeleteKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DeleteKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DeleteKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DeleteKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DeleteText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DeleteText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeBottomText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeBottomText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeHorizontalCentersText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeHorizontalCentersText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeLeftText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeLeftText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeRightText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeRightText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeTopText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeTopText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DistributeVerticalCentersText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DistributeVerticalCentersText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DuplicateKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DuplicateKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DuplicateKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DuplicateKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_DuplicateText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_DuplicateText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_FontDecreaseText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_FontDecreaseText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_FontIncreaseText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_FontIncreaseText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_GroupText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_GroupText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_HideAllText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_HideAllText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_HideText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_HideText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_LockAllText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_LockAllText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_LockText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_LockText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_MakeCompoundPathText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_MakeCompoundPathText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_MatchHeightText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_MatchHeightText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_MatchSizeText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_MatchSizeText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_MatchWidthText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_MatchWidthText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_PasteKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_PasteKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_PasteKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_PasteKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_PasteText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_PasteText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_PrintText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_PrintText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_ReleaseCompoundPathText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_ReleaseCompoundPathText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectAllKeyDiplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectAllKeyDiplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectAllKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectAllKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectAllText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectAllText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectInvertText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectInvertText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectNextText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectNextText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectNoneKeyDisplayString {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectNoneKeyDisplayString", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectNoneKeyGesture {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectNoneKeyGesture", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectNoneText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectNoneText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SelectPreviousText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SelectPreviousText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SendBackwardText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SendBackwardText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SendBehindTextText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SendBehindTextText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SendToBackText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SendToBackText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_SetPlaceholderText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_SetPlaceholderText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_ShowAllText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_ShowAllText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_ShowInExplorerText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_ShowInExplorerText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_ShowText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_ShowText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_UngroupText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_UngroupText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_UnlockAllText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_UnlockAllText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_UnlockText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_UnlockText", resourceCulture);
            }
        }
        
        public static string PhotomontageCommands_UnsetPlaceholderText {
            get {
                return ResourceManager.GetString("PhotomontageCommands_UnsetPlaceholderText", resourceCulture);
            }
        }
        
        public static string Property_Background {
            get {
                return ResourceManager.GetString("Property_Background", resourceCulture);
            }
        }
        
        public static string Property_Bold {
            get {
                return ResourceManager.GetString("Property_Bold", resourceCulture);
            }
        }
        
        public static string Property_Border {
            get {
                return ResourceManager.GetString("Property_Border", resourceCulture);
            }
        }
        
        public static string Property_BorderThickness {
            get {
                return ResourceManager.GetString("Property_BorderThickness", resourceCulture);
            }
        }
        
        public static string Property_Fill {
            get {
                return ResourceManager.GetString("Property_Fill", resourceCulture);
            }
        }
        
        public static string Property_Font {
            get {
                return ResourceManager.GetString("Property_Font", resourceCulture);
            }
        }
        
        public static string Property_FontSize {
            get {
                return ResourceManager.GetString("Property_FontSize", resourceCulture);
            }
        }
        
        public static string Property_Foreground {
            get {
                return ResourceManager.GetString("Property_Foreground", resourceCulture);
            }
        }
        
        public static string Property_InnerRadius {
            get {
                return ResourceManager.GetString("Property_InnerRadius", resourceCulture);
            }
        }
        
        public static string Property_Italic {
            get {
                return ResourceManager.GetString("Property_Italic", resourceCulture);
            }
        }
        
        public static string Property_Opacity {
            get {
                return ResourceManager.GetString("Property_Opacity", resourceCulture);
            }
        }
        
        public static string Property_Padding {
            get {
                return ResourceManager.GetString("Property_Padding", resourceCulture);
            }
        }
        
        public static string Property_Placeholder {
            get {
                return ResourceManager.GetString("Property_Placeholder", resourceCulture);
            }
        }
        
        public static string Property_PointCount {
            get {
                return ResourceManager.GetString("Property_PointCount", resourceCulture);
            }
        }
        
        public static string Property_Radius {
            get {
                return ResourceManager.GetString("Property_Radius", resourceCulture);
            }
        }
        
        public static string Property_Stroke {
            get {
                return ResourceManager.GetString("Property_Stroke", resourceCulture);
            }
        }
        
        public static string Property_StrokeThickness {
            get {
                return ResourceManager.GetString("Property_StrokeThickness", resourceCulture);
            }
        }
        
        public static string Property_TextAlignment {
            get {
                return ResourceManager.GetString("Property_TextAlignment", resourceCulture);
            }
        }
        
        public static string Property_Underline {
            get {
                return ResourceManager.GetString("Property_Underline", resourceCulture);
            }
        }
        
        public static string RemoveFromList {
            get {
                return ResourceManager.GetString("RemoveFromList", resourceCulture);
            }
        }
        
        public static string RemovingBackground {
            get {
                return ResourceManager.GetString("RemovingBackground", resourceCulture);
            }
        }
        
        public static string Tab_Metafiles {
            get {
                return ResourceManager.GetString("Tab_Metafiles", resourceCulture);
            }
        }
        
        public static string Tab_More {
            get {
                return ResourceManager.GetString("Tab_More", resourceCulture);
            }
        }
        
        public static string Tab_Props {
            get {
                return ResourceManager.GetString("Tab_Props", resourceCulture);
            }
        }
        
        public static string Tab_Templates {
            get {
                return ResourceManager.GetString("Tab_Templates", resourceCulture);
            }
        }
        
        public static string Tab_Texts {
            get {
                return ResourceManager.GetString("Tab_Texts", resourceCulture);
            }
        }
        
        public static string Templates_Custom_Landscape {
            get {
                return ResourceManager.GetString("Templates_Custom_Landscape", resourceCulture);
            }
        }
        
        public static string Templates_Custom_Original {
            get {
                return ResourceManager.GetString("Templates_Custom_Original", resourceCulture);
            }
        }
        
        public static string Templates_Custom_Portrait {
            get {
                return ResourceManager.GetString("Templates_Custom_Portrait", resourceCulture);
            }
        }
        
        public static string TemplatesAi {
            get {
                return ResourceManager.GetString("TemplatesAi", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string UndoUnit_AddText {
            get {
                return ResourceManager.GetString("UndoUnit_AddText", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignBottom {
            get {
                return ResourceManager.GetString("UndoUnit_AlignBottom", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignCenter {
            get {
                return ResourceManager.GetString("UndoUnit_AlignCenter", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignLeft {
            get {
                return ResourceManager.GetString("UndoUnit_AlignLeft", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignMiddle {
            get {
                return ResourceManager.GetString("UndoUnit_AlignMiddle", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignRight {
            get {
                return ResourceManager.GetString("UndoUnit_AlignRight", resourceCulture);
            }
        }
        
        public static string UndoUnit_AlignTop {
            get {
                return ResourceManager.GetString("UndoUnit_AlignTop", resourceCulture);
            }
        }
        
        public static string UndoUnit_BringForward {
            get {
                return ResourceManager.GetString("UndoUnit_BringForward", resourceCulture);
            }
        }
        
        public static string UndoUnit_BringInFrontOfText {
            get {
                return ResourceManager.GetString("UndoUnit_BringInFrontOfText", resourceCulture);
            }
        }
        
        public static string UndoUnit_BringToFront {
            get {
                return ResourceManager.GetString("UndoUnit_BringToFront", resourceCulture);
            }
        }
        
        public static string UndoUnit_ConvertToPath {
            get {
                return ResourceManager.GetString("UndoUnit_ConvertToPath", resourceCulture);
            }
        }
        
        public static string UndoUnit_Cut {
            get {
                return ResourceManager.GetString("UndoUnit_Cut", resourceCulture);
            }
        }
        
        public static string UndoUnit_Delete {
            get {
                return ResourceManager.GetString("UndoUnit_Delete", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeBottom {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeBottom", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeHorizontalCenters {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeHorizontalCenters", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeLeft {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeLeft", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeRight {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeRight", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeTop {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeTop", resourceCulture);
            }
        }
        
        public static string UndoUnit_DistributeVerticalCenters {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeVerticalCenters", resourceCulture);
            }
        }
        
        public static string UndoUnit_Duplicate {
            get {
                return ResourceManager.GetString("UndoUnit_Duplicate", resourceCulture);
            }
        }
        
        public static string UndoUnit_Group {
            get {
                return ResourceManager.GetString("UndoUnit_Group", resourceCulture);
            }
        }
        
        public static string UndoUnit_HideAllObjects {
            get {
                return ResourceManager.GetString("UndoUnit_HideAllObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_HideObjects {
            get {
                return ResourceManager.GetString("UndoUnit_HideObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_LockAllObjects {
            get {
                return ResourceManager.GetString("UndoUnit_LockAllObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_LockObjects {
            get {
                return ResourceManager.GetString("UndoUnit_LockObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_MatchHeight {
            get {
                return ResourceManager.GetString("UndoUnit_MatchHeight", resourceCulture);
            }
        }
        
        public static string UndoUnit_MatchSize {
            get {
                return ResourceManager.GetString("UndoUnit_MatchSize", resourceCulture);
            }
        }
        
        public static string UndoUnit_MatchWidth {
            get {
                return ResourceManager.GetString("UndoUnit_MatchWidth", resourceCulture);
            }
        }
        
        public static string UndoUnit_Nudge {
            get {
                return ResourceManager.GetString("UndoUnit_Nudge", resourceCulture);
            }
        }
        
        public static string UndoUnit_Paste {
            get {
                return ResourceManager.GetString("UndoUnit_Paste", resourceCulture);
            }
        }
        
        public static string UndoUnit_Resize {
            get {
                return ResourceManager.GetString("UndoUnit_Resize", resourceCulture);
            }
        }
        
        public static string UndoUnit_ResizeMultiple {
            get {
                return ResourceManager.GetString("UndoUnit_ResizeMultiple", resourceCulture);
            }
        }
        
        public static string UndoUnit_ResizeOne {
            get {
                return ResourceManager.GetString("UndoUnit_ResizeOne", resourceCulture);
            }
        }
        
        public static string UndoUnit_Rotate {
            get {
                return ResourceManager.GetString("UndoUnit_Rotate", resourceCulture);
            }
        }
        
        public static string UndoUnit_RotateMultiple {
            get {
                return ResourceManager.GetString("UndoUnit_RotateMultiple", resourceCulture);
            }
        }
        
        public static string UndoUnit_RotateOne {
            get {
                return ResourceManager.GetString("UndoUnit_RotateOne", resourceCulture);
            }
        }
        
        public static string UndoUnit_SendBackward {
            get {
                return ResourceManager.GetString("UndoUnit_SendBackward", resourceCulture);
            }
        }
        
        public static string UndoUnit_SendBehindText {
            get {
                return ResourceManager.GetString("UndoUnit_SendBehindText", resourceCulture);
            }
        }
        
        public static string UndoUnit_SendToBack {
            get {
                return ResourceManager.GetString("UndoUnit_SendToBack", resourceCulture);
            }
        }
        
        public static string UndoUnit_SetPlaceholder {
            get {
                return ResourceManager.GetString("UndoUnit_SetPlaceholder", resourceCulture);
            }
        }
        
        public static string UndoUnit_ShowAllObjects {
            get {
                return ResourceManager.GetString("UndoUnit_ShowAllObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_ShowObjects {
            get {
                return ResourceManager.GetString("UndoUnit_ShowObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_Skew {
            get {
                return ResourceManager.GetString("UndoUnit_Skew", resourceCulture);
            }
        }
        
        public static string UndoUnit_Text {
            get {
                return ResourceManager.GetString("UndoUnit_Text", resourceCulture);
            }
        }
        
        public static string UndoUnit_Translate {
            get {
                return ResourceManager.GetString("UndoUnit_Translate", resourceCulture);
            }
        }
        
        public static string UndoUnit_TranslateMultiple {
            get {
                return ResourceManager.GetString("UndoUnit_TranslateMultiple", resourceCulture);
            }
        }
        
        public static string UndoUnit_TranslateOne {
            get {
                return ResourceManager.GetString("UndoUnit_TranslateOne", resourceCulture);
            }
        }
        
        public static string UndoUnit_Ungroup {
            get {
                return ResourceManager.GetString("UndoUnit_Ungroup", resourceCulture);
            }
        }
        
        public static string UndoUnit_UnlockAllObjects {
            get {
                return ResourceManager.GetString("UndoUnit_UnlockAllObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_UnlockObjects {
            get {
                return ResourceManager.GetString("UndoUnit_UnlockObjects", resourceCulture);
            }
        }
        
        public static string UndoUnit_UnsetPlaceholder {
            get {
                return ResourceManager.GetString("UndoUnit_UnsetPlaceholder", resourceCulture);
            }
        }
        
        public static string UndoUnit_UpdateCenter {
            get {
                return ResourceManager.GetString("UndoUnit_UpdateCenter", resourceCulture);
            }
        }
        
        public static string UndoUnit_UpdateCenters {
            get {
                return ResourceManager.GetString("UndoUnit_UpdateCenters", resourceCulture);
            }
        }
    }
}
