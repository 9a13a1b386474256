using System.Linq;
using UnityEngine;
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
                int facing = Mathf.Abs(step.x) > Mathf.Abs(step.y) ? (step.x > 0 ? 3 : 2) : (step.y > 0 ? 0 : 1);
                if (step.magnitude > 0)
                {
                    Assert.Equal(facing, enemy.GetComponent<Animator>().GetInteger("state"));
                }
            }
            Play.Then("wait 1");
        }
    }
}
