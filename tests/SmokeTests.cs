using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void Plays()
    {
        StartInGame();
        var sw = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < 12; i++) Chop();
        System.Console.WriteLine("12 chops " + sw.ElapsedMilliseconds + " ms, score " + PlaySceneManager.instance.currScore + " frames " + UnityEngine.EngineLoop.log.Count);
        Assert.Equal(12, PlaySceneManager.instance.currScore);
    }
}
