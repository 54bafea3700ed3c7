/*
 * Checks single rules behind the game, with each class deriving from Play so every test gets a
 * fresh scene. Leaderboard tests parse rows and read the manager's lists. Game-rule tests time the
 * tutorial exit, watch the danger level and call the private SpawnLootDQ methods by reflection.
 * Combat tests build a weapon and a combat component by hand, and input tests read the stick and
 * rotation helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the leaderboard job rests on: parsing rows, ranks from offsets, no service.</summary>
public class LeaderboardRules : Play
{
    [Fact]
    public void FillData_ReadsPipeRows_CommaRows_AndKeepsWhatAShortRowHas()
    {
        TM_LeaderboardEntry pipe = new TM_LeaderboardEntry();
        // A pipe row reads as name, score, second value, text, time and rank, with rank as the
        // sixth field.
        pipe.FillData("ACE PILOT|120|3|note|2026-01-02 03:04:05|7");
        Assert.Equal(("ACE PILOT", 120, 3, "note", 7), (pipe.strName, pipe.iVal1, pipe.iVal2, pipe.strVal3, pipe.iRank));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), pipe.time);

        TM_LeaderboardEntry comma = new TM_LeaderboardEntry();
        // A comma row loses its quotes, and empty fields and a missing rank keep the defaults 0
        // and null.
        comma.FillData("\"BOB\",50,,,2026-01-02 03:04:05");
        Assert.Equal(("BOB", 50, 0, null, 0), (comma.strName, comma.iVal1, comma.iVal2, comma.strVal3, comma.iRank));

        TM_LeaderboardEntry shortRow = new TM_LeaderboardEntry();
        // A two-field row still fills name and score without throwing.
        shortRow.FillData("CAT|9");
        Assert.Equal(("CAT", 9), (shortRow.strName, shortRow.iVal1));
    }

    [Fact]
    public void RanksFollowTheRowsOffset_AndTheNearListStartsAtTheTopForAHighRank()
    {
        // P1 to P3 score 15, 25 and 35, so ME with 30 ranks second, and the near list begins at
        // rank 1.
        StartBoard(3);
        TM_LeaderboardManager.SendUpLeaderboardData("ME", 30);
        Do("wait 0.2");
        Assert.Equal(new[] { 1, 2, 3, 4 }, TM_LeaderboardManager.top100LeaderboardEntries.Select(e => e.iRank));
        Assert.Equal(new[] { "P3", "ME", "P2", "P1" }, TM_LeaderboardManager.nearPlayerLeaderboardEntries.Select(e => e.strName));
        Assert.Equal(1, TM_LeaderboardManager.nearPlayerLeaderboardEntries[0].iRank);
    }

    [Fact]
    public void WithNoService_TheBoardIsEmpty_AndNothingThrows()
    {
        // Binding port 0 gets a free port, and stopping the listener leaves nothing there. Every
        // proxied request is refused, so the board prints only its header.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
        closed.Stop();
        Do("key L", "wait 0.5");
        Assert.Equal("UI_Leaderboards", OnScreen);
        Assert.Equal("board show_top_10\n", Do("board"));
        Assert.Empty(TM_LeaderboardManager.top100LeaderboardEntries);
        NoExceptions();
    }
}

/// <summary>The rules of the run: danger never falls, the loot table of each level, the tutorial's way out.</summary>
public class GameRules : Play
{
    [Fact]
    public void Tutorial_EndsOnLeaving40Units()
    {
        StartRun();
        // At about 12 units/s, 3.2 s covers about 38 units, inside 40, so the tutorial holds. 0.2
        // s more reaches about 41 and ends it.
        Do("axis Horizontal 1", "wait 3.2");
        Assert.True(Game.bTutorialMode);
        Do("wait 0.2");
        Assert.False(Game.bTutorialMode);
    }

    [Fact]
    public void DangerLevel_NeverFalls_WhenTimeIsAdded()
    {
        StartRun();
        LeaveStart();
        WaitUntil(() => Game.TimeRemaining() < 119f, 70f);
        Assert.Equal(2, Game.GetGameDangerQuotient());
        // Three time pickups lift the clock from under 119 s to over 140, yet danger stays at 2.
        Game.SpawnSpecificCollectableAt("collectable_time", Player.transform.position, 3, 0.2f, 0.3f);
        Do("wait 0.5");
        Assert.True(Game.TimeRemaining() > 140f);
        Assert.Equal(2, Game.GetGameDangerQuotient());
    }

    /// <summary>
    /// Snapshots the existing collectables and invokes the level's private SpawnLootDQ with a point
    /// 50 units up and the roll. It returns only the new objects' names without (Clone), so loot
    /// from earlier calls is not counted.
    /// </summary>
    List<string> Loot(int level, int roll)
    {
        HashSet<CollectableComponent> before = new HashSet<CollectableComponent>(All<CollectableComponent>());
        typeof(GameManager).GetMethod("SpawnLootDQ" + level, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Game, new object[] { new Vector3(0f, 50f, 0f), roll });
        return All<CollectableComponent>().Where(c => !before.Contains(c)).Select(c => c.gameObject.name.Replace("(Clone)", string.Empty)).ToList();
    }

    [Fact]
    public void LootTable_OfEachDangerLevel()
    {
        // Each roll picks one band of the level's table. Coin and some time bands spawn a random
        // count, hence the ranges, while the other bands give exactly one item.
        Assert.InRange(Loot(1, 15).Count(n => n == "collectable_coin"), 1, 3);
        Assert.Equal(new[] { "collectable_triangle" }, Loot(1, 16));
        Assert.Equal(new[] { "collectable_square" }, Loot(1, 19));
        Assert.Equal(new[] { "collectable_threesome" }, Loot(1, 20));

        Assert.InRange(Loot(2, 14).Count(n => n == "collectable_coin"), 5, 11);
        Assert.Equal(new[] { "collectable_circle" }, Loot(2, 17));
        Assert.Equal(new[] { "collectable_time" }, Loot(2, 20));

        Assert.InRange(Loot(3, 12).Count(n => n == "collectable_coin"), 15, 24);
        Assert.Equal(new[] { "collectable_circle" }, Loot(3, 16));
        Assert.Equal(new[] { "collectable_threesome" }, Loot(3, 19));
        Assert.InRange(Loot(3, 20).Count(n => n == "collectable_time"), 1, 2);

        Assert.InRange(Loot(4, 12).Count(n => n == "collectable_coin"), 35, 49);
        Assert.Equal(new[] { "collectable_triangle" }, Loot(4, 13));
        Assert.Equal(new[] { "collectable_threesome" }, Loot(4, 17));
        Assert.InRange(Loot(4, 18).Count(n => n == "collectable_time"), 1, 3);
    }
}

/// <summary>The combat rules: weapon bursts and cooldown, the combat veto, the altitudes enemies are hit at.</summary>
public class CombatRules : Play
{
    [Fact]
    public void Weapon_FirstPullFiresOnce_ThenBurstsSpread_AndCooldownRefusesPulls()
    {
        TM_Weapon weapon = new GameObject("Turret").AddComponent<TM_Weapon>();
        weapon.transform.position = new Vector3(500f, 500f, 0f);
        weapon.Prefab_Projectile = EnemyShot;
        weapon.ShotsPerBurst = 3;
        weapon.DelayBetweenShots = 0.1f;
        weapon.CooldownTime = 1f;
        weapon.AnglesToFireMultipleProjectilesFrom = new List<float> { 20f };
        Func<int> fired = () => Shots(Scene.LayerEnemyProjectile).Length;

        // Counts rise by two per shot. The first pull fires one shot (2), and a pull at 0.5 s
        // falls inside the 1 s cooldown and is refused. At 1.1 s a pull fires at once (4), and two
        // more shots 0.1 s apart reach 8.
        weapon.StartBurst();
        Do("wait 0.5");
        Assert.Equal(2, fired());
        weapon.StartBurst();
        Do("wait 0.1");
        Assert.Equal(2, fired());
        Do("wait 0.5");
        weapon.StartBurst();
        Assert.Equal(4, fired());
        Do("wait 0.35");
        Assert.Equal(8, fired());
    }

    [Fact]
    public void CombatComponent_RunsEveryHitFunction_AndOneFalseVetoes()
    {
        TM_CombatComponent cc = new GameObject("Target").AddComponent<TM_CombatComponent>();
        int calls = 0;
        Func<TM_Projectile, bool> no = p => { calls++; return false; };
        // The same delegate is added twice. A final count of 2 fits the duplicate being kept once
        // and both remaining functions running, and the one false makes the hit false.
        cc.AddOnHitFunction(no);
        cc.AddOnHitFunction(no);
        cc.AddOnHitFunction(p => { calls++; return true; });
        Assert.False(cc.OnHitByProjectile(Shoot(EnemyShot, new Vector3(500f, 0f, 0f))));
        Assert.Equal(2, calls);
    }

    [Fact]
    public void Enemies_AreHitOnlyAtTheirAltitude_OrByNegativeAltitude()
    {
        EnemyAI bat = Spawn<EnemyAI>("prefabs/enemy_flying_bat", new Vector3(500f, 0f, 0f));
        EnemyAI spider = Spawn<EnemyAI>("prefabs/enemy_ground_spider", new Vector3(-500f, 0f, 0f));
        TM_Projectile Shot(int altitude) => Shoot(JetShot, new Vector3(0f, 500f, 0f), altitude);
        // The bat is hit only at altitude 1, and the spider at 0 or -1. After 0.05 s the spider is
        // destroyed, while the bat survives a single jet shot.
        Assert.False(bat.OnHitByProjectile(Shot(0)));
        Assert.True(bat.OnHitByProjectile(Shot(1)));
        Assert.False(spider.OnHitByProjectile(Shot(1)));
        Assert.True(spider.OnHitByProjectile(Shot(0)));
        Assert.True(spider.OnHitByProjectile(Shot(-1)));
        Do("wait 0.05");
        Assert.True(spider == null);
        Assert.True(bat != null);
    }
}

/// <summary>Input and maths helpers the ship rests on.</summary>
public class InputRules : Play
{
    [Fact]
    public void Sticks_HaveADeadZone_AndWorldMovementFlipsY()
    {
        // 0.1 and 0.15 lie inside the dead zone and read as zero. 0.3 reads as a unit up, which
        // world movement turns into (0, -1).
        Do("axis Horizontal 0.1", "axis Vertical 0.15", "wait 0.05");
        Assert.Equal(Vector2.zero, TM_InputManager.GetLeftStickNormalized());
        Do("axis Horizontal 0", "axis Vertical 0.3", "wait 0.05");
        Assert.Equal(new Vector2(0f, 1f), TM_InputManager.GetLeftStickNormalized());
        Assert.Equal(new Vector2(0f, -1f), TM_InputManager.GetLeftStickNormalizedForWorldMovement());
    }

    [Fact]
    public void Rotate2DVector_TurnsCounterclockwise()
    {
        // Angles are in degrees, and positive ones turn counterclockwise, so (1, 0) by 90 gives
        // (0, 1).
        Vector2 v = TM_Utilities.Rotate2DVector(new Vector2(1f, 0f), 90f);
        Assert.InRange(v.x, -0.01f, 0.01f);
        Assert.InRange(v.y, 0.99f, 1.01f);
        v = TM_Utilities.Rotate2DVector(new Vector2(1f, 0f), -90f);
        Assert.InRange(v.y, -1.01f, -0.99f);
    }
}
