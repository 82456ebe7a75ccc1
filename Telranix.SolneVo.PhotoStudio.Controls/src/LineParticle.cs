/*
 * Plain value holder for one line particle: start and end x, length, an int colour, current and
 * maximum life, height and layer, each behind a get/set property with no checks.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls;

/// <summary>
/// As a struct it is copied on assignment, so set properties on the stored element, not on a local
/// copy.
/// </summary>
internal struct LineParticle
{
	private double _startX;

	private double _endX;

	private double _length;

	private int color;

	private double _life;

	private double _maxLife;

	private double height;

	private int layer;

	public double startX
	{
		readonly get
		{
			return _startX;
		}
		set
		{
			_startX = value;
		}
	}

	public double endX
	{
		readonly get
		{
			return _endX;
		}
		set
		{
			_endX = value;
		}
	}

	public double length
	{
		readonly get
		{
			return _length;
		}
		set
		{
			_length = value;
		}
	}

	public int Color
	{
		readonly get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	public double life
	{
		readonly get
		{
			return _life;
		}
		set
		{
			_life = value;
		}
	}

	public double maxLife
	{
		readonly get
		{
			return _maxLife;
		}
		set
		{
			_maxLife = value;
		}
	}

	public double Height
	{
		readonly get
		{
			return height;
		}
		set
		{
			height = value;
		}
	}

	public int Layer
	{
		readonly get
		{
			return layer;
		}
		set
		{
			layer = value;
		}
	}
}
