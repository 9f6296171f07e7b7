/*
 * Loads materials and prefab originals from Unity Resources by a composed path and caches each one
 * by that path, so repeated requests return the cached object. Material paths, and the Stations
 * and Barricades prefab paths, include the current texture quality from
 * Persistant.Quality.Memory.Textures, so a quality change yields new cache keys instead of reusing
 * old entries. The enum overloads of LoadOriginal build a folder name and forward to the string
 * overload. A missing asset throws instead of returning null, and Disable empties both caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceLoader
{
    #region Unit Load Methods

    /// <summary>
    /// Prefab cache keyed by the trimmed folder/name path.
    /// </summary>
    private Dictionary<string, GameObject> _originals = new Dictionary<string, GameObject>();

    private Dictionary<string, Material> _materials = new Dictionary<string, Material>();


    #endregion

    #region Public load methods


    /// <summary>
    /// premium 0 keeps the base path, while 1 and 2 insert a silver or gold subfolder, e.g. premium
    /// 2 gives Materials/&lt;type&gt;/&lt;textures&gt;/gold/&lt;name&gt;.
    /// </summary>
    public Material LoadMaterial(MaterialType type, string name, int premium = 0)
    {
        var materialLoadPath = "Materials/" + type + "/" + Persistant.Quality.Memory.Textures; //Dynamic resolution
        
        string path = materialLoadPath + "/" + name;
        string premiumFolder = string.Empty;
        if (premium == 1) premiumFolder = "silver";
        if (premium == 2) premiumFolder = "gold";
        string premiumPath = materialLoadPath + "/" + premiumFolder + "/" + name; 
        if (premium != 0)
        {
            path = premiumPath;
        }
        if (!_materials.ContainsKey(path))
        {
            Material mat = (Resources.Load(path) as Material);
            if (mat != null)
            {
                if (!_materials.ContainsKey(path))
                {
                    _materials.Add(path, mat);
                }
            }
            else
            {
                throw new Exception("Material was not found at path: " + path);
            }

        }
        return _materials[path];
    }

    /// <summary>
    /// Same lookup and cache as LoadMaterial, but the quality is passed in rather than read from
    /// the current settings, and there is no premium subfolder.
    /// </summary>
    public Material LoadColdMaterial(MaterialType type, TexturesQuality quality, string name)
    {
        var materialLoadPath = "Materials/" + type + "/" + quality; //Dynamic resolution

        string path = materialLoadPath + "/" + name;

        if (!_materials.ContainsKey(path))
        {
            Material mat = (Resources.Load(path) as Material);
            if (mat != null)
            {
                _materials.Add(path, mat);
            }
            else
            {
                throw new Exception("Material was not found at path: " + path);
            }
        }
        return _materials[path];
    }

    public GameObject LoadOriginal(string folder, string name)
    {
        // Trimming makes names with stray spaces map to the same cache key and asset path.
        string path = folder.Trim() + "/" + name.Trim();
        if (!(_originals.ContainsKey(path)))
        {
            var original = (Resources.Load(path) as GameObject);
            if (original != null)
            {
                _originals.Add(path, original);
            }
            else
            {
                throw new Exception("Original was not found at path: " + path);
            }
        }
        return _originals[path];
    }

    public GameObject LoadOriginal(EffectType type, string name)
    {
        return LoadOriginal("Effects/" + type, name);
    }

    /// <summary>
    /// Only Stations and Barricades get a texture-quality subfolder, e.g.
    /// Stations/&lt;textures&gt;/&lt;name&gt;; other types load from the folder named after the
    /// enum value.
    /// </summary>
    public GameObject LoadOriginal(OriginalType type, string name)
    {
        string finalType = type.ToString();
        if (type == OriginalType.Stations || type == OriginalType.Barricades)
        {
            finalType += "/" + Persistant.Quality.Memory.Textures;
        }
        return LoadOriginal(finalType, name);
    }

    #endregion

    /// <summary>
    /// Drops the cached references only; nothing here unloads the assets themselves.
    /// </summary>
    public void Disable()
    {
        _materials.Clear();
        _originals.Clear();
    }
}
