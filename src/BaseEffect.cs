/*
 * A serializable damage range, returned as a two-item list with the minimum first and the maximum
 * second.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BaseEffect
{
    public int minDamage;

    public int maxDamage;

    public List<int> GetDamageValues()
    {
        return new List<int> { minDamage, maxDamage };
    }
}
