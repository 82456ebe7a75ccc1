namespace SolneVo.Imaging
{
	/// <summary>
	/// One channel of a histogram: the count of each level (256 values).
	/// </summary>
	public class HistogramChannel
	{
		public int[] ValuesArray { get; set; } = new int[256];
	}

	/// <summary>
	/// Histogram of an image as the imaging side gives it: alpha, red, green and blue of the image,
	/// and red, green and blue of its thumbnail.
	/// </summary>
	public class HistogramData
	{
		public HistogramChannel Alpha { get; } = new HistogramChannel();
		public HistogramChannel Red { get; } = new HistogramChannel();
		public HistogramChannel Green { get; } = new HistogramChannel();
		public HistogramChannel Blue { get; } = new HistogramChannel();
		public HistogramChannel RedThumb { get; } = new HistogramChannel();
		public HistogramChannel GreenThumb { get; } = new HistogramChannel();
		public HistogramChannel BlueThumb { get; } = new HistogramChannel();
	}
}
