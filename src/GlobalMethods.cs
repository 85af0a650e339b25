/*
 * Static helpers for weighted random picks, elevation angles, component-wise vector maths, random
 * directions, open-interval tests and rounded vector comparison, plus a serializable wrapper
 * around a Rigidbody array. The helpers share no state; each works only on its arguments and
 * Unity's random generator.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GlobalMethods
{
    /// <summary>
    /// Each index i goes into a list chances[i] times, and one entry is drawn uniformly. For {1,
    /// 3}, index 1 comes back three times in four. Zero or negative weights add nothing, and the
    /// weights must sum above zero for the draw to index anything.
    /// </summary>
    public static int GetChance(int[] chances)
    {
        int length = chances.Length;
        List<int> sorter = new List<int>(length);
        for (int i = 0; i < length; i++)
        {
            for (int a = 0; a < chances[i]; a++)
            {
                sorter.Add(i);
            }
        }
        return sorter[Random.Range(0, sorter.Count)];
    }

    /// <summary>
    /// Returns the elevation from a to b in radians: the height difference over the horizontal XZ
    /// distance. Straight above gives +π/2.
    /// </summary>
    public static float AngleAplha(Vector3 a, Vector3 b)
    {
        return Mathf.Atan((b.y - a.y) / Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z)));
    }

    public static Vector3 Multiply(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// Every component is drawn from 0 to 1, so the direction always points into the positive
    /// octant.
    /// </summary>
    public static Vector3 RandomVector3()
    {
        return new Vector3(Random.Range(0, 1f), Random.Range(0, 1f), Random.Range(0, 1f)).normalized;
    }

    /// <summary>
    /// Both ends are excluded, so 5f.InBounds(0, 5) is false.
    /// </summary>
    public static bool InBounds(this float a, float min, float max)
    {
        return a < max && a > min;
    }

    public static bool Approximately(this Vector3 a, Vector3 b)
    {
        // Both vectors are rounded to four decimals before comparing, which absorbs tiny float
        // drift.
        Vector3 aa = new Vector3((float)System.Math.Round(a.x, 4), (float)System.Math.Round(a.y, 4), (float)System.Math.Round(a.z, 4));
        Vector3 bb = new Vector3((float)System.Math.Round(b.x, 4), (float)System.Math.Round(b.y, 4), (float)System.Math.Round(b.z, 4));
        return aa == bb;
    }
}

/// <summary>
/// Being serializable lets an array of these act as a nested array of rigidbodies.
/// </summary>
[System.Serializable]
public class RigidbodyArray
{
    public Rigidbody[] rigidbodies;
    public RigidbodyArray(Rigidbody[] rbs)
    {
        rigidbodies = rbs;
    }
}
