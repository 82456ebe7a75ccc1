/*
 * Drives two zoomable areas: the main ScrollView showing the modified image, and a selection area
 * where the user paints into a single-channel mask bitmap. Navigator events from the Prism event
 * aggregator zoom the main area, whose zoom factor is published back, and view changes are
 * mirrored in both directions between the two areas. Element references are only set in the Loaded
 * handlers, so every other handler assumes those have run. A left-button press starts a stroke,
 * mouse moves stamp the brush through RecoverPaint, and release or leaving the image publishes the
 * mask.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views;

/// <summary>
///     Interaction logic for ArtboardView.xaml
/// </summary>
public partial class ArtboardView : UserControl
{
    private readonly IEventAggregator _eventAggregator;
    private ScrollView ZoomArea;
    private ScrollView SelectionZoomArea;
    private Image ModifiedImage;
    private Image SelectionImage;
    private System.Windows.Controls.Grid SelectionRegion;
    /// <summary>
    /// Cached pencil mask, rebuilt by ChangeBrushSize only when the required width changes.
    /// </summary>
    private IppImage _brush;

    /// <summary>
    /// Last zoom factor of the main area, used to convert the on-screen brush size to image pixels;
    /// starts at 1 until the first zoom change.
    /// </summary>
    private double _zoom = 1;
    /// <summary>
    /// True from left-button down until button up or leaving the image; painting happens only while
    /// it is set.
    /// </summary>
    private bool _pressed;

    public ArtboardView()
    {
        InitializeComponent();
        // Subscribing with UIThread delivery means the handlers can touch the controls directly,
        // whichever thread publishes.
        _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
        _eventAggregator.GetEvent<ImageNavigatorZoomFactorChangedEvent>().Subscribe(ImageNavigator_ZoomFactorChanged, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorZoomToFitEvent>().Subscribe(ImageNavigator_ZoomFit, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorActualSizeEvent>().Subscribe(ImageNavigator_ZoomReal, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorZoomToFillEvent>().Subscribe(ImageNavigator_ZoomFill, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorZoomInEvent>().Subscribe(ImageNavigator_ZoomIn, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorZoomOutEvent>().Subscribe(ImageNavigator_ZoomOut, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorCenterEvent>().Subscribe(ImageNavigator_CenterView, ThreadOption.UIThread);
        _eventAggregator.GetEvent<ImageNavigatorZoomToFactorEvent>().Subscribe(ImageNavigator_ZoomToFactor, ThreadOption.UIThread);
    }

    private void ImageNavigator_ZoomFit()
    {
        ZoomArea.ZoomToFit();
    }

    private void ImageNavigator_ZoomReal()
    {
        ZoomArea.ActualSize();
    }

    private void ImageNavigator_ZoomFill()
    {
        ZoomArea.ZoomToFill();
    }

    private void ImageNavigator_ZoomIn()
    {
        ZoomArea.ZoomIn();
    }

    private void ImageNavigator_ZoomOut()
    {
        ZoomArea.ZoomOut();
    }

    private void ImageNavigator_CenterView()
    {
        ZoomArea.CenterView();
    }

    private void ImageNavigator_ZoomToFactor(double value)
    {
        ZoomArea.ZoomToFactor(value);
    }

    private void ModifiedImage_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Publishing rather than calling ZoomToFit directly routes through the ZoomToFit
        // subscription, so any other listeners also react to the refit.
        _eventAggregator.GetEvent<ImageNavigatorZoomToFitEvent>().Publish();
    }

    private void ZoomArea_ViewChanged(object sender, ScrollViewViewChangedEventArgs e)
    {
        // An unchanged view is not forwarded, which stops the two-way sync from echoing the same
        // view back and forth.
        if (e.HorizontalChange == 0 && e.VerticalChange == 0 && e.ZoomChange == 0)
            return;
        ZoomArea.ChangeView(e.HorizontalOffset, e.VerticalOffset, e.Zoom);
    }

    private void ImageNavigator_ZoomFactorChanged(double value)
    {
        ZoomArea.ZoomToFactor(value);
    }

    private void ZoomArea_ChildViewChanged(object sender, ScrollViewViewChangedEventArgs e)
    {
        if (e.HorizontalChange == 0 && e.VerticalChange == 0 && e.ZoomChange == 0)
            return;
        SelectionZoomArea?.ChangeView(e.HorizontalOffset, e.VerticalOffset, e.Zoom);
    }

    private void ZoomArea_ZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Stored so ChangeBrushSize can scale the brush; the payload also tells listeners whether
        // fitting is currently possible.
        _zoom = e.NewValue;
        _eventAggregator.GetEvent<ArtboardZoomFactorChangedEvent>().Publish(new ArtboardZoomFactorPayload
        {
            ZoomFactor = e.NewValue,
            CanZoomToFit = ZoomArea.CanZoomToFit()
        });
    }

    private void ZoomArea_Loaded(object sender, RoutedEventArgs e)
    {
        // The named parts exist only once the template content has loaded, so they are looked up
        // here instead of in the constructor.
        ZoomArea = (ScrollView)((FrameworkElement)sender).FindName("ZoomArea");
        ModifiedImage = (Image)ZoomArea.FindName("ModifiedImage");

        ZoomArea.ZoomToFit();

        ModifiedImage.SizeChanged += ModifiedImage_SizeChanged;

        ZoomArea.ZoomFactorChanged += ZoomArea_ZoomFactorChanged;
        ZoomArea.ViewChanged += ZoomArea_ChildViewChanged;

        // Hands the main area to the window's navigator named ArtBoardImageNavigator, if one is
        // found, so it can follow this view.
        var imageView = WpfHelper.FindVisualChild<ImageNavigatorView>(WpfHelper.FindVisualParent<Window>(this, null), "ArtBoardImageNavigator", true);
        if(imageView != null) imageView.ArtBoard = ZoomArea;
    }

    private void SelectionZoomArea_Loaded(object sender, RoutedEventArgs e)
    {
        SelectionZoomArea = (ScrollView)((FrameworkElement)sender).FindName("SelectionZoomArea");
        SelectionImage = (Image)SelectionZoomArea.FindName("SelectionImage");
        // The grid around the selection area; leaving it also clears the custom cursor.
        SelectionRegion = (System.Windows.Controls.Grid)SelectionZoomArea.Parent;

        SelectionZoomArea.ZoomToFit();

        SelectionImage.PreviewMouseLeftButtonDown += SelectionImage_MouseLeftButtonDown;
        SelectionImage.PreviewMouseLeftButtonUp += SelectionImage_MouseLeftButtonUp;
        SelectionImage.MouseEnter += SelectionImage_MouseEnter;
        SelectionImage.MouseLeave += SelectionImage_MouseLeave;
        SelectionRegion.MouseLeave += SelectionRegion_MouseLeave;
        SelectionImage.MouseMove += SelectionImage_MouseMove;

        SelectionZoomArea.ViewChanged += ZoomArea_ViewChanged;
    }

    /// <summary>
    /// Null when the selection image source is not a WriteableBitmap.
    /// </summary>
    private WriteableBitmap InkImage => SelectionImage.Source as WriteableBitmap;

    private void SelectionImage_MouseMove(object sender, MouseEventArgs e)
    {
        var viewPosition = e.GetPosition(SelectionZoomArea.Content as FrameworkElement);
        ApplyBrush(viewPosition);
    }

    private void ApplyBrush(Point viewPosition)
    {
        // Mouse moves without a press only track the pointer; nothing is painted.
        if (_pressed)
            RecoverPaint(viewPosition.AsInt32Point());
    }

    private void SelectionRegion_MouseLeave(object sender, MouseEventArgs e)
    {
        ChangeCursor(CursorMode.None);
    }

    private void SelectionImage_MouseLeave(object sender, MouseEventArgs e)
    {
        ChangeCursor(CursorMode.None);
        // Leaving the image ends any stroke in progress as if the button were released, so the
        // mask is still published.
        SelectionImage_MouseLeftButtonUp(sender, null);
    }

    private void SelectionImage_MouseEnter(object sender, MouseEventArgs e)
    {
        ChangeCursor(CursorMode.Recover);
    }

    private void SelectionImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _pressed = true;
        var viewPosition = e.GetPosition(SelectionZoomArea.Content as FrameworkElement);
        ApplyBrush(viewPosition);
    }

    private void SelectionImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Publishes only when a stroke was actually in progress, so a stray button-up sends
        // nothing.
        if (_pressed)
            UpdateMask();
        _pressed = false;
    }

    private void UpdateMask()
    {
        var maskEvent = _eventAggregator.GetEvent<WriteableBitmapEvent>();
        var payload = new WriteableBitmapPayload();
        // The live mask bitmap itself is handed to listeners once per finished stroke.
        payload.SetBitmap(InkImage);
        maskEvent.Publish(payload);
    }

    private void ChangeBrushSize(int z)
    {
        // Converts screen size to image pixels with rounding: size 20 at zoom 2 gives
        // 20/2+0.5=10.5, so 10; size 1 at zoom 4 gives 0.75, so 0, which Max raises to 1.
        var realBrushSize = System.Math.Max(1,(int)(z / _zoom +0.5));

        // Disposes the old brush before replacing it, and rebuilds only on a width change so
        // steady strokes reuse one brush.
        if (_brush == null || _brush.Width != realBrushSize)
        {
            _brush?.Dispose();
            _brush = BrushBuilder.CreatePencilImage(realBrushSize, 255);
        }
    }


    private void RecoverPaint(Int32Point viewPosition)
    {
        var settingsImage = ContainerLocator.Container.Resolve<ImageSettingsService>().Get();
        var wasPressed = false;
        // The selection type's numeric value is the byte written into the mask.
        var ink = (byte)settingsImage.Selection.Type;
        var brushSize = settingsImage.Selection.BrushSize;

        ChangeBrushSize(brushSize);


        var imageSize = _brush.Width;
        var delta = imageSize / 2;
        // Centres the brush square on the pointer: width 10 at position (100,50) gives delta 5 and
        // the rect (95,45,10,10).
        var paintArea = new Int32Rect(viewPosition.X - delta, viewPosition.Y - delta, imageSize, imageSize);
        Int32Point brushOrigin = default;

        // GetDrawData adjusts paintArea against the bitmap bounds and outputs the brush offset
        // matching its corner; nothing is drawn when it returns false.
        if (BoundsHelper.GetDrawData(ref paintArea, InkImage.Bounds(), out brushOrigin))
        {
            if (!wasPressed)
            {
                wasPressed = true;
                // The back buffer is locked only when there is something to paint, and wasPressed
                // pairs the Unlock below with it.
                InkImage.Lock();
            }

            // Writes the ink value into the mask back buffer wherever the brush mask is set,
            // starting at the brush offset from GetDrawData.
            IPP.Set_8u_C1MR(ink, InkImage.BackBufferAt(paintArea.X, paintArea.Y), InkImage.BackBufferStride, paintArea.OffsetTo(0, 0), _brush[brushOrigin.X, brushOrigin.Y], _brush.Stride);

            // Marking only the painted rect lets WPF refresh just that part of the bitmap after
            // Unlock.
            InkImage.AddDirtyRect(paintArea);
        }

        if (wasPressed)
            InkImage.Unlock();
    }

    private void ChangeCursor(CursorMode type)
    {
        var settingsImage = ContainerLocator.Container.Resolve<ImageSettingsService>().Get();
        var brushSize = (byte)settingsImage.Selection.BrushSize;

        switch (type)
        {
            case CursorMode.None:
                // The previous override cursor is disposed before clearing, so the default cursor
                // returns.
                Mouse.OverrideCursor?.Dispose();
                Mouse.OverrideCursor = null;
                break;

            case CursorMode.Erase:
                // The cursor is drawn at the unscaled brush size with its hotspot in the centre:
                // size 32 gives hotspot (16,16).
                Mouse.OverrideCursor = UiHelpers.ConvertToCursor(
                    EmptyCustomCursor,
                    new Point(brushSize / 2, brushSize / 2),
                    brushSize,
                    brushSize);
                break;

            case CursorMode.Recover:
                Mouse.OverrideCursor = UiHelpers.ConvertToCursor(
                    CustomCursor,
                    new Point(brushSize / 2, brushSize / 2),
                    brushSize,
                    brushSize);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }

    private enum CursorMode
    {
        None,
        Erase,
        Recover
    }
}
