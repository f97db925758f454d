/*
 * Holds a pass flag, a list of cells and a correct path.
 */
using System.Collections.Generic;

public class RoadInfo
{
	public bool pass;

	public List<PosInfo> posList = new List<PosInfo>();

	public List<PosInfo> correctPath = new List<PosInfo>();
}
