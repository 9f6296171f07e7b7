/// <summary>
/// Enumerations of material, texture and particle quality levels and of material categories.
/// </summary>
public enum MaterialQuality
{
    Basic,
    Lighted
}

public enum MaterialType
{
    Units,
    Stations,
    Effects
}

public enum TexturesQuality
{
    High,
    Medium,
    Low
}

public enum ParticlesQuality
{
    Low,
    Medium,
    High
}
