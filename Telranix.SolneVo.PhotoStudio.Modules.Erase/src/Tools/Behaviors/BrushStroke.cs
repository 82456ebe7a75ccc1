using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
	/// <summary>
	/// Describes the parameters of a brush stroke and stores the traversed points.
	/// </summary>
	public class BrushStroke
	{
		private readonly int _brushSize;
		private double _hardness;
		private readonly List<Point> _traversedPoints = new List<Point>();

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public BrushStroke(int brushSize, Point startPoint, double hardness = 1d)
		{
			_brushSize = brushSize;
			Hardness = hardness;
			// A stroke always holds at least its start point.
			Points.Add(startPoint);
		}

		public int BrushSize
		{
			get
			{
				return _brushSize;
			}
		}

		/// <summary>
		/// Adds softness as 1 minus hardness, so a hardness of 1 gives a softness of 0.
		/// </summary>
		public int ActualBrushSize
		{
			get
			{
				return BrushBuilder.GetActualBrushSize(BrushSize, 1 - Hardness);
			}
		}

		public double Hardness
		{
			get { return _hardness; }
			set { _hardness = value; }
		}

		public List<Point> Points
		{
			get { return _traversedPoints; }
		}
	}
}
