/*
 * New settings start with Edge selection and a brush size of 64. A byte brush size caps it at 255.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services
{
    public class SelectionSettings
    {
        public SelectionType Type { get; set; }

        public byte BrushSize { get; set; }

        public SelectionSettings()
        {
            Type = SelectionType.Edge;
            BrushSize = 64;
        }
    }
}
