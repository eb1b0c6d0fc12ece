using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads the sheets of the books CloudSession loaded.
/// </summary>
public static class CharacterSheetReader
{
    private static List<string[]> Rows(string book, string sheet)
    {
        Dictionary<string, List<string[]>> sheets;
        List<string[]> rows;
        return CloudSession.Books.TryGetValue(book, out sheets) && sheets.TryGetValue(sheet, out rows) ? rows : null;
    }

    public static bool HasSheet(string book, string sheet)
    {
        return Rows(book, sheet) != null;
    }

    /// <summary>
    /// One T per row below the header row, whose cells name T's fields. Null when there is no data.
    /// </summary>
    public static T[] ReadSheet<T>(string book, string sheet) where T : new()
    {
        List<string[]> rows = Rows(book, sheet);
        if (rows == null || rows.Count < 2) return null;
        string[] header = rows[0];
        var result = new T[rows.Count - 1];
        for (int r = 1; r < rows.Count; r++)
        {
            object item = new T();
            for (int c = 0; c < header.Length && c < rows[r].Length; c++)
            {
                var field = typeof(T).GetField(header[c]);
                if (field != null && rows[r][c] != "")
                    field.SetValue(item, Convert.ChangeType(rows[r][c], field.FieldType, CultureInfo.InvariantCulture));
            }
            result[r - 1] = (T)item;
        }
        return result;
    }

    /// <summary>
    /// Every row's cells as T, with empty for a blank cell. Null when there is no such sheet.
    /// </summary>
    public static T[][] ReadSheetTable<T>(string book, string sheet, T empty)
    {
        List<string[]> rows = Rows(book, sheet);
        if (rows == null) return null;
        return rows.ConvertAll(row => Array.ConvertAll(row,
            cell => cell == "" ? empty : (T)Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture))).ToArray();
    }
}
