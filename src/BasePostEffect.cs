/// <summary>
/// Holds a post-effect's system name and its float chance.
/// </summary>
public class BasePostEffect
{
	public string systemName;

	public float chance;
}
