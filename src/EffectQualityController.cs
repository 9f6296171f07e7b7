/*
 * On Awake, hides the original effect when the saved particle quality is at or below the trigger
 * level, and shows the backup only if that option is set.
 */
using UnityEngine;

public class EffectQualityController : MonoBehaviour {

    [SerializeField] private ParticlesQuality _qualityTrigger;
    [SerializeField] private bool _useBackUpEffect;

    [SerializeField] private GameObject _originalEffect;
    [SerializeField] private GameObject _backupEffect;

    private void Awake()
    {
        if (Persistant.Quality.Performance.Particles <= _qualityTrigger)
        {
            _originalEffect.gameObject.SetActive(false);
            if (_useBackUpEffect)
            {
               _backupEffect.gameObject.SetActive(true);
            }
        }
    }
}
