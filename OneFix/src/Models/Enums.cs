/*
 * Bit masks and plain enumerations for toolbar parts, palette panels, edit states and preset
 * modes. ToolBarParts and PaletteFlags are 64-bit flag sets: single-bit members name one part, and
 * composite members are unions of those bits. A composite matches with & only when all its bits
 * are set. The other three enums count up from zero.
 */
namespace OneFix.Models;

using System;

[Flags]
public enum ToolBarParts : ulong
{
	/// <summary>
	/// The value 1 and 0x200 belong to no member, so those bits never come from any named part or
	/// set.
	/// </summary>
	Menu                    = 2uL,
	Open                    = 4uL,
	OpenWithRecents         = 8uL,
	Export                  = 0x10uL,
	ExportDialog            = 0x20uL,
	ExportDialogWithPresets = 0x40uL,
	Share                   = 0x80uL,
	ShareWithPresets        = 0x100uL,
	Reset                   = 0x400uL,
	UndoRedo                = 0x800uL,
	BeforeAfter             = 0x1000uL,
	Navigator               = 0x2000uL,
	Zoom                    = 0x4000uL,
	Categories              = 0x8000uL,
	ToggleRightPane         = 0x10000uL,
	Help                    = 0x20000uL,
	Home                    = 0x40000uL,
	OneSafeBackup           = 0x80000uL,
	Facebook                = 0x100000uL,
	CopyPasteAdjustments    = 0x200000uL,
	BatchExport             = 0x400000uL,
	Options                 = 0x800000uL,
	Twitter                 = 0x1000000uL,
	Flickr                  = 0x2000000uL,
	GooglePlus              = 0x4000000uL,
	ShowAllPresets          = 0x8000000uL,
	Print                   = 0x10000000uL,
	PrintEx                 = 0x20000000uL,
	SolneVo                 = 0x40000000uL,
	Email                   = 0x80000000L,
	Rotate                  = 0x100000000L,
	More                    = 0x200000000L,
	MyPostCard              = 0x400000000L,
	EditIn                  = 0x800000000L,
	SendTo                  = 0x1000000000L,
	Cutter                  = 0x2000000000L,
	Eraser                  = 0x4000000000L,
	Editor                  = 0x8000000000L,
	Focus                   = 0x10000000000L,
	Maximizer               = 0x20000000000L,
	InstaCards              = 0x40000000000L,
	CreatePreset            = 0x80000000000L,
	UserManagement          = 0x100000000000L,
	/// <summary>
	/// PhotoSuite joins the five tool bits, so (parts &amp; PhotoSuite) != 0 holds when any one
	/// tool is on, while equality to PhotoSuite needs all five.
	/// </summary>
	PhotoSuite              = Cutter | Eraser | Editor | Focus | Maximizer,
	/// <summary>
	/// Each EditIn or SendTo pair sets a tool bit plus the routing bit: EditInCutter is
	/// 0x2000000000 | 0x800000000 = 0x2800000000, and HasFlag(EditInCutter) needs both bits.
	/// </summary>
	EditInCutter            = Cutter | EditIn,
	EditInEraser            = Eraser | EditIn,
	EditInEditor            = Editor | EditIn,
	EditInFocus             = Focus | EditIn,
	EditInMaximizer         = Maximizer | EditIn,
	SendToCutter            = Cutter | SendTo,
	SendToEraser            = Eraser | SendTo,
	SendToEditor            = Editor | SendTo,
	SendToFocus             = Focus | SendTo,
	SendToMaximizer         = Maximizer | SendTo,
	/// <summary>
	/// Each Photo* member is a complete toolbar set built only from single bits, so editing one
	/// union leaves every other set unchanged.
	/// </summary>
	PhotoFix                = Email | Home | Help | ToggleRightPane | Zoom | Navigator | BeforeAfter | UndoRedo | Reset | ExportDialogWithPresets | OpenWithRecents,
	PhotoFocus              = Rotate | Email | SolneVo | Print | Flickr | Twitter | BatchExport | Help | ToggleRightPane | UndoRedo | Reset | Export | OpenWithRecents,
	PhotoEditorBase         = CreatePreset | Print | BatchExport | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Export | OpenWithRecents,
	PhotoCutter2            = Maximizer | Focus | Editor | Eraser | SendTo | More | Email | Print | Flickr | Twitter | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoEraser2            = Maximizer | Focus | Editor | Cutter | SendTo | EditIn | More | Email | Print | Flickr | Twitter | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoMaximizer          = Rotate | SolneVo | Print | Flickr | Twitter | BatchExport | Help | ToggleRightPane | UndoRedo | Reset | Export | OpenWithRecents,
	PhotoDenoise            = More | Rotate | Print | Flickr | Twitter | BatchExport | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoMaximizer8         = CreatePreset | Focus | Editor | Eraser | EditIn | More | Email | Print | Flickr | Twitter | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoFocus8             = CreatePreset | Maximizer | Editor | Eraser | EditIn | More | Email | Print | Flickr | Twitter | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Share | Export | OpenWithRecents,
	/// <summary>
	/// PhotoEditorWS, PhotoFocusWS and PhotoMaximizerWS hold the same bits, so neither a stored
	/// value nor ToString can tell which of the three was meant.
	/// </summary>
	PhotoEditorWS           = Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoFocusWS            = Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoMaximizerWS        = Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoEditor             = CreatePreset | Maximizer | Focus | Eraser | Cutter | SendTo | EditIn | Email | Print | Flickr | Twitter | BatchExport | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Share | Export | OpenWithRecents,
	/// <summary>
	/// Intersecting another set with Uwp via &amp; keeps only those of these six bits that set
	/// already has.
	/// </summary>
	Uwp                     = SendTo | EditIn | Email | Flickr | Twitter | Share
}

