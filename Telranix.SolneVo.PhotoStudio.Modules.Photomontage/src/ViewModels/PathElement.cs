/*
 * Path shape view model that keeps its geometry on a path document node and supplies it as the
 * defining geometry. For path editing it builds a transform helper for unstretched paths and
 * orders itself against other path elements.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class PathElement : ShapeElement, IPathElement
	{
		#region Construction

		public PathElement()
		{
		}

		#endregion
		#region IPathElement Members

		public PathTransformHelper TryCreateTransformHelper(Size startSize)
		{
			// a transform helper is only created for elements that are not stretched
			if (Stretch != Stretch.None)
				return null;

			return new PathTransformHelper(this, PathEditMode.ScenePath);
		}

		/// <summary>
		/// Orders path elements as they stand in the document.
		/// </summary>
		public int Compare(IPathElement other)
		{
			return CompareTo(other);
		}

		#endregion
		#region Properties

		protected PathDocumentNode PathDocumentNode => DocumentNode as PathDocumentNode;

		public PathGeometry PathGeometry
		{
			get => PathDocumentNode.PathGeometry;
			set
			{
				if (PathDocumentNode.PathGeometry != value)
				{
					PathDocumentNode.PathGeometry = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// A null geometry falls back to Geometry.Empty, so the shape never receives null.
		/// </summary>
		protected override Geometry DefiningGeometry => PathGeometry ?? Geometry.Empty;

		/// <summary>
		/// Returns half the absolute stroke thickness, or 0 when there is no stroke or the
		/// thickness is NaN or infinite; for example, a thickness of -6 gives 3.
		/// </summary>
		public virtual double GetHalfStrokeThickness()
		{
			if (Stroke != null)
			{
				var thickness = StrokeThickness;
				if (!double.IsNaN(thickness) && !double.IsInfinity(thickness))
					return Math.Abs(thickness) / 2.0;
			}

			return 0.0;
		}

		public double HalfStrokeThickness => GetStrokeThickness() * 0.5;

		#endregion
	}
}
