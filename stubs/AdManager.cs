// Stand-in for the ad service: no ad network; a shown placement is printed and kept in Shown.
using System;
using System.Collections.Generic;

public class AdManager
{
    public static readonly AdManager Instance = new AdManager();
    public readonly List<string> Shown = new List<string>();

    public void Show(string placement)
    {
        Console.WriteLine("Ad shown: " + placement);
        Shown.Add(placement);
    }
}
