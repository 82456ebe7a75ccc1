using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.Core {
    namespace Properties {

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal class InternalErrorStringTable {

            private static System.Resources.ResourceManager resourceMan;

            private static System.Globalization.CultureInfo resourceCulture;

            internal InternalErrorStringTable() {
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            internal static System.Resources.ResourceManager ResourceManager {
                get {
                    if ((resourceMan == null)) {
                        System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Telranix.SolneVo.Core.Properties.InternalErrorStringTable", typeof(InternalErrorStringTable).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            internal static CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    resourceCulture = value;
                }
            }

            internal static string CannotAddAtomicUnitToUndoManager {
                get {
                    return ResourceManager.GetString("CannotAddAtomicUnitToUndoManager", resourceCulture);
                }
            }

            internal static string CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed {
                get {
                    return ResourceManager.GetString("CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed", resourceCulture);
                }
            }

            internal static string CannotClearFromWithinAnOpenUndoContainer {
                get {
                    return ResourceManager.GetString("CannotClearFromWithinAnOpenUndoContainer", resourceCulture);
                }
            }

            internal static string CannotEndClosedUndoContainer {
                get {
                    return ResourceManager.GetString("CannotEndClosedUndoContainer", resourceCulture);
                }
            }

            internal static string CannotEndUndoContainersOutOfOrder {
                get {
                    return ResourceManager.GetString("CannotEndUndoContainersOutOfOrder", resourceCulture);
                }
            }

            internal static string CannotEndWithoutOpenUndoContainer {
                get {
                    return ResourceManager.GetString("CannotEndWithoutOpenUndoContainer", resourceCulture);
                }
            }

            internal static string CannotModifySealedUndoUnitContainer {
                get {
                    return ResourceManager.GetString("CannotModifySealedUndoUnitContainer", resourceCulture);
                }
            }

            internal static string CannotNestAdds {
                get {
                    return ResourceManager.GetString("CannotNestAdds", resourceCulture);
                }
            }

            internal static string CannotRedoFromWithinAnOpenUndoContainer {
                get {
                    return ResourceManager.GetString("CannotRedoFromWithinAnOpenUndoContainer", resourceCulture);
                }
            }

            internal static string CannotUndoFromWithinAnOpenUndoContainer {
                get {
                    return ResourceManager.GetString("CannotUndoFromWithinAnOpenUndoContainer", resourceCulture);
                }
            }

            internal static string RedoStackIsEmpty {
                get {
                    return ResourceManager.GetString("RedoStackIsEmpty", resourceCulture);
                }
            }

            internal static string UndoStackIsEmpty {
                get {
                    return ResourceManager.GetString("UndoStackIsEmpty", resourceCulture);
                }
            }

            internal static string UndoUnitClearSelection {
                get {
                    return ResourceManager.GetString("UndoUnitClearSelection", resourceCulture);
                }
            }

            internal static string UndoUnitExtendSelection {
                get {
                    return ResourceManager.GetString("UndoUnitExtendSelection", resourceCulture);
                }
            }

            internal static string UndoUnitRemoveDeletedNodesFromSelection {
                get {
                    return ResourceManager.GetString("UndoUnitRemoveDeletedNodesFromSelection", resourceCulture);
                }
            }

            internal static string UndoUnitRemoveSelection {
                get {
                    return ResourceManager.GetString("UndoUnitRemoveSelection", resourceCulture);
                }
            }

            internal static string UndoUnitSetSelection {
                get {
                    return ResourceManager.GetString("UndoUnitSetSelection", resourceCulture);
                }
            }

            internal static string UndoUnitToggleSelection {
                get {
                    return ResourceManager.GetString("UndoUnitToggleSelection", resourceCulture);
                }
            }
        }


        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class StringTable {
        
            private static global::System.Resources.ResourceManager resourceMan;
        
            private static global::System.Globalization.CultureInfo resourceCulture;
        
            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal StringTable() {
            }
        
            /// <summary>
            ///   Returns the cached ResourceManager instance used by this class.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Resources.ResourceManager ResourceManager {
                get {
                    if (object.ReferenceEquals(resourceMan, null)) {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.SolneVo.Core.Properties.StringTable", typeof(StringTable).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }
        
            /// <summary>
            ///   Overrides the current thread's CurrentUICulture property for all
            ///   resource lookups using this strongly typed resource class.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Globalization.CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    resourceCulture = value;
                }
            }
            
            public static string CannotNestAdds {
                get {
                    return ResourceManager.GetString("CannotNestAdds", resourceCulture);
                }
            }
            
            public static string CommandFailedWithExitCode {
                get {
                    return ResourceManager.GetString("CommandFailedWithExitCode", resourceCulture);
                }
            }
            
            public static string CopySuffix {
                get {
                    return ResourceManager.GetString("CopySuffix", resourceCulture);
                }
            }
            
            public static string CrashReport_DontSend {
                get {
                    return ResourceManager.GetString("CrashReport_DontSend", resourceCulture);
                }
            }
            
            public static string CrashReport_Message {
                get {
                    return ResourceManager.GetString("CrashReport_Message", resourceCulture);
                }
            }
            
            public static string CrashReport_Send {
                get {
                    return ResourceManager.GetString("CrashReport_Send", resourceCulture);
                }
            }
            
            public static string CrashReport_Title {
                get {
                    return ResourceManager.GetString("CrashReport_Title", resourceCulture);
                }
            }
            
            public static string EmptyStringNotAllowed {
                get {
                    return ResourceManager.GetString("EmptyStringNotAllowed", resourceCulture);
                }
            }
            
            public static string FileSizeBytes {
                get {
                    return ResourceManager.GetString("FileSizeBytes", resourceCulture);
                }
            }
            
            public static string FileSizeGB {
                get {
                    return ResourceManager.GetString("FileSizeGB", resourceCulture);
                }
            }
            
            public static string FileSizeKB {
                get {
                    return ResourceManager.GetString("FileSizeKB", resourceCulture);
                }
            }
            
            public static string FileSizeMB {
                get {
                    return ResourceManager.GetString("FileSizeMB", resourceCulture);
                }
            }
            
            public static string FileSizeTB {
                get {
                    return ResourceManager.GetString("FileSizeTB", resourceCulture);
                }
            }
            
            public static string InvalidEmailAddress {
                get {
                    return ResourceManager.GetString("InvalidEmailAddress", resourceCulture);
                }
            }
            
            public static string ItemIsAlreadyPresentInList {
                get {
                    return ResourceManager.GetString("ItemIsAlreadyPresentInList", resourceCulture);
                }
            }
            
            public static string JpegFilter {
                get {
                    return ResourceManager.GetString("JpegFilter", resourceCulture);
                }
            }
            
            public static string Key_Alt {
                get {
                    return ResourceManager.GetString("Key_Alt", resourceCulture);
                }
            }
            
            public static string Key_Ctrl {
                get {
                    return ResourceManager.GetString("Key_Ctrl", resourceCulture);
                }
            }
            
            public static string Key_Del {
                get {
                    return ResourceManager.GetString("Key_Del", resourceCulture);
                }
            }
            
            public static string Key_Shift {
                get {
                    return ResourceManager.GetString("Key_Shift", resourceCulture);
                }
            }
            
            public static string OutOfRange {
                get {
                    return ResourceManager.GetString("OutOfRange", resourceCulture);
                }
            }
            
            public static string PropertySupport_ExpressionNotProperty_Exception {
                get {
                    return ResourceManager.GetString("PropertySupport_ExpressionNotProperty_Exception", resourceCulture);
                }
            }
            
            public static string PropertySupport_NotMemberAccessExpression_Exception {
                get {
                    return ResourceManager.GetString("PropertySupport_NotMemberAccessExpression_Exception", resourceCulture);
                }
            }
            
            public static string PropertySupport_StaticExpression_Exception {
                get {
                    return ResourceManager.GetString("PropertySupport_StaticExpression_Exception", resourceCulture);
                }
            }
            
            public static string RedoStackIsEmpty {
                get {
                    return ResourceManager.GetString("RedoStackIsEmpty", resourceCulture);
                }
            }
            
            public static string UnableToRunApp {
                get {
                    return ResourceManager.GetString("UnableToRunApp", resourceCulture);
                }
            }
        }
    }
}
