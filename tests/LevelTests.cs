/*
 * Drives the level through Level.Start and then Level.Play lines, each starting with a number of
 * frames followed by held keys or mouse axes such as X=2, and checks positions, speeds, UI text
 * and tagged objects afterwards. The static helpers look objects up again on every call, so they
 * also see objects rebuilt by a reload or spawned during play. Every test calls Level.Start before
 * its first Play, and helpers like Moved, FireOne and SidewaysBob are sequences of Play calls
 * whose frame counts the assertions depend on.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Plays the level that example/ builds through its line reader and reads the outcome off the real objects.</summary>
public class LevelTests
{
    /// <summary>
    /// Nothing is cached, so after a reload (L) later reads land on the new objects.
    /// </summary>
    static GameObject Find(string tag) => GameObject.FindGameObjectWithTag(tag);

    static Transform Player => Find("Player").transform;

    static PlayerController Controller => Player.GetComponent<PlayerController>();

    /// <summary>
    /// Tests compare this against strings of the form "Ammo:N".
    /// </summary>
    static string AmmoText() => Find("AmmoManager").GetComponent<AmmoManager>().ammoUi.text;

    static GameObject[] Pullables => GameObject.FindGameObjectsWithTag("Pullable");

    /// <summary>
    /// Lets tests count objects tagged "Untagged", such as pooled DestroyByObject copies or live
    /// Grenade objects, by the component they carry.
    /// </summary>
    static GameObject[] Untagged<T>() where T : Component =>
        GameObject.FindGameObjectsWithTag("Untagged").Where(o => o.GetComponent<T>() != null).ToArray();

    /// <summary>
    /// Returns the bot's health as on-screen text, such as "100" or "75".
    /// </summary>
    static string Label(GameObject bot) => bot.GetComponent<Bot_Health>().botHealthText.GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>The largest sideways bob of the camera over a second of the line.</summary>
    static float SidewaysBob(string line) => Enumerable.Range(0, 50).Max(_ => { Level.Play(line); return Math.Abs(Camera.main.transform.localPosition.x); });

    /// <summary>How far ten frames of the keys move the player, once the first frame has set them going.</summary>
    static Vector3 Moved(string keys)
    {
        // The one-frame line sets the keys going before start is read, so the ten-frame line
        // measures only steady movement. For W at walk speed this comes to (0,0,1).
        Level.Play("1 " + keys);
        var start = Player.position;
        Level.Play("10 " + keys);
        return Player.position - start;
    }

    /// <summary>Adds one ammo, fires it and waits out the flight and the fire rate.</summary>
    static void FireOne()
    {
        Level.Play("1 H");
        Level.Play("1 Mouse0");
        // BotHit relies on no bullet being left after these frames.
        Level.Play("55");
    }

    [Fact]
    public void Walk_WASDMoveAlongTheCameraAxesAtWalkSpeed()
    {
        Level.Start(false);
        Assert.Equal(new Vector3(0, 0, 1), Moved("W"));
        Assert.Equal(new Vector3(0, 0, -1), Moved("S"));
        Assert.Equal(new Vector3(1, 0, 0), Moved("D"));
        Assert.Equal(new Vector3(-1, 0, 0), Moved("A"));
        // X=6 turns the player, and W then moves along +x as D did before, so movement follows the
        // view and not the world axes.
        Level.Play("1 X=6");
        Assert.Equal(new Vector3(1, 0, 0), Moved("W"));
    }

    [Fact]
    public void Sprint_LeftShiftGivesSprintSpeedUntilReleased()
    {
        Level.Start(false);
        Level.Play("1 W LeftShift");
        // Speed is re-chosen on every frame from whether LeftShift is still held.
        Assert.Equal(Controller.sprintSpeed, Controller.speed);
        Level.Play("1 W");
        Assert.Equal(Controller.walkSpeed, Controller.speed);
    }

    [Fact]
    public void Crouch_LeftControlShrinksAndSlowsUntilReleased()
    {
        Level.Start(false);
        Level.Play("1 LeftControl");
        Assert.Equal((0.4f, 2f), (Player.localScale.y, Controller.speed));
        Level.Play("1");
        // One frame without LeftControl restores full height and speed 5.
        Assert.Equal((1f, 5f), (Player.localScale.y, Controller.speed));
    }

    [Fact]
    public void Jump_LiftsFromTheGroundOnlyAndComesBackDown()
    {
        Level.Start(false);
        var ground = Player.position;
        Level.Play("1 Space");
        Level.Play("20");
        // After 20 frames the player is more than 1.5 above the start.
        Assert.True(Player.position.y > ground.y + 1.5f);
        float rising = Player.GetComponent<Rigidbody>().velocity.y;
        // A second Space in mid-air must not add lift, so the vertical velocity has to drop.
        Level.Play("1 Space");
        Assert.True(Player.GetComponent<Rigidbody>().velocity.y < rising);
        Level.Play("100");
        // After 100 more frames the player must be back at exactly the start position.
        Assert.Equal(ground, Player.position);
    }

    [Fact]
    public void HeadBob_FollowsTheIdleBobStandingAndTheWalkBobWalking()
    {
        Level.Start(false);
        // Each of the 50 single-frame plays samples |x|, and the largest sample must lie between
        // half the intensity and the full intensity.
        Assert.InRange(SidewaysBob("1"), Controller.idleXIntensity * 0.5f, Controller.idleXIntensity);
        Assert.InRange(SidewaysBob("1 W"), Controller.walkXIntensity * 0.8f, Controller.walkXIntensity);
    }

    [Fact]
    public void MouseLook_TurnsThePlayerAndPitchesTheCameraWithinItsLimits()
    {
        Level.Start(false);
        Level.Play("1 X=2 Y=-2");
        // X=2 Y=-2 gives a camera pitch of 30 and a body yaw of 30, so negative Y pitches the view
        // down.
        Assert.Equal(new Vector3(30, 30, 0), new Vector3(Camera.main.transform.localEulerAngles.x, Player.localEulerAngles.y, 0));
        Level.Play("1 Y=10");
        // Y=10 would pitch past the upward limit. Unity reports the clamped pitch as 300 in its
        // 0–360 range, which is -60.
        Assert.Equal(300, Camera.main.transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void Reload_LBuildsAFreshLevel()
    {
        Level.Start(false);
        Level.Play("1 H");
        Level.Play("10 W");
        Level.Play("1 L");
        // One more frame is played before the rebuilt level is read.
        Level.Play("1");
        Assert.Equal("Ammo:0", AmmoText());
        // The ammo count and the walk are both discarded, and only one Player object exists.
        Assert.Equal(new Vector3(0, 0.5f, 0), Player.position);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
    }

    [Fact]
    public void Ammo_HAddsOneAndIRemovesOne()
    {
        Level.Start(false);
        Level.Play("1 H");
        Level.Play("1");
        Level.Play("1 H");
        Level.Play("1");
        Level.Play("1 I");
        Assert.Equal("Ammo:1", AmmoText());
        Level.Play("1");
        Level.Play("1 I");
        Level.Play("1");
        Level.Play("1 I");
        Assert.Equal("Ammo:0", AmmoText());
    }

    [Fact]
    public void Fire_ClonesTheTopAmmoForwardOnlyWithAmmoAndOutsideFireRate()
    {
        Level.Start(false);
        Level.Play("1 Mouse0");
        // With no ammo, Mouse0 spawns nothing.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
        Level.Play("1 H");
        Level.Play("1");
        Level.Play("1 H");
        // Index 1 is the second ammo added, the one fired next, and the bullet takes its name.
        var top = Find("AmmoManager").GetComponent<AmmoManager>().ammoPool[1];
        var spawn = Camera.main.transform.position + Camera.main.transform.forward;
        Level.Play("1 Mouse0");
        var bullet = Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
        Assert.Equal((top.name, "Ammo:1"), (bullet.name, AmmoText()));
        // The bullet flies at 20 along the camera's forward axis and appears one unit ahead of the
        // camera.
        Assert.Equal(new Vector3(0, 0, 20), bullet.GetComponent<Rigidbody>().velocity);
        Assert.Equal(spawn, bullet.transform.position);
        Level.Play("1");
        Level.Play("1 Mouse0");
        // Firing again one frame later falls within the fire rate, so the ammo stays at 1.
        Assert.Equal("Ammo:1", AmmoText());
    }

    [Fact]
    public void BotHit_LowersTheLabelByBulletDamageAndResetsAtZero()
    {
        Level.Start(false);
        var bot = Find("Enemy");
        FireOne();
        // A bullet hit takes the label from 100 to 75 and the bullet is gone.
        Assert.Equal(("75", 0), (Label(bot), GameObject.FindGameObjectsWithTag("Bullet").Length));
        bot.GetComponent<Bot_Health>().bulletDamage = 75;
        FireOne();
        // With damage 75 the next hit takes 75 to 0, and the label resets to "100".
        Assert.Equal("100", Label(bot));
    }

    [Fact]
    public void ProjectileRemoval_BulletsAreDeactivatedOnTheGroundAndOthersDestroyed()
    {
        Level.Start(false);
        // Aiming down sends the first shot into the ground. The DestroyByObject copies counted
        // afterwards are the pooled baseline.
        Level.Play("1 Y=-4");
        FireOne();
        var pooled = Untagged<DestroyByObject>().Length;
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
        Level.Play("1 Y=4");
        foreach (var prefab in Find("AmmoManager").GetComponent<AmmoManager>().ammoPrefabs)
            prefab.tag = "Untagged";
        Level.Play("1 H");
        Level.Play("1 Mouse0");
        // The fired clone is the one without a parent.
        var fired = Assert.Single(Untagged<DestroyByObject>(), o => o.transform.parent == null);
        Level.Play("55");
        fired.SetActive(true);
        Assert.Equal("75", Label(Find("Enemy")));
        // The fired clone is removed and the pooled count is unchanged.
        Assert.Equal(pooled, Untagged<DestroyByObject>().Length);
    }

    [Fact]
    public void VacuumGrenade_TurnsThePullablesInItsRadiusIntoAmmo()
    {
        Level.Start(false);
        var far = Pullables[0];
        // This pullable is moved outside the radius and must survive.
        far.transform.position = new Vector3(0, 0.25f, 30);
        Level.Play("1 G");
        Level.Play("1");
        Assert.Single(Untagged<Grenade>());
        Level.Play("250");
        // Both pullables within the radius became ammo, and the grenade is gone.
        Assert.Equal(("Ammo:2", far), (AmmoText(), Assert.Single(Pullables)));
        Assert.Empty(Untagged<Grenade>());
    }

    [Fact]
    public void HandVortex_PullsThePullablesInReachIntoTheHandThenTurnsThemIntoAmmo()
    {
        Level.Start(true);
        var far = Pullables[0];
        far.transform.position = new Vector3(0, 0.25f, 30);
        var hand = Camera.main.GetComponentInChildren<HandVortex>();
        Level.Play("1 Mouse1");
        Assert.True(hand.anim.GetBool("isVortexing"));
        // After 105 frames, every pullable in reach sits exactly at the hand.
        Level.Play("105");
        Assert.All(Pullables.Where(p => p != far), p => Assert.Equal(hand.transform.position, p.transform.position));
        Level.Play("100");
        Assert.Equal(("Ammo:2", far), (AmmoText(), Assert.Single(Pullables)));
        // After 100 more frames they have become ammo and the vortex flag is cleared.
        Assert.False(hand.anim.GetBool("isVortexing"));
    }

    [Fact]
    public void Hoover_PullsOneItemAtATimeToTheNozzle()
    {
        Level.Start(false);
        var hoover = Player.GetComponent<Hoover>();
        var first = Pullables[0];
        Level.Play("20 Mouse1");
        // Only the first item is being pulled, so only its gravity is off.
        Assert.Equal(new[] { false, true, true }, Pullables.Select(p => p.GetComponent<Rigidbody>().useGravity));
        Assert.True((first.transform.position - hoover.HooverPos.position).magnitude < 2);
        Level.Play("30 Mouse1");
        // After 30 more frames it is ammo and two items remain. After 100 more, all three are
        // ammo.
        Assert.Equal(("Ammo:1", 2), (AmmoText(), Pullables.Length));
        Level.Play("100 Mouse1");
        Assert.Equal(("Ammo:3", 0), (AmmoText(), Pullables.Length));
    }

    [Fact]
    public void Hoover_DropsAnItemBeyondTheSuckDistance()
    {
        Level.Start(false);
        var hoover = Player.GetComponent<Hoover>();
        // At this distance the first pullable is out of reach, so after one frame its gravity is
        // back on and it is not in the list.
        hoover.hooverSuckDistance = 2.6f;
        var beyond = Pullables[0];
        Level.Play("1 Mouse1");
        Assert.True(beyond.GetComponent<Rigidbody>().useGravity);
        Assert.DoesNotContain(beyond, hoover.pullableItems);
    }

    [Fact]
    public void ControlsPanel_ShowsWhileTabIsHeld()
    {
        Level.Start(false);
        // The string returned by Play ends with the controls panel state for that frame.
        Assert.EndsWith("controls=shown", Level.Play("1 Tab"));
        Assert.EndsWith("controls=hidden", Level.Play("1"));
    }

    [Fact]
    public void BotSpawner_PlacesAnotherBotAtTheSpawner()
    {
        Level.Start(false);
        var spawner = Find("BotSpawner");
        spawner.GetComponent<Bot_Spawner>().SpawnBot();
        Level.Play("1");
        var bots = GameObject.FindGameObjectsWithTag("Enemy");
        Assert.Equal(2, bots.Length);
        // This assumes the spawned bot comes second in the tag lookup.
        Assert.Equal(spawner.transform.position, bots[1].transform.position);
        Assert.Equal("100", Label(bots[1]));
    }

    [Fact]
    public void ObjectPool_PrewarmsAndHandsOutInactiveCopies()
    {
        Level.Start(false);
        Level.Play("1");
        var pool = ObjectPooler.SharedInstance;
        // The pool is filled up front with exactly amountToPool copies, all inactive.
        Assert.Equal(pool.amountToPool, pool.pooledObjects.Count);
        Assert.All(pool.pooledObjects, o => Assert.False(o.activeInHierarchy));
        var free = pool.GetPooledObject();
        Assert.Contains(free, pool.pooledObjects);
        pool.pooledObjects.ForEach(o => o.SetActive(true));
        // With every copy active, the pool grows by one inactive copy. With shouldExpand off and
        // nothing free, it returns null.
        var grown = pool.GetPooledObject();
        Assert.False(grown.activeInHierarchy);
        Assert.Equal(pool.amountToPool + 1, pool.pooledObjects.Count);
        grown.SetActive(true);
        pool.shouldExpand = false;
        Assert.Null(pool.GetPooledObject());
    }

    [Fact]
    public void HeadBob_FollowsTheRunBobSprinting()
    {
        Level.Start(false);
        Assert.InRange(SidewaysBob("1 W LeftShift"), Controller.walkXIntensity * 1.2f, Controller.runXIntensity);
    }

    [Fact]
    public void Sprint_RunsOutAfterSprintDurationWhileHeld()
    {
        Level.Start(false);
        // 150 frames of sprinting use up the sprint. The next 10 frames then move exactly 1 unit,
        // the walk distance from the Walk test.
        Level.Play("150 W LeftShift");
        var start = Player.position;
        Level.Play("10 W LeftShift");
        Assert.Equal(Controller.walkSpeed, Controller.speed);
        Assert.Equal(start + new Vector3(0, 0, 1), Player.position);
        Level.Play("1 W");
        Level.Play("50 W");
        // 51 counts the one-frame and fifty-frame W lines, each frame taken as 0.02 s, and the
        // comparison is to 3 decimal places.
        Assert.Equal(Controller.sprintDuration - 51 * 0.02f / Controller.sprintDuration, Controller.timer, 3);
        Level.Play("1 W LeftShift");
        Assert.Equal(Controller.sprintSpeed, Controller.speed);
    }

    [Fact]
    public void VacuumGrenade_LeavesNoParticlesWhenNothingWasPulled()
    {
        Level.Start(false);
        foreach (var item in Pullables)
            item.transform.position = new Vector3(0, 0.25f, 30);
        Level.Play("1 G");
        Level.Play("250");
        Assert.Empty(Untagged<Grenade>());
        Assert.Empty(GameObject.FindGameObjectsWithTag("Particles"));
    }
}
