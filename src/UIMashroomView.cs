/*
 * Shows MapGUI.ShowFood() in this object's UILabel, refreshed every frame.
 */
using UnityEngine;

public class UIMashroomView : MonoBehaviour
{
    private void Update()
    {
        this.GetComponent<UILabel>().text = MapGUI.ShowFood().ToString();
    }
}
