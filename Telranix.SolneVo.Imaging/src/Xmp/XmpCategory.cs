namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Indicates the category of action that is allowed for a the value of a particular property.
    /// </summary>
    public enum XmpCategory
    {
        /// <summary>
        /// Inherits the rule from the parent XMP tag.
        /// </summary>
        Inherit = 0,

        /// <summary>
        /// No user modifications allowed inside the application.
        /// </summary>
        Internal = 1,

        /// <summary>
        /// The value of the property is under user control.
        /// </summary>
        External = 2,

        /// <summary>
        /// The value of the property is under user control if the file has been opened, but is controlled by the
        /// application while processing.
        /// </summary>
        ExternalOrInternal = 3
    }
}
