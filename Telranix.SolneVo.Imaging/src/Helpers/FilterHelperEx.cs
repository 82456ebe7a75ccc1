/*
 * Builds static lookup tables, once per process, that map a file-type description to a set of
 * "*.ext" patterns, and uses them to answer extension queries and build open and save dialog
 * filters. The static constructor first seeds JPG and TIF, then adds every extension reported by
 * the installed WIC bitmap decoders, then adds a fixed RAW list and PSD/PSB. Each extension is
 * grouped under the description that GetFileType reads from HKEY_CLASSES_ROOT, or under a name
 * built from the extension itself. The filter builders widen each requested extension to every
 * extension that shares its type before handing the dictionary to FilterHelper. GetOpenWithList
 * reads the registry on its own, mapping application descriptions to the commands registered for
 * an extension.
 */
using Telranix.SolneVo.Imaging.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using WIC;

namespace Telranix.SolneVo.Imaging.Helpers
{
  public static class FilterHelperEx
  {
    /// <summary>
    /// Holds the codec-reported extensions plus JPG and TIF, keyed by type description. The filter
    /// builders expand requested extensions from this table, and it is the codec filter used when
    /// RAW and PSD are excluded.
    /// </summary>
    private static Dictionary<string, HashSet<string>> extensionsPerType = new Dictionary<string, HashSet<string>>();
    /// <summary>
    /// Holds only the fixed RAW list from AddRawExtensionsRecords; IsRawFileType searches this
    /// table alone.
    /// </summary>
    private static Dictionary<string, HashSet<string>> asRawExtensionsPerType = new Dictionary<string, HashSet<string>>();
    /// <summary>
    /// Superset used by IsKnownFileType and by the codec filter when includeRAWandPSD is set. It
    /// holds everything in extensionsPerType, part of the RAW list, and .psd/.psb.
    /// </summary>
    private static Dictionary<string, HashSet<string>> withPSDExtensionsPerType = new Dictionary<string, HashSet<string>>();
    /// <summary>
    /// Compared with the lowercased extension including its dot, so entries must be lowercase and
    /// start with a dot.
    /// </summary>
    private static string[] obviouslyNotRaw = new string[] { ".jpg",".jpe",".jpeg",".jfif",".png",".tif",".tiff",".bmp",".wmp" };
    private static string[] obviouslyIsPSD = new string[] { ".psd", ".psb" };
    /// <summary>
    /// Gets one entry per extension whose registry lookup in GetFileType raised a
    /// SecurityException. Only the first failure for an extension is kept, wrapped with the
    /// extension in its message.
    /// </summary>
    public static Dictionary<string, SecurityException> FileExtensionsThrowingSecurityException = new Dictionary<string, SecurityException>();
    public static bool IsRawFileType(string ext)
    {
      ext = ext.ToLowerInvariant();
      // Entries are stored as "*.ext", so the extension is compared whole with "*" prepended.
      // For example, ".nef" matches "*.nef".
      return asRawExtensionsPerType.SelectMany(t => t.Value).Any(v => v == "*" + ext);
    }

    public static bool IsKnownFileType(string ext)
    {
      ext = ext.ToLowerInvariant();
      // Scans every type group. The extension must carry its leading dot, so ".psd" matches
      // "*.psd" but "psd" matches nothing.
      return withPSDExtensionsPerType.SelectMany(t => t.Value).Any(v => v == "*" + ext);
    }

    public static bool IsObviouslyNotRaw(string ext)
    {
      // Decided from the two fixed arrays only, not from the registry tables, so PSD and PSB count
      // as not RAW here.
      ext = ext.ToLowerInvariant();
      return obviouslyNotRaw.Contains(ext) || obviouslyIsPSD.Contains(ext);
    }
    public static bool IsPSD(string ext)
    {
      return obviouslyIsPSD.Contains(ext.ToLowerInvariant());
    }
    private static void AddExtensionsRecord(Dictionary<string, HashSet<string>> dict, string t)
    {
      // The type key is computed from the dotted extension before "*" is prepended, so GetFileType
      // sees ".nef" while the stored entry becomes "*.nef". Because the value is a HashSet, adding
      // the same extension twice leaves a single entry.
      var fileType = t.ToLowerInvariant();
      var type = GetFileType(fileType);
      fileType = "*" + fileType;
      HashSet<string> set;
      if (!dict.TryGetValue(type, out set))
      {
        set = new HashSet<string>();
        dict.Add(type, set);
      }
      set.Add(fileType);
    }

