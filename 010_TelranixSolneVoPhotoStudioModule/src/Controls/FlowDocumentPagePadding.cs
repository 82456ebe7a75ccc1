namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;

using System;
using System.ComponentModel;
using System.Windows;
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
         // On elements other than FlowDocument the value is stored but has no effect.
         if (o is not FlowDocument doc)
           return;

         var dpd = DependencyPropertyDescriptor.FromProperty(
             FlowDocument.PagePaddingProperty,
             typeof(FlowDocument));
         // Removing before adding keeps exactly one subscription when the attached value is set
         // repeatedly. It also stops this assignment from re-entering PaddingChanged.
         dpd.RemoveValueChanged(doc, PaddingChanged);

         doc.PagePadding = (Thickness)args.NewValue;

         dpd.AddValueChanged(doc, PaddingChanged);
       }
     )));

    public static Thickness GetPagePadding(DependencyObject obj) => (Thickness)obj.GetValue(PagePaddingProperty);

    public static void SetPagePadding(DependencyObject obj, Thickness value) => obj.SetValue(PagePaddingProperty, value);

    /// <summary>
    /// Restores the attached value whenever the document's own PagePadding changes. Reassigning an
    /// equal value raises no further change, so this does not loop.
    /// </summary>
    public static void PaddingChanged(object s, EventArgs e) => ((FlowDocument)s).PagePadding = GetPagePadding((DependencyObject)s);
}
