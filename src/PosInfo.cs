/// <summary>
/// A grid cell: h and v, counted from 0 after parsing.
/// </summary>
public class PosInfo
{
	public int h;
	public int v;
}
