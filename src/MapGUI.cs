/*
 * Runs the map-screen HUD: resource readouts, the end-turn button, the squad menu, the station
 * frame, map-point highlights and the full-screen windows opened from buttons. SetToPlayer must be
 * called first, because it stores the human player in a static field that the static accessors and
 * most handlers read, and it sets the flag that lets RefreshSquads run. Each window opener hides
 * the squad menu and disables the controls through CollapseIntefacesForWarlus, and
 * OnBigWindowClose undoes this. Much behaviour branches on MenuLoader.CampaignIndex, and when it
 * is 1 the GlobalTutorial step counter decides which clicks are acted on. Other code can set the
 * static needtorefreshsquads flag to ask for a delayed squad refresh, which Update picks up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class MapGUI : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Static so that AdSupport, ShowBullets and ShowFood can reach the player without an instance;
	/// it stays null until SetToPlayer runs, so those static calls need SetToPlayer to have run
	/// first.
	/// </summary>
	static Player _humanPlayer = null;
	
	public StationFrameGui StationFrameGui;
	public ResourseInfoFrame ResourseInfoGui;
	public IndicatorGUI IndicatorGui;
	public UISquadMenu SquadMenu;
	public UIButton EndTurnButton;
	public UILabel EndTurnLabel;
	public UISprite TurnButtonSprite;
	public UIButton MenuButton;

	public UIButton HelpButton;
	public UIButton EyeButton;
	public UIButton EyeButtonExit;
	public UIButton DailyReportButton;
	public UIButton QuestButton;
	public UIButton NotebookButton;
	public TurnFrameGUI TurnFrameGui;
	public GameObject _questBubble;
	public UIWidget _newsBubble;
	/// <summary>
	/// Makes the turn-one auto-selection of the Light squad in ShowInterface happen only once for
	/// this instance, however often the interface is shown again.
	/// </summary>
	private bool firstenter = false;

	/// <summary>
	/// Set only in SetToPlayer once a player is stored; RefreshSquads does nothing while it is
	/// false.
	/// </summary>
	bool _initialized;
	
	[SerializeField]
	MapCameraControlls _mapCameraControlls;
	#region properties
	

	#endregion
	#endregion
	#region public methods

	public MapCameraControlls MapCameraControlls
	{
		get { return _mapCameraControlls; }
	}

	/// <summary>
	/// Adds the ad reward to the human player's Money, raises the Plus50Bullets start flag and
	/// resets the pending ad bonus through AdController.
	/// </summary>
	public static void AdSupport(float admoney)
	{
		_humanPlayer.Resources.Money += admoney;
		Plus50Bullets.start = true;
		AdController.SetAdBonusToZero();
	}

	/// <summary>
	/// One-shot benefit payout: it runs only while GlobalBenefits.havebulletbenefit is set and
	/// clears that flag, so a second call adds nothing. PlayerPrefs.GetInt returns 0 for a missing
	/// key, so the first payout stores a local count of 1, and a missing amount adds 0 to Money.
	/// </summary>
	private void CheckBenefit()
	{
		if (GlobalBenefits.havebulletbenefit)
		{
			int localCount = PlayerPrefs.GetInt("Benefits_bullets_local");
			PlayerPrefs.SetInt("Benefits_bullets_local", localCount + 1);
			int bullets = PlayerPrefs.GetInt("Benefits_bullets");
			_humanPlayer.Resources.Money += bullets;
			GlobalBenefits.havebulletbenefit = false;

			// Analytics are logged only when a GoogleAnalyticsV4 instance exists, so the payout
			// still happens without one.
			if (GoogleAnalyticsV4.instance)
			{
				GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Get benefit bullets", "benefit bullets count: " + bullets, 0);
			}
		}
	}
    
    /// <summary>
    /// Returns the Money resource, which this class treats as the bullet count.
    /// </summary>
    public static float ShowBullets()
    {
        return _humanPlayer.Resources.Money;
    }
    
    public static float ShowFood()
    {
        return _humanPlayer.Resources.Food;
    }
	/// <summary>
	/// Subscribes to resource changes and initialises the resource panel before anything else reads
	/// the player. The bullet benefit is checked only in campaign 0, and the eye button is hidden
	/// in campaign 1.
	/// </summary>
	public void SetToPlayer(Player player)
	{
		_humanPlayer = player;
		
		_humanPlayer.OnResourceChange += OnResourceChange;
		ResourseInfoGui.Initialize(_humanPlayer);

		if ( _humanPlayer != null )
		{
			if (MenuLoader.CampaignIndex == 0)
			{
				CheckBenefit();
			}

			_initialized = true;
		}

		if (MenuLoader.CampaignIndex == 1)
		{
			EyeButton.gameObject.SetActive(false);
		}

		//Firing active quests for initial day message
		MapCore.QuestManager.FireActiveQuestsChanged();
		// Active quests are fired before the window routine starts, so the initial day message has
		// quest data to show.
		StartCoroutine( MapCore.InterfaceManager.ShowWindowRoutine());

		// Turn 1 shows "Day 0"; any other turn shows the localized counter text followed by the
		// turn value, for example turn 5 gives the counter text then " 5".
		if (MapCore.QuestManager.DataContext.GetValue("turn") == 1)
		{
			EndTurnLabel.text = "Day " + 0;
		}
		else
		{
			EndTurnLabel.text = GlobalSettings.Localization.LocalizeString("ui-turns-counter") + " " +
			     MapCore.QuestManager.DataContext.GetValue("turn");
		}
	}

	/// <summary>
	/// Called at each player's turn start: the controls become interactable only for a human
	/// player, and the camera centres only for a human.
	/// </summary>
	public void OnPlayerTurnStart(Player player)
	{
		TurnFrameGui.Refresh(player);
		SetControllButtonsStatus(player.IsHuman);	// make interactable
		CentreateOnFirstSquad(player);
	}

	/// <summary>
	/// Cancels any camera focus, then centres on the first Assault squad; with no Assault squad the
	/// camera only loses its focus.
	/// </summary>
	void CentreateOnFirstSquad(Player player)
	{
		if (!player.IsHuman)
			return;

		_mapCameraControlls.CancelFocus();
		Squad squad = player.Squads.FirstOrDefault(x => x.SquadType == SquadType.Assault);
		if (squad != null)
		{
			StartCoroutine(_mapCameraControlls.CentrateOn(squad.SquadView.transform, false));
		}
	}

	/// <summary>
	/// Changes only whether the buttons react, not whether they are shown; the eye exit button and
	/// the quest bubble are left alone.
	/// </summary>
	public void SetControllButtonsStatus(bool isEnabled)
	{
		EndTurnButton.isEnabled = isEnabled;
		NotebookButton.isEnabled = isEnabled;
		QuestButton.isEnabled = isEnabled;
		DailyReportButton.isEnabled = isEnabled;
		MenuButton.isEnabled = isEnabled;
		HelpButton.isEnabled = isEnabled;
		EyeButton.isEnabled = isEnabled;
		ResourseInfoGui.SetButtonEnabled(isEnabled);
	}

	/// <summary>
	/// Puts the station frame and squad menu back to Normal, then waits for both to finish
	/// refreshing before refreshing the turn button and squad menu, so those refreshes see the
	/// final layout.
	/// </summary>
	public IEnumerator ShowInterface()
	{
		StationFrameGui.SetMode(global::StationFrameGui.ViewMode.Normal);
		SquadMenu.SetMode( UISquadMenu.ViewMode.Normal);
		ResourseInfoGui.SetActive(true);
		ResourseInfoGui.SetButtonEnabled(true);
		yield return StartCoroutine(WaitForInterfaceRefresh());

		RefreshTurnButton();
		SquadMenu.Refresh();
		if (MapCore.Map.CurrentPlayer.IsHuman)
		{
			_humanPlayer.CheckMarket();
			SetQuestBubbleStatus(MapCore.QuestManager.SideQuests.Count > 0);
		}
	    // Outside the tutorial, turn 1 auto-selects the Light squad once, guarded by firstenter.
	    // In the tutorial the Light squad is selected at step 10 whenever nothing is selected,
	    // each time the interface is shown.
	    if (MenuLoader.CampaignIndex != 1)
	    {
	        if (MapCore.QuestManager.DataContext.GetValue("turn") ==
	            1 && !firstenter)
	        {
	            OnSquadClick(SquadName.Light);
	            firstenter = true;
	        }
	    }
	    if (MenuLoader.CampaignIndex == 1)
	    {
	        if (GlobalTutorial.tutorialcount == 10 && MapCore.Map.SelectedSquad == null)
	        {
	            OnSquadClick(SquadName.Light);
	        }
	    }
	}

	/// <summary>
	/// Polls once per frame until neither the station frame nor the squad menu reports a refresh in
	/// progress; if either flag never clears, the caller waits indefinitely.
	/// </summary>
	public IEnumerator WaitForInterfaceRefresh()
	{
		while (StationFrameGui.InRefresh || SquadMenu.RefeshInProgress)
		{
			yield return null; 
		}
	}

	/// <summary>
	/// Disables the controls first, so nothing can be pressed while the panels animate away, and
	/// hides the quest bubble only after the refresh has finished.
	/// </summary>
	public IEnumerator HideInterface()
	{
		SetControllButtonsStatus(false);
		StationFrameGui.SetMode(global::StationFrameGui.ViewMode.Hide);
		SquadMenu.SetMode(UISquadMenu.ViewMode.Hide);
		ResourseInfoGui.SetActive(false);
		ResourseInfoGui.SetButtonEnabled(false);
		yield return StartCoroutine(WaitForInterfaceRefresh());
		SetQuestBubbleStatus(false);
	}

	/// <summary>
	/// Refreshes the global indicators and squad menu, then resets the diplomatic and squad markers
	/// of just the listed stations.
	/// </summary>
	public void RefreshIndicators(List<Station> refreshStationList)
	{
		IndicatorGui.Refresh();
		SquadMenu.Refresh();

		foreach (Station station in refreshStationList)
		{
			station.View.ResetStationDiplomaticIndicators();
			station.View.ResetSquadIndicators(null);
		}
	}

    #region Button actions
	/// <summary>
	/// The same button cancels a selection: with a squad selected it only deselects and refreshes.
	/// With nothing selected it ends the player phase, first asking for confirmation if side quests
	/// remain.
	/// </summary>
	public void EndTurn()
	{
		// In the tutorial campaign, pressing this button always clears the tutorial objects and
		// lifts the step-9 lock, even when the press only cancels a selection.
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, true);
			GlobalTutorial.step9softlock = false;
		}

		AdController.Cache();

		if ( MapCore.Map.SelectedSquad != null )
		{
			MapCore.Map.DeselectSquad();
			StationFrameGui.Refresh();
			SquadSelect();
		}
		else
		{
			// Stops the pulsing "ButtonTurnAnim2" animation that SquadPositionChanged starts when
			// no squad can move.
			EndTurnButton.gameObject.GetComponent<Animator>().Play("none");

			if (MapCore.QuestManager.SideQuests.Count > 0)
			{
				DialogWindowNGUI dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>();
				// The buttons are ordered No, Yes, and the handler below compares the clicked
				// label against the localized Yes text.
				dialog.Initialize(String.Empty, GlobalSettings.Localization.LocalizeString("ui_journal_sidequest_alarm"),
					new string[] { GlobalSettings.Localization.LocalizeString("ui-no"), GlobalSettings.Localization.LocalizeString("ui-yes") });
				dialog.OnButtonClick += OnButtonEndDecision;
			}
			else
			{
				EndTurnLabel.text = GlobalSettings.Localization.LocalizeString("ui-turns-counter") + " " + MapCore.QuestManager.DataContext.GetValue("turn");
			    MapCore.Map.EndPlayerPhase();
			}
			
			// The news bubble is hidden whether the turn ended at once or is waiting on the
			// dialog.
			_newsBubble.alpha = 0f;
		}
	}

	/// <summary>
	/// Ends the phase only when the clicked label matches the localized Yes text, ignoring case;
	/// "no" or any other label leaves the turn running.
	/// </summary>
	public void OnButtonEndDecision( string decision )
	{
		if ( string.Equals(decision, GlobalSettings.Localization.LocalizeString("ui-yes"), StringComparison.InvariantCultureIgnoreCase ) )
		{
			EndTurnLabel.text = GlobalSettings.Localization.LocalizeString("ui-turns-counter") + " " + MapCore.QuestManager.DataContext.GetValue("turn");
			MapCore.Map.EndPlayerPhase();
		}
	}

	public void OpenMenu()
	{
		MapCore.InterfaceManager.ShowInterface<MapMenuNGUI>();
	}
	/// <summary>
	/// Puts the map HUD into its collapsed state for a full-screen window: squad menu hidden,
	/// station frame without buttons, controls disabled. UnCollapseInterfacesForWarlus restores all
	/// three, and OnBigWindowClose calls it.
	/// </summary>
	public void CollapseIntefacesForWarlus()
	{
		SquadMenu.SetMode(UISquadMenu.ViewMode.Hide);
		StationFrameGui.SetMode(global::StationFrameGui.ViewMode.NoButtons);
		SetControllButtonsStatus(false);
	}

	public void UnCollapseInterfacesForWarlus()
	{
		SquadMenu.SetMode(UISquadMenu.ViewMode.Normal);
		StationFrameGui.SetMode(global::StationFrameGui.ViewMode.Normal);
		SetControllButtonsStatus(true);
	}

    public void OpenCardAfterAll( string card1, string card2, float card3 )
    {
        CollapseIntefacesForWarlus();
        CardsAfterAll window = MapCore.InterfaceManager.ShowInterface<CardsAfterAll>();
        window.Initialize(card1, card2, card3 );
    }

    public void OpenHealUnit(UnitCardsCollection unit)
    {
        CollapseIntefacesForWarlus();
		HealUnitWindow window = MapCore.InterfaceManager.ShowInterface<HealUnitWindow>();
        window.Initialize(unit);
    }

    public void OpenCardShop()
	{
        CollapseIntefacesForWarlus();
		CardsMarket window = MapCore.InterfaceManager.ShowInterface<CardsMarket>();
        window.Initialize();
	}
    public void OpenCardsToSquads(float cardID, UnitCardsCollection unit)
    {
        CollapseIntefacesForWarlus();
        CardsToSquads window = MapCore.InterfaceManager.ShowInterface<CardsToSquads>();
        window.Initialize(unit);
    }
	public void OpenBunker()
	{
		CollapseIntefacesForWarlus();
		BarrackWindowNGUI window = MapCore.InterfaceManager.ShowInterface<BarrackWindowNGUI>();
		window.Initialize();
	}

	/// <summary>
	/// Squad cleanup runs before the HUD collapses and the station window opens at the given point,
	/// optionally on the named tab.
	/// </summary>
	public void OpenJournal(MapPoint position, string firstTab = null)
	{
		MapCore.Map.SquadManager.SquadCleanUp();
		CollapseIntefacesForWarlus();
		StationWindowNGUI window = MapCore.InterfaceManager.ShowInterface<StationWindowNGUI>();
		window.Initialize(position, firstTab);
	}

	/// <summary>
	/// Hides the quest bubble, because opening the overview counts as seeing the quests, then shows
	/// it in preview mode with no quest chosen.
	/// </summary>
	public void OnQuestPush()
	{
            SetQuestBubbleStatus(false);
            QuestOverviewWindowNGUI window = MapCore.InterfaceManager.ShowInterface<QuestOverviewWindowNGUI>();
            window.Initialize(null, QuestInfoPanelNGUI.ViewType.Preview);
	}

	/// <summary>
	/// Does not collapse the HUD, and reads the upkeep log from MapCore.Map.HumanPlayer rather than
	/// from the stored player.
	/// </summary>
	public void OpenDailyReport()
	{
		NextDayWindowNGUI window = MapCore.InterfaceManager.ShowInterface<NextDayWindowNGUI>();
		window.Initialize( MapCore.Map.HumanPlayer.UpkeepLog );
	}

	/// <summary>
	/// Tints every human squad with the given name gray when it cannot move and white when it can;
	/// squads without a view are skipped.
	/// </summary>
	public void RefreshMapSquadsIndicators(SquadName squadName, bool canmove)
	{
		if (_humanPlayer != null)
		{
			foreach (Squad squad in _humanPlayer.Squads)
			{
				if (squad.SquadName == squadName)
				{
					if (!canmove)
					{
						if (squad.SquadView != null)
						{
							squad.SquadView.SquadIconT.color = Color.gray;
						}
					}
					else
					{
                        if (squad.SquadView!=null)
                        {
                            
                            squad.SquadView.SquadIconT.color = Color.white;
                        }
					}
				}
			}
		}
	}

	/// <summary>
	/// True while the eye view is shown; CheckAndSelectSquads ignores clicks while it is set.
	/// </summary>
	public bool eyetrigger = false;

	public GameObject EyeBlocker;

	/// <summary>
	/// Holds the selection taken away on entering the eye view, so that it can be restored on exit.
	/// </summary>
	Squad selectedsquad;

	/// <summary>
	/// Toggles the eye view. Entering hides the HUD buttons and panels and the player's squad
	/// views, shows the exit button and blocker, and stores and clears the selection. Leaving
	/// reverses each step, and each station's EyeTrigger is called once in each direction.
	/// </summary>
	public void EyeVisionTrigger()
	{
		List<Station> stations = MapCore.Map.Stations;

		if (!eyetrigger)
		{
			eyetrigger = true;
			EyeButtonExit.gameObject.SetActive(true);
			EyeBlocker.gameObject.SetActive(true);
			SetQuestBubbleStatus(false);
			ResourseInfoGui.gameObject.SetActive(false);
			HelpButton.gameObject.SetActive(false);
			QuestButton.gameObject.SetActive(false);
			NotebookButton.gameObject.SetActive(false);
			EndTurnButton.gameObject.SetActive(false);
			MenuButton.gameObject.SetActive(false);
			SquadMenu.gameObject.SetActive(false);
			EyeButton.gameObject.SetActive(false);
			if (MapCore.Map.SelectedSquad != null)
			{
				selectedsquad = MapCore.Map.SelectedSquad;
				MapCore.Map.DeselectSquad();
			}

			foreach (Station station in stations)
			{
				station.View.EyeTrigger();
			}
			foreach (Squad squad in _humanPlayer.Squads)
			{
				if (squad.SquadView != null)
				{
					squad.SquadView.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			eyetrigger = false;
			EyeButtonExit.gameObject.SetActive(false);
			EyeBlocker.gameObject.SetActive(false);
			ResourseInfoGui.gameObject.SetActive(true);
			HelpButton.gameObject.SetActive(true);
			QuestButton.gameObject.SetActive(true);
			NotebookButton.gameObject.SetActive(true);
			EndTurnButton.gameObject.SetActive(true);
			MenuButton.gameObject.SetActive(true);
			SquadMenu.gameObject.SetActive(true);
			EyeButton.gameObject.SetActive(true);
			if (selectedsquad != null)
			{
				MapCore.Map.SelectSquad(selectedsquad);
				selectedsquad = null;
			}

			foreach (Station station in stations)
			{
				station.View.EyeTrigger();
			}
			foreach (Squad squad in _humanPlayer.Squads)
			{
				if (squad.SquadView != null)
				{
					squad.SquadView.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Opens the help window over a collapsed HUD and hides the news bubble.
	/// </summary>
	public void OpenHelp()
	{
        CollapseIntefacesForWarlus();
		GlobalHelpNGUI window = MapCore.InterfaceManager.ShowInterface<GlobalHelpNGUI>();
		window.Initialize();
		_newsBubble.alpha = 0f;
	}

	public GameObject DontForgetToSave;

	/// <summary>
	/// Hides the save reminder and shows the station frame again.
	/// </summary>
	public void CloseDontForgetToSave()
	{
		DontForgetToSave.SetActive(false);
		StationFrameGui.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears tutorial objects and lifts the step-9 lock in the tutorial campaign, the same as
	/// EndTurn, before opening the notebook.
	/// </summary>
	public void OpenNotebook()
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, true);
			GlobalTutorial.step9softlock = false;
		}

		CollapseIntefacesForWarlus();
	    NotebookWindowNGUI window = MapCore.InterfaceManager.ShowInterface<NotebookWindowNGUI>();
		window.Initialize();
		_newsBubble.alpha = 0f;
	}
	/// <summary>
	/// Opens the notebook on the player that owns the given faction.
	/// </summary>
	public void ShowFaction(Faction faction)
	{
		CollapseIntefacesForWarlus();
		NotebookWindowNGUI window = MapCore.InterfaceManager.ShowInterface<NotebookWindowNGUI>();
		Player player = MapCore.Map.GetPlayer(faction);
		_newsBubble.alpha = 0f;
		window.Initialize(player);
	}
	public void OnBigWindowClose()
	{
		// squad menu may adjust itself during animation :(
		SquadMenu.Refresh();
        UnCollapseInterfacesForWarlus();

	}

	#endregion

	#region Event handlers

	/// <summary>
	/// Subscribed in SetToPlayer; the body is empty, so resource changes trigger nothing here.
	/// </summary>
	void OnResourceChange(ResourcesContainer resourcesContainer)
	{
	}

	/// <summary>
	/// Outside the tutorial every click updates the indicators and station frame. In the tutorial
	/// only the step and point-index pairs 2/83, 45/167 and 62/166 are acted on; steps 2 and 62
	/// also lift the step-9 lock, and every other click is ignored.
	/// </summary>
	public void MapPointSelect(MapPoint mapPoint)
	{
	    if (MenuLoader.CampaignIndex != 1)
	    {
		IndicatorGui.OnMapPointClick(mapPoint);
        StationFrameGui.Refresh();
	    }
        if (MenuLoader.CampaignIndex == 1)
        {
            if (GlobalTutorial.tutorialcount == 2 && mapPoint.Index == 83)
            {
			GlobalTutorial.step9softlock = false;
			IndicatorGui.OnMapPointClick(mapPoint);
			StationFrameGui.Refresh();
		}

		if (GlobalTutorial.tutorialcount == 45 && mapPoint.Index == 167)
		{
			IndicatorGui.OnMapPointClick(mapPoint);
			StationFrameGui.Refresh();
		}

		if (GlobalTutorial.tutorialcount == 62 && mapPoint.Index == 166)
		{
			GlobalTutorial.step9softlock = false;
			IndicatorGui.OnMapPointClick(mapPoint);
			StationFrameGui.Refresh();
        }
	}
	}

	/// <summary>
	/// Refreshes the panels after a selection change. On a human turn a selected squad gets its
	/// reachable points highlighted; with no selection the highlights are hidden and the camera
	/// returns.
	/// </summary>
	public void SquadSelect()
	{
		StationFrameGui.Refresh();
		SquadMenu.Refresh();
		RefreshTurnButton();
		IndicatorGui.Refresh();

		if ( MapCore.Map.CurrentPlayer.IsHuman )
		{
			if ( MapCore.Map.SelectedSquad != null )
			{
				StartCoroutine(IndicatorGui.HighlightMapPoints(true));	// send true by default
			}
			else
			{
				IndicatorGui.HideMapPointHightLight();
				// return camera
				StartCoroutine( _mapCameraControlls.UnCentrate() );
			}
		}
	}


	/// <summary>
	/// Reacts to squad moves. Anchor squads are followed by the camera while leaving, and the focus
	/// is released on arrival. For the selected human squad, leaving clears its markers and
	/// highlights.
	/// </summary>
	public void SquadPositionChanged(Squad squad, bool isLeaving)
	{

		Squad selectedSquad = MapCore.Map.SelectedSquad;
		var mapsquads = MapCore.Map.Squads;
		// camera control
		if (squad != null && squad.SquadType == SquadType.Anchor)
		{
			if(isLeaving)
			    MapCameraControlls.FocusOnTarget(squad.SquadView.transform);
			else
			    MapCameraControlls.CancelFocus();
		}

		// map point HL (disabled by death, no squadView!)
		if (selectedSquad != null && selectedSquad == squad && selectedSquad.Player.IsHuman)
		{
			if (isLeaving)
			{
				squad.SquadView.ClearMarkers();
				IndicatorGui.HideMapPointHightLight();
			}
			else
			{
				StationFrameGui.Refresh();
                // After arrival, a squad that can still move gets fresh highlights. Otherwise
                // every map squad that is not an Anchor is checked, for example two squads with
                // one still able to move gives cansomemove 1 and no end-turn prompt, and the squad
                // is deselected either way.
                if ( squad.CanMove )
                {
				    StartCoroutine( IndicatorGui.HighlightMapPoints( true ) );
                }
                else
                {
                    var cansomemove = 0;

                    for (int i = 0; i < mapsquads.Count; i++)
                    {
                        if (mapsquads[i].CanMove && mapsquads[i].SquadName != SquadName.Anchor)
                        {
                            Debug.Log(mapsquads[i].SquadName);
                            cansomemove = 1;

                        }
                    }

                    // With no movable squad left, the label switches to the end-turn text and the
                    // button pulses.
                    if (cansomemove == 0)
                    {
                        EndTurnLabel.text = GlobalSettings.Localization.LocalizeString("ui-turns-end"); ;
                        EndTurnButton.gameObject.GetComponent<Animator>().Play("ButtonTurnAnim2");
                    }
                    MapCore.Map.DeselectSquad();
                }
			}
		}
		// return camera
		else if ( selectedSquad != null && selectedSquad == squad && !isLeaving )
		{
			 MapCameraControlls.CancelFocus();
		}

	}

	/// <summary>
	/// With a squad selected the button shows a cross turned 45 degrees, meaning cancel; otherwise
	/// the skip icon at 0 degrees, meaning end turn.
	/// </summary>
	public void RefreshTurnButton()
	{
		SquadMenu.Refresh();

		if (MapCore.Map.SelectedSquad != null)
		{
			TurnButtonSprite.gameObject.transform.eulerAngles = new Vector3(0f, 0f, 45f);
			TurnButtonSprite.spriteName = "ui-icon-cross";
		}
		else
		{
			TurnButtonSprite.gameObject.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            TurnButtonSprite.spriteName = "ui-icon-skip";
		}
		
		RefreshSquads();
	}

	/// <summary>
	/// Resets a station's squad markers for any case, and its diplomatic markers only if a neutral
	/// faction owns it; the station frame is refreshed only when this point is the one selected.
	/// </summary>
	public void RefreshMapPoint( MapPoint mapPoint )
	{
		Station station = mapPoint.GetStation();
		if ( station != null && station.View != null )
		{
			station.View.ResetSquadIndicators( null );	// for any (quest declined)
			if (station.Owner.Faction == Faction.Neutral)
			{
				station.View.ResetStationDiplomaticIndicators();
			}
		}

		if ( MapCore.Map.SelectedMapPoint == mapPoint )
		{
			StationFrameGui.Refresh();
		}
	}

	/// <summary>
	/// Does nothing until SetToPlayer has stored a player.
	/// </summary>
	public void RefreshSquads()
	{
		if ( !_initialized )
			return;

		SquadMenu.Refresh();
		IndicatorGui.Refresh();
	}

	/// <summary>
	/// Selects the first visible human squad standing at the clicked point's station. Searching
	/// stops at the first match, so if that squad is an Anchor nothing is selected, even when other
	/// squads are there.
	/// </summary>
	public void CheckAndSelectSquads(MapPoint point)
	{
		if (!eyetrigger)
		{
			var visibleSquads =   _humanPlayer.Squads.Where(x => x.IsVisible);
			for (int i = 0; i < visibleSquads.Count(); i++)
			{
				if (visibleSquads.ToArray()[i].CurrentStation == point.GetStation())
				{
					if (visibleSquads.ToArray()[i].SquadName != SquadName.Anchor)
					{
						OnSquadClick(visibleSquads.ToArray()[i].SquadName);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// A default squad name is only logged, and the lookup still runs. A visible matching squad is
	/// selected, voiced and centred, and the camera size is remembered before centring.
	/// </summary>
	public void OnSquadClick( SquadName squadName )
	{
		if (squadName == default(SquadName))
		{
			Debug.LogWarning("somthing wrong");
		}
		Squad squad = _humanPlayer.Squads.FirstOrDefault(x => x.IsVisible && x.SquadName == squadName );
		if ( squad != null)
		{
			MapCore.MapCamera.CancelFocus();
			MapCore.Map.SelectSquad(squad);
			Persistant.Sounds.PlayAbstractUnitSound( squad.GetBoss, UnitSounds.Selected );
			_mapCameraControlls.RememberUserOrhtoSize();
			StartCoroutine( _mapCameraControlls.CentrateOn( squad.SquadView.transform, true ) );

			// In the tutorial, selecting at step 2 clears tutorial objects and restarts the
			// tutorial sequence from 2; step 44 clears objects with different flags.
			if (MenuLoader.CampaignIndex == 1)
			{
				if (GlobalTutorial.tutorialcount == 2)
				{
					TutoralObject.DestroyObjects(false, false);
					TutoralObject.startwith = 2;
					TutoralObject.alreadystarted = false;
				}
				if (GlobalTutorial.tutorialcount == 44)
				{
					TutoralObject.DestroyObjects(true, false);
				}
			}
		  }
	}

	public void SetQuestBubbleStatus(bool isVisible)
	{
		_questBubble.gameObject.SetActive(isVisible);
	}

	/// <summary>
	/// Builds one line per condition, each ending in '\n': news available, and an unviewed upkeep
	/// log with any finished construction. The trailing newline is removed, so two conditions give
	/// two lines; with no text the bubble is made invisible.
	/// </summary>
	public void CheckNewsBubble()
	{
		List<News> news = MapCore.NewsManger.GetActualNews();

		string newsString = string.Empty;

			if ( news.Count > 0 )
				newsString += GlobalSettings.Localization.LocalizeString( "notebook-bubble-news-available" ) + '\n';

			if ( _humanPlayer.UpkeepLog.Viewed == false )
            {
                if (_humanPlayer.UpkeepLog.StationUpkeepLogs.Any(x => (x.ConstructedBuildings.Count>0)))
                    newsString += GlobalSettings.Localization.LocalizeString("notebook-bubble-construction-compleated") + '\n';

            }

		if ( !String.IsNullOrEmpty( newsString ) )
		{
			UILabel label = _newsBubble.GetComponentInChildren<UILabel>();
			newsString = newsString.Remove( newsString.Length - 1, 1 );
			label.text = newsString;

			_newsBubble.alpha = 1f;
		}
		else
		{
			_newsBubble.alpha = 0f;
		}
	}

	/// <summary>
	/// Waits 0.3 seconds before refreshing the squads.
	/// </summary>
	IEnumerator StartRefreshSquads()
	{
		yield return new WaitForSeconds(0.3f);
		RefreshSquads();
	}

	/// <summary>
	/// Set by other code to ask for a squad refresh; Update consumes it.
	/// </summary>
	public static bool needtorefreshsquads;

	/// <summary>
	/// Clears the flag in the same frame it starts the delayed refresh, so each request starts one
	/// coroutine.
	/// </summary>
	private void Update()
	{
		if (needtorefreshsquads)
		{
			StartCoroutine(StartRefreshSquads());
			needtorefreshsquads = false;
		}
	}

	#endregion
	#endregion
}
