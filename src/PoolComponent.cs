/*
 * Base for components that react to pool creation, activation and deactivation; each hook does
 * nothing unless overridden.
 */
using UnityEngine;

public abstract class PoolComponent : MonoBehaviour
{
    public virtual void OnPoolInitialization()
    {
    }

    public virtual void OnPoolActivation()
    {
    }

    public virtual void OnPoolDeactivation()
    {
    }
}
