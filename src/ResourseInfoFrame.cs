using UnityEngine;

public class ResourseInfoFrame : MonoBehaviour 
{
    private const float _refreshTime = 0.25f; // refresh time in seconds		
    [SerializeField] private UILabel _moneyOverAll;
    [SerializeField] private UILabel _moneyInCome;
    [SerializeField] private UILabel _foodOverAll;
    [SerializeField] private UILabel _foodInCome;
    [SerializeField] private UIButton _shopButton;
    public GameObject _freeBulletsButton;
    private Player _targetPlayer;
    private float _timer;
    /// <summary>
    /// Starts false, so Update does no timed refresh until SetActive(true) is called.
    /// </summary>
    private bool _isActive;
    private Color _foodNormalColor;

    /// <summary>
    /// Must run before the frame is activated, since Refresh reads _targetPlayer and the food color
    /// it restores is captured here from the label.
    /// </summary>
    public void Initialize(Player player)
    {
        _targetPlayer = player;
        _foodNormalColor = _foodOverAll.color;
        Refresh();
        _timer = _refreshTime;
        // Only one of the two buttons is hidden here: the shop button for premium, the free
        // bullets button otherwise.
        if (Constants.IsPremium)
        {
            _shopButton.gameObject.SetActive(false);
        }
        else
        {
            _freeBulletsButton.gameObject.SetActive(false);
        }
    }

    public void SetActive(bool isActive)
    {
        _isActive = isActive;
    }

    public void Refresh()
    {
        var inCome = _targetPlayer.GetIncome();
        _moneyOverAll.text = _targetPlayer.Resources.Money.ToString();
        // Non-negative income gets an explicit plus, so 5 shows "+5", 0 shows "+0" and -3 shows
        // "-3".
        _moneyInCome.text = inCome.Money >= 0 ? "+" + inCome.Money : inCome.Money.ToString();
        _moneyInCome.color = inCome.Money >= 0
            ? MapCore.MapColorPalette.InterfaceColors.ResourcePositive
            : MapCore.MapColorPalette.InterfaceColors.ResourceNegative;

        _foodOverAll.text = _targetPlayer.Resources.Food + "/" + _targetPlayer.StorageCapacity;
        // Food of zero or less uses the negative color; otherwise the label goes back to the color
        // captured in Initialize.
        _foodOverAll.color = _targetPlayer.Resources.Food > 0
            ? _foodNormalColor
            :
            MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
        _foodInCome.text = inCome.Food >= 0 ? "+" + inCome.Food : inCome.Food.ToString();
        _foodInCome.color = inCome.Food >= 0
            ? MapCore.MapColorPalette.InterfaceColors.ResourcePositive
            : MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
    }

	public void Update()
    {
		if (_isActive)
		{
			// The timer counts down from 0.25 seconds. The frame where it is at or below zero
			// refreshes and resets it, so each cycle runs slightly longer than 0.25 seconds.
			if(_timer > 0)
			{				
				_timer -= Time.deltaTime;				
				
			}
			else
			{
				_timer = _refreshTime;
				Refresh();
			}
		}
	}

    public void SetButtonEnabled(bool isEnabled)
    {
    }

    public void OnMarketButtonClick()
    {
        // Nothing opens while either the market or donate window is already shown.
        if (MapCore.InterfaceManager.GetInterface<MarketPlaceWindowNGUI>() != null || MapCore.InterfaceManager.GetInterface<UIDonateWindow>() != null)
        {
            return;
        }

        var window = MapCore.InterfaceManager.ShowInterface<MarketPlaceWindowNGUI>(false);
        window.Initalize();
    }

    public void OnShopButtonClick()
    {
        if (MapCore.InterfaceManager.GetInterface<MarketPlaceWindowNGUI>() != null || MapCore.InterfaceManager.GetInterface<UIDonateWindow>() != null)
        {
            return;
        }

        // Like the market button, the shop button opens the market window.
        var window = MapCore.InterfaceManager.ShowInterface<MarketPlaceWindowNGUI>(false);
        window.Initalize();
    }
}
