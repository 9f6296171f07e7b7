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

	public virtual void OnClick()
	{
		TutorialManager managet = FindObjectOfType<TutorialManager>();

		if (managet == null)
			return;

		if (_hideThisAfterClick)
		{
			managet.HideAll();
		}
		else
		{
			managet.ShowTutorial(_nextTutorial, _nextPhase);
		}
	}
}
