/*
 * Builds each scene's objects in code when the engine loads that scene. Register maps the three
 * menu names to a scene holding a single StartScript, and "Final Map" to BuildFinalMap.
 * BuildFinalMap wires the managers, the core, deposits, walls, the building controller and the
 * spawn manager by assigning fields directly. Tower, GeneratorPrefab and Enemy build prefabs
 * through Make, which sets position, parent, sprite and a square collider. Mask turns the layer
 * constants into bitmasks, so the same numbers decide both an object's layer and which masks match
 * it.
 */
using AttackTower;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// The four scenes that src names, built in code as Unity's scene files would hold them: the plainest
/// objects and values that let every job be played. Art is a blank placeholder: a Sprite named after
/// what it shows.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each constant is a bit index for Mask, so it must stay below 32; the masks below depend on
    /// these exact values.
    /// </summary>
    public const int WallLayer = 6, DepositLayer = 7, TowerLayer = 8, GeneratorLayer = 9, CoreLayer = 10, EnemyLayer = 11;

    public static void Register()
    {
        foreach (var menu in new[] {"StartScene", "LostScene", "WinScene"})
        {
            // The lambda runs on every load of the scene, so each load creates a fresh Menu
            // object.
            Engine.RegisterScene(menu, () => Make("Menu").AddComponent<StartScript>());
        }
        Engine.RegisterScene("Final Map", BuildFinalMap);
    }

    private static void BuildFinalMap()
    {
        var camera = Make("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks for, and Game.PressButton relies on
        // Camera.main for the cursor.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Make("Cursor", sprite: "cursor").AddComponent<CameraMovement>();

        var resources = Make("Resource Manager").AddComponent<ResourceManager>();
        resources.startIridium = 100;
        resources.startPhoton = 50;
        resources.showIridium = Label("Iridium");
        resources.showPhoton = Label("Photon");
        resources.showFlux = Label("Flux");
        Make("Game Manager").AddComponent<GameManager>().showRepairState = Label("Repair state");

        // The core sits at the origin with a 2 by 2 collider on CoreLayer, which every deny mask
        // below includes, so nothing can be built on it.
        var core = Make("Core", 0, 0, sprite: "core", layer: CoreLayer, size: 2);
        var coreHealth = core.AddComponent<DestroyableObject>();
        coreHealth.gameEndsIfDestroyed = true;
        coreHealth.repairable = true;
        coreHealth.showHealth = Label("Core health");

        // The centres lie at half-integers, so each 1 by 1 collider covers exactly one grid cell;
        // for example, (2.5, 3.5) spans x 2 to 3 and y 3 to 4.
        foreach (var (x, y) in new[] {(2.5f, 3.5f), (-3.5f, -2.5f), (-4.5f, 2.5f)})
        {
            Make("Iridium deposit", x, y, sprite: "iridium deposit", layer: DepositLayer, size: 1);
        }
        // i runs from -2 to 2, which gives five wall cells along x = 6.5 (y from -1.5 to 2.5) and
        // five along y = 6.5.
        for (int i = -2; i <= 2; i++)
        {
            Make("Wall", 6.5f, i + 0.5f, sprite: "wall", layer: WallLayer, size: 1);
            Make("Wall", i + 0.5f, 6.5f, sprite: "wall", layer: WallLayer, size: 1);
        }

        var building = Make("Building").AddComponent<Building.Building>();
        building.resourceManager = resources;
        // The bullet is a prefab, so scene queries ignore it until it is instantiated; only the
        // shooting tower gets it, and the slow tower gets a beam prefab instead.
        var bullet = Make("Bullet", prefab: true, sprite: "bullet");
        bullet.AddComponent<Bullet>();
        building.availableTowerPrefabs = new[]
        {
            Tower("Shooting tower", TowerType.SHOOT, 4, 30, 10, bullet, null),
            Tower("Slow tower", TowerType.SLOW, 3, 20, 20, null, Make("Slow beam", prefab: true, sprite: "slow beam"))
        };
        building.drillPrefab = GeneratorPrefab("Drill", Generator.Type.IridiumGenerator);
        building.photonGeneratorPrefab = GeneratorPrefab("Photon generator", Generator.Type.PhotonGenerator);
        // Towers are denied on walls, towers, generators and the core. A drill is allowed only
        // over a deposit. A photon generator is denied on deposits as well as on everything a
        // tower is denied on.
        building.denyTowerBuildingLayerMask = Mask(WallLayer, TowerLayer, GeneratorLayer, CoreLayer);
        building.allowIridiumGeneratorLayerMask = Mask(DepositLayer);
        building.denyIridiumGeneratorLayerMask = Mask(WallLayer, TowerLayer, GeneratorLayer, CoreLayer);
        building.denyPhotonGeneratorLayerMask = Mask(WallLayer, DepositLayer, TowerLayer, GeneratorLayer, CoreLayer);

        var spawn = Make("Spawn Manager").AddComponent<SpawnManager>();
        // The spawn points are at (12.5, 0.5) and (0.5, 12.5), beyond the two wall lines.
        spawn.spawnPoints = new[] {Make("Spawn point east", 12.5f, 0.5f), Make("Spawn point north", 0.5f, 12.5f)};
        spawn.target = core;
        spawn.resourceManager = resources;
        spawn.spawnObjects = new[] {Enemy("Enemy", 100), Enemy("Strong enemy", 300)};
        spawn.timeToFirstAttack = 5;
        spawn.attackIntervall = 30;
        spawn.enemiesPerIntervall = 5;
        spawn.spawnRadius = 1;
        spawn.strongAttackerAfter = 4;
    }

    /// <summary>
    /// The arguments give the range and the single iridium and photon cost, and the cost arrays and
    /// upgradeValues each hold one entry.
    /// </summary>
    private static GameObject Tower(string name, TowerType type, float range, float iridium, float photon,
        GameObject bullet, GameObject beam)
    {
        var tower = Make(name, prefab: true, sprite: name, layer: TowerLayer, size: 1);
        tower.AddComponent<DestroyableObject>();
        var script = tower.AddComponent<AttackTower.AttackTower>();
        script.towerType = type;
        // The three sprites differ only by suffix, so Show's output tells built, allowed and
        // denied states apart.
        script.builtTowerSprite = new Sprite(name + " built");
        script.allowTowerSprite = new Sprite(name + " allowed");
        script.denyTowerSprite = new Sprite(name + " denied");
        script.iridiumCosts = new[] {iridium};
        script.photonCosts = new[] {photon};
        script.upgradeValues = new[] {new TowerUpgrade {range = range, damage = 40, attackSpeed = 0.5f, bulletVelocity = 8}};
        // Both children are created through Make with the tower as parent, so their offsets (0, 0)
        // and (0, 0.4) are kept relative to the tower.
        script.rangeCircle = Make("Range circle", sprite: "range circle", parent: tower);
        script.bulletPosition = Make("Bullet position", 0, 0.4f, parent: tower).transform;
        script.bulletPrefab = bullet;
        script.slowCastGameObject = beam;
        return tower;
    }

    private static GameObject GeneratorPrefab(string name, Generator.Type type)
    {
        var prefab = Make(name, prefab: true, sprite: name, layer: GeneratorLayer, size: 1);
        prefab.AddComponent<DestroyableObject>();
        var generator = prefab.AddComponent<Generator>();
        generator.GeneratorType = type;
        generator.animator = prefab.AddComponent<Animator>();
        // The same sprite goes into both the iridium and the photon fields, so one prefab serves
        // whichever GeneratorType is set.
        generator.builtIridiumGenerator = generator.builtPhotonGenerator = new Sprite(name + " built");
        generator.allowIridiumGenerator = generator.allowPhotonGenerator = new Sprite(name + " allowed");
        generator.denyIridiumGenerator = generator.denyPhotonGenerator = new Sprite(name + " denied");
        return prefab;
    }

    private static GameObject Enemy(string name, float health)
    {
        // A 0.8 collider is smaller than one grid cell.
        var enemy = Make(name, prefab: true, sprite: name, layer: EnemyLayer, size: 0.8f);
        enemy.tag = "Enemy";
        // Only walls block the Seeker, so enemy paths route around walls but pass through towers
        // and generators.
        enemy.AddComponent<Seeker>().obstacles = Mask(WallLayer);
        var ai = enemy.AddComponent<EnemyAI>();
        ai.animator = enemy.AddComponent<Animator>();
        ai.targetLayer = Mask(TowerLayer, GeneratorLayer);
        ai.towerLayerMask = Mask(TowerLayer);
        ai.speed = 1.5f;
        ai.attackDamage = 5;
        enemy.AddComponent<Generator>().GeneratorType = Generator.Type.FluxGenerator;
        // Plain enemies get 100 health and strong enemies 300; every other value is shared.
        enemy.AddComponent<DestroyableObject>().healthMaximum = health;
        return enemy;
    }

    private static GameObject Make(string name, float x = 0, float y = 0, bool prefab = false, string sprite = null,
        int layer = 0, float size = 0, GameObject parent = null)
    {
        // The prefab flag has to go to the constructor, because GameObject.prefab is readonly.
        var made = new GameObject(name, prefab) {layer = layer};
        made.transform.position = new Vector3(x, y, 0);
        if (parent != null)
        {
            // The parent's position is added before SetParent, which keeps the world position; a
            // child at (0, 0.4) under a tower at (3, 2) ends at (3, 2.4) and stays offset by (0,
            // 0.4).
            made.transform.position += parent.transform.position;
            made.transform.SetParent(parent.transform);
        }
        if (sprite != null)
        {
            made.AddComponent<SpriteRenderer>().sprite = new Sprite(sprite);
        }
        // A size of 0 adds no collider, as for the managers and labels, so physics queries never
        // see them.
        if (size > 0)
        {
            made.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        }
        return made;
    }

    private static Text Label(string name)
    {
        return Make(name).AddComponent<Text>();
    }

    /// <summary>
    /// Mask(6, 7) gives 64 | 128 = 192; the int result converts to LayerMask on return.
    /// </summary>
    private static LayerMask Mask(params int[] layers)
    {
        int mask = 0;
        foreach (var layer in layers)
        {
            mask |= 1 << layer;
        }
        return mask;
    }
}
