/*
 * Builds the map scene's interface from code, then fills each built component's unset serialized
 * references through reflection. Build first makes an inactive Templates object under the root,
 * where Fill and Template put prototypes. It then builds the camera, the palette, the windows, the
 * HUD, the cards and the tutorial. Window, Page and Template create a child named after the type
 * or the given name and Fill it; windows and pages are then deactivated. Fill walks the
 * component's fields, making a named child widget for each empty reference and numbered widgets
 * for each empty array or list, and it adds a ButtonMessage where a field's button has a known
 * function. At run time, ButtonMessage forwards clicks by SendMessage and RowName gives cloned
 * rows distinct names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.UI._2D.NGUI.Scripts.Scripts;
using Metro2033.Gui.Controls;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The map scene's screens as the scene file holds them: the HUD, the windows under the interface manager,
/// the camera, the palette, the cards and the tutorial. Each widget is a named child ("Window.field"),
/// so that `labels` shows it and `tap` reaches its button.
/// </summary>
public static class MapScreens
{
	/// <summary>
	/// DeclaredOnly makes each GetFields call return one class's own fields, so Fill and Get walk
	/// the base types themselves and meet no field twice.
	/// </summary>
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// how many widgets a list of the screens holds
	static readonly Dictionary<string, int> ListSizes = new Dictionary<string, int>
	{
		{ "_avatars", 6 }, { "_echelons", 3 }, { "_positions", 4 }, { "_buttons", 3 }, { "_stationRows", 8 },
		{ "_factionSprites", 5 }, { "_tasksLabels", 4 }, { "_hireUnits", 6 }, { "_units", 6 }, { "_items", 8 },
		{ "_stations", 6 }, { "_buildings", 8 }, { "_constructions", 12 }, { "_technologies", 6 },
		{ "_squadViews", 6 }, { "_squadIcons", 6 }, { "_stationBuildings", 8 }, { "_slotLabels", 3 },
		{ "_slotButtons", 3 }, { "_squadButtons", 5 }, { "squadsIcons", 5 }, { "hireIm", 6 }, { "_sprites", 1 },
		{ "GoldCards", 4 }, { "_squadList", 4 }, { "_pages", 1 },
	};

	// the function a window's button calls on its window (a list's buttons pass their index)
	static readonly Dictionary<string, string> ButtonFunctions = new Dictionary<string, string>
	{
		{ "_buttons", "OnButtonPressed" }, { "_squadButtons", "GiveToSquad" }, { "_healButton", "Heal" },
		{ "_buyButton", "BuyFood" }, { "_sellButton", "SellFood" }, { "_retreatButton", "Retreat" },
		{ "_improveButton", "OnImproveClick" }, { "_actionButton", "ActionButtonClick" },
		{ "_buildButton", "OnBuildClick" }, { "_destroyButton", "OnDemolishClick" }, { "_buildings", "ShowBuilding" },
		{ "_constructions", "ShowConstruction" }, { "_technologies", "LearnTechnology" }, { "_buttonConfurm", "OnConfurmPush" },
		{ "_buttonReject", "OnDecline" }, { "_buttonDialog", "OnDialogPush" }, { "_visitButton", "OnButtonPressed" },
	};

	// the function a row calls on its own component when tapped
	static readonly Dictionary<Type, string> RowFunctions = new Dictionary<Type, string>
	{
		{ typeof(UIFactionItem), "OnFactionClick" }, { typeof(QuestListItem), "OnButtonClick" },
	};

	/// <summary>
	/// Created at the start of Build and read by Fill, Widget and Template, so none of them may run
	/// before Build has made it.
	/// </summary>
	static GameObject _templates;

	public static void Build(GameObject root)
	{
		// The templates object is made and deactivated before anything else, because every later
		// Fill may put template widgets under it.
		_templates = new GameObject("Templates");
		_templates.transform.SetParent(root.transform, false);
		_templates.SetActive(false);

		var camera = Scene0.Child<Camera>(root, "MapCamera");
		var cameraControlls = camera.gameObject.AddComponent<MapCameraControlls>();
		MenuScene.InterfaceCamera(root);
		Scene0.Set(cameraControlls, "_camera", camera);
		BuildPalette(root);

		var manager = Scene0.Child<InterfaceManager>(root, "InterfaceManager");
		BuildWindows(manager.gameObject);
		BuildHud(root, cameraControlls);
		var quality = root.AddComponent<QualitySelectorMap>();
		// MapGUI is found in the scene by type rather than made here. BuildHud has already filled
		// it by this point.
		quality.HUD = Object.FindObjectOfType<MapGUI>().gameObject;
		quality.Windows = manager.gameObject;

		Scene0.Child<CardsManager>(root, "CardsManager");
		// The hint prototype sits under Templates with a collider so that taps reach it.
		// GlobalTutorial receives it before its own Fill, and Fill leaves non-empty fields alone.
		var tutorialHint = Template<TutoralObject>("TutorialHint");
		tutorialHint.gameObject.AddComponent<BoxCollider>();
		var globalTutorial = Scene0.Child<GlobalTutorial>(root, "GlobalTutorial");
		Scene0.Set(globalTutorial, "_hintTemplate", tutorialHint);
		Fill(globalTutorial);
		var tutorial = Scene0.Child<TutorialManager>(root, "TutorialManager");
		Scene0.Set(tutorial, "_tutorials", new List<Tutorial>());
		Fill(tutorial);
	}

	static void BuildPalette(GameObject root)
	{
		var palette = Scene0.Child<MapColorPalette>(root, "MapColorPalette");
		// Factions and colors pair by index: Hanse yellow, Reich gray, Red dark red, Bandit black,
		// Independent white and Wild green. Both arrays must keep the same length and order.
		var factions = new[] { Faction.Hanse, Faction.Reich, Faction.Red, Faction.Bandit, Faction.Independent, Faction.Wild };
		var colors = new[] { new Color(1f, 0.9f, 0f), Color.gray, new Color(0.8f, 0f, 0f), Color.black, Color.white, new Color(0f, 0.7f, 0f) };
		for (int i = 0; i < factions.Length; i++)
		{
			palette.FactionColors.Add(new MapColorPalette.FactionColor { Faction = factions[i], Color = colors[i] });
		}
		// Relations pair with colors the same way, from War in red through Neutral in white to
		// Ally in blue.
		var relations = new[] { FactionRelation.War, FactionRelation.Hostile, FactionRelation.Neutral, FactionRelation.Friendly, FactionRelation.Ally };
		var relationColors = new[] { new Color(0.8f, 0f, 0f), new Color(1f, 0.5f, 0f), Color.white, new Color(0f, 0.7f, 0f), new Color(0f, 0f, 1f) };
		for (int i = 0; i < relations.Length; i++)
		{
			palette.RelationColors.Add(new MapColorPalette.RelationColor { Relation = relations[i], Color = relationColors[i] });
		}
	}

	static void BuildHud(GameObject root, MapCameraControlls cameraControlls)
	{
		var mapGui = Object.FindObjectOfType<MapGUI>();
		var hud = mapGui.gameObject;
		Scene0.Set(mapGui, "_mapCameraControlls", cameraControlls);

		mapGui.SquadMenu = Scene0.Child<UISquadMenu>(hud, "SquadMenu");
		// One squad cell is made for each squad a player may have, stacked 100 units apart
		// downward from y 200, so cell 0 is at 200 and cell 3 at -100. Each cell gets a collider
		// and a filled UISquadCell.
		for (int i = 0; i < Constants.MaxAssaultSquadPerPlayer; i++)
		{
			var cell = Scene0.Child<UITouchReciever>(mapGui.SquadMenu.gameObject, "SquadCell" + i).gameObject;
			cell.transform.localPosition = new Vector3(0f, 200f - 100f * i, 0f);
			cell.AddComponent<BoxCollider>();
			Fill(cell.AddComponent<UISquadCell>());
		}
		Fill(mapGui.SquadMenu);

		mapGui.TurnFrameGui = Scene0.Child<TurnFrameGUI>(hud, "TurnFrame");
		Scene0.Set(mapGui.TurnFrameGui, "_centerIndex", 2);
		Fill(mapGui.TurnFrameGui);
		mapGui._newsBubble = Scene0.Child<UIWidget>(hud, "NewsBubble");
		Scene0.Child<UILabel>(mapGui._newsBubble.gameObject, "NewsBubble.text");
		var indicators = Scene0.Child<IndicatorGUI>(hud, "Indicators");
		// The point indicator prototype goes under Templates, while the block indicator lives
		// under the indicators object itself.
		Scene0.Set(indicators, "_pointIndicator", Indicator(_templates, "PointIndicator"));
		Scene0.Set(indicators, "_blockIndicator", Indicator(indicators.gameObject, "BlockIndicator"));
		Scene0.Set(indicators, "_normalIndicatorScale", Vector3.one);
		Scene0.Set(indicators, "_selectedIndicatorScale", Vector3.one * 1.3f);
		var blocker = Scene0.Child<UISquadBlocker>(indicators.gameObject, "SquadBlocker");
		// The four corners sit at plus or minus 10 on x and y around the world origin.
		Scene0.Set(blocker, "_source", new Texture2D(64, 64));
		Corner(blocker, "_topLeft", -10f, 10f);
		Corner(blocker, "_topRight", 10f, 10f);
		Corner(blocker, "_bottomLeft", -10f, -10f);
		Corner(blocker, "_bottomRight", 10f, -10f);
		Fill(blocker);
		Scene0.Set(indicators, "_blocker", blocker);
		mapGui.IndicatorGui = indicators;

		// MapGUI is filled only after its hand-set fields (the squad menu, the turn frame, the
		// news bubble and the indicators), so Fill keeps those fields and makes the rest,
		// including the buttons wired below.
		Fill(mapGui);
		mapGui.EndTurnButton.gameObject.AddComponent<Animator>();
		Wire(mapGui.EndTurnButton, mapGui.EndTurn);
		Wire(mapGui.MenuButton, mapGui.OpenMenu);
		Wire(mapGui.HelpButton, mapGui.OpenHelp);
		Wire(mapGui.NotebookButton, mapGui.OpenNotebook);
		Wire(mapGui.QuestButton, mapGui.OnQuestPush);
		Wire(mapGui.DailyReportButton, mapGui.OpenDailyReport);
		Wire(mapGui.EyeButton, mapGui.EyeVisionTrigger);
		Wire(mapGui.EyeButtonExit, mapGui.EyeVisionTrigger);
		mapGui.EyeButtonExit.gameObject.SetActive(false);
		mapGui.EyeBlocker.SetActive(false);
		mapGui.DontForgetToSave.SetActive(false);
		mapGui._questBubble.SetActive(false);

		// StationFrameGui and ResourseInfoGui were made by Fill(mapGui) above. Widget filled them
		// too, so Get can read their button fields by name.
		var frame = mapGui.StationFrameGui;
		Wire(Get<UIButton>(frame, "_actionButton"), frame.OnActionButtonClick);
		Wire(Get<UIButton>(frame, "_bunkerButton"), frame.OnActionButtonClick);
		Wire(Get<UIButton>(frame, "_squadsButton"), frame.OnSquadButtonClick);
		var resources = mapGui.ResourseInfoGui;
		Wire(Get<UIButton>(resources, "_shopButton"), resources.OnShopButtonClick);
	}

	/// <summary>
	/// Each indicator gets an Animation holding three clips, added under their resource names, and
	/// a tk2dSprite assigned to its Sprite.
	/// </summary>
	static PointInidicator Indicator(GameObject parent, string name)
	{
		var indicator = Scene0.Child<PointInidicator>(parent, name);
		var animation = indicator.gameObject.AddComponent<Animation>();
		foreach (var clip in new[] { "IndicatorScaleOut", "IndicatorScaleIn", "IndicatorScale" })
			animation.AddClip(Resources.Load<AnimationClip>("Animations/" + clip), clip);
		indicator.Sprite = indicator.gameObject.AddComponent<tk2dSprite>();
		return indicator;
	}

	/// <summary>
	/// Position is set after parenting, so x and y are world coordinates rather than offsets. The
	/// corner is named from owner and field, for example SquadBlocker_topLeft.
	/// </summary>
	static void Corner(Component owner, string field, float x, float y)
	{
		var corner = new GameObject(owner.name + field);
		corner.transform.SetParent(owner.transform, false);
		corner.transform.position = new Vector3(x, y, 0f);
		Scene0.Set(owner, field, corner.transform);
	}

	#region Windows

	static void BuildWindows(GameObject manager)
	{
		Window<DialogWindowNGUI>(manager);
		Window<HungerScreenNGUI>(manager);
		Window<NextDayWindowNGUI>(manager);
		Window<QuestDialogPannel>(manager);
		var market = Window<MarketPlaceWindowNGUI>(manager);
		// The name matches what Fill gives a _storeButton field, so this finds that button, and
		// its ButtonMessage calls OpenStore on the market window.
		Message(Scene0.Child<UIButton>(market.gameObject, "MarketPlaceWindowNGUI.storeButton"), market, "OpenStore");
		Window<RateWindowNGUI>(manager);
		Window<CardsAfterAll>(manager);
		Window<HealUnitWindow>(manager);
		Window<CardsToSquads>(manager);
		Window<WindowUnitInfo>(manager);
		Window<StationSquadExchange>(manager);
		Window<SquadOverviewWindowNGUI>(manager);
		Window<BattleResolveWindowNGUI>(manager);
		Window<BattleResultWindowNGUI>(manager);
		Window<TempDiplomacyWindow>(manager);
		Window<StationUnitsHire>(manager);
		Window<CardsMarket>(manager);
		Window<UIDonateWindow>(manager);
		var bullets = Scene0.Child<BaseInterface>(manager, "NotEnoughBullets");
		Scene0.Set(Scene0.Child<UILabelLocalizer>(bullets.gameObject, "NotEnoughBullets.text"), "_localizationKey", "no_money_for_unit_hire");
		Message(Scene0.Child<UIButton>(bullets.gameObject, "NotEnoughBullets.back"), bullets, "OnButtonBackPush");

		var menu = Window<MapMenuNGUI>(manager);
		// Fill made _slotButtons with three buttons (its ListSizes entry), so indexes 0 to 2
		// exist.
		var slots = Get<List<UIButton>>(menu, "_slotButtons");
		Message(slots[0], menu, "SaveSlot1");
		Message(slots[1], menu, "SaveSlot2");
		Message(slots[2], menu, "SaveSlot3");

		var help = Window<GlobalHelpNGUI>(manager);
		// _pages holds one page by its ListSizes entry; that page gets the scroll widgets and the
		// map help.
		var helpPage = Get<List<GameObject>>(help, "_pages")[0];
		Scene0.Child<UIScrollView>(helpPage, "GlobalHelpNGUI.scrollView");
		Scene0.Child<UIScrollBar>(helpPage, "GlobalHelpNGUI.scrollBar");
		MenuScene.MapHelp(helpPage);

		var barrack = Window<BarrackWindowNGUI>(manager);
		// prefabsPlace and tohealprefabplace are GameObjects that Fill created under the window.
		// Each gets a UITable and moves under the overview or hospital object.
		barrack.prefabsPlace.AddComponent<UITable>();
		barrack.prefabsPlace.transform.SetParent(barrack.OverviewGO.transform, false);
		barrack.tohealprefabplace.AddComponent<UITable>();
		barrack.tohealprefabplace.transform.SetParent(barrack.HospitalGO.transform, false);
		// The card prototype lives under Templates. RowName numbers each clone, and a click calls
		// OpenCardsToSquadsInterface on the clicked card itself.
		var card = Template<Card>("CardItem");
		card.gameObject.AddComponent<RowName>();
		Message(card, card, "OpenCardsToSquadsInterface");
		barrack.UnitPrefab = card.transform;
		barrack.UnitPrefab.gameObject.tag = "CardItem";
		barrack.HealButton.AddComponent<UISprite>();

		var station = Window<StationWindowNGUI>(manager);
		var stationBuildings = Page<UIPaperStationBuildings>(station.Left);
		var buildingInfo = Get<UIPageBuildingInfo>(stationBuildings, "_buildingInfo");
		Message(Get<UIButton>(buildingInfo, "_buildButton"), stationBuildings, "OnBuildClick");
		Message(Get<UIButton>(buildingInfo, "_destroyButton"), stationBuildings, "OnDemolishClick");
		var stop = Scene0.Child<UIButton>(buildingInfo.gameObject, "UIPaperStationBuildings.buildingInfo.stopButton");
		Get<UILabel>(buildingInfo, "_stopButtonLabel").transform.SetParent(stop.transform, false);
		Message(stop, stationBuildings, "OnSwitchClick");
		var units = Page<UIPaperStationUnits>(station.Left);
		var pages = Get<PaperController>(units, "_pages");
		var stationUnits = Page<UIPageStationUnits>(pages);
		Message(Scene0.Child<UIButton>(stationUnits.gameObject, "UIPageStationUnits.nextSquad"), stationUnits, "NextSquad");
		Page<UIPageStationSquads>(pages);
		Page<UIPaperUnitInfo>(station.Right);
		Page<UIPageBuildingStory>(station.Right);

		var notebook = Window<NotebookWindowNGUI>(manager);
		Page<UIPaperEmpireOverview>(notebook.Left);
		Page<UIPaperFactionList>(notebook.Left);
		Page<UIPaperFactionInfo>(notebook.Right);

		var quests = Window<QuestOverviewWindowNGUI>(manager);
		Page<UIPaperQuestsList>(quests.Left);
		var questInfo = Page<UIPaperQuestInfo>(quests.Right);
		Message(Get<UIButton>(Get<QuestInfoPanelNGUI>(questInfo, "_panel"), "_buttonClose"), quests, "OnButtonBackPush");
	}

	/// <summary>
	/// Fill runs while the window is still active. The window is then deactivated, so it starts
	/// hidden with all its widgets in place.
	/// </summary>
	static T Window<T>(GameObject manager) where T : BaseInterface
	{
		var window = Scene0.Child<T>(manager, typeof(T).Name);
		Fill(window);
		window.gameObject.SetActive(false);
		return window;
	}

	static T Page<T>(PaperController paper) where T : UIPaperPage
	{
		var page = Scene0.Child<T>(paper.gameObject, typeof(T).Name);
		Fill(page);
		page.gameObject.SetActive(false);
		return page;
	}

	static T Template<T>(string name) where T : Component
	{
		var template = Scene0.Child<T>(_templates, name);
		Fill(template);
		return template;
	}

	#endregion

	#region Widgets

	/// <summary>
	/// Gives each serialized reference of the component that the scene has not set its own child widget
	/// (prototypes go to the inactive templates), and each list of widgets its widgets.
	/// </summary>
	static void Fill(Component owner)
	{
		// Walks from the component's class through its bases and stops at the first class from
		// Unity's own assembly, so fields of MonoBehaviour and other Unity types are never
		// touched.
		for (var type = owner.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
		{
			foreach (var field in type.GetFields(Fields))
			{
				// Only fields Unity would serialize are filled: public or marked SerializeField,
				// and neither readonly nor const.
				if (field.IsInitOnly || field.IsLiteral || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)))
				{
					continue;
				}
				var fieldType = field.FieldType;
				var value = field.GetValue(owner);
				if (IsWidget(fieldType))
				{
					// The cast to Object uses Unity's null test, so a destroyed object also counts
					// as empty.
					if (!(Object)value)
					{
						bool template = IsTemplate(field.Name);
						// Widget names join the owner's name and the field's name without leading
						// underscores; for example, field _storeButton on MarketPlaceWindowNGUI
						// becomes MarketPlaceWindowNGUI.storeButton. Template fields go under
						// Templates instead of the owner.
						var widget = Widget(fieldType, template ? _templates : owner.gameObject, owner.name + "." + field.Name.TrimStart('_'), template);
						field.SetValue(owner, widget);
						Message(owner, field.Name, widget, -1);
					}
				}
				else if (fieldType.IsArray && IsWidget(fieldType.GetElementType()) && (value == null || ((Array)value).Length == 0))
				{
					// Array items get no ButtonMessage; only single fields and list items are
					// wired.
					var items = Widgets(fieldType.GetElementType(), owner, field.Name);
					var array = Array.CreateInstance(fieldType.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						array.SetValue(items[i], i);
					}
					field.SetValue(owner, array);
				}
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)
					&& (value == null || ((IList)value).Count == 0) && field.Name != "_squadDragContainers")
				{
					// A list whose element type is not a widget is still replaced by a new empty
					// list. _squadDragContainers is skipped here and set after the loop.
					var list = (IList)Activator.CreateInstance(fieldType);
					var element = fieldType.GetGenericArguments()[0];
					if (IsWidget(element))
					{
						foreach (var item in Widgets(element, owner, field.Name))
						{
							// list.Add returns the new item's index, which becomes the button's
							// argument; for example, item 2 of _buttons calls OnButtonPressed(2).
							Message(owner, field.Name, item, list.Add(item));
						}
					}
					field.SetValue(owner, list);
				}
			}
		}
		if (owner is UIPageStationSquads squads)
		{
			// By this point, each EchelonGUI in _squadViews carries the DragAnchor that Widget set
			// as its _anchor, and those anchors become the drag containers.
			Scene0.Set(squads, "_squadDragContainers", Get<List<EchelonGUI>>(squads, "_squadViews").Select(x => x.Anchor).ToList());
		}
	}

	static List<object> Widgets(Type type, Component owner, string field)
	{
		// The count comes from ListSizes, else 4. Names are numbered from 0, so _items on a window
		// named Shop gives Shop.items0 to Shop.items7.
		int count = ListSizes.TryGetValue(field, out var size) ? size : 4;
		var result = new List<object>();
		for (int i = 0; i < count; i++)
		{
			result.Add(Widget(type, owner.gameObject, owner.name + "." + field.TrimStart('_') + i, false));
		}
		return result;
	}

	static object Widget(Type type, GameObject parent, string name, bool template)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (type == typeof(GameObject))
		{
			// A GameObject field gets a bare object, except a template named ...singleReward,
			// which gets a filled RewardView, and ...expObject, which gets a label.
			if (template && name.EndsWith("singleReward"))
			{
				go.AddComponent<RewardView>();
				Fill(go.GetComponent<RewardView>());
			}
			else if (name.EndsWith("expObject"))
			{
				go.AddComponent<UILabel>();
			}
			return go;
		}
		if (type == typeof(Transform))
		{
			return go.transform;
		}
		// AddComponent needs a concrete type, so an abstract field type gets a TweenAlpha added
		// instead.
		var component = go.AddComponent(type.IsAbstract ? typeof(TweenAlpha) : type);
		if (component is EchelonGUI echelon)
		{
			Scene0.Set(echelon, "_anchor", go.AddComponent<DragAnchor>());
		}
		if (component is UIButton)
		{
			// Each button gets a child label named after it plus ".label", which is what the
			// labels command shows.
			Scene0.Child<UILabel>(go, name + ".label");
		}
		if (component is UnitAvatar && template)
		{
			Fill(go.AddComponent<UISelector>());
			go.AddComponent<RowName>();
		}
		if (RowFunctions.TryGetValue(type, out var function))
		{
			Message(component, component, function);
		}
		if (component is TabAbilityToggle)
		{
			go.AddComponent<UIToggle>();
		}
		if (component is QuestInfoPanelNGUI || component is Card)
		{
			go.AddComponent<Animator>();
		}
		// Non-Unity components are filled in turn, so their own widgets are built at any depth.
		if (type.Assembly != typeof(Object).Assembly)
		{
			Fill(component);
		}
		return component;
	}

	static bool IsWidget(Type type)
	{
		// MapCameraControlls, MapGUI and Camera are set by hand in Build and BuildHud, so Fill
		// never makes new objects for those fields.
		return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type)
			&& type != typeof(MapCameraControlls) && type != typeof(MapGUI) && type != typeof(Camera));
	}

	static bool IsTemplate(string field)
	{
		string name = field.ToLowerInvariant();
		// The test ignores case, so fields such as _unitOriginal, cardPrefab, _hintTemplate and
		// _singleReward become templates.
		return name.Contains("original") || name.EndsWith("prefab") || name.Contains("template") || name.Contains("single");
	}

	static T Get<T>(object owner, string field)
	{
		// The walk goes through base types because Fields is DeclaredOnly. When no class declares
		// the field, this throws MissingFieldException naming the runtime type.
		for (var type = owner.GetType(); type != null; type = type.BaseType)
		{
			var info = type.GetField(field, Fields);
			if (info != null)
			{
				return (T)info.GetValue(owner);
			}
		}
		throw new MissingFieldException(owner.GetType().Name, field);
	}

	static void Wire(UIButton button, EventDelegate.Callback callback)
	{
		EventDelegate.Add(button.onClick, callback);
	}

	static void Message(Component owner, string field, object widget, int index)
	{
		// A message is added only when the field has a ButtonFunctions entry and the owner has a
		// public method of that name.
		if (widget is Component button && ButtonFunctions.TryGetValue(field, out var function) && owner.GetType().GetMethod(function) != null)
		{
			Message(button, owner, function, index);
		}
	}

	// a button or row of a window, which the interface manager may copy: the reference is the copy's own
	static void Message(Component button, Component target, string function, int argument = -1)
	{
		// Each call adds another ButtonMessage, so a button messaged twice sends both messages.
		var message = button.gameObject.AddComponent<ButtonMessage>();
		message.Target = target;
		message.Function = function;
		message.Argument = argument;
	}

	#endregion
}

/// <summary>
/// A button's click as the scene file wires it: the function of a component, with an optional index.
/// </summary>
public class ButtonMessage : MonoBehaviour
{
	public Component Target;
	public string Function;
	public int Argument = -1;

	/// <summary>
	/// Clicks on a disabled UIButton are ignored. An Argument below 0 sends the function with no
	/// argument; otherwise the int is passed.
	/// </summary>
	void OnClick()
	{
		var button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			return;
		}
		if (Argument < 0)
		{
			Target.SendMessage(Function);
		}
		else
		{
			Target.SendMessage(Function, Argument);
		}
	}
}

/// <summary>
/// A row the game clones from one template: each clone takes the first index no active row of that name has,
/// so that the rows are named apart.
/// </summary>
public class RowName : MonoBehaviour
{
	void Start()
	{
		// GameObject.Find sees only active objects, so an index freed by a destroyed or hidden row
		// is taken again. Unity names a clone with (Clone), so copies of CardItem become
		// CardItem(Clone)0, CardItem(Clone)1 and so on.
		int index = 0;
		while (GameObject.Find(name + index) != null)
		{
			index++;
		}
		name += index;
	}
}
