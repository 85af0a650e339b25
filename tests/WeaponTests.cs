/*
 * Tests the held weapons: pistol, rifle, knife, grenade and flashlight. Items go into slots 20 and
 * 21 through Play.Put and are chosen with Alpha1 and Alpha2, which show the matching object from
 * HotBar.HandObjects. Shots are fired with click, press and held mouse buttons. Zombies placed by
 * Zombies.Place serve as targets, and one test sends a bullet's trigger message directly to reach
 * a body part.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 12-14 and 22: gun, melee weapon, grenade, flashlight.</summary>
public class WeaponTests
{
    /// <summary>
    /// The hand index is fixed per weapon object: 0 holds the pistol and 1 the rifle. The grenade
    /// and flashlight tests use 3 and 6.
    /// </summary>
    static ShootWeapon Gun(int hand) => HotBar.singleton.HandObjects[hand].GetComponent<ShootWeapon>();

    [Fact]
    public void TheGunFiresABulletThatHitsAZombieAndReloads()
    {
        var play = new Play().Put(20, SceneBuilder.Pistol, 1).Run("key Alpha1", "wait 0.1");
        ShootWeapon pistol = Gun(0);
        Assert.True(pistol.gameObject.activeSelf);
        Assert.Equal("<size=30><b>8</b></size>/8", pistol.BulletCounter.text);
        ZombieHealth zombie = Zombies.Place(new Vector3(0, 0, 3));
        // One shot takes the counter from 8 to 7 and the zombie at 3 units from 100 to 60. The
        // zombie turns toward the player, to a yaw between 150 and 210.
        play.Run("wait 0.1", "click 0", "wait 0.3");
        Assert.Equal("<size=30><b>7</b></size>/8", pistol.BulletCounter.text);
        Assert.Equal(60, zombie.hp);
        Assert.InRange(zombie.transform.eulerAngles.y, 150, 210);
        Assert.False(pistol.ready);
        // The slot's ItemWeapon mirrors the gun's bullets and readiness, and both are ready again
        // within 0.8 s.
        Assert.Equal(7, Play.Slots[20].Items.GetComponent<ItemWeapon>().BultsLeft);
        play.Run("wait 0.5");
        Assert.True(pistol.ready);
        Assert.True(Play.Slots[20].Items.GetComponent<ItemWeapon>().ready);
    }

    [Fact]
    public void AnEmptyMagazineRefillsAfterItsReloadTime()
    {
        var play = new Play().Put(20, SceneBuilder.Pistol, 1).Run("key Alpha1", "turn 0 60");
        ShootWeapon pistol = Gun(0);
        // Eight shots 0.6 s apart, aimed upward, empty the magazine. It is full again after 3.5 s.
        for (int i = 0; i < 8; i++) play.Run("click 0", "wait 0.6");
        Assert.Equal(0, pistol.bultsLeft);
        Assert.False(pistol.ready);
        play.Run("wait 3.5");
        Assert.Equal(8, pistol.bultsLeft);
        Assert.True(pistol.ready);
    }

    [Fact]
    public void AReloadBrokenOffByPuttingTheGunAwayRestartsWhenItIsChosenAgain()
    {
        // Switching to the empty slot 21 during the reload leaves the item not ready after a
        // second. Choosing the pistol again finishes within 0.7 s with 7 bullets.
        var play = new Play().Put(20, SceneBuilder.Pistol, 1).Run("key Alpha1", "turn 0 60", "click 0", "key Alpha2", "wait 1");
        Assert.False(Play.Slots[20].Items.GetComponent<ItemWeapon>().ready);
        play.Run("key Alpha1", "wait 0.7");
        Assert.True(Gun(0).ready);
        Assert.Equal(7, Gun(0).bultsLeft);
    }

    [Fact]
    public void ABulletHitsOnlyTheFirstBodyPartItMeets()
    {
        // At 1.5 units with a slight tilt, the ray could pass through more than one part. The hp
        // of 60 shows that only one 40 hit counted.
        var play = new Play().Put(20, SceneBuilder.Pistol, 1).Run("key Alpha1", "wait 0.1", "turn 0 8");
        ZombieHealth zombie = Zombies.Place(new Vector3(0, 0, 1.5f));
        play.Run("wait 0.1", "click 0", "wait 0.2");
        Assert.Equal(60, zombie.hp);
    }

    [Fact]
    public void HeadShotsCountDoubleAndSeenPlayersTakeNoStealthBonus()
    {
        var play = new Play();
        ZombieHealth zombie = Zombies.Place(new Vector3(0, 0, 3));
        play.Run("wait 0.1");
        Transform model = zombie.GetComponent<ZombieAI>().model.transform;
        void Hit(string part)
        {
            // OnTriggerEnter is sent to the bullet with a body part's collider, so no flight or
            // aiming is involved. After the hit the bullet deactivates.
            var bullet = Object.Instantiate(SceneBuilder.Prefabs.transform.Find("Pistol bullet").gameObject).GetComponent<BulletScript>();
            bullet.senderType = BulletScript.SenderType.Player;
            bullet.CurrentDamage = 10;
            bullet.gameObject.SendMessage("OnTriggerEnter", model.Find(part).GetComponent<Collider>());
            Assert.False(bullet.gameObject.activeSelf);
        }
        // A 10 damage hit on the head of a zombie that has not seen the player takes 40. On the
        // torso of a zombie that sees the player it takes 10.
        Hit("Head");
        Assert.Equal(60, zombie.hp);
        zombie.GetComponent<ZombieAI>().ableToSeePlayer = true;
        Hit("Torso");
        Assert.Equal(50, zombie.hp);
    }

    [Fact]
    public void BulletDamageFallsOffEverySecondWithinItsLimits()
    {
        var play = new Play().Put(20, SceneBuilder.Pistol, 1);
        // Standing on the surface and aiming 80 degrees up keeps the bullet flying. Its damage
        // goes from 20 to 10 after a second and to 5 after another, then stays at 5 after 3.1 s.
        Play.Player.position = new Vector3(0, 6.4f, -30);
        play.Run("key Alpha1", "turn 0 80", "click 0");
        BulletScript bullet = Object.FindObjectsOfType<BulletScript>().Single();
        Assert.Equal(20, bullet.CurrentDamage);
        play.Run("wait 1.1");
        Assert.Equal(10, bullet.CurrentDamage);
        play.Run("wait 2");
        Assert.Equal(5, bullet.CurrentDamage);
    }

    [Fact]
    public void AimingNarrowsTheSpreadAndSprintingLowersOnlyATwoHandedGun()
    {
        var play = new Play().Put(20, SceneBuilder.Pistol, 1).Put(21, SceneBuilder.Rifle, 1).Run("turn 180 0", "key Alpha1");
        // Two frames let the held right button take effect. Aiming sets the spread to 0.02 and
        // halves movement speed, and releasing sets the spread back to 2.
        Input.SetMouseButton(1, true);
        play.Host.Frames(2);
        Assert.True(Gun(0).aim);
        Assert.Equal(0.02f, Gun(0).currentSpread, 4);
        Assert.Equal(0.5f, PlayerController.singleton.speedModificator);
        Input.SetMouseButton(1, false);
        play.Host.Frames(2);
        Assert.Equal(2, Gun(0).currentSpread);
        // With LeftControl held, the pistol still fires (8 to 7). The two-handed rifle does not
        // fire (30 stays 30) and shows the two-handed animator flag.
        Input.SetKey(KeyCode.LeftControl, true);
        play.Run("click 0");
        Assert.Equal(7, Gun(0).bultsLeft);
        play.Run("key Alpha2", "click 0");
        Input.SetKey(KeyCode.LeftControl, false);
        Assert.Equal(0.5f, PlayerController.singleton.speedModificator);
        Assert.Equal(30, Gun(1).bultsLeft);
        Assert.True(Gun(1).GetComponent<Animator>().GetBool("bothhandshandle"));
        // Holding fire for 0.5 s spends two to five rifle bullets.
        play.Run("press 0 0.5");
        Assert.InRange(Gun(1).bultsLeft, 25, 28);
    }

    [Fact]
    public void TheMeleeWeaponHitsAZombieInReachOncePerDelay()
    {
        // The first swing hits nothing and the 0.6 s wait ends its delay. The zombie at 1.2 units
        // then takes 60 (100 to 40), and an immediate second click does nothing.
        var play = new Play().Put(20, SceneBuilder.Knife, 1).Run("key Alpha1", "click 0", "wait 0.6");
        ZombieHealth zombie = Zombies.Place(new Vector3(0, 0, 1.2f));
        play.Run("wait 0.1", "click 0");
        Assert.Equal(40, zombie.hp);
        play.Run("click 0");
        Assert.Equal(40, zombie.hp);
        play.Run("wait 0.6");
        // The zombie must not be left running its RotateToObject coroutine.
        Assert.Equal(0, Play.Running(zombie.GetComponent<ZombieAI>(), "RotateToObject"));
        // This sequence lands exactly one more 60 hit, taking the zombie to -20.
        play.Run("key E", "click 0", "key E", "click 0");
        Assert.Equal(-20, zombie.hp);
    }

    [Fact]
    public void AThrownGrenadeExplodesAfterItsFuseAndHurtsZombiesInItsRadius()
    {
        var play = new Play().Put(20, SceneBuilder.GrenadeItem, 2).Run("key Alpha1");
        Grenade held = HotBar.singleton.HandObjects[3].GetComponent<Grenade>();
        // Throwing unparents the held grenade, takes the slot from 2 to 1 and shows a new grenade
        // in the same hand.
        play.Run("click 0");
        Assert.Null(held.transform.parent);
        Assert.Equal(1, Play.Slots[20].amount);
        Assert.NotSame(held, HotBar.singleton.HandObjects[3].GetComponent<Grenade>());
        Assert.True(HotBar.singleton.HandObjects[3].gameObject.activeSelf);
        play.Run("wait 1.5");
        Vector3 landed = held.transform.position;
        // Zombies are placed 2 and 7 units from where the grenade landed. After 2 s the near one
        // has 40 to 60 hp and the far one is untouched.
        ZombieHealth near = Zombies.Place(landed + new Vector3(2, 0, 0)), far = Zombies.Place(landed + new Vector3(0, 0, -7));
        play.Run("wait 2");
        // Unity's overloaded == reports the destroyed grenade as null, but its C# object can still
        // be read, so its boom sound is checked afterwards.
        Assert.True(held == null);
        Assert.InRange(near.hp, 40, 60);
        Assert.Equal(100, far.hp);
        Assert.True(held.boom.isPlaying);
    }

    [Fact]
    public void AClickSwitchesTheFlashlight()
    {
        var play = new Play().Put(20, SceneBuilder.FlashlightItem, 1).Run("key Alpha1", "click 0");
        // Each click flips the flashlight's Light child between active and inactive.
        GameObject light = HotBar.singleton.HandObjects[6].transform.Find("Light").gameObject;
        Assert.True(light.activeSelf);
        play.Run("click 0");
        Assert.False(light.activeSelf);
    }
}
