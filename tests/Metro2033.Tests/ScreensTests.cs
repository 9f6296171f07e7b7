/*
 * Drives the game through text commands, and checks both the game state and the labels on screen.
 * Run sends a command ("tap", "labels", "frames", or a component name with a method and its
 * arguments) and returns a string that the asserts search. Each test boots a fresh game through
 * NewGame before it touches any screen. The tests also read and set static game state directly,
 * such as MapCore.Map, GlobalTutorial, CardsManager and PlayerPrefsArray, so one step's effects
 * carry into the checks after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreensTests : GameTest
{
	/// <summary>
	/// Boots the game, sends the start command, and lets one frame pass. It then closes whatever
	/// windows the start opened, so the test begins on the bare map. The tutorial test passes its
	/// own button tap in place of the default new-game command.
	/// </summary>
	private void NewGame(string command = "MenuLoader NewGame")
	{
		Boot();
		Run(command);
		Run("frames 1");
		CloseWindows();
	}

	/// <summary>
	/// Looked up again on each use, so building and garrison counts read after an action reflect
	/// the station as it is now.
	/// </summary>
	private static Station Kurskaya
	{
		get { return StationAt("kurskaya"); }
	}

	[Fact]
	public void TutorialHintsExplainGoOnWithThePlayersStepsSaveChaptersThatLoadAfterARestartAndEndAtTheLastStep()
	{
		// Set before the tutorial starts. The asserts below expect it at 2 after the three hint
		// taps.
		GlobalTutorial.tutorialcount = 5;
		NewGame("tap Tutorial4Button");
		Assert.Contains("Welcome to the metro", Run("labels GlobalTutorial"));
		Run("tap TutorialHint(Clone)");
		Run("tap TutorialHint(Clone)");
		Run("tap TutorialHint(Clone)");
		Assert.Equal(2, GlobalTutorial.tutorialcount);
		Run("tap SquadCell0");
		Assert.Contains("Light is selected", Run("labels GlobalTutorial"));
		Run("MapGUI EndTurn");
		Assert.Contains("Bandits from Paveletskaya", Run("labels GlobalTutorial"));
		Run("MapGUI EndTurn");
		Run("BattleResolveWindowNGUI ManualBattle");
		Assert.Contains("The bandits attack", Run("labels GlobalTutorial"));
		Run("tap fighter_a1");
		Assert.Contains("Now confirm the shot", Run("labels GlobalTutorial"));
		Run("tap MenuButton");
		Run("BattleMenuNGUI OnSurrenderClick");
		CloseWindows();

		// Setting the counter straight to 9 and then 65 skips to those steps. The tap at 9 must
		// write the Tutorial1 save, and the tap at 65 must finish the tutorial and leave no
		// tutorial labels.
		GlobalTutorial.tutorialcount = 9;
		Run("tap TutorialHint(Clone)");
		Assert.True(GameCore.CheckSaveExistance(Constants.Tutorial1));
		GlobalTutorial.tutorialcount = 65;
		Run("tap TutorialHint(Clone)");
		Assert.True(GlobalTutorial.Finished);
		Assert.Empty(Run("labels GlobalTutorial"));

		// Reset and Boot act as a restart. The Tutorial1 button must then load chapter 1 from the
		// save written above.
		Host.Reset();
		Boot();
		Run("tap Tutorial1Button");
		Assert.Equal(1, MenuLoader.CampaignIndex);
		Assert.Contains("Chapter 1: the station", Run("labels GlobalTutorial"));

		var manager = UnityEngine.Object.FindObjectOfType<TutorialManager>();
		// Replaces the manager's tutorial list with one two-phase entry, so the phase changes
		// below depend only on these two objects.
		Scene0.Set(manager, "_tutorials", new List<Tutorial> { new Tutorial { Key = "hint", PhasesPrefabs = new List<GameObject> { new GameObject("HintPhase0"), new GameObject("HintPhase1") } } });
		Assert.True(manager.ShowTutorial("hint", 0));
		// Each helper object gets a BoxCollider before it is tapped.
		var next = new GameObject("NextHint").AddComponent<TutorialNextOrHide>();
		next.gameObject.AddComponent<BoxCollider>();
		// This object sends the click to phase 1 of "hint". The second object below instead hides
		// the active tutorial.
		Scene0.Set(next, "_nextTutorial", "hint");
		Scene0.Set(next, "_nextPhase", 1);
		Run("tap NextHint");
		Assert.Equal(1, manager.GetPhase("hint"));
		var hide = new GameObject("HideHint").AddComponent<TutorialNextOrHide>();
		hide.gameObject.AddComponent<BoxCollider>();
		Scene0.Set(hide, "_hideThisAfterClick", true);
		Run("tap HideHint");
		Assert.False(manager.TutorialIsActive);
	}

	[Fact]
	public void ScreensShowTheMapsStateAndTheirButtonsReachTheGame()
	{
		NewGame();
		Run("tap kurskaya");
		Assert.Contains("StationFrameGui.name: Kurskaya", Run("labels StationFrameGui"));

		// a frame's tween, with states as a scene gives them: a new state stops the running one, and ends beside its offset point
		var tween = Scene0.Child<ControllableTween>(GameObject.Find("MapGUI.StationFrameGui"), "Tween");
		// The end position is taken relative to this point in the parent's local space. The final
		// assert therefore expects that point converted with InverseTransformPoint, plus the
		// "hide" state's End.
		tween.offsetPoint = GameObject.Find("taganskaya").transform;
		tween.fromCamera = tween.toCamera = UICamera.currentCamera;
		var curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		tween.EnableStates = new List<ControllableTween.StateSettings>();
		foreach (var state in new[] { "show", "hide" })
		{
			// "show" ends at up after 1 second, and "hide" ends at right after 2 seconds. The
			// different ends let the last assert tell which state finished last.
			var move = new ControllableTween.TweenSettings { TweenType = TweenType.LocalPos, End = state == "show" ? Vector3.up : Vector3.right, Curve = curve };
			tween.EnableStates.Add(new ControllableTween.StateSettings { State = state, Time = state == "show" ? 1f : 2f, TweenSettings = new List<ControllableTween.TweenSettings> { move } });
		}
		// "hide" starts 5 frames into "show", so it must replace the running tween. It must still
		// be running after 40 more frames and have ended after a further 30.
		tween.StartCoroutine(tween.PlayTween("show"));
		Host.RunFrames(5);
		tween.StartCoroutine(tween.PlayTween("hide"));
		Host.RunFrames(40);
		Assert.True(tween.TweenInProgress);
		Run("frames 30");
		Assert.Equal(tween.transform.parent.InverseTransformPoint(tween.offsetPoint.position) + Vector3.right, tween.transform.localPosition);

		// station window: a building is constructed and its cost paid
		Run("StationFrameGui OnActionButtonClick");
		// Recorded before building, so the price of 40 shown in the info label can be matched
		// against the money actually taken.
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		int buildings = Kurskaya.Buildings.Count;
		Run("tap UIPaperStationBuildings.constructions0");
		string info = Run("labels UIPageBuildingInfo");
		Assert.Contains("buildingInfo.price: 40", info);
		Assert.DoesNotContain("*", info);
		Run("tap UIPaperStationBuildings.buildingInfo.buildButton");
		Assert.Equal(buildings + 1, Kurskaya.Buildings.Count);
		Assert.Equal(money - 40, MapCore.Map.HumanPlayer.Resources.Money);
		CloseWindows();

		// diplomacy: a relation is bought from the faction page
		Run("MapGUI ShowFaction Red");
		// Red's relation toward Hanse is read before the click. The click must raise it by exactly
		// Constants.RelationStepValue.
		int relation = MapCore.Map.GetPlayer(Faction.Red).GetRelationValue(Faction.Hanse);
		Assert.Contains("diplomacy.relation: Neutral", Run("labels TabDiplomacy"));
		Run("TabDiplomacy OnImproveClick");
		Assert.Equal(relation + Constants.RelationStepValue, MapCore.Map.GetPlayer(Faction.Red).GetRelationValue(Faction.Hanse));
		CloseWindows();

		// next day report
		Run("MapGUI EndTurn");
		string report = Run("labels NextDayWindowNGUI");
		// The report's title must name the turn number as it stands after the turn has ended.
		Assert.Contains("NextDayWindowNGUI.turn: Day " + MapCore.Map.TurnNumber, report);
		Assert.Contains("stationRows0: Kurskaya", report);
		CloseWindows();

		// battle on the map: the human attacker chooses, the result is shown
		var park = MapCore.Map.MapPoints.First(x => x.SysName == "park_kultury");
		// A human assault squad at park_kultury gets one Kurskaya garrison unit and then starts
		// the battle phase. One frame later the resolve window waits for the human attacker's
		// choice.
		var squad = MapCore.Map.SquadManager.GenerateNewSquad(MapCore.Map.HumanPlayer, park, SquadType.Assault, null, null);
		squad.AddNewUnit(Kurskaya.GetGarrison().Units[0]);
		MapCore.Map.StartCoroutine(MapCore.Map.BattleManager.HandleBattlePhase(squad, park));
		Run("frames 1");
		Assert.Contains("BattleResolveWindowNGUI", Run("labels BattleResolveWindowNGUI"));
		Run("BattleResolveWindowNGUI AutoResolve");
		Assert.Contains("BattleResultWindowNGUI.result", Run("labels BattleResultWindowNGUI"));
	}

	[Fact]
	public void CardsAreGivenStoredJoinASquadAreHealedForBulletsAndReviveAfterTheirDeathTime()
	{
		NewGame();
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		// The command must add its 1000 to the money and store the card's sysname in the
		// "cardssysnames" array.
		Run("MapGUI OpenCardAfterAll wolf botanist 1000");
		Assert.Equal(money + 1000, MapCore.Map.HumanPlayer.Resources.Money);
		Assert.Contains("science_man_SILVER", PlayerPrefsArray.GetStringArray("cardssysnames"));
		CloseWindows();

		Run("MapGUI OpenBunker");
		CloseWindows();
		Run("MapGUI OpenBunker"); // opened again, it lists each card once
		// One child per entry in CardsManager.unit, so the second opening must not add duplicate
		// items.
		Assert.Equal(CardsManager.unit.Length, UnityEngine.Object.FindObjectOfType<BarrackWindowNGUI>().prefabsPlace.transform.childCount);
		var card = CardsManager.unit.First(x => x.cardsys == "cave_wolf_SILVER");
		Run("tap CardItem(Clone)1"); // the wolf's card, after the scout's that every player has
		Run("tap CardsToSquads.squadButtons0");
		// Exactly one human squad may hold the card. In the stored condition, indexed by the
		// card's position in CardsManager.unit, 1 means it is in a squad; below, 2 marks it dead
		// and 0 healed.
		var garrison = MapCore.Map.HumanPlayer.Squads.Single(x => x.HavePremiumCard(card));
		Assert.Equal(1, PlayerPrefsArray.GetIntArray("cardscondition")[Array.IndexOf(CardsManager.unit, card)]);

		// after the card unit's page (no Dismiss), a plain unit's page shows Dismiss again
		Run("tap kurskaya");
		Run("StationFrameGui OnSquadButtonClick");
		Run("tap UIPageStationUnits.units3");
		Run("tap UIPageStationUnits.units0");
		Assert.Contains("info.actionButton.label", Run("labels UIPaperUnitInfo"));
		CloseWindows();

		// the card's squad loses a manual battle: the card is stored dead
		var gang = MapCore.Map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads["bandit_gang"], Faction.Bandit, null, garrison.CurrentPoint);
		MapCore.Map.StartCoroutine(MapCore.Map.BattleManager.HandleBattlePhase(gang, garrison.CurrentPoint));
		Run("frames 1");
		Run("BattleResolveWindowNGUI ManualBattle");
		Run("tap MenuButton");
		Run("BattleMenuNGUI OnSurrenderClick");
		Assert.DoesNotContain("health: -", Run("labels BattleResultWindowNGUI"));
		CloseWindows();
		// The card is looked up again by id before each condition check.
		card = CardsManager.idtoCard(card.cardid);
		Assert.Equal(2, card.cardcondition);

		money = MapCore.Map.HumanPlayer.Resources.Money;
		Run("MapGUI OpenBunker");
		Run("BarrackWindowNGUI HospitalClick");
		Run("tap CardItem(Clone)3"); // the wolf's row in the hospital, after the three cards' overview rows
		Run("tap HealUnitWindow.healButton");
		card = CardsManager.idtoCard(card.cardid);
		Assert.Equal(0, card.cardcondition);
		// Healing must take exactly CardsManager.CardHealBulletCount from the money.
		Assert.Equal(money - CardsManager.CardHealBulletCount, MapCore.Map.HumanPlayer.Resources.Money);

		CardsManager.DeadUnit(card.cardid, 1);
		// Dated CardHealTime + 1 minutes back, so RefreshDeathTime finds the wait over and the
		// card must be back to condition 0.
		card.deathtime = DateTime.Now.AddMinutes(-CardsManager.CardHealTime - 1).ToString();
		CardsManager.RefreshDeathTime();
		Assert.Equal(0, card.cardcondition);

		// healed a few minutes before it revives, the card costs little; dead again at once, it costs the full price
		CloseWindows();
		CardsManager.DeadUnit(card.cardid, 1);
		// Dated CardHealTime - 3 minutes back, which leaves 3 minutes before revival.
		// GlobalCardSave stores it, so the hospital sees this time.
		card.deathtime = DateTime.Now.AddMinutes(3 - CardsManager.CardHealTime).ToString();
		CardsManager.GlobalCardSave(card);
		Run("MapGUI OpenBunker");
		Run("BarrackWindowNGUI HospitalClick");
		Run("tap CardItem(Clone)0"); // the wolf's row, the hospital's only one
		Assert.Contains("cost: 100", Run("labels HealUnitWindow"));
		Run("tap HealUnitWindow.healButton");
		CloseWindows();
		// Killed again right after healing, with no deathtime set here. The heal must then cost
		// 500 instead of 100.
		CardsManager.DeadUnit(card.cardid, 1);
		Run("MapGUI OpenBunker");
		Run("BarrackWindowNGUI HospitalClick");
		Run("tap CardItem(Clone)0");
		Assert.Contains("cost: 500", Run("labels HealUnitWindow"));
	}

	[Fact]
	public void JournalTabsShowTheCurrentStateAndHireAndDismissFromTheStationUnitsPage()
	{
		NewGame();
		// The open command's output is joined with the overview's labels, so the station row can
		// be found in either.
		Assert.Contains("stations0.name: Kurskaya", Run("MapGUI OpenNotebook") + Run("labels UIPaperEmpireOverview"));
		Run("NotebookWindowNGUI SelectTab Factions");
		Assert.Contains("items0.faction", Run("labels UIPaperFactionList"));
		Run("tap UIPaperFactionList.items1");
		Assert.Contains("diplomacy.faction: Red Line", Run("labels UIPaperFactionInfo"));
		CloseWindows();
		Run("MapGUI OnQuestPush");
		Assert.Contains("UIPaperQuestsList.items0.questName", Run("labels UIPaperQuestsList"));
		Run("tap 0");
		Run("tap UIPaperQuestInfo.panel.buttonDialog");
		Assert.Contains("QuestDialogPannel.text: Stalker", Run("labels QuestDialogPannel"));
		CloseWindows();

		Run("tap kurskaya");
		Run("StationFrameGui OnSquadButtonClick");
		var garrison = Kurskaya.GetGarrison();
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		// The militia's info is read through the first hire slot. It must show neither "Aimed
		// shot" nor an asterisk.
		Run("tap UIPageStationUnits.hireUnits2");
		string militia = Run("tap UIPageStationUnits.hireUnits0") + Run("labels UIPaperUnitInfo");
		Assert.DoesNotContain("Aimed shot", militia);
		Assert.DoesNotContain("*", militia);
		// The loop runs from the current count up to MaxSquadCapacity inclusive, one pass more
		// than there are free slots. For example, with a capacity of 8 and 5 units, i takes 5 to
		// 8: three hires succeed and the fourth is refused.
		for (int i = garrison.Units.Count; i <= Constants.MaxSquadCapacity; i++)
		{
			// the last hire, into a full squad, finds the button disabled
			Run("tap UIPageStationUnits.hireUnits0");
			Run("tap UIPaperUnitInfo.info.actionButton");
		}
		Assert.Equal(Constants.MaxSquadCapacity, garrison.Units.Count);
		Assert.True(MapCore.Map.HumanPlayer.Resources.Money < money);

		Run("tap UIPageStationUnits.units0");
		Assert.Contains("resLigtning: 0%", Run("labels UIPaperUnitInfo")); // the militia's lightning resistance, not its physical 5%
		// On an existing unit the action button dismisses it. The second dialog button confirms,
		// which drops the count by one.
		Run("tap UIPaperUnitInfo.info.actionButton");
		Run("tap DialogWindowNGUI.buttons1");
		Assert.Equal(Constants.MaxSquadCapacity - 1, garrison.Units.Count);
	}

	[Fact]
	public void AWindowHidesTheOneBelowUntilClosedAndABusyWindowIsOpenedAgainForItsNewListener()
	{
		NewGame();
		var manager = MapCore.InterfaceManager;
		// ShowInterface with its default argument deactivates the window below it, here the
		// notebook.
		var notebook = manager.ShowInterface<NotebookWindowNGUI>();
		notebook.Initialize();
		var first = manager.ShowInterface<DialogWindowNGUI>();
		first.Initialize("a", "first", "ok");
		Assert.False(notebook.gameObject.activeSelf);

		// With false, a second DialogWindowNGUI is opened while the first is still showing. It
		// must be a separate instance, and the first must stay active.
		var second = manager.ShowInterface<DialogWindowNGUI>(false);
		second.Initialize("b", "second", "yes");
		Assert.Contains(second.GetComponentsInChildren<UILabel>(), x => x.text == "yes");
		var answers = new List<string>();
		first.OnButtonClick += x => answers.Add("first");
		second.OnButtonClick += x => answers.Add("second");
		Assert.NotSame(first, second);
		Assert.True(first.gameObject.activeSelf);

		// Each window's listener fires when its button is pressed. Closing both in reverse order
		// must bring back the same notebook instance, active again.
		second.OnButtonPressed(0);
		first.OnButtonPressed(0);
		Assert.Equal(new[] { "second", "first" }, answers);
		Assert.True(notebook.gameObject.activeSelf);
		Assert.Same(notebook, manager.GetInterface<NotebookWindowNGUI>());
	}

	[Fact]
	public void StationPageRefusesWhatTheStationCannotPayOrHoldAndSaysWhy()
	{
		NewGame();
		// Only 10 money is left, too little for the 40-cost building and for a hire.
		MapCore.Map.HumanPlayer.Resources = new ResourcesContainer { Money = 10, Food = 100 };
		Run("tap kurskaya");
		Run("StationFrameGui OnActionButtonClick");
		int buildings = Kurskaya.Buildings.Count;

		Run("tap UIPaperStationBuildings.constructions0");
		Run("tap UIPaperStationBuildings.buildingInfo.buildButton");
		Assert.Equal(buildings, Kurskaya.Buildings.Count);
		Assert.Contains("Not enough bullets", Run("labels DialogWindowNGUI"));
		Run("DialogWindowNGUI OnButtonPressed 0");

		// The first built building is the forpost. Stopping it must be refused: it stays active
		// and the dialog says why.
		Run("tap UIPaperStationBuildings.buildings0");
		Run("tap UIPaperStationBuildings.buildingInfo.stopButton");
		Assert.True(Kurskaya.Buildings[0].IsActive);
		Assert.Contains("The forpost cannot be stopped", Run("labels DialogWindowNGUI"));
		CloseWindows();

		Run("tap kurskaya");
		Run("StationFrameGui OnSquadButtonClick");
		int units = Kurskaya.GetGarrison().Units.Count;
		// The hire must leave the garrison size unchanged and show the NotEnoughBullets label on
		// the base interface.
		Run("tap UIPageStationUnits.hireUnits0");
		Run("tap UIPaperUnitInfo.info.actionButton");
		Assert.Equal(units, Kurskaya.GetGarrison().Units.Count);
		Assert.Contains("NotEnoughBullets.text: Not enough bullets to hire", Run("labels BaseInterface"));
	}
}
