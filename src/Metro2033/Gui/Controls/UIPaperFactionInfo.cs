/*
 * Shows a faction's diplomacy tab on a paper page and passes its reputation changes on to the
 * page's own listeners.
 */
using System;
using UnityEngine;

namespace Metro2033.Gui.Controls
{
	/// <summary>
	/// A faction's relation with the player, which he may improve.
	/// </summary>
	public class UIPaperFactionInfo : UIPaperPage<Faction>
	{
		[SerializeField] private TabDiplomacy _diplomacy;

		public event Action<Faction> OnReputationChanged;

		protected override void OnInitialized(Faction faction)
		{
			// Unsubscribing first keeps repeated initialisations from adding the handler twice.
			_diplomacy.ReputationChanged -= ReputationChanged;
			_diplomacy.ReputationChanged += ReputationChanged;
			_diplomacy.Initalize(faction);
		}

		private void ReputationChanged(Faction faction)
		{
			if (OnReputationChanged != null)
			{
				OnReputationChanged(faction);
			}
		}

		public override void Cleanup()
		{
			_diplomacy.ReputationChanged -= ReputationChanged;
			// Cleanup also drops every outside listener of OnReputationChanged.
			OnReputationChanged = null;
		}
	}
}
