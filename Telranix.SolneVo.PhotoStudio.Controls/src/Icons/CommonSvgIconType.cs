namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

/// <summary>
/// Types of common Icons
/// </summary>
public enum CommonSvgIconType
{
    /// <summary>
    /// Activate
    /// </summary>
    [SvgIconResource("activate.svg")]
    Activate,

    /// <summary>
    /// Back arrow
    /// </summary>
    [SvgIconResource("back_arrow.svg")]
    BackArrow,

    /// <summary>
    /// Bell
    /// </summary>
    [SvgIconResource("bell.svg")]
    Bell,

    /// <summary>
    /// Brush
    /// </summary>
    [SvgIconResource("brush.svg")]
    Brush,

    /// <summary>
    /// Checker
    /// </summary>
    [SvgIconResource("checker.svg")]
    Checker,

    /// <summary>
    /// Chevron arrow
    /// </summary>
    [SvgIconResource("chevron_arrow.svg")]
    ChevronArrow,

    /// <summary>
    /// ChipSelected
    /// </summary>
    [SvgIconResource("chip_selected.svg")]
    ChipSelected,

    /// <summary>
    /// Download
    /// </summary>
    [SvgIconResource("download.svg")]
    Download,

    /// <summary>
    /// Dropdown arrow
    /// </summary>
    [SvgIconResource("dropdown_arrow.svg")]
    DropdownArrow,

    /// <summary>
    /// Dropper
    /// </summary>
    [SvgIconResource("dropper.svg")]
    Dropper,

    /// <summary>
    /// Expand arrow
    /// </summary>
    [SvgIconResource("expand_arrow.svg")]
    ExpandArrow,

    /// <summary>
    /// Export
    /// </summary>
    [SvgIconResource("export.svg")]
    Export,

    /// <summary>
    /// Eye
    /// </summary>
    [SvgIconResource("eye.svg")]
    Eye,

    /// <summary>
    /// Facebook logo
    /// </summary>
    [SvgIconResource("facebook_logo.svg")]
    FacebookLogo,

    /// <summary>
    /// Fit to screen
    /// </summary>
    [SvgIconResource("fit_to_screen.svg")]
    FitToScreen,

    /// <summary>
    /// Google logo
    /// </summary>
    [SvgIconResource("google_logo.svg")]
    GoogleLogo,

    /// <summary>
    /// Incoming message picture dark
    /// </summary>
    [SvgIconResource("incoming_message_picture_dark.svg")]
    IncomingMessagePictureDark,

    /// <summary>
    /// Incoming message picture light
    /// </summary>
    [SvgIconResource("incoming_message_picture_light.svg")]
    IncomingMessagePictureLight,

    /// <summary>
    /// SolneVo full logo
    /// </summary>
    [SvgIconResource("solnevo-full-logo.svg")]
    SolneVoFullLogo,

    /// <summary>
    /// List marker checked
    /// </summary>
    [SvgIconResource("list_marker_checked.svg")]
    ListMarkerChecked,

    /// <summary>
    /// List marker dot
    /// </summary>
    [SvgIconResource("list_marker_dot.svg")]
    ListMarkerDot,

    /// <summary>
    /// List marker error
    /// </summary>
    [SvgIconResource("list_marker_error.svg")]
    ListMarkerError,

    /// <summary>
    /// Logo
    /// </summary>
    [SvgIconResource("logo.svg")]
    Logo,

    /// <summary>
    /// Logo home
    /// </summary>
    [SvgIconResource("logo_home.svg")]
    LogoHome,

    /// <summary>
    /// Microsoft logo
    /// </summary>
    [SvgIconResource("microsoft_logo.svg")]
    MicrosoftLogo,

    /// <summary>
    /// Minus
    /// </summary>
    [SvgIconResource("minus.svg")]
    Minus,

    /// <summary>
    /// Open
    /// </summary>
    [SvgIconResource("open.svg")]
    Open,

    /// <summary>
    /// Open chat
    /// </summary>
    [SvgIconResource("open_chat.svg")]
    OpenChat,

    /// <summary>
    /// Options
    /// </summary>
    [SvgIconResource("options.svg")]
    Options,

    /// <summary>
    /// Plus
    /// </summary>
    [SvgIconResource("plus.svg")]
    Plus,

    /// <summary>
    /// Print
    /// </summary>
    [SvgIconResource("print.svg")]
    Print,


    /// <summary>
    /// Progress ring background
    /// </summary>
    [SvgIconResource("progress_ring_background.svg")]
    ProgressRingBackground,

