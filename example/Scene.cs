// The host's part that a Unity scene file and its prefabs hold: the scene and the prefabs, built in
// code, with blank art (no sprites, no clips) and only the components and fields the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Scene
{
    /// <summary>
    /// The layers run from 8 to 14 without gaps; LayerNames gives the name of layer LayerPlayer + i
    /// at index i.
    /// </summary>
    public const int LayerPlayer = 8, LayerPiece = 9, LayerPlayerProjectile = 10, LayerEnemy = 11,
        LayerEnemyProjectile = 12, LayerHex = 13, LayerCollectable = 14;
    static readonly string[] LayerNames = { "Player", "Piece", "PlayerProjectile", "Enemy", "EnemyProjectile", "Hex", "Collectable" };
    /// <summary>
    /// Only these pairs of layers collide. The order within a pair does not matter, because Build
    /// looks up both orders.
    /// </summary>
    static readonly (int, int)[] Touching =
    {
        (LayerPlayerProjectile, LayerEnemy), (LayerPlayerProjectile, LayerHex),
        (LayerEnemyProjectile, LayerPlayer), (LayerEnemyProjectile, LayerPiece), (LayerCollectable, LayerPlayer),
    };
    /// <summary>Seconds a swarm mover keeps one goal around the player before it picks the next.</summary>
    static readonly Vector2 SwarmGoalTime = new Vector2(1f, 3f);

    public GameManager Game;
    public PlayerController Player;
    public UI_Main Main;
    public UI_Leaderboards Leaderboards;
    public TM_UI_Base[] Screens;

    /// <summary>Builds a fresh scene (dropping any earlier one), wakes it as a loaded scene wakes, and runs its first frame.</summary>
    public static Scene Build()
    {
        Host.Clear();
        for (int i = 0; i < LayerNames.Length; i++)
        {
            Host.NameLayer(LayerPlayer + i, LayerNames[i]);
        }
        // Every pair of layers from 0 to 14 is visited once, with b starting at a, and a pair
        // collides only if it is listed in Touching. For example, layers 11 and 10 are visited as
        // (10, 11), which is listed, so enemies and player shots collide. The pair (8, 8) is not
        // listed, so player objects ignore each other, and layer 0 ignores every layer up to 14,
        // itself included.
        for (int a = 0; a <= LayerCollectable; a++)
        {
            for (int b = a; b <= LayerCollectable; b++)
            {
                Physics2D.IgnoreLayerCollision(a, b, Array.IndexOf(Touching, (a, b)) < 0 && Array.IndexOf(Touching, (b, a)) < 0);
            }
        }

        Scene scene = new Scene();
        // Everything sits under one inactive root until it is built, so that every Awake sees the
        // whole scene, as when Unity loads one.
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        scene.BuildScene(root.transform);
        root.SetActive(true);
        // One frame runs before the first command, so Start and the first Update have run;
        // UI_GameOver, for one, turns itself off on its first Update.
        Host.Frame(Program.FrameTime);
        return scene;
    }

    void BuildScene(Transform root)
    {
        GameObject player = Make("Player", root, LayerPlayer);
        // Shared by all three pieces' air guns: speed 40, lifetime 0.8 s, damage 1, which gives a
        // reach of 32 units.
        GameObject jetShot = Projectile("jet_shot", LayerPlayerProjectile, 40f, 0.8f, 1f);
        GameObject shell = TankShell();
        // The pieces go in EShipForm order, square, triangle, circle, because AddShape picks a
        // prefab by (int)shape.
        Player = Add<PlayerController>(player, p => p.Prefab_Pieces = new[] { Piece("square", jetShot, shell), Piece("triangle", jetShot, shell), Piece("circle", jetShot, shell) });
        Add<TM_CombatComponent>(player);
        Add<BoxCollider2D>(player, c => c.size = new Vector2(1.5f, 1.5f));
        Add<CircleShadowComponent>(Make("Shadow", player.transform), s => s.fShadowCasterHeight = 5f);
        // Speed 0, so the beam does not travel. DontDestroyOnHit keeps it alive through hits while
        // it deals damage every 0.1 s, and altitude 1 matches the jet's air shots.
        GameObject beam = Projectile("laser_beam", LayerPlayerProjectile, 0f, 1.5f, 3f);
        Add<MeshRenderer>(beam);
        // The box spans the beam's one-unit mesh, so TM_Weapon's scale makes it the beam's length.
        beam.GetComponent<BoxCollider2D>().size = Vector2.one;
        TM_Projectile beamShot = beam.GetComponent<TM_Projectile>();
        beamShot.DontDestroyOnHit = true;
        beamShot.DamageEveryThisOften = 0.1f;
        beamShot.iFakeAltitude = 1;
        // A child of the player, with a cooldown of 1 s. PlayerController points it along the
        // ship's facing each Update and fires it once enough enemy shots have been blocked.
        Player.LaserWeapon = Weapon(Make("Laser", player.transform), beam, 1, 1f);
        Player.LaserWeapon.weaponType = E_TM_WeaponType.beam;

        GameObject camera = Make("Main Camera", root);
        // An orthographic size of 20 shows 40 units from the bottom of the screen to the top.
        Add<Camera>(camera, c => c.orthographicSize = 20f);
        Add<EvlatroCameraController>(camera, c => c.trackingObject = Player);

        GameObject background = Make("Background", root);
        Add<SpriteRenderer>(background);
        Add<BackgroundScrollerManagerThing>(background);
        // PlayerController reads input only through TM_InputManager's static methods.
        Add<TM_InputManager>(Make("TM_InputManager", root));

        // The object's name has to stay "GameManager": PlayerController and UI_GameOver find it
        // with GameObject.Find by that name in Awake.
        Game = Add<GameManager>(Make("GameManager", root), g =>
        {
            g.color_Sky = new Color(0.4f, 0.65f, 0.95f);
            g.color_Ground = new Color(0.35f, 0.3f, 0.2f);
            g.Prefab_TreasureLoc = TreasureSite();
            g.Prefab_GoldDebris = Debris("gold_debris", 5f, 15f, 1.5f);
            g.thePlayer = Player;
        });

        // These five HUD texts are the ones Program's "show" report reads.
        Main = Screen<UI_Main>("UI_Main", root);
        Main.textTimer = Text("Timer", Main.transform);
        Main.textScore = Text("Score", Main.transform);
        Main.textShape = Text("Shape", Main.transform);
        Main.textWisdom = Text("Wisdom", Main.transform);
        Main.textTimerAdjust = Text("TimerAdjust", Main.transform);
        UI_Menu menu = Screen<UI_Menu>("UI_Menu", root);
        Text("Title", menu.transform).text = "Any key: play   L: leaderboards   Escape: quit";
        UI_HowToPlay howToPlay = Screen<UI_HowToPlay>("UI_HowToPlay", root);
        Text("HowTo", howToPlay.transform).text = "Collect shapes, shift between tank and jet, chase loot. Any key to start.";
        UI_GameOver gameOver = Screen<UI_GameOver>("UI_GameOver", root);
        gameOver.textScore = Text("Score", gameOver.transform);
        gameOver.textName = Text("Name", gameOver.transform);

        Leaderboards = Screen<UI_Leaderboards>("UI_Leaderboards", root);
        // The prefab's three child texts carry the names that Program.Board looks up in each row.
        GameObject rankEntry = Host.Prefab("RankEntry");
        Text("Text_Rank", rankEntry.transform);
        Text("Text_Name", rankEntry.transform);
        Text("Text_Score", rankEntry.transform);
        Leaderboards.prefab_RankEntry = rankEntry;
        Leaderboards.myCanvas = Add<Canvas>(Make("Canvas", Leaderboards.transform));
        Leaderboards.FirstLeaderboardEntryAnchor = Make("Anchor", Leaderboards.transform);
        // The first entry sits at y 300, and each later entry is 30 units further on.
        Leaderboards.FirstLeaderboardEntryAnchor.transform.position = new Vector3(0f, 300f, 0f);
        Leaderboards.fSpaceBetweenEntries = 30f;
        Leaderboards.button_TopScore = Add<Button>(Make("Button_TopScore", Leaderboards.transform));
        Text("Text", Leaderboards.button_TopScore.transform).text = "Top Scores";
        Leaderboards.button_PlayerScore = Add<Button>(Make("Button_PlayerScore", Leaderboards.transform));
        Text("Text", Leaderboards.button_PlayerScore.transform).text = "Near You";
        // Board reports "(loading)" while this object is active.
        Leaderboards.text_Loading = Text("Text_Loading", Leaderboards.transform);
        Leaderboards.text_Loading.text = "Loading...";
        // Program's "click" calls the first active screen in this order, and "show" lists the
        // names of all active ones.
        Screens = new TM_UI_Base[] { Main, menu, howToPlay, gameOver, Leaderboards };

        Prefabs();
    }

    /// <summary>The collectables and enemies that the scripts load from Resources under prefabs/.</summary>
    static void Prefabs()
    {
        // Each collectable is registered under "prefabs/" plus its name. Each grants one of a
        // shape; the threesome grants one of each.
        Collectable("collectable_square", c => c.iSquaresToGrant = 1);
        Collectable("collectable_circle", c => c.iCirclesToGrant = 1);
        Collectable("collectable_triangle", c => c.iTrianglesToGrant = 1);
        Collectable("collectable_threesome", c => { c.iSquaresToGrant = 1; c.iCirclesToGrant = 1; c.iTrianglesToGrant = 1; });
        Collectable("collectable_coin", c => c.iScoreToAdd = 10);
        Collectable("collectable_time", c => c.fTimeToAdd = 10f);

        GameObject debris = Debris("enemy_debris", 3f, 8f, 1f);
        // Speed 12 for 3 s gives a reach of 36 units.
        GameObject shot = Projectile("enemy_shot", LayerEnemyProjectile, 12f, 3f, 1f);
        GameObject spiderShot = Projectile("spider_shot", LayerEnemyProjectile, 10f, 0.8f, 1f);
        // Speed 0 and bLetSomeoneElseMoveMe hand the missile's movement to AIMove_HitPlayer, which
        // chases the player at up to 14 units per second.
        GameObject missile = Projectile("homing_missile", LayerEnemyProjectile, 0f, 6f, 1f);
        missile.GetComponent<TM_Projectile>().bLetSomeoneElseMoveMe = true;
        Add<AIMove_HitPlayer>(missile, m => { m.MaxMoveSpeed = 14f; m.Acceleration = 20f; m.Prefab_Smoke = Debris("smoke", 0.5f, 1.5f, 0.8f); });
        GameObject shell = Projectile("siege_shell", LayerEnemyProjectile, 8f, 2f, 1f);
        // When a siege shell ends it splits into 4 to 6 ordinary enemy shots.
        Add<MoreProjectilesOnDeathComponent>(shell, m => { m.Prefab_SmallerProjectilesToFire = shot; m.MinMax_NumProjectilesToFire = new Vector2(4f, 6f); });

        GameObject bat = Enemy("enemy_flying_bat", EShipForm.triangle, 2f, 10, debris, shot);
        Add<AIMove_Swarm>(bat, m => { m.MaxMoveSpeed = 12f; m.MinMaxTime_NewGoal = SwarmGoalTime; });
        GameObject gunship = Enemy("enemy_purple_gunship", EShipForm.triangle, 6f, 25, debris, shot);
        // Extra shots at -20 and +20 degrees.
        gunship.GetComponent<TM_Weapon>().AnglesToFireMultipleProjectilesFrom = new List<float> { -20f, 20f };
        Add<AIMove_Swarm>(gunship, m => m.MinMaxTime_NewGoal = SwarmGoalTime);
        Add<AIMove_Swarm>(Enemy("enemy_purple_loomer", EShipForm.triangle, 10f, 50, debris, missile), m => { m.MaxMoveSpeed = 6f; m.MinMaxTime_NewGoal = SwarmGoalTime; });
        GameObject purpleBase = Enemy("enemy_purple_base", EShipForm.triangle, 30f, 100, debris, shot);
        // The base spawns 2 to 4 bats, 0.3 s apart.
        Add<SpawnMoreEnemiesComponent>(purpleBase, s => { s.Prefab_MensToSpawn = bat; s.MinMax_NumToSpawn = new Vector2(2f, 4f); s.TimeBetweenSpawns = 0.3f; });
        Add<AIMove_Swarm>(Enemy("enemy_ground_spider", EShipForm.square, 2f, 10, debris, spiderShot), m => { m.MaxMoveSpeed = 8f; m.MinMaxTime_NewGoal = SwarmGoalTime; });
        Hovertank(Enemy("enemy_ground_tank", EShipForm.square, 8f, 50, debris, shot), false);
        // Only the siege tank is limited to moving the way it faces.
        Hovertank(Enemy("enemy_ground_siegetank", EShipForm.square, 12f, 75, debris, shell), true);
        // The last argument makes its box 4 by 4 units instead of 1 by 1.
        GameObject dreadnought = Enemy("enemy_ground_dreadnought", EShipForm.square, 1000f, 1000, debris, shot, 4f);
        Hovertank(dreadnought, false);
        TM_Weapon burst = dreadnought.GetComponent<TM_Weapon>();
        // Bursts of 6 shots, 0.1 s apart, with extra shots at -15 and +15 degrees.
        burst.ShotsPerBurst = 6;
        burst.DelayBetweenShots = 0.1f;
        burst.AnglesToFireMultipleProjectilesFrom = new List<float> { -15f, 15f };
        Add<BossLocationComponent>(dreadnought, b => b.myPointingArrow = Pointer(dreadnought.transform));
    }

    static GameObject Make(string name, Transform parent, int layer = 0)
    {
        GameObject g = new GameObject(name) { layer = layer };
        g.transform.parent = parent;
        return g;
    }

    /// <summary>
    /// The setup runs right after AddComponent. On objects under the inactive root, Awake waits for
    /// activation, so the values set here are already in place when it runs.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> setup = null) where T : Component
    {
        T c = g.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    static T Screen<T>(string name, Transform root) where T : TM_UI_Base => Add<T>(Make(name, root));

    /// <summary>
    /// Texts start empty, which is what Board's empty-name check skips.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(Make(name, parent), t => t.text = string.Empty);

    static GameObject Debris(string name, float minSpeed, float maxSpeed, float lifetime)
    {
        GameObject g = Host.Prefab(name);
        Add<SpriteRenderer>(g);
        // Speed range from minSpeed to maxSpeed, rotation anywhere from -180 to 180, and lifetime
        // in seconds.
        Add<DebrisComponent>(g, d => { d.MinMax_Speed = new Vector2(minSpeed, maxSpeed); d.MinMax_Rotation = new Vector2(-180f, 180f); d.MaxLifetime = lifetime; });
        return g;
    }

    static GameObject Projectile(string name, int layer, float speed, float lifetime, float damage)
    {
        GameObject g = Host.Prefab(name);
        g.layer = layer;
        Add<BoxCollider2D>(g, c => c.size = new Vector2(0.5f, 0.5f));
        // Min and max are equal, so every shot has a fixed speed and lifetime.
        Add<TM_Projectile>(g, p => { p.MinMax_ProjectileSpeed = new Vector2(speed, speed); p.MinMax_Lifetime = new Vector2(lifetime, lifetime); p.fDamage = damage; });
        return g;
    }

    static TM_Weapon Weapon(GameObject g, GameObject projectile, int altitude, float cooldown)
    {
        // One shot per burst, at the given altitude and cooldown.
        return Add<TM_Weapon>(g, w => { w.Prefab_Projectile = projectile; w.iFakeAltitude = altitude; w.CooldownTime = cooldown; w.ShotsPerBurst = 1; });
    }

    /// <summary>The tank's shell ends in a ground explosion: shrapnel, and a ring that clears enemy shots and knocks enemies back.</summary>
    static GameObject TankShell()
    {
        GameObject shell = Projectile("tank_shell", LayerPlayerProjectile, 25f, 0.8f, 2f);
        Add<MoreProjectilesOnDeathComponent>(shell, m =>
        {
            // 3 to 5 pieces of shrapnel at speed 15 for 0.3 s, each reaching about 4.5 units.
            m.Prefab_SmallerProjectilesToFire = Projectile("shrapnel", LayerPlayerProjectile, 15f, 0.3f, 1f);
            m.MinMax_NumProjectilesToFire = new Vector2(3f, 5f);
        });
        // The ring is a child of the shell prefab, so every shell carries it; it clears enemy
        // shots within 12 units while it expands over 0.3 s.
        GameObject ring = Make("GroundExplosion", shell.transform);
        Add<SpriteRenderer>(ring);
        Add<ClearEnemyProjectilesRing>(ring, r => { r.fClearProjectilesRange = 12f; r.RingExpandTime = 0.3f; });
        return shell;
    }

    /// <summary>A piece of the ship: its jet gun shoots the air (altitude 1), its tank gun shells the ground (altitude 0).</summary>
    static GameObject Piece(string shape, GameObject jetShot, GameObject shell)
    {
        GameObject g = Host.Prefab(shape);
        g.layer = LayerPiece;
        // The collider starts disabled. The Piece layer touches only enemy shots, so a piece is
        // hit only while its collider is on.
        Add<BoxCollider2D>(g, c => c.enabled = false);
        Add<TM_CombatComponent>(g);
        Add<ShapeComponent>(g, s =>
        {
            // Air gun cooldown 0.2 s, ground gun cooldown 0.6 s; both are children of the piece.
            s.airWeapon = Weapon(Make("AirWeapon", g.transform), jetShot, 1, 0.2f);
            s.groundWeapon = Weapon(Make("GroundWeapon", g.transform), shell, 0, 0.6f);
        });
        return g;
    }

    static void Collectable(string name, Action<CollectableComponent> grant)
    {
        GameObject g = Host.Prefab(name, "prefabs/" + name);
        g.layer = LayerCollectable;
        Add<CircleCollider2D>(g);
        // Damage 0, so PlayerController consumes the collectable on contact without costing the
        // player time.
        Add<TM_Projectile>(g, p => p.fDamage = 0f);
        // The type is inferred from the Action, so this adds a CollectableComponent.
        Add(g, grant);
    }

    static GameObject Enemy(string name, EShipForm form, float health, int score, GameObject debris, GameObject projectile, float size = 1f)
    {
        // An enemy also takes hits from player shots through its TM_CombatComponent, gives 3 to 5
        // shrapnel on death, has a 0.1 chance of loot and waits 1 to 2.5 s before shooting.
        GameObject g = Host.Prefab(name, "prefabs/" + name);
        g.layer = LayerEnemy;
        Add<BoxCollider2D>(g, c => c.size = new Vector2(size, size));
        Add<TM_CombatComponent>(g);
        Add<EnemyAI>(g, e =>
        {
            e.primaryAttackForm = form;
            e.MaxHealth = health;
            e.iScoreValue = score;
            e.prefab_debrisOnDeath = debris;
            e.MinMax_NumShrapnels = new Vector2(3f, 5f);
            e.ChanceOfLoot = 0.1f;
            e.MinMax_DelayBeforeShoot = new Vector2(1f, 2.5f);
        });
        // The gun sits on the enemy object itself, at altitude 0 with a cooldown of 0.5 s.
        Weapon(g, projectile, 0, 0.5f);
        return g;
    }

    static void Hovertank(GameObject g, bool onlyForward)
    {
        Add<AIMove_Hovertank>(g, m =>
        {
            m.MinMax_TimeInWaitState = new Vector2(1f, 2f);
            m.MinMax_TimeToMoveToGoal = new Vector2(1f, 2f);
            m.MinMax_NewGoalSelectRange = new Vector2(3f, 8f);
            m.MinMax_RotationSpeedWhenIdle = new Vector2(-90f, 90f);
            m.bOnlyMoveInFacingDirection = onlyForward;
        });
    }

    /// <summary>The off-screen pointer: an arrow and a distance text.</summary>
    static SpriteRenderer Pointer(Transform parent)
    {
        GameObject distance = Make("Distance", parent);
        Add<MeshRenderer>(distance);
        Add<TextMeshPro>(distance);
        // The text lives on its own child next to the arrow; only the arrow's renderer is
        // returned.
        return Add<SpriteRenderer>(Make("Arrow", parent));
    }

    static GameObject TreasureSite()
    {
        GameObject hex = Host.Prefab("treasure_hex");
        hex.layer = LayerHex;
        // The Hex layer collides only with player shots.
        Add<BoxCollider2D>(hex, c => c.size = new Vector2(1.4f, 1.4f));
        Add<TM_CombatComponent>(hex);
        // A hex breaks after 6 damage, for example six jet shots or three tank shells.
        Add<BreakableTreasureHex>(hex, h => { h.MaxHealth = 6f; h.Debris_OnExplode = Debris("hex_debris", 3f, 8f, 1f); h.MinMax_NumShrapnels = new Vector2(3f, 5f); });

        GameObject site = Host.Prefab("treasure_site");
        Pointer(site.transform);
        // The site carries the hex prefab and its own pointer; GameManager receives the site as
        // Prefab_TreasureLoc.
        Add<TreasureLocationComponent>(site, t => t.Prefab_BreakableHex = hex);
        return site;
    }
}
