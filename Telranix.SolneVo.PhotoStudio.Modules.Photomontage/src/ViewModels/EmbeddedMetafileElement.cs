/*
 * Specializes the metafile view model for embedded metafiles, giving subclasses typed access to
 * the underlying document node.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Tied to an OperationLibrary. Would be difficult to break-up broadly.")]
	public class EmbeddedMetafileElement : MetafileElement
	{
		#region Properties

		/// <summary>
		/// A direct cast, so a document node of any other type throws InvalidCastException here
		/// instead of yielding null.
		/// </summary>
		protected EmbeddedMetafileDocumentNode EmbeddedMetafileDocumentNode => (EmbeddedMetafileDocumentNode)DocumentNode;
		#endregion
	}
}
