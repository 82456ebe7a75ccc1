/*
 * Generic adorner tied to the active tool behavior when that behavior is a T. It re-reads
 * EventRouter.ActiveBehavior at construction and whenever the active behavior changes, and it
 * collapses itself when the behavior is not a T. Subclasses list behavior property names in
 * RenderPropertyNames. Those names get weak listeners, and a change to any of them invalidates the
 * visual. DrawBrushCircle is the shared cursor drawing used by the tool adorners.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;

public class EraseToolAdorner<T> : EraseAdorner
    where T : PhotoStudioToolBehavior
{
    #region Public Properties

    private T m_behavior;

    #endregion

    /// <summary>
    /// Listeners are removed while the old behavior is still stored and added after the new one is
    /// stored, because OnInitialize and OnUninitialize read Behavior; assigning the same instance
    /// does nothing, so listeners are never doubled.
    /// </summary>
    public T Behavior
    {
        get => m_behavior;

        set
        {
            if (m_behavior != value)
            {
                if (m_behavior != null)
                {
                    OnUninitialize();
                }

                m_behavior = value;

                if (m_behavior != null)
                {
                    OnInitialize();
                }
            }
        }
    }

    #region Constructor

    public EraseToolAdorner(EraseView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        // Takes the behavior already active when the adorner is created, so it draws without
        // waiting for a change notification.
        Behavior = View.EventRouter.ActiveBehavior as T;
        Visibility = Behavior != null ? Visibility.Visible : Visibility.Collapsed;
    }

    protected override void OnActiveToolChanged(Tool tool)
    {
        base.OnActiveToolChanged(tool);
    }

    protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
    {
        // Ignores the argument and re-reads the router's active behavior; any behavior that is not
        // a T becomes null and collapses the adorner.
        Behavior = View.EventRouter.ActiveBehavior as T;
        Visibility = Behavior != null ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion

    #region Overriden Methods

    /// <summary>
    /// The default empty list means no listeners are added and property changes never redraw.
    /// </summary>
    protected virtual string[] RenderPropertyNames => new string[] { };

    protected virtual void OnInitialize()
    {
        foreach (var dp in RenderPropertyNames)
        {
            PropertyChangedEventManager.AddListener(Behavior, this, dp);
        }
    }

    protected virtual void OnUninitialize()
    {
        foreach (var dp in RenderPropertyNames)
        {
            PropertyChangedEventManager.RemoveListener(Behavior, this, dp);
        }
    }

    /// <summary>
    /// Any name from RenderPropertyNames invalidates the visual; other names are passed to the base
    /// handler.
    /// </summary>
    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        if (RenderPropertyNames.Contains(propertyName))
        {
            InvalidateVisual();
            return true;
        }

        return base.OnReceivePropertyChanged(sender, propertyName);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Outline drawn with the shadow pen, then the white pen over it. The centre mark appears only
    /// when its arm is shorter than the radius: a plus for Replace, a minus for Remove, nothing for
    /// New. E.g. ZoomFactor 4 gives arm 2, drawn only if the radius exceeds 2.
    /// </summary>
    protected void DrawBrushCircle(DrawingContext dc,
        Point center,
        double radius,
        SelectionCombineMode combineMode = SelectionCombineMode.New,
        bool useGrayLevel = true)
    {
        var shadowPen = WhitePenShadow;
        var fillPen = WhitePen;

        // Draw the shape of the Brush
        var circle = new EllipseGeometry(center, radius, radius);
        circle.Freeze();
        dc.DrawGeometry(null, shadowPen, circle);


        // Draw the crosshair on the center
        var markSize = 8.0 / ZoomFactor;
        var cross = markSize;
        if (cross < radius)
        {
            if (combineMode == SelectionCombineMode.Replace)
            {
                dc.DrawLine(shadowPen, new Point(center.X - cross, center.Y),
                    new Point(center.X + cross, center.Y));
                dc.DrawLine(shadowPen, new Point(center.X, center.Y - cross),
                    new Point(center.X, center.Y + cross));

                dc.DrawLine(fillPen, new Point(center.X - cross, center.Y),
                    new Point(center.X + cross, center.Y));
                dc.DrawLine(fillPen, new Point(center.X, center.Y - cross),
                    new Point(center.X, center.Y + cross));
            }
            else if (combineMode == SelectionCombineMode.Remove)
            {
                dc.DrawLine(shadowPen, new Point(center.X - cross, center.Y),
                    new Point(center.X + cross, center.Y));

                dc.DrawLine(fillPen, new Point(center.X - cross, center.Y),
                    new Point(center.X + cross, center.Y));
            }
        }

        // Draw the fill only once with the best pen
        dc.DrawGeometry(null, fillPen, circle);
    }

    #endregion
}
