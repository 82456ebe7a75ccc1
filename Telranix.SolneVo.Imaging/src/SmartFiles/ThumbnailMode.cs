namespace Telranix.SolneVo.Imaging.SmartFiles
{
    /// <summary>
    /// Same values as Windows.Storage.FileProperties.ThumbnailMode.
    /// </summary>
    public enum ThumbnailMode
    {
        /// <summary>
        /// Keep each number equal to its Windows counterpart so values convert by cast.
        /// </summary>
        PicturesView = 0,
        VideosView = 1,
        MusicView = 2,
        DocumentsView = 3,
        ListView = 4,
        SingleItem = 5
    }
}
