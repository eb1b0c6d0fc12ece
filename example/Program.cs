using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Starts the game as the engine would: the loading scene, then a round with the fire button held at
// the nearest bot. The one argument, if given, is the cloud's address.
Scenes.Register(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "cloud"));
EngineLoop.LoadScene("Loading");
EngineLoop.Run(0.2f);
Console.WriteLine(GameObject.Find("CharText").GetComponent<Text>().text);

// The menu saves the chosen level and shop item.
PlayerPrefs.SetInt("levelCurrent", 1);
PlayerPrefs.SetString("selectedItem", "Pistol");
EngineLoop.LoadScene("Game");
EngineLoop.Step();

var game = GameController.instance;
var bot = LevelController.instance.Bots.OrderBy(b => (b.transform.position - game.player.position).sqrMagnitude).First();
game.playerWeapons.armRotator.LookAt(bot.transform.position + Vector3.up * 1.5f);
game.playerWeapons.SetFire(true);
EngineLoop.Run(3);
game.playerWeapons.SetFire(false);
EngineLoop.Run(1);

var held = game.playerWeapons.weapons[game.playerWeapons.currentWeaponId];
string screen = game.ScreenWin.activeSelf ? "win" : game.ScreenLose.activeSelf ? "lose" : game.ScreenSuperReward.activeSelf ? "super reward" : "none";
Console.WriteLine($"Score: {game.Score}  Kills: {game.Kills}  Lives: {game.Lives}  Bots left: {LevelController.instance.Bots.Count}");
Console.WriteLine($"In hand: {held.weaponName} ({held.bulletsInMag} loaded)  End screen: {screen}");
