/// <summary>
/// Is used to store state of single tutorial.
/// </summary>
public class PhaseData
{
	public string SysName;
	public int Phase;
}