    /// <summary>
    /// Progress ring foreground
    /// </summary>
    [SvgIconResource("progress_ring_foreground.svg")]
    ProgressRingForeground,

    /// <summary>
    /// Redo arrow. As with every member here, the attribute names the vector image file this value
    /// stands for, so renaming the member leaves the file name unchanged. Numeric values follow
    /// declaration order, so inserting a member above this one shifts every later value.
    /// </summary>
    [SvgIconResource("redo.svg")]
    Redo,

    /// <summary>
    /// Replace sky selection edge
    /// </summary>
    [SvgIconResource("replace_sky_selection_edge.svg")]
    ReplaceSkySelectionEdge,

    /// <summary>
    /// Replace sky selection foreground
    /// </summary>
    [SvgIconResource("replace_sky_selection_foreground.svg")]
    ReplaceSkySelectionForeground,

    /// <summary>
    /// Replace sky selection sky
    /// </summary>
    [SvgIconResource("replace_sky_selection_sky.svg")]
    ReplaceSkySelectionSky,

    /// <summary>
    /// Reset
    /// </summary>
    [SvgIconResource("reset.svg")]
    Reset,

    /// <summary>
    /// Reset2
    /// </summary>
    [SvgIconResource("reset2.svg")]
    Reset2,

    /// <summary>
    /// Rotate anti clockwise
    /// </summary>
    [SvgIconResource("rotate_anticlockwise.svg")]
    RotateAntiClockwise,

    /// <summary>
    /// Rotate clockwise
    /// </summary>
    [SvgIconResource("rotate_clockwise.svg")]
    RotateClockwise,

    /// <summary>
    /// Save
    /// </summary>
    [SvgIconResource("save.svg")]
    Save,

    /// <summary>
    /// Source to duplicate
    /// </summary>
    [SvgIconResource("source_to_duplicate.svg")]
    SourceToDuplicate,
    
    /// <summary>
    /// SplitModeAfter
    /// </summary>
    [SvgIconResource("split_mode_after.svg")]
    SplitModeAfter,

    /// <summary>
    /// SplitModeBefore
    /// </summary>
    [SvgIconResource("split_mode_before.svg")]
    SplitModeBefore,

    /// <summary>
    /// SplitModeSideBySide
    /// </summary>
    [SvgIconResource("split_mode_side-by-side.svg")]
    SplitModeSideBySide,

    /// <summary>
    /// SplitModeSingle
    /// </summary>
    [SvgIconResource("split_mode_single.svg")]
    SplitModeSingle,

    /// <summary>
    /// SplitModeSplit
    /// </summary>
    [SvgIconResource("split_mode_split.svg")]
    SplitModeSplit,

    /// <summary>
    /// Symmetry
    /// </summary>
    [SvgIconResource("symmetry.svg")]
    Symmetry,

    /// <summary>
    /// Symmetry up down
    /// </summary>
    [SvgIconResource("symmetry_up_down.svg")]
    SymmetryUpDown,

    /// <summary>
    /// Undo
    /// </summary>
    [SvgIconResource("undo.svg")]
    Undo,

    /// <summary>
    /// User
    /// </summary>
    [SvgIconResource("user.svg")]
    User,

    /// <summary>
    /// WindowButtonClose
    /// </summary>
    [SvgIconResource("window_button_close.svg")]
    WindowButtonClose,

    /// <summary>
    /// WindowButtonMaximize
    /// </summary>
    [SvgIconResource("window_button_maximize.svg")]
    WindowButtonMaximize,

    /// <summary>
    /// WindowButtonMinimize
    /// </summary>
    [SvgIconResource("window_button_minimize.svg")]
    WindowButtonMinimize,

    /// <summary>
    /// WindowButtonRestore
    /// </summary>
    [SvgIconResource("window_button_restore.svg")]
    WindowButtonRestore,

    /// <summary>
    /// Film strip. The file name uses hyphens where neighbouring entries use underscores; the
    /// attribute string must match the resource file name exactly as written.
    /// </summary>
    [SvgIconResource("film-strip.svg")]
    FilmStrip,

    /// <summary>
    /// AddFolders
    /// </summary>
    [SvgIconResource("add-folders.svg")]
    AddFolders,

    /// <summary>
    /// AddFoldersToFavorites
    /// </summary>
    [SvgIconResource("add-folder-to-favorites.svg")]
    AddFoldersToFavorites,

    /// <summary>
    /// MyFavoriteFolders
    /// </summary>
    [SvgIconResource("my-favorite-folders.svg")]
    MyFavoriteFolders,

