/*
 * Weapon tests built on GameTest: slot switching, fire rates, projectiles, melee triggers,
 * throwables, and a hammer that returns to its owner, for both the player's Hands and bot
 * WeaponControllers. Tests drive weapons through WeaponController calls, or through SendMessage to
 * a weapon object's trigger handlers. They then advance time and find spawned clones by name with
 * Named. Shoot builds a bare projectile from the pistol's bullet prefab wherever a bullet with a
 * chosen position and velocity is needed.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

public class WeaponTests : GameTest
{
    [Fact]
    public void SwitchingShowsOneWeaponAndTheIconAndArmFollow()
    {
        StartRound("Shotgun");
        // Shotgun is slot 2, and only its weapon object is active.
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, Hands.weapons.Length).Where(i => Hands.weapons[i].weaponObject.activeSelf));
        Assert.True(Hands.weapons[2].isActive);
        // The fire icon sprite follows the held weapon: PhysicalBullets for the shotgun, melee for
        // slot 6.
        Assert.Equal("PhysicalBullets", FireIconVisualizator.instance.image.sprite.name);

        Hands.ChangeWeaponTo(Hands.weapons[6]);
        Assert.Equal(6, Hands.currentWeaponId);
        Assert.False(Hands.weapons[2].isActive);
        Assert.Equal("melee", FireIconVisualizator.instance.image.sprite.name);
        Hands.ChangeWeaponToZERO();
        // ChangeWeaponToZERO selects slot 20 and marks the hands unarmed.
        Assert.Equal(20, Hands.currentWeaponId);
        Assert.True(Hands.isUnarmed);

        var bot = Level.Bots[0].GetComponent<WeaponController>();
        bot.ChangeWeaponTo(bot.weapons[3]);
        // A bot's BotController.weaponId follows its WeaponController's selection.
        Assert.Equal(3, bot.GetComponent<BotController>().weaponId);

        // After one step the arm faces where armRotator faces.
        Hands.armRotator.rotation = Quaternion.Euler(10, 70, 0);
        EngineLoop.Step();
        Assert.Equal(Hands.armRotator.forward.ToString(), Hands.arm.forward.ToString());
        // Aiming at a point one unit up and one across gives forward (0.71, 0.71, 0), the
        // normalized (1, 1, 0).
        Hands.AimArmAt(Hands.arm.position + new Vector3(1, 1, 0));
        Assert.Equal(new Vector3(0.71f, 0.71f, 0).ToString(), Hands.arm.forward.ToString());
    }

    [Fact]
    public void FiringIsRateLimitedAndAnEmptyWeaponTurnsIntoItsThrowable()
    {
        StartRound("Pistol");
        var pistol = Hands.weapons[0];
        // Clearing the clip checks that firing puts soundFire back on the source.
        pistol.GetComponent<AudioSource>().clip = null;
        Hands.SetFire(true);
        // Holding fire gives one bullet at 0.1 s and a second by 0.4 s, so the pistol's shot
        // interval falls in that window.
        EngineLoop.Run(0.1f);
        Assert.Single(Named("Bullet(Clone)"));
        Assert.Equal(1, pistol.GetComponent<AudioSource>().timesPlayed);
        Assert.Equal(pistol.soundFire, pistol.GetComponent<AudioSource>().clip);
        EngineLoop.Run(0.3f);
        Assert.Equal(2, Named("Bullet(Clone)").Length);
        Assert.Equal(7, pistol.bulletsInMag);

        // With one round left, continued fire empties the pistol and swaps it for slot 1 holding
        // one round.
        pistol.bulletsInMag = 1;
        EngineLoop.Run(0.6f);
        Hands.SetFire(false);
        Assert.Equal(1, Hands.currentWeaponId);
        Assert.Equal(1, Held(Hands).bulletsInMag);

        // Firing slot 1 throws it: a Thrown clone leaves faster than 10 along z, and the hands end
        // unarmed.
        Hands.Fire();
        EngineLoop.Run(0.6f);
        var thrown = Named("Thrown(Clone)").Single();
        Assert.True(thrown.GetComponent<Rigidbody>().velocity.z > 10);
        Assert.True(Hands.isUnarmed);
    }

    [Fact]
    public void PelletsBurstsMeleeHammerAndReload()
    {
        StartRound("Shotgun");
        Hands.Fire();
        // One shotgun shot spawns 5 pellets.
        Assert.Equal(5, Named("Bullet(Clone)").Length);

        // Slot 21 fires a burst of three more bullets within 0.2 s, 8 bullets in total.
        Hands.ChangeWeaponTo(21);
        Hands.Fire();
        EngineLoop.Run(0.2f);
        Assert.Equal(8, Named("Bullet(Clone)").Length);

        Hands.ChangeWeaponTo(6);
        Hands.Fire();
        // Melee slot 6 sets the Attack flag; its use count reads 5 after 0.6 s.
        Assert.True(Held(Hands).meleeAnimator.GetBool("Attack"));
        EngineLoop.Run(0.6f);
        Assert.Equal(5, Held(Hands).bulletsInMag);

        Hands.ChangeWeaponTo(37);
        // Slot 37 throws the hammer as a projectile with 2 charges and its Hammer component
        // disabled, leaving the hands unarmed.
        Hands.Fire();
        Assert.True(Hands.isUnarmed);
        var hammer = Named("HammerProjectile(Clone)").Single().GetComponent<Hammer>();
        Assert.Equal((2, false), (hammer.chargesLeft, hammer.enabled));

        var pistol = Hands.weapons[0];
        pistol.bulletsInMag = 0;
        // WeaponFix leaves (8, 2); WeaponRechargeNow refills to 8 again and lowers bulletsMag from
        // 2 to 1.
        pistol.WeaponFix();
        Assert.Equal((8, 2), (pistol.bulletsInMag, pistol.bulletsMag));
        pistol.bulletsInMag = 0;
        pistol.WeaponRechargeNow();
        Assert.Equal((8, 1), (pistol.bulletsInMag, pistol.bulletsMag));
    }

    [Fact]
    public void BotThrowsAndRunsToItsWeaponThenBackToThePlayer()
    {
        StartRound();
        var bot = Level.Bots[0];
        var wc = bot.GetComponent<WeaponController>();
        wc.ChangeWeaponTo(0);
        wc.weapons[0].bulletsInMag = 1;
        // In RunToWeapon, firing the last round switches the bot to slot 1 and back to
        // RunToPlayer. Firing again puts it back in RunToWeapon with animator Param 1.
        bot.GetComponent<BotController>().state = BotController.BotState.RunToWeapon;
        wc.Fire();
        EngineLoop.Run(0.4f);
        Assert.Equal(1, bot.GetComponent<BotController>().weaponId);
        Assert.Equal(BotController.BotState.RunToPlayer, bot.GetComponent<BotController>().state);
        wc.Fire();
        Assert.Equal(BotController.BotState.RunToWeapon, bot.GetComponent<BotController>().state);
        Assert.Equal(1, bot.GetComponent<BotController>().animator.GetInteger("Param"));
    }

    [Fact]
    public void BulletsKeepTheirSpeedAndKillTheBotTheyHit()
    {
        StartRound("Pistol");
        BotAhead(6);
        Hands.Fire();
        EngineLoop.Step();
        // One step after firing, the bullet moves at 27 units per second.
        Assert.Equal(27, Named("Bullet(Clone)").Single().GetComponent<Rigidbody>().velocity.magnitude, 3);
        EngineLoop.Run(0.3f);
        // The bot 6 units ahead dies within 0.3 s: bots drop to 2, score and kills rise by 10 and
        // 1, and one blood effect spawns.
        Assert.Equal(2, Level.Bots.Count);
        Assert.Equal((10, 1), (Game.Score, Game.Kills));
        Assert.Single(Named("Blood(Clone)"));
    }

    Projectile Shoot(Vector3 from, Vector3 velocity)
    {
        var bullet = Object.Instantiate(Hands.weapons[0].bulletPrefab, from, Quaternion.identity);
        bullet.GetComponent<Rigidbody>().velocity = velocity;
        var p = bullet.GetComponent<Projectile>();
        // Speed is set to the velocity magnitude divided by 1.5, e.g. 27 gives 18.
        p.Speed = velocity.magnitude / 1.5f;
        return p;
    }

    [Fact]
    public void BulletsBounceUntilBounceMaxAndStopAtTriggerWalls()
    {
        StartRound();
        // Fired along +x at 27, the bullet is travelling back along negative x after 1 s and is
        // still visible at 2.5 s. By 4 s it is hidden and kinematic and has left one hit effect.
        var bullet = Shoot(new Vector3(15, 3, 17), new Vector3(27, 0, 0));
        EngineLoop.Run(1);
        Assert.True(bullet.rend.enabled);
        Assert.True(bullet.GetComponent<Rigidbody>().velocity.x < 0);
        EngineLoop.Run(1.5f);
        Assert.True(bullet.rend.enabled);
        EngineLoop.Run(1.5f);
        Assert.False(bullet.rend.enabled);
        Assert.True(bullet.GetComponent<Rigidbody>().isKinematic);
        Assert.Single(Named("HitParticles(Clone)"));

        // A trigger collider tagged Wall hides a bullet within 0.2 s, two units from its start.
        var wall = new GameObject("TriggerWall") { tag = "Wall" };
        wall.transform.position = new Vector3(5, 3, 17);
        wall.AddComponent<BoxCollider>().isTrigger = true;
        var stopped = Shoot(new Vector3(3, 3, 17), new Vector3(27, 0, 0));
        EngineLoop.Run(0.2f);
        Assert.False(stopped.rend.enabled);

        // A bullet with zero velocity still exists at 30 s and is destroyed by 30.5 s.
        var idle = Shoot(new Vector3(3, 3, -17), Vector3.zero);
        EngineLoop.Run(29.5f, 0.5f);
        Assert.True(idle);
        EngineLoop.Run(1, 0.5f);
        Assert.False(idle);
    }

    [Fact]
    public void PenetratingBulletsPassThroughBodies()
    {
        StartRound();
        var bot = BotAhead(4);
        var bullet = Shoot(Game.player.position + new Vector3(0, 1, 1), Game.player.forward * 27);
        // A penetrating bullet kills the bot 4 units ahead yet stays visible. Its collider is off
        // just after the hit and back on 0.25 s later.
        bullet.Penetrate = true;
        EngineLoop.Run(0.2f);
        Assert.False(bot);
        Assert.True(bullet.rend.enabled);
        Assert.False(bullet.GetComponent<Collider>().enabled);
        EngineLoop.Run(0.25f);
        Assert.True(bullet.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void HammerWithChargesDropsAPickupThatFliesBackToItsMaster()
    {
        StartRound("Hammer");
        var bot = BotAhead(5);
        // The hammer kills the bot 5 units ahead and becomes the newest pickup, with id 37, 2 uses
        // and a Hammer whose master is the player. Within a second it comes within √3 of the
        // player, since the squared distance is under 3.
        Hands.Fire();
        EngineLoop.Run(0.3f);
        Assert.False(bot);
        var pickup = Level.WeaponSpawnPoints.Last().GetComponent<PickUpWeapon>();
        Assert.Equal((37, 2), (pickup.WeaponId, pickup.Ammo));
        Assert.Equal(Game.player, pickup.GetComponent<Hammer>().myMaster);
        EngineLoop.Run(1);
        Assert.True((pickup.transform.position - Game.player.position).sqrMagnitude < 3);

        var master = Level.Bots[0];
        master.GetComponent<WeaponController>().ChangeWeaponToZERO();
        // A hammer pickup spawned 6 units above an unarmed bot, with that bot as master, reaches
        // it within a second. The bot then holds slot 37, and the pickup is destroyed.
        Level.SpawnNewWeapon(37, 2, master.transform.position + new Vector3(0, 6, 0), out GameObject flying);
        flying.AddComponent<Hammer>().myMaster = master.transform;
        EngineLoop.Run(1);
        Assert.Equal(37, master.GetComponent<WeaponController>().currentWeaponId);
        Assert.False(flying);
    }

    [Fact]
    public void MeleeSwingKillsOncePerTargetAndCostsOneUse()
    {
        StartRound("Katana");
        var katana = Hands.weapons[6];
        BotAhead(1.2f);
        Hands.Fire();
        // ActivateTrigger is sent by hand, so the hit check runs on the next step without the
        // swing animation.
        katana.weaponObject.SendMessage("ActivateTrigger");
        EngineLoop.Step();
        // The bot 1.2 units ahead dies, and the katana drops from 5 uses to 4.
        Assert.Equal(2, Level.Bots.Count);
        Assert.Equal(10, Game.Score);
        Assert.Equal(4, katana.bulletsInMag);
        Assert.Single(Named("Blood(Clone)"));

        var reflector = BotAhead(1.2f);
        // A bot with a BulletsReflector survives the swing, and the katana keeps its 4 uses.
        // DeactivateTrigger also clears the Attack flag.
        reflector.AddComponent<BulletsReflector>();
        katana.weaponObject.SendMessage("ActivateTrigger");
        EngineLoop.Step();
        Assert.True(reflector);
        Assert.Equal(4, katana.bulletsInMag);
        katana.weaponObject.SendMessage("DeactivateTrigger");
        Assert.False(katana.meleeAnimator.GetBool("Attack"));

        // With the reflector moved away and Damage set to 0, the next hit stuns the second bot
        // instead of killing it and still costs one use.
        reflector.transform.position += new Vector3(0, 0, 50);
        katana.weaponObject.GetComponent<MeleeWeaponTrigger>().Damage = 0;
        var stunned = BotAhead(1.2f, 1).GetComponent<BotController>();
        katana.weaponObject.SendMessage("ActivateTrigger");
        EngineLoop.Step();
        Assert.Equal(BotController.BotState.Stunned, stunned.state);
        Assert.Equal(3, katana.bulletsInMag);

        // With one use left, the reopened trigger spends it, the katana is thrown and the hands
        // end unarmed.
        katana.bulletsInMag = 1;
        katana.weaponObject.SendMessage("DeactivateTrigger");
        EngineLoop.Step();
        katana.weaponObject.SendMessage("ActivateTrigger");
        EngineLoop.Step();
        Assert.Single(Named("Thrown(Clone)"));
        Assert.True(Hands.isUnarmed);
    }

    [Fact]
    public void BotMeleeHitsThePlayerThroughItsMainTrigger()
    {
        StartRound("Pistol");
        var bot = Level.Bots[0];
        bot.transform.position = Game.player.position - Game.player.forward * 1.2f;
        bot.GetComponent<WeaponController>().ChangeWeaponTo(6);
        // The bot's melee hit is started through the MainTrigger object under the bot's own root.
        Named("MainTrigger").First(t => t.transform.root == bot.transform).SendMessage("ActivateTrigger");
        EngineLoop.Step();
        // The hit costs a life, stuns the player and knocks the pistol out. The pistol lands as a
        // pickup with 8 rounds exactly three units in front of the player.
        Assert.Equal(2, Game.Lives);
        Assert.True(Game.player.GetComponent<FirstPersonController>().isStunned);
        Assert.True(Hands.isUnarmed);
        var dropped = Level.WeaponSpawnPoints.Last().GetComponent<PickUpWeapon>();
        Assert.Equal((0, 8), (dropped.WeaponId, dropped.Ammo));
        Assert.Equal((Game.player.position + Game.player.forward * 3).ToString(), dropped.transform.position.ToString());
    }

    [Fact]
    public void ThrownObjectsCrackAndStunOrKill()
    {
        StartRound("Bottle");
        var bot = BotAhead(4);
        Hands.Throw();
        EngineLoop.Run(0.2f);
        var first = Named("Thrown(Clone)").Single().GetComponent<ThrowableObject>();
        Assert.Equal(BotController.BotState.Stunned, bot.GetComponent<BotController>().state);
        // A bottle that hits a bot stuns it and breaks, with every part made non-kinematic.
        Assert.All(first.Parts, p => Assert.False(p.isKinematic));

        var thrown = Hands.weapons[11].bulletPrefab;
        // A second thrown copy dropped just above the bot kills it for 10 points. The first bottle
        // is destroyed within 3 s.
        Object.Instantiate(thrown, bot.transform.position + Vector3.up, Quaternion.identity);
        EngineLoop.Step();
        Assert.False(bot);
        Assert.Equal(10, Game.Score);
        EngineLoop.Run(3);
        Assert.False(first);

        Hands.ChangeWeaponTo(0);
        var fpc = Game.player.GetComponent<FirstPersonController>();
        Object.Instantiate(thrown, Game.player.position + Vector3.up, Quaternion.identity);
        EngineLoop.Step();
        // The first object falling on the player costs no life, but it stuns the player and knocks
        // the pistol out as a pickup.
        Assert.Equal(3, Game.Lives);
        Assert.True(fpc.isStunned);
        Assert.True(Hands.isUnarmed);
        Assert.Equal(0, Level.WeaponSpawnPoints.Last().GetComponent<PickUpWeapon>().WeaponId);

        // A second object costs a life, and the stun has ended 1.6 s later.
        Object.Instantiate(thrown, Game.player.position + Vector3.up, Quaternion.identity);
        EngineLoop.Step();
        Assert.Equal(2, Game.Lives);
        EngineLoop.Run(1.6f);
        Assert.False(fpc.isStunned);
    }
}
