/*
 * Builds the main menu scene from code: a UI root with a HUD child and the interface camera, then
 * the main menu, settings, help, store and lock screen panels under the HUD. Small helpers create
 * a named widget through Scene0.Child and add what it needs: a collider on buttons, a child label,
 * an optional localization key and the handler. Private fields of the menu components are filled
 * by name through Set. MapHelp and InterfaceCamera are public, so the map scene builds its help
 * page and its interface camera the same way.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MenuScene
{
	public static void Build()
	{
		var root = new GameObject("UI Root");
		var hud = new GameObject("HUD");
		hud.transform.SetParent(root.transform, false);
		InterfaceCamera(root);
		var templates = new GameObject("Templates");
		templates.SetActive(false);

		BuildMainMenu(hud);
		BuildSettings(hud);
		BuildHelp(hud, templates);
		BuildStore(hud);
		BuildLockScreen(hud);

		hud.AddComponent<QualitySelectorMenu>().HUD = hud;
		Scene0.Child<RateWindowMain>(hud, "RateWindow");
		Scene0.Child<GoogleAnalytics>(root, "GoogleAnalytics");
	}

	static void BuildMainMenu(GameObject hud)
	{
		var menu = Scene0.Child<MenuLoader>(hud, "MainMenu");
		var loadMenu = Scene0.Child<LoadMenuFromMain>(hud, "LoadMenu");
		Set(menu, "_continueButton", Button(menu.gameObject, "ContinueButton", "menu-continue", menu.ContinueGame));
		Set(menu, "_loadMenu", loadMenu);
		Button(menu.gameObject, "NewGameButton", "menu-new-game", menu.NewGame);

		var labels = new List<UILabel>();
		var buttons = new List<UIButton>();
		// The five load slots pair with these handlers by index. LoadSlot0 is the auto slot,
		// LoadSlot1 the next-day slot, and LoadSlot2 to LoadSlot4 call LoadSlot1 to LoadSlot3. The
		// label and button lists keep that order.
		var handlers = new EventDelegate.Callback[] { loadMenu.LoadAutoSlot, loadMenu.LoadNextDaySlot, loadMenu.LoadSlot1, loadMenu.LoadSlot2, loadMenu.LoadSlot3 };
		for (int i = 0; i < handlers.Length; i++)
		{
			// A null key gives the slot a plain label without a localizer; GetComponentInChildren
			// then finds that label.
			var button = Button(loadMenu.gameObject, "LoadSlot" + i, null, handlers[i]);
			buttons.Add(button);
			labels.Add(button.GetComponentInChildren<UILabel>());
		}
		Set(loadMenu, "_loadLabels", labels);
		Set(loadMenu, "_loadButtons", buttons);

		var tutorial = Scene0.Child<LoadTutorialFromMain>(hud, "TutorialMenu");
		tutorial.TutButton1 = Button(tutorial.gameObject, "Tutorial1Button", "menu-tutorial-1", tutorial.Tutorial1SlotLoad).gameObject;
		tutorial.TutButton2 = Button(tutorial.gameObject, "Tutorial2Button", "menu-tutorial-2", tutorial.Tutorial2SlotLoad).gameObject;
		tutorial.TutButton3 = Button(tutorial.gameObject, "Tutorial3Button", "menu-tutorial-3", tutorial.Tutorial3SlotLoad).gameObject;
		// The fourth tutorial button calls the main menu's NewTutorial rather than a handler of
		// the tutorial menu.
		tutorial.TutButton4 = Button(tutorial.gameObject, "Tutorial4Button", "menu-tutorial", menu.NewTutorial).gameObject;
	}

	static void BuildSettings(GameObject hud)
	{
		var options = Scene0.Child<UIFrameSoundOptions>(hud, "SoundOptions");
		Set(options, "_soundToggle", Toggle(options.gameObject, "SoundToggle", "settings-sound", options.SoundToggleChange));
		Set(options, "_musicToggle", Toggle(options.gameObject, "MusicToggle", "settings-music", options.MusicToggleChange));
		Set(options, "_soundSlider", Slider(options.gameObject, "SoundSlider", options.SoundSliderChange));
		Set(options, "_musicSlider", Slider(options.gameObject, "MusicSlider", options.MusicSliderChange));
	}

	static void BuildHelp(GameObject hud, GameObject templates)
	{
		var faq = Scene0.Child<GlobalHelpFaq>(hud, "HelpFaq");
		faq.faqcount = 10;
		faq.HintsGo = new GameObject("FaqHints");
		faq.HintsGo.transform.SetParent(faq.transform, false);
		faq.HintLabels = new[] { Label(faq.HintsGo, "FaqHint1", null), Label(faq.HintsGo, "FaqHint2", null), Label(faq.HintsGo, "FaqHint3", null) };
		faq.hintslabel = Label(faq.gameObject, "FaqTitle", null);
		// The FAQ item and link prototypes live under the inactive Templates. Each link prototype
		// has one of the two url flags set.
		faq.FaqPrefab = Label(templates, "FaqItem", null).gameObject;
		faq.FaqLinkPrefab1 = Label(templates, "FaqLink1", null).gameObject;
		faq.FaqLinkPrefab1.AddComponent<GlobalHelpFaqLinks>().url1bool = true;
		faq.FaqLinkPrefab2 = Label(templates, "FaqLink2", null).gameObject;
		faq.FaqLinkPrefab2.AddComponent<GlobalHelpFaqLinks>().url2bool = true;
		faq.FaqMainGo = Scene0.Child<UITable>(faq.gameObject, "FaqMain").gameObject;
		// gridgo and FaqMainGo are the same UITable object.
		faq.gridgo = faq.FaqMainGo;
		faq.EconomyGo = new GameObject("FaqEconomy");
		faq.EconomyGo.transform.SetParent(faq.transform, false);
		faq.economyLabel = Label(faq.EconomyGo, "EconomyText", null);
		faq.scroll = Scene0.Child<UIScrollBar>(faq.gameObject, "FaqScroll").gameObject;

		var hints = Scene0.Child<GlobalHelpHints>(hud, "HelpHints");
		hints.HintsGO = hints.gameObject;
		hints.Labels = new[] { Label(hints.gameObject, "Hint1", null), Label(hints.gameObject, "Hint2", null), Label(hints.gameObject, "Hint3", null) };

		var history = Scene0.Child<GlobalHelpWorldHistory>(hud, "HelpWorldHistory");
		history.MainTable = Scene0.Child<UITable>(history.gameObject, "HistoryTable");
		history.maintext = Label(history.MainTable.gameObject, "HistoryText", null);
		Scene0.Child<UIScrollBar>(history.gameObject, "HistoryScroll");

		// Here the map help sits on a plain object under the HUD, while the map scene calls
		// MapHelp on the first page of its help window.
		var mapHelp = new GameObject("HelpMapUI");
		mapHelp.transform.SetParent(hud.transform, false);
		Scene0.Child<UIScrollView>(mapHelp, "MapHelpScrollView");
		Scene0.Child<UIScrollBar>(mapHelp, "MapHelpScroll");
		MapHelp(mapHelp);

		var info = Scene0.Child<InfoMenu>(hud, "InfoMenu");
		info.scroll = Scene0.Child<UIScrollBar>(info.gameObject, "InfoScroll");
		info.scrollview = Scene0.Child<UIScrollView>(info.gameObject, "InfoScrollView");
		Label(info.gameObject, "InfoTitle", "menu-info");
	}

	/// <summary>The help pages on the map's interface, as the menu's help and the map's help window hold them.</summary>
	public static void MapHelp(GameObject page)
	{
		// GlobalHelpMapUI is added to the page itself. GeneralGo is the UIGrid's own object, so
		// the general text and the resource tab are children of that grid.
		var help = page.AddComponent<GlobalHelpMapUI>();
		help.GeneralGoGrid = Scene0.Child<UIGrid>(page, "General");
		help.GeneralGo = help.GeneralGoGrid.gameObject;
		Label(help.GeneralGo, "GeneralText", "metro_helper_map_general");
		help.ResourceTab = Label(help.GeneralGo, "ResourceTab", "metro_helper_map_resources").gameObject;
		help.StationsGo = Label(page, "Stations", "metro_helper_map_stations").gameObject;
		help.BattleInterfaceGo = Label(page, "BattleInterface", "metro_helper_map_battle").gameObject;
	}

	static void BuildStore(GameObject hud)
	{
		var store = Scene0.Child<BookStoreWindows>(hud, "BookStore");
		// The store title uses the same key on every platform.
		var title = Label(store.gameObject, "BookStoreTitle", null).gameObject.AddComponent<UILabelLocalizerPlatform>();
		Set(title, "_androidAndIOSLocalizationKey", "menu-store");
		Set(title, "_windowsPhoneLocalizationKey", "menu-store");
		var chapters = new List<GameObject>();
		var parts = new Dictionary<string, EventDelegate.Callback> { { "Second", store.OnBuySecondPush }, { "Third", store.OnBuyThirdPush }, { "Full", store.OnBuyFullPush } };
		foreach (var part in parts)
		{
			// Each key builds the names Buy<key>, _buy<key> and _label<key>; for example, Second
			// gives BuySecond, _buySecond and _labelSecond. The label is the child that Button
			// made.
			var button = Button(store.gameObject, "Buy" + part.Key, null, part.Value);
			Set(store, "_buy" + part.Key, button);
			Set(store, "_label" + part.Key, button.GetComponentInChildren<UILabel>());
			chapters.Add(button.gameObject);
		}
		var wp = new GameObject("WpPurchases");
		wp.transform.SetParent(store.transform, false);
		// The BuyWp button sits under its own WpPurchases object and calls the same handler as
		// BuyFull.
		var buyWp = Button(wp, "BuyWp", null, store.OnBuyFullPush);
		Set(store, "_wpPurchases", wp);
		Set(store, "_buyWp", buyWp);
		Set(store, "_labelWp", buyWp.GetComponentInChildren<UILabel>());
		Set(store, "_closeTween", store.gameObject.AddComponent<TweenScale>());
		store._chapterPurchases = chapters;

		var benefits = Scene0.Child<GlobalBenefits>(hud, "Benefits");
		Set(benefits, "_closeTween", benefits.gameObject.AddComponent<TweenScale>());
		benefits.BulletsCountLabel = Label(benefits.gameObject, "BulletsCount", null);
		benefits.LogoSprite = Scene0.Child<UISprite>(benefits.gameObject, "Logo");
		benefits.BonusSprite = Scene0.Child<UISprite>(benefits.gameObject, "Bonus");
		// The bonus sprite and the two win labels start inactive.
		benefits.BonusSprite.gameObject.SetActive(false);
		benefits.BenefitGo = benefits.gameObject;
		benefits.WinBullets = Label(benefits.gameObject, "WinBullets", "benefit-bullets").gameObject;
		benefits.WinCards = Label(benefits.gameObject, "WinCards", "benefit-cards").gameObject;
		benefits.WinBullets.SetActive(false);
		benefits.WinCards.SetActive(false);
	}

	static void BuildLockScreen(GameObject hud)
	{
		var select = Scene0.Child<SelectLockScreenNGUI>(hud, "LockScreen");
		var wheel = Scene0.Child<ControlledUIObject>(select.gameObject, "Wheel");
		wheel.gameObject.AddComponent<BoxCollider>();
		var center = new GameObject("Center").transform;
		center.SetParent(select.transform, false);
		var screens = new List<LockScreenItemNGUI>();
		int index = 0;
		// Items follow the order Enum.GetValues returns, each 200 units right of the last, so the
		// first is at x 0 and the third at 400.
		foreach (LockImage image in System.Enum.GetValues(typeof(LockImage)))
		{
			var item = Scene0.Child<LockScreenItemNGUI>(wheel.gameObject, "LockImage" + image);
			item.transform.localPosition = new Vector3(200f * index++, 0f, 0f);
			item.Image = image;
			Set(item, "_sprite", Scene0.Child<UISprite>(item.gameObject, "Image"));
			var description = Label(item.gameObject, "Description", null);
			description.gameObject.AddComponent<UILabelLocalizer>();
			Set(item, "_description", description);
			Set(item, "_descriptionTween", description.gameObject.AddComponent<TweenAlpha>());
			Set(item, "_scaleTween", item.gameObject.AddComponent<TweenScale>());
			Set(item, "_highlight", Scene0.Child<TweenAlpha>(item.gameObject, "NewStar"));
			screens.Add(item);
		}
		Set(select, "_draggableWheel", wheel);
		Set(select, "_screens", screens);
		Set(select, "_centerAcnchor", center);
		Set(select, "_setButton", Button(select.gameObject, "SetLockScreenButton", "menu-lockscreen", select.SetLockScreen));
	}

	// the camera that shows the interface and sends its touches, as NGUI sets it up
	public static void InterfaceCamera(GameObject root)
	{
		var camera = Scene0.Child<Camera>(root, "UICamera");
		// An orthographic size of 1 makes the camera's view two world units high.
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.gameObject.AddComponent<UICamera>();
	}

	/// <summary>
	/// The collider lets touches reach the button. The label child is named after the button plus
	/// "Label" and is localized only when key is not null. A null onClick registers nothing.
	/// </summary>
	static UIButton Button(GameObject parent, string name, string key, EventDelegate.Callback onClick)
	{
		var button = Scene0.Child<UIButton>(parent, name);
		button.gameObject.AddComponent<BoxCollider>();
		if (onClick != null) EventDelegate.Add(button.onClick, onClick);
		Label(button.gameObject, name + "Label", key);
		return button;
	}

	static UIToggle Toggle(GameObject parent, string name, string key, EventDelegate.Callback onChange)
	{
		var toggle = Scene0.Child<UIToggle>(parent, name);
		EventDelegate.Add(toggle.onChange, onChange);
		Label(toggle.gameObject, name + "Label", key);
		return toggle;
	}

	static UISlider Slider(GameObject parent, string name, EventDelegate.Callback onChange)
	{
		var slider = Scene0.Child<UISlider>(parent, name);
		// The slider gets its own sprite, plus foreground and background sprite children named
		// after it.
		slider.gameObject.AddComponent<UISprite>();
		slider.foregroundWidget = Scene0.Child<UISprite>(slider.gameObject, name + "Foreground");
		slider.backgroundWidget = Scene0.Child<UISprite>(slider.gameObject, name + "Background");
		EventDelegate.Add(slider.onChange, onChange);
		return slider;
	}

	static UILabel Label(GameObject parent, string name, string key)
	{
		var label = Scene0.Child<UILabel>(parent, name);
		if (key != null) Set(label.gameObject.AddComponent<UILabelLocalizer>(), "_localizationKey", key);
		return label;
	}

	static void Set(object target, string field, object value)
	{
		// Forwards to Scene0.Set, keeping the calls above short.
		Scene0.Set(target, field, value);
	}
}
