using System;
using System.Reflection;
using App.Metadata;

namespace Telranix.SolneVo.Controls.Icon
{
    [Obsolete("Please, use don't use this!")]
    public static class SvgIconTypeExtensions
    {
        /// <summary>
        /// Returns null when the value has no matching named field or when that field has no
        /// SvgFile attribute.
        /// </summary>
        public static Uri GetSource(this SvgIconType iconType)
        {
            Type type = iconType.GetType();
            Assembly assembly = type.Assembly;
            FieldInfo field = type.GetField(iconType.ToString());
            string packPath = (field != null) ? field.GetCustomAttribute<SvgFileAttribute>()?.PackPath : null;
            if (packPath == null)
            {
                return null;
            }
            // The attribute's path is resolved under Resources/SvgIcons in the assembly that
            // defines the enum.
            return new Uri(string.Format("pack://application:,,,/{0};component/Resources/SvgIcons/{1}", assembly.GetName().Name, packPath));
        }
    }
}

namespace App.Metadata
{
    /// <summary>
    /// A SvgIcon attribute
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Field)]
    [Obsolete("Please, use don't use this!")]
    internal sealed class SvgFileAttribute : Attribute
    {
        /// <summary>
        /// The file name
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// The file name is stored exactly as given and is later placed at the end of the pack URI.
        /// </summary>
        public SvgFileAttribute(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string PackPath
        {
            get
            {
                return fileName;
            }
        }
    }
}
