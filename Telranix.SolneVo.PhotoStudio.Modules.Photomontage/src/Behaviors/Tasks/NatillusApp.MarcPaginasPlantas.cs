/*
 * Declares shared contracts and enumerations for the photomontage module: path elements and the
 * path-editor host, template and text data sources, a document loader, rendering states, and
 * layout, transform and snapping flags. These declarations hold no logic. LayoutFlags and
 * TransformFlags are each declared twice, in separate namespaces, as distinct types with matching
 * values, so a using directive decides which one a file binds to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
public interface IPathElement
{
Matrix GetEffectiveRenderTransform();
int Compare(IPathElement other);
PathGeometry PathGeometry{get;set;}
double HalfStrokeThickness{get;}
PathTransformHelper TryCreateTransformHelper(Size startSize);
}
/// <summary>
/// Combined members are bit unions: Size=3 is Width|Height, and Bounds=15 adds Left (4) and Top
/// (8). All=127 sets seven bits, three more than the named members use.
/// </summary>
[Flags]
public enum LayoutFlags
{
All=127,
None=0,
Width=1,
Height=2,
Size=3,
Left=4,
Top=8,
Bounds=15,
}
/// <summary>
/// Scale=3 is ScaleX|ScaleY, Skew=24 is SkewX (8)|SkewY (16), and Translation=96 is TranslationX
/// (32)|TranslationY (64); All=127 is the union of all seven single bits.
/// </summary>
[Flags]
public enum TransformFlags
{
All=127,
None=0,
ScaleX=1,
ScaleY=2,
Scale=3,
Rotation=4,
SkewX=8,
SkewY=16,
Skew=24,
TranslationX=32,
TranslationY=64,
Translation=96,
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
public enum PropertyValueAction
{
SetValue=0,
IncreaseByAbsoluteValue=1,
DecreaseByAbsoluteValue=2,
IncreaseByPercentageValue=3,
DecreaseByPercentageValue=4,
ScaleValue=5,
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
public interface ITemplateDataSource
{
ReadOnlyObservableCollection<TemplateDataItem> Items{get;}
}
public interface ITextDataSource
{
ReadOnlyObservableCollection<TextDataItem> Items{get;}
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
public enum CleanCacheEnum
{
Default=0,
All=1,
AllButMainAndCutOutImage=2,
}
public interface IDocumentLoader
{
void AddMetafile(Shape receiver,string url);
void AddMetafile(ContentControl receiver,string url);
void AddImage(Shape receiver,string path);
void AddTextBox(RichTextBox receiver,string xaml);
void AddPathText(Canvas receiver,string xaml);
void AddRenderTargetElement(UIElement receiver);}
/// <summary>
/// Faulted and Canceled have higher values than Ready, so a numeric test such as state &gt;= Ready
/// also matches them.
/// </summary>
public enum RenderingEngineState
{
NotLoaded=0,
ThumbnailLoading=1,
ThumbnailLoaded=2,
ImageLoading=3,
ImageLoaded=4,
CuttingOut=5,
Ready=6,
Faulted=7,
Canceled=8,
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
public interface IGetPathEditorTarget
{
PathEditorTarget GetPathEditorTarget(IPathElement element,PathEditMode pathEditMode);
IEnumerable<PathEditorTarget> GetAllPathEditorTargets(IPathElement element);
bool IsAltDown{get;}
bool IsShiftDown{get;}
double ZoomFactor{get;}
IPathElement EditingElement{get;set;}
IPathElement CreatePathElement();
SceneElementSelectionSet PathElementSelectionSet{get;}
PathPartSelectionSet PathPartSelectionSet{get;}
void EnsureEditTransaction2(string description);
void CommitEditTransaction2();
void MakeCompoundPath(IPathElement first,List<IPathElement> others);
void FinalizePath(IPathElement element,bool commit);}
/// <summary>
/// Through IComparable, subparts can be sorted by CompareTo as well as giving their SceneElement.
/// </summary>
public interface ISceneElementSubpart:IComparable
{
SceneElement SceneElement{get;}
}
/// <summary>
/// T is the element type and ListOfT the list type returned; CopyList builds one from any
/// ICollection&lt;T&gt;.
/// </summary>
public interface IStorageProvider<T,ListOfT>
{
ListOfT CopyList(ICollection<T> set);
ListOfT NewList();
}
/// <summary>
/// Same values as the LayoutFlags in Behaviors.Tasks, but a separate type, so moving a value
/// between the two needs a cast.
/// </summary>
[Flags]
public enum LayoutFlags
{
All=127,
None=0,
Width=1,
Height=2,
Size=3,
Left=4,
Top=8,
Bounds=15,
}
public enum PartType
{
PathSegment=0,
PathPoint=1,
}
public enum PathEditMode
{
ScenePath=0,
ClippingMask=1,
}
public enum SelectionHandleHitResult
{
None=0,
TopLeft=1,
TopLeftLine=2,
Top=3,
TopRight=4,
Left=5,
Right=6,
BottomLeft=7,
Bottom=8,
BottomRightLine=9,
BottomRight=10,
Center=11,
SkewTop=12,
SkewRight=13,
SkewLeft=14,
SkewBottom=15,
Rotate=16,
RotationRight=17,
Move=18,
MoveStart=19,
MoveEnd=20,
RotateScale=21,
Selection=22,
Copy=23,
Delete=24,
Edit=25,
}
/// <summary>
/// Matches the TransformFlags in Behaviors.Tasks bit for bit, but the combined translation member
/// here is Translate rather than Translation.
/// </summary>
[Flags]
public enum TransformFlags
{
All=127,
None=0,
ScaleX=1,
ScaleY=2,
Scale=3,
Rotation=4,
SkewX=8,
SkewY=16,
Skew=24,
TranslationX=32,
TranslationY=64,
Translate=96,
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.Tasks
{
public enum SnapLineLocation
{
LeftOrTop=0,
CenterOrMiddle=1,
RightOrBottom=2,
}
public enum SnapLineOrientation
{
Horizontal=0,
Vertical=1,
}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
public interface ISurfaceElement
{
double Width{get;}
double Height{get;}
}
/// <summary>
/// Opacity=-1 comes before Default=0 in any ascending sort by numeric value.
/// </summary>
public enum ToolBarPriority
{
Opacity=-1,
Default=0,
Lock=1,
ShapeStroke=2,
ShapeFill=3,
TextBorder=4,
TextBackground=5,
TextAlignment=6,
IsItalic=7,
IsBold=8,
TextColor=9,
FontDecrease=10,
FontIncrease=11,
FontSize=12,
FontFamily=13,
}
}
