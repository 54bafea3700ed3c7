/*
 * Plays the game end to end. Each test sends commands through Play (keys, stick axes, waits, typed
 * text, clicks), then checks the active screen, the GameManager and player state, and which
 * objects exist. Play's constructor builds a fresh scene for each test and seeds Random with 1.
 * Most tests enter a run with StartRun, end the tutorial with LeaveStart and change form with
 * Shift, so their timings add onto those helpers' waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the game offers, each played as the example's user plays it.</summary>
public class JobTests : Play
{
    [Fact]
    public void Menu_KeyOpensHowToPlay_LOpensLeaderboards_EscapeQuits()
    {
        // A stands for a key that opens how-to-play, L opens the leaderboards, and Escape backs
        // out of either one to the menu. Only Escape on the menu itself sets the quit flag.
        StartBoard();
        Assert.Equal("UI_Menu", OnScreen);
        Do("key A");
        Assert.Equal("UI_HowToPlay", OnScreen);
        Do("key Escape", "key L");
        Assert.Equal("UI_Leaderboards", OnScreen);
        Do("key Escape");
        Assert.Equal("UI_Menu", OnScreen);
        Assert.False(Host.QuitCalled);
        Do("key Escape");
        Assert.True(Host.QuitCalled);
    }

    [Fact]
    public void HowToPlay_IgnoresKeysForASecond_ThenStartsARun()
    {
        // Keys are ignored for the screen's first second. Space at 0.5 s does nothing, while Space
        // at 1.1 s (0.5 + 0.6) starts the run with the full 180 s.
        Do("key A", "wait 0.5", "key Space");
        Assert.Equal("UI_HowToPlay", OnScreen);
        Do("wait 0.6", "key Space");
        Assert.Equal("UI_Main", OnScreen);
        Assert.Equal(180f, Game.TimeRemaining());
    }

    [Fact]
    public void RunStarts_ShapesAssemble_WithBurst_TutorialEndsTenSecondsAfterAShift()
    {
        // Nine collectables appear at the start, assembly ends within 5 s, and its burst leaves at
        // least 50 debris pieces.
        Do("key A", "wait 1.2", "key Space", "wait 0.1");
        Assert.Equal(9, All<CollectableComponent>().Length);
        Assert.Equal("COLLECT SHAPES", scene.Main.textShape.text);
        WaitUntil(() => !Game.bStartGameAssembly, 5f);
        Assert.True(All<DebrisComponent>().Length >= 50);
        Do("wait 1");
        Assert.Contains("shapes=3/3/3", Do("show"));
        Assert.Empty(All<CollectableComponent>());
        Assert.Equal("TANK", scene.Main.textShape.text);

        // The clock is frozen in the tutorial. Shift waits 0.65 s, so after 9 more seconds 9.65 s
        // have passed and the tutorial holds. At 10.15 s it has ended, and the next second takes
        // about 1 s off.
        Shift();
        Do("wait 9");
        Assert.True(Game.bTutorialMode);
        Assert.Equal(180f, Game.TimeRemaining());
        Do("wait 0.5");
        Assert.False(Game.bTutorialMode);
        Assert.Equal("CHASE LOOT", scene.Main.textShape.text);
        Do("wait 1");
        Assert.InRange(Game.TimeRemaining(), 178.8f, 179f);
        NoExceptions();
    }

    [Fact]
    public void Ship_Moves_Shifts_Fires_Aims_AndShieldsChargeTheLaser()
    {
        StartRun();
        Do("axis Horizontal 1", "wait 1", "axis Horizontal 0");
        Assert.InRange(Player.vGamePosition.x, 11.7f, 12.1f);
        Assert.Equal(Player.vGamePosition, Player.transform.position);

        // In the tank form, aiming right and a 0.05 s trigger pull fire nine shells at ground
        // altitude 0, all along +x.
        Do("axis Xbox360ControllerRightX 1", "axis RightTrigger 1", "wait 0.05", "axis RightTrigger 0", "axis Xbox360ControllerRightX 0");
        TM_Projectile[] shells = Shots(Scene.LayerPlayerProjectile);
        Assert.Equal(9, shells.Length);
        Assert.All(shells, p => Assert.Equal(0, p.iFakeAltitude));
        Assert.All(shells, p => Assert.True(p.vDirection.x > 0.99f));

        // Shift makes the triangle and sets the sky background. Stick down then moves the ship up
        // in world y, because world movement flips the vertical axis.
        Shift();
        Assert.Equal(EShipForm.triangle, Player.currentForm);
        Assert.Equal(Game.color_Sky, GameObject.Find("Background").GetComponent<SpriteRenderer>().color);
        Do("axis Vertical -1", "wait 0.5", "axis Vertical 0");
        Assert.InRange(Player.vGamePosition.y, 17.3f, 18.1f);
        Do("wait 1", "axis RightTrigger 1", "wait 0.05", "axis RightTrigger 0");
        TM_Projectile[] shots = Shots(Scene.LayerPlayerProjectile);
        Assert.Equal(9, shots.Length);
        Assert.All(shots, p => Assert.Equal(1, p.iFakeAltitude));
        Assert.All(shots, p => Assert.True(p.vDirection.y > 0.99f));

        // Five shots at the core from the stick's side, up to 24 degrees off it, are blocked by the
        // shielding squares: they cost no time and fire the laser.
        Do("axis Xbox360ControllerRightX 1", "wait 0.2");
        float time = Game.TimeRemaining();
        for (int i = 0; i < 5; i++)
        {
            // i - 2 runs from -2 to 2, so the shots start 4 units out at -24, -12, 0, 12 and 24
            // degrees from +x, the aimed side. They fly back at 12 units/s, which takes about a
            // third of a second each.
            Vector3 from = TM_Utilities.Rotate2DVector(new Vector2(4f, 0f), (i - 2) * 12f);
            TM_Projectile shot = Shoot(EnemyShot, Player.transform.position + from);
            shot.vDirection = -from.normalized;
            shot.fSpeed = 12f;
            Do("wait 0.05");
        }
        Do("wait 0.2");
        // An unchanged clock means no shot got through, since one hit on the triangle costs 10 s.
        Assert.Equal(time, Game.TimeRemaining());
        Assert.Contains(All<TM_Projectile>(), p => p.gameObject.name == "laser_beam(Clone)");

        // The laser points the way the ship last moved and reaches 10 units.
        EnemyAI bat = Spawn<EnemyAI>("prefabs/enemy_flying_bat", Player.transform.position + new Vector3(0f, 9f, 0f));
        Do("wait 0.1");
        Assert.True(bat == null);
        NoExceptions();
    }

    [Fact]
    public void Clock_HitsCostTime_PickupsAddIt_DangerRises_GameEndsAtZero()
    {
        StartRun();
        LeaveStart();
        // With the tutorial over, a hit on the tank costs 2 s; adding the 0.05 s the clock ran
        // puts the drop in 2.04 to 2.06. On the triangle the same hit costs 10 s.
        float before = Game.TimeRemaining();
        Shoot(EnemyShot, Player.transform.position);
        Do("wait 0.05");
        Assert.InRange(before - Game.TimeRemaining(), 2.04f, 2.06f);
        Shift();
        before = Game.TimeRemaining();
        Shoot(EnemyShot, Player.transform.position);
        Do("wait 0.05");
        Assert.InRange(before - Game.TimeRemaining(), 10.04f, 10.06f);
        Assert.Equal("-10 seconds", scene.Main.textTimerAdjust.text);

        before = Game.TimeRemaining();
        Game.SpawnSpecificCollectableAt("collectable_time", Player.transform.position + new Vector3(5f, 0f, 0f), 0.5f);
        Do("wait 0.6");
        // The pickup 5 units off is drawn in and adds 10 s. The clock ran 0.6 s meanwhile, so the
        // net gain is 10 - 0.6 = 9.4.
        Assert.InRange(Game.TimeRemaining() - before, 9.35f, 9.45f);
        Assert.Equal("+10 seconds", scene.Main.textTimerAdjust.text);

        // Danger is 1 at first and 2, with a yellow timer, once about 119 s remain. It is 3 below
        // 89 s and 4 below 29 s, and the run ends once the clock passes zero.
        Assert.Equal(1, Game.GetGameDangerQuotient());
        Do("wait " + (Game.TimeRemaining() - 119f));
        Assert.Equal(2, Game.GetGameDangerQuotient());
        Assert.Equal(Color.yellow, scene.Main.textTimer.color);
        WaitUntil(() => Game.TimeRemaining() < 89f, 40f);
        Assert.Equal(3, Game.GetGameDangerQuotient());
        WaitUntil(() => Game.TimeRemaining() < 29f, 70f);
        Assert.Equal(4, Game.GetGameDangerQuotient());
        Assert.Equal("UI_Main", OnScreen);
        WaitUntil(() => OnScreen != "UI_Main", 40f);
        Assert.Equal("UI_GameOver", OnScreen);
        Assert.True(Game.TimeRemaining() <= 0f);
        NoExceptions();
    }

    [Fact]
    public void Treasure_SiteWithHexesAndBaddies_OnlyGroundShotsBreakHexes_LootDrops_SiteGoes()
    {
        StartRun();
        LeaveStart();
        TreasureLocationComponent site = All<TreasureLocationComponent>().Single();
        BreakableTreasureHex[] hexes = All<BreakableTreasureHex>();
        Assert.Equal(5, hexes.Length);
        Assert.True(All<EnemyAI>().Length >= 9);

        // A jet shot at altitude 1 on a hex neither breaks it nor is consumed, since hexes take
        // only ground shots.
        TM_Projectile jetShot = Shoot(JetShot, hexes[0].transform.position, 1);
        Do("wait 0.1");
        Assert.True(jetShot != null);
        Assert.Equal(5, All<BreakableTreasureHex>().Length);

        // The triangle flies within 10 units of the site, and the second Shift returns to the tank
        // to shoot the hexes.
        Shift();
        Steer(site.transform.position, 10f);
        Shift();
        int score = Game.Score();
        bool sawLoot = false;
        Do("axis RightTrigger 1");
        // Holds the trigger for up to 60 passes of 0.25 s, each aiming at the first hex still
        // standing, until the destroyed site compares equal to null. Loot is noted whenever it
        // appears, because pickups fly to the ship and vanish.
        for (int i = 0; i < 60 && site != null; i++)
        {
            BreakableTreasureHex next = hexes.FirstOrDefault(h => h != null);
            if (next != null) Aim(next.transform.position);
            Do("wait 0.25");
            sawLoot |= All<CollectableComponent>().Length > 0;
        }
        Do("axis RightTrigger 0", "wait 3");
        Assert.True(site == null);
        Assert.All(hexes, h => Assert.True(h == null));
        Assert.True(sawLoot);
        Assert.True(Game.Score() > score);
        NoExceptions();
    }

    [Fact]
    public void Enemies_FireAtTheirOwnForm_DieOnceWithScoreAndDebris_BigOnesDropBonusLoot()
    {
        StartRun();
        LeaveStart();
        // While the ship is a tank, the bat keeps more than 4 units off and fires nothing, so the
        // clock falls only by the 3 s that passed.
        EnemyAI bat = Spawn<EnemyAI>("prefabs/enemy_flying_bat", Player.transform.position + new Vector3(5f, 0f, 0f));
        float before = Game.TimeRemaining(), nearest = float.MaxValue;
        Do("wait 2");
        for (int i = 0; i < 4; i++)
        {
            Do("wait 0.25");
            nearest = System.Math.Min(nearest, (bat.transform.position - Player.transform.position).magnitude);
        }
        Assert.True(nearest > 4f, $"the bat came within {nearest} of the ship");
        Assert.Empty(Shots(Scene.LayerEnemyProjectile));
        Assert.InRange(before - Game.TimeRemaining(), 2.9f, 3.1f);
        before = Game.TimeRemaining();
        // After the Shift, 3 s of clock plus at least one 10 s hit makes the drop exceed 13 s.
        Shift();
        Do("wait 3");
        Assert.True(before - Game.TimeRemaining() > 13f);

        int score = Game.Score();
        int debris = All<DebrisComponent>().Length;
        // Three altitude-1 jet shots kill the bat once, giving exactly 10 points and three to five
        // debris pieces.
        for (int i = 0; i < 3; i++) Shoot(JetShot, bat.transform.position, 1);
        Do("wait 0.05");
        Assert.True(bat == null);
        Assert.Equal(score + 10, Game.Score());
        Assert.InRange(All<DebrisComponent>().Length - debris, 3, 5);

        EnemyAI dreadnought = Spawn<EnemyAI>("prefabs/enemy_ground_dreadnought", Player.transform.position + new Vector3(0f, 30f, 0f));
        Do("wait 0.05");
        int loot = All<CollectableComponent>().Length;
        // A tank shell given 1000 damage kills the dreadnought at once, and it drops ten or more
        // collectables.
        Shoot(TankShell, dreadnought.transform.position).fDamage = 1000f;
        Do("wait 0.05");
        Assert.True(dreadnought == null);
        Assert.True(All<CollectableComponent>().Length - loot >= 10);
        NoExceptions();
    }

    [Fact]
    public void Loot_FliesToThePlayer_GrantsShapesAndScore_AndIsConsumed()
    {
        StartRun();
        int score = Game.Score();
        // Both pickups are gone after 1.1 s. The coin adds 10 points, and the threesome adds one
        // of each shape, taking 3/3/3 to 4/4/4.
        Game.SpawnSpecificCollectableAt("collectable_coin", Player.transform.position + new Vector3(8f, 0f, 0f), 1f);
        Game.SpawnSpecificCollectableAt("collectable_threesome", Player.transform.position - new Vector3(8f, 0f, 0f), 1f);
        Do("wait 0.1");
        Assert.Equal(2, All<CollectableComponent>().Length);
        Do("wait 1");
        Assert.Empty(All<CollectableComponent>());
        Assert.Equal(score + 10, Game.Score());
        Assert.Contains("shapes=4/4/4", Do("show"));
    }

    [Fact]
    public void GameOver_KillsWithoutScoring_ClearsSites_HidesPlayer_TakesAName()
    {
        LeaderboardService service = StartBoard();
        StartRun();
        LeaveStart();
        Assert.NotEmpty(All<TreasureLocationComponent>());
        // The clock is run below 1 s, capped at 200 s. The bat spawned then outlives the run, and
        // game over removes it without scoring, clears sites, hexes and shots, and hides the ship.
        WaitUntil(() => Game.TimeRemaining() < 1f, 200f);
        Spawn<EnemyAI>("prefabs/enemy_flying_bat", Player.transform.position + new Vector3(5f, 0f, 0f));
        int score = Game.Score();
        Do("wait 3");
        Assert.Equal("UI_GameOver", OnScreen);
        Assert.Equal(score, Game.Score());
        Assert.Empty(All<EnemyAI>());
        Assert.Empty(All<TreasureLocationComponent>());
        Assert.Empty(All<BreakableTreasureHex>());
        Assert.Empty(All<TM_Projectile>());
        Assert.False(Player.gameObject.activeSelf);

        // Return with no name is ignored. Backspace drops the E of ACE, while spaces, the slash
        // and the question mark are kept, giving ACY PILOT/2?.
        Do("key Return");
        Assert.Equal("UI_GameOver", OnScreen);
        Do("type ACE", "key Backspace", "type Y PILOT/2?");
        UI_GameOver gameOver = GameObject.Find("UI_GameOver").GetComponent<UI_GameOver>();
        Assert.Equal("ACY PILOT/2?", gameOver.textName.text);
        Assert.Equal("Score\n" + score, gameOver.textScore.text);
        Do("key Return", "wait 0.2");
        Assert.Equal("UI_Leaderboards", OnScreen);
        Assert.Equal("ACY PILOT/2?", Game.strPlayerHighScoreName);
        Assert.Equal(new[] { "1 ACY PILOT/2? " + score + " *" }, BoardRows);
        NoExceptions();
    }

    [Fact]
    public void Leaderboards_ShowTheNewEntryHighlighted_Page_NearPlayer_BackToMenu()
    {
        LeaderboardService service = StartBoard(30);
        Do("key L", "wait 0.2");
        Assert.StartsWith("1 P30 305", BoardRows[0]);
        Do("key Escape");

        StartRun();
        LeaveStart();
        // Entries Pi score i*10+5. Twenty-six coins of 10 give 260, which falls between P26's 265
        // and P25's 255, so this is sixth place: index 5 of a 15-row page, with the next page
        // starting at rank 16.
        Game.SpawnSpecificCollectableAt("collectable_coin", Player.transform.position, 26, 0.5f, 1f);
        Do("wait 1.1");
        Assert.Equal(260, Game.Score());
        WaitUntil(() => OnScreen == "UI_GameOver", 200f);
        Do("type ACE", "key Return", "wait 0.2");
        string[] rows = BoardRows;
        Assert.Equal(15, rows.Length);
        Assert.Equal("6 ACE 260 *", rows[5]);
        Assert.Single(rows, r => r.EndsWith("*"));

        Do("key RightArrow", "wait 0.1");
        Assert.StartsWith("16 ", BoardRows[0]);
        Do("key LeftArrow", "wait 0.1");
        Assert.StartsWith("1 ", BoardRows[0]);
        // The near-player list starts at rank 2, which puts the player, at rank 6, in the fifth
        // row.
        Do("click ShowPlayerScores", "wait 0.1");
        rows = BoardRows;
        Assert.StartsWith("2 ", rows[0]);
        Assert.Equal("6 ACE 260 *", rows[4]);
        Do("key Escape");
        Assert.Equal("UI_Menu", OnScreen);
        NoExceptions();
    }

    [Fact]
    public void SecondRun_StartsClean_WithAWorkingShip()
    {
        StartBoard();
        StartRun();
        LeaveStart();
        Game.SpawnSpecificCollectableAt("collectable_coin", Player.transform.position, 3, 0.5f, 1f);
        Do("wait 1.1");
        WaitUntil(() => OnScreen == "UI_GameOver", 200f);
        Do("type ACE", "key Return", "wait 0.2", "key Escape");
        Assert.Equal("UI_Menu", OnScreen);

        // After a finished run the next one starts fresh, with the ship shown, score 0, the
        // tutorial on and three of each shape. The ship then moves and fires nine shots as before.
        StartRun();
        Assert.True(Player.gameObject.activeSelf);
        Assert.Equal(0, Game.Score());
        Assert.True(Game.bTutorialMode);
        Assert.Contains("shapes=3/3/3", Do("show"));
        Assert.Equal(9, All<ShapeComponent>().Length);
        Do("axis Horizontal 1", "wait 1", "axis Horizontal 0", "axis RightTrigger 1", "wait 0.05", "axis RightTrigger 0");
        Assert.InRange(Player.vGamePosition.x, 11.7f, 12.1f);
        Assert.Equal(9, Shots(Scene.LayerPlayerProjectile).Length);
        NoExceptions();
    }
}
