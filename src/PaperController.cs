using System.Linq;
using UnityEngine;

/// <summary>
/// One paper of a journal; shows one page at a time, the one the scene holds under it or a new one.
/// </summary>
public class PaperController : MonoBehaviour
{
	public UIPaperPage CurrentPage { get; private set; }

	public T Show<T>() where T : UIPaperPage
	{
		Clear();
		T page = GetComponentsInChildren<T>(true).FirstOrDefault(x => x.transform.parent == transform);
		if (page == null)
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.parent = transform;
			page = go.AddComponent<T>();
		}
		page.gameObject.SetActive(true);
		CurrentPage = page;
		return page;
	}

	public void Clear()
	{
		if (CurrentPage == null)
		{
			return;
		}
		UIPaperPage page = CurrentPage;
		CurrentPage = null;
		page.Cleanup();
		page.gameObject.SetActive(false);
	}
}
