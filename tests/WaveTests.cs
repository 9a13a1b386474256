/*
 * Checks when waves arrive, where they appear, what each enemy is wired to and how later waves
 * grow, by waiting on the timer or calling SpawnRandom directly.
 */
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class WaveTests
{
    [Fact]
    public void FirstWaveComesAtOneSpawnPointWithTheCoreAsTarget()
    {
        Play.Start("button StartGame", "wait 4.9");
        Assert.Empty(Play.Enemies);
        Play.Then("wait 0.2");
        var spawn = Play.One<SpawnManager>();
        // The spawn point nearest the first enemy is taken as the wave's point, and every enemy
        // must stand within 1.5 of it.
        var point = spawn.spawnPoints.OrderBy(p => Vector2.Distance(p.transform.position, Play.Enemies[0].transform.position)).First();
        Assert.All(Play.Enemies, enemy =>
        {
            Assert.True(Vector2.Distance(enemy.transform.position, point.transform.position) <= 1.5f);
            Assert.Same(spawn.target.transform, enemy.GetComponent<EnemyAI>().target);
            Assert.Same(spawn.resourceManager, enemy.GetComponent<Generator>().resourceManager);
        });
        Assert.Equal(5, Play.Enemies.Length);
    }

    [Fact]
    public void SpawnedEnemiesHaveOnePointTwoTimesTheirHealth()
    {
        Play.Start("button StartGame", "wait 5.1");
        var health = Play.All<DestroyableObject>().Where(d => d.gameObject.tag == "Enemy").ToList();
        // Rounding drops float noise. With the name's factor of 1.2, these are 100 and 300 before
        // scaling.
        Assert.Equal(new[] {120f, 120f, 120f, 120f, 360f}, health.Select(d => System.MathF.Round(d._healthPoints)));
    }

    [Fact]
    public void WavesGrowByTheOffsetAndEveryFourthEnemyAfterTheFirstFourIsStrong()
    {
        Play.Start("button StartGame");
        var spawn = Play.One<SpawnManager>();
        spawn.SpawnRandom();
        spawn.SpawnRandom();
        Play.Then("wait 0.02");
        Assert.Equal(13, Play.Enemies.Length);
        spawn.SpawnRandom();
        Play.Then("wait 0.02");
        var strong = Play.Enemies.Select((e, i) => (e, i)).Where(p => p.e.name.StartsWith("Strong")).Select(p => p.i);
        // Waves of 5, 8 and 11 give 13 and then 24 enemies. The indices count across all three
        // waves in FindGameObjectsWithTag order.
        Assert.Equal(24, Play.Enemies.Length);
        Assert.Equal(new[] {4, 8, 12, 16, 20}, strong);
    }
}
