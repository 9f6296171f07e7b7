using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreensTests : GameTest
{
	private void NewGame(string command = "MenuLoader NewGame")
	{
		Boot();
		Run(command);
		Run("frames 1");
		CloseWindows();
	}

	private static Station Kurskaya
	{
		get { return StationAt("kurskaya"); }
	}

	[Fact]
	public void J4_TutorialHintsAdvanceWithThePlayersStepsAndStopAtTheEndingTurn()
	{
		GlobalTutorial.tutorialcount = 5;
		NewGame("MenuLoader NewTutorial");
		Assert.Contains("tutorial-step-0", Run("labels GlobalTutorial"));

		Run("MapGUI EndTurn");
		Assert.Equal(1, GlobalTutorial.tutorialcount);
		Assert.Contains("tutorial-step-1", Run("labels GlobalTutorial"));

		for (int i = 0; i < 10 && MapCore.Map.TurnNumber <= Constants.TutorialEndingTurn; i++)
		{
			CloseWindows();
			Run("MapGUI EndTurn");
		}
		CloseWindows();
		Assert.True(GlobalTutorial.Finished);
		Assert.DoesNotContain("tutorial-step", Run("labels GlobalTutorial"));
	}

	[Fact]
	public void ScreensShowTheMapsStateAndTheirButtonsReachTheGame()
	{
		NewGame();
		Run("tap kurskaya");
		Assert.Contains("StationFrameGui.name: Kurskaya", Run("labels StationFrameGui"));

		// station window: a building is constructed and its cost paid
		Run("StationFrameGui OnActionButtonClick");
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		int buildings = Kurskaya.Buildings.Count;
		Run("UIPaperStationBuildings ShowConstruction 0");
		Assert.Contains("buildingInfo.price: 40", Run("labels UIPageBuildingInfo"));
		Run("tap UIPaperStationBuildings.buildingInfo.buildButton");
		Assert.Equal(buildings + 1, Kurskaya.Buildings.Count);
		Assert.Equal(money - 40, MapCore.Map.HumanPlayer.Resources.Money);
		CloseWindows();

		// diplomacy: a relation is bought from the faction page
		Run("MapGUI ShowFaction Red");
		int relation = MapCore.Map.GetPlayer(Faction.Red).GetRelationValue(Faction.Hanse);
		Assert.Contains("diplomacy.relation: Neutral", Run("labels TabDiplomacy"));
		Run("TabDiplomacy OnImproveClick");
		Assert.Equal(relation + Constants.RelationStepValue, MapCore.Map.GetPlayer(Faction.Red).GetRelationValue(Faction.Hanse));
		CloseWindows();

		// next day report
		Run("MapGUI EndTurn");
		string report = Run("labels NextDayWindowNGUI");
		Assert.Contains("NextDayWindowNGUI.turn: Day " + MapCore.Map.TurnNumber, report);
		Assert.Contains("stationRows0: Kurskaya", report);
		CloseWindows();

		// battle on the map: the human attacker chooses, the result is shown
		var park = MapCore.Map.MapPoints.First(x => x.SysName == "park_kultury");
		var squad = MapCore.Map.SquadManager.GenerateNewSquad(MapCore.Map.HumanPlayer, park, SquadType.Assault, null, null);
		squad.AddNewUnit(Kurskaya.GetGarrison().Units[0]);
		MapCore.Map.StartCoroutine(MapCore.Map.BattleManager.HandleBattlePhase(squad, park));
		Run("frames 1");
		Assert.Contains("BattleResolveWindowNGUI", Run("labels BattleResolveWindowNGUI"));
		Run("BattleResolveWindowNGUI AutoResolve");
		Assert.Contains("BattleResultWindowNGUI.result", Run("labels BattleResultWindowNGUI"));
	}

	[Fact]
	public void J11_CardsAreGivenStoredJoinASquadAreHealedForBulletsAndReviveAfterTheirDeathTime()
	{
		NewGame();
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		Run("MapGUI OpenCardAfterAll wolf botanist 1000");
		Assert.Equal(money + 1000, MapCore.Map.HumanPlayer.Resources.Money);
		Assert.Contains("science_man_SILVER", PlayerPrefsArray.GetStringArray("cardssysnames"));
		CloseWindows();

		var card = CardsManager.unit.First(x => x.cardsys == "cave_wolf_SILVER");
		MapCore.Map.MapGui.OpenCardsToSquads(card.cardid, card);
		Run("CardsToSquads GiveToSquad 0");
		var garrison = MapCore.Map.HumanPlayer.Squads.Single(x => x.HavePremiumCard(card));
		Assert.Equal(1, PlayerPrefsArray.GetIntArray("cardscondition")[Array.IndexOf(CardsManager.unit, card)]);

		// the card's squad loses a manual battle: the card is stored dead
		var gang = MapCore.Map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads["bandit_gang"], Faction.Bandit, null, garrison.CurrentPoint);
		MapCore.Map.StartCoroutine(MapCore.Map.BattleManager.HandleBattlePhase(gang, garrison.CurrentPoint));
		Run("frames 1");
		Run("BattleResolveWindowNGUI ManualBattle");
		Run("tap MenuButton");
		Run("BattleMenuNGUI OnSurrenderClick");
		Assert.DoesNotContain("health: -", Run("labels BattleResultWindowNGUI"));
		CloseWindows();
		card = CardsManager.idtoCard(card.cardid);
		Assert.Equal(2, card.cardcondition);

		money = MapCore.Map.HumanPlayer.Resources.Money;
		MapCore.Map.MapGui.OpenHealUnit(card);
		Run("HealUnitWindow Heal");
		Assert.Equal(0, card.cardcondition);
		Assert.Equal(money - CardsManager.CardHealBulletCount, MapCore.Map.HumanPlayer.Resources.Money);

		CardsManager.DeadUnit(card.cardid, 1);
		card.deathtime = DateTime.Now.AddMinutes(-CardsManager.CardHealTime - 1).ToString();
		CardsManager.RefreshDeathTime();
		Assert.Equal(0, card.cardcondition);
	}

	[Fact]
	public void J17_JournalTabsShowTheCurrentStateAndHireAndDismissFromTheStationUnitsPage()
	{
		NewGame();
		Assert.Contains("stations0.name: Kurskaya", Run("MapGUI OpenNotebook") + Run("labels UIPaperEmpireOverview"));
		Run("NotebookWindowNGUI SelectTab Factions");
		Assert.Contains("items0.faction", Run("labels UIPaperFactionList"));
		CloseWindows();
		Run("MapGUI OnQuestPush");
		Assert.Contains("UIPaperQuestsList.items0.questName", Run("labels UIPaperQuestsList"));
		CloseWindows();

		Run("tap kurskaya");
		Run("StationFrameGui OnSquadButtonClick");
		var garrison = Kurskaya.GetGarrison();
		int units = garrison.Units.Count;
		float money = MapCore.Map.HumanPlayer.Resources.Money;
		Run("tap UIPageStationUnits.hireUnits0");
		Run("TabUnitInfo ActionButtonClick");
		Assert.Equal(units + 1, garrison.Units.Count);
		Assert.True(MapCore.Map.HumanPlayer.Resources.Money < money);

		Run("tap UIPageStationUnits.units0");
		Run("TabUnitInfo ActionButtonClick");
		Run("tap DialogWindowNGUI.buttons1");
		Assert.Equal(units, garrison.Units.Count);
	}

	[Fact]
	public void AWindowHidesTheOneBelowUntilClosedAndABusyWindowIsOpenedAgainForItsNewListener()
	{
		NewGame();
		var manager = MapCore.InterfaceManager;
		var notebook = manager.ShowInterface<NotebookWindowNGUI>();
		notebook.Initialize();
		var first = manager.ShowInterface<DialogWindowNGUI>();
		first.Initialize("a", "first", "ok");
		Assert.False(notebook.gameObject.activeSelf);

		var second = manager.ShowInterface<DialogWindowNGUI>(false);
		second.Initialize("b", "second", "yes");
		Assert.Contains(second.GetComponentsInChildren<UILabel>(), x => x.text == "yes");
		var answers = new List<string>();
		first.OnButtonClick += x => answers.Add("first");
		second.OnButtonClick += x => answers.Add("second");
		Assert.NotSame(first, second);
		Assert.True(first.gameObject.activeSelf);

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
		MapCore.Map.HumanPlayer.Resources = new ResourcesContainer { Money = 10, Food = 100 };
		Run("tap kurskaya");
		Run("StationFrameGui OnActionButtonClick");
		int buildings = Kurskaya.Buildings.Count;

		Run("UIPaperStationBuildings ShowConstruction 0");
		Run("UIPaperStationBuildings OnBuildClick");
		Assert.Equal(buildings, Kurskaya.Buildings.Count);
		Assert.Contains("Not enough bullets", Run("labels DialogWindowNGUI"));
		Run("DialogWindowNGUI OnButtonPressed 0");

		Run("UIPaperStationBuildings ShowBuilding 0");
		Run("UIPaperStationBuildings OnSwitchClick");
		Assert.True(Kurskaya.Buildings[0].IsActive);
		Assert.Contains("The forpost cannot be stopped", Run("labels DialogWindowNGUI"));
	}
}
