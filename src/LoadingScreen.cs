/*
 * Keeps a loading panel up until two CloudSession callbacks have both fired, one for ads data and
 * one for a book load. Each callback appends status lines to charText, and whichever arrives
 * second hides the panel, so the order of arrival does not matter. Listeners are attached on
 * enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingPanel;
    [SerializeField]
    private Text charText;
    [SerializeField]
    private string bookId;

    /// <summary>
    /// Each flag is set once by its callback and never cleared here. Only a scene reload through
    /// Restart brings back a fresh instance with both false.
    /// </summary>
    private bool adsLoaded;
    private bool balanceLoaded;

    [System.Serializable]
    public class CharInfo
    {
        public string name;
        public int age;
        public float health;
    }

    private void Start()
    {
        charText.text = "Загрузка данных..\n";
    }

    private void OnEnable()
    {
        loadingPanel.SetActive(true);

        CloudSession.AddOnLoadListener(OnAdsLoad);
        CloudSession.AddOnBookLoadListener(OnLoad);
    }

    private void OnDisable()
    {
        CloudSession.RemoveOnLoadListener(OnAdsLoad);
        CloudSession.RemoveOnBookLoadListener(OnLoad);
    }

    private void OnAdsLoad(bool ok)
    {
        // Success and failure both count as loaded. The panel hides here only if character data has
        // already arrived.
        charText.text += ok ? "Загружены данные по Crosspromo и Youtube\n" : "Не загружены данные по Crosspromo и Youtube\n";

        adsLoaded = true;
        if (balanceLoaded)
        {
            loadingPanel.SetActive(false);
        }
    }

    private void OnLoad(string id, bool succsess)
    {
        // Book loads for any other id are ignored, so neither the text nor balanceLoaded changes
        // for them.
        if (id == bookId)
        {
            CharInfo[] chars = CharacterSheetReader.ReadSheet<CharInfo>(bookId, "characters");

            // A null sheet means no character data, and the success flag only picks the cloud or
            // file wording. Each row prints as index - name (age) health, with health in red; for
            // example index 0, age 30 and health 100 gives 0 - name (30) 100.
            if (chars != null)
            {
                charText.text += succsess ? $"Облако доступно\nЗагружены данные из <b>облака</b>\n" : $"<color=red>Облако недоступно</color>\nЗагружены данные из <b>файла</b>\n";

                for (int i = 0; i < chars.Length; i++)
                {
                    charText.text += $"{i} - {chars[i].name} ({chars[i].age}) <color=red>{chars[i].health}</color>\n";
                }
            }
            else
            {
                charText.text += succsess ? $"Облако доступно\nДанных нет\n" : $"<color=red>Облако недоступно</color>\nДанных в файле нет\n";
            }

            balanceLoaded = true;
            if (adsLoaded)
            {
                loadingPanel.SetActive(false);
            }
        }
    }

    public void Restart()
    {
        loadingPanel.SetActive(true);

        SceneManager.LoadScene(0);
    }

    public void Reward()
    {
        charText.text = "Reward\n";
    }
}