    /// <summary>
    /// Remove
    /// </summary>
    [SvgIconResource("remove.svg")]
    Remove,

    /// <summary>
    /// Help
    /// </summary>
    [SvgIconResource("help.svg")]
    Help,

    /// <summary>
    /// Warning
    /// </summary>
    [SvgIconResource("warning.svg")]
    Warning,

    /// <summary>
    /// My products
    /// </summary>
    [SvgIconResource("my_products.svg")]
    MyProducts,

    /// <summary>
    /// Sign out
    /// </summary>
    [SvgIconResource("sign_out.svg")]
    SignOut,

    /// <summary>
    /// An pencil icon for the "did not work" in the feedback form
    /// </summary>
    [SvgIconResource("did-not-work-pencil.svg")]
    FeedbackButtonIcon,

    /// <summary>
    /// Dislike
    /// </summary>
    [SvgIconResource("dislike.svg")]
    Dislike,

    /// <summary>
    /// Like
    /// </summary>
    [SvgIconResource("like.svg")]
    Like,

    /// <summary>
    /// Unhappy
    /// </summary>
    [SvgIconResource("unhappy.svg")]
    Unhappy,

    /// <summary>
    /// Thumb down
    /// </summary>
    [SvgIconResource("thumbdown.svg")]
    Thumbdown,

    /// <summary>
    /// Thumb lift
    /// </summary>
    [SvgIconResource("thumblift.svg")]
    Thumblift,

    /// <summary>
    /// Transparency. Members carry no explicit numbers, so any stored or serialized numeric value
    /// breaks if entries above this one are reordered or removed.
    /// </summary>
    [SvgIconResource("transparency.svg")]
    Transparency,

    /// <summary>
    /// Starts a new selection. This and the next two members are the three selection modes, each
    /// tied to its own image file.
    /// </summary>
    [SvgIconResource("new_selection.svg")]
    NewSelection,

    /// <summary>
    /// Adds to the current selection.
    /// </summary>
    [SvgIconResource("add_to_selection.svg")]
    AddToSelection,

    /// <summary>
    /// Removes from the current selection.
    /// </summary>
    [SvgIconResource("remove_from_selection.svg")]
    RemoveFromSelection,

    /// <summary>
    /// UserGuide
    /// </summary>
    [SvgIconResource("user_guide.svg")]
    UserGuide,

    /// <summary>
    /// ContactSupport
    /// </summary>
    [SvgIconResource("contact_support.svg")]
    ContactSupport,

    /// <summary>
    /// FacebookCommunity
    /// </summary>
    [SvgIconResource("facebook_community.svg")]
    FacebookCommunity,

    /// <summary>
    /// Refresh
    /// </summary>
    [SvgIconResource("refresh.svg")]
    Refresh,

    /// <summary>
    /// Assistance
    /// </summary>
    [SvgIconResource("assistance.svg")]
    Assistance,

    /// <summary>
    /// None
    /// </summary>
    [SvgIconResource("none.svg")]
    None,

    /// <summary>
    /// SidePanelLeft
    /// </summary>
    [SvgIconResource("side-panel-left.svg")]
    SidePanelLeft,

    /// <summary>
    /// SidePanelRight
    /// </summary>
    [SvgIconResource("side-panel-right.svg")]
    SidePanelRight,

    /// <summary>
    /// SidePanelLeft dark
    /// </summary>
    [SvgIconResource("side-panel-left-dark.svg")]
    SidePanelLeftDark,

    /// <summary>
    /// SidePanelRight dark
    /// </summary>
    [SvgIconResource("side-panel-right-dark.svg")]
    SidePanelRightDark,

    /// <summary>
    /// Light theme
    /// </summary>
    [SvgIconResource("light-theme.svg")]
    LightTheme,

    /// <summary>
    /// Dark theme
    /// </summary>
    [SvgIconResource("dark-theme.svg")]
    DarkTheme,

    /// <summary>
    /// Copy
    /// </summary>
    [SvgIconResource("copy.svg")]
    Copy,

    /// <summary>
    /// Cut
    /// </summary>
    [SvgIconResource("cut.svg")]
    Cut,

    /// <summary>
    /// Paste
    /// </summary>
    [SvgIconResource("paste.svg")]
    Paste,

    /// <summary>
    /// Delete
    /// </summary>
    [SvgIconResource("delete.svg")]
    Delete,

    /// <summary>
    /// SmallMinus
    /// </summary>
    [SvgIconResource("remove2.svg")]
    SmallMinus,

    /// <summary>
    /// SmallPlus
    /// </summary>
    [SvgIconResource("add.svg")]
    SmallPlus
}