    private static void AddRawExtensionsRecords()
    {
      AddExtensionsRecord(asRawExtensionsPerType, ".bay");
      AddExtensionsRecord(asRawExtensionsPerType, ".bmq");
      AddExtensionsRecord(asRawExtensionsPerType, ".cr3");
      AddExtensionsRecord(asRawExtensionsPerType, ".cr2");
      AddExtensionsRecord(asRawExtensionsPerType, ".crw");
      AddExtensionsRecord(asRawExtensionsPerType, ".cs1");
      AddExtensionsRecord(asRawExtensionsPerType, ".dc2");
      AddExtensionsRecord(asRawExtensionsPerType, ".dcr");
      AddExtensionsRecord(asRawExtensionsPerType, ".dng");
      AddExtensionsRecord(asRawExtensionsPerType, ".erf");
      AddExtensionsRecord(asRawExtensionsPerType, ".fff");
      AddExtensionsRecord(asRawExtensionsPerType, ".hdr");
      AddExtensionsRecord(asRawExtensionsPerType, ".k25");
      AddExtensionsRecord(asRawExtensionsPerType, ".kdc");
      AddExtensionsRecord(asRawExtensionsPerType, ".mdc");
      AddExtensionsRecord(asRawExtensionsPerType, ".mos");
      AddExtensionsRecord(asRawExtensionsPerType, ".mrw");
      AddExtensionsRecord(asRawExtensionsPerType, ".nef");
      AddExtensionsRecord(asRawExtensionsPerType, ".nrw");
      AddExtensionsRecord(asRawExtensionsPerType, ".orf");
      AddExtensionsRecord(asRawExtensionsPerType, ".pef");
      AddExtensionsRecord(asRawExtensionsPerType, ".ptx");
      AddExtensionsRecord(asRawExtensionsPerType, ".pxn");
      AddExtensionsRecord(asRawExtensionsPerType, ".raf");
      AddExtensionsRecord(asRawExtensionsPerType, ".raw");
      AddExtensionsRecord(asRawExtensionsPerType, ".rdc");
      AddExtensionsRecord(asRawExtensionsPerType, ".sr2");
      AddExtensionsRecord(asRawExtensionsPerType, ".srf");
      AddExtensionsRecord(asRawExtensionsPerType, ".x3f");
      AddExtensionsRecord(asRawExtensionsPerType, ".arw");
      AddExtensionsRecord(asRawExtensionsPerType, ".3fr");
      AddExtensionsRecord(asRawExtensionsPerType, ".cine");
      AddExtensionsRecord(asRawExtensionsPerType, ".ia");
      AddExtensionsRecord(asRawExtensionsPerType, ".kc2");
      AddExtensionsRecord(asRawExtensionsPerType, ".mef");
      AddExtensionsRecord(asRawExtensionsPerType, ".qtk");
      AddExtensionsRecord(asRawExtensionsPerType, ".rw2");
      AddExtensionsRecord(asRawExtensionsPerType, ".sti");
      AddExtensionsRecord(asRawExtensionsPerType, ".rwl");
      AddExtensionsRecord(asRawExtensionsPerType, ".srw");
      AddExtensionsRecord(asRawExtensionsPerType, ".drf");
      AddExtensionsRecord(asRawExtensionsPerType, ".dsc");
      AddExtensionsRecord(asRawExtensionsPerType, ".cap");
      AddExtensionsRecord(asRawExtensionsPerType, ".iiq");
      AddExtensionsRecord(asRawExtensionsPerType, ".rwz");


      // Only this shorter list also goes into withPSDExtensionsPerType. An extension only in the
      // list above, such as .bay, is reported by IsRawFileType but by IsKnownFileType only if a
      // codec also registered it.
      AddExtensionsRecord(withPSDExtensionsPerType, ".3fr");
      AddExtensionsRecord(withPSDExtensionsPerType, ".arw");
      AddExtensionsRecord(withPSDExtensionsPerType, ".crw");
      AddExtensionsRecord(withPSDExtensionsPerType, ".cr2");
      AddExtensionsRecord(withPSDExtensionsPerType, ".cr3");
      AddExtensionsRecord(withPSDExtensionsPerType, ".dng");
      AddExtensionsRecord(withPSDExtensionsPerType, ".kdc");
      AddExtensionsRecord(withPSDExtensionsPerType, ".mrw");
      AddExtensionsRecord(withPSDExtensionsPerType, ".nef");
      AddExtensionsRecord(withPSDExtensionsPerType, ".nrw");
      AddExtensionsRecord(withPSDExtensionsPerType, ".orf");
      AddExtensionsRecord(withPSDExtensionsPerType, ".ptx");
      AddExtensionsRecord(withPSDExtensionsPerType, ".pef");
      AddExtensionsRecord(withPSDExtensionsPerType, ".raf");
      AddExtensionsRecord(withPSDExtensionsPerType, ".x3f");
      AddExtensionsRecord(withPSDExtensionsPerType, ".rw2");
      AddExtensionsRecord(withPSDExtensionsPerType, ".erf");
      AddExtensionsRecord(withPSDExtensionsPerType, ".raw");
      AddExtensionsRecord(withPSDExtensionsPerType, ".mef");
    }
    private static void AddPSDExtensionRecords()
    {
      AddExtensionsRecord(withPSDExtensionsPerType, ".psd");
      AddExtensionsRecord(withPSDExtensionsPerType, ".psb");
    }

