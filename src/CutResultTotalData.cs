/// <summary>
/// Totals of one cut, summed while the result screen drops the segments.
/// </summary>
public class CutResultTotalData
{
	public int length;
	public int money;

	public void Clear()
	{
		length = 0;
		money = 0;
	}
}
