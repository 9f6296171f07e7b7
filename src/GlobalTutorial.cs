using System.Linq;
using UnityEngine;

/// <summary>
/// Drives the tutorial campaign: shows the hint of the current step until the tutorial's ending turn or ending quests.
/// </summary>
public class GlobalTutorial : MonoBehaviour
{
	public static int tutorialcount;
	public static bool step9softlock;
	public static bool repeatdialog;

	[SerializeField] private TutoralObject _hintTemplate;
	[SerializeField] private GameObject _hintRoot;

	public static bool Finished { get; private set; }

	private void Start()
	{
		Finished = false;
		TutoralObject.alreadystarted = false;
	}

	private void Update()
	{
		if (MenuLoader.CampaignIndex != 1 || Finished || !MapCore.IsActive || MapCore.Map.HumanPlayer == null)
		{
			return;
		}
		if (TutorialEnded())
		{
			Finished = true;
			TutoralObject.DestroyObjects();
			return;
		}
		if (TutoralObject.alreadystarted || (!TutoralObject.showImmediately && MapCore.InterfaceManager.InterfaceOpened))
		{
			return;
		}
		TutoralObject hint = NGUITools.AddChild(_hintRoot, _hintTemplate.gameObject).GetComponent<TutoralObject>();
		hint.Show("tutorial-step-" + tutorialcount + (TutoralObject.startwith > 0 ? "-" + TutoralObject.startwith : string.Empty));
	}

	private static bool TutorialEnded()
	{
		return MapCore.Map.TurnNumber > Constants.TutorialEndingTurn
			|| Constants.TutorialEndingQuests.Any(x => MapCore.QuestManager.CheckQuestState(x, QuestState.Succeeded));
	}
}
