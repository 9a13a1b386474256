/*
 * Builds a drill (key Alpha4) and a second generator (key Alpha5) from the stock. It then follows
 * the stock, the building counts and the drill's expansion stages as time passes and buttons are
 * pressed.
 */
using System.Linq;
using Utils;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void BuiltGeneratorsProduceEachSecondByStageAndCountsFollowThem()
    {
        Play.Start("button StartGame", "mouse 2.5 3.5", "key Alpha4", "click", "mouse 3.5 0.5", "key Alpha5", "click", "wait 1");
        var resources = Play.One<ResourceManager>();
        Assert.Equal(81.04f, resources.Iridium, 0.01f);
        Assert.Equal(31f, resources.Photon, 0.01f);
        Assert.Equal((1f, 1f), (resources.numberOfDrills, resources.numberOfCells));
        Play.Then("mouse 2.5 3.5", "button Expansion");
        var drill = Play.All<Generator>().Single(g => g.GeneratorType == Generator.Type.IridiumGenerator);
        Assert.Equal(2, drill.ExpansionStage);
        // The mouse was moved onto the drill at (2.5, 3.5) before Expansion was pressed.
        Assert.Equal(1.02f, resources.Photon, 0.01f);
        float before = resources.Iridium;
        Play.Then("wait 1");
        Assert.Equal(2f, resources.Iridium - before, 0.01f);
        drill.GetComponent<DestroyableObject>().AddDamage(1000);
        Play.Then("wait 0.02");
        Assert.Equal(0, resources.numberOfDrills);
    }

    [Fact]
    public void ExpansionStopsWhenTheStockIsShortAndAtTheLastStage()
    {
        // With the starting stock, only the first of the two presses advances the drill.
        Play.Start("button StartGame", "mouse 2.5 3.5", "key Alpha4", "click", "button Expansion", "button Expansion");
        var drill = Play.One<Generator>();
        var resources = Play.One<ResourceManager>();
        Assert.Equal(2, drill.ExpansionStage);
        resources.Iridium = resources.Photon = 1000;
        Play.Then("button Expansion", "button Expansion", "button Expansion");
        Assert.Equal(4, drill.ExpansionStage);
        // Three presses take only 60 and 15 photon, and the stage stops at 4.
        Assert.Equal(1000 - 60 - 15, resources.Photon, 0.01f);
    }
}
