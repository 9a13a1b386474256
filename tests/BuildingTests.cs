/*
 * Builds through player commands. A number key opens a preview that snaps to the cell under the
 * mouse, and a click builds a copy and charges the stock. Holding LeftShift keeps the preview for
 * more clicks, and Escape drops it. Allowed and denied spots are told apart by the preview's
 * state, sprite name, animator "state" integer and range-circle alpha. A destroyed preview
 * compares equal to null through Unity's object equality, which is how its removal is checked.
 */
using System.Linq;
using AttackTower;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    private static SpriteRenderer RangeCircle(AttackTower.AttackTower tower) => tower.rangeCircle.GetComponent<SpriteRenderer>();

    [Fact]
    public void DrillPreviewSnapsToTheCellAndAClickBuildsACopyForItsCost()
    {
        // The wait runs one frame so the preview follows the mouse, and (2.3, 3.2) snaps to the
        // cell centre (2.5, 3.5).
        Play.Start("button StartGame", "mouse 2.3 3.2", "key Alpha4", "wait 0.02");
        var preview = Play.One<Generator>();
        Assert.Equal(new Vector3(2.5f, 3.5f, 0), preview.transform.position);
        Assert.Equal(0.5f, preview.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(("Drill allowed", 1), (preview.GetComponent<SpriteRenderer>().sprite.name, preview.animator.GetInteger("state")));
        Play.Then("click", "wait 0.02");
        var drill = Play.One<Generator>();
        Assert.True(preview == null);
        Assert.Equal(Generator.GeneratorState.BUILT, drill.generatorState);
        Assert.Equal(("Drill built", 0, 1f), (drill.GetComponent<SpriteRenderer>().sprite.name, drill.animator.GetInteger("state"),
            drill.GetComponent<SpriteRenderer>().color.a));
        // The last argument is a precision of two decimals. The HUD test shows 50 photon at the
        // start, so this is that stock less the drill's cost.
        Assert.Equal(40, Play.One<ResourceManager>().Photon, 2);
    }

    [Fact]
    public void HudShowsWholeStockAndTowersAreBuiltWhileItLasts()
    {
        Play.Start("button StartGame", "wait 0.02");
        var resources = Play.One<ResourceManager>();
        Assert.Equal(new[] {"100", "50", "0"}, new[] {resources.showIridium, resources.showPhoton, resources.showFlux}.Select(t => t.text));
        Play.Then("key Alpha1", "hold LeftShift");
        foreach (var x in new[] {"1.5", "2.5", "3.5", "4.5"})
        {
            // Each wait moves the preview onto the next cell before its click.
            Play.Then("mouse " + x + " -2.5", "wait 0.02", "click");
        }
        Play.Then("release LeftShift");
        Assert.Equal(3, Play.All<AttackTower.AttackTower>().Count(t => t.towerState == TowerState.BUILT));
        // 100 iridium and 50 photon less three equal costs of 30 and 10 leave 10 and 20, which is
        // too little iridium for the fourth tower.
        Assert.Equal(new[] {10f, 20f}, new[] {resources.Iridium, resources.Photon});
    }

    [Fact]
    public void PreviewIsDeniedOnAWallOffADepositAndWithoutStock()
    {
        Play.Start("button StartGame", "mouse 6.5 0.5", "key Alpha1", "wait 0.02", "click");
        var tower = Play.One<AttackTower.AttackTower>();
        Assert.Equal((TowerState.DENY_BUILT, 0f), (tower.towerState, RangeCircle(tower).color.a));
        Assert.Single(Play.All<AttackTower.AttackTower>());
        Play.Then("mouse 1.5 2.5", "key Alpha4", "wait 0.02");
        var drill = Play.One<Generator>();
        Assert.Equal(("Drill denied", 2), (drill.GetComponent<SpriteRenderer>().sprite.name, drill.animator.GetInteger("state")));
        Play.Then("mouse 2.5 3.5", "wait 0.02");
        Assert.Equal(Generator.GeneratorState.ALLOW_BUILT, drill.generatorState);
        // This leaves 5 of the 50 photon, so the same allowed spot turns denied on the next frame.
        Play.One<ResourceManager>().RemovePhoton(45);
        Play.Then("wait 0.02", "click");
        Assert.Equal(Generator.GeneratorState.DENY_BUILT, drill.generatorState);
        Assert.Single(Play.All<Generator>());
    }

    [Fact]
    public void LeftShiftKeepsThePreviewEscapeDropsItAndKeyThreeWraps()
    {
        Play.Start("button StartGame", "mouse 1.5 2.5", "key Alpha3", "wait 0.02");
        var preview = Play.One<AttackTower.AttackTower>();
        Assert.Equal((TowerType.SHOOT, 0.1f), (preview.towerType, RangeCircle(preview).color.a));
        // The held LeftShift keeps the preview after the click. The preview then sits on the
        // occupied cell and is denied.
        Play.Then("hold LeftShift", "click", "release LeftShift", "wait 0.02");
        var built = Play.All<AttackTower.AttackTower>().Single(t => t.towerState == TowerState.BUILT);
        Assert.Equal((TowerState.DENY_BUILT, 0f), (preview.towerState, RangeCircle(built).color.a));
        Play.Then("key Escape");
        Assert.True(preview == null);
        Assert.Single(Play.All<AttackTower.AttackTower>());
    }
}
