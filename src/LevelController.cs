/*
 * Builds and runs the level. SetNewLevel, called from GameController.Start, picks a LevelInfo,
 * scatters weapon pickups over its candidate points, places the player on a random bot spawn point
 * and spawns the first bots. Every live pickup is tracked in WeaponSpawnPoints and every live bot
 * in Bots. Update tops pickups up whenever fewer than 5 remain, and BotDies spawns more waves in
 * endless mode and calls Win once no bots are left. Win and Lose pause play, show their screen,
 * start GameController's delayed ad and save money.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    [System.Serializable]
    public class LevelInfo
    {
        public GameObject levelPrefab;
        /// <summary>
        /// Candidate positions for pickups; SetWeaponSpawnPoints picks from them at random.
        /// </summary>
        public List<GameObject> weaponsCanSpawnHere;
        /// <summary>
        /// Used for bot spawns and also for the player's starting position.
        /// </summary>
        public List<GameObject> botsSpawnPoints;
    }

    private static LevelController _instance;

    public GameObject player;
    public LevelInfo[] levelInfos;
    private LevelInfo levelInfo;

    public GameObject WeaponSpawnPrefab;
    public List<GameObject> WeaponSpawnPoints;
    public List<GameObject> WeaponsCanSpawnHere;
    /// <summary>
    /// Filled in Awake with each index i where the pickup prefab's canSpawn[i] is true. These are
    /// the only ids that random pickups and armed bots receive.
    /// </summary>
    public List<int> SpawnableWeapons = new List<int>();
    /// <summary>
    /// Compared against squared distances, so a value of 25 keeps pickups more than 5 units apart.
    /// </summary>
    public float MinRadiusBetweenWeapons;

    public GameObject[] BotPrefabs;
    public List<GameObject> Bots;
    public List<GameObject> BotSpawnPoints;
    /// <summary>
    /// Also compared against a squared distance: for example, 100 means farther than 10 units.
    /// </summary>
    public float MinRadiusToBot;

    /// <summary>
    /// Layers treated as walls when SpawnBots checks line of sight to the player.
    /// </summary>
    public LayerMask WallsOnly;

    public static LevelController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<LevelController>();
            }
            return _instance;
        }
    }

    public GameObject WinScreen, LoseScreen;
    public bool isEndlessMode;

    /// <summary>
    /// When both objects are in the scene at load, this Awake runs before GameController.Start
    /// calls SetNewLevel, so the id list is ready for the first spawns.
    /// </summary>
    void Awake()
    {
        PickUpWeapon weap = WeaponSpawnPrefab.GetComponent<PickUpWeapon>();
        for (int i = 0; i < weap.canSpawn.Length; i++)
        {
            if (weap.canSpawn[i]) SpawnableWeapons.Add(i);
        }
    }

    /// <summary>
    /// Removes the pickup from the tracked list before destroying it, so pickup counts and spacing
    /// checks no longer see it.
    /// </summary>
    public void RemoveSpawnPoint(GameObject weap)
    {
        WeaponSpawnPoints.Remove(weap);
        Destroy(weap);
    }

    private void Start() {
        PlayerPrefs.SetInt("shopstart",1);
    }

    /// <summary>
    /// In any frame with fewer than 5 pickups, tries to add 2 more, each placed only away from
    /// existing pickups.
    /// </summary>
    void Update() {
        if (WeaponSpawnPoints.Count < 5) {
            SetWeaponSpawnPoints(2);
        }
    }

    /// <summary>
    /// The prize is 100 plus 5 per difficulty step, for example 115 at difficulty 3. It is saved
    /// together with Score, and the saved difficulty then rises by one for the next match.
    /// </summary>
    void Win() {
        GameController.instance.SetPause(false);
        WinScreen.SetActive(true);
        GameController.instance.DelayedAds(.5f);
        int amount = 100 + 5 * PlayerPrefs.GetInt("difficulty");
        VariableStore.Instance.SaveVariable("%MONEY%", GameController.instance.Score + amount);
        GameController.instance.ScoreInThisRun += amount;
        PlayerPrefs.SetInt("difficulty", PlayerPrefs.GetInt("difficulty") + 1);
    }

    public void Lose() {
        GameController.instance.SetPause(false);
        LoseScreen.SetActive(true);
        GameController.instance.DelayedAds(.5f);
        VariableStore.Instance.SaveVariable("%MONEY%", GameController.instance.Score);
    }

    /// <summary>
    /// Level indexes levelInfos directly, so it must be within the array. The armed share of the
    /// first bots is 0.2 plus 0.03 per difficulty: difficulty 5 gives 0.35, and difficulty 20 or
    /// more hits the 0.8 cap.
    /// </summary>
    public void SetNewLevel(int Level, int AmountOfBots, int Difficulty, bool EndlessMode) {
        isEndlessMode = EndlessMode;
        levelInfo = levelInfos[Level];
        WeaponsCanSpawnHere = levelInfo.weaponsCanSpawnHere;
        BotSpawnPoints = levelInfo.botsSpawnPoints;
        //Setup Weapon SpawnPoints
        SetWeaponSpawnPoints(5);
        //Setup PlayerPosition
        int plr = Random.Range(0, BotSpawnPoints.Count);
        // The player starts on a bot spawn point; the bots placed next are checked for distance
        // and line of sight against this position.
        player.transform.position = BotSpawnPoints[plr].transform.position;
        player.transform.rotation = BotSpawnPoints[plr].transform.rotation;

        //Setup Bots Positions
        SpawnBots(AmountOfBots, Mathf.Min(0.2f + Difficulty * 0.03f, 0.8f));
        // percentage from 0.2 to 0.8
    }

    /// <summary>
    /// For each of amount pickups, tries random candidate points until one is far enough from every
    /// existing pickup. After 11 failed tries it gives up on that pickup, so fewer than amount may
    /// appear.
    /// </summary>
    public void SetWeaponSpawnPoints(int amount) {
        for (int i = 0; i < amount; i++) {
            bool sp = false;
            int counter = 0;
            while (!sp)
            {
                counter++;
                SpawnNewWeapon(WeaponsCanSpawnHere[Random.Range(0, WeaponsCanSpawnHere.Count)].transform.position,
                    true, out sp);
                if (counter > 10)
                {
                    sp = true;
                }
            }
        }
    }

    /// <summary>
    /// Makes one spaced attempt per candidate point, with no retries; random picks may repeat the
    /// same point.
    /// </summary>
    public void SetWeaponSpawnPoints()
    {
        for (int i = 0; i < WeaponsCanSpawnHere.Count; i++)
        {
            SpawnNewWeapon(WeaponsCanSpawnHere[Random.Range(0, WeaponsCanSpawnHere.Count)].transform.position,
                    true);
        }
    }

    /// <summary>
    /// The armed probability here grows by 0.1 per step with no cap. BotDies passes the wave
    /// number, so wave 3 gives 0.5, and from wave 8 the value is 1.0 or more and nearly every bot
    /// is armed.
    /// </summary>
    public void SpawnAdditionalBots(int amount, int Difficulty) {
        SpawnBots(amount, 0.2f + Difficulty * 0.1f);
    }
    /// <summary>
    /// A point is accepted only if the line from one unit above it to the player hits WallsOnly and
    /// the point is farther than MinRadiusToBot (squared) from the player. Each failed
    /// line-of-sight test adds to a counter shared by all bots in the call; once it passes 250, the
    /// current bot is skipped.
    /// </summary>
    void SpawnBots(int amount, float ArmedProbability) {
        //if percentage more than random value - spawn a Bot in readyHand
        int rand;
        bool done = false;
        int counter = 0;
        for (int i = 0; i < amount; i++) {
            done = false;
            while (!done)
            {
                rand = Random.Range(0, BotSpawnPoints.Count);
                if (Physics.Linecast(
                    BotSpawnPoints[rand].transform.position + Vector3.up,
                    player.transform.position, WallsOnly))
                {
                    if (
                        (BotSpawnPoints[rand].transform.position - player.transform.position)
                            .sqrMagnitude > MinRadiusToBot)
                    {
                        if (Random.Range(0f, 1f) < ArmedProbability)
                        {
                            SpawnNewBot(BotSpawnPoints[rand].transform.position, true);
                            
                        }
                        else
                        {
                            SpawnNewBot(BotSpawnPoints[rand].transform.position, false);

                        }
                        done = true;
                    }
                }
                else
                {
                    counter++;
                    if (counter > 250)
                    {
                        Debug.Log("Error counter:"+counter);
                        done = true;
                    }
                }
            } 
        }
    }

    /// <summary>
    /// The bot prefab is chosen at random. Armed bots get a random spawnable weapon id. Unarmed
    /// bots get 20 in BotController.weaponId and no weapon.
    /// </summary>
    void SpawnNewBot(Vector3 posit, bool Armed) {
        GameObject newBot =
            Instantiate(BotPrefabs[Random.Range(0, BotPrefabs.Length)], posit, Quaternion.identity);
        if (Armed)
        {
            int rand = SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)];
            newBot.GetComponent<BotController>().weaponId = rand;
            newBot.GetComponent<WeaponController>().ChangeWeaponTo(rand);
        } else {
            newBot.GetComponent<BotController>().weaponId = 20;
            newBot.GetComponent<WeaponController>().ChangeWeaponToZERO();
        }

        // Tracked so BotDies can tell when the level is cleared.
        Bots.Add(newBot);
    }

    /// <summary>
    /// When fewer than 2 bots remain in endless mode, a new wave of BotsPerWave is spawned and Wave
    /// increases; GameController.EndlessMode lifts the TotalWaves limit. Win fires only if the list
    /// is still empty after that step, so a wave spawned here holds it off.
    /// </summary>
    public void BotDies(GameObject botDies) {
        if (Bots.Contains(botDies)) {
            Bots.Remove(botDies);
        }
        if (Bots.Count < 2) {
            if (isEndlessMode) {
                if (GameController.instance.Wave < GameController.instance.TotalWaves || GameController.instance.EndlessMode) {
                    SpawnAdditionalBots(GameController.instance.BotsPerWave, GameController.instance.Wave);
                    GameController.instance.Wave++;
                }
            }
            if (Bots.Count == 0) {
                Win();
            }
        }
    }

    public void SpawnWeaponAtRandomPoint() {
        int size = WeaponSpawnPoints.Count;
        int rnd = Random.Range(0, size);
        SpawnNewWeapon(WeaponSpawnPoints[rnd].transform.position, true);
    }

    /// <summary>
    /// Used for dropped weapons: keeps the given id and ammo, marks the pickup as not fully loaded
    /// and skips the spacing check.
    /// </summary>
    public void SpawnNewWeapon(int weaponID, int bulletsAmount, Vector3 posit)
    {
        GameObject newWeap =
            Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
        WeaponSpawnPoints.Add(newWeap);
        PickUpWeapon puw = newWeap.GetComponent<PickUpWeapon>(); 
        puw.SetWeapon(weaponID);
        puw.FullyLoaded = false;
        puw.Ammo = bulletsAmount;
    }

    /// <summary>
    /// Same as the overload above, but also returns the new pickup through newWeapon.
    /// </summary>
    public void SpawnNewWeapon(int weaponID, int bulletsAmount, Vector3 posit, out GameObject newWeapon)
    {
        newWeapon =
            Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
        WeaponSpawnPoints.Add(newWeapon);
        PickUpWeapon puw = newWeapon.GetComponent<PickUpWeapon>();
        puw.SetWeapon(weaponID);
        puw.FullyLoaded = false;
        puw.Ammo = bulletsAmount;
    }

    /// <summary>
    /// Gives the pickup a random spawnable id and marks it fully loaded. With checkForTooClose,
    /// nothing is placed if another pickup lies within MinRadiusBetweenWeapons (squared).
    /// </summary>
    public void SpawnNewWeapon(Vector3 posit ,bool checkForTooClose) {
        if (!checkForTooClose || DistanceToNearestWeaponSpawn(posit) > MinRadiusBetweenWeapons) {
            GameObject newWeap =
                Instantiate(WeaponSpawnPrefab,posit, Quaternion.identity);
            WeaponSpawnPoints.Add(newWeap);
            PickUpWeapon puw = newWeap.GetComponent<PickUpWeapon>(); 
            puw.SetWeapon(SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)]);
            puw.FullyLoaded = true;
        }
    }

    /// <summary>
    /// Reports through spawned whether a pickup was placed; SetWeaponSpawnPoints(int) retries on
    /// false.
    /// </summary>
    public void SpawnNewWeapon(Vector3 posit, bool checkForTooClose, out bool spawned)
    {
        if (!checkForTooClose || DistanceToNearestWeaponSpawn(posit) > MinRadiusBetweenWeapons)
        {
            GameObject newWeap =
                Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
            WeaponSpawnPoints.Add(newWeap);
            PickUpWeapon puw = newWeap.GetComponent<PickUpWeapon>();
            puw.SetWeapon(SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)]);
            puw.FullyLoaded = true;
            spawned = true;
        }
        else
        {
            spawned = false;
        }
    }

    /// <summary>
    /// Returns the smallest squared distance to any tracked pickup, or 100000000 when there are
    /// none.
    /// </summary>
    float DistanceToNearestWeaponSpawn(Vector3 posit) {
        float distnc = 100000000;
        float dis;
        for (int i = 0; i < WeaponSpawnPoints.Count; i++) {
            dis = (posit - WeaponSpawnPoints[i].transform.position).sqrMagnitude;
            if (dis < distnc) {
                distnc = dis;
            }
        }
        return distnc;
    }
}
