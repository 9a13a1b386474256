/*
 * Covers scene flow and the core's rules through menu buttons, direct damage and timed waits,
 * reading scene names and HUD texts back from the engine.
 */
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class GameTests
{
    [Fact]
    public void MenuButtonsStartTheMapReturnToTheMenuAndQuit()
    {
        Play.Start("button StartGame");
        Assert.Equal("Final Map", Engine.SceneName);
        Engine.LoadScene("WinScene");
        Play.Then("button StartMenu");
        Assert.Equal("StartScene", Engine.SceneName);
        Play.Then("button StopGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CoreShowsItsHealthIsRepairedAndLosesTheGameWhenDestroyed()
    {
        Play.Start("button StartGame", "wait 0.02");
        var core = Play.All<DestroyableObject>().Single(d => d.gameEndsIfDestroyed);
        core.AddDamage(400);
        Play.Then("wait 0.02");
        Assert.Equal("600", core.showHealth.text);
        // Repair is pressed with the mouse at the origin, and the core's health comes back from
        // 600 to 1000.
        Play.Then("mouse 0 0", "button Repair");
        Assert.Equal(1000, core._healthPoints);
        core.AddDamage(1000);
        Play.Then("wait 0.02");
        Assert.Equal("LostScene", Engine.SceneName);
    }

    [Fact]
    public void RepairLeavesABuildingThatIsNotRepairable()
    {
        Play.Start("button StartGame", "mouse 1.5 2.5", "key Alpha1", "click", "wait 0.02");
        var tower = Play.One<AttackTower.AttackTower>().GetComponent<DestroyableObject>();
        tower.AddDamage(100);
        // The mouse still rests on the tower, yet its health stays at 1000 less the 100 damage.
        Play.Then("button Repair");
        Assert.Equal(900, tower._healthPoints);
    }

    [Fact]
    public void RepairStateShowsThePercentOfMaxPlaytimeAndWinsAtIt()
    {
        Play.Start("button StartGame");
        Play.One<GameManager>().maxPlaytime = 4;
        Play.Then("wait 2");
        Assert.Equal("49%", Play.One<GameManager>().showRepairState.text);
        Play.Then("wait 2.1");
        Assert.Equal("WinScene", Engine.SceneName);
    }

    [Fact]
    public void CursorFollowsTheMouseEasedBelowSpeedOne()
    {
        Play.Start("button StartGame", "mouse 3 4", "wait 0.02");
        var cursor = Play.One<CameraMovement>();
        Assert.Equal(new Vector3(3, 4, 0), cursor.transform.position);
        cursor.speed = 0.5f;
        Play.Then("mouse 1 0", "wait 0.02");
        // At speed 0.5 the cursor goes half way from (3, 4) toward (1, 0), which is (2, 2), in one
        // frame. At the default speed it reached the mouse at once.
        Assert.Equal(new Vector3(2, 2, 0), cursor.transform.position);
    }
}
