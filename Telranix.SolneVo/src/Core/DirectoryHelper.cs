using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;

namespace Telranix.SolneVo.Core
{
    /// <summary>
    /// Folder helper class
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>
        /// Gets the application directory.
        /// </summary>
        /// <value>The application directory.</value>
        public static string AppDirectory
        {
            get
            {
                // Based on the entry assembly, so this is the folder of the launched executable,
                // not necessarily of this library.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Gets the assets directory.
        /// </summary>
        /// <value>The assets directory.</value>
        public static string AssetsDirectory
        {
            get
            {
                return Path.Combine(AppDirectory, "Assets");
            }
        }

        /// <summary>
        /// Gets the modules directory.
        /// </summary>
        /// <value>The modules directory.</value>
        public static string ModulesDirectory
        {
            get
            {
                return Path.Combine(AppDirectory, "Modules");
            }
        }

        /// <summary>
        /// Gets the common assets directory.
        /// </summary>
        /// <value>The common assets directory.</value>
        public static string CommonAssetsDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Telranix\SolneVo Assets");
            }
        }

        /// <summary>
        /// Gets the application parent directory.
        /// </summary>
        /// <value>The application parent directory.</value>
        public static string AppParentDirectory
        {
            get
            {
                return Directory.GetParent(AppDirectory).FullName;
            }
        }

        /// <summary>
        /// URI of the temp directory. This path is read-only.
        /// </summary>
        public static string TempPath
        {
            get
            {
                // This is read on every access, so it follows any change
                // CheckForValidTempDirectory makes to TMP and TEMP.
                return Path.GetTempPath();
            }
        }

        /// <summary>
        /// URI of the cache directory. This path is read-only.
        /// </summary>
        public static string AppCacheDirectory
        {
            get
            {
                return GetUserDirectory("AppCache");
            }
        }

        /// <summary>
        /// URI of the crash reports directory. This path is read-only.
        /// </summary>
        public static string CrashReportsDirectory
        {
            get
            {
                return GetUserDirectory("Crash Reports");
            }
        }

        /// <summary>
        /// URI of the color profiles directory. This path is read-only
        /// </summary>
        public static string ColorProfilesDirectory
        {
            get
            {
                return GetUserDirectory("Color Profiles");
            }
        }

        /// <summary>
        /// Shared folder
        /// </summary>
        public static string SharedDirectory
        {
            get
            {
                return GetUserDirectory("Shared");
            }
        }

        /// <summary>
        /// Marketplace folder
        /// </summary>
        public static string MarketplaceDirectory
        {
            get
            {
                return GetUserDirectory("Marketplace");
            }
        }

        /// <summary>
        /// URI of the config directory. This path is read-only.
        /// </summary>
        public static string ConfigDirectory
        {
            get
            {
                // This is the folder of the per-user user.config file. Only its path is read here,
                // and the file itself need not exist.
                return Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
            }
        }

        /// <summary>
        /// get full path of Telranix/SolneVo_x.x/ folder
        /// </summary>
        /// <returns>path or null if fails to create folders</returns>
        public static string ConfigRoot
        {
            get
            {
                // One level above ConfigDirectory. ValidatePath creates it if missing and returns
                // null if it cannot be written.
                return ValidatePath(Directory.GetParent(ConfigDirectory).FullName);
            }
        }

        /// <summary>
        /// get full path of Telranix\SolneVo folder
        /// </summary>
        /// <returns>path or null if fails to create folders</returns>    
        public static string SolneVoRoot
        {
            get
            {
                // Two levels above ConfigDirectory, with the same create-and-probe rule.
                return ValidatePath(Directory.GetParent(ConfigRoot).FullName);
            }
        }

