/*
 * Tests for the Loading scene. It reads balance sheets from a cloud folder, or from a local file
 * when that folder is unavailable. It then fills the shop stores and saved variables and writes a
 * log into the CharText label. Load clears prefs and two of the stores before each run, so data
 * left by an earlier test cannot make a sheet look loaded. It then returns the log text after 0.2
 * s of frames.
 */
using System;
using System.IO;
using Levels.Shop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadingTests
{
    static string Load(string cloud)
    {
        PlayerPrefs.DeleteAll();
        // Items and Skills are reset to null because a missing sheet is expected to leave them
        // null, as the third test checks.
        ShopBalanceStore.Instance.Items = null;
        ShopBalanceStore.Instance.Skills = null;
        Scenes.Register(cloud);
        EngineLoop.LoadScene("Loading");
        EngineLoop.Run(0.2f);
        return GameObject.Find("CharText").GetComponent<Text>().text;
    }

    [Fact]
    public void TheBookComesFromTheCloudAndFillsTheStores()
    {
        string text = Load(Path.Combine(AppContext.BaseDirectory, "cloud"));
        Assert.StartsWith("Загрузка данных..\nОблако доступно\nЗагружены данные из <b>облака</b>\n0 - Ivan (25) <color=red>100</color>\n1 - Olga (31) <color=red>90</color>", text);
        Assert.EndsWith("Загружены данные по Crosspromo и Youtube\n", text);
        // A finished load removes the LoadingPanel object.
        Assert.False(GameObject.Find("LoadingPanel"));
        Assert.Equal(50, PlayerPrefs.GetFloat("%MONEY%"));
        Assert.Equal(("AK-47", 600), (ShopBalanceStore.Instance.Items[11].name, ShopBalanceStore.Instance.Items[11].price));
        Assert.Equal(new[] { 150, 300, 450 }, ShopBalanceStore.Instance.Skills[1]);
        Assert.Equal(new[] { 0, 500, 1000 }, ShopBalanceStore.Instance.Characters[0]);

        // Reward replaces the log with a single line. Restart brings it back to the first loading
        // line after two frames.
        GameObject.Find("LoadingScreen").GetComponent<LoadingScreen>().Reward();
        Assert.Equal("Reward\n", GameObject.Find("CharText").GetComponent<Text>().text);
        GameObject.Find("LoadingScreen").GetComponent<LoadingScreen>().Restart();
        EngineLoop.Run(2 / 60f);
        Assert.Equal("Загрузка данных..\n", GameObject.Find("CharText").GetComponent<Text>().text);
    }

    [Fact]
    public void WithoutTheCloudTheShippedFileIsRead()
    {
        // A path that does not exist makes the cloud unavailable, so the log names the file source
        // and shows Olga with 80 instead of 90.
        string text = Load("/no/such/cloud");
        Assert.Contains("<color=red>Облако недоступно</color>\nЗагружены данные из <b>файла</b>\n", text);
        Assert.Contains("1 - Olga (31) <color=red>80</color>", text);
        Assert.EndsWith("Не загружены данные по Crosspromo и Youtube\n", text);
    }

    [Fact]
    public void MissingSheetsLeaveTheirStoresEmpty()
    {
        // This temporary cloud holds only a header-only characters sheet and a one-row skills
        // sheet. The loader reports no data, sets no money key and leaves both stores null.
        string cloud = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(cloud, "balance"));
        File.WriteAllText(Path.Combine(cloud, "balance", "characters.csv"), "name,age,health\n");
        File.WriteAllText(Path.Combine(cloud, "balance", "shop_skills.csv"), "1,2\n");
        string text = Load(cloud);
        // The folder is removed once Load has returned; the assertions read only the returned
        // text, prefs and stores.
        Directory.Delete(cloud, true);

        Assert.Contains("Облако доступно\nДанных нет\n", text);
        Assert.False(PlayerPrefs.HasKey("%MONEY%"));
        Assert.Null(ShopBalanceStore.Instance.Items);
        Assert.Null(ShopBalanceStore.Instance.Skills);
    }

    [Fact]
    public void ASavedVariableKeepsItsValue()
    {
        // A money value saved before loading must keep its value, even though a cloud load
        // otherwise sets money to 50.
        PlayerPrefs.SetFloat("%MONEY%", 7);
        Scenes.Register("/no/such/cloud");
        EngineLoop.LoadScene("Loading");
        EngineLoop.Run(0.2f);
        Assert.Equal(7, PlayerPrefs.GetFloat("%MONEY%"));
    }
}
