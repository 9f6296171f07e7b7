using System.Collections.Generic;

/// <summary>
/// Is used to store all Tutorial states before saving. 
/// </summary>
public class TutorialSaveData
{
	public bool GeneralTutorialCompleated;
	public List<PhaseData> PhaseDatas;
}
