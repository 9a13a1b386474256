using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GeneratorTests
{
    [Fact]
    public void BuiltDrillAddsIridiumEachSecond()
    {
        ResourceManager manager = null;
        Engine.RegisterScene("drill", () =>
        {
            manager = new GameObject("resources").AddComponent<ResourceManager>();
            manager.startIridium = 10;
            foreach (var name in new[] {"iridium", "photon", "flux"})
            {
                var text = new GameObject(name).AddComponent<UnityEngine.UI.Text>();
                if (name == "iridium") manager.showIridium = text;
                if (name == "photon") manager.showPhoton = text;
                if (name == "flux") manager.showFlux = text;
            }
            var drill = new GameObject("drill");
            drill.AddComponent<SpriteRenderer>();
            var generator = drill.AddComponent<Generator>();
            generator.animator = drill.AddComponent<Animator>();
            generator.generatorState = Generator.GeneratorState.BUILT;
            generator.resourceManager = manager;
            generator.ActivateGenerator();
        });
        Engine.LoadScene("drill");
        for (int i = 0; i < 100; i++) Engine.Frame(0.02f);
        Assert.Equal(12, manager.Iridium, 1);
    }
}
