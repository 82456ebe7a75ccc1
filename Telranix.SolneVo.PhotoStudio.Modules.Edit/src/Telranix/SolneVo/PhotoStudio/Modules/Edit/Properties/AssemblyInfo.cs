using System.Windows;

// The default templates of MultiScaleImage and MultiScaleImageSubImage (DefaultStyleKey) are in
// Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
