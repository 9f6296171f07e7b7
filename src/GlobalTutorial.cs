using UnityEngine;

/// <summary>
/// Drives the tutorial campaign: shows the hint of the current step until its last step, and saves each chapter
/// as the tutorial reaches it.
/// </summary>
public class GlobalTutorial : MonoBehaviour
{
	public static int tutorialcount;
	public static bool step9softlock;
	public static bool repeatdialog;

	private const int LastStep = 65;
	// steps whose hints ask the player to act: they go on through the game's hooks, not by a tap on the hint
	private static readonly int[] ActionSteps = { 2, 3, 4, 7, 10, 13, 18, 26, 27, 31, 43, 44, 45, 62, 63 };
	// the first steps of the chapters that LoadTutorialFromMain resumes, and their slots
	private static readonly int[] ChapterSteps = { 10, 36, 63 };
	private static readonly int[] ChapterSlots = { Constants.Tutorial1, Constants.Tutorial2, Constants.Tutorial3 };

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
		if (MenuLoader.CampaignIndex != 1 || Finished || (MapCore.IsActive && MapCore.Map.HumanPlayer == null))
		{
			return;
		}
		if (TutorialEnded())
		{
			Finished = true;
			TutoralObject.DestroyObjects();
			return;
		}
		if (TutoralObject.alreadystarted || (!TutoralObject.showImmediately && MapCore.IsActive && MapCore.InterfaceManager.InterfaceOpened))
		{
			return;
		}
		int chapter = System.Array.IndexOf(ChapterSteps, tutorialcount);
		if (chapter >= 0 && TutoralObject.startwith == 0)
		{
			if (!MapCore.IsActive || !MapCore.Map.MapControllsIsActive)
			{
				return;
			}
			GameCore.SaveToFile(ChapterSlots[chapter]);
		}
		TutoralObject hint = NGUITools.AddChild(_hintRoot, _hintTemplate.gameObject).GetComponent<TutoralObject>();
		hint.Show("tutorial-step-" + tutorialcount + (TutoralObject.startwith > 0 ? "-" + TutoralObject.startwith : string.Empty));
	}

	/// <summary>Whether the current step's hint only explains, so that a tap on it goes on.</summary>
	public static bool HintOnlyExplains
	{
		get { return System.Array.IndexOf(ActionSteps, tutorialcount) < 0; }
	}

	private static bool TutorialEnded()
	{
		return tutorialcount > LastStep;
	}
}
