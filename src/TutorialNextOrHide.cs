using UnityEngine;

/// <summary>
/// Simple button script which allow start or stop tutorial's phase.
/// </summary>
public class TutorialNextOrHide : MonoBehaviour
{
	[SerializeField]
	private bool _hideThisAfterClick;

	[SerializeField] 
	private string _nextTutorial;

	[SerializeField] 
	private int _nextPhase;

	/// <summary>
	/// Either hides whatever tutorial is showing, or requests _nextTutorial at _nextPhase, which
	/// ShowTutorial may refuse.
	/// </summary>
	public virtual void OnClick()
	{
		TutorialManager manager = FindObjectOfType<TutorialManager>();

		// Clicks do nothing when no TutorialManager is in the scene.
		if (manager == null)
			return;

		if (_hideThisAfterClick)
		{
			manager.HideAll();
		}
		else
		{
			manager.ShowTutorial(_nextTutorial, _nextPhase);
		}
	}
}
