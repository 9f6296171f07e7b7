/*
 * Fills the page's items with the players of every other faction in map order, skipping Wild, None
 * and factions with no player, and hides the unused items. A click on an item, or SelectFaction by
 * faction name, raises FactionSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Metro2033.Gui.Controls
{
	/// <summary>
	/// The factions the player meets, with their relation to him.
	/// </summary>
	public class UIPaperFactionList : UIPaperPage<int>
	{
		[SerializeField] private List<UIFactionItem> _items;

		public event Action<Player> FactionSelected;

		protected override void OnInitialized(int arg)
		{
			List<Player> players = MapCore.Map.OrderList
				.Where(x => x != MapCore.Map.HumanPlayer.Faction && x != Faction.Wild && x != Faction.None)
				.Select(x => MapCore.Map.GetPlayer(x))
				.Where(x => x != null)
				.ToList();
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].Clear();
				// Players beyond the number of items are not shown.
				_items[i].gameObject.SetActive(i < players.Count);
				if (i < players.Count)
				{
					_items[i].PushContext(players[i]);
					_items[i].FactionClick += OnFactionClick;
				}
			}
		}

		private void OnFactionClick(Player player)
		{
			if (FactionSelected != null)
			{
				FactionSelected(player);
			}
		}

		public void SelectFaction(string faction)
		{
			// Matches the enum's name exactly, so case must agree. Only items that are shown
			// count.
			UIFactionItem item = _items.FirstOrDefault(x => x.gameObject.activeSelf && x.Context.Faction.ToString() == faction);
			if (item != null)
			{
				item.OnFactionClick();
			}
		}

		public void RefreshList(Faction faction)
		{
			UIFactionItem item = _items.FirstOrDefault(x => x.gameObject.activeSelf && x.Context.Faction == faction);
			if (item != null)
			{
				// Pushing the same context again redraws the item with the changed relation.
				item.PushContext(item.Context);
			}
		}

		public override void Cleanup()
		{
			foreach (var item in _items)
			{
				item.Clear();
			}
			FactionSelected = null;
		}
	}
}
