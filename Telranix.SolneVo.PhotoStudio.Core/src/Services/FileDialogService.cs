/*
 * Thin wrapper over the WPF open and save file dialogs, an Explorer launcher and a message box,
 * storing the chosen path in FilePath for the caller to read after a dialog returns true.
 */
using Telranix.SolneVo.Imaging.Helpers;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Core.Services;
public class FileDialogService : IFileDialogService
{
    private string _filePath;
    public string FilePath
    {
        get => _filePath;
        set => _filePath = value;
    }
    public bool OpenFileDialog()
    {
        var m_OpenDialog = new OpenFileDialog
        {
            Filter = FilterHelperEx.GetCodecBasedImageFileFilter(false, out _, false)
        };
        // ShowDialog returns a nullable bool, and only an explicit true counts as a choice, so
        // cancelling leaves FilePath unchanged.
        if (m_OpenDialog.ShowDialog() == true)
        {
            FilePath = m_OpenDialog.FileName;
            return true;
        }
        return false;
    }

    public bool SaveFileDialog()
    {
        var m_SaveDialog = new SaveFileDialog();
        if (m_SaveDialog.ShowDialog() == true)
        {
            FilePath = m_SaveDialog.FileName;
            return true;
        }
        return false;
    }

    public void ShowFileInFolder(string filePath)
    {
        Process.Start(@"explorer.exe", @"/select, " + "\"" + filePath + "\"");
    }

    public void ShowMessage(string message)
    {
        MessageBox.Show(message);
    }
}
