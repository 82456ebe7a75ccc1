using System.Windows;

// The styles of the module's own controls (SceneTreeView, SceneTreeViewItem, TextControl) are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