    /// <summary>
    /// Runs once, before any member is first used. JPG and TIF are added before decoder enumeration
    /// so they are present even if it fails, and the RAW and PSD lists come after the try block so
    /// such a failure does not skip them.
    /// </summary>
    static FilterHelperEx()
    {
      AddExtensionsRecord(extensionsPerType, ".jpg");
      AddExtensionsRecord(withPSDExtensionsPerType, ".jpg");
      AddExtensionsRecord(extensionsPerType, ".tif");
      AddExtensionsRecord(withPSDExtensionsPerType, ".tif");

      try
      {
        foreach (var info in WicHelper.GetBitmapDecoderInfos().ToArray())
        {
          int bufferSize;
          // Two-call pattern: the first call with a null buffer only reports the length needed,
          // and the second call fills a buffer of that size.
          info.GetFileExtensions(0, null, out bufferSize);
          char[] buffer = new char[bufferSize];
          info.GetFileExtensions(bufferSize, buffer, out _);
          // The buffer holds a comma-separated list; trailing NUL characters are trimmed so the
          // last extension is not polluted. Empty pieces, such as one after a trailing comma, are
          // dropped by the split.
          string exts = new string(buffer).TrimEnd('\0');
          var fileTypes = exts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
          for (int i = 0; i < fileTypes.Length; i++)
          {
            string fileType = fileTypes[i];
            AddExtensionsRecord(extensionsPerType, fileType);
            AddExtensionsRecord(withPSDExtensionsPerType, fileType);
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure during enumeration is shown to the user, and the tables keep whatever was
        // added before the failure.
        MessageBox.Show(ex.Message);
      }

      AddRawExtensionsRecords();
      AddPSDExtensionRecords();
    }

    /// <summary>
    /// Returns a map from each application's file description to the full command string registered
    /// for it. Errors while reading the extension key are swallowed, which gives an empty or
    /// partial list, and a failure on one application skips only that entry.
    /// </summary>
    public static Dictionary<string, string> GetOpenWithList(string fileExtension)
    {
      Dictionary<string, string> ownerNodes = new Dictionary<string, string>();
      List<string> classesNodes = new List<string>();
      List<string> openWithProgIdsNodes = new List<string>();

      try
      {
        using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(fileExtension))
        {
          if (rk != null)
          {
            var lstSubKeys = rk.GetSubKeyNames();

            // OpenWithList contributes subkey names, which are looked up under Applications\\.
            // OpenWithProgids contributes value names, which are looked up directly as ProgIDs.
            if (lstSubKeys.Contains("OpenWithList"))
            {
              using (var rk1 = rk.OpenSubKey("OpenWithList"))
              {
                if (rk1 != null)
                {
                  classesNodes.AddRange(rk1.GetSubKeyNames());
                }
              }
            }
            if (lstSubKeys.Contains("OpenWithProgids"))
            {
              using (var rk1 = rk.OpenSubKey("OpenWithProgids"))
              {
                if (rk1 != null)
                {
                  openWithProgIdsNodes.AddRange(rk1.GetValueNames());
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {

      }


      for (int i = 0; i < classesNodes.Count; i++)
      {
        using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey("Applications\\" + classesNodes[i] + "\\shell\\open\\command"))
        {
          if (rk != null)
          {
            var cmd = rk.GetValue(null, null) as string;
            if (!string.IsNullOrEmpty(cmd))
            {
              try
              {
                // The rundll32 prefix is removed so the path examined is the program that follows
                // it, while the value stored in the result is still the whole command.
                string curCommand = cmd.Replace(@"C:\Windows\System32\rundll32.exe ", "");
                string appPath = "";

                // A quoted command yields the text between its quotes: "\"C:\\App\\a.exe\" \"%1\""
                // gives C:\App\a.exe. An unquoted command is cut just after its first ".exe",
                // matched without regard to case.
                if (curCommand.StartsWith("\""))
                {
                  int endQuotePos = curCommand.IndexOf('"', 1);
                  if (endQuotePos != -1)
                  {
                    appPath = curCommand.Substring(0, endQuotePos).Trim(new char[] { '"', ' ' });
                  }

                }
                else
                {
                  var pos = curCommand.ToLowerInvariant().IndexOf(".exe");
                  if (pos != -1)
                  {
                    appPath = curCommand.Substring(0, pos + 4);
                  }
                }

                if (!string.IsNullOrEmpty(appPath) && System.IO.File.Exists(appPath))
                {
                  FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(appPath);
                  if (versionInfo != null)
                  {
                    int appNameIterator = 2;
                    var appName = versionInfo.FileDescription;
                    // Repeated descriptions get a numbered suffix: the second becomes "Name (2)",
                    // the third "Name (3)".
                    while (ownerNodes.ContainsKey(appName))
                    {
                      appName = $"{versionInfo.FileDescription} ({appNameIterator++})";
                    }

                    ownerNodes.Add(appName, cmd);
                  }

                }
              }
              catch (Exception)
              {
                // Skips to the next application; the enclosing using still disposes the registry
                // key.
                continue;
              }

            }
          }
        }
      }

      for (int i = 0; i < openWithProgIdsNodes.Count; i++)
      {
        using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(openWithProgIdsNodes[i] + "\\shell\\open\\command"))
        {
          if (rk != null)
          {
            var cmd = rk.GetValue(null, null) as string;
            if (!string.IsNullOrEmpty(cmd))
            {
              try
              {
                string curCommand = cmd.Replace(@"C:\Windows\System32\rundll32.exe ", "");
                // Here the path always runs up to the first quote after index 0. If none is found,
                // IndexOf returns -1, Substring throws, and the catch skips the entry.
                int endQuotePos = curCommand.IndexOf('"', 1);
                string appPath = curCommand.Substring(0, endQuotePos).Trim(new char[] { '"', ' ' });
                if (!string.IsNullOrEmpty(appPath) && System.IO.File.Exists(appPath))
                {
                  FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(appPath);
                  if (versionInfo != null)
                  {
                    int appNameIterator = 2;
                    var appName = versionInfo.FileDescription;
                    while (ownerNodes.ContainsKey(appName))
                    {
                      // This loop's suffix has no parentheses, giving "Name 2", "Name 3".
                      appName = $"{versionInfo.FileDescription} {appNameIterator++}";
                    }

                    ownerNodes.Add(appName, cmd);

                  }

                }
              }
              catch (Exception)
              {
                continue;
              }

            }
          }
        }
      }

      return ownerNodes;
    }

    /// <summary>
    /// Groups each requested extension under its type. If the codec table knows that type, the
    /// whole group is offered, so asking for ".jpg" can bring in every extension registered for the
    /// same description.
    /// </summary>
    public static string GetSaveImageFileFilter(string[] extensions)
    {
      HashSet<string> allExts = new HashSet<string>();
      Dictionary<string, HashSet<string>> exts = new Dictionary<string, HashSet<string>>();

      foreach (var t in extensions)
      {
        var fileType = t.ToLowerInvariant();
        var type = GetFileType(fileType);
        fileType = "*" + fileType;
        allExts.Add(fileType);
        HashSet<string> set;
        if (!exts.TryGetValue(type, out set))
        {
          set = new HashSet<string>();
          exts.Add(type, set);
        }

        // A type missing from extensionsPerType, such as a RAW-only one, falls back to just the
        // requested extension.
        if (!extensionsPerType.ContainsKey(type))
        {
          set.Add(fileType);
        }
        else
        {
          var extionsions = extensionsPerType[type];
          foreach (var ext in extionsions)
          {
            set.Add(ext);
          }
        }

      }


      return FilterHelper.GenerateSaveFileFilter(exts);

    }

    /// <summary>
    /// Builds the same grouping as the overload above, but FilterHelper also hands back a Regex
    /// through fileExtensionRegex.
    /// </summary>
    public static string GetSaveImageFileFilter(string[] extensions, out Regex fileExtensionRegex)
    {
      HashSet<string> allExts = new HashSet<string>();
      Dictionary<string, HashSet<string>> exts = new Dictionary<string, HashSet<string>>();

      foreach (var t in extensions)
      {
        var fileType = t.ToLowerInvariant();
        var type = GetFileType(fileType);
        fileType = "*" + fileType;
        allExts.Add(fileType);
        HashSet<string> set;
        if (!exts.TryGetValue(type, out set))
        {
          set = new HashSet<string>();
          exts.Add(type, set);
        }

        if (!extensionsPerType.ContainsKey(type))
        {
          set.Add(fileType);
        }
        else
        {
          var extionsions = extensionsPerType[type];
          foreach (var ext in extionsions)
          {
            set.Add(ext);
          }
        }

      }


      return FilterHelper.GenerateSaveFileFilter(exts, out fileExtensionRegex);

    }

    /// <summary>
    /// Builds the same grouping as the save filters, then passes the StringTable.AllFormats label
    /// and the allFiles flag to FilterHelper.GenerateFileFilter.
    /// </summary>
    public static string GetOpenImageFileFilter(string[] extensions, bool allFiles, out Regex fileExtensionRegex)
    {
      HashSet<string> allExts = new HashSet<string>();
      Dictionary<string, HashSet<string>> exts = new Dictionary<string, HashSet<string>>();

      foreach (var t in extensions)
      {
        var fileType = t.ToLowerInvariant();
        var type = GetFileType(fileType);
        fileType = "*" + fileType;
        allExts.Add(fileType);
        HashSet<string> set;
        if (!exts.TryGetValue(type, out set))
        {
          set = new HashSet<string>();
          exts.Add(type, set);
        }

        if (!extensionsPerType.ContainsKey(type))
        {
          set.Add(fileType);
        }
        else
        {
          var extionsions = extensionsPerType[type];
          foreach (var ext in extionsions)
          {
            set.Add(ext);
          }
        }

      }


      return FilterHelper.GenerateFileFilter(exts, StringTable.AllFormats, allFiles, out fileExtensionRegex);

    }

    /// <summary>
    /// Uses the prebuilt static tables instead of a caller's list; includeRAWandPSD picks the table
    /// that also holds the RAW and PSD entries.
    /// </summary>
    public static string GetCodecBasedImageFileFilter(bool allFiles, out Regex fileExtensionRegex, bool includeRAWandPSD)
    {
      if (includeRAWandPSD)
      {
        return FilterHelper.GenerateFileFilter(withPSDExtensionsPerType, StringTable.AllFormats, allFiles, out fileExtensionRegex);
      }

      return FilterHelper.GenerateFileFilter(extensionsPerType, StringTable.AllFormats, allFiles, out fileExtensionRegex);
    }

    /// <summary>
    /// Two-step HKEY_CLASSES_ROOT lookup: the extension key's default value names a ProgID, and
    /// that ProgID key's default value is the description returned. A "Windows Media Photo"
    /// description is returned as "JPEG XR Image".
    /// </summary>
    public static string GetFileType(string fileExtension)
    {
      string type = null;

      try
      {
        using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(fileExtension))
        {
          if (rk != null)
          {
            type = rk.GetValue(null, null) as string;
          }
        }

        if (!string.IsNullOrEmpty(type))
        {
          using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(type))
          {
            if (rk != null)
            {
              var result = rk.GetValue(null, null) as string;
              if (!string.IsNullOrEmpty(result))
              {
                if (result == "Windows Media Photo")
                {
                  return "JPEG XR Image";
                }
                else
                {
                  return result;
                }
              }
            }
          }
        }
      }
      catch(SecurityException se)
      {
        // A SecurityException is recorded rather than thrown, and the method falls through to the
        // fixed names below; other exceptions are not caught here.
        if (!FileExtensionsThrowingSecurityException.ContainsKey(fileExtension))
        {
          FileExtensionsThrowingSecurityException.Add(fileExtension, new SecurityException("FileHelperEx.GetFileType(fileExtension: " + fileExtension + ") failed", se));
        }
      }

      // Reached when a key or default value is missing or empty. A few extensions get fixed names,
      // and any other becomes its upper-cased text plus " Image", so ".nef" gives "NEF Image". The
      // match is case-sensitive, so callers pass lowercase.
      switch (fileExtension)
      {
        case ".exif":
          return "JPEG Image";
        case ".icon":
          return "Icon";
        case ".tif":
        case ".tiff":
          return "TIFF Image";
      }
      return fileExtension.TrimStart(new char[] { '.' }).ToUpperInvariant() + " Image";
    }


  }
}
