/*
 * Holds metadata about an opened image: a license flag value, a list of module names, and an
 * ordered list of analytics edits, each naming a module and an action with an optional label and
 * number.
 */
using System;
using System.Collections.Generic;
using Telranix.SolneVo.PhotoStudio.Core.Services;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    /// <summary>
    /// Provides a container for metadata information about images opened in the application. For example, creation date, which features were used, etc.
    /// </summary>
    public class CompatibleBitmapMetadata
    {
        public LicenseFlags License { get; set; }

        public List<string> Modules
        {
            get;
        }

        public AnalyticsEditCollection Edits
        {
            get;
        }

        /// <summary>
        /// Both collections are created here and have no setter, so callers add to them rather than
        /// replace them.
        /// </summary>
        public CompatibleBitmapMetadata()
        {
            Modules = new List<string>();
            Edits = new AnalyticsEditCollection();
        }
    }

    public class AnalyticsEdit
    {
        public AnalyticsEdit(string moduleName, string action, string? label = null, int? value = null)
        {
            ModuleName = moduleName;
            Action = action;
            Label = label;
            Value = value;
        }

        public string ModuleName { get; set; }
        public string Action { get; set; }
        public string? Label { get; set; }
        public int? Value { get; set; }
    }

    public class AnalyticsEditCollection : List<AnalyticsEdit>
    {
        /// <summary>
        /// Builds the edit from its parts and appends it, so callers can log an edit in one call;
        /// since this is a list, repeated identical edits are all kept.
        /// </summary>
        public void Add(string moduleName, string action, string? label = null, int? value = null)
        {
            Add(new AnalyticsEdit(moduleName, action, label, value));
        }
    }
}
