/*
 * Keeps a FlowDocument's PagePadding at an attached value. Setting the attached value copies it to
 * the document and binds a private mirror property to the document's own PagePadding, so any later
 * change to that padding runs PaddingChanged, which writes the attached value back.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

public static class FlowDocumentPagePadding
{
    public static readonly DependencyProperty PagePaddingProperty =
    DependencyProperty.RegisterAttached(
     "PagePadding",
     typeof(Thickness),
     typeof(FlowDocumentPagePadding),
     new UIPropertyMetadata(new Thickness(double.NegativeInfinity),
       new PropertyChangedCallback((o, args) =>
       {
         if (o is not FlowDocument doc)
           return;

         // The observing binding is created only once, so repeated sets keep exactly one observer.
         // It lives on the document itself and does not keep the document alive.
         doc.PagePadding = (Thickness)args.NewValue;

         if (BindingOperations.GetBindingExpression(doc, ObservedPagePaddingProperty) == null)
           BindingOperations.SetBinding(doc, ObservedPagePaddingProperty,
             new Binding { Source = doc, Path = new PropertyPath(FlowDocument.PagePaddingProperty) });
       }
     )));

    /// <summary>
    /// Filled by the binding from the document's own PagePadding; only its change callback is used,
    /// never its value.
    /// </summary>
    private static readonly DependencyProperty ObservedPagePaddingProperty =
    DependencyProperty.RegisterAttached(
     "ObservedPagePadding",
     typeof(Thickness),
     typeof(FlowDocumentPagePadding),
     new PropertyMetadata(new Thickness(), (o, _) =>
     {
       // Writing the value back fires this callback once more, but WPF skips it when the value is
       // unchanged, so the cycle stops.
       if (o is FlowDocument d)
         PaddingChanged(d, EventArgs.Empty);
     }));

    public static Thickness GetPagePadding(DependencyObject obj) => (Thickness)obj.GetValue(PagePaddingProperty);

    public static void SetPagePadding(DependencyObject obj, Thickness value) => obj.SetValue(PagePaddingProperty, value);

    /// <summary>
    /// The casts throw unless s is a FlowDocument.
    /// </summary>
    public static void PaddingChanged(object s, EventArgs e) => ((FlowDocument)s).PagePadding = GetPagePadding((DependencyObject)s);
}
