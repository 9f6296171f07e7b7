/*
 * Stores the player's premium cards in PlayerPrefs as parallel arrays, one array per field, all
 * indexed alike, plus a static array of UnitCardsCollection records built from them. Start loads
 * the arrays and builds the records. GenerateNewUnit adds one entry to each array, and AddUnits
 * must then run to rebuild the records. Death, healing and expiry change the records, write the
 * affected arrays back, reload them and call RefreshCards so every on-screen Card redraws.
 */
using UnityEngine;
using System.Linq;
using System;

public class CardsManager : MonoBehaviour
{
	/// <summary>
	/// Records built by AddUnits; index z of this array matches index z of each saved array.
	/// </summary>
	public static UnitCardsCollection[] unit;
	public static string[] cardsys = new string[0];
	public static string[] cardicon = new string[0];
	public static int[] cardlvl = new int[0];
	public static int[] cardid = new int[0];
	public static int[] cardcondition = new int[0];
	public static string[] carddeathtime = new string[0];

	/// <summary>
	/// CardHealBulletCount starts as the top heal price, and HealCurrentCard overwrites it with the
	/// last single-card price. CardHealTime is how many minutes a card stays dead.
	/// </summary>
	public static int CardHealBulletCount = 500;
	public static int CardHealTime = 40;


	public static void GenerateScadowForSaves()
	{
		if (!FindUnitWithName("scout_skadov_SILVER"))
			{
				GenerateNewUnit("scout_skadov_SILVER", "knife");
				CardsManager.AddUnits();
			}
	}

	/// <summary>
	/// Runs only for a new game. It makes sure the starter scout card exists, clears the new-game
	/// flag and places that card in the player's light squads.
	/// </summary>
	public static void GenerateScadow()
	{
	if (MenuLoader.isnewgame)
	{
		if (!FindUnitWithName("scout_skadov_SILVER"))
		{
			GenerateNewUnit("scout_skadov_SILVER", "knife");
			CardsManager.AddUnits();
		}
		MenuLoader.isnewgame = false;
		// First throws if no record has this name, so the generate step above must already have
		// rebuilt the records.
		AddScadowToSquad(unit.First(x => x.cardsys == "scout_skadov_SILVER"));
	}
    }

	public static void AddScadowToSquad(UnitCardsCollection scadow)
	{
		Squad[] allsquads = MapCore.Map.GetHumanPlayer().Squads.ToArray();
		UnitXMLData newunit = new UnitXMLData(GameCore.DataBase.Units[scadow.cardsys], 0, true, scadow);
		UnitData placed = new UnitData(newunit, null, 0);
		
		// Every light squad that is not full gets the unit, and that squad's unit list is then
		// reversed.
		for (int i = 0; i < allsquads.Length; i++) 
		{
			if (allsquads[i].SquadName == SquadName.Light && !allsquads[i].IsFull) 
			{
				allsquads[i].AddNewUnit (placed, -1);
				allsquads[i].Units.Reverse();
			}
		}
	} 

	public static void AddUnits()
	{
		// The length comes from the level array, so each of the other five arrays must be at least
		// this long for the indexing below to succeed.
		unit = new UnitCardsCollection[cardlvl.Length];
		if (unit.Length>0)
		{
			for (int z=0;z<unit.Length;z++)
			{
				unit[z]  = new UnitCardsCollection(cardsys[z],cardicon[z],cardid[z],cardlvl[z],cardcondition[z], carddeathtime[z]);
			}
		}
	}

