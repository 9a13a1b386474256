/*
 * Steps the game frame by frame after the first wave appears and compares enemy positions before
 * and after each step. Enemies destroyed during a step drop out because Unity's null check treats
 * them as null.
 */
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class EnemyTests
{
    [Fact]
    public void EnemyFacesTheWayItWalks()
    {
        Play.Start("button StartGame", "wait 5.5");
        for (int second = 0; second < 10; second++)
        {
            var before = Play.Enemies.ToDictionary(e => e, e => e.transform.position);
            Play.Then("wait 0.02");
            foreach (var (enemy, from) in before.Where(p => p.Key != null))
            {
                var step = enemy.transform.position - from;
                // The expected state follows the larger axis of the step: 0 up, 1 down, 2 left, 3
                // right. A step of (0.03, -0.01) gives 3, and equal axes count as vertical.
                int facing = Mathf.Abs(step.x) > Mathf.Abs(step.y) ? (step.x > 0 ? 3 : 2) : (step.y > 0 ? 0 : 1);
                if (step.magnitude > 0)
                {
                    Assert.Equal(facing, enemy.GetComponent<Animator>().GetInteger("state"));
                }
            }
            Play.Then("wait 1");
        }
    }

    [Fact]
    public void EnemiesWalkAroundTheWallsToTheCoreAndDamageItEachSecond()
    {
        Play.Start("button StartGame", "wait 5.1");
        var core = Play.All<DestroyableObject>().Single(d => d.gameEndsIfDestroyed);
        var walls = Engine.Objects.Where(o => o.name == "Wall").Select(o => o.transform.position).ToList();
        // Runs until every enemy is within one unit of the core, capped at 1500 frames, or 30
        // seconds.
        for (int frame = 0; Play.Enemies.Any(e => Vector2.Distance(e.transform.position, core.transform.position) > 1); frame++)
        {
            Assert.True(frame < 1500);
            Play.Then("wait 0.02");
            // An enemy whose centre is within half a unit of a wall's centre on both axes would
            // stand inside that wall's cell.
            Assert.DoesNotContain(Play.Enemies, e => walls.Any(w => Mathf.Abs(w.x - e.transform.position.x) < 0.5f
                                                                && Mathf.Abs(w.y - e.transform.position.y) < 0.5f));
        }
        Play.Then("wait 2");
        float health = core._healthPoints;
        Play.Then("wait 1");
        Assert.Equal(5 * 5, health - core._healthPoints, 0.5f);
    }

    [Fact]
    public void EnemiesGoForTheNearestBuildingDestroyTowersTheyTouchThenTurnBackToTheCore()
    {
        Play.Start("button StartGame", "mouse 0.5 9.5", "key Alpha2", "click", "mouse 4.5 9.5", "key Alpha2", "click", "wait 5.1");
        var towers = Play.All<AttackTower.AttackTower>().Select(t => t.transform).ToList();
        var targets = new[] {towers[0], towers[1], Play.One<SpawnManager>().target.transform};
        foreach (var target in targets)
        {
            Assert.All(Play.Enemies, e => Assert.Same(target, e.GetComponent<EnemyAI>().target));
            // Waits until the targeted tower is destroyed. For the core, the last target, the loop
            // ends at once, and the extra frame after it lets enemies pick their next target.
            for (int frame = 0; target != targets[2] && target != null; frame++)
            {
                Assert.True(frame < 1000);
                Play.Then("wait 0.02");
            }
            Play.Then("wait 0.02");
        }
    }
}
