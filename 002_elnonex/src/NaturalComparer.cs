/*
 * Orders strings so that runs of digits compare by numeric value. Each string's split form is
 * cached in a dictionary until Dispose clears it, and constructing an instance publishes it in the
 * static instance field.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class NaturalComparer : Comparer<string>, IDisposable
{
    public static NaturalComparer instance = null;
    private Dictionary<string, string[]> table = null;

    Regex re = null;

    public NaturalComparer()
    {
        instance = this;
        table = new Dictionary<string, string[]>();
        re = new Regex("([0-9]+)");
    }

    public void Dispose()
    {
        instance = null;
        table.Clear();
        table = null;
    }

    /// <summary>
    /// Spaces are removed and each string is split on digit runs, keeping the runs, so "a 10" gives
    /// ["a","10",""]. For "a2" against "a10", the pieces first differ at index 1, and 2 &lt; 10
    /// gives -1. When every shared piece matches, the string with more pieces sorts first.
    /// </summary>
    public override int Compare(string x, string y)
    {
        if (x == y)
        {
            return 0;
        }

        string[] x1;
        if (!table.TryGetValue(x, out x1))
        {
            x1 = re.Split(x.Replace(" ", ""));
            table.Add(x, x1);
        }

        string[] y1;
        if (!table.TryGetValue(y, out y1))
        {
            y1 = re.Split(y.Replace(" ", ""));
            table.Add(y, y1);
        }

        for (int i = 0; i < x1.Length && i < y1.Length; i++)
        {
            if (x1[i] != y1[i]) return PartCompare(x1[i], y1[i]);
        }
        if (y1.Length > x1.Length)
        {
            return 1;
        }
        else if (x1.Length > y1.Length)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// A piece compares numerically only if both sides parse as int. Runs too large for int fall
    /// back to string comparison.
    /// </summary>
    static int PartCompare(string left, string right)
    {
        int x, y;
        if (!int.TryParse(left, out x))
            return left.CompareTo(right);

        if (!int.TryParse(right, out y))
            return left.CompareTo(right);

        return x.CompareTo(y);
    }
}
