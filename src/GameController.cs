/*
 * Runs a single match. Start reads saved money, level, difficulty, mode and selected weapon from
 * PlayerPrefs, passes level setup to LevelController and equips the player through
 * WeaponController. During play, melee triggers report kills here, which raise score and kill
 * counts and refresh the HUD; the fourth kill in GlobalKills opens a reward panel that freezes
 * time until SuperReward or CloseSuperRewardPanel resumes it. LevelController calls DelayedAds
 * when a run ends, and Update counts that delay down in real time before showing an ad and the
 * end-screen buttons. The items list tracks pickups in reach and drives the pick-up button and
 * BTN_PickUp.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

public class GameController : MonoBehaviour {
    public enum KillType { melee, shot }

    public int Level;
    public int Difficulty;
    public bool EndlessMode;
    /// <summary>
    /// Seconds of scaled game time between ads in endless mode. Update adds Time.deltaTime to
    /// endlessModeAdsTimer, shows an ad once the timer passes this value, and then resets the timer
    /// to 0.
    /// </summary>
    private float endlessModeAdsCooldown = 180;
    private float endlessModeAdsTimer;

    public int Score, ScoreInThisRun;
    public int Kills;
    /// <summary>
    /// Static, so Replay and LoadMenu scene loads do not reset it. EarnScoreForKill opens the
    /// reward panel only when it equals exactly 4, so later kills never reopen it.
    /// </summary>
    public static int GlobalKills;
    public int Wave, TotalWaves, BotsPerWave;

    public Transform player;
    public PlayerController playerController;
    public WeaponController playerWeapons;
    public int Lives;

    public Text ScoreText;
    public Text KillCounterText;
    public GameObject[] LiveIcons;

    public int currentLevel;
    public int location;

    public GameObject ScreenWin, ScreenLose;
    public GameObject ScreenSuperReward;
    public GameObject[] ShowTheseButtonsAfterTime;
    public Joystick joystick;

    /// <summary>
    /// Armed by DelayedAds. Update counts delayTime down with unscaled time, so the countdown still
    /// runs while SetPause(false) holds the time scale at 0.
    /// </summary>
    private bool delay;
    private float delayTime;

    public GameObject PickUpItemsButton;
    /// <summary>
    /// Pickups the player can currently take. Entries are added and removed through
    /// CheckIfCanPickUpSomething, and destroyed objects are purged before use.
    /// </summary>
    public List<GameObject> items = new List<GameObject>();

    public GameObject BloodPrefab;

    public void OpenGameURL(string sURL) {
        Application.OpenURL(sURL);
    }

    private static GameController _instance;
    /// <summary>
    /// Found with FindObjectOfType on first use and then cached. After a scene load the cached
    /// object is destroyed and compares equal to null under Unity's overloaded ==, so the next
    /// access searches again.
    /// </summary>
    public static GameController instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<GameController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Both kill types add the same 10 points to Score and to ScoreInThisRun, and one to the
    /// per-match and static kill counters.
    /// </summary>
    public void EarnScoreForKill(KillType killType) {
        if (killType == KillType.melee) {
            Score += 10;
            ScoreInThisRun += 10;
            BonusMoneyForKillVisualize.instance.AddScore(10);
        }
        if (killType == KillType.shot) {
            Score += 10;
            ScoreInThisRun += 10;
            BonusMoneyForKillVisualize.instance.AddScore(10);
        }
        Kills++;
        GlobalKills++;
        if (GlobalKills == 4) {
            ShowSpecialReward();
        }
        UpdateKillsAndScoreTexts();
    }

    /// <summary>
    /// Freezes play: SetPause(false) sets the time scale to 0 and deactivates living players, then
    /// the reward panel is shown.
    /// </summary>
    void ShowSpecialReward() {
        SetPause(false);
        ScreenSuperReward.SetActive(true);
    }

    /// <summary>
    /// Adds amount to Score, hides the panel and resumes play. The larger Score reaches %MONEY%
    /// only when LoadMenu, Replay, Win or Lose later saves it.
    /// </summary>
    public void SuperReward(int amount) {
        Score += amount;
        UpdateKillsAndScoreTexts();
        ScreenSuperReward.SetActive(false);
        SetPause(true);
    }

    /// <summary>
    /// Arms the countdown that Update runs. With the 0.5 passed by LevelController, the ad and
    /// buttons appear half a real second after the end screen.
    /// </summary>
    public void DelayedAds(float time) {
        delay = true;
        delayTime = time;
    }

    /// <summary>
    /// Another way out of the reward panel: shows the "missiontrigger1" ad placement instead of
    /// granting money, then resumes play.
    /// </summary>
    public void CloseSuperRewardPanel() {
        AdManager.Instance.Show("missiontrigger1");
        SetPause(true);
        ScreenSuperReward.SetActive(false);
    }

    /// <summary>
    /// Icon i is active when i &lt; Lives. For example, with 3 lives and 5 icons, icons 0–2 are
    /// shown and icons 3–4 hidden.
    /// </summary>
    public void UpdateKillsAndScoreTexts() {
        ScoreText.text = Score.ToString();
        KillCounterText.text = Kills.ToString();
        for (int i = 0; i < LiveIcons.Length; i++) {
            if (i < Lives) {
                LiveIcons[i].SetActive(true);
            } else {
                LiveIcons[i].SetActive(false);
            }
        }
    }

    void Start() {
        // Sets the time scale to 1 and activates living players before any setup runs.
        SetPause(true);
        // Money is stored as a float and truncated to int here.
        Score = (int)PlayerPrefs.GetFloat("%MONEY%", 0);

        // levelCurrent is stored 1-based. Subtracting 1 gives the index into
        // LevelController.levelInfos, so a saved 1 selects element 0.
        Level = PlayerPrefs.GetInt("levelCurrent", 1) - 1;
        Difficulty = PlayerPrefs.GetInt("difficulty", 0);
        Debug.Log("Loaded level: " + Level + "   Difficulty: " + Difficulty);
        if (Difficulty == 0)
            Lives = 3;
        else if (Difficulty == 1)
            Lives = 2;
        else
            Lives = 1;

        Lives = 3;
        UpdateKillsAndScoreTexts();

        BotsPerWave = 3 + Difficulty * 2;
        TotalWaves = 2 + Difficulty;
        BotsPerWave = 3 + Difficulty;
        TotalWaves = 1;
        if (PlayerPrefs.GetInt("endlessmode", 0) == 1) {
            EndlessMode = true;
        } else {
            EndlessMode = false;
        }

        // Must run after BotsPerWave and EndlessMode are set, because the level spawns its first
        // bots and stores the mode from these arguments.
        LevelController.instance.SetNewLevel(Level, BotsPerWave, Difficulty, EndlessMode);
        // Maps the saved item name to a weapon index for WeaponController, for example "Katana"
        // gives 6. A name not listed keeps -1 like "Unarmed", and the player then starts with
        // ChangeWeaponToZERO.
        string selectedItemStr = PlayerPrefs.GetString("selectedItem", "Unarmed");
        int selectedItemInt = -1;
        if (selectedItemStr == ("Unarmed")) selectedItemInt = -1;
        if (selectedItemStr == ("Bottle")) selectedItemInt = 10;
        if (selectedItemStr == ("Golf club")) selectedItemInt = 16;
        if (selectedItemStr == ("Axe")) selectedItemInt = 29;
        if (selectedItemStr == ("Katana")) selectedItemInt = 6;
        if (selectedItemStr == ("Pistol")) selectedItemInt = 0;
        if (selectedItemStr == ("Rapier")) selectedItemInt = 27;
        if (selectedItemStr == ("Crossbow")) selectedItemInt = 23;
        if (selectedItemStr == ("AK-47")) selectedItemInt = 31;
        if (selectedItemStr == ("Shotgun")) selectedItemInt = 2;
        if (selectedItemStr == ("Disk Thrower")) selectedItemInt = 4;
        if (selectedItemStr == ("Gikata")) selectedItemInt = 33;
        if (selectedItemStr == ("Sword")) selectedItemInt = 25;
        if (selectedItemStr == ("Shield")) selectedItemInt = 39;
        if (selectedItemStr == ("Machine gun")) selectedItemInt = 21;
        if (selectedItemStr == ("Hammer")) selectedItemInt = 37;
        if (selectedItemStr == ("Masters katana")) selectedItemInt = 35;
        if (selectedItemInt >= 0) {
            playerWeapons.ChangeWeaponTo(selectedItemInt);
        } else {
            playerWeapons.ChangeWeaponToZERO();
        }

        // A change of 0 only syncs the pick-up button with the current items list.
        CheckIfCanPickUpSomething(0, null);
    }

    /// <summary>
    /// With addWinPrize true, money is not saved here, which keeps the value LevelController.Win
    /// already wrote (Score plus prize). Time.timeScale is global and the end screens leave it at
    /// 0, so it is reset to 1 for the menu.
    /// </summary>
    public void LoadMenu(bool addWinPrize = false) {
        joystick.RemoveAxis();
        if (!addWinPrize) VariableStore.Instance.SaveVariable("%MONEY%", GameController.instance.Score);
        SceneManager.LoadScene("Menu");
        Time.timeScale = 1f;

    }

    /// <summary>
    /// Saves Score and reloads the Game scene. The global time scale is reset because an end screen
    /// leaves it at 0.
    /// </summary>
    public void Replay() {
        joystick.RemoveAxis();
        VariableStore.Instance.SaveVariable("%MONEY%", GameController.instance.Score);
        SceneManager.LoadScene("Game");
        Time.timeScale = 1f;

    }

    /// <summary>
    /// true sets the time scale to 1 and activates every Player-tagged object with health above 0.
    /// false sets the time scale to 0 and deactivates those objects. Dead players are skipped in
    /// both cases.
    /// </summary>
    public void SetPause(bool on) {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players) {
            if (player.GetComponent<Player>().health > 0) {
                player.GetComponent<Player>().SetActive(on);
            }
        }
        if (on)
            Time.timeScale = 1f;
        else
            Time.timeScale = 0f;
    }

    void Update() {
        if (EndlessMode) {
            endlessModeAdsTimer += Time.deltaTime;
            if (endlessModeAdsTimer > endlessModeAdsCooldown) {
                endlessModeAdsTimer = 0f;
                AdManager.Instance.Show("missiontrigger2");
            }
        }
        // When the delay runs out, endless mode shows the "lose" placement only if no lives
        // remain, while any other mode shows "win". In both cases the end-screen buttons are then
        // shown and the countdown is disarmed.
        if (delay) {
            delayTime -= Time.unscaledDeltaTime;
            if (delayTime < 0) {
                if (LevelController.instance.isEndlessMode) {
                    if (Lives <= 0) {
                        AdManager.Instance.Show("lose");

                    }
                } else {
                    AdManager.Instance.Show("win");

                }
                for (int i = 0; i < ShowTheseButtonsAfterTime.Length; i++) {
                    ShowTheseButtonsAfterTime[i].SetActive(true);
                }
                delay = false;
            }

        }
    }

    /// <summary>
    /// A positive change adds weaponPoint once, a negative change removes it, and 0 only refreshes.
    /// Destroyed entries, which are null under Unity's ==, are removed by walking backwards so
    /// RemoveAt does not shift indices not yet visited.
    /// </summary>
    public void CheckIfCanPickUpSomething(int change, GameObject weaponPoint) {
        if (change > 0 && !items.Contains(weaponPoint)) {
            items.Add(weaponPoint);
        }
        if (change < 0 && items.Contains(weaponPoint)) {
            items.Remove(weaponPoint);
        }
        if (items.Count > 0) {
            for (int i = items.Count - 1; i >= 0; i--) {
                if (!items[i]) {
                    Debug.Log("<color=magenta>Here it is! That bastard!</color>");
                    items.RemoveAt(i);
                }
            }
            PickUpItemsButton.SetActive(true);
        } else {
            PickUpItemsButton.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the first live pickup in items. Leading destroyed entries are dropped first; if none
    /// remain, the button is refreshed and the method returns.
    /// </summary>
    public void BTN_PickUp() {
        WeaponController weponCon = player.GetComponent<WeaponController>();
        while (items.Count > 0 && !items[0])
            items.RemoveAt(0);

        if (items.Count == 0) {
            CheckIfCanPickUpSomething(0, null);
            return;
        }

        PickUpWeapon other = items[0].GetComponent<PickUpWeapon>();

        // The current weapon is dropped at the player's position as a pickup that keeps its
        // remaining magazine, so a swap never loses a weapon.
        if (!weponCon.isUnarmed) {
            LevelController.instance.SpawnNewWeapon(weponCon.currentWeaponId,
                weponCon.weapons[weponCon.currentWeaponId].bulletsInMag, player.transform.position);
        }
        weponCon.ChangeWeaponTo(other.WeaponId);
        // Pickups created with a random id are marked fully loaded and refill the magazine.
        // Dropped pickups restore the exact ammo they were dropped with.
        weponCon.weapons[weponCon.currentWeaponId].canFire = true;
        if (other.FullyLoaded) {
            weponCon.weapons[weponCon.currentWeaponId].bulletsInMag =
                weponCon.weapons[weponCon.currentWeaponId].bulletsMagSize;
        } else {
            weponCon.weapons[weponCon.currentWeaponId].bulletsInMag =
                other.Ammo;
        }
        // LevelController removes the pickup from its own list and destroys it; the same reference
        // is then removed here.
        LevelController.instance.RemoveSpawnPoint(items[0]);
        items.Remove(items[0]);

        if (items.Count > 0) {
            PickUpItemsButton.SetActive(true);
        } else {
            PickUpItemsButton.SetActive(false);
        }
    }


    public void SpawnBlood(Vector3 posit) {
        Instantiate(BloodPrefab, posit, Quaternion.identity);
    }

}
