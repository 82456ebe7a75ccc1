using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Placed once on a property, it describes the editor generated for that property in the
    /// dynamic property bar.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DynamicPropertyBarEditorAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Type of generated editor
        /// </summary>
        public DynamicPropertyBarEditorType EditorType { get; set; }

        /// <summary>
        /// Priority of property in dynamic property bar editor, 
        /// declared properties are sorted using this priority
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Minimum value for numeric editors
        /// </summary>
        public object? MinValue { get; set; }

        /// <summary>
        /// Maximum value for numeric editors
        /// </summary>
        public object? MaxValue { get; set; }

        /// <summary>
        /// Default value
        /// </summary>
        public object? DefaultValue { get; set; }

        /// <summary>
        /// Header text
        /// </summary>
        public String? Header { get; set; }

        /// <summary>
        /// Tooltip text
        /// </summary>
        public String? ToolTip { get; set; }

        /// <summary>
        /// Format for number box
        /// </summary>
        public NumberFormatterEnum NumberFormatter { get; set; }

        /// <summary>
        /// Width in pixel for <see cref="NumberBox"/> editor
        /// default value: Double.NaN (auto)
        /// </summary>
        public Double Width { get; set; } = Double.NaN;

        /// <summary>
        /// Number of digit after comma in <see cref="NumberBox"/> contorl
        /// default value: 5
        /// </summary>
        public Int32 NumberBoxPrecision { get; set; } = 5;

        /// <summary>
        /// Auto Tool tip format for button
        /// default : null
        /// </summary>
        public String? AutoToolTipFormat { get; set; }

        /// <summary>
        /// Command, CommandSource, Icon and StringTable have no defaults and stay null unless set
        /// where the attribute is used.
        /// </summary>
        public String? Command { get; set; }

        public Type? CommandSource { get; set; }

        public String? Icon { get; set; }
        public Type? StringTable { get; set; }

        #endregion
    }
}
