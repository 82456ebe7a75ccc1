using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    internal static class WpfHelper
    {
        /// <summary>
        /// The whole document as the Section XAML that TextRange.Load reads back (see
        /// TextControl.FormattedText and RichTextElement.ConvertToFlowDocument). That XAML holds
        /// the text formatting only, never a render transform, so removeTransform changes nothing.
        /// </summary>
        public static string SaveDocument(FlowDocument document, bool removeTransform)
        {
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Xaml);
                return Encoding.Default.GetString(stream.ToArray());
            }
        }
    }
}
