/*
 * Deactivates its own GameObject on Awake when material quality is Lighted.
 */
using UnityEngine;

public class ShadowQualityController : MonoBehaviour
{

    private void Awake()
    {
        if (Persistant.Quality.Materials == MaterialQuality.Lighted)
        {
            gameObject.SetActive(false);
        }

    }
}
