using System.Linq;
using AttackTower;
using UnityEngine;
using Xunit;

public class TowerTests
{
    [Fact]
    public void ShootingTowerTurnsToTheNearestEnemy()
    {
        Play.Start("button StartGame", "mouse -1.5 3.5", "key Alpha1", "click", "wait 12");
        var tower = Play.All<AttackTower.AttackTower>().Single(t => t.towerState == TowerState.BUILT).transform;
        var enemy = Play.Enemies.OrderBy(e => Vector2.Distance(e.transform.position, tower.position)).First();
        var toEnemy = enemy.transform.position - tower.position;
        Play.Then("wait 0.02");
        float expected = Mathf.Atan2(toEnemy.y, toEnemy.x) * Mathf.Rad2Deg - 90;
        Assert.Equal((expected + 360) % 360, tower.rotation.eulerAngles.z, 0);
    }
}
