/*
 * Drives a fresh scene through the same typed commands and frame steps that the console uses, then
 * checks the car, the camera, the background plane, the debug panel and the log. Each test asserts
 * on the log lines Scene writes ("posted ...", "spawned ...") or on component state read directly.
 * One test works on NotificationCenter alone and removes what it adds, because that center is
 * shared by every scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own scene. Build clears
    /// Frame's static state first.
    /// </summary>
    private readonly Scene scene = Scene.Build();

    /// <summary>
    /// Counts log lines that start with the given text, such as "posted OnIntroDone".
    /// </summary>
    private int Count(string start) { return scene.Log.Count(l => l.StartsWith(start)); }

    private void Run(params string[] commands)
    {
        foreach (string command in commands)
            scene.Command(command);
    }

    [Fact]
    public void IntroEndsAtGamePlayPositionAndPostsIntroDoneOnce()
    {
        // Five seconds in, the car is still between its start at z -15 and the play position.
        Run("run 5");
        Assert.InRange(scene.Player.transform.position.z, -14, -1);
        Assert.Equal(0, Count("posted OnIntroDone"));

        // By 11 s the intro is over. The extra second checks that OnIntroDone is not posted a
        // second time.
        Run("run 6", "run 1");
        Assert.Equal(Vector3.zero, scene.Player.transform.position);
        Assert.Equal(1, Count("posted OnIntroDone"));
    }

    [Fact]
    public void TiltMovesTheCarUpToTheRoadsEdgeAndTheCameraFollows()
    {
        // After the intro, a tilt of 0.003 leaves x at exactly 0.
        Run("run 11", "tilt 0.003", "run 1");
        Assert.Equal(0, scene.Player.transform.position.x);

        Run("tilt 0.5", "run 2");
        // A tilt of 0.5 for 2 s stops the car at x = 6, and the camera matches it to 2 decimal
        // places. The opposite tilt then stops it at -6.
        Assert.Equal(6, scene.Player.transform.position.x);
        Assert.Equal(6, scene.Controls.GameCamera.transform.position.x, 2);

        Run("tilt -0.5", "run 3");
        Assert.Equal(-6, scene.Player.transform.position.x);
    }

    [Fact]
    public void AccelTurnsBothEnginesOnAndOff()
    {
        PlayerControls controls = scene.Controls;
        Run("accel on");
        Assert.True(controls.Engine.emit && controls.SecondEngine.emit);
        Run("accel off");
        Assert.False(controls.Engine.emit || controls.SecondEngine.emit);
    }

    [Fact]
    public void FirePostsBulletsFromTheGunsWhereTheCarIsNow()
    {
        ParticleSystem left = scene.Controls.LeftFire, right = scene.Controls.RightFire;
        // Run after the intro, so the guns are ahead of the origin (z > 0) when they fire.
        Run("run 11", "fire on");
        Assert.True(left.enableEmission && right.enableEmission && left.transform.position.z > 0);
        Assert.Contains("posted OnSpawnBullets " + left.transform.position + " " + right.transform.position, scene.Log);

        Run("fire off");
        Assert.False(left.enableEmission || right.enableEmission);
    }

    [Fact]
    public void EnemyHitsCostLifeByDirectionAndDestroyTheEnemy()
    {
        Run("run 11");
        GameObject back = scene.Hit("back");
        // A hit from behind costs 25, taking life from 100 to 75. The side hit and the wall
        // together cost 10 more.
        Assert.Equal(75, scene.Controls.PlayerLife);
        GameObject side = scene.Hit("side");
        scene.Hit("wall");
        Assert.Equal(65, scene.Controls.PlayerLife);
        // Both enemies that were hit have their colliders turned off. The wall spawns no
        // explosion, so two are logged.
        Assert.False(back.GetComponent<BoxCollider>().enabled || side.GetComponent<BoxCollider>().enabled);
        Assert.Equal(2, Count("spawned EnemyExplosion(Clone)"));

        // Half a second later, the rear enemy has moved back past z = -2 and the side enemy out
        // past x = 2. By 1.5 s their 1 s DestroyDelay has passed, so both are gone.
        Run("run 0.5");
        Assert.True(back.transform.position.z < -2 && side.transform.position.x > 2);
        Run("run 1");
        Assert.False(back || side);
    }

    [Fact]
    public void BulletsThatBringLifeToZeroDestroyTheCarOnce()
    {
        // 60 damage leaves the car alive. The second 60 destroys it, and the bullet after that
        // does not post or explode again.
        Run("bullet 60");
        Assert.Equal(0, Count("posted OnPlayerDestroyed"));

        Run("bullet 60", "bullet 10");
        Assert.Equal(1, Count("posted OnPlayerDestroyed"));
        Assert.Equal(1, Count("spawned Explosion(Clone)"));
    }

    [Fact]
    public void ExplodedCarFallsAndSplashesOnce()
    {
        // The car falls below y = -6 and spawns one water splash, at y = -6.
        Run("bullet 100", "run 8");
        Assert.True(scene.Player.transform.position.y < -6);
        Assert.Single(scene.Log, l => l.StartsWith("spawned WaterSplash(Clone)") && l.Contains(", -6.00, "));
    }

    [Fact]
    public void PlayAgainBringsBackFullLifeWithTheColliderOffForSixSeconds()
    {
        // The car is destroyed after the intro, and "again" is sent 1 s later.
        Run("run 11", "bullet 100", "run 1", "again");
        Collider collider = scene.Player.GetComponent<Collider>();
        Renderer renderer = scene.Player.GetComponent<Renderer>();
        Assert.Equal(100, scene.Controls.PlayerLife);
        Assert.Equal(Vector3.zero, scene.Player.transform.position);
        Assert.False(collider.enabled || renderer.enabled);

        // The collider is still off at 5.9 s and back on, with the renderer, by 6.1 s.
        Run("run 5.9");
        Assert.False(collider.enabled);
        Run("run 0.2");
        Assert.True(collider.enabled && renderer.enabled);
    }

    [Fact]
    public void PlaneReturnsToItsStartOncePastMinusFive()
    {
        // Steps until x stops falling. Up to then the plane must stay at -5 or above and take less
        // than 5 s. It must pass -4.8 before jumping back to its start.
        float last;
        do
        {
            last = scene.Plane.transform.position.x;
            Assert.True(last >= -5 && Time.time < 5);
            Frame.Step(1 / 60f);
        }
        while (scene.Plane.transform.position.x < last);
        Assert.True(last < -4.8f);
        Assert.Equal(new Vector3(5, -2, 20), scene.Plane.transform.position);
    }

    [Fact]
    public void DestroyedPlayersListenersAreGone()
    {
        // Destroying the car calls OnDestroy on its behaviours. After that, "accel on" no longer
        // reaches PlayerControls, and the engines stay off.
        Object.Destroy(scene.Player);
        Run("run 0.1");
        Assert.False(scene.Player);
        Run("accel on");
        Assert.False(scene.Controls.Engine.emit);
    }

    [Fact]
    public void PostCallsListenersInOrderEvenWhenOneRemovesItself()
    {
        NotificationCenter center = NotificationCenter.defaultCenter;
        NotificationType type = NotificationType.OnIntroDone;
        List<string> calls = new List<string>();
        System.Action<Notification> first = null, second = note => calls.Add("second");
        first = note =>
        {
            calls.Add("first");
            // Removing itself during the post does not skip "second", because the post walks a
            // copy of the list.
            center.removeListener(first, type);
        };
        center.addListener(first, type);
        center.addListener(second, type);

        center.postNotification(new Notification(type));
        center.postNotification(new Notification(type));
        // Removed so that it does not stay on the shared center after this test.
        center.removeListener(second, type);
        Assert.Equal(new[] { "first", "second", "second" }, calls);
    }

    [Fact]
    public void DebugPanelIsHiddenAtStartAndItsButtonsWork()
    {
        // The panel object is inactive once the first frame has run. "fps" toggles the counter on
        // and off, and "heyzap" opens the mediation test suite.
        Assert.False(scene.DebugPanel.gameObject.activeSelf);
        Run("fps");
        Assert.True(scene.DebugPanel.FPSCounter.activeSelf);
        Run("fps");
        Assert.False(scene.DebugPanel.FPSCounter.activeSelf);
        Run("heyzap");
        Assert.True(HeyzapAds.mediationTestSuiteShown);
    }
}
