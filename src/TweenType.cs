/// <summary>
/// Kinds of tween: local position, alpha or scale.
/// </summary>
public enum TweenType
{
    LocalPos,
    Alpha,
    Scale
}
