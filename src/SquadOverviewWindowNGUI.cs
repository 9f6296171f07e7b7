using UnityEngine;

/// <summary>
/// A squad's battle formation; the player's own squad can be rearranged between echelons.
/// </summary>
public class SquadOverviewWindowNGUI : BaseInterface
{
	[SerializeField] private SquadFormationGUI _formation;

	public void Initiazlise(Squad squad)
	{
		_formation.Initialize(squad, squad.Player.IsHuman);
	}

	public override void OnButtonBackPush()
	{
		if (_formation.Squad.Player.IsHuman)
		{
			_formation.PushChangesToSquad();
		}
		base.OnButtonBackPush();
	}
}
