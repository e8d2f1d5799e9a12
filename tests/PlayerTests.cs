/*
 * Drives the player through the engine host's inputs (held buttons, pressed keys and axis values)
 * and checks running, jumping, crouching, dashing, climbing, slowed time, death and hazards. It
 * judges each by the player's position, body, collider shape, animator and health. Most scenes
 * start from SceneTest.PlayerOnGround, where the player rests at y = 0.775 on a ground whose top
 * is y = 0. Press holds an input for exactly one frame, while Hold and Release bracket longer
 * spans of Run, so the order of these calls decides which frames see the input.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests : SceneTest
{
    private static Rigidbody2D Body(Component player) => player.GetComponent<Rigidbody2D>();

    [Fact]
    public void RunMovesTheGroundedPlayerFacingTheWayAndCrouchingSlows()
    {
        var player = PlayerOnGround();
        // The first 5 frames let the player settle on the ground before any input.
        Run(5);
        EngineHost.SetAxis("Horizontal", -1);
        // 26 frames of full left input carry the player about 2 units left, and the sprite child's
        // scale turns to -1 to face that way.
        Run(26);
        Assert.Equal(-2f, player.transform.position.x, 0.1f);
        Assert.Equal(-1f, Field<SpriteRenderer>(player, "playerSprite").transform.localScale.x);

        EngineHost.Hold("Crouch");
        // Crouched, the next 25 frames gain only about one more unit, near half the running
        // distance above.
        Run(25);
        Assert.Equal(-3f, player.transform.position.x, 0.1f);

        EngineHost.SetAxis("Horizontal", 0);
        Run(2);
        // With no horizontal input the controller freezes the body's x position.
        Assert.True(Body(player).constraints.HasFlag(RigidbodyConstraints2D.FreezePositionX));
    }

    [Fact]
    public void JumpRisesFallsAndLands()
    {
        var player = PlayerOnGround();
        int jumps = 0;
        // Counts onJump calls; holding Jump for 20 frames must fire it just once.
        Field<UnityEvent>(player, "onJump").AddListener(() => jumps++);
        Run(5);
        EngineHost.Hold("Jump");
        Run(20);
        Assert.Equal(1, jumps);
        Assert.True(player.transform.position.y > 2.5f);
        EngineHost.Release("Jump");
        // After release the player falls back to the rest height of 0.775, and the animator
        // reports Grounded.
        Run(40);
        Assert.Equal(0.775f, player.transform.position.y, 0.01f);
        Assert.True(player.GetComponent<Animator>().GetBool("Grounded"));
    }

    [Fact]
    public void JumpPressedJustBeforeLandingJumpsOnLanding()
    {
        var player = PlayerOnGround();
        // The player is dropped from 0.525 above rest height and is still above y = 0.9 when Jump
        // is pressed for one frame, so the press comes in the air. Upward velocity 10 frames later
        // shows the jump was kept and made on landing.
        player.transform.position = new Vector2(0, 1.3f);
        Run(3);
        Press("Jump");
        Assert.True(player.transform.position.y > 0.9f);
        Run(10);
        Assert.True(Body(player).velocity.y > 0);
    }

    [Theory]
    [InlineData(2, true)]
    [InlineData(10, false)]
    public void JumpAfterLeavingALedgeNeedsCoyoteTime(int framesAfterLeaving, bool jumps)
    {
        // The ledge is the only ground; deactivating it after 5 frames makes the player fall. A
        // jump pressed 2 frames later is still taken, while one pressed 10 frames later is not.
        var ledge = Level.Box("Ledge", new Vector2(0, -0.5f), new Vector2(2, 1), "Ground");
        Level.Manager();
        var player = Level.Player(new Vector2(0, 0.775f));
        Run(5);
        ledge.SetActive(false);
        Run(framesAfterLeaving);
        Press("Jump");
        Run(2);
        Assert.Equal(jumps, Body(player).velocity.y > 0);
    }

    [Fact]
    public void CrouchShrinksTheColliderBlocksJumpsAndStaysUnderARoof()
    {
        var player = PlayerOnGround();
        var collider = player.GetComponent<CapsuleCollider2D>();
        EngineHost.Hold("Crouch");
        Run(3);
        // Crouched, the collider is 0.5 high with offset y = -0.525. At rest height 0.775 its
        // bottom is 0.775 - 0.525 - 0.25 = 0, on the ground, and its top is 0.5.
        Assert.Equal(new Vector2(0.95f, 0.5f), collider.size);
        Assert.Equal(new Vector2(0.1f, -0.525f), collider.offset);
        // A jump pressed while crouched leaves the player at rest height.
        Press("Jump");
        Run(5);
        Assert.Equal(0.775f, player.transform.position.y, 0.01f);

        EngineHost.Release("Crouch");
        Run(2);
        Assert.Equal(new Vector2(0.8f, 1.5f), collider.size);

        EngineHost.Hold("Crouch");
        Run(2);
        // The roof spans y 0.5 to 0.7, so its bottom meets the crouched top at 0.5; releasing
        // Crouch under it keeps the crouched size.
        Level.Box("Roof", new Vector2(0, 0.6f), new Vector2(2, 0.2f), "Roof");
        EngineHost.Release("Crouch");
        Run(3);
        Assert.Equal(new Vector2(0.95f, 0.5f), collider.size);
    }

    [Fact]
    public void DashDrivesThePlayerOnceAJumpAndNeverOnTheGround()
    {
        var player = PlayerOnGround();
        var abilities = player.GetComponent<PlayerAbilities>();
        var particles = Field<ParticleSystem>(abilities, "dashParticles");
        Run(5);
        Press(KeyCode.LeftShift);
        // A dash pressed on the ground starts no particles.
        Assert.Equal(0f, particles.emission.rateOverTime);

        EngineHost.Hold("Jump");
        Run(5);
        float x = player.transform.position.x;
        // In the air the dash sets particle emission to 15. Within 12 frames it ends, having
        // carried the player about 4 units, and leaves x velocity at 0.
        Press(KeyCode.LeftShift);
        Assert.Equal(15f, particles.emission.rateOverTime);
        Run(12);
        Assert.Equal(0f, particles.emission.rateOverTime);
        Assert.Equal(x + 4, player.transform.position.x, 0.5f);
        Assert.Equal(0f, Body(player).velocity.x);

        // A second dash in the same jump does nothing.
        Press(KeyCode.LeftShift);
        Assert.Equal(0f, particles.emission.rateOverTime);

        abilities.UnlockDash();
        Assert.Equal(1, PlayerPrefs.GetInt("DashUnlocked"));
    }

    [Fact]
    public void ClimbAttachesWithJumpHeldAndLeavesWithAJump()
    {
        Level.Manager();
        // The ladder, a Climbable trigger spanning y 0 to 4, is switched on only after Jump has
        // been held for 2 frames, so the player meets it while holding Jump. Gravity scale 0 then
        // shows the player is attached.
        var ladder = Level.Box("Ladder", new Vector2(0, 2), new Vector2(1, 4), "Climbable", trigger: true);
        ladder.AddComponent<Ladder>();
        ladder.SetActive(false);
        var player = Level.Player(new Vector2(0.3f, 1.5f));
        EngineHost.Hold("Jump");
        Run(2);
        ladder.SetActive(true);
        Run(2);
        EngineHost.Release("Jump");
        Assert.Equal(0f, Body(player).gravityScale);

        EngineHost.SetAxis("Vertical", 1);
        // 100 frames of climbing take the collider's top to the ladder's top at 4 and pull the
        // player to the ladder's centre at x = 0.
        Run(100);
        Assert.Equal(4f, player.GetComponent<CapsuleCollider2D>().bounds.max.y, 0.1f);
        Assert.Equal(0f, player.transform.position.x, 0.06f);

        var before = player.transform.position;
        // A jump leaves the ladder: gravity scale returns to 3 and the player moves up and to the
        // right.
        Press("Jump");
        Run(2);
        Assert.Equal(3f, Body(player).gravityScale);
        Assert.True(player.transform.position.y > before.y);
        Assert.True(player.transform.position.x > before.x);
    }

    [Fact]
    public void SlowTimeShowsItsIndicatorBendsTheMixerAndHalvesPatrols()
    {
        PlayerOnGround();
        var mixer = new AudioMixer();
        new GameObject("Audio").AddComponent<AudioManager>().Set("audioMixer", mixer);
        var indicator = new GameObject("Indicator");
        var tip = new GameObject("Tip");
        tip.SetActive(false);
        new GameObject("UI").AddComponent<InGameUIManager>().Set("timeSlowIndicator", indicator).Set("tipPanel", tip);
        var patrol = new GameObject("Eagle").AddComponent<EagleAI>();
        patrol.patrolPoints = new[] { Point(0), Point(10) };
        patrol.moveSpeed = 1;
        Run(2);

        // Pressing X sets the GameManager's time scale to 0.5, shows the indicator, and sets music
        // pitch to 0.5 and effects pitch to 0.85 in the mixer. The eagle at moveSpeed 1 covers
        // only 0.25 units in the 25 frames, which the test name reads as half speed.
        Press(KeyCode.X);
        float x = patrol.transform.position.x;
        Run(25);
        Assert.Equal(0.5f, GameManager.instance.TimeScale);
        Assert.True(indicator.activeSelf);
        Assert.True(mixer.GetFloat("MusicPitch", out var music) && Math.Abs(music - 0.5f) < 0.01f);
        Assert.True(mixer.GetFloat("SFXPitch", out var sfx) && Math.Abs(sfx - 0.85f) < 0.01f);
        Assert.Equal(x + 0.25f, patrol.transform.position.x, 0.01f);

        // A second X press restores scale 1, hides the indicator and returns music pitch to 1.
        Press(KeyCode.X);
        Run(25);
        Assert.Equal(1f, GameManager.instance.TimeScale);
        Assert.False(indicator.activeSelf);
        Assert.True(mixer.GetFloat("MusicPitch", out music) && Math.Abs(music - 1f) < 0.01f);
    }

    [Fact]
    public void DeathStopsThePlayerAndReloadsTheLevelThroughTheFade()
    {
        // The level is registered as build scene 0, built by PlayerOnGround, so the first load and
        // the later reload both build the same scene.
        SceneManager.AddToBuild("Level", () => PlayerOnGround());
        SceneManager.LoadScene(0);
        Run(3);
        var player = Object.FindObjectOfType<PlayerController>();
        var health = player.GetComponent<PlayerHealth>();
        health.TakeDamage(1);
        Assert.Equal(2f, health.Health);

        // From 2 health, hits of 2 and 1 take the player to 0 or below. On the next frame the dead
        // player has gravity off and its collider disabled. The FadeOut trigger comes within 30
        // frames, and 50 frames later the scene is reloaded with a new player at 3 health.
        health.TakeDamage(2);
        health.TakeDamage(1);
        Run();
        Assert.Equal(0f, Body(player).gravityScale);
        Assert.False(player.GetComponent<CapsuleCollider2D>().enabled);
        Run(30);
        Assert.Equal(new[] { "FadeOut" }, GameManager.instance.GetComponent<Animator>().triggers);
        Run(50);
        Assert.True(player == null);
        Assert.Equal(3f, Object.FindObjectOfType<PlayerHealth>().Health);
    }

    // Only spikes landed on from above, an enemy touched from beside and a death trigger hurt.
    [Theory]
    [InlineData(typeof(Spikes), 1f, 3f, 0f, 2f)]
    [InlineData(typeof(Spikes), -1f, 0.775f, 1f, 3f)]
    [InlineData(typeof(Enemy), -1f, 0.775f, 1f, 2f)]
    [InlineData(typeof(Enemy), 1f, 3f, 0f, 3f)]
    [InlineData(typeof(DeathTrigger), 1f, 3f, 0f, -9996f)]
    public void HazardsHurtThePlayerByTheirRules(Type hazard, float x, float y, float move, float health)
    {
        // The hazard box spans x 0.5 to 1.5 and y 0 to 1, on the ground. Starting at (1, 3) with
        // no input drops the player onto its top; starting at (-1, 0.775) with input 1 walks the
        // player into its left side.
        var player = PlayerOnGround();
        player.transform.position = new Vector2(x, y);
        // Only an Enemy hazard gets melee damage 1, so an enemy hit takes health from 3 to 2, like
        // a spike hit.
        if (Level.Box("Hazard", new Vector2(1, 0.5f), Vector2.one).AddComponent(hazard) is Enemy enemy) enemy.meleeDamage = 1;
        EngineHost.SetAxis("Horizontal", move);
        Run(40);
        // The death trigger case expects -9996, far below zero, from the starting health of 3.
        Assert.Equal(health, player.GetComponent<PlayerHealth>().Health);
    }
}