        /// <summary>
        /// Gets the full path of the directory whose last names are combined in arguments list.<br></br>
        /// If no exist, the folder is created for read only informations (like config for example).
        /// </summary>
        /// <param name="names">list of subfolder string relatives path.</param>
        /// <returns>path or null if it fails to create folders</returns>
        public static string GetUserDirectory(params string[] names)
        {
            // Each call creates the folder if needed and writes and deletes a probe file, so every
            // property built on this touches the disk. Example: GetUserDirectory("Crash Reports")
            // gives "<ConfigRoot>\Crash Reports".
            List<string> _names = names.ToList();
            _names.Insert(0, ConfigRoot);
            return ValidatePath(Path.Combine(_names.ToArray()));
        }

        /// <summary>
        /// Gets the full path of the marketplace folder whose last names are combined in arguments list.<br></br>
        /// If no exist, the folder is created for read only informations (like config for example).
        /// </summary>
        /// <param name="names">list of subfolder string relatives path.</param>
        /// <returns>path or null if it fails to create folders</returns>
        public static string GetMarketplaceFolder(params string[] names)
        {   
            List<string> _names = names.ToList();
            // This is rooted at SolneVoRoot, one level above ConfigRoot, so it is not the
            // MarketplaceDirectory under ConfigRoot. Example: GetMarketplaceFolder("a") gives
            // "<SolneVoRoot>\Marketplace\PhotoStudio\a".
            _names.Insert(0, SolneVoRoot);
            _names.Insert(1, "Marketplace");
            _names.Insert(2, "PhotoStudio");            

            return ValidatePath(Path.Combine(_names.ToArray()));
        }

