using UnityEngine;

/// <summary>
/// A page shown on a journal's paper.
/// </summary>
public abstract class UIPaperPage : MonoBehaviour
{
	public abstract void Cleanup();
}

/// <summary>
/// A page shown for a context argument of type <typeparamref name="T"/>.
/// </summary>
public abstract class UIPaperPage<T> : UIPaperPage
{
	public T Context { get; private set; }

	public void Initialize(T arg)
	{
		Context = arg;
		OnInitialized(arg);
	}

	protected abstract void OnInitialized(T arg);
}
