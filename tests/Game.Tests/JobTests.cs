/*
 * Drives the level through Level's input helpers and engine frames, then asserts on component
 * state, on the hearts that show and on lines counted in captured console output. Each test gets a
 * new instance, and its constructor points Console at a fresh writer, resets the time scale and
 * both axes, and reopens the level. This is needed because Time, Input and the engine's object
 * lists are static and would otherwise carry over between tests. Distances follow from the 0.02 s
 * frame: a velocity of 5 moves a body 0.1 per physics step, and 50 frames make one second.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Level;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a new copy of the level that examples/Level builds, with input and frames as a
/// player gives them, and reads what the scripts print.
/// </summary>
public class JobTests
{
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        System.Console.SetOut(output);
        Time.timeScale = 1f;
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Level.Open();
    }

    static T Player<T>() => Level.Player.GetComponent<T>();

    static Vector3 At => Level.Player.transform.position;

    static void Put(float x, float y = 0.5f) => Level.Player.transform.position = new Vector2(x, y);

    /// <summary>
    /// TrimEnd drops the carriage return that a Windows newline leaves, so whole lines compare
    /// equal.
    /// </summary>
    int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    /// <summary>
    /// 61 frames right reach the ladder at x 6, and 63 frames at the climb speed of 4 cover about 5
    /// units up. The last 20 frames walk onto the platform, which begins at x 6.5.
    /// </summary>
    static void ClimbOntoThePlatform()
    {
        Hold("Horizontal", 1, 61);
        Hold("Vertical", 1, 63);
        Hold("Horizontal", 1, 20);
    }

    [Fact]
    public void HoldingADirectionRunsAndFacesIt()
    {
        Hold("Horizontal", 1, 10);
        Assert.Equal(5f, Player<Rigidbody2D>().linearVelocity.x);
        // The expected value is 0.9, not 1.0: only nine of the ten frames move the body by 0.1, so
        // the velocity set in the first held frame takes effect from the next physics step.
        Assert.Equal(0.9f, At.x, 3);
        Assert.False(Player<SpriteRenderer>().flipX);
        Assert.Equal(1f, Player<Animator>().parameters["speed"]);

        Hold("Horizontal", -1, 1);
        Assert.Equal(-5f, Player<Rigidbody2D>().linearVelocity.x);
        Assert.True(Player<SpriteRenderer>().flipX);

        Frames(5);
        Assert.True(Player<SpriteRenderer>().flipX);
        Assert.Equal(0f, Player<Animator>().parameters["speed"]);
    }

    [Fact]
    public void JumpWorksOnlyOnTheGroundAndNotWhileClimbing()
    {
        Press("Jump");
        Assert.Equal(13f, Player<Rigidbody2D>().linearVelocity.y);
        Frames(5);
        Press("Jump");
        Assert.True(Player<Rigidbody2D>().linearVelocity.y < 13f);

        Frames(60);
        // 60 moving steps of 0.1 put the player on the ladder at x 6, and one frame of up starts
        // the climb. A jump while climbing must leave the vertical velocity at 0 and play no
        // second sound.
        Hold("Horizontal", 1, 61);
        Hold("Vertical", 1, 1);
        Press("Jump");
        Assert.Equal(0f, Player<Rigidbody2D>().linearVelocity.y);
        Assert.Equal(1, Count("sound: jump"));
    }

    [Fact]
    public void LadderClimbsWithoutGravityAndHoldsStillWithoutInput()
    {
        Hold("Horizontal", 1, 61);
        Hold("Vertical", 1, 20);
        Assert.Equal(0f, Player<Rigidbody2D>().gravityScale);
        Assert.Equal(4f, Player<Rigidbody2D>().linearVelocity.y);

        // This frame lets the velocity from the last held frame make its one step, as in the
        // running test, before y is read.
        Engine.Frame();
        float y = At.y;
        Frames(10);
        Assert.Equal(y, At.y, 3);
        Hold("Vertical", -1, 5);
        Assert.Equal(-4f, Player<Rigidbody2D>().linearVelocity.y);

        Hold("Horizontal", 1, 15);
        Assert.Equal(3f, Player<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void FallingFurtherThanTheSafeDistanceCostsOneHeart()
    {
        ClimbOntoThePlatform();
        Assert.Equal(5.5f, At.y, 2);
        // Walking off the platform's end at x 12 drops the box 5 units, from y 5 to the ground at
        // y 0, and the test expects that drop to cost one stat heart.
        Hold("Horizontal", 1, 50);
        Frames(40);
        Assert.Equal(0.5f, At.y, 2);
        Assert.Equal(4, Player<PlayerStats>().CurrentHp);
        Assert.Equal(4, Shown(Level.StatsHearts));
    }

    [Fact]
    public void AJumpAndAClimbDownCostNothing()
    {
        Press("Jump");
        Frames(60);
        ClimbOntoThePlatform();
        Hold("Horizontal", -1, 22);
        Hold("Vertical", -1, 30);
        Hold("Horizontal", -1, 15);
        Frames(40);
        Assert.Equal(0.5f, At.y, 2);
        Assert.Equal(5, Player<PlayerStats>().CurrentHp);
    }

    [Fact]
    public void AttackHitsOnTheFacingSideOncePerCooldown()
    {
        // At x 38.5 the attack point is at 39.1, which is 0.4 from the boss box's edge at 39.5,
        // inside the 0.5 circle the gizmo test draws there. The second press comes one frame
        // later, within the cooldown. Facing left puts the point at 37.9, 1.6 away, so that later
        // swing plays its sound but misses.
        Put(38.5f);
        Press("Fire1");
        Assert.Equal(1, Count("The boss has taken damage! HP remaining: 4"));
        Assert.Equal(true, Player<Animator>().parameters["attack"]);
        Press("Fire1");
        Assert.Equal(1, Count("sound: attack"));

        Hold("Horizontal", -1, 1);
        Frames(20);
        Press("Fire1");
        Assert.Equal(2, Count("sound: attack"));
        Assert.Equal(0, Count("The boss has taken damage! HP remaining: 3"));
    }

    [Fact]
    public void LandingFastCostsAPlayerHealthHeart()
    {
        Press("Jump");
        Frames(60);
        Assert.Equal(3, Shown(Level.HealthHearts));

        // Here the box's bottom starts at y 6, a drop of 6 units; the heart that gets hidden is
        // the last one, index 2.
        Put(0, 6.5f);
        Frames(60);
        Assert.Equal(2, Shown(Level.HealthHearts));
        Assert.False(Level.HealthHearts[2].activeSelf);
    }

    [Fact]
    public void TrapsHideHeartsFromTheTopAndTheLastReloadsTheScene()
    {
        GameObject before = Level.Player;
        // From x 13 the box moves about 1.9 to reach x 14.9, overlapping the trap's box at 14.5 to
        // 15.5. Each walk out and back in gives a new OnTriggerEnter2D rather than a stay, and the
        // third entry reloads the scene with all three hearts.
        Put(13);
        Hold("Horizontal", 1, 20);
        Assert.False(Level.HealthHearts[2].activeSelf);
        Hold("Horizontal", -1, 20);
        Hold("Horizontal", 1, 20);
        Assert.Equal(1, Shown(Level.HealthHearts));
        Assert.True(Level.HealthHearts[0].activeSelf);

        Hold("Horizontal", -1, 20);
        Hold("Horizontal", 1, 20);
        Assert.NotSame(before, Level.Player);
        Assert.Equal(3, Shown(Level.HealthHearts));
    }

    [Fact]
    public void ACoinIsCountedShownAndRemoved()
    {
        // 14 steps of 0.1 take the box to x 1.4, spanning 0.9 to 1.9. It overlaps the coin at 2
        // (1.5 to 2.5) but not the coin at 3, which is then the first Coin found.
        Hold("Horizontal", 1, 15);
        Assert.Equal(1, Player<PlayerInventory>().CoinsCount);
        Assert.Equal("1", Level.CoinText.text);
        Assert.Equal(1, Count("sound: coin"));
        Assert.Equal(3f, GameObject.FindGameObjectWithTag("Coin").transform.position.x);
    }

    [Fact]
    public void HitsInsideTheInvincibilityWindowAreIgnoredAndHealingStopsAtMax()
    {
        PlayerStats stats = Player<PlayerStats>();
        stats.TakeDamage(1);
        stats.TakeDamage(1);
        Assert.Equal(4, Shown(Level.StatsHearts));

        // 51 frames are 1.02 s, just past the window in which the second hit was ignored.
        Frames(51);
        stats.TakeDamage(2);
        Assert.Equal(2, Shown(Level.StatsHearts));
        stats.Heal(1);
        Assert.Equal(3, stats.CurrentHp);
        stats.Heal(5);
        Assert.Equal(5, Shown(Level.StatsHearts));
    }

    [Fact]
    public void DyingHidesAndStopsThePlayerOnce()
    {
        PlayerStats stats = Player<PlayerStats>();
        stats.TakeDamage(5);
        Assert.False(Player<SpriteRenderer>().enabled);
        Assert.False(Player<Collider2D>().enabled);
        Assert.Equal(RigidbodyType2D.Kinematic, Player<Rigidbody2D>().bodyType);
        // Kinematic bodies still move by their velocity in the physics step, so x staying at 0
        // shows that input no longer sets a velocity.
        Hold("Horizontal", 1, 10);
        Assert.Equal(0f, At.x);

        Frames(51);
        stats.TakeDamage(5);
        Assert.Equal(1, Count("The player has died."));
        Assert.Equal(1, Count("sound: death"));
        Assert.Equal(1, Count("sound: game over"));
    }

    [Fact]
    public void WithoutAGameOverScreenDeathReloadsTheScene()
    {
        Object.Destroy(Object.FindFirstObjectByType<GameOverManager>().gameObject);
        // Destroy takes effect only at the end of a frame, which is why this Frame runs first. The
        // reload then falls between 70 and 80 frames after the death, that is between 1.4 and 1.6
        // s.
        Engine.Frame();
        GameObject before = Level.Player;
        Player<PlayerStats>().TakeDamage(5);
        Frames(70);
        Assert.Same(before, Level.Player);
        Frames(10);
        Assert.NotSame(before, Level.Player);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void CrystalsAndHpShowOnScreenAndNoCrystalCountsOnceDead()
    {
        PlayerStats stats = Player<PlayerStats>();
        stats.AddCrystal();
        stats.TakeDamage(1);
        // The texts change only when a frame runs, so one frame runs before each read.
        Engine.Frame();
        Assert.Equal("Crystals: 1", Level.CrystalText.text);
        Assert.Equal("HP: 4/5", Level.HpText.text);

        Frames(51);
        stats.TakeDamage(4);
        stats.AddCrystal();
        Engine.Frame();
        Assert.Equal("Crystals: 1", Level.CrystalText.text);
    }

    [Fact]
    public void SpikesHurtOncePerInvincibilityWindowAlsoThroughAChildCollider()
    {
        PlayerStats stats = Player<PlayerStats>();
        // At x 17.2 the box spans 16.7 to 17.7 and meets the spikes' box (17.5 to 18.5) in the
        // first frame. While the player stays put, the next hurt comes 46 to 56 frames later, once
        // the window has passed.
        Put(17.2f);
        Engine.Frame();
        Assert.Equal(4, stats.CurrentHp);
        Frames(45);
        Assert.Equal(4, stats.CurrentHp);
        Frames(10);
        Assert.Equal(3, stats.CurrentHp);

        // The sword has no Rigidbody2D of its own, but its parent has one, so the physics step
        // pairs the sword's collider with the spikes. At x 16 the player's box (15.5 to 16.5)
        // misses the spikes and only touches the trap's edge, which the strict overlap test does
        // not count. The sword at 17.5 does reach the spikes.
        GameObject sword = new GameObject("Sword") { tag = "Player" };
        sword.transform.parent = Level.Player.transform;
        sword.transform.localPosition = new Vector2(1.5f, 0);
        sword.AddComponent<BoxCollider2D>().isTrigger = true;
        Put(16);
        Frames(51);
        Assert.Equal(2, stats.CurrentHp);
    }

    [Fact]
    public void SkeletonPatrolsAndTurnsAtATurnPoint()
    {
        // At 2 units/s the skeleton's right edge, starting near 25.5, meets the turn point's box
        // at 28.5 after 3 units, about 75 frames into the run.
        Frames(10);
        Assert.Equal(2f, Level.Skeleton.GetComponent<Rigidbody2D>().linearVelocity.x);
        Frames(100);
        Assert.Equal(-2f, Level.Skeleton.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.True(Level.Skeleton.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void SkeletonStopsFacesAndHitsAfterTheDelayOncePerCooldown()
    {
        // At 21.5 the player is about 3.5 from the skeleton, inside the r=4 circle the gizmo test
        // draws; at 23 the player is about 2 away, inside r=2.5. The frame counts bracket the
        // swing: no hit 20 frames into reach, one by 30 frames, none in the next 60, and another
        // within 15 more.
        Put(21.5f);
        Frames(2);
        Assert.Equal(0f, Level.Skeleton.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.True(Level.Skeleton.GetComponent<SpriteRenderer>().flipX);

        Put(23);
        Frames(20);
        Assert.Equal(5, Player<PlayerStats>().CurrentHp);
        Frames(10);
        Assert.Equal(4, Player<PlayerStats>().CurrentHp);
        Assert.Equal(1, Count("sound: skeleton attack"));
        Frames(60);
        Assert.Equal(4, Player<PlayerStats>().CurrentHp);
        Frames(15);
        Assert.Equal(3, Player<PlayerStats>().CurrentHp);
    }

    [Fact]
    public void SteppingOutOfRangeDodgesTheSkeletonsSwing()
    {
        Put(23);
        Frames(10);
        Put(21.5f);
        Frames(30);
        Assert.Equal(1, Count("The player managed to dodge the shot!"));
        Assert.Equal(5, Player<PlayerStats>().CurrentHp);
    }

    [Fact]
    public void SkeletonDiesOnceStopsAndIsRemovedAfterItsAnimation()
    {
        // The attack point at 24.2 is about 0.3 from the skeleton's left edge near 24.5. Presses
        // come 21 frames apart, past the cooldown, and the body is removed between 70 and 80
        // frames after the fatal press.
        Put(23.6f);
        for (int i = 0; i < 4; i++)
        {
            Press("Fire1");
            Frames(20);
        }
        Assert.Equal(1, Count("The skeleton is dead!"));
        Assert.Equal(1, Count("sound: skeleton death"));
        Assert.Equal(true, Level.Skeleton.GetComponent<Animator>().parameters["death"]);
        Assert.Equal(0f, Level.Skeleton.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.False(Level.Skeleton.GetComponent<Collider2D>().enabled);

        Frames(50);
        Assert.NotNull(Object.FindFirstObjectByType<SkeletonEnemy>());
        Frames(10);
        Assert.Null(Object.FindFirstObjectByType<SkeletonEnemy>());
    }

    [Fact]
    public void BossDiesOnceAndShowsTheVictoryScreen()
    {
        // Five hits, 21 frames apart, take maxHealth 5 down to 0. The extra TakeDamage call
        // returns at once because isDead is set, so the death logs and plays only once.
        Put(38.5f);
        for (int i = 0; i < 5; i++)
        {
            Press("Fire1");
            Frames(20);
        }
        Assert.True(Level.VictoryPanel.activeSelf);
        Level.Boss.GetComponent<BossSkeleton>().TakeDamage(1);
        Assert.Equal(1, Count("The boss is dead!"));
        Assert.Equal(1, Count("sound: skeleton death"));
    }

    [Fact]
    public void VictoryScreenPausesAndItsButtonsLoadWithTimeRunning()
    {
        Assert.False(Level.VictoryPanel.activeSelf);
        // Frame still applies a pending load while timeScale is 0, so one Frame after each button
        // is enough. MainMenu was never added, so its build index is −1 and loading it only clears
        // the objects.
        Level.Victory.ShowVictory();
        Assert.True(Level.VictoryPanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        GameObject before = Level.Player;
        Level.Victory.RestartLevel();
        Engine.Frame();
        Assert.NotSame(before, Level.Player);
        Assert.Equal(1f, Time.timeScale);

        Level.Victory.ShowVictory();
        Level.Victory.GoToMainMenu();
        Engine.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void GameOverScreenIsHiddenUntilASecondAfterDeath()
    {
        Assert.False(Level.GameOverPanel.activeSelf);
        Player<PlayerStats>().TakeDamage(5);
        // 45 frames are 0.9 s and 55 frames are 1.1 s, which bracket the one-second delay.
        Frames(45);
        Assert.False(Level.GameOverPanel.activeSelf);
        Frames(10);
        Assert.True(Level.GameOverPanel.activeSelf);
    }

    [Fact]
    public void EachSoundPlaysItsOwnClip()
    {
        AudioManager audio = AudioManager.Instance;
        audio.PlayPlayerJump();
        audio.PlayPlayerAttack();
        audio.PlayCoin();
        audio.PlayPlayerDeath();
        audio.PlayGameOver();
        audio.PlaySkeletonAttack();
        audio.PlaySkeletonDeath();
        string[] sounds = { "jump", "attack", "coin", "death", "game over", "skeleton attack", "skeleton death" };
        Assert.Equal(sounds.Select(s => "sound: " + s), output.ToString().Split('\n').Select(l => l.TrimEnd()).Where(l => l.StartsWith("sound:")));
    }

    [Fact]
    public void GizmosDrawOnTheSideTheSpriteFaces()
    {
        Level.Player.SendMessage("OnDrawGizmosSelected");
        Level.Skeleton.SendMessage("OnDrawGizmosSelected");
        // GroundCheck at (0, 0) and AttackPoint at (0.6, 0.5) follow from the player's position at
        // (0, 0.5). After turning left and jumping, the attack circle is drawn 0.6 to the player's
        // left and the ground circle turns red.
        Assert.Equal(1, Count("gizmo: green at (0.00, 0.00) r=0.2"));
        Assert.Equal(1, Count("gizmo: magenta at (0.60, 0.50) r=0.5"));
        Assert.Equal(1, Count($"gizmo: yellow at {(Vector2)Level.Skeleton.transform.position} r=4"));
        Assert.Equal(1, Count($"gizmo: red at {(Vector2)Level.Skeleton.transform.position} r=2.5"));

        Hold("Horizontal", -1, 1);
        Press("Jump");
        Frames(3);
        Level.Player.SendMessage("OnDrawGizmosSelected");
        Assert.Equal(1, Count($"gizmo: red at {(Vector2)Level.Player.transform.position - new Vector2(0, 0.5f)} r=0.2"));
        Assert.Equal(1, Count($"gizmo: magenta at {(Vector2)Level.Player.transform.position - new Vector2(0.6f, 0)} r=0.5"));
    }
}
