/*
 * Tests zombie spawning, pooling, sight, attacks, poison, models, death with loot, and the gap
 * that item 8 affects. Most tests skip the lift ride by clearing Lift.IsInBunker directly. Zombies
 * come from Zombies.Place, which fills the first null entry of Spawner.Enemies. Each test checks
 * positions, private fields, the spawner's pool or the coroutines counted by Play.Running. Seeds
 * are passed to Play where a zombie's random choices matter, such as its weapon.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 15-18 and 3: zombie spawning, behaviour, death and loot, the gap, poison.</summary>
public class ZombieTests
{
    /// <summary>
    /// Clearing the flag makes spawning and sight behave as on the surface while the player stays
    /// where the game starts.
    /// </summary>
    static Play OutOfTheBunker(int seed = 1)
    {
        var play = new Play(seed);
        Lift.singleton.IsInBunker = false;
        return play;
    }

    /// <summary>
    /// Freed entries of Enemies are null, so only the filled entries are counted.
    /// </summary>
    static int Alive => Spawner.singleton.Enemies.Count(e => e != null);

    [Fact]
    public void ZombiesSpawnAroundThePlayerOutOfTheBunkerOnly()
    {
        // Ten seconds in the bunker spawn nothing. Once out, spawned zombies appear 10 to 29 units
        // away horizontally, and two to four are alive after another 10 s.
        var play = new Play().Run("wait 10");
        Assert.Equal(0, Alive);
        Lift.singleton.IsInBunker = false;
        for (int i = 0; i < 100; i++)
        {
            play.Run("wait 0.1");
            Transform last = Spawner.singleton.Enemies[Alive - 1 < 0 ? 0 : Alive - 1];
            if (last == null || last.GetComponent<ZombieHealth>().hp != 0) continue;
            Vector3 d = last.position - Play.Player.position;
            d.y = 0;
            Assert.InRange(d.magnitude, 10, 29);
        }
        Assert.InRange(Alive, 2, 4);
        Assert.Contains("Zombie(Clone)", play.Host.World());
    }

    [Fact]
    public void BesideTheBunkerAndAtTheSurfacesEdgeNoZombieSpawnsBelowTheSurface()
    {
        // The lift ride puts the player on the surface. There, and at z -99.5 near the edge, 1000
        // sampled spawn points all lie above y 6.
        new Play().Run("turn 180 0", "hold W 1.6", "wait 1.2");
        Assert.False(Lift.singleton.IsInBunker);
        for (int i = 0; i < 1000; i++) Assert.True(Spawner.singleton.GetPosition().y > 6);
        Play.Player.position = new Vector3(0, 6.4f, -99.5f);
        for (int i = 0; i < 1000; i++) Assert.True(Spawner.singleton.GetPosition().y > 6);
    }

    [Fact]
    public void NoSpawnWhenEnoughZombiesAreNear()
    {
        OutOfTheBunker();
        // Five zombies at x -5, -3, -1, 1, 3 block spawning until CurrentMaxAmount is raised to 6.
        for (int i = 0; i < 5; i++) Zombies.Place(new Vector3(-5 + 2 * i, 0, 5));
        Assert.False(Spawner.singleton.ShouldSpawn());
        Spawner.singleton.CurrentMaxAmount = 6;
        Assert.True(Spawner.singleton.ShouldSpawn());
    }

    [Fact]
    public void FarZombiesArePooledAndPooledOnesAreReused()
    {
        var play = OutOfTheBunker();
        // A zombie 70 units away is switched off within 5.1 s, taken out of Enemies and kept in
        // the usual pool's first entry.
        ZombieHealth far = Zombies.Place(new Vector3(0, 6.4f, 70));
        play.Run("wait 5.1");
        Assert.False(far.gameObject.activeSelf);
        Assert.Same(far.gameObject, Spawner.singleton.EnemiesCACHEusual[0]);
        Assert.DoesNotContain(Spawner.singleton.Enemies, e => e == far.transform);
        // Up to ten Spawn calls must reuse it, clear its pool entry and start its AIupdate exactly
        // once, not twice.
        for (int i = 0; i < 10 && !far.gameObject.activeSelf; i++) Spawner.singleton.Spawn();
        Assert.True(far.gameObject.activeSelf);
        Assert.Contains(Spawner.singleton.Enemies, e => e == far.transform);
        Assert.Null(Spawner.singleton.EnemiesCACHEusual[0]);
        Assert.Equal(1, Play.Running(far.GetComponent<ZombieAI>(), "AIupdate"));
    }

    /// <summary>
    /// weaponType is private, so its enum name is compared with "Steel".
    /// </summary>
    static bool Melee(ZombieHealth zombie) => Play.Field<object>(zombie.GetComponent<ZombieAI>(), "weaponType").ToString() == "Steel";

    [Fact]
    public void AZombieThatSeesThePlayerWalksUpAndHitsWithItsMeleeWeapon()
    {
        // With seed 3 the zombie carries a melee weapon. From (5, 0, -5) facing yaw 280 it sees
        // the player within 0.3 s.
        var play = OutOfTheBunker(3);
        ZombieHealth zombie = Zombies.Place(new Vector3(5, 0, -5));
        zombie.transform.rotation = Quaternion.Euler(0, 280, 0);
        play.Run("wait 0.3");
        Assert.True(Melee(zombie));
        Assert.True(zombie.GetComponent<ZombieAI>().ableToSeePlayer);
        play.Run("wait 3");
        // After 3 s it stands 1 to 2.5 units from the origin. It faces yaw 310 to 320, near the
        // 315 of the line from (5, -5) to (0, 0), and the player has lost hp.
        Assert.InRange(zombie.transform.position.magnitude, 1, 2.5f);
        Assert.InRange(zombie.transform.eulerAngles.y, 310, 320);
        Assert.True(PlayerHealth.singleton.hp < 100);
        Assert.Equal(0, Play.Running(zombie.GetComponent<ZombieAI>(), "RotateCoroutine"));
    }

    [Fact]
    public void AGunZombieShootsPooledBulletsThatTakeHp()
    {
        var play = OutOfTheBunker(1);
        ZombieHealth zombie = null;
        // Seeds 0, 1, 2 and on are tried in turn, each replacing the previous zombie, until the
        // weapon is not melee.
        for (int seed = 0; zombie == null || Melee(zombie); seed++)
        {
            if (zombie != null) Object.Destroy(zombie.gameObject);
            Random.InitState(seed);
            zombie = Zombies.Place(new Vector3(4, 0, -4));
            zombie.transform.rotation = Quaternion.Euler(0, 315, 0);
            play.Run("wait 0.1");
        }
        play.Run("wait 4");
        Assert.True(PlayerHealth.singleton.hp < 100);
        // The gun zombie hurts the player while staying at x 4.
        Assert.Equal(4, zombie.transform.position.x, 1);
    }

    [Fact]
    public void InTheBunkerAZombieNeverSeesThePlayer()
    {
        var play = new Play();
        // In the bunker the zombie never sees the player and never attacks. It still moves more
        // than a unit from where it was placed.
        ZombieHealth zombie = Zombies.Place(new Vector3(2, 0, -2));
        zombie.transform.rotation = Quaternion.Euler(0, 315, 0);
        play.Run("wait 6");
        Assert.False(zombie.GetComponent<ZombieAI>().ableToSeePlayer);
        Assert.Equal(100, PlayerHealth.singleton.hp);
        Assert.True((zombie.transform.position - new Vector3(2, 0, -2)).magnitude > 1);
    }

    /// <summary>Whether a fresh zombie south-east of the player, turned yaw, sees the player on its first look.</summary>
    static bool Sees(Play play, float yaw, KeyCode held = KeyCode.None)
    {
        // (4, 0, -4) faces the player at yaw 315. KeyCode.None is set when no key is given. The
        // 0.1 s after Destroy lets the removal finish before the next call.
        ZombieHealth zombie = Zombies.Place(new Vector3(4, 0, -4));
        zombie.transform.rotation = Quaternion.Euler(0, yaw, 0);
        Input.SetKey(held, true);
        play.Run("wait 0.06");
        Input.SetKey(held, false);
        bool sees = zombie.GetComponent<ZombieAI>().ableToSeePlayer;
        Object.Destroy(zombie.gameObject);
        play.Run("wait 0.1");
        return sees;
    }

    [Fact]
    public void SprintingWidensAndCrouchingNarrowsTheViewCone()
    {
        var play = OutOfTheBunker();
        // Yaw 235 is 80 degrees off and unseen unless LeftControl is held. Yaw 247 is 68 degrees
        // off and seen unless LeftShift is held.
        Assert.True(Sees(play, 315));
        Assert.False(Sees(play, 235));
        Assert.True(Sees(play, 235, KeyCode.LeftControl));
        Assert.True(Sees(play, 247));
        Assert.False(Sees(play, 247, KeyCode.LeftShift));
    }

    [Fact]
    public void AnInfectedZombiePoisonsThePlayerInTicks()
    {
        var play = OutOfTheBunker();
        // An infected zombie 2.1 units away and facing the player poisons it within 1.2 s. This
        // shows the poison panel and lens distortion.
        ZombieHealth zombie = Zombies.Place(new Vector3(1.5f, 0, -1.5f), true);
        zombie.transform.rotation = Quaternion.Euler(0, 315, 0);
        play.Run("wait 1.2");
        Assert.True(Effects.singleton.poisoned);
        GameObject panel = Play.Field<GameObject>(Effects.singleton, "PoisonPanel");
        Assert.True(panel.activeSelf);
        var volume = Camera.main.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
        Assert.True(volume.profile.GetSetting<UnityEngine.Rendering.PostProcessing.LensDistortion>().active);
        Object.Destroy(zombie.gameObject);
        // With the zombie gone, poison alone takes 5 or 6 hp in 3 s and has ended within 8 more.
        int hp = PlayerHealth.singleton.hp;
        play.Run("wait 3");
        Assert.InRange(PlayerHealth.singleton.hp, hp - 6, hp - 5);
        play.Run("wait 8");
        Assert.False(panel.activeSelf);
        Assert.False(Effects.singleton.poisoned);
        Assert.False(volume.profile.GetSetting<UnityEngine.Rendering.PostProcessing.ChromaticAberration>().active);
    }

    [Fact]
    public void InfectedZombiesAlwaysWearTheirOwnModel()
    {
        var play = new Play();
        for (int i = 0; i < 4; i++)
        {
            // Each of the four infected zombies keeps model 0.
            ZombieMesh mesh = Zombies.Place(new Vector3(-4 + 2 * i, 0, -6), true).GetComponent<ZombieMesh>();
            play.Run("wait 0.1");
            Assert.Equal(0, mesh.modelID);
        }
    }

    [Fact]
    public void AKilledZombieGoesRagdollThenBackToThePoolAndDropsLoot()
    {
        var play = new Play(4);
        ZombieHealth zombie = Zombies.Place(new Vector3(4, 0, -4));
        play.Run("wait 0.1");
        int lying = Object.FindObjectsOfType<PickableObj>().Length;
        // 150 damage kills the zombie and makes it a ragdoll: the animator is off, the head's
        // rigidbody is no longer kinematic and one weapon is unparented.
        zombie.GetDamage(150);
        Assert.True(zombie.dead);
        Assert.False(zombie.anim.enabled);
        Assert.False(zombie.model.transform.Find("Head").GetComponent<Rigidbody>().isKinematic);
        Assert.Contains(zombie.model.GetComponent<WeaponsHandler>().Weapons, w => w.transform.parent == null);
        // It stays active at 3.4 s and is pooled by 3.6 s with hp and dead reset, and its loot has
        // added pickable objects.
        play.Run("wait 3.4");
        Assert.True(zombie.gameObject.activeSelf);
        play.Run("wait 0.2");
        Assert.False(zombie.gameObject.activeSelf);
        Assert.Equal(100, zombie.hp);
        Assert.False(zombie.dead);
        Assert.DoesNotContain(Spawner.singleton.Enemies, e => e == zombie.transform);
        Assert.Same(zombie.gameObject, Spawner.singleton.EnemiesCACHEusual[0]);
        Assert.True(Object.FindObjectsOfType<PickableObj>().Length > lying);
    }

    /// <summary>The player, standing on the surface at the point, drops item 8 in front.</summary>
    static Play DropItemEight(Vector3 at)
    {
        // E opens the inventory, item 8 is dragged out of slot 0, and E closes it again. Two
        // seconds then pass.
        var play = new Play().Put(0, SceneBuilder.GapItem, 1);
        Play.Player.position = at;
        return play.Run("wait 0.2", "key E", "drag 0 out", "key E", "wait 2");
    }

    [Fact]
    public void ItemEightDroppedByTheGapHalvesTheSpawnWaitTenTimesThenStopsSpawning()
    {
        // Dropped near the gap, the spawner's timeFactor is still 1 after 2 s and has fallen to
        // between 0.1 and 0.6 three seconds later. Ten seconds after that it reaches 0 and the gap
        // switches off.
        var play = DropItemEight(new Vector3(0, 6.4f, -25));
        Assert.Equal(1, Spawner.singleton.timeFactor);
        play.Run("wait 3");
        Assert.InRange(Spawner.singleton.timeFactor, 0.1f, 0.6f);
        Assert.True(Gap.singleton.Active);
        play.Run("wait 10");
        Assert.Equal(0, Spawner.singleton.timeFactor);
        Assert.False(Gap.singleton.Active);
    }

    [Fact]
    public void ItemEightDroppedFarFromTheGapChangesNothing()
    {
        // Dropped at (10, 6.4, -30), after 14 s the factor is still 1 and the gap stays active.
        var play = DropItemEight(new Vector3(10, 6.4f, -30)).Run("wait 12");
        Assert.Equal(1, Spawner.singleton.timeFactor);
        Assert.True(Gap.singleton.Active);
    }
}
