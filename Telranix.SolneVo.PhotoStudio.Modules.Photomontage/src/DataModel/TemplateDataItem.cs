/*
 * Represents one photomontage template stored as a zip package, or the special entry whose id is
 * SPECIAL and which has no file. The page size is read from the package's content.xml part the
 * first time Size is asked for, then cached. The thumbnail is decoded from the main_thumbnail.jpg
 * part on a worker thread. Template items cannot be deleted, and the static search path points at
 * the module's Assets\Templates folder.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using System;
using System.IO;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public class TemplateDataItem : DataItem
    {
        public static string SpecialID => "SPECIAL";

        public readonly ImageLength ThumbnailSize;
        /// <summary>
        /// Public and static, so all template items and TemplateDataSource read the same list;
        /// GetSearchPaths hands it to the base class.
        /// </summary>
        public static string[] SearchPaths;
        protected override string[] GetSearchPaths() => SearchPaths;

        private readonly Lazy<Size> _size;

        /// <summary>
        /// The id also serves as the title; thumbnails use the standard thumbnail length and the
        /// size is read from the package on first use.
        /// </summary>
        public TemplateDataItem(string uniqueId, string fileName)
            : base(uniqueId, fileName, uniqueId)
        {
            ThumbnailSize = ImageLength.Thumbnail;
            _size = new Lazy<Size>(GetSize);
        }

        static TemplateDataItem()
        {
            SearchPaths = new string[] { Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets", "Templates") };
        }

        public override Size Size => _size.Value;

        public bool IsSpecial => UniqueId == SpecialID;
        public override bool CanDelete => false;

        private Size GetSize()
        {
            // The special item has no package, so it goes straight to Size.Empty.
            if (!IsSpecial)
            {
                try
                {
                    // Extract the template size
                    using (Package package = Package.Open(FullPath, FileMode.Open, FileAccess.Read))
                    {
                        var partUri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
                        foreach (PackagePart part in package.GetParts())
                        {
                            if (part.Uri == partUri)
                            {
                                using (var stream = part.GetStream())
                                {
                                    // The first child of the loaded root node is taken as the
                                    // page, and its Width and Height become the template size.
                                    var assets = (Base2DDocumentNode)(XamlReader.Load(stream) as RootDocumentNode).Children[0];

                                    return new Size(assets.Width, assets.Height);
                                }
                            }
                        }
                    }
                }
                catch { }
            }

            // Size.Empty is also the result when the package cannot be opened, has no content.xml
            // part, or its content does not load in the expected shape.
            return Size.Empty;
        }

        private ThumbnailBitmap GetThumbnail()
        {
            using (var package = Package.Open(FullPath, FileMode.Open, FileAccess.Read))
            {
                var partUri = PackUriHelper.CreatePartUri(new Uri("main_thumbnail.jpg", UriKind.Relative));
                foreach (PackagePart part in package.GetParts())
                {
                    if (part.Uri == partUri)
                    {
                        // copy to a memory stream to ensure backward compatibility when jpeg data is invalid
                        using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                        using (var memstream = new MemoryStream())
                        {
                            stream.CopyTo(memstream);
                            // The part is copied into memory and rewound to the start so decoding
                            // begins at its first byte.
                            memstream.Seek(0, SeekOrigin.Begin);

                            var thumb = ThumbnailService.GetThumbnail(memstream, ThumbnailSize, ThumbnailOptions.ShrinkToFit | ThumbnailOptions.UseEmbeddedThumbnail, false);
                            // Freezing lets the UI thread use the bitmap even though it is created
                            // inside Task.Run.
                            thumb.Freeze();

                            return thumb;
                        }
                    }
                }
            }

            // The result is null when the package has no main_thumbnail.jpg part. Errors from
            // opening the package are not caught here; they surface through the awaited task.
            return null;
        }

        protected override async Task<BitmapSource> GetThumbnailAsync()
        {
            // Special and custom-category items get the shared placeholder and never touch the
            // disk.
            if (IsSpecial || Category == StringTable.Category_Templates_Custom)
            {
                return s_placeholder;
            }

            return await Task.Run(GetThumbnail);
        }
    }
}
