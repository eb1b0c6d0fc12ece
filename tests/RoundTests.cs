/*
 * Round-level tests built on GameTest. Each starts a round through the saved keys, then checks
 * scoring, lives, bots, pickups, ads, and how money is saved on win, loss, menu and replay. Round
 * start reads money from the %MONEY% key into Game.Score, and several tests seed that key and
 * compare it afterwards. Ads shown are recorded in AdManager.Instance.Shown, which the base
 * constructor clears, so each list holds only this test's ads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void RoundStartReadsTheSavesAndSetsUpTheLevel()
    {
        // The saved 120 becomes the round's starting Score.
        PlayerPrefs.SetFloat("%MONEY%", 120);
        StartRound("Katana", difficulty: 2);

        Assert.Equal(120, Game.Score);
        Assert.Equal(3, Game.Lives);
        Assert.All(Game.LiveIcons, icon => Assert.True(icon.activeSelf));
        // Difficulty 2 gives five bots.
        Assert.Equal(5, Level.Bots.Count);
        Assert.NotNull(GameObject.Find("Level1(Clone)"));
        // One bot spawn point lies at the player's x and z position.
        Assert.Contains(Level.BotSpawnPoints, p => p.transform.position.x == Game.player.position.x && p.transform.position.z == Game.player.position.z);
        foreach (var bot in Level.Bots)
        {
            // Each bot's line from one unit above it to the player is blocked by a wall. Its
            // squared distance is compared with MinRadiusToBot as it stands.
            Assert.True(Physics.Linecast(bot.transform.position + Vector3.up, Game.player.position, Level.WallsOnly));
            Assert.True((bot.transform.position - Game.player.position).sqrMagnitude > Level.MinRadiusToBot);
        }
        // Katana resolves to weapon slot 6.
        Assert.Equal(6, Hands.currentWeaponId);
        Assert.False(Hands.isUnarmed);
        Assert.False(Game.PickUpItemsButton.activeSelf);
    }

    [Fact]
    public void UnknownShopItemStartsUnarmed()
    {
        StartRound("Laser");
        Assert.True(Hands.isUnarmed);
        // An unknown item name gives slot 20, the unarmed slot.
        Assert.Equal(20, Hands.currentWeaponId);
    }

    [Fact]
    public void PickupsAreSpacedShowTheirModelFallAndRefill()
    {
        StartRound();
        // Three seconds let the pickups spawn and fall to the floor.
        EngineLoop.Run(3);

        var pickups = Level.WeaponSpawnPoints.Select(p => p.GetComponent<PickUpWeapon>()).ToList();
        Assert.True(pickups.Count >= 5);
        foreach (var a in pickups)
        {
            // Every pair of pickups is farther apart, in squared distance, than
            // MinRadiusBetweenWeapons.
            Assert.All(pickups.Where(b => b != a), b => Assert.True((a.transform.position - b.transform.position).sqrMagnitude > Level.MinRadiusBetweenWeapons));
            // Only the model at the pickup's WeaponId index is shown.
            Assert.Equal(new[] { a.WeaponId }, Enumerable.Range(0, a.WeaponModels.Length).Where(i => a.WeaponModels[i].activeSelf));
            Assert.Contains(a.WeaponId, Level.SpawnableWeapons);
            Assert.True(a.transform.position.y < 0.1f);
            // A pickup has a nonzero yaw exactly when its canRotate entry for that weapon is true.
            Assert.Equal(a.canRotate[a.WeaponId], a.transform.rotation.eulerAngles.y != 0);
        }

        // Removing two points and stepping once refills the list to at least five.
        Level.RemoveSpawnPoint(Level.WeaponSpawnPoints[0]);
        Level.RemoveSpawnPoint(Level.WeaponSpawnPoints[0]);
        EngineLoop.Step();
        Assert.True(Level.WeaponSpawnPoints.Count >= 5);
    }

    [Fact]
    public void PlayerPicksUpAndDropsTheHeldWeaponAndBotTakesAPickup()
    {
        StartRound("Pistol");
        EngineLoop.Run(2.5f);
        // The pistol keeps 3 rounds so that its dropped pickup can be checked for them.
        Hands.weapons[0].bulletsInMag = 3;
        var pickup = Level.WeaponSpawnPoints[0].GetComponent<PickUpWeapon>();
        int id = pickup.WeaponId;
        // Standing on a pickup shows the pick-up button after one step.
        Game.player.position = pickup.transform.position;
        EngineLoop.Step();
        Assert.True(Game.PickUpItemsButton.activeSelf);

        Game.BTN_PickUp();
        EngineLoop.Step();
        Assert.Equal(id, Hands.currentWeaponId);
        // The picked-up weapon comes fully loaded and its pickup is destroyed. The pistol it
        // replaces becomes the newest spawn point with 3 rounds, marked not fully loaded.
        Assert.Equal(Held(Hands).bulletsMagSize, Held(Hands).bulletsInMag);
        Assert.False(pickup);
        var dropped = Level.WeaponSpawnPoints.Last().GetComponent<PickUpWeapon>();
        Assert.Equal((0, 3, false), (dropped.WeaponId, dropped.Ammo, dropped.FullyLoaded));

        // Moving 3 units away hides the button again.
        Game.player.position += new Vector3(0, 0, 3);
        EngineLoop.Step();
        Assert.False(Game.PickUpItemsButton.activeSelf);

        var bot = Level.Bots[0];
        // An unarmed bot standing on the dropped pistol takes it with its 3 rounds, and the pickup
        // is destroyed.
        bot.GetComponent<WeaponController>().ChangeWeaponToZERO();
        bot.transform.position = dropped.transform.position;
        EngineLoop.Step();
        Assert.Equal(0, bot.GetComponent<WeaponController>().currentWeaponId);
        Assert.Equal(3, Held(bot.GetComponent<WeaponController>()).bulletsInMag);
        Assert.Equal(0, bot.GetComponent<BotController>().weaponId);
        Assert.False(dropped);
    }

    [Fact]
    public void KillScoresAndTheFourthOpensTheSuperReward()
    {
        StartRound();
        // Each shot kill adds 10 to Score, ScoreInThisRun and the label, and shows +10. Three
        // kills give 30 without opening the super reward screen.
        for (int i = 0; i < 3; i++) Game.EarnScoreForKill(GameController.KillType.shot);
        Assert.Equal((30, 30, 3), (Game.Score, Game.ScoreInThisRun, Game.Kills));
        Assert.Equal("30", Game.ScoreText.text);
        Assert.Equal("+10", BonusMoneyForKillVisualize.instance.text.text);
        Assert.True(BonusMoneyForKillVisualize.instance.text.gameObject.activeSelf);
        Assert.False(Game.ScreenSuperReward.activeSelf);

        // The fourth kill, here a melee one, opens the super reward screen and stops time.
        Game.EarnScoreForKill(GameController.KillType.melee);
        Assert.True(Game.ScreenSuperReward.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // SuperReward(50) brings Score to 90, closes the screen and resumes time.
        Game.SuperReward(50);
        Assert.Equal(90, Game.Score);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Game.ScreenSuperReward.activeSelf);

        // Reopening the screen, pausing and then closing it instead records the missiontrigger1 ad
        // and resumes time.
        Game.ScreenSuperReward.SetActive(true);
        Game.SetPause(false);
        Game.CloseSuperRewardPanel();
        Assert.Equal(new[] { "missiontrigger1" }, AdManager.Instance.Shown);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Game.ScreenSuperReward.activeSelf);
    }

    [Fact]
    public void HitsCostLivesWithInvulnerabilityAndRegenerate()
    {
        StartRound();
        var player = Game.player.GetComponent<Player>();
        // Two hits in a row cost only one life, and the third life icon is hidden.
        player.Kill();
        player.Kill();
        Assert.Equal(2, Game.Lives);
        Assert.False(Game.LiveIcons[2].activeSelf);
        Assert.True(BloodScreen.instance.overlay.activeSelf);

        // A hit 9 s later costs another life. Lives stay at 1 for the next 9 s and return to 2
        // within 1.5 s more, showing the second icon again.
        EngineLoop.Run(9);
        player.Kill();
        Assert.Equal(1, Game.Lives);
        EngineLoop.Run(9);
        Assert.Equal(1, Game.Lives);
        EngineLoop.Run(1.5f);
        Assert.Equal(2, Game.Lives);
        Assert.True(Game.LiveIcons[1].activeSelf);
    }

    [Fact]
    public void LosingTheLastLifeLosesTheRound()
    {
        PlayerPrefs.SetFloat("%MONEY%", 40);
        StartRound();
        var player = Game.player.GetComponent<Player>();
        for (int i = 0; i < 3; i++)
        {
            player.Kill();
            // A second between hits lets each of the three kills cost a life, unlike the
            // back-to-back hits above.
            EngineLoop.Run(1);
        }
        Assert.Equal(0, Game.Lives);
        Assert.True(Game.ScreenLose.activeSelf);
        // The death sound plays once, time stops, and the saved money stays at 40.
        Assert.Equal(1, GameObject.Find("sndDie").GetComponent<AudioSource>().timesPlayed);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(40, PlayerPrefs.GetFloat("%MONEY%"));
        // The delayed buttons and the single ad appear only after about a second.
        EngineLoop.Run(1.1f);
        Assert.True(Game.ShowTheseButtonsAfterTime.All(b => b.activeSelf));
        Assert.Equal(new[] { "win" }, AdManager.Instance.Shown);
    }

    [Fact]
    public void BotsLeaveOnDeathAndTheLastOneWins()
    {
        PlayerPrefs.SetFloat("%MONEY%", 40);
        StartRound(difficulty: 2);
        var bot = Level.Bots[0].GetComponent<BotController>();
        // A 1.5 s stun still holds at 1 s and has ended by 2 s, with the bot back in RunToPlayer.
        bot.Stun(1.5f);
        EngineLoop.Run(1);
        Assert.Equal(BotController.BotState.Stunned, bot.state);
        EngineLoop.Run(1);
        Assert.Equal(BotController.BotState.RunToPlayer, bot.state);

        // A dead bot is destroyed on the next step and removed from Level.Bots.
        bot.Death();
        EngineLoop.Step();
        Assert.False(bot);
        Assert.Equal(4, Level.Bots.Count);
        foreach (var b in Level.Bots.ToArray()) b.GetComponent<Player>().Kill();
        Assert.True(Game.ScreenWin.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // Winning adds 110 to the saved 40 and raises the saved difficulty from 2 to 3. The ad
        // waits about a second.
        Assert.Equal(40 + 110, PlayerPrefs.GetFloat("%MONEY%"));
        Assert.Equal(3, PlayerPrefs.GetInt("difficulty"));
        Assert.Empty(AdManager.Instance.Shown);
        EngineLoop.Run(1.1f);
        Assert.Equal(new[] { "win" }, AdManager.Instance.Shown);
        Assert.True(Game.ShowTheseButtonsAfterTime.All(b => b.activeSelf));
    }

    [Fact]
    public void EndlessModeSendsWavesAndShowsAdsOverTime()
    {
        StartRound(endless: true);
        // In endless mode a killed bot is not replaced at once. With Wave set to 8, the next kill
        // leaves one old bot, adds three armed ones and moves Wave to 9, and no win screen opens.
        Level.Bots[0].GetComponent<Player>().Kill();
        Assert.Equal(2, Level.Bots.Count);
        Game.Wave = 8;
        Level.Bots[0].GetComponent<Player>().Kill();
        Assert.Equal(1 + 3, Level.Bots.Count);
        Assert.All(Level.Bots.Skip(1), b => Assert.NotEqual(20, b.GetComponent<BotController>().weaponId));
        Assert.Equal(9, Game.Wave);
        Assert.False(Game.ScreenWin.activeSelf);

        // About three minutes of play record missiontrigger2 once. A lost round then adds the lose
        // ad.
        EngineLoop.Run(181, 0.5f);
        Assert.Equal(new[] { "missiontrigger2" }, AdManager.Instance.Shown);

        var player = Game.player.GetComponent<Player>();
        for (int i = 0; i < 3; i++)
        {
            player.Kill();
            EngineLoop.Run(1);
        }
        EngineLoop.Run(1.1f);
        Assert.Equal(new[] { "missiontrigger2", "lose" }, AdManager.Instance.Shown);
    }

    [Fact]
    public void PauseMenuAndReplay()
    {
        PlayerPrefs.SetFloat("%MONEY%", 40);
        StartRound();
        Game.SetPause(false);
        Assert.Equal(0, Time.timeScale);
        // SetPause(false) pauses: time stops and player control is disabled. SetPause(true)
        // resumes both.
        Assert.False(Game.playerController.isActive);
        Game.SetPause(true);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.playerController.isActive);
        GameObject.Find("PauseButton").GetComponent<PauseAds>().BTN_PauseClick();
        Assert.Equal(new[] { "pause" }, AdManager.Instance.Shown);

        Game.Score = 70;
        Game.SetPause(false);
        // LoadMenu saves Score (70) as money, restores time scale, clears the virtual axes and
        // destroys the GameController.
        Game.LoadMenu();
        EngineLoop.Step();
        Assert.Null(GameController.instance);
        Assert.Equal(70, PlayerPrefs.GetFloat("%MONEY%"));
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(UnityStandardAssets.CrossPlatformInput.Joystick.VirtualAxes);

        StartRound();
        Game.Score = 90;
        // Replay also saves Score (90). The reloaded round starts from that value, and no ad
        // follows the pause ad.
        Game.Replay();
        EngineLoop.Run(2 / 60f);
        Assert.Equal(90, PlayerPrefs.GetFloat("%MONEY%"));
        Assert.Equal(90, Game.Score);
        Assert.Empty(AdManager.Instance.Shown.Skip(1));
    }

    [Fact]
    public void MenuAfterAWinKeepsTheSavedPrize()
    {
        StartRound();
        foreach (var b in Level.Bots.ToArray()) b.GetComponent<Player>().Kill();
        // After the win, loading the menu with true leaves 100 as the saved money.
        Game.LoadMenu(true);
        EngineLoop.Step();
        Assert.Equal(100, PlayerPrefs.GetFloat("%MONEY%"));
    }
}
