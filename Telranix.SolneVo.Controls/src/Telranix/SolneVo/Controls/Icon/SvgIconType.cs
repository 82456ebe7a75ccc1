/*
 * Icon set in which each member carries an SvgFile attribute naming its SVG file; the enum is
 * marked obsolete.
 */
using System;
using App.Metadata;

namespace Telranix.SolneVo.Controls.Icon;

/// <summary>
/// Obsolete without the error flag only raises a compiler warning, so existing uses still build.
/// </summary>
[Obsolete("You can use CommonSvgIconType instead")]
public enum SvgIconType {
    [SvgFile("after_image.svg")]
    AfterImage,

    [SvgFile("back_arrow.svg")]
    BackArrow,

    [SvgFile("before_image.svg")]
    BeforeImage,

    [SvgFile("bell.svg")]
    Bell,

    [SvgFile("checker.svg")]
    Checker,

    [SvgFile("chevron_arrow.svg")]
    ChevronArrow,

    [SvgFile("chip_selected.svg")]
    ChipSelected,

    [SvgFile("dropdown_arrow.svg")]
    DropdownArrow,

    [SvgFile("expand_arrow.svg")]
    ExpandArrow,

    [SvgFile("export.svg")]
    Export,

    [SvgFile("eye.svg")]
    Eye,

    [SvgFile("facebook_logo.svg")]
    FacebookLogo,

    [SvgFile("fit_to_screen.svg")]
    FitToScreen,

    [SvgFile("folder.svg")]
    Folder,

    [SvgFile("google_logo.svg")]
    GoogleLogo,

    [SvgFile("incoming_message_picture.svg")]
    IncomingMessagePicture,

    [SvgFile("list_marker_checked.svg")]
    ListMarkerChecked,

    [SvgFile("list_marker_dot.svg")]
    ListMarkerDot,

    [SvgFile("list_marker_error.svg")]
    ListMarkerError,

    [SvgFile("logo.svg")]
    Logo,

    [SvgFile("logo_home.svg")]
    LogoHome,

    [SvgFile("microsoft_logo.svg")]
    MicrosoftLogo,

    [SvgFile("open.svg")]
    Open,

    [SvgFile("open_chat.svg")]
    OpenChat,

    [SvgFile("print.svg")]
    Print,

    [SvgFile("progress_ring_background.svg")]
    ProgressRingBackground,

    [SvgFile("progress_ring_foreground.svg")]
    ProgressRingForeground,

    [SvgFile("redo.svg")]
    Redo,

    [SvgFile("replace_sky_selection_edge.svg")]
    ReplaceSkySelectionEdge,

    [SvgFile("replace_sky_selection_foreground.svg")]
    ReplaceSkySelectionForeground,

    [SvgFile("replace_sky_selection_sky.svg")]
    ReplaceSkySelectionSky,

    [SvgFile("save.svg")]
    Save,

    /// <summary>
    /// The file name mixes underscores and hyphens and does not match the member name, so this file
    /// name cannot be built from the member name by one rule.
    /// </summary>
    [SvgFile("split_mode_side-by-side.svg")]
    SplitModeSideBySide,

    [SvgFile("split_mode_single.svg")]
    SplitModeSingle,

    [SvgFile("split_mode_split.svg")]
    SplitModeSplit,

    [SvgFile("symmetry.svg")]
    Symmetry,

    [SvgFile("undo.svg")]
    Undo,

    [SvgFile("user.svg")]
    User,

    [SvgFile("window_button_close.svg")]
    WindowButtonClose,

    [SvgFile("window_button_maximize.svg")]
    WindowButtonMaximize,

    [SvgFile("window_button_minimize.svg")]
    WindowButtonMinimize,

    [SvgFile("window_button_restore.svg")]
    WindowButtonRestore,

    /// <summary>
    /// From Options on, members are not in alphabetical order with those above. Options is 42, and
    /// adding a member anywhere before it would make Options 43.
    /// </summary>
    [SvgFile("options.svg")]
    Options,

    [SvgFile("help.svg")]
    Help,

    [SvgFile("warning.svg")]
    Warning,

    [SvgFile("my_products.svg")]
    MyProducts,

    [SvgFile("sign_out.svg")]
    SignOut,

    /// <summary>
    /// From here on, most file names use hyphens rather than underscores.
    /// </summary>
    [SvgFile("film-strip.svg")]
    FilmStrip,

    [SvgFile("add-folders.svg")]
    AddFolders,

    /// <summary>
    /// The file name says folder, singular, while the member says Folders; the attribute string is
    /// what names the file.
    /// </summary>
    [SvgFile("add-folder-to-favorites.svg")]
    AddFoldersToFavorites,

    [SvgFile("my-favorite-folders.svg")]
    MyFavoriteFolders,

    [SvgFile("remove.svg")]
    Remove,

    [SvgFile("assistance.svg")]
    Assistance,
}
