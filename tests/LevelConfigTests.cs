/*
 * Checks LevelConfig.Load on one answer for level 1: the cells, path and start come back one lower
 * in each coordinate, and a second load for the same level replaces its entry in the static
 * levelDic. The assembly attribute runs all tests one at a time, since they share static state.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelConfigTests
{
    const string Answer = "{\"code\":200,\"message\":\"success\",\"data\":[{\"id\":118,\"level\":1,\"end_time\":40,\"tip_gold\":0,\"tip_gold_x\":1,\"map_str_turn\":\"4-2,4-3,4-4,4-5\",\"map_path_turn\":[\"4-2,4-3,4-4,4-5\"],\"map_start_point\":\"4-2\"}]}";

    [Fact]
    public void LoadReadsCellsPathAndStartZeroBasedAndALaterEntryReplaces()
    {
        LevelConfig.Load(Answer);
        var level = LevelConfig.levelDic[1];
        Assert.Equal(118, level.id);
        Assert.Equal(40, level.timeList);
        // Each coordinate drops by one, so "4-2" gives 3-1.
        Assert.Equal(new[] { "3-1", "3-2", "3-3", "3-4" }, level.posList.ConvertAll(p => p.h + "-" + p.v));
        Assert.Equal(level.posList.ConvertAll(p => p.h + "-" + p.v), level.pathList.ConvertAll(p => p.h + "-" + p.v));
        Assert.Equal((3, 1), (level.player.h, level.player.v));

        LevelConfig.Load(Answer.Replace("\"id\":118", "\"id\":119").Replace("4-5\"", "5-5\""));
        Assert.Equal(119, LevelConfig.levelDic[1].id);
        Assert.Equal(4, LevelConfig.levelDic[1].posList[3].h);
    }
}