        /// <summary>
        /// Check if the "temp" directory is writable<br></br>
        /// If not, TMP and TEMP environnement variables are redefine with a custom temp path in Application Data folder
        /// </summary>
        /// <returns>True or false</returns>
        public static bool CheckForValidTempDirectory()
        {
            var ret = false;
            try
            {
                // TMP and TEMP are set before the check because TempPath reads them through
                // Path.GetTempPath. So the ValidatePath call below creates and probes the SolneVo
                // subfolder, e.g. "<temp>\SolneVo", not the original temp folder.
                var newUserTmpCustom  = Path.Combine(Path.GetTempPath(), "SolneVo");
                Environment.SetEnvironmentVariable("TMP", newUserTmpCustom);
                Environment.SetEnvironmentVariable("TEMP", newUserTmpCustom);

                if (ValidatePath(TempPath) == null)
                {
                    // The fallback is "<ConfigRoot>\Temp". If that also fails, TMP and TEMP keep
                    // pointing at the subfolder set above and false is returned.
                    string pathTmp = GetUserDirectory("Temp");
                    if (pathTmp != null)
                    {
                        Environment.SetEnvironmentVariable("TMP", pathTmp);
                        Environment.SetEnvironmentVariable("TEMP", pathTmp);
                        ret = true;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            catch
            {
            }
            // Any exception ends as false, and TMP and TEMP may already have been changed by then.
            return ret;
        }


        /// <summary>
        /// check if a given folder is valid (has a create/write rights) then return path,  else return null
        /// </summary>
        /// <param name="path"></param>
        /// <returns>path or null</returns>
        public static string ValidatePath(string path)
        {
            try
            {
                // CreateDirectory does nothing when the folder exists, so this line both creates
                // missing folders and lets existing ones through.
                Directory.CreateDirectory(path);
                // just check if it is possible to create a temporary file in the folder.
                var tempFile = Path.Combine(path, Path.GetRandomFileName());
                // A random file name avoids overwriting an existing file. The probe is deleted
                // straight after, so a successful call leaves only the folder behind.
                File.WriteAllText(tempFile, string.Empty);
                File.Delete(tempFile);
            }
            catch
            {
                // Any failure, whether a null or invalid path, a failed create or a denied write,
                // gives null instead of an exception.
                path = null;
            }

            return path;
        }

        /// <summary>
        /// check if  folder exists and has "read" right on it
        /// </summary>
        /// <param name="folder">string</param>
        /// <returns>true or false</returns>
        public static bool IsReadable(string folder)
        {
            bool r = false;
            // A missing folder counts as not readable, and its access rules are never read.
            if (Directory.Exists(folder))
                r = IsReadable(new DirectoryInfo(folder));

            return r;
        }

        /// <summary>
        /// check if folder has write access on it
        /// </summary>
        /// <param name="folder">string</param>
        /// <returns>true or false</returns>
        public static bool IsWriteable(string folder)
        {
            bool r = false;
            // A missing folder counts as not writable.
            if (Directory.Exists(folder))
                r = IsWriteable(new DirectoryInfo(folder));

            return r;
        }

        /// <summary>
        /// check if  folder has read access on it
        /// </summary>
        /// <param name="me">DirectoryInfo</param>
        /// <returns>true or false</returns>
        public static bool IsReadable(DirectoryInfo me)
        {
            System.Security.AccessControl.AuthorizationRuleCollection rules;
            System.Security.Principal.WindowsIdentity identity;
            try
            {
                // Both explicit and inherited rules are read, as SIDs, so they compare directly
                // with the current user and its groups. Any failure here counts as not readable.
                rules = me.GetAccessControl().GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            }
            catch
            { return false; }

            bool isAllow = false;

            string currentUserSid = identity.User.Value;

            foreach (System.Security.AccessControl.FileSystemAccessRule rule in rules)
            {
                // Only rules for the current user or one of its groups are considered.
                if (rule.IdentityReference.ToString() == currentUserSid || identity.Groups.Contains(rule.IdentityReference))
                {
                    // HasFlag with a composite right such as Read or ReadAndExecute is true only
                    // when every bit of that right is in the rule.
                    if (rule.FileSystemRights.HasFlag(FileSystemRights.Read) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ListDirectory) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadExtendedAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadPermissions))
                    {
                        // A deny on any read right returns at once, so a deny beats an allow
                        // whatever the rule order.
                        if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Deny)
                            return false;
                    }
                    if (rule.FileSystemRights.HasFlag(FileSystemRights.Read) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ListDirectory) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadExtendedAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.ReadPermissions))
                    {
                        if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Allow)
                            isAllow = true;
                    }
                }
            }
            // True only when at least one matching allow rule was found and no matching deny rule
            // was.
            return isAllow;
        }

        /// <summary>
        /// check if folder has write access on it
        /// </summary>
        /// <param name="me">DirectoryInfo</param>
        /// <returns>true or false</returns>
        public static bool IsWriteable(DirectoryInfo me)
        {
            System.Security.AccessControl.AuthorizationRuleCollection rules;
            System.Security.Principal.WindowsIdentity identity;
            try
            {
                rules = me.GetAccessControl().GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            }
            catch
            { return false; }

            bool isAllow = false;

            string currentUserSid = identity.User.Value;

            foreach (System.Security.AccessControl.FileSystemAccessRule rule in rules)
            {
                if (rule.IdentityReference.ToString() == currentUserSid || identity.Groups.Contains(rule.IdentityReference))
                {
                    if (rule.FileSystemRights.HasFlag(FileSystemRights.Write) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.WriteAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.CreateFiles) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.WriteExtendedAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.AppendData) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.CreateFiles))
                    {
                        // Same deny-first rule as IsReadable, applied to the write-related rights.
                        if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Deny)
                            return false;
                    }
                    if (rule.FileSystemRights.HasFlag(FileSystemRights.Write) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.WriteAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.CreateFiles) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.WriteExtendedAttributes) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.AppendData) ||
                        rule.FileSystemRights.HasFlag(FileSystemRights.CreateFiles))
                    {
                        if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Allow)
                            isAllow = true;
                    }
                }
            }
            // Write rights alone are not enough. The folder must also pass IsReadable, which reads
            // the access rules a second time.
            return IsReadable(me) && isAllow;
        }

        /// <summary>
        /// Gets the temp file manager.
        /// </summary>
        public static TempFileManager TempFileManager { get; } = new TempFileManager();
    }
}
