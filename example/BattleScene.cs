/*
 * Builds the battle scene from code: a main camera, an interface root with its UI camera, an
 * inactive Templates object, the battle's controller with its two sides, and the interface panels.
 * Each Build helper takes the root. The helpers that need prototypes also take Templates, so those
 * prototypes sit under an inactive object. Buttons are tied to their panel's handlers through
 * NGUI's EventDelegate. Last, each effect prefab found on disk under Resources gets its playing
 * component if it lacks one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class BattleScene
{
	public static void Build()
	{
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraScript>();
		camera.AddComponent<BattleCamera>();

		var root = new GameObject("UI Root");
		var uiCamera = Scene0.Child<Camera>(root, "UICamera");
		uiCamera.gameObject.AddComponent<UICamera>();
		var templates = new GameObject("Templates");
		templates.SetActive(false);

		new GameObject("BattleCore").AddComponent<BattleCoreBehaviour>();
		var controller = new GameObject("BattleController").AddComponent<BattleController>();
		// The two sides stand 30 units apart along z, the attackers at -15 and the defenders at
		// +15, both at x 0 and y 0.
		controller.AttackerSide = Place(new GameObject("AttackerSide"), -15f);
		controller.DefenderSide = Place(new GameObject("DefenderSide"), 15f);
		new GameObject("BattleField").AddComponent<BattleFieldView>();
		new GameObject("SelectionManager").AddComponent<Core.SelectionManager>();
		new GameObject("EchelonSelector").AddComponent<EchelonSelector>();

		var windows = Scene0.Child<InterfaceManager>(root, "Interface");
		var quality = root.AddComponent<QualitySelectorBattle>();
		quality.HUD = root;
		quality.Windows = windows.gameObject;
		Scene0.Child<UnitOrderUI>(root, "UnitOrder");
		BuildActionPannel(root);
		BuildConfirmations(root, templates);
		BuildPopups(root, templates);
		BuildTutorial(root, templates);

		PrefabsCarry<Projectile>("Effects/Projectiles");
		PrefabsCarry<AttackEffectHandler>("Effects/Attack");
		PrefabsCarry<HitEffectHandler>("Effects/Hits");
	}

	/// <summary>
	/// Moves a side's object to the given depth and returns its transform, which is what the
	/// controller's side fields take.
	/// </summary>
	static Transform Place(GameObject side, float z)
	{
		side.transform.position = new Vector3(0f, 0f, z);
		return side.transform;
	}

	static void BuildActionPannel(GameObject root)
	{
		var pannel = Scene0.Child<UnitActionPannel>(root, "UnitActionPannel");
		// Creates AbilityButton1 to AbilityButton4. The copy into number gives each lambda its own
		// value, so button 3 calls OnAbilityClick(3); a for loop's variable is shared across
		// iterations, so capturing i would make every button see 5.
		for (int i = 1; i <= 4; i++)
		{
			int number = i;
			Button(pannel.gameObject, "AbilityButton" + i, () => pannel.OnAbilityClick(number));
		}
		Button(pannel.gameObject, "MoveForwardButton", pannel.OnMoveForwardClick);
		Button(pannel.gameObject, "MoveBackwardButton", pannel.OnMoveBackwardClick);
		Button(pannel.gameObject, "CoverButton", pannel.OnCoverClick);
		Button(pannel.gameObject, "SkipButton", pannel.OnSkipClick);
		Button(pannel.gameObject, "MenuButton", pannel.OnMenuClick);
	}

	static void BuildConfirmations(GameObject root, GameObject templates)
	{
		var panel = Scene0.Child<ConfirmationPanel>(root, "ConfirmationPanel");
		// The three confirmation windows are made under the inactive Templates and put into the
		// panel's private fields by name; the panel gets their GameObjects, not their components.
		Scene0.Set(panel, "_primaryWindow", Scene0.Child<AbilityConirmationPrimary>(templates, "PrimaryConfirmation").gameObject);
		Scene0.Set(panel, "_secondaryWindow", Scene0.Child<AbilityConfirmationSecondary>(templates, "SecondaryConfirmation").gameObject);
		Scene0.Set(panel, "_spawnView", Scene0.Child<AbilityConfirmationSpawn>(templates, "SpawnConfirmation").gameObject);
	}

	static void BuildPopups(GameObject root, GameObject templates)
	{
		var popups = Scene0.Child<PopupManager>(root, "PopupManager");
		var label = Scene0.Child<UILabel>(templates, "Popup");
		// One clip serves twice: it is added to the popup label's own Animation under the clip's
		// name, and it is handed to the manager as the only entry of _clips.
		var clip = Resources.Load<AnimationClip>("Animations/Popup");
		label.gameObject.AddComponent<Animation>().AddClip(clip, clip.name);
		Scene0.Set(popups, "_stringOriginal", label.gameObject);
		Scene0.Set(popups, "_clips", new List<AnimationClip> { clip });
	}

	// the tutorial's hints, shown over the battle as over the map
	static void BuildTutorial(GameObject root, GameObject templates)
	{
		// The hint prototype stays under Templates. It gets a child label for its text and a
		// BoxCollider so that taps reach it, and it is then handed to GlobalTutorial as
		// _hintTemplate.
		var hint = Scene0.Child<TutoralObject>(templates, "TutorialHint");
		Scene0.Set(hint, "_text", Scene0.Child<UILabel>(hint.gameObject, "TutorialHint.text"));
		hint.gameObject.AddComponent<BoxCollider>();
		Scene0.Set(Scene0.Child<GlobalTutorial>(root, "GlobalTutorial"), "_hintTemplate", hint);
	}

	/// <summary>
	/// Registers onClick on the UIButton named under parent; NGUI calls every registered callback
	/// on each click.
	/// </summary>
	static void Button(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		EventDelegate.Add(Scene0.Child<UIButton>(parent, name).onClick, onClick);
	}

	/// <summary>The effect prefabs of a folder carry the component that plays them, as their prefab files hold it.</summary>
	static void PrefabsCarry<T>(string folder) where T : Component
	{
		// Looks for the folder on disk under the running program's base directory. When that
		// folder does not exist, nothing is changed.
		var path = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
		if (!Directory.Exists(path)) return;
		foreach (var file in Directory.GetFiles(path, "*.prefab"))
		{
			// A file's name without its extension gives the Resources path; for example
			// Effects/Hits/Spark.prefab loads as Effects/Hits/Spark. T is added only when absent,
			// so a second run adds no second copy.
			var prefab = Resources.Load<GameObject>(folder + "/" + Path.GetFileNameWithoutExtension(file));
			if (prefab.GetComponent<T>() == null) prefab.AddComponent<T>();
		}
	}
}
