/*
 * Builds a WPF Canvas from a package read off a stream. A first pass reads Attributes.xml metadata
 * from parts under "/ReferencedItem" into lookup tables and, unless ignoreImage is set, decodes
 * image parts into bitmaps. A second pass parses each "/CopiedItem" part as XAML once LoadRects
 * has cut out its "d:" attributes. Each parsed element is placed at the LayoutRect in the same
 * position in that part's text. The canvas is then sized to the bounding box of its children and
 * shifted so that box starts at the parent's origin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public static class CfXamlHelper
{
    /// <summary>
    /// Returns the XAML with every d:Name="value" attribute cut out, and appends each LayoutRect
    /// value to rects in text order. Example: &lt;Border d:LayoutRect="10,20,100,50" Width="5"/&gt;
    /// becomes &lt;Border  Width="5"/&gt; and adds Rect(10,20,100,50).
    /// </summary>
    private static string LoadRects(Stream stream, List<Rect> rects)
    {
        string xml = new StreamReader(stream).ReadToEnd().TrimEnd(new char[1]);
        string result = "";
        int position = 0;
        int length;
        // Any "d:" in the text, not only in an attribute name, starts a cut; if no =" or closing
        // quote follows, the negative length makes Substring throw.
        while ((length = xml.IndexOf("d:", position)) != -1)
        {
            result += xml.Substring(position, length - position);
            position = length + 2;
            length = xml.IndexOf("=\"", position) - position;
            string attributeName = xml.Substring(position, length);
            position += length + 2;
            length = xml.IndexOf("\"", position) - position;
            if (attributeName == "LayoutRect")
            {
                Rect item = Rect.Parse(xml.Substring(position, length));
                rects.Add(item);
            }
            position += length + 1;
        }
        result += xml.Substring(position);
        return result;
    }

    /// <summary>
    /// Elements from all CopiedItem parts land together on the one returned canvas.
    /// </summary>
    public static Canvas Load(Stream memoryStream, bool ignoreImage)
    {
        Canvas canvas = new Canvas();
        Dictionary<string, string> textReferences = new Dictionary<string, string>();
        Dictionary<int, string> imageReferences = new Dictionary<int, string>();
        Dictionary<ImageSource, int> images = new Dictionary<ImageSource, int>();
        Regex imagePartPattern = new Regex("", RegexOptions.IgnoreCase);
        using (Package package = Package.Open(memoryStream))
        {
            PackagePartCollection parts = package.GetParts();
            foreach (PackagePart part in parts)
            {
                string partUri = part.Uri.ToString();
                if (!partUri.StartsWith("/ReferencedItem"))
                {
                    continue;
                }
                // For "/ReferencedItem12/Attributes.xml" the second segment is "ReferencedItem12",
                // and skipping its 14-character prefix leaves 12; a non-numeric rest makes
                // int.Parse throw.
                int referenceIndex = int.Parse(partUri.Split('/')[1].Substring(14));
                if (partUri.Contains("Attributes.xml"))
                {
                    using Stream attributesStream = part.GetStream();
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(attributesStream);
                    // Each value is the first attribute of the first element with that tag name; a
                    // missing tag makes this lookup throw.
                    string contentType = xmlDocument.GetElementsByTagName("ContentType")[0].Attributes[0].Value;
                    string originalUri = xmlDocument.GetElementsByTagName("OriginalUri")[0].Attributes[0].Value;
                    string referenceKey = xmlDocument.GetElementsByTagName("Key")[0].Attributes[0].Value;
                    if (contentType == "text")
                    {
                        // Dictionary.Add throws if the same OriginalUri or index turns up twice.
                        textReferences.Add(originalUri, referenceKey);
                    }
                    else if (contentType == "image")
                    {
                        imageReferences.Add(referenceIndex, originalUri);
                    }
                }
                else if (!ignoreImage && imagePartPattern.IsMatch(partUri))
                {
                    using Stream imageStream = part.GetStream();
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = imageStream;
                    bitmapImage.EndInit();
                    images.Add(bitmapImage, referenceIndex);
                }
            }

            parts = package.GetParts();
            foreach (PackagePart copiedPart in parts)
            {
                string copiedUri = copiedPart.Uri.ToString();
                if (!copiedUri.StartsWith("/CopiedItem"))
                {
                    continue;
                }
                // Same index parse as above, but past the 10-character "CopiedItem" prefix; the
                // number is discarded, yet a malformed name still throws.
                _ = int.Parse(copiedUri.Split('/')[1].Substring(10));
                using Stream copiedStream = copiedPart.GetStream();
                List<UIElement> elements = new List<UIElement>();
                List<Rect> rects = new List<Rect>();
                // LoadRects must run first: it strips the d: attributes before XamlReader sees the
                // text and fills the rects used below.
                object parsed = XamlReader.Parse(LoadRects(copiedStream, rects));
                // A multi-root fragment comes back as an ArrayList and a single root as a
                // UIElement; any other result adds nothing.
                if (parsed is System.Collections.ArrayList)
                {
                    foreach (UIElement element in (System.Collections.ArrayList)parsed)
                    {
                        elements.Add(element);
                    }
                }
                else if (parsed is UIElement)
                {
                    elements.Add((UIElement)parsed);
                }
                // Element i gets rects[i], so fewer LayoutRects than elements throws
                // ArgumentOutOfRangeException.
                int index = 0;
                foreach (UIElement element in elements)
                {
                    canvas.Children.Add(element);
                    element.SetValue(FrameworkElement.WidthProperty, rects[index].Width);
                    element.SetValue(FrameworkElement.HeightProperty, rects[index].Height);
                    element.SetValue(Canvas.LeftProperty, rects[index].X);
                    element.SetValue(Canvas.TopProperty, rects[index].Y);
                    // Margin is zeroed so the position comes only from Canvas.Left and Canvas.Top.
                    element.SetValue(FrameworkElement.MarginProperty, new Thickness());
                    index++;
                }
            }
        }

        // Union with Rect.Empty yields the first child's rect. Example: children at
        // (50,30,100,100) and (200,80,40,40) give X=50, Y=30, width 190, height 100.
        Rect rect = Rect.Empty;
        foreach (UIElement child in canvas.Children)
        {
            Rect childRect = new Rect((double)child.GetValue(Canvas.LeftProperty),
                                  (double)child.GetValue(Canvas.TopProperty),
                                  (double)child.GetValue(FrameworkElement.WidthProperty),
                                  (double)child.GetValue(FrameworkElement.HeightProperty));
            rect.Union(childRect);
        }
        // With no children the rect stays empty and the canvas is left unsized; otherwise Left/Top
        // of -50,-30 in that example move the content's corner to the origin.
        if (!rect.IsEmpty)
        {
            canvas.Width = rect.Width;
            canvas.Height = rect.Height;
            canvas.SetValue(Canvas.LeftProperty, -rect.X);
            canvas.SetValue(Canvas.TopProperty, -rect.Y);
        }

        return canvas;
    }
}
