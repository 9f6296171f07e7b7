using System.Collections;
using UnityEngine;

/// <summary>
/// A visual effect of the battle: shown for its life time, then given back to the pool.
/// </summary>
public abstract class BattleEffect : MonoBehaviour
{
    [SerializeField] private float _lifeTime = 1f;
    [SerializeField] private bool _bindToTransform;

    public bool BindToTransform
    {
        get { return _bindToTransform; }
    }

    private void OnEnable()
    {
        StartCoroutine(Release());
    }

    private IEnumerator Release()
    {
        yield return new WaitForSeconds(_lifeTime);
        Pool.ReturnToPool(gameObject);
    }
}
