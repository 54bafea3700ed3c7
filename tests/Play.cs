using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene as its user does, through Program's typed commands, and reads what
/// the game's objects hold. What the scripts write to standard error is kept, to look for exceptions.
/// </summary>
public abstract class Play : IDisposable
{
    protected const string BoardUrl = "http://dreamlo.com/lb/YOUR_DREAMLO_PRIVATE_CODE/";
    protected readonly Scene scene;
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter standardError = Console.Error;

    protected Play()
    {
        Console.SetError(errors);
        UnityEngine.Random.InitState(1);
        scene = Scene.Build();
    }

    public void Dispose() => Console.SetError(standardError);

    protected GameManager Game => scene.Game;
    protected PlayerController Player => scene.Player;
    protected string OnScreen => string.Join(",", scene.Screens.Where(s => s.gameObject.activeSelf).Select(s => s.gameObject.name));
    protected string Do(params string[] commands) => string.Concat(commands.Select(c => Program.Run(scene, c)));
    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    protected static TM_Projectile[] Shots(int layer) => All<TM_Projectile>().Where(p => p.gameObject.layer == layer).ToArray();
    protected void NoExceptions() => Assert.DoesNotContain("Exception", errors.ToString());

    protected GameObject EnemyShot => Resources.Load<GameObject>("prefabs/enemy_flying_bat").GetComponent<TM_Weapon>().Prefab_Projectile;
    protected GameObject JetShot => Player.Prefab_Pieces[0].GetComponent<ShapeComponent>().airWeapon.Prefab_Projectile;
    protected GameObject TankShell => Player.Prefab_Pieces[0].GetComponent<ShapeComponent>().groundWeapon.Prefab_Projectile;

    protected static T Spawn<T>(string resource, Vector3 at) => Spawn(Resources.Load<GameObject>(resource), at).GetComponent<T>();

    protected static GameObject Spawn(GameObject prefab, Vector3 at)
    {
        GameObject g = UnityEngine.Object.Instantiate(prefab);
        g.transform.position = at;
        return g;
    }

    /// <summary>A still shot placed on a target, as if it had just flown there.</summary>
    protected TM_Projectile Shoot(GameObject prefab, Vector3 at, int altitude = 0)
    {
        TM_Projectile p = Spawn(prefab, at).GetComponent<TM_Projectile>();
        p.iFakeAltitude = altitude;
        return p;
    }

    /// <summary>From the menu through how-to-play into a run, until the ship has assembled.</summary>
    protected void StartRun()
    {
        Do("key A", "wait 1.2", "key Space");
        Assert.Equal("UI_Main", OnScreen);
        Do("wait 4");
    }

    protected void Shift() => Do("axis LeftTrigger 1", "wait 0.05", "axis LeftTrigger 0", "wait 0.6");

    /// <summary>Leaving 40 units of the start ends the tutorial.</summary>
    protected void LeaveStart() => Do("axis Horizontal 1", "wait 4", "axis Horizontal 0", "wait 0.1");

    protected void Steer(Vector3 to, float closeEnough)
    {
        for (int i = 0; i < 200; i++)
        {
            Vector3 offset = to - Player.vGamePosition;
            if (offset.magnitude < closeEnough) break;
            Do(FormattableString.Invariant($"axis Horizontal {offset.normalized.x}"), FormattableString.Invariant($"axis Vertical {-offset.normalized.y}"),
                FormattableString.Invariant($"wait {Math.Max(0.05f, (offset.magnitude - closeEnough) / 40f)}"));
        }
        Do("axis Horizontal 0", "axis Vertical 0");
    }

    protected void Aim(Vector3 at)
    {
        Vector3 d = (at - Player.vGamePosition).normalized;
        Do(FormattableString.Invariant($"axis Xbox360ControllerRightX {d.x}"), FormattableString.Invariant($"axis Xbox360ControllerRightY {-d.y}"));
    }

    protected void WaitUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.25f) Do("wait 0.25");
    }

    /// <summary>A leaderboard stand-in on a free port, with the game's HTTP requests sent to it as their proxy.</summary>
    protected static LeaderboardService StartBoard(int entries = 0)
    {
        LeaderboardService service = new LeaderboardService(0);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + service.Port);
        using HttpClient client = new HttpClient();
        for (int i = 1; i <= entries; i++)
        {
            client.GetStringAsync(BoardUrl + "add-pipe/P" + i + "/" + (i * 10 + 5) + "/0").Wait();
        }
        return service;
    }

    protected string[] BoardRows => Do("board").Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
}
