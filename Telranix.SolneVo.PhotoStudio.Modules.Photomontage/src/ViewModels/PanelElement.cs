/*
 * Panel view model: a container that accepts drops and always clips its content to its bounds.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Prism.Mvvm;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class PanelElement : ContainerElement
	{
		#region Properties

		PanelDocumentNode PanelDocumentNode => DocumentNode as PanelDocumentNode;

        public override bool IsDropTarget => true;

        /// <summary>
        /// Fixed at true; there is no setter.
        /// </summary>
        public bool ClipToBounds => true;
        #endregion
    }
}
