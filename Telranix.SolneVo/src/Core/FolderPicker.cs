using System.Windows;
using Microsoft.Win32;

namespace Telranix.SolneVo.Core;

/// <summary>
/// Folder selection dialog; SelectedPath is the starting folder and, after OK, the chosen one.
/// </summary>
public class FolderPicker
{
    public string Title { get; set; }

    public Window Owner { get; set; }

    public string SelectedPath { get; set; }

    public bool ShowDialog()
    {
        var dialog = new OpenFolderDialog
        {
            Title = Title ?? string.Empty,
            InitialDirectory = SelectedPath ?? string.Empty
        };
        bool ok = (Owner != null ? dialog.ShowDialog(Owner) : dialog.ShowDialog()) == true;
        if (ok)
            SelectedPath = dialog.FolderName;
        return ok;
    }
}
