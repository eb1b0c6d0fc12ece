/*
 * Shared base for the xUnit round and weapon tests. The constructor resets global engine state
 * (saved prefs, kill counter, time scale, recorded ads, virtual axes and random seed) and
 * registers the scene source, so each test starts from the same state. StartRound writes the save
 * keys a round reads, loads the Game scene and runs two frames. The static accessors then reach
 * the live singletons. Since all of this state is global, the assembly turns off parallel test
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine state and builds its scenes with the example's scene code.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// These are expression-bodied, so each access reads the current instance and follows scene
    /// reloads.
    /// </summary>
    protected static GameController Game => GameController.instance;
    protected static LevelController Level => LevelController.instance;
    protected static WeaponController Hands => Game.playerWeapons;

    protected GameTest(string cloud = null)
    {
        PlayerPrefs.DeleteAll();
        GameController.GlobalKills = 0;
        Time.timeScale = 1;
        AdManager.Instance.Shown.Clear();
        Joystick.VirtualAxes.Clear();
        // A fixed seed makes UnityEngine.Random sequences, and so spawns, repeat from test to
        // test.
        UnityEngine.Random.InitState(7);
        // A null cloud argument falls back to the cloud folder beside the test binaries.
        Scenes.Register(cloud ?? Path.Combine(AppContext.BaseDirectory, "cloud"));
    }

    protected static void StartRound(string item = "Unarmed", int difficulty = 0, bool endless = false)
    {
        PlayerPrefs.SetInt("levelCurrent", 1);
        PlayerPrefs.SetInt("difficulty", difficulty);
        PlayerPrefs.SetInt("endlessmode", endless ? 1 : 0);
        PlayerPrefs.SetString("selectedItem", item);
        EngineLoop.LoadScene("Game");
        // Two 1/60 s frames let the scene's start-up code run before a test inspects it.
        EngineLoop.Run(2 / 60f);
    }

    /// <summary>
    /// Only objects tagged Bullet or Untagged are searched, so a clone with any other tag is not
    /// found by name.
    /// </summary>
    protected static GameObject[] Named(string name) =>
        GameObject.FindGameObjectsWithTag("Bullet").Concat(GameObject.FindGameObjectsWithTag("Untagged"))
            .Where(g => g.name == name).ToArray();

    /// <summary>A bot, moved in front of the player at the given distance.</summary>
    protected static GameObject BotAhead(float distance, int index = 0)
    {
        var bot = Level.Bots[index];
        bot.transform.position = Game.player.position + Game.player.forward * distance;
        return bot;
    }

    protected static Weapon Held(WeaponController wc) => wc.weapons[wc.currentWeaponId];
}
