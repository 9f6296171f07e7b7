/*
 * A journal window with two tabs, empire overview and factions. Each tab is built over the shared
 * Left/Right panels and initialized with the int context argument. Show must be called first: it
 * passes the argument and the tab list to Initialize, then forwards the extra argument string to
 * whichever tab was selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIJournalOverview : UIJournal<int>
{
    protected override UIJournalTab CreateTab(JournalTab tab)
    {
        switch (tab)
        {
            case JournalTab.EmpireOverview:
                return this.CreateEmpireOverview();

            case JournalTab.Factions:
                return this.CreateFaction();

        }

        // Any tab other than these two yields null.
        return null;
    }

    private UIJournalTab CreateEmpireOverview()
    {
        var journalTabEmpireOverview = new UIJournalTabEmpireOverview(this.Left, this.Right);
        journalTabEmpireOverview.Initialize(this.ContextArg1);
        return journalTabEmpireOverview;
    }

    private UIJournalTab CreateFaction()
    {
        var journalTabFactions = new UIJournalTabFactions(this.Left, this.Right);
        journalTabFactions.Initialize(this.ContextArg1);
        return journalTabFactions;
    }

    /// <summary>
    /// Hides the current tab and notifies the map GUI before starting the Close coroutine. The back
    /// button goes through this same path.
    /// </summary>
    protected override void OnJournalExit()
    {
        SelectedTab.Hide();
        MapCore.Map.MapGui.OnBigWindowClose();
        StartCoroutine (this.Close());
    }

    public void Show(int arg, JournalTab defaultTab = JournalTab.EmpireOverview, string additionalArgs = "")
    {
        this.Initialize(arg, new List<JournalTab> { JournalTab.EmpireOverview, JournalTab.Factions}, defaultTab);
        this.SelectedTab.AcceptAdditionalArguments(additionalArgs);
    }

    public override void OnButtonBackPush()
    {
        this.OnJournalExit();
    }
}
