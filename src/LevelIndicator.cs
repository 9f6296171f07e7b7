using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
    [SerializeField]
    private UILabel _levelText;
    [SerializeField]
    private GameObject _levelUpIndicator;
    public void SetLevel(int level)
    {
        _levelText.text = level.ToString();
    }

    public void ShowLvlUp()
    {
        // It is shown only when assigned and inactive. Nothing in this class hides it again, so it
        // stays visible until other code deactivates it.
        if (_levelUpIndicator != null && !_levelUpIndicator.gameObject.activeSelf)
        {
            _levelUpIndicator.gameObject.SetActive(true);
        }
    }
}
