/*
 * Holds one level's settings, cell list, path and player start cell.
 */
using System.Collections.Generic;

public class LevelInfo
{
	public int id;
	public int timeList;
	public int tipgoldList;
	public int tipgoldxList;
	public List<PosInfo> posList = new List<PosInfo>();
	public List<PosInfo> pathList = new List<PosInfo>();
	public PosInfo player = new PosInfo();
}
