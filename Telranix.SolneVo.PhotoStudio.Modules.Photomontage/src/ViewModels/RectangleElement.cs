/*
 * Rectangle shape view model that reads and writes its corner radii on a rectangle document node,
 * raising a notification only when a value differs; the geometry is rebuilt from the element's
 * bounds and those radii.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class RectangleElement : ShapeElement
	{
		#region Properties

		protected RectangleDocumentNode RectangleDocumentNode => DocumentNode as RectangleDocumentNode;

		public double RadiusX
		{
			get => RectangleDocumentNode.RadiusX;
			set
			{
				if (RectangleDocumentNode.RadiusX != value)
				{
					RectangleDocumentNode.RadiusX = value;
					RaisePropertyChanged();
				}
			}
		}

		public double RadiusY
		{
			get => RectangleDocumentNode.RadiusY;
			set
			{
				if (RectangleDocumentNode.RadiusY != value)
				{
					RectangleDocumentNode.RadiusY = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Shorthand for equal radii: it reads RadiusX and, on set, writes the value to both radii,
		/// so 4 gives 4 by 4 corners; the change test compares against RadiusX only.
		/// </summary>
		public double Radius
		{
			get => RectangleDocumentNode.RadiusX;
			set
			{
				if (RectangleDocumentNode.RadiusX != value)
				{
					RectangleDocumentNode.RadiusX = value;
					RectangleDocumentNode.RadiusY = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Corners are drawn from RadiusX and RadiusY. A new geometry is built on every read.
		/// </summary>
		protected override Geometry DefiningGeometry => new RectangleGeometry(GetBounds(), RadiusX, RadiusY);

		#endregion
	}
}
