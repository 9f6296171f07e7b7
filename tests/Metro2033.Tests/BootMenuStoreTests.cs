using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class BootMenuStoreTests : GameTest
{
	HttpListener _server;

	/// <summary>
	/// xUnit builds the class once per test, so these statics are reset before each test.
	/// </summary>
	public BootMenuStoreTests()
	{
		PersistentStuffBehaviour.Canshowbenefit = true;
		GlobalBenefits.havebulletbenefit = GlobalBenefits.havebulletbenefittemp = false;
	}

	public override void Dispose()
	{
		// Cleared so a later test doesn't reach a listener closed here.
		Environment.SetEnvironmentVariable("METRO_WWW_BASE", null);
		if (_server != null) _server.Close();
		base.Dispose();
	}

	/// <summary>Answers every request on this machine with the given document; WWW is pointed at it.</summary>
	void Serve(string document)
	{
		// Port 0 lets the system pick a free port; the probe is stopped so the HTTP listener can
		// take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_server = new HttpListener();
		_server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_server.Start();
		// The loop blocks in GetContext until a request arrives and sends the same body whatever
		// the path. Closing the listener makes GetContext throw, which ends the loop.
		Task.Run(() =>
		{
			while (_server.IsListening)
			{
				try
				{
					var context = _server.GetContext();
					var body = Encoding.UTF8.GetBytes(document);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
			}
		});
		Environment.SetEnvironmentVariable("METRO_WWW_BASE", "http://127.0.0.1:" + port);
	}

	static T Find<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().First(x => x.name == name);
	}

	[Fact]
	public void BootInitialisesEverythingKeepsTheDeviceIdAndOpensTheMenu()
	{
		var log = Boot();

		Assert.Contains("[scene 1 menu loaded]", log);
		Assert.Equal(1, Application.loadedLevel);
		// The first boot stores the device's identifier under UniqueDeviceId.
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, PlayerPrefs.GetString("UniqueDeviceId"));
		Assert.True(PersistentStuffBehaviour.IsVersionLegal());
		Assert.Equal("Autosave", GlobalSettings.Localization["save-autosave"]);
		Assert.NotNull(Persistant.Quality.Memory);
		Assert.False(Persistant.Splash.Active);
		var music = Find<MusicManager>("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("theme_01", music.clip.name);
		// After 300 frames the music volume has reached the stored preference.
		Run("frames 300");
		Assert.Equal(GlobalSettings.UserPreferences.MusicVolume, music.volume);
		Assert.Equal("Autosave: empty", Find<UILabel>("LoadSlot0Label").text);
		Assert.False(Find<UIButton>("ContinueButton").isEnabled);

		// Reloading scene 0 must not destroy the persistent objects: a Unity object tests true
		// only while it is alive.
		Application.LoadLevel(0);
		Host.RunUntilIdle();
		Assert.True(PersistentStuffBehaviour.Instance);
		Assert.True(music);
	}

	[Fact]
	public void StorePurchasesReachTheStoreWhichRefusesSoNothingIsGrantedAndTheLicenceIsChecked()
	{
		Serve("online");
		Boot();
		Run("MenuLoader NewGame");
		Assert.IsType<UnibillPremiumPurchaseManager>(PurchaseManager.Instance);
		var money = MapCore.Map.HumanPlayer.Resources.Money;
		// A foreign device id is stored before buying, yet the licence check must still pass
		// afterwards.
		PlayerPrefs.SetString("UniqueDeviceId", "copied-from-another-phone");

		// Opening the shop and reading its labels are joined into one string, so the pack's price
		// label can be found in either output.
		Assert.Contains("CardsMarket.pack1: Buy for $1.99", Run("MapGUI OpenCardShop") + Run("labels CardsMarket"));
		var log = Run("CardsMarket BuyItem1");
		Assert.Contains("Strange", log);
		Assert.True(PersistentStuffBehaviour.IsVersionLegal());
		Assert.Contains("Unibill: purchase of metro2033wars.dark.cards.random failed", log);
		Assert.Equal("Something went wrong. The purchase was not completed.", Find<UILabel>("DialogLabel").text);
		Run("tap DialogButton");
		Run("CardsMarket OnButtonBackPush");

		Run("ResourseInfoFrame OnShopButtonClick");
		Run("tap MarketPlaceWindowNGUI.storeButton");
		log = Run("UIDonateWindow PurchaseBulletsSmall");
		Assert.Contains("Unibill: purchase of metro2033wars.dark.bullets.small failed", log);
		Assert.Contains(GoogleAnalyticsV4.instance.Hits, x => x.Contains("ResourceStore_Buy_Bullets_Small_Fail"));
		// Both failed purchases leave the money and the purchase count untouched.
		Assert.Equal(money, MapCore.Map.HumanPlayer.Resources.Money);
		Assert.Equal(0, Unibiller.GetPurchaseCount(Unibiller.GetPurchasableItemById("metro2033wars.dark.cards.random")));
	}

	[Fact]
	public void SettingsChangeAndPersistAcrossARestartLayoutAppliesAndLabelsAreLocalized()
	{
		// A 2048×1536 screen scales the HUD to 0.9 and the map GUI to 0.75. The finally block
		// restores 1280×720 because Screen is shared by all tests.
		Screen.width = 2048;
		Screen.height = 1536;
		try
		{
			Boot();
			Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), GameObject.Find("HUD").transform.localScale);
			Assert.Equal("Book store", Find<UILabel>("BookStoreTitle").text);

			Run("tap SoundToggle");
			Find<UISlider>("MusicSlider").value = 0.2f;
			Assert.False(GlobalSettings.UserPreferences.SoundEffectsEnabled);
			Assert.Equal(0.2f, GlobalSettings.UserPreferences.MusicVolume, 3);
			Assert.Equal("Sound", Find<UILabel>("SoundToggleLabel").text);
			Find<UILabelLocalizer>("SoundToggleLabel").LocalizationKey = "no-such-key";
			// A key missing from the table shows wrapped in asterisks.
			Assert.Equal("*no-such-key*", Find<UILabel>("SoundToggleLabel").text);
			GlobalSettings.UserPreferences.Localization = (int)GameLocalization.Language.Rus;

			// Reset then Boot stands in for a restart: the language, the sound switch and the
			// slider must come back from the saved preferences.
			Host.Reset();
			Boot();
			Assert.Equal(GameLocalization.Language.Rus, GlobalSettings.Localization.CurrentLanguage);
			Assert.Equal("Sound", Find<UILabel>("SoundToggleLabel").text);
			Assert.False(GlobalSettings.UserPreferences.SoundEffectsEnabled);
			Assert.True(Find<UIToggle>("SoundToggle").value);
			Assert.Equal(0.2f, Find<UISlider>("MusicSlider").value, 3);
			var menuLabels = new[] { Find<UILabel>("SoundToggleLabel"), Find<UILabel>("BookStoreTitle") };
			Run("MenuLoader NewGame");
			Assert.Equal(new Vector3(0.75f, 0.75f, 0.75f), GameObject.Find("MapGUI").transform.localScale);
			// Labels kept from the menu are not rewritten when the language is reloaded, so both
			// keep "left".
			menuLabels[0].text = menuLabels[1].text = "left";
			GlobalSettings.Localization.LoadLocalization(GameLocalization.Language.En);
			Assert.Equal("leftleft", menuLabels[0].text + menuLabels[1].text);
		}
		finally
		{
			Screen.width = 1280;
			Screen.height = 720;
		}
	}

	[Fact]
	public void BenefitsOfflineGiveNothingAndADocumentServedHereGrantsWhatItLists()
	{
		// Nothing listens on port 1, so the benefits request fails and nothing is granted.
		Environment.SetEnvironmentVariable("METRO_WWW_BASE", "http://127.0.0.1:1");
		Boot();
		Assert.False(GlobalBenefits.havebulletbenefittemp);
		Assert.False(Find<GlobalBenefits>("Benefits").BonusSprite.gameObject.activeSelf);

		Host.Reset();
		// The player id 4242 matches the gift line, which grants 500 bullets.
		PlayerPrefs.SetFloat("playeruniqueidnumber", 4242f);
		Serve("adselectonline_admob\ngift_4242_x_bullets_500_3\n");
		Boot();
		Assert.True(GlobalBenefits.havebulletbenefittemp);
		Assert.Equal(500, PlayerPrefs.GetInt("Benefits_bullets"));
		Assert.Equal("500", Find<UILabel>("BulletsCount").text);
		// Closing the window turns the temporary benefit into the lasting one.
		Run("GlobalBenefits OnButtonBack");
		Assert.True(GlobalBenefits.havebulletbenefit);
	}

	[Fact]
	public void HelpPagesFillTheLockScreenGoesToThePhoneAndTheRatingPromptOpensOnTheMap()
	{
		Boot();

		var faq = GameObject.Find("FaqMain").GetComponentsInChildren<UILabel>().Select(x => x.text).ToList();
		Assert.Equal(12, faq.Count);
		Assert.StartsWith("How do I win?", faq[0]);
		Assert.Contains("https://example.org/metro2033wars/community" + Environment.NewLine, faq);
		Assert.All(Find<GlobalHelpHints>("HelpHints").Labels, x => Assert.DoesNotContain("*", x.text));
		Assert.Contains("In 2013", Find<UILabel>("HistoryText").text);
		Assert.StartsWith("The map shows", Find<UILabel>("GeneralText").text);

		Assert.Equal(ImageStatus.Old, LockScreenDataBase.GetImageStatus(LockImage.Fighter));
		Assert.Equal(ImageStatus.New, LockScreenDataBase.GetImageStatus(LockImage.Sniper));
		Assert.Equal("Fighter lock screen", Find<UILabel>("Description").text);
		// Every lock image is set in turn, in reverse order, and each must reach the phone as the
		// latest lock screen; the Sniper image is Old afterwards.
		foreach (var image in Enum.GetValues(typeof(LockImage)).Cast<LockImage>().Reverse())
		{
			Run("drag LockImage" + image + " Center");
			Run("tap SetLockScreenButton");
			Assert.Equal(image.ToString(), WindowsPhoneSplash.LockScreens.Last());
		}
		Assert.Equal(ImageStatus.Old, LockScreenDataBase.GetImageStatus(LockImage.Sniper));

		Run("MenuLoader NewGame");
		Run("UniRate ShowPrompt");
		Assert.True(MapCore.InterfaceManager.GetInterface<RateWindowNGUI>().Showing);
	}

	[Fact]
	public void ScreensAndEventsReachTheAnalyticsStandIns()
	{
		// The event list is static, so entries from earlier tests are cleared first.
		AppsFlyer.Events.Clear();
		Boot();

		var hits = GoogleAnalyticsV4.instance.Hits;
		Assert.Contains("screen Main menu", hits);
		Assert.Contains("session start", hits);
		Assert.Contains("event User with id: " + GoogleAnalytics.id + " | Enter the game | Game Start | 1", hits);
		Assert.Contains("app launch", AppsFlyer.Events);
		Assert.Contains("BookStore_MainMenu = ", AppsFlyer.Events);
	}

	[Fact]
	public void SlidersIgnoreMovesWhileTheirSwitchIsOffOrSmallerThanAStep()
	{
		Boot();
		var music = Find<UISlider>("MusicSlider");
		var sound = Find<UISlider>("SoundSlider");

		// With music switched off, the music slider snaps back to 0.5. A move from 1 to 0.97 on
		// the sound slider is smaller than one step. So neither preference changes.
		Run("tap MusicToggle");
		music.value = 0.9f;
		sound.value = 0.97f;

		Assert.False(GlobalSettings.UserPreferences.MusicEnabled);
		Assert.Equal(0.5f, GlobalSettings.UserPreferences.MusicVolume);
		Assert.Equal(0.5f, music.value);
		Assert.Equal(1f, GlobalSettings.UserPreferences.SoundEffectsVolume);
	}

	[Fact]
	public void ContinueIsOfferedOnlyWhileASaveExists()
	{
		Boot();
		// With no save, Continue does nothing: the button stays disabled and no splash opens.
		Run("MenuLoader ContinueGame");
		Assert.False(Find<UIButton>("ContinueButton").isEnabled);
		Assert.False(Persistant.Splash.Active);

		// Writing save index 3 and rebooting enables Continue and LoadSlot3, but not LoadSlot2.
		PersistXMLSerializer.Save(new SaveData { SaveIndex = 3 }, 3);
		Host.Reset();
		Boot();
		Assert.True(Find<UIButton>("ContinueButton").isEnabled);
		Assert.True(Find<UIButton>("LoadSlot3").isEnabled);
		Assert.Equal("Slot 2 (saved)", Find<UILabel>("LoadSlot3Label").text);
		Assert.False(Find<UIButton>("LoadSlot2").isEnabled);
	}

	/// <summary>
	/// A gift for player 1111 is not for this player, 4242. A local count of 4 uses means the gift
	/// is used up. Text that starts with an HTML doctype is taken as an error page, so even the ad
	/// choice isn't stored: it reads -1, where chartboost otherwise stores 1.
	/// </summary>
	[Theory]
	[InlineData("adselectonline_chartboost\ngift_1111_x_bullets_500_3", 0, 1)]
	[InlineData("adselectonline_chartboost\ngift_4242_x_bullets_500_3", 4, 1)]
	[InlineData("<!DOCTYPE html>\nadselectonline_chartboost\ngift_4242_x_bullets_500_3", 0, -1)]
	public void BenefitsForAnotherPlayerUsedUpOrOnAnErrorPageAreNotGranted(string document, int timesUsed, int adNetwork)
	{
		PlayerPrefs.SetFloat("playeruniqueidnumber", 4242f);
		if (timesUsed > 0) PlayerPrefs.SetInt("Benefits_bullets_local", timesUsed);
		Serve(document);
		Boot();

		Assert.Equal(adNetwork, PlayerPrefs.GetInt("adselectonline", -1));
		Assert.False(GlobalBenefits.havebulletbenefittemp);
		Assert.False(Find<GlobalBenefits>("Benefits").BonusSprite.gameObject.activeSelf);
	}
}
