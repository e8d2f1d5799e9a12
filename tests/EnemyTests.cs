/*
 * Checks the enemy scripts by building each scene from boxes and components, running frames, and
 * then reading positions, facing, health, active flags, animator triggers and played sounds.
 * Private fields of the scripts are filled through the Set helper and read back by name through
 * SceneTest.Field. Renaming such a field therefore breaks these tests at run time, not at compile
 * time. Golem builds the shared fixture for the golem tests and keeps the golem's audio source and
 * the castle block in static fields. Played and the castle test read those fields, so Golem must
 * run first in each test that uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : SceneTest
{
    [Fact]
    public void PatrolWalksBetweenItsPointsTurningThereAndOnCollision()
    {
        Level.Manager();
        var opossum = Level.Box("Opossum", Vector2.zero, Vector2.one);
        // With gravity off, the opossum keeps y = 0 and only its patrol moves it.
        opossum.AddComponent<Rigidbody2D>().gravityScale = 0;
        var patrol = opossum.AddComponent<opossumAI>();
        patrol.patrolPoints = new[] { Point(0), Point(2) };
        patrol.moveSpeed = 1;
        // With reverseScale set, the asserts expect localScale.x to be -1 while it heads for the
        // point at x = 2, and 1 after it turns back.
        patrol.reverseScale = true;
        Run(60);
        Assert.Equal(1.2f, opossum.transform.position.x, 0.05f);
        Assert.Equal(-1f, opossum.transform.localScale.x);
        Run(50);
        Assert.Equal(1.64f, opossum.transform.position.x, 0.05f);
        Assert.Equal(1f, opossum.transform.localScale.x);

        // The wall spans x 0.4 to 0.6, between the returning opossum and the point at 0. Bumping
        // into it must turn the patrol round again, so the opossum stays right of 1.15 and faces
        // -1.
        Level.Box("Wall", new Vector2(0.5f, 0), new Vector2(0.2f, 1));
        Run(40);
        Assert.True(opossum.transform.position.x > 1.15f);
        Assert.Equal(-1f, opossum.transform.localScale.x);
    }

    [Fact]
    public void EnemyIgnoresHitsWithinAQuarterSecondAndDiesAtZero()
    {
        var effect = new GameObject("Puff");
        effect.AddComponent<ParticleSystem>();
        effect.SetActive(false);
        var enemy = new GameObject("Enemy").AddComponent<Enemy>().Set("deathEffect", effect);
        Run();
        // Health starts at 100 here: the first 60 lands and leaves 40. A second hit in the same
        // frame returns false and changes nothing.
        Assert.True(enemy.TakeDamage(60));
        Assert.False(enemy.TakeDamage(60));
        Assert.Equal(40f, enemy.Health);
        // After 13 more frames the quarter-second window of the test name has passed, so the third
        // hit is taken and drops health from 40 to -20. One frame later the enemy object is gone.
        Run(13);
        Assert.True(enemy.TakeDamage(60));
        Run();
        Assert.True(enemy == null);
        Assert.NotNull(Object.FindObjectOfType<ParticleSystem>());
    }

    [Fact]
    public void WeakPointPassesTheHitOnAndClosesItself()
    {
        var enemy = new GameObject("Enemy").AddComponent<Enemy>();
        var weakPoint = Level.Box("WeakPoint", Vector2.zero, Vector2.one, trigger: true).AddComponent<EnemyWeakPoint>();
        weakPoint.enemy = enemy;
        Run();
        weakPoint.TakeDamage(30);
        // From 100, the 30 passed on by the weak point leaves 70, and the weak point has turned
        // off its own collider.
        Assert.Equal(70f, enemy.Health);
        Assert.False(weakPoint.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void FrogHopsSidewaysAfterItsIdleTime()
    {
        // The frog's one-unit box rests on the ground top at y = 0, so its centre sits at y = 0.5;
        // the later check y > 0.6 means it has left the ground.
        Level.Box("Ground", new Vector2(0, -0.5f), new Vector2(40, 1), "Ground");
        var frog = Level.Box("Frog", new Vector2(0, 0.5f), Vector2.one);
        var body = frog.AddComponent<Rigidbody2D>();
        frog.AddComponent<Frog>().Set("idleTime", 1f).Set("jumpForceX", 2f).Set("jumpForceY", 5f);
        // During the first 45 frames the frog sits still with zero velocity. Within the next 10 it
        // hops, with horizontal speed equal to jumpForceX of 2, in one of the two directions.
        Run(45);
        Assert.Equal(Vector2.zero, body.velocity);
        Run(10);
        Assert.Equal(2f, Math.Abs(body.velocity.x));
        Assert.True(frog.transform.position.y > 0.6f);
    }

    [Fact]
    public void SoulFollowsThePlayerOnlyWithinItsRadius()
    {
        PlayerOnGround();
        // The player stands at (0, 0.775). The near soul at x = 2 is within radius 3 and the far
        // one at x = 5 is not, so only the near one moves toward the player, reaching x = 1.4
        // after 11 frames.
        var near = new GameObject("Near") { transform = { position = new Vector2(2, 0.775f) } }.AddComponent<EnemySoul>().Set("_radius", 3f);
        var far = new GameObject("Far") { transform = { position = new Vector2(5, 0.775f) } }.AddComponent<EnemySoul>().Set("_radius", 3f);
        Run(11);
        Assert.Equal(1.4f, near.transform.position.x, 0.01f);
        Assert.Equal(5f, far.transform.position.x);
    }

    private static AudioSource _golemAudio;
    private static GameObject _castleBlock;

    // A golem 5 units from the player, with its bars, two weak points, a bullet template and sounds.
    private static GolemEnemy Golem()
    {
        PlayerOnGround();
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<ScreenShake>();
        _castleBlock = new GameObject("Castle block");
        new GameObject("MainLevel").AddComponent<MainLevel>().castlePathwayBlock = _castleBlock;
        // The bullet template has damage 0 and is deactivated, so the template itself neither
        // flies nor hurts; the golem receives it as its bullet.
        var bullet = Bullet(Vector2.zero, 0);
        bullet.SetActive(false);
        var effect = new GameObject("Dust");
        effect.SetActive(false);

        // A 2 by 2 box centred at (5, 1) stands on the ground top at y = 0.
        var golem = Level.Box("Golem", new Vector2(5, 1), new Vector2(2, 2));
        _golemAudio = golem.AddComponent<AudioSource>();
        golem.AddComponent<Animator>();
        var enemy = golem.AddComponent<GolemEnemy>();
        // Two trigger weak points at x = 4 and x = 6, both at y = 1.5, one on each side of the
        // golem's centre.
        var weakPoints = Enumerable.Range(0, 2).Select(i => Level.Box("Weak point", new Vector2(4 + 2 * i, 1.5f), Vector2.one, trigger: true)).ToList();
        weakPoints.ForEach(w => w.AddComponent<EnemyWeakPoint>().enemy = enemy);
        enemy.bullet = bullet;
        enemy.bulletPos = Point(4, 1);
        // Each named private field gets a Slider on its own object, so tests can read the bar's
        // value and whether that object is active.
        foreach (var bar in new[] { "_reloadBar", "_hurtBar", "_healthBar" }) enemy.Set(bar, new GameObject(bar).AddComponent<Slider>());
        foreach (var sound in new[] { "_reloadingSound", "_firingSound", "_hitSound", "_enragedSound", "_deathSound" }) enemy.Set(sound, new AudioClip { name = sound });
        return enemy.Set("_weakPoints", weakPoints).Set("deathEffect", effect)
            .Set("_enrageSkull", new GameObject("Skull").AddComponent<Image>())
            .Set("_enrageSkullCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
    }

    private static bool Played(string sound) => _golemAudio.played.Any(clip => clip.name == sound);

    [Fact]
    public void GolemAttacksThenReloadsShowingAWeakPointWhoseHitHurtsIt()
    {
        var golem = Golem();
        var weakPoints = Field<List<GameObject>>(golem, "_weakPoints");
        var reloadBar = Field<Slider>(golem, "_reloadBar");
        var hurtBar = Field<Slider>(golem, "_hurtBar");
        // Within 30 frames the golem has fired: the firing sound has played and a bullet script is
        // in the scene, while the reload bar stays hidden.
        Run(30);
        Assert.True(Played("_firingSound"));
        Assert.NotNull(Object.FindObjectOfType<EnemyBulletScript>());
        Assert.False(reloadBar.gameObject.activeSelf);

        // After 125 more frames the golem is reloading: its bar is shown, exactly one of the two
        // weak points is active, the Recharge trigger is set and the reloading sound has played.
        Run(125);
        Assert.True(reloadBar.gameObject.activeSelf);
        Assert.Single(weakPoints, w => w.activeSelf);
        Assert.Contains("Recharge", golem.GetComponent<Animator>().triggers);
        Assert.True(Played("_reloadingSound"));

        // A hit of 50 on the active weak point reaches the golem. The health bar then reads 0.25,
        // and the hurt bar shows and is hidden again within 50 frames.
        weakPoints.First(w => w.activeSelf).GetComponent<EnemyWeakPoint>().TakeDamage(50);
        Run(2);
        Assert.Equal(0.25f, Field<Slider>(golem, "_healthBar").value);
        Assert.True(hurtBar.gameObject.activeSelf);
        Assert.Contains("Hit", golem.GetComponent<Animator>().triggers);
        Run(50);
        Assert.False(hurtBar.gameObject.activeSelf);
    }

    [Fact]
    public void GolemEnragedAfterTwelveSecondsShakesTheCameraAndKillsThePlayer()
    {
        var golem = Golem();
        // Firing time and shot gap of 100 keep the golem from attacking during the run, so the
        // player still has 3 health when the enrage comes.
        golem.firingTime = golem.timeBetweenShots = 100;
        var health = Object.FindObjectOfType<PlayerHealth>();
        var camera = Camera.main.transform;
        // By 605 frames the enraged sound has played exactly once, the skull is red, the camera is
        // shaken off the origin and the player still has 3 health; 100 frames later the player is
        // dead.
        Run(605);
        Assert.Single(_golemAudio.played, clip => clip.name == "_enragedSound");
        Assert.Equal(Color.red, Field<Image>(golem, "_enrageSkull").color);
        Assert.True(camera.position != Vector3.zero);
        Assert.Equal(3f, health.Health);
        Run(100);
        Assert.True(health.Health <= 0);

        // With the golem and the GameManager gone, the camera must settle back to the origin
        // within 101 frames.
        Object.Destroy(golem.gameObject);
        Object.Destroy(GameManager.instance.gameObject);
        Run(101);
        Assert.True(camera.position == Vector3.zero);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DefeatedGolemOpensTheCastleForGood(bool defeatedBefore)
    {
        // With GolemDefeated already stored as 1, the golem removes itself without any hit;
        // otherwise 100 damage kills it. Both cases must leave the key at 1 and the castle block
        // inactive.
        if (defeatedBefore) PlayerPrefs.SetInt("GolemDefeated", 1);
        var golem = Golem();
        Run();
        if (!defeatedBefore) golem.TakeDamage(100);
        Run();
        Assert.True(golem == null);
        Assert.Equal(1, PlayerPrefs.GetInt("GolemDefeated"));
        Assert.False(_castleBlock.activeSelf);
        // The golem's own source goes with it, so the death sound plays from one left in its place.
        Assert.Equal(!defeatedBefore, Object.FindObjectOfType<AudioSource>()?.played.Single().name == "_deathSound");
    }

    private static GameObject Bullet(Vector2 at, int damage)
    {
        // A small trigger box with gravity off; force 5 becomes its speed toward the player, as
        // the next test checks.
        var bullet = Level.Box("Bullet", at, new Vector2(0.2f, 0.2f), trigger: true);
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        var script = bullet.AddComponent<EnemyBulletScript>();
        script.force = 5;
        script.damage = damage;
        return bullet;
    }

    [Fact]
    public void BulletFliesAtThePlayerAndHurtsIt()
    {
        var health = PlayerOnGround().GetComponent<PlayerHealth>();
        // Starting 4 units right of the player at (4, 1.5), the bullet reaches speed 5 within 10
        // frames. By 40 frames it has hit: health goes from 3 to 2 and the bullet is destroyed.
        var bullet = Bullet(new Vector2(4, 1.5f), 1);
        Run(10);
        Assert.Equal(5f, bullet.GetComponent<Rigidbody2D>().velocity.magnitude, 0.01f);
        Run(30);
        Assert.Equal(2f, health.Health);
        Assert.True(bullet == null);
    }

    [Fact]
    public void BulletGoesOnTheGroundOrAfterTenSeconds()
    {
        var health = PlayerOnGround().GetComponent<PlayerHealth>();
        // A Ground-layer wall 3 units high at x = 2 stands between the near bullet at x = 4 and
        // the player at x = 0, so that bullet is destroyed on the wall and the player keeps 3
        // health.
        Level.Box("Wall", new Vector2(2, 1), new Vector2(0.2f, 3), "Ground");
        GameObject near = Bullet(new Vector2(4, 0.775f), 1), far = Bullet(new Vector2(100, 0.775f), 1);
        Run(50);
        Assert.True(near == null);
        Assert.Equal(3f, health.Health);
        // The far bullet at x = 100 is still there after 50 frames and is gone by frame 502, which
        // matches the ten seconds in the test name.
        Assert.True(far != null);
        Run(452);
        Assert.True(far == null);
    }
}
