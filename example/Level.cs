using UnityEngine;
using UnityEngine.Events;

// Builds the example's level in code, as the engine builds a scene; the tests use the same pieces.
public static class Level
{
    public static void Build()
    {
        Box("Ground", new Vector2(10, -0.5f), new Vector2(40, 1), "Ground");
        Player(new Vector2(0, 0.775f)).GetComponent<PlayerHealth>().Set("maxHealth", 1);
        Manager();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var start = new GameObject("Start");
        start.transform.position = new Vector2(0, 0.775f);
        new GameObject("Checkpoints").AddComponent<CheckpointManager>().Set("startPosition", start.transform);
        Box("Checkpoint", new Vector2(4, 1), new Vector2(0.5f, 2), trigger: true).AddComponent<Checkpoint>();
        Box("Spikes", new Vector2(8, 0.25f), new Vector2(1, 0.5f)).AddComponent<Spikes>();
    }

    public static GameObject Box(string name, Vector2 at, Vector2 size, string layer = "Default", bool trigger = false)
    {
        var box = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        box.transform.position = at;
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }

    // The GameManager, kept across loads, with its fade animator on the same object.
    public static GameManager Manager()
    {
        var manager = new GameObject("GameManager");
        var fade = manager.AddComponent<Animator>();
        fade.stateLength = 1f;
        return manager.AddComponent<GameManager>().Set("levelSwitchAnimator", fade);
    }

    // The player's collider is 1.5 high and its pivot 0.775 above its feet.
    public static PlayerController Player(Vector2 at)
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = at;
        var controller = player.AddComponent<PlayerController>();
        player.AddComponent<PlayerAbilities>().Set("dashParticles", Child<ParticleSystem>(player, "Dash"));
        player.AddComponent<PlayerScore>();
        player.GetComponent<Rigidbody2D>().gravityScale = 3;
        var collider = player.GetComponent<CapsuleCollider2D>();
        collider.size = new Vector2(0.8f, 1.5f);
        collider.offset = new Vector2(0, -0.025f);
        return controller.Set("playerMovementParams", new PlayerMovementParams
            {
                moveSpeed = 10, crouchMovementModifier = 0.5f, jumpForce = 12, maxJumpVelocity = 15, fallMultiplier = 2,
                jumpBufferTime = 0.1f, cayoteTime = 0.1f, climbingSpeed = 5, climbJumpForce = 300,
            })
            .Set("groundLayer", Mask("Ground")).Set("roofLayer", Mask("Roof")).Set("jumpPadLayer", Mask("JumpPad"))
            .Set("animator", player.AddComponent<Animator>())
            .Set("playerSprite", Child<SpriteRenderer>(player, "Sprite"))
            .Set("footstepParticles", Child<ParticleSystem>(player, "Footsteps"))
            .Set("landingParticles", Child<ParticleSystem>(player, "Landing"))
            .Set("onJump", new UnityEvent()).Set("onDash", new UnityEvent());
    }

    public static LayerMask Mask(string layer) => 1 << LayerMask.NameToLayer(layer);

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child.AddComponent<T>();
    }
}
