using UnityEngine;

/// <summary>
/// Game variables, saved in PlayerPrefs under their names. The vars sheet gives their defaults.
/// </summary>
public class VariableStore
{
    private static VariableStore instance;

    public static VariableStore Instance
    {
        get { return instance ?? (instance = new VariableStore()); }
    }

    /// <summary>
    /// A variable that has no saved value yet gets the sheet's value.
    /// </summary>
    public void SetVariables(CustomVariables[] variables)
    {
        foreach (var variable in variables)
        {
            if (!PlayerPrefs.HasKey(variable.name)) SaveVariable(variable.name, variable.value);
        }
    }

    public void SaveVariable(string name, float value)
    {
        PlayerPrefs.SetFloat(name, value);
    }
}

/// <summary>
/// A row of the vars sheet.
/// </summary>
public class CustomVariables
{
    public string name;
    public float value;
}
