using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads every balance book shipped with the game: from the cloud at url when it answers, else from
/// the shipped file. Each book is reported as it arrives, then whether the cloud answered for all.
/// </summary>
public class CloudSession : MonoBehaviour
{
    public static string CloudBalanceId = "balance";

    /// <summary>The cloud's address. Each book is a folder of sheets under it.</summary>
    public string url;

    internal static readonly Dictionary<string, Dictionary<string, List<string[]>>> Books =
        new Dictionary<string, Dictionary<string, List<string[]>>>();
    private static Action<bool> onLoad;
    private static Action<string, bool> onBookLoad;

    public static void AddOnLoadListener(Action<bool> listener) { onLoad += listener; }
    public static void RemoveOnLoadListener(Action<bool> listener) { onLoad -= listener; }
    public static void AddOnBookLoadListener(Action<string, bool> listener) { onBookLoad += listener; }
    public static void RemoveOnBookLoadListener(Action<string, bool> listener) { onBookLoad -= listener; }

    void Start()
    {
        StartCoroutine("Load");
    }

    /// <summary>
    /// Waits a frame, as a download would, so the results arrive after every Start.
    /// </summary>
    private IEnumerator Load()
    {
        yield return null;
        bool cloudAnswered = true;
        foreach (string shipped in Directory.GetDirectories(Path.Combine(AppContext.BaseDirectory, "Books")))
        {
            string id = Path.GetFileName(shipped);
            string cloud = string.IsNullOrEmpty(url) ? null : new Uri(new Uri(url.TrimEnd('/') + "/"), id).LocalPath;
            bool fromCloud = cloud != null && Directory.Exists(cloud);
            cloudAnswered &= fromCloud;
            Books[id] = ReadBook(fromCloud ? cloud : shipped);
            onBookLoad?.Invoke(id, fromCloud);
        }
        onLoad?.Invoke(cloudAnswered);
    }

    /// <summary>
    /// One sheet per .csv file: its rows, each split into cells.
    /// </summary>
    private static Dictionary<string, List<string[]>> ReadBook(string folder)
    {
        var book = new Dictionary<string, List<string[]>>();
        foreach (string file in Directory.GetFiles(folder, "*.csv"))
        {
            var rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() != "") rows.Add(Array.ConvertAll(line.Split(','), cell => cell.Trim()));
            }
            book[Path.GetFileNameWithoutExtension(file)] = rows;
        }
        return book;
    }
}
