/*
 * Contract for file access: reading streams and images, writing text, deleting files, and copying
 * files into or listing files of a named app directory.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IFileService
{
    Stream Read(string filePath);
    void WriteText(string filePath, string text);
    string CopyToAppDirectory(string filePath, string directoryName);
    string[] GetAppDirectoryFiles(string directoryName);
    void Delete(string filePath);
    BitmapSource ReadImage(string fileName);
}
