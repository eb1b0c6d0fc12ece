/*
 * Waits for the cloud session to load, then fills the variable store and the shop balance stores
 * from named sheets of the cloud balance document. Each store is set up only if its sheet exists;
 * otherwise a warning is logged and that store stays uninitialized. The listener is added in Awake
 * and removed in OnDestroy, so a destroyed object is no longer called back.
 */
using Levels.Shop;
using UnityEngine;

public class InitFix : MonoBehaviour
{
    void Awake()
    {
        CloudSession.AddOnLoadListener(DoInit);
    }

    /// <summary>
    /// The bool passed by the session is not read.
    /// </summary>
    private void DoInit(bool f)
    {
        // Инициализируем таблицу переменных
        var cloudBalanceId = CloudSession.CloudBalanceId;
        if(CharacterSheetReader.HasSheet(cloudBalanceId, "vars")) {
            VariableStore.Instance.SetVariables(CharacterSheetReader.ReadSheet<CustomVariables>(cloudBalanceId, "vars"));
        } else {
            Debug.LogWarning("Лист \"vars\" не найден. VariableStore не инициализирован");
        }

        // Инициализируем таблицу Items Shop'а
        if (CharacterSheetReader.HasSheet(cloudBalanceId, "shop_items"))
        {
            ShopBalanceStore.Instance.InitItemsBalance(CharacterSheetReader
                .ReadSheet<ItemBalanceSerialized>(cloudBalanceId, "shop_items"));
        }
        else
        {
            Debug.LogWarning("Лист \"shop_items\" не найден. Items Shop не инициализирован");
        }

        //// Инициализируем таблицу Skills Shop'a
        if (CharacterSheetReader.HasSheet(cloudBalanceId, "shop_skills") && CharacterSheetReader.HasSheet(cloudBalanceId, "shop_characters"))
        {
            ShopBalanceStore.Instance.InitSkillsBalnce(CharacterSheetReader
                .ReadSheetTable<int>(cloudBalanceId, "shop_skills", 0));
            ShopBalanceStore.Instance.InitCharactersBalnce(CharacterSheetReader
                .ReadSheetTable<int>(cloudBalanceId, "shop_characters", 0));
        }
        else
        {
            Debug.LogWarning("Лист \"shop_skills\" или \"shop_characters\" не найден. Skills Shop не инициализирован");
        }
    }

    void OnDestroy()
    {
        CloudSession.RemoveOnLoadListener(DoInit);
    }
}
