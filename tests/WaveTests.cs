using System.Linq;
using Utils;
using Xunit;

public class WaveTests
{
    [Fact]
    public void SpawnedEnemiesHaveOnePointTwoTimesTheirHealth()
    {
        Play.Start("button StartGame", "wait 5.1");
        var health = Play.All<DestroyableObject>().Where(d => d.gameObject.tag == "Enemy").ToList();
        Assert.Equal(new[] {120f, 120f, 120f, 120f, 360f}, health.Select(d => System.MathF.Round(d._healthPoints)));
    }
}
