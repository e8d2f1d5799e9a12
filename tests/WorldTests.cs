/*
 * Drives scene-level behaviour end to end through a SceneTest host: each test builds scenes or
 * objects, advances the game with Run or Press, then checks positions, PlayerPrefs, animator
 * triggers and the active scene. Saved progress lives in PlayerPrefs keys such as Level_x,
 * TutorialComplete and GolemDefeated, which the checkpoint, menu, tutorial and game manager read
 * and write. Two helpers share the scene setup: BuildList registers four scenes in build order and
 * loads the first, and SceneAfterFade checks when a requested load takes effect.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : SceneTest
{
    [Fact]
    public void CheckpointSavesOnceAndTheLevelStartsThere()
    {
        // Level.Build becomes build index 0, so LoadScene(0) loads it; 0.775 is the height at
        // which both the spawned player and the camera start in this scene.
        SceneManager.AddToBuild("Level", Level.Build);
        SceneManager.LoadScene(0);
        Run(2);
        var player = Object.FindObjectOfType<PlayerController>();
        Assert.Equal(new Vector2(0, 0.775f), (Vector2)player.transform.position);
        Assert.Equal(new Vector2(0, 0.775f), (Vector2)Camera.main.transform.position);

        // Moving to x = 4 reaches the checkpoint, which writes Level_x = 4; overwriting it with 1
        // afterwards means a second save would show up as 4 again.
        player.transform.position = new Vector2(4, 0.775f);
        Run(2);
        Assert.Equal(4f, PlayerPrefs.GetFloat("Level_x"));
        PlayerPrefs.SetFloat("Level_x", 1);
        player.transform.position = new Vector2(0, 0.775f);
        Run(2);
        // Leaving and re-entering the checkpoint must not save again, so Level_x stays 1.
        player.transform.position = new Vector2(4, 0.775f);
        Run(2);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Level_x"));

        // Reloading reads Level_x, so the player and camera both start at x = 1 instead of 0.
        SceneManager.LoadScene(0);
        Run(2);
        Assert.Equal(1f, Object.FindObjectOfType<PlayerController>().transform.position.x);
        Assert.Equal(1f, Camera.main.transform.position.x);
    }

    /// <summary>
    /// Checks that the active scene changes on the one Run after Run(49), then returns the new
    /// build index.
    /// </summary>
    private static int SceneAfterFade()
    {
        Run(49);
        int before = SceneManager.GetActiveScene().buildIndex;
        Run();
        Assert.NotEqual(before, SceneManager.GetActiveScene().buildIndex);
        return SceneManager.GetActiveScene().buildIndex;
    }

    private static void BuildList()
    {
        // Build order fixes the indices the tests expect: MainMenuLevel 0, TutorialLevel 1,
        // MainLevel 2, Credits 3.
        foreach (var name in new[] { "MainMenuLevel", "TutorialLevel", "MainLevel", "Credits" })
        {
            SceneManager.AddToBuild(name, () => Level.Manager());
        }
        SceneManager.LoadScene(0);
        Run(2);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 2)]
    public void StartGameGoesToTheTutorialUntilItIsDone(int tutorialComplete, int level)
    {
        BuildList();
        PlayerPrefs.SetInt("TutorialComplete", tutorialComplete);
        PlayerPrefs.SetInt("GolemDefeated", 1);
        new GameObject("Menu").AddComponent<MainMenu>().StartGame();
        Assert.Equal(level, SceneAfterFade());
        Assert.Equal(tutorialComplete, PlayerPrefs.GetInt("TutorialComplete"));
        // GolemDefeated starts at 1. A player sent to the tutorial (case 0) keeps it, while one
        // sent to MainLevel (case 1) has it reset to 0, so it always equals 1 - tutorialComplete.
        Assert.Equal(1 - tutorialComplete, PlayerPrefs.GetInt("GolemDefeated"));
        // The fade runs on the GameManager's animator, whose last trigger must be FadeOut.
        Assert.Equal("FadeOut", GameManager.instance.GetComponent<Animator>().triggers[^1]);
    }

    [Fact]
    public void LevelSwitchesFadeOutThenLoad()
    {
        BuildList();
        // Number keys switch levels by build index, each going through the same fade.
        Press(KeyCode.Alpha1);
        Assert.Equal(1, SceneAfterFade());
        Press(KeyCode.Alpha0);
        Assert.Equal(0, SceneAfterFade());

        var tutorial = new GameObject("Tutorial").AddComponent<TutorialLevel>()
            .Set("tutorialSteps", new List<TutorialLevel.TutorialStep> { new() { animator = new GameObject().AddComponent<Animator>() } });
        tutorial.CompleteTutorial();
        Assert.Equal(2, SceneAfterFade());
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete"));

        // Rescuing the princess leads to Credits, index 3.
        new GameObject("Main").AddComponent<MainLevel>().RescuePricess();
        Assert.Equal(3, SceneAfterFade());

        // Returning to the menu is checked after a single Run, not through SceneAfterFade.
        new GameObject("End").AddComponent<LevelComplete>().LoadMainMenu();
        Run();
        Assert.Equal("MainMenuLevel", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenusFreeTheCursorQuitAndResetProgress()
    {
        Level.Manager();
        // The cursor is hidden and locked first, so the menu's effect on it can be seen.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        var menu = new GameObject("Menu").AddComponent<MainMenu>();
        Run();
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        menu.QuitGame();
        Assert.True(Application.quitRequested);

        PlayerPrefs.SetInt("TutorialComplete", 1);
        GameManager.instance.ResetProgress();
        Assert.Equal(0, PlayerPrefs.GetInt("TutorialComplete"));
    }

    // A pad launches a player landing on it from above, not one that hits it from below.
    [Theory]
    [InlineData(0.25f, 3f, true)]
    [InlineData(3.25f, 0.775f, false)]
    public void JumpPadLaunchesAPlayerLandingOnItThenRests(float padY, float playerY, bool launches)
    {
        // In the first case the pad spans y 0 to 0.5 and the player starts at y 3, so it falls
        // onto the top. In the second the pad spans y 3 to 3.5 above a grounded player, who jumps
        // into its underside.
        var player = PlayerOnGround();
        player.transform.position = new Vector2(0, playerY);
        var pad = Level.Box("Pad", new Vector2(0, padY), new Vector2(2, 0.5f), "JumpPad");
        var audio = pad.AddComponent<AudioSource>();
        GameObject active = new GameObject("Active"), inactive = new GameObject("Inactive");
        pad.AddComponent<JumpPad>().Set("activeObject", active).Set("inactiveObject", inactive).Set("resetTime", 1f);
        EngineHost.Hold("Jump");
        // Up to 40 steps are allowed for the pad to play its sound; exactly one play counts as a
        // launch.
        for (int frames = 0; frames < 40 && audio.played.Count == 0; frames++) Run();
        Assert.Equal(launches, audio.played.Count == 1);
        if (!launches) return;

        Run();
        Assert.True(player.GetComponent<Rigidbody2D>().velocity.y > 0);
        // A launch swaps the pad to its inactive visual and disables its collider; after Run(50),
        // with resetTime 1, both are restored.
        Assert.True(inactive.activeSelf && !active.activeSelf);
        Assert.False(pad.GetComponent<BoxCollider2D>().enabled);
        Run(50);
        Assert.True(active.activeSelf && !inactive.activeSelf);
        Assert.True(pad.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void MovingPlatformCarriesThePlayerThereAndBack()
    {
        Level.Manager();
        var platform = Level.Box("Platform", Vector2.zero, new Vector2(3, 0.5f), "Ground").AddComponent<MovingPlatform>();
        platform.pos1 = Point(0);
        platform.pos2 = Point(4);
        // The asserted positions fit a steady pace of 2 units per 50 steps. That gives 5 units in
        // 125 steps, out to x = 4 and 1 back, so x = 3.
        platform.startPos = platform.pos2;
        platform.speed = 2;
        // 1.025 is the platform top at 0.25 plus the 0.775 standing height, so the player starts
        // resting on the platform and is carried along.
        var player = Level.Player(new Vector2(0, 1.025f));
        Run(50);
        Assert.Equal(2f, platform.transform.position.x, 0.05f);
        Assert.Equal(2f, player.transform.position.x, 0.05f);
        Run(75);
        Assert.Equal(3f, platform.transform.position.x, 0.05f);
        Assert.Equal(3f, player.transform.position.x, 0.05f);

        EngineHost.Hold("Jump");
        Run(10);
        // Jumping off detaches the player from the platform's transform.
        Assert.Null(player.transform.parent);
    }

    [Fact]
    public void ParallaxFollowsTheCameraByItsMultiplier()
    {
        var camera = new GameObject("Camera");
        var layer = new GameObject("Hills");
        layer.transform.position = new Vector2(1, 2);
        layer.AddComponent<BackgroundParallax>().Set("cameraTransform", camera.transform);
        Run();
        // The camera moves by (4, 3) from the origin and the layer by (2, 0), so x follows at half
        // the camera's movement and y does not follow at all.
        camera.transform.position = new Vector3(4, 3, -10);
        Run();
        Assert.Equal(new Vector2(3, 2), (Vector2)layer.transform.position);
    }

    [Fact]
    public void TipShowsThenFadesAfterItsDuration()
    {
        Level.Manager();
        var panel = new GameObject("Tip");
        panel.SetActive(false);
        var animator = panel.AddComponent<Animator>();
        animator.stateLength = 0.2f;
        var title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        var ui = new GameObject("UI").AddComponent<InGameUIManager>().Set("tipPanel", panel).Set("tipAnimator", animator)
            .Set("tipTitle", title).Set("tipText", text).Set("tipDuration", 1f).Set("timeSlowIndicator", new GameObject());
        // Run(3) lets the manager set up before the first tip is shown.
        Run(3);
        ui.ShowTip("Dash", "press shift");
        Assert.True(panel.activeSelf);
        Assert.Equal("Dash", title.text);
        Assert.Equal("tip - press shift", text.text);
        // With tipDuration 1, Display is the only trigger after Run(45), and FadeOut arrives
        // within the next 8 steps. The panel stays active while the 0.2 stateLength fade plays and
        // is hidden 12 steps later.
        Run(45);
        Assert.Equal(new[] { "Display" }, animator.triggers);
        Run(8);
        Assert.Equal(new[] { "Display", "FadeOut" }, animator.triggers);
        Assert.True(panel.activeSelf);
        Run(12);
        Assert.False(panel.activeSelf);

        // A tip shown while the last one fades stays.
        ui.ShowTip("Jump", "press space");
        // Run(52) puts the Jump tip into its fade before Crouch arrives.
        Run(52);
        Assert.Equal("FadeOut", animator.triggers[^1]);
        ui.ShowTip("Crouch", "press down");
        Run(20);
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void TutorialDisplaysAndFadesItsSteps()
    {
        Animator move = new GameObject().AddComponent<Animator>(), jump = new GameObject().AddComponent<Animator>();
        var tutorial = new GameObject("Tutorial").AddComponent<TutorialLevel>().Set("tutorialSteps", new List<TutorialLevel.TutorialStep>
        {
            new() { type = TutorialStepType.Move, animator = move },
            new() { type = TutorialStepType.Jump, animator = jump },
        });
        Run();
        // Only the first step's animator gets Display on the first Run.
        Assert.Equal(new[] { "Display" }, move.triggers);
        tutorial.ShowTutorialStep(TutorialStepType.Jump);
        // Completing fades the step shown last, Jump, and leaves the Move step with just its
        // Display trigger.
        tutorial.CompleteTutorialStep();
        Assert.Equal(new[] { "Display", "FadeOut" }, jump.triggers);
        Assert.Single(move.triggers);
    }
}
