namespace BrendanGrant.Helpers.FileAssociation
{
    /// <summary>
    /// Determines the “perceived“ type of a file—the general type of file that users think it is.
    /// </summary>
    public enum PerceivedTypes
    {
        /// <summary>
        /// None = 0 means no perceived type. The values must stay fixed once stored.
        /// </summary>
        None = 0,
        Image = 1,
        Text = 2,
        Audio = 3,
        Video = 4,
        Compressed = 5,
        System = 6
    }
}