	public static bool FindUnitWithName(string _cardsys)
	{
		for (int z=0;z<unit.Length;z++)
		{
		    if (unit[z].cardsys == _cardsys)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The order matters: the arrays load first, the records are built from them, then the starter
	/// scout is added to saves that lack it.
	/// </summary>
	void Start () 
	{
			cardsys = PlayerPrefsArray.GetStringArray("cardssysnames");
		    cardicon = PlayerPrefsArray.GetStringArray("cardsiconnames");
		    cardid = PlayerPrefsArray.GetIntArray("cardsid");
			cardlvl = PlayerPrefsArray.GetIntArray("cardslvl");
			cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");
			carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent(
                    "User with id: " + GoogleAnalytics.id,
                    "Use premium cards",
                    "Cards count: " + cardlvl.Length,
                    0);
            }

			
			AddUnits();
			CardsManager.GenerateScadowForSaves ();
	}


	public static void AddUnit(UnitCardsCollection unit, GameObject prefabPlace, GameObject prefabGameObject)
	{
	var cardObject=NGUITools.AddChild(prefabPlace, prefabGameObject);
	Card card=cardObject.GetComponent<Card>();
	card.Init(unit);
        
	}
	#region NEW_UNIT
	/// <summary>
	/// Each field is read fresh from prefs, extended by one entry and written back, so the arrays
	/// grow together. The new card has level 1, condition idle and death time "none".
	/// </summary>
	public static void GenerateNewUnit(string cardsysname, string cardiconname)
	{
		cardsys = PlayerPrefsArray.GetStringArray("cardssysnames");
		var sysname=new System.Collections.Generic.List<string>();
		sysname.AddRange(cardsys);
		sysname.Add(cardsysname);
		PlayerPrefsArray.SetStringArray("cardssysnames", sysname.ToArray());
		cardsys = PlayerPrefsArray.GetStringArray("cardssysnames");

		cardicon = PlayerPrefsArray.GetStringArray("cardsiconnames");
		var iconname=new System.Collections.Generic.List<string>();
		iconname.AddRange(cardicon);
		iconname.Add(cardiconname);
		PlayerPrefsArray.SetStringArray("cardsiconnames", iconname.ToArray());
		cardicon = PlayerPrefsArray.GetStringArray("cardsiconnames");

		cardid = PlayerPrefsArray.GetIntArray("cardsid");
		var generatedId = new System.Collections.Generic.List<int>();
		generatedId.AddRange(cardid);
		// The integer Random.Range excludes its maximum, so the id falls between 1 and 99999.
		generatedId.Add(UnityEngine.Random.Range(1,100000));
		PlayerPrefsArray.SetIntArray("cardsid", generatedId.ToArray());
		cardid = PlayerPrefsArray.GetIntArray("cardsid");

		cardlvl = PlayerPrefsArray.GetIntArray("cardslvl");
		var cardslevel =new System.Collections.Generic.List<int>();
		cardslevel.AddRange(cardlvl);
		cardslevel.Add(1);
		PlayerPrefsArray.SetIntArray("cardslvl", cardslevel.ToArray());
		cardlvl = PlayerPrefsArray.GetIntArray("cardslvl");

		cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");
		var cardscondition =new System.Collections.Generic.List<int>();
		cardscondition.AddRange(cardcondition);
		cardscondition.Add(0);
		PlayerPrefsArray.SetIntArray("cardscondition", cardscondition.ToArray());
		cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");

        carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");
        var carddeathtimes = new System.Collections.Generic.List<string>();
		carddeathtimes.AddRange(carddeathtime);
        carddeathtimes.Add("none");
		PlayerPrefsArray.SetStringArray("cardsdeathtime", carddeathtimes.ToArray());
		carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");

			
		PlayerPrefs.Save();
	}
	#endregion

    /// <summary>
    /// Marks the matching card dead, stamps the current local time as text, stores the level the
    /// card died at, then saves through GlobalCardSave.
    /// </summary>
    public static void DeadUnit(int cardid, int deadcardlevel)
    {
			for (int z=0;z<unit.Length;z++)
			{
				if (unit[z].cardid == cardid)
				{
				unit[z].cardcondition = 2;
				unit[z].deathtime = DateTime.Now.ToString();
				unit[z].cardlvl = deadcardlevel;
				CardsManager.GlobalCardSave(unit[z]);
				}
			}
    }


   public static UnitCardsCollection idtoCard(int id)
    {
        
        for (int z = 0; z < unit.Length; z++)
        {
            if (unit[z].cardid == id)
            {
                return unit[z];
            }
        }
        return null;
    }

	public static void GlobalCardSave(UnitCardsCollection currentunit)
	{
		// Rebuilds the condition, time and level arrays from every record, using the given card's
		// values for its id, then saves and redraws. The name, icon and id arrays are left as they
		// are.
		int[] cardcond = new int[unit.Length];
		int[] cardlevel = new int[unit.Length];
		string[] cardtime = new string[unit.Length];

		for (int z= 0; z<unit.Length; z++)
		{
		    if (unit[z].cardid == currentunit.cardid)
			{
				unit[z].cardcondition = currentunit.cardcondition;
				unit[z].deathtime = currentunit.deathtime;
				unit[z].cardlvl = currentunit.cardlvl;
				cardcond[z] = currentunit.cardcondition;
				cardtime[z] = currentunit.deathtime;
				cardlevel[z] = currentunit.cardlvl;
			}
			else
			{
				cardcond[z] = unit[z].cardcondition;
				cardtime[z] = unit[z].deathtime; 
				cardlevel[z] = unit[z].cardlvl;
			}
		}

		PlayerPrefsArray.SetIntArray("cardscondition", cardcond);
		CardsManager.cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");

        PlayerPrefsArray.SetStringArray("cardsdeathtime", cardtime);
        CardsManager.carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");

        PlayerPrefsArray.SetIntArray("cardslvl", cardlevel);
        CardsManager.cardlvl = PlayerPrefsArray.GetIntArray("cardslvl");

        PlayerPrefs.Save();
		RefreshCards(false);
	}

	/// <summary>
	/// Marks the card busy if any human squad holds it. Otherwise the card goes back to idle unless
	/// it is dead. The same object is changed and returned.
	/// </summary>
	public static UnitCardsCollection CheckSquads(UnitCardsCollection currentunit)
	{
		bool isBusy = false;
		Squad[] allsquads = MapCore.Map.GetHumanPlayer().Squads.ToArray();
		for (int z=0; z<allsquads.Length; z++)
		{
			if (allsquads[z].HavePremiumCard(currentunit))
			{
				isBusy = true;
				currentunit.cardcondition = 1;
			}
		}
	if (!isBusy && currentunit.cardcondition!=2)
		{
			currentunit.cardcondition = 0;
		}
	return currentunit;
	}


	public static int GetBulletCountToHeal()
	{
		int allbullets = 0;
		for (int CardNumber = 0; CardNumber < unit.Length; CardNumber++)
		{
			if (unit[CardNumber].cardcondition == 2) 
			{
				// Adds up the per-card heal prices, counting dead cards only.
				allbullets += SetBulletsForHeal(CheckDeathTime (unit [CardNumber]));
			}
		}
		return allbullets;
	}


	/// <summary>
	/// Charges the price for this card's remaining minutes, then resets it to idle with death time
	/// "none" and saves the condition and time arrays.
	/// </summary>
	public static void HealCurrentCard(UnitCardsCollection currentunit)
	{

				CardHealBulletCount = SetBulletsForHeal(CheckDeathTime(currentunit));
				MapCore.Map.GetHumanPlayer().Resources.Money-=CardHealBulletCount;
			
		
				int[] cardcond = new int[unit.Length];
				string[] cardtime = new string[unit.Length];

				for (int z=0; z<unit.Length;z++)
				{
					if (unit[z].cardid == currentunit.cardid)
					{
					    unit[z].cardcondition = 0;
					    unit[z].deathtime = "none";
					}
					    cardcond[z] = unit[z].cardcondition;
					    cardtime[z] = unit[z].deathtime;
				}

				PlayerPrefsArray.SetIntArray("cardscondition", cardcond);
				CardsManager.cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");
				
				PlayerPrefsArray.SetStringArray("cardsdeathtime", cardtime);
				CardsManager.carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");
				
				PlayerPrefs.Save();
				RefreshCards(false);
			
	}

	public static void RefreshDeathTime()
	{
		bool haveDead = false;
		int[] cardcond = new int[unit.Length];
		string[] cardtime = new string[unit.Length];

		for (int i=0; i<unit.Length;i++)
		{
			// A card whose timer has run out, with 0 minutes left, is revived. Cards with time
			// "none" also return 0 and are normalized the same way.
			if (CheckDeathTime (unit [i]) == 0)
			{

				if (unit [i].cardcondition == 2) {
					haveDead = true;
					unit [i].cardcondition = 0;
				}
				
				if (unit [i].deathtime != "none") {
					haveDead = true;
					unit [i].deathtime = "none";
				}
			}
				cardcond[i] = unit[i].cardcondition;
				cardtime[i] = unit[i].deathtime;
		}

		// Saves and redraws only when at least one record actually changed.
		if (haveDead)
				{
				PlayerPrefsArray.SetIntArray("cardscondition", cardcond);
				CardsManager.cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");
				
				PlayerPrefsArray.SetStringArray("cardsdeathtime", cardtime);
				CardsManager.carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");

				PlayerPrefs.Save();
				RefreshCards(false);
			}

	}

	/// <summary>
	/// Splits CardHealTime into five bands. With 40 minutes each band is 8 minutes: 0 to 7 left
	/// costs 100, 8 to 15 costs 200, 16 to 23 costs 300, 24 to 31 costs 400, and 32 to 40 costs
	/// 500. Anything above 40 returns the current CardHealBulletCount.
	/// </summary>
	public static int SetBulletsForHeal(int minuteleft)
	{
		int bulletcost = CardHealBulletCount;
				int deathtime = CardHealTime/5;
		
				
				if (minuteleft < deathtime)
				{
				bulletcost = 100;
				}
				
				if (minuteleft >= deathtime && minuteleft < deathtime*2)
				{
					bulletcost = 200;
				}
		
				if (minuteleft >= deathtime*2 && minuteleft < deathtime*3)
				{
					bulletcost = 300;
				}
		
				if (minuteleft >= deathtime*3 && minuteleft < deathtime*4)
				{
					bulletcost = 400;
				}
				
				if (minuteleft >= deathtime*4 && minuteleft <= deathtime*5)
				{
					bulletcost = 500;
				}

				return bulletcost;
	}

	/// <summary>
	/// Minutes left is CardHealTime minus the whole minutes since death, floored at 0. Example: a
	/// death 15.7 minutes ago gives 40 minus 15, which is 25. The stored text is parsed with
	/// DateTime.Parse, matching how DeadUnit wrote it with DateTime.ToString.
	/// </summary>
	public static int CheckDeathTime(UnitCardsCollection currentunit)
	{
		int minuteleft=0;
		DateTime DeathTime = DateTime.Now; 

		if (currentunit.deathtime != "none") {
			DeathTime = DateTime.Parse(currentunit.deathtime);
			DateTime dt = DateTime.Now;

					minuteleft = CardHealTime - (int)(dt - DeathTime).TotalMinutes;
					if (minuteleft < 0)
					{
					minuteleft=0;
					}
		}

		return minuteleft;
	}

	public static void HealAll()
	{
			// The total is charged while the cards are still marked dead, because
			// GetBulletCountToHeal counts only dead cards.
			MapCore.Map.GetHumanPlayer().Resources.Money-=GetBulletCountToHeal();

			int[] cardcond = new int[unit.Length];
			string[] cardtime = new string[unit.Length];

			for (int z=0; z<unit.Length;z++)
			{
			if (unit[z].cardcondition == 2)
			{
				    unit[z].cardcondition = 0;
				    unit[z].deathtime = "none";
			}
				    cardcond[z] = unit[z].cardcondition;
				    cardtime[z] = unit[z].deathtime;
			}
		
		PlayerPrefsArray.SetIntArray("cardscondition", cardcond);
		CardsManager.cardcondition = PlayerPrefsArray.GetIntArray("cardscondition");
		
		PlayerPrefsArray.SetStringArray("cardsdeathtime", cardtime);
		CardsManager.carddeathtime = PlayerPrefsArray.GetStringArray("cardsdeathtime");
		
		PlayerPrefs.Save();
		RefreshCards(false);
	}

	
	/// <summary>
	/// Matches scene objects tagged CardItem to records by card id and redraws each one. When
	/// healroom is true, cards that are now idle are destroyed.
	/// </summary>
	public static void RefreshCards(bool healroom)
	{

		GameObject[] AllCards =  GameObject.FindGameObjectsWithTag("CardItem");
		for (int z=0; z<unit.Length; z++)
		{
			for (int i=0; i<AllCards.Length; i++)
			{
				if (unit[z].cardid == AllCards[i].GetComponent<Card>().unit.cardid)
				{
					AllCards[i].GetComponent<Card>().Refresh(unit[z]);
				if (healroom && unit[z].cardcondition == 0)
				{
				UnityEngine.Object.Destroy(AllCards[i].gameObject);
				}
				}
			  
			}
		}

	}

	public static void OnCardClick()
	{
		Debug.Log("HOP HAA");
	}

}
