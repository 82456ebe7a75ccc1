// Stands in for the XAML namespaces of SharpVectors.Wpf: xmlns:svgc="http://sharpvectors.codeplex.com/svgc/"
// and xmlns:svg="http://sharpvectors.codeplex.com/runtime/".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]
[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/runtime/", "SharpVectors.Runtime")]
[assembly: XmlnsPrefix("http://sharpvectors.codeplex.com/svgc/", "svgc")]
