using System.Windows;
using Microsoft.Win32;

namespace Telranix.SolneVo.Core;

/// <summary>
/// Open-file dialog owned by a window.
/// </summary>
public class FilePicker
{
    private readonly FileDialog _dialog;
    private readonly Window _owner;

    protected FilePicker(FileDialog dialog, Window owner)
    {
        _dialog = dialog;
        _owner = owner;
    }

    public static FilePicker GetOpenFilePicker(Window owner, string title, string filter, bool multiselect, string initialDirectory = null)
    {
        // A null initialDirectory is replaced with an empty string.
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            Multiselect = multiselect,
            InitialDirectory = initialDirectory ?? string.Empty
        };
        return new FilePicker(dialog, owner);
    }

    public string FileName => _dialog.FileName;

    /// <summary>
    /// Read FileName and FileNames only after ShowDialog returns true.
    /// </summary>
    public string[] FileNames => _dialog.FileNames;

    public bool ShowDialog()
    {
        // ShowDialog returns bool?, and only true counts as OK. Without an owner the dialog is
        // shown with no parent window.
        return _owner != null ? _dialog.ShowDialog(_owner) == true : _dialog.ShowDialog() == true;
    }
}
