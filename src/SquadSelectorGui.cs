/*
 * Squad panel with three modes. Hidden plays the "hide" state. Normal shows the map's selected
 * squad in the first slot. Opened shows pages of visible squads at the selected map point.
 * RefreshRoutine runs one refresh at a time by waiting on RefreshInProgress, then plays the
 * container tween for the current mode. Paging uses _listNumber with one fewer squad per page than
 * there are panels. The left and right buttons are ignored while the container is animating. The
 * container's EnableStates must define "hide" and "show_N" for each page size used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquadSelectorGUI : MonoBehaviour 
{
    public enum ViewMode
    {
        Hidden,
        Normal,
        Opened
    }

    [SerializeField] private GameObject _upButton;
    [SerializeField] private GameObject _leftButton;
    [SerializeField] private GameObject _rightButton;
    [SerializeField] private ControllableTween _overAllContainer;
    [SerializeField] private List<SquadGUI> _squadList;

    /// <summary>
    /// Defaults to Hidden, the first enum value.
    /// </summary>
    private ViewMode _viewMode;
    public bool RefreshInProgress { get; private set; }
    private int _listNumber;
    /// <summary>
    /// Squads on the open list, cached so RefreshRoutine can tell when one of them stops being
    /// visible.
    /// </summary>
    private List<Squad> _squads = new List<Squad>();

    public void Initialize()
    {
        foreach (var squadGui in _squadList)
        {
            squadGui.Click += OnSquadClick;
        }
    }

    public void OnSquadClick(GameObject squadObject)
    {
        var squadGui = squadObject.GetComponent<SquadGUI>();
        if (squadGui == null || squadGui.Squad == null)
        {
            return;
        }
        var window = MapCore.InterfaceManager.ShowInterface<SquadOverviewWindowNGUI>(false);
        window.Initiazlise(squadGui.Squad);
        Close();
    }

    public void Refresh()
    {
        StartCoroutine(RefreshRoutine());
    }

    public IEnumerator RefreshRoutine()
    {
        // A refresh requested while another is running waits for it to finish instead of
        // overlapping its tweens.
        while (RefreshInProgress)
        {
            yield return null;
        }
        RefreshInProgress = true;

        if (_viewMode == ViewMode.Hidden)
        {
            yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
        }
        else if (_viewMode == ViewMode.Opened)
        {
            // In Opened mode the list is rebuilt only when a cached squad has become invisible;
            // otherwise nothing is replayed.
            var needUpdate = _squads.Any(squad => !squad.IsVisible);
            if (needUpdate)
            {
                yield return StartCoroutine(SwitchToOpen());
            }
        }
        else 
        {
            yield return StartCoroutine(SwitchToNormal());
        }
        RefreshInProgress = false;
    }

    public IEnumerator SwitchToNormal()
    {
        if (MapCore.Map.SelectedSquad != null)
        {
            _upButton.gameObject.SetActive(false);
            // The panel is hidden and rebuilt only when the selected squad differs from the one it
            // shows, or when it shows none; otherwise only "show_1" plays again.
            if (MapCore.Map.SelectedSquad != _squadList[0].Squad 
                || _squadList[0].Squad == null)
            {
                yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
                _squadList[0].Initialize(MapCore.Map.SelectedSquad);
            }
            yield return StartCoroutine(_overAllContainer.PlayTween("show_1"));
        }
        else
        {
            yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
            _upButton.gameObject.SetActive(false);
        }

        _viewMode = ViewMode.Normal;
    }

    public IEnumerator SwitchToOpen()
    {
        _listNumber = 0;
        _squads =
            MapCore.Map.SelectedMapPoint.Squads.Where(x => x.IsVisible)
                .OrderByDescending(x => x.SquadType)
                .ToList();

		Debug.Log(_squads.Count);
        // With no visible squads the panel hides and _viewMode is left unchanged.
        if (_squads.Count == 0)
        {
            yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
            yield break;
        }

        yield return StartCoroutine(ShowSquadList());
    }

    public void OnRightButtonClick()
    {
        if (_overAllContainer.TweenInProgress)
        {
            return;
        }

        _listNumber++;
        StartCoroutine(ShowSquadList());
    }

    public void OnLeftButtonClick()
    {
        if (_overAllContainer.TweenInProgress)
        {
            return;
        }
        _listNumber--;
        StartCoroutine(ShowSquadList());
    }

    public IEnumerator ShowSquadList()
    {
        //hide if something is showing
        yield return StartCoroutine(_overAllContainer.PlayTween("hide"));

        _upButton.gameObject.SetActive(true);

        // Page size is panels minus one. For example, with 4 panels and 7 squads, page 1 covers
        // indexes 3–5 and plays "show_3", and the right button stays active because 6 < 7. Page 2
        // is clamped to index 6 alone and plays "show_1".
        var startSquad = _listNumber * (_squadList.Count - 1);
        var endSquad = startSquad + (_squadList.Count - 1);
        endSquad = endSquad > _squads.Count ? _squads.Count : endSquad;

        var pannelIndex = 0;
        // Panels past pannelIndex are not reinitialized and keep their previous squads.
        for (var i = startSquad; i < endSquad; i++)
        {
            _squadList[pannelIndex].Initialize(_squads[i]);
            pannelIndex++;
        }
        yield return StartCoroutine(_overAllContainer.PlayTween("show_" + pannelIndex));
        
        _leftButton.gameObject.SetActive(_listNumber > 0);
        _rightButton.gameObject.SetActive(endSquad < _squads.Count);

        //wait for animation to finish!
        while (_overAllContainer.TweenInProgress)
        {
            yield return null;
        }

        _viewMode = ViewMode.Opened;
    }

    public void SetMode(ViewMode viewMode)
    {
        if (viewMode == ViewMode.Hidden)
        {
            // Hiding clears both the cached list and the first panel, so a later Normal refresh
            // always rebuilds that panel.
            _squads.Clear();
            _squadList[0].Initialize(null);
        }
        _viewMode = viewMode;
        StartCoroutine(RefreshRoutine());
    }

    public void Close()
    {
        _squads.Clear();
        // Returning to Normal runs SwitchToNormal through RefreshRoutine, showing only the
        // selected squad again.
        _viewMode = ViewMode.Normal;
        StartCoroutine(RefreshRoutine());
    }

	private void Start ()
	{
		Initialize();
	}	
}
