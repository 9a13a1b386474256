/*
 * Places a tower and steps the game in 0.02-second frames, checking aim, firing rate, kills and
 * slowing against where the enemies stood before each step. Each loop has a frame cap, so a tower
 * that never acts fails the test instead of hanging it.
 */
using System.Collections.Generic;
using System.Linq;
using AttackTower;
using UnityEngine;
using Xunit;

public class TowerTests
{
    [Fact]
    public void ShootingTowerTurnsToTheNearestEnemy()
    {
        Play.Start("button StartGame", "mouse -1.5 3.5", "key Alpha1", "click");
        var tower = Play.One<AttackTower.AttackTower>().transform;
        for (int frame = 0; ; frame++)
        {
            Assert.True(frame < 1500);
            var enemy = Play.Enemies.OrderBy(e => Vector2.Distance(e.transform.position, tower.position)).FirstOrDefault();
            var toEnemy = enemy != null ? enemy.transform.position - tower.position : Vector3.zero;
            Play.Then("wait 0.02");
            // The check runs once an enemy within 4 units and more than half a unit off the
            // tower's x was seen at the start of the frame.
            if (tower != null && toEnemy.magnitude <= 4 && Mathf.Abs(toEnemy.x) > 0.5f)
            {
                // An enemy straight to the right gives 0 - 90 = -90, which the modulo turns into
                // 270. Precision 0 compares whole degrees.
                float expected = Mathf.Atan2(toEnemy.y, toEnemy.x) * Mathf.Rad2Deg - 90;
                Assert.Equal((expected + 360) % 360, tower.rotation.eulerAngles.z, 0);
                return;
            }
        }
    }

    [Fact]
    public void ShootingTowerFiresOnlyInRangeAtMostOncePerIntervalAndItsBulletsKillForFlux()
    {
        Play.Start("button StartGame", "mouse 1.5 2.5", "key Alpha1", "click");
        var tower = Play.One<AttackTower.AttackTower>().transform;
        var shots = new List<float>();
        var seen = new HashSet<Bullet>();
        for (int frame = 0; frame < 1000; frame++)
        {
            bool inRange = Play.Enemies.Any(e => Vector2.Distance(e.transform.position, tower.position) <= 4);
            Play.Then("wait 0.02");
            // HashSet.Add returns true only the first time, so fired holds just the bullets new
            // this frame.
            var fired = Play.All<Bullet>().Where(seen.Add).ToList();
            Assert.True(inRange || fired.Count == 0);
            shots.AddRange(fired.Select(b => Time.realtimeSinceStartup));
        }
        // Consecutive shots must lie half a second apart, with 0.001 s allowed for float error.
        Assert.All(shots.Zip(shots.Skip(1)), pair => Assert.True(pair.Second - pair.First >= 0.499f));
        var flux = Play.One<ResourceManager>().Flux;
        // Every enemy of the five-strong wave is either still alive or counted in flux.
        Assert.True(flux > 0 && flux + Play.Enemies.Length == 5);
        Assert.Empty(Play.All<Bullet>());
    }

    [Fact]
    public void SlowTowerSlowsAndBeamsEveryEnemyInRangeUntilShortlyAfterItLeaves()
    {
        Play.Start("button StartGame");
        foreach (var enemy in Play.One<SpawnManager>().spawnObjects)
        {
            // The prefabs are changed before the first wave, so every spawned enemy gets range 0.
            enemy.GetComponent<EnemyAI>().range = 0;
        }
        Play.Then("mouse 1.5 9.5", "key Alpha2", "click", "wait 5");
        var tower = Play.One<AttackTower.AttackTower>().transform;
        var lastInRange = new Dictionary<GameObject, float>();
        float slowStep = 0, freeStep = 0;
        for (int frame = 0; frame < 750; frame++)
        {
            var from = Play.Enemies.ToDictionary(e => e, e => e.transform.position);
            var inRange = from.Keys.Where(e => Vector2.Distance(from[e], tower.position) <= 3).ToList();
            inRange.ForEach(e => lastInRange[e] = Time.realtimeSinceStartup);
            Play.Then("wait 0.02");
            Assert.Equal(inRange.Count, Engine.Objects.Count(o => o.name == "Slow beam(Clone)"));
            foreach (var (enemy, position) in from)
            {
                float step = Vector2.Distance(enemy.transform.position, position);
                if (inRange.Contains(enemy))
                {
                    slowStep = System.Math.Max(slowStep, step);
                }
                else if (lastInRange.TryGetValue(enemy, out var left) && Time.realtimeSinceStartup - left > 0.12f)
                {
                    freeStep = System.Math.Max(freeStep, step);
                }
            }
        }
        Assert.Equal(0.015f, slowStep, 0.001f);
        // A slowed step of 0.015 per 0.02 s frame is half the free 0.03, that is 0.75 against 1.5
        // units per second.
        Assert.Equal(0.03f, freeStep, 0.001f);
    }
}
