/*
 * Moves document nodes to and from the system clipboard. SetNodes writes the nodes as one XAML
 * string under the module's own format name. GetNodes reads from whichever supported format is
 * present, checking the formats in a fixed order. HasNodes reports whether any of the three
 * formats is on the clipboard.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.DesignSurface.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class PasteHelper
    {
        public static void SetNodes(List<DocumentNode> nodes)
        {
            // The list is wrapped in an ArrayList so XamlWriter emits one root element, which
            // GetNodes parses back as an ArrayList.
            string xaml = XamlWriter.Save(new System.Collections.ArrayList(nodes));

            Clipboard.SetData("PrintPraticNodes", xaml);
        }

        public static bool HasNodes
        {
            get
            {
                return Clipboard.ContainsData("PrintPraticNodes") || Clipboard.ContainsData("cfXaml") || Clipboard.ContainsData("com.adobe.xd");
            }
        }

        public static List<DocumentNode> GetNodes()
        {
            List<DocumentNode> lNodes = new List<DocumentNode>();

            // Formats are checked in this order, so cfXaml wins over the module's own format when
            // both are on the clipboard. The result is an empty list when no format matches.
            if (Clipboard.ContainsData("cfXaml"))
            {
                using (var stream = Clipboard.GetData("cfXaml") as Stream)
                {
                    // The clipboard stream is loaded by CfXamlHelper and cast to Panel, and only
                    // its direct children are inspected.
                    var doc = (Panel)CfXamlHelper.Load(stream, true);
                    foreach (var item in doc.Children)
                    {
                        // Only Path shapes with non-null Data become nodes; other shapes and
                        // non-shape children are skipped.
                        if (item is Shape shape)
                        {
                            if (item is System.Windows.Shapes.Path path && path.Data != null)
                            {
                                var pathNode = DocumentNodeFactory.CreateInstance(typeof(PathDocumentNode)) as PathDocumentNode;
                                pathNode.Width = shape.Width;
                                pathNode.Height = shape.Height;
                                pathNode.Fill = shape.Fill;
                                pathNode.Stroke = shape.Stroke;
                                pathNode.StrokeThickness = shape.StrokeThickness;

                                // Data may be any Geometry subtype, and adding it to a new
                                // PathGeometry gives the node a PathGeometry whatever that subtype
                                // is.
                                var pathGeometry = new PathGeometry();
                                pathGeometry.AddGeometry(path.Data);
                                pathNode.PathGeometry = pathGeometry;

                                lNodes.Add(pathNode);
                            }
                        }
                    }
                }
            }
            else if (Clipboard.ContainsData("com.adobe.xd"))
            {
                using (var stream = Clipboard.GetData("com.adobe.xd") as Stream)
                {
                    var dataBytes = new byte[stream.Length];
                    stream.Read(dataBytes, 0, (int)stream.Length);
                    string json = Encoding.Unicode.GetString(dataBytes);

                    var root = JsonConvert.DeserializeObject(json);
                }
            }
            else if (Clipboard.ContainsData("PrintPraticNodes"))
            {
                // The stored string is parsed back as the ArrayList written by SetNodes. If the
                // parsed root is not an ArrayList, the cast yields null and nothing is added; the
                // foreach casts each item to DocumentNode.
                var nodesObjects = XamlReader.Parse(Clipboard.GetData("PrintPraticNodes") as string) as System.Collections.ArrayList;
                if (nodesObjects != null)
                {
                    foreach (DocumentNode nodeObj in nodesObjects)
                    {
                        lNodes.Add(nodeObj);
                    }
                }
            }
            return lNodes;
        }
    }
}
