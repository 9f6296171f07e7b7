/*
 * Names the kinds of music and binds each kind to a list of clips.
 */
using System.Collections.Generic;
using UnityEngine;

public enum MusicType
{
    Menu,
    Battle
}

public class MusicBinding
{
    public MusicType Type;
    public List<AudioClip> Clips = new List<AudioClip>();
}
