using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class PolygonElement : ShapeElement
	{
		#region Construction

		public PolygonElement()
		{
			// Polygon geometry is built from the element's own bounds, so it is not stretched
			// again when drawn.
			Stretch = Stretch.None;
		}

		#endregion
		#region Properties

		PolygonDocumentNode PolygonDocumentNode => DocumentNode as PolygonDocumentNode;

		public int PointCount
		{
			get => PolygonDocumentNode.PointCount;
			set
			{
				if (PolygonDocumentNode.PointCount != value)
				{
					PolygonDocumentNode.PointCount = value;
					RaisePropertyChanged();
				}
			}
		}

		public double InnerRadius
		{
			get => PolygonDocumentNode.InnerRadius;
			set
			{
				if (PolygonDocumentNode.InnerRadius != value)
				{
					PolygonDocumentNode.InnerRadius = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Propagate changes in properties that modify the polygon geometry.
		/// </summary>
		/// <remarks>
		/// This method is reimplemented to mark defining geometry for update
		/// when certain properties change.
		/// </remarks>
		protected override void OnPropertyChangedInternal(string propertyName)
		{
			base.OnPropertyChangedInternal(propertyName);

			switch (propertyName)
			{
				case nameof(PointCount):
				case nameof(InnerRadius):
					// Both values feed CacheDefiningGeometry, so a change here must invalidate the
					// cached shape; other properties rely on the base class.
					MarkDefiningGeometryForUpdate();
					break;
			}
		}

		/// <summary>
		/// Compute logical bounds and create a geometry with a point count and an inner radius of InnerRadius as defining geometry. 
		/// </summary>
		/// <remarks>
		/// If width or height is not bigger than StrokeThickness, the defining geometry is empty.
		/// </remarks>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Requiered  (?)")]
		internal override void CacheDefiningGeometry()
		{
			Geometry geometry = Geometry.Empty;
			// The stroke is drawn inside the bounds; if it fills the whole width or height there
			// is no interior, e.g. Width 10 with StrokeThickness 10 yields an empty geometry.
			if (Width > StrokeThickness && Height > StrokeThickness)
			{
				var bounds = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PolygonGeometrySource.GetLogicalBounds(GetBounds(), Stroke, StrokeThickness);
				if (!bounds.IsEmpty)
				{
					geometry = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PolygonGeometrySource.CreateGeometry(bounds, PointCount, InnerRadius);
				}
			}
			_geometry = geometry;

		}

		#endregion
		#region DefiningGeometry


		Geometry _geometry;
		/// <summary>
		/// Null until CacheDefiningGeometry has run at least once.
		/// </summary>
		protected override Geometry DefiningGeometry => _geometry;

		#endregion
	}
}