/// <summary>
/// None is 0, so a default PaletteSection is None.
/// </summary>
public enum PaletteSection
{
	None,
	Adjustments,
	AdjustmentsPlus,
	Composition,
	LocalAdjustments,
	Effects,
	Info,
	Lens,
	Color,
	Details
}

[Flags]
public enum PaletteFlags : ulong
{
	/// <summary>
	/// None is zero, so HasFlag(None) is true for every value; test a panel with its own bit
	/// instead.
	/// </summary>
	None               = 0,
	/// <summary>
	/// Panel bits run from 1 to 57 with bit 0 and bit 44 unused, and bits 58 to 60 are free before
	/// the state bits.
	/// </summary>
	Histogram          = 1UL << 1,
	Navigator          = 1UL << 2,
	Crop               = 1UL << 3,
	Dust               = 1UL << 4,
	GraduatedFilter    = 1UL << 5,
	RadialFilter       = 1UL << 6,
	PaintFilter        = 1UL << 7,
	HSL                = 1UL << 8,
	Channel            = 1UL << 9,
	Basic              = 1UL << 10,
	TiltShift          = 1UL << 11,
	SplitToning        = 1UL << 12,
	ToneCurve          = 1UL << 13,
	Detail             = 1UL << 14,
	Vignetting         = 1UL << 15,
	Blur               = 1UL << 16,
	LensCorrections    = 1UL << 17,
	Metadata           = 1UL << 18,
	SelectiveColor     = 1UL << 19,
	Colorize           = 1UL << 20,
	WhiteBalance       = 1UL << 21,
	RedEyeCorrections  = 1UL << 22,
	Frame              = 1UL << 23,
	Texture            = 1UL << 24,
	Deblur             = 1UL << 25,
	LuminosityMask     = 1UL << 26,
	SelectiveTone      = 1UL << 27,
	ColorAccentuation  = 1UL << 28,
	Contrast           = 1UL << 29,
	BasicLight         = 1UL << 30,
	Presets            = 1UL << 31,
	Keystone           = 1UL << 32,
	Mask               = 1UL << 33,
	EXIF               = 1UL << 34,
	Watermark          = 1UL << 35,
	Levels             = 1UL << 36,
	Lut                = 1UL << 37,
	ColorBalance       = 1UL << 38,
	PhotoMontage       = 1UL << 39,
	Internal           = 1UL << 40,
	Grain              = 1UL << 41,
	Enlarge            = 1UL << 42,
	Denoise            = 1UL << 43,
	Sharpen            = 1UL << 45,
	ClusterMask        = 1UL << 46,
	Dehaze             = 1UL << 47,
	PathMask           = 1UL << 48,
	CA                 = 1UL << 49,
	GrabCut            = 1UL << 50,
	Light              = 1UL << 51,
	Color              = 1UL << 52,
	Effects            = 1UL << 53,
	BlackAndWhite      = 1UL << 54,
	ColorRangeFilter   = 1UL << 55,
	GeometryFilter     = 1UL << 56,
	Perspective        = 1UL << 57,
	/// <summary>
	/// State bits of one palette, combined with its panel bit (the palette converters read them).
	/// </summary>
	IsVisible          = 1UL << 61,
	/// <summary>
	/// Example: an expanded crop palette is Crop | IsExpanded = 0x4000000000000008; clearing
	/// IsVisible, IsExpanded and IsHidden with &amp; ~ gives back Crop, 0x8.
	/// </summary>
	IsExpanded         = 1UL << 62,
	IsHidden           = 1UL << 63,
	/// <summary>
	/// All sets every bit, including the three state bits and the unused ones, so it is more than
	/// the union of the panels.
	/// </summary>
	All                = ulong.MaxValue,
	/// <summary>
	/// PhotoEditor unites eleven panels and carries no state bits.
	/// </summary>
	PhotoEditor        = Navigator | Crop | TiltShift | ToneCurve | Vignetting | Frame | Texture | BasicLight | Presets | Watermark | ColorBalance
}

/// <summary>
/// Aspects is 0 and the default; values follow declaration order, so reordering members changes
/// their numbers.
/// </summary>
public enum EditState
{
	Aspects,
	Corrections,
	Crop,
	TiltShift,
	Masks,
	RedEyes,
	Dusts,
	Effects,
	Info,
	Presets,
	Text,
	Textures,
	Frames,
	Desaturate,
	PhotoMontage
}

/// <summary>
/// Basic is 0, so a default PresetMode is Basic.
/// </summary>
public enum PresetMode
{
	Basic,
	Advanced,
	Favorites
}
