/*
 * Categories a ToolCategoryGroup is created with; values follow declaration order, starting with
 * NoAdjustment at 0.
 */
namespace Telranix.SolneVo.DesignSurface.Tools
{
    public enum ToolCategory { NoAdjustment, Adjustment, Graphic, Assets, DecorativeText, General, ZOrdering, Alignment, RotationAndBlend, AddComment, Colors, Alpha, Ocr, Bitmap, Filter, Authorize, CreateGif, CollageBanner, ImageLayout, CreateCalendar, CreateCard}
}
