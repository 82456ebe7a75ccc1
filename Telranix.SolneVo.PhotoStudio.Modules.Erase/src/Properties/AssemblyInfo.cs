using System.Windows;

// The default template of ObjectHighlighterControl (DefaultStyleKey) is in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
