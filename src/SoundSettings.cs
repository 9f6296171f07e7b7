/*
 * Serializable sound settings in which a list binds each UnitSounds value to chance, priority and
 * interrupt values. Lookups return the first matching binding's value, or 0 when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SoundTypeBinding
{
    public UnitSounds SoundType;
    public int Chances;
    public int Priority;
    public bool Interrupts;
}

[Serializable]
public class SoundSettings
{
    public float CleanupInterval = 0.5f;

    public List<SoundTypeBinding> Bindings;

    public int GetPriority(UnitSounds sound)
    {
        var binding = Bindings.FirstOrDefault(x=> x.SoundType == sound);
        return binding != null?binding.Priority:0;
    }

    public float GetChances(UnitSounds sound)
    {
        var binding = Bindings.FirstOrDefault(x => x.SoundType == sound);
        return binding != null?binding.Chances:0;
    }
}
