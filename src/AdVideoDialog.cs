/*
 * Closes the dialog by starting the inherited Close coroutine.
 */
using UnityEngine;

public class AdVideoDialog : BaseInterface {
	public AdVideoDialog() {
	}

	public void CloseWindow() {
		this.StartCoroutine(this.Close());
	}
}
