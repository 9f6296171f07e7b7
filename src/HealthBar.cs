using UnityEngine;

public class HealthBar : MonoBehaviour 
{
    [SerializeField] private UISprite _health;
    /// <summary>
    /// When set, the fill is mirrored, so a fraction of 0.25 fills 0.75.
    /// </summary>
    [SerializeField] private bool _invertFill;

    public void SetHealth(float percent)
    {
        if (_invertFill)
        {
            percent = 1 - percent;
        }
        _health.fillAmount = percent;
    }
}
