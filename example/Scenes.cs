/*
 * Builds the game's scenes in code for EngineLoop, wiring their fields the way saved scenes would.
 * Register stores the cloud address and registers the builders, so it must run before any scene
 * loads. BuildLoading wires the loading screen's private fields through reflection and makes a
 * World prefab whose CloudSession reads the stored address. BuildGame first makes the prefabs
 * (projectiles, thrown object, pickup, level, bot) and then the scene objects, handing those
 * prefabs to GameController and LevelController. Each character gets 41 weapon slots. Their stats
 * come from Arsenal or a melee default, and IsThrowable decides which slots hold throwable
 * variants.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.CrossPlatformInput;
using WeaponType = Weapon.WeaponType;

/// <summary>
/// The engine's part: builds the game's scenes in code and wires their fields as the editor's scenes
/// would. Art is left out: a model is an empty object.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Walls are put on this layer. The masks built from it, 1 &lt;&lt; 8 = 256, go to
    /// LevelController.WallsOnly and PickUpWeapon.wallsOnly.
    /// </summary>
    public const int WallsLayer = 8;
    /// <summary>
    /// The number of weapon slots, 0 to 40. A slot id indexes every per-weapon array: pickup
    /// models, canSpawn, canRotate and each character's weapons.
    /// </summary>
    public const int WeaponCount = 41;
    /// <summary>
    /// Read only when the Loading scene is built, so a later Register affects only later loads of
    /// that scene.
    /// </summary>
    static string cloudUrl;

    /// <summary>Ranged weapons and named melee weapons by slot; a slot after a weapon is its throwable variant.</summary>
    static readonly Dictionary<int, (string name, WeaponType type, int mag, int pellets, int burst, float delay, float force)> Arsenal =
        new Dictionary<int, (string, WeaponType, int, int, int, float, float)>
        {
            // Tuple order is name, type, magazine size, bullets per shot, burst, delay between
            // shots, throw force. A slot missing here and not throwable, such as 8, gets Spec's
            // default "Melee 8".
            [0] = ("Pistol", WeaponType.PhysicalBullets, 8, 1, 1, 0.3f, 30),
            [2] = ("Shotgun", WeaponType.PhysicalBullets, 4, 5, 1, 0.8f, 25),
            [4] = ("Disk Thrower", WeaponType.PhysicalBullets, 5, 1, 1, 0.5f, 20),
            [6] = ("Katana", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [10] = ("Bottle", WeaponType.melee, 3, 1, 1, 0.5f, 0),
            [16] = ("Golf club", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [20] = ("Fists", WeaponType.melee, 9999, 1, 1, 0.5f, 0),
            [21] = ("Machine gun", WeaponType.PhysicalBullets, 30, 1, 3, 0.3f, 30),
            [23] = ("Crossbow", WeaponType.PhysicalBullets, 3, 1, 1, 1f, 35),
            [25] = ("Sword", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [27] = ("Rapier", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [29] = ("Axe", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [31] = ("AK", WeaponType.PhysicalBullets, 30, 1, 3, 0.3f, 30),
            [33] = ("Gikata", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [35] = ("Masters katana", WeaponType.melee, 5, 1, 1, 0.5f, 0),
            [37] = ("Hammer", WeaponType.PhysicalBullets, 3, 1, 1, 0.5f, 20),
            [39] = ("Shield", WeaponType.melee, 5, 1, 1, 0.5f, 0),
        };

    /// <summary>Scene 0 is "Loading"; the world prefab's CloudSession reads the cloud at cloudUrl.</summary>
    public static void Register(string url)
    {
        cloudUrl = url;
        // Registration order sets the build indices: Loading is 0, Game is 1 and Menu is 2. The
        // Menu builder adds nothing, so loading Menu gives an empty scene.
        EngineLoop.RegisterScene("Loading", BuildLoading);
        EngineLoop.RegisterScene("Game", BuildGame);
        EngineLoop.RegisterScene("Menu", () => { });
    }

    public static bool IsThrowable(int id)
    {
        // Below 20, odd slots are throwable, each the variant of the even slot before it. Slot 20
        // is never throwable. Above 20 the parity flips, so 21 (Machine gun) is not throwable and
        // 22 is. For example, 7 gives true (thrown Katana), 0 gives false and 40 gives true
        // (thrown Shield).
        return id != 20 && (id < 20 ? id % 2 == 1 : id % 2 == 0);
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set before localPosition, so x, y, z are relative to the parent, or world
        // positions when there is none.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject Hidden(string name, Transform parent = null)
    {
        var go = Obj(name, parent);
        // A scene load wakes only objects that are active in the hierarchy, so this object's
        // scripts get no Awake or OnEnable at load.
        go.SetActive(false);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static void SetPrivate(object target, string field, object value)
    {
        // Searches only the runtime type's own non-public instance fields. A misspelled name makes
        // GetField return null, and the SetValue call then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void BuildLoading()
    {
        var panel = Obj("LoadingPanel");
        var text = Obj("CharText").AddComponent<Text>();
        var screen = Obj("LoadingScreen").AddComponent<LoadingScreen>();
        SetPrivate(screen, "loadingPanel", panel);
        SetPrivate(screen, "charText", text);
        // The loading screen is given the same book id that CloudSession shares, "balance".
        SetPrivate(screen, "bookId", CloudSession.CloudBalanceId);
        Obj("InitFix").AddComponent<InitFix>();
        // As a prefab, World and its CloudSession are never woken themselves; InitWorld is handed
        // the prefab through its prefab field.
        var world = EngineLoop.Prefab(Obj("World"));
        world.AddComponent<CloudSession>().url = cloudUrl;
        Obj("InitWorld").AddComponent<InitWorld>().prefab = world;
    }

    static void BuildGame()
    {
        // A single named clip serves as the fire sound for every weapon of the player and the bot.
        var shot = new AudioClip { name = "shot" };
        var hit = EngineLoop.Prefab(Obj("HitParticles"));
        var blood = EngineLoop.Prefab(Obj("Blood"));
        var bullet = Projectile("Bullet", hit, blood);
        // Both projectiles share the hit and blood prefabs. Only the hammer one also carries a
        // Hammer component.
        var hammer = Projectile("HammerProjectile", hit, blood);
        hammer.AddComponent<Hammer>();
        var thrown = Thrown();
        var pickup = Pickup();
        var weaponPoints = new List<GameObject>();
        var botPoints = new List<GameObject>();
        var level = Level(weaponPoints, botPoints);

        Obj("sndDie").AddComponent<AudioSource>();
        var player = Character("Player", false, shot, bullet, hammer, thrown);
        // The bot is built like the player and then marked as a prefab, so it sits in
        // LevelController.BotPrefabs instead of in the scene.
        var bot = EngineLoop.Prefab(Character("Bot", true, shot, bullet, hammer, thrown));

        var gc = Obj("GameController").AddComponent<GameController>();
        gc.player = player.transform;
        gc.playerController = player.GetComponent<PlayerController>();
        // The back-reference lets the player's controller reach the game controller.
        gc.playerController.gameController = gc;
        gc.playerWeapons = player.GetComponent<WeaponController>();
        gc.ScoreText = Obj("ScoreText").AddComponent<Text>();
        gc.KillCounterText = Obj("KillCounterText").AddComponent<Text>();
        gc.LiveIcons = new[] { Obj("Life1"), Obj("Life2"), Obj("Life3") };
        // The end screens start hidden, and Program names the end screen by checking which of them
        // is active.
        gc.ScreenWin = Hidden("ScreenWin");
        gc.ScreenLose = Hidden("ScreenLose");
        gc.ScreenSuperReward = Hidden("ScreenSuperReward");
        gc.ShowTheseButtonsAfterTime = new[] { Hidden("BtnMenu"), Hidden("BtnReplay") };
        gc.joystick = Obj("Joystick").AddComponent<Joystick>();
        gc.PickUpItemsButton = Obj("PickUpButton");
        gc.BloodPrefab = blood;
        Obj("PauseButton").AddComponent<PauseAds>();

        var lc = Obj("LevelController").AddComponent<LevelController>();
        lc.player = player;
        // There is a single level entry, index 0, whose prefab holds the spawn points gathered
        // above.
        lc.levelInfos = new[] { new LevelController.LevelInfo { levelPrefab = level, weaponsCanSpawnHere = weaponPoints, botsSpawnPoints = botPoints } };
        lc.WeaponSpawnPrefab = pickup;
        lc.WeaponSpawnPoints = new List<GameObject>();
        lc.MinRadiusBetweenWeapons = 4;
        lc.BotPrefabs = new[] { bot };
        lc.Bots = new List<GameObject>();
        lc.MinRadiusToBot = 100;
        // Only the walls layer, mask 256.
        lc.WallsOnly = 1 << WallsLayer;
        // LevelController is given the same win and lose objects as GameController, so either one
        // showing a screen is visible to both.
        lc.WinScreen = gc.ScreenWin;
        lc.LoseScreen = gc.ScreenLose;
        Obj("initiate").AddComponent<initiate>();

        var icon = Obj("FireIcon").AddComponent<FireIconVisualizator>();
        icon.image = icon.gameObject.AddComponent<Image>();
        icon.sprites = new Sprite[5];
        // One sprite for each WeaponType value 0 to 4, named by the enum's ToString, because
        // FireIconVisualizator indexes sprites by (int)type.
        for (int i = 0; i < icon.sprites.Length; i++) icon.sprites[i] = new Sprite { name = ((WeaponType)i).ToString() };
        var bonus = Obj("BonusMoney").AddComponent<BonusMoneyForKillVisualize>();
        // The text starts hidden under BonusMoney. AddScore shows it, and its HideByTimer hides it
        // again.
        bonus.text = Hidden("BonusText", bonus.transform).AddComponent<Text>();
        bonus.text.gameObject.AddComponent<HideByTimer>();
        var bleeding = Obj("BloodScreen").AddComponent<BloodScreen>();
        // The overlay starts hidden. BloodScreen.StartBleeding shows it, and its HideByTimer hides
        // it.
        bleeding.overlay = Hidden("BloodOverlay", bleeding.transform);
        bleeding.overlay.AddComponent<HideByTimer>();
    }

    /// <summary>A floor and walls on the walls layer; low cover hides the bot spawn points from each other.</summary>
    static GameObject Level(List<GameObject> weaponPoints, List<GameObject> botPoints)
    {
        var level = EngineLoop.Prefab(Obj("Level1"));
        // Each wall is parented to the level prefab, placed at its center, put on the walls layer
        // and tagged "Wall".
        void Wall(string name, Vector3 center, Vector3 size)
        {
            var wall = Obj(name, level.transform, center.x, center.y, center.z);
            wall.layer = WallsLayer;
            wall.tag = "Wall";
            Box(wall, Vector3.zero, size);
        }
        // With center y -0.5 and height 1, the floor's top is at y 0. The two covers span y 0 to
        // 1.2 and cross at the origin, splitting the 40 by 40 room into quadrants; the outer walls
        // stand at plus or minus 20.
        Wall("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        Wall("CoverX", new Vector3(0, 0.6f, 0), new Vector3(1, 1.2f, 30));
        Wall("CoverZ", new Vector3(0, 0.6f, 0), new Vector3(30, 1.2f, 1));
        Wall("North", new Vector3(0, 2, 20), new Vector3(40, 4, 1));
        Wall("South", new Vector3(0, 2, -20), new Vector3(40, 4, 1));
        Wall("East", new Vector3(20, 2, 0), new Vector3(1, 4, 40));
        Wall("West", new Vector3(-20, 2, 0), new Vector3(1, 4, 40));
        // One bot spawn point per quadrant, at (±12, ±12), so the crossing covers lie between
        // them.
        foreach (var (x, z) in new[] { (12, 12), (-12, 12), (12, -12), (-12, -12) })
            botPoints.Add(Obj("BotSpawn", level.transform, x, 0, z));
        // Eight weapon points, 2 units above the floor.
        foreach (var (x, z) in new[] { (6, 6), (-6, 6), (6, -6), (-6, -6), (14, 5), (-14, -5), (5, 14), (-5, -14) })
            weaponPoints.Add(Obj("WeaponSpawn", level.transform, x, 2, z));
        return level;
    }

    static GameObject Pickup()
    {
        var go = EngineLoop.Prefab(Obj("PickUp"));
        // The trigger's bottom sits at the pickup's origin, since its center is half its height
        // up.
        Box(go, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), true);
        var puw = go.AddComponent<PickUpWeapon>();
        puw.WeaponModels = new GameObject[WeaponCount];
        puw.canSpawn = new bool[WeaponCount];
        puw.canRotate = new bool[WeaponCount];
        for (int i = 0; i < WeaponCount; i++)
        {
            puw.WeaponModels[i] = Obj("model" + i, go.transform);
            // Only slots that are neither Fists nor throwable can spawn as pickups: 0, 2 and so on
            // to 18, then 21, 23 and so on to 39.
            puw.canSpawn[i] = i != 20 && !IsThrowable(i);
            puw.canRotate[i] = i < 20;
        }
        puw.wallsOnly = 1 << WallsLayer;
        return go;
    }

    static GameObject Projectile(string name, GameObject hit, GameObject blood)
    {
        var go = EngineLoop.Prefab(Obj(name));
        go.tag = "Bullet";
        go.AddComponent<Rigidbody>();
        // The projectile's box is not a trigger, unlike the thrown object's box, so it collides
        // physically.
        Box(go, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f));
        var p = go.AddComponent<Projectile>();
        p.HitParticlesPrefab = hit;
        p.HitBloodParticlesPrefab = blood;
        var model = Obj("model", go.transform);
        // The renderer sits on the child model, while the particle system sits on the projectile
        // itself.
        p.rend = model.AddComponent<Renderer>();
        p.partSyst = go.AddComponent<ParticleSystem>();
        return go;
    }

    static GameObject Thrown()
    {
        var go = EngineLoop.Prefab(Obj("Thrown"));
        go.AddComponent<Rigidbody>();
        Box(go, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
        var t = go.AddComponent<ThrowableObject>();
        t.Parts = new Rigidbody[2];
        for (int i = 0; i < t.Parts.Length; i++)
        {
            // The two parts sit at x -0.1 and 0.1. They stay kinematic with their colliders
            // disabled.
            var part = Obj("part" + i, go.transform, i * 0.2f - 0.1f, 0, 0);
            t.Parts[i] = part.AddComponent<Rigidbody>();
            t.Parts[i].isKinematic = true;
            Box(part, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f)).enabled = false;
        }
        return go;
    }

    /// <summary>The player (tag Player) or a bot (tag bot) with an arm that holds every weapon slot.</summary>
    static GameObject Character(string name, bool isBot, AudioClip shot, GameObject bullet, GameObject hammer, GameObject thrown)
    {
        var go = Obj(name);
        // The tags differ in case, "bot" against "Player".
        go.tag = isBot ? "bot" : "Player";
        // The body box spans from the feet, y 0, up to y 2.
        Box(go, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f));
        go.AddComponent<Player>().isBot = isBot;
        if (isBot)
        {
            go.AddComponent<BotController>().animator = go.AddComponent<Animator>();
        }
        else
        {
            go.AddComponent<PlayerController>().player = go.GetComponent<Player>();
            go.AddComponent<FirstPersonController>();
        }
        var wc = go.AddComponent<WeaponController>();
        wc.isBot = isBot;
        // The aiming point, named Camera, is at eye height 1.5. Program aims it with LookAt at a
        // bot's position plus 1.5 up. The weapons hang on Arm, a separate object at the same
        // height.
        wc.armRotator = Obj("Camera", go.transform, 0, 1.5f, 0).transform;
        wc.blinkerAnimator = wc.armRotator.gameObject.AddComponent<Animator>();
        wc.arm = Obj("Arm", go.transform, 0, 1.5f, 0).transform;
        wc.weapons = new Weapon[WeaponCount];
        var triggers = new List<MeleeWeaponTrigger>();
        for (int id = 0; id < WeaponCount; id++)
        {
            // A throwable slot takes the name of the slot before it plus " thrown", with a
            // magazine of 1 and force 15. For example, slot 1 becomes "Pistol thrown" and slot 22
            // becomes "Machine gun thrown".
            var spec = IsThrowable(id)
                ? (Spec(id - 1).name + " thrown", WeaponType.throwable, 1, 1, 1, 0.5f, 15)
                : Spec(id);
            var w = Obj("w" + id, wc.arm).AddComponent<Weapon>();
            (w.weaponName, w.weaponType, w.bulletsMagSize, w.bulletsPerShot, w.bulletsOchered, w.shootDelay, w.weaponGranade_force) = spec;
            w.bulletsInMag = w.bulletsMagSize;
            w.bulletsMag = 2;
            w.weaponGranade_forceH = 4;
            w.isBot = isBot;
            w.hasSound = true;
            w.soundFire = shot;
            w.gameObject.AddComponent<AudioSource>().clip = shot;
            // Throwables fire the Thrown prefab and the slot named "Hammer" fires the hammer
            // projectile. Every other slot, melee ones included, gets the bullet.
            w.bulletPrefab = spec.Item2 == WeaponType.throwable ? thrown : w.weaponName == "Hammer" ? hammer : bullet;
            w.weaponObject = Obj("model", w.transform);
            // The loop runs upwards, so the slot before is already in wc.weapons when its
            // throwable variant links back to it.
            if (id > 0 && IsThrowable(id)) wc.weapons[id - 1].SameButThrowable = w;
            if (w.weaponType == WeaponType.melee)
            {
                var trigger = w.weaponObject.AddComponent<MeleeWeaponTrigger>();
                trigger.weapon = w;
                trigger.isBot = isBot;
                // The melee hit box is a trigger 1 by 1 by 1.5, centered 1 unit ahead of the
                // model.
                trigger.coll = new Collider[] { Box(w.weaponObject, new Vector3(0, 0, 1), new Vector3(1, 1, 1.5f), true) };
                w.meleeAnimator = w.weaponObject.AddComponent<Animator>();
                triggers.Add(trigger);
            }
            wc.weapons[id] = w;
        }
        if (isBot)
        {
            // Only bots get this main trigger. It has no colliders of its own and holds every
            // melee trigger of this character's weapons.
            var main = Obj("MainTrigger", go.transform).AddComponent<MeleeWeaponTrigger>();
            main.BotsMainMWT = true;
            main.isBot = true;
            main.coll = new Collider[0];
            main.MWT = triggers.ToArray();
        }
        return go;
    }

    static (string name, WeaponType type, int mag, int pellets, int burst, float delay, float force) Spec(int id)
    {
        // A slot missing from Arsenal becomes a melee weapon named "Melee " plus its id, with a
        // magazine of 5.
        return Arsenal.TryGetValue(id, out var spec) ? spec : ("Melee " + id, WeaponType.melee, 5, 1, 1, 0.5f, 0);
    }
}
