/*
 * Holds an inclusive pair of item indexes; Contains is true only when the index lies between
 * StartIndex and EndIndex, both ends counted.
 */
namespace Telranix.SolneVo.Controls;

public struct ItemRange
{
	private readonly int _startIndex;

	private readonly int _endIndex;

	public readonly int StartIndex => _startIndex;

	public readonly int EndIndex => _endIndex;

	public ItemRange(int startIndex, int endIndex)
	{
		this = default(ItemRange);
		_startIndex = startIndex;
		_endIndex = endIndex;
	}

	public bool Contains(int itemIndex)
	{
		if (itemIndex >= StartIndex)
		{
			return itemIndex <= EndIndex;
		}
		return false;
	}
}
