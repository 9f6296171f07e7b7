/*
 * Thin wrappers over Unity's Random.Range, where the integer form excludes max and the float form
 * includes it.
 */
using UnityEngine;

public static class RuntimeVariables
{
    public static int RandomInteger(int min, int max)
    {
        return Random.Range(min, max);
    }

    public static float RandomDecimal(float min, float max)
    {
        return Random.Range(min, max);
    }
}
