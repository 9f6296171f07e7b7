using UnityEngine;

public class BattleCoreBehaviour : MonoBehaviour
{
	public Camera BattleCamera;
	public UICamera UiCamera;
	public BattleController BattleController;
	public InterfaceManager InterfaceManager;

	// Use this for initialization
	void Awake()
	{
		BattleCore.Initialize(BattleCamera, UiCamera , BattleController, InterfaceManager);
	}

	void OnDestroy()
	{
		BattleCore.Reset();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
