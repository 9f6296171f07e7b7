using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Window shown and closed by <see cref="InterfaceManager"/>.
/// </summary>
public class BaseInterface : MonoBehaviour
{
	public event Action WindowClosed;

	public bool Showing { get; private set; }

	public InterfaceManager Manager { get; private set; }

	/// <summary>
	/// Shows the window as a new one: none of its earlier listeners hear it.
	/// </summary>
	public void Show(InterfaceManager manager)
	{
		for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
				{
					field.SetValue(this, null);
				}
			}
		}
		Manager = manager;
		Showing = true;
		gameObject.SetActive(true);
	}

	public IEnumerator Close()
	{
		if (Showing)
		{
			Showing = false;
			gameObject.SetActive(false);
			if (Manager != null)
			{
				Manager.OnInterfaceClosed(this);
			}
			if (WindowClosed != null)
			{
				WindowClosed();
			}
		}
		yield break;
	}

	public virtual void OnButtonBackPush()
	{
		StartCoroutine(Close());
	}
}
