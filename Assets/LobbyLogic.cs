/*
 * Builds the scrolling lobby map for the user's current lobby and handles moving to the lobby
 * before or after it. Start hides the UI camera, registers with the game state machine, and calls
 * SetupUI. SetupUI lays out machine cards, placeholder dots and a coming-soon header along a
 * horizontal strip, using the user's bundle config, and adds buttons for the neighbouring lobbies.
 * Those buttons run LoadLobby, which fetches the target background, remotely through LobbyLoader
 * or from Resources, into the static LobbyBG, updates CurrentLobby and loads the "Lobby1" scene,
 * whose Start then instantiates that background. While a remote load runs, Update copies its
 * progress into the buttons' progress bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

public class LobbyLogic : LobbyBaseBehaviour
{
	// Lobby properties
	public static GameObject LobbyBG;
	/// <summary>
	/// The instantiated background. UpdateLobbyMusicVolume sets the volume of its AudioSource, if
	/// it has one.
	/// </summary>
	protected GameObject LobbyBGInstance;

	// Machine properties
	public LobbyLevelUI LevelUI;

	// Card properties
	public List<MapCard> Cards;
	public MapCard MapCardPrefab;
	public MapDot MapDotPrefab;
	public GameObject MapContent;


	public tk2dUIScrollableArea MapScroll;
	public override tk2dUIScrollableArea BaseScrollArea
	{
		get
		{
			return MapScroll;
		}
		
	}


	public tk2dUIItem CrossPromoSprite;

	public tk2dUIItem MenuButton;
	public tk2dUIItem MuteButton;
	public tk2dSprite MuteOnSprite;
	public tk2dSprite MuteOffSprite;
	public CreditView CreditView;

	public GameObject ModalBG;
	public tk2dTextMesh CreditsText;

	public tk2dUIItem NextLobbyButton;
	public tk2dUIItem LastLobbyButton;

	public AudioSource Music;
	public AudioClip WelcomeAudio;
	public AudioClip BonusReadyAudio;
	
	public UserModNotif ModNotif;

	/// <summary>
	/// Must be assigned before Start runs. SetupUI uses it to decide which bundles get a place on
	/// the map: only those with a sprite named after the bundle. It also supplies the header
	/// sprites.
	/// </summary>
	public static tk2dSpriteCollectionData LobbyCardData;
	
	private UILogic UI;
	private LobbyLoader Loader;
	/// <summary>
	/// Set once LoadLobby has started the scene load. Together with a non-null Loader it makes both
	/// lobby buttons ignore clicks.
	/// </summary>
	private bool LoadingLobby;
	/// <summary>
	/// The instantiated copies of the button prefabs. Update, ShowLoadingBar and HideLoadingBar
	/// work on these, not on the prefab fields.
	/// </summary>
	private tk2dUIItem NextButtonInstance;
	private tk2dUIItem LastButtonInstance;

	public override void Start()
	{
		base.Start();
		
		UI = FindObjectOfType<UILogic>();
		UI.Camera.gameObject.SetActive(false);
		
		GameStateMachine.Instance.Lobby = this;
		// A failure in SetupUI is only logged, so the audio, jackpot, tournament and ad setup
		// below still runs.
		try
		{
			SetupUI();
		}
		catch(Exception e)
		{
			Debug.LogError(e.ToString());
		}
		
		// The greeting plays only before AdManager records a first lobby load, and only for users
		// with some Exp. With a 60-minute bonus duration and a collection 20 minutes ago, the
		// difference is under the span, so WelcomeAudio plays; at 90 minutes BonusReadyAudio
		// plays.
		if(!AdManager.Instance.LoadedLobbyOnce && UserManager.Instance.User.Exp > 0)
		{
			// if user has collected, then play collection thud, else play welcome back xylophone notes
			if(DateTime.Now - UserManager.Instance.User.LastCollection < new TimeSpan(0, UserManager.Instance.User.DailyBonusMinuteDuration, 0))
			{
				SlotsAudioManager.Instance.Play(WelcomeAudio, 1.0f, 0.0f, -1.0f);
			}
			else {
				SlotsAudioManager.Instance.Play(BonusReadyAudio, 1.0f, 0.0f, -1.0f);
			}
		}

		if (Music != null)
		{
			// Music is silent on WebGL whatever the mute setting.
			Music.volume = (UserManager.Instance.User.MuteMusic || Application.platform == RuntimePlatform.WebGLPlayer) ? 0f : 1f;
		}


		PersistedLogicManager.Instance.SetMachineFilter(string.Empty);
		// The jackpot reset logic runs only when at least one progressive jackpot config exists;
		// otherwise it is suspended.
		if(GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
		{
			PersistedLogicManager.Instance.StartJackpotResetLogic();
		}
		else {
			PersistedLogicManager.Instance.SuspendJackpotResetLogic();	
		}


		// The player is requested only when the tournament manager is neither ready nor already
		// initializing, so no second request is sent.
		if(!PersistedLogicManager.Instance.TournamentManager.Ready && !PersistedLogicManager.Instance.TournamentManager.InitializingUser)
		{
			PersistedLogicManager.Instance.TournamentManager.GetPlayer();
		}

		AdManager.Instance.PreloadAds();

		// Free the memory from whatever slot machine we were just in
		if(!string.IsNullOrEmpty(SlotLoader.LatestMachine))
		{
			GC.Collect();
			Resources.UnloadUnusedAssets();
		}

		this.PostStart();

		// Filled after the map, since its machine banners look for the map's cards.
		LobbyCarousel carousel = FindObjectOfType<LobbyCarousel>();
		if (carousel != null)
		{
			carousel.StartCoroutine(carousel.Populate(LobbyCarouselManager.Instance.LobbyCarouselItems));
		}
	}

	/// <summary>
	/// Applies one setting to both the background ambience and Music: 0 when music is muted or on
	/// WebGL, otherwise 1. It is called after the background is created, on mute toggles and when
	/// the menu reports sound changes.
	/// </summary>
	private void UpdateLobbyMusicVolume()
	{
		// A lobby without a background still has its music.
		AudioSource lobbyAmbience = LobbyBGInstance != null ? LobbyBGInstance.GetComponent<AudioSource>() : null;

		float setting = 1f;

		if (UserManager.Instance.User.MuteMusic || Application.platform == RuntimePlatform.WebGLPlayer)
		{
			setting = 0f;
		}

		if (lobbyAmbience != null)
		{
			lobbyAmbience.volume = setting;
		}

		if (Music != null)
		{
			Music.volume = setting;
		}
	}



	public override void Update ()
	{
		// The progress is mirrored only while a Loader with a request exists. LoadLobby sets
		// Loader to null after loading, which stops the bars from updating.
		base.Update();
		
		if (Loader != null && Loader.Request != null)
		{
			tk2dUIProgressBar progress = null;
			if (NextButtonInstance != null)
			{
				progress = NextButtonInstance.GetComponentInChildren<tk2dUIProgressBar>();
				if (progress != null)
				{
					progress.Value = Loader.Request.progress;
				}
			}
			if (LastButtonInstance != null)
			{
				progress = LastButtonInstance.GetComponentInChildren<tk2dUIProgressBar>();
				if (progress != null)
				{
					progress.Value = Loader.Request.progress;
				}
			}
		}
		
		UserManager.Instance.CheckAndRunDelayedActions();
	}

	public override void ShowUserMod(UserMod userMod)
	{
		
		// The modal backdrop shown here is hidden again by UI_OnDialogBlockComplete or
		// RedeemedCreditsDialog_OnClose.
		ModNotif.Text.text = userMod.Message;
		ModNotif.Text.Commit();
		ModNotif.gameObject.SetActive(true);
		ModalBG.SetActive(true);
	}

	public override void OnAssetBundleLoadError()
	{
		base.OnAssetBundleLoadError();
		UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
		NetworkIssuesDialog networkIssues = ui.DialogManager.CreateDialog<NetworkIssuesDialog>("NetworkIssuesDialog");
        ui.DialogManager.Queue(networkIssues, false);
	}

	public override void ShowPromoImage(CrossPromotion promo, tk2dSpriteCollectionData promoSpriteData)
	{
		// Uses the sprite named "Image" from the supplied collection. A click triggers the
		// promotion with the LobbyDialog placement.
		CrossPromoSprite.GetComponent<tk2dSprite>().SetSprite(promoSpriteData, "Image");
		CrossPromoSprite.gameObject.SetActive(true);

		CrossPromoSprite.OnClick += () => CrossPromotionManager.TriggerCrossPromo(promo, CrossPromotion.Placement.LobbyDialog);
	}

	private void SetupUI()
	{
		if (CreditView != null)
		{
			CreditView.ListenForChanges(UserManager.Instance.User);
		}

		int lobbyLevel = UserManager.Instance.User.CurrentLobby;

		Debug.Log("LOBBY LEVEL: "+lobbyLevel);
		// Keeps only bundles that belong to a lobby and have a card sprite, sorted by ascending
		// Level. Every index below refers to this list.
		var bundlesSortedByLevel = UserManager.Instance.User.LastBundleConfig.Bundles.FindAll(delegate(BundleDescription b)
		{
			return LobbyCardData.GetSpriteIdByName(b.Name, -1) != -1 && b.Lobby > 0;
		}).OrderBy(b => b.Level).ToList();

		var curLobby = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyLevel);


		// firstIndex is the lowest-level bundle of this lobby. lastIndex is the first bundle of
		// the next lobby, which marks where this lobby's range ends.
		var firstIndex = bundlesSortedByLevel.FindIndex(delegate(BundleDescription b)
		{
			return b.Lobby == lobbyLevel;
	    });

		var lastIndex = bundlesSortedByLevel.FindIndex(delegate(BundleDescription b)
        {
            return b.Lobby == lobbyLevel + 1;
        });

		// With no bundle in this lobby the range starts at the list's beginning, and with no next
		// lobby it ends at the last bundle. An empty list makes the indexing below throw, and
		// Start's catch logs that.
		if (firstIndex < 0)
		{
			firstIndex = 0;
		}

		if (lastIndex < 0)
		{
			lastIndex = bundlesSortedByLevel.Count-1;
		}

		var firstLevel = bundlesSortedByLevel[firstIndex].Level;

		if (firstLevel < 1)
		{
			firstLevel = 1;
		}

		// Caps the range at the highest level number in GameConfig.
		var lastLevel = Math.Min(bundlesSortedByLevel[lastIndex].Level, GameConfig.Instance.Levels[GameConfig.Instance.Levels.Count - 1].LevelNum);

		// When the end bundle belongs to another lobby, lastLevel is reduced by one so that
		// lobby's first machine is not drawn here. Example: lobby 2 covers levels 10 to 18 and
		// lobby 3 starts at 19, so lastLevel becomes 18. hasLastLobby holds whenever this lobby
		// does not start the list.
		bool hasNextLobby = bundlesSortedByLevel[lastIndex].Lobby != lobbyLevel && bundlesSortedByLevel[lastIndex].Lobby != 0;
		bool hasLastLobby = firstIndex > 0;

		if (hasNextLobby)
		{
			lastLevel -= 1;
		}

		var colors = UserManager.Instance.User.LastBundleConfig.LobbyCardColors;

		// Position the cards based on their level
		float curPos = 330f;
		// Every level number is walked, not just every bundle, so levels without a machine appear
		// as dots.
		for (int level = firstLevel; level <= lastLevel; level++)
		{
			BundleDescription bundle = bundlesSortedByLevel.FirstOrDefault(b => b.Level == level);

			//Is the machine missing
			if(bundle == null)
			{
				MapDot missing = Instantiate(MapDotPrefab, Vector3.zero, Quaternion.identity) as MapDot;
				missing.Level = level;
				missing.transform.parent = MapContent.transform;
				// The dot height follows a sine wave with amplitude 100 that repeats every 20
				// levels: level 0 sits at -100, level 5 at 0 and level 10 at 100. Dots after
				// levels ending in 1 or 8 get a 20-unit gap; all others get 15.
				missing.transform.localPosition = new Vector3(curPos,100.0f*Mathf.Sin((Mathf.PI/10)*level-(Mathf.PI/2)),0);

				if(level % 10 == 8 || level % 10 == 1)
				{
					curPos += 20f;
				}
				else {
					curPos += 15f;
				}
			}
			else if(bundle.Name=="ComingSoon")
			{
				// The header is centred in a 250-unit slot, with 125 before and 125 after. It gets
				// a sprite only when the collection has one with that name.
				curPos += 125f;
				
				GameObject comingSoonGameObject = new GameObject();
				comingSoonGameObject.name = bundle.Name;
				comingSoonGameObject.transform.parent = MapContent.transform;
				comingSoonGameObject.transform.localPosition = new Vector3(curPos, 0f, 0f);
				tk2dSprite header = comingSoonGameObject.AddComponent<tk2dSprite>();
				
				if(LobbyCardData.GetSpriteIdByName(bundle.Name, -1) != -1)
				{
					header.SetSprite(LobbyCardData, bundle.Name);
				}
				header.scale = new Vector3(10f, 10f, 10f);
				
				curPos += 125f;
			}
			else {
				// Cards also take 250 units each. The first card centres at 330+125=455, and the
				// next slot then starts from 580.
				curPos += 125f;
				MapCard card = Instantiate(MapCardPrefab, Vector3.zero, Quaternion.identity) as MapCard;
				card.transform.parent = MapContent.transform;
				card.transform.localPosition = new Vector3(curPos, 0f, 0f);
				card.DescriptionText.text = bundle.Description;
				card.DescriptionText.Commit();
				card.LoadType = bundle.LoadType;
				card.MachineName = bundle.Name;
				card.MachineLevel = bundle.Level;
				Cards.Add(card);
				
				// The header sprite is replaced only when the collection has one named after the
				// machine. Progressive machines also hide the description and show
				// ProgressiveBackground, if present.
				string overrideSpriteName = bundle.Name;
				bool isProgressive = GameLogic.IsMachineProgressive(bundle.Name);
				if (isProgressive)
				{
					card.IsProgressive = true;
					card.DescriptionText.gameObject.SetActive(false);
				}
				
				if(isProgressive && LobbyCardData.GetSpriteIdByName(overrideSpriteName, -1) != -1)
				{
					card.HeaderSprite.SetSprite(LobbyCardData, overrideSpriteName);
				}
				else if(LobbyCardData.GetSpriteIdByName(overrideSpriteName, -1) != -1)
				{
					card.HeaderSprite.SetSprite(LobbyCardData, overrideSpriteName);
				}


				if(card.ProgressiveBackground != null)
				{
					card.ProgressiveBackground.SetActive(isProgressive);
				}
				
				if (colors != null)
				{
					// Uses the first colour entry whose MachineName matches. Its four components
					// are passed straight to Color as the red, green, blue and alpha channels.
					LobbyCardColor cardColor = colors.FirstOrDefault(c => c.MachineName == bundle.Name);
					if (cardColor != null && card.Background != null)
					{
						card.Background.color = new Color(cardColor.RedPercent, cardColor.GreenPercent, cardColor.BluePercent, cardColor.AlphaPercent);
					}
				}

				curPos += 125f;
			}
			
		}

		if (NextLobbyButton != null && hasNextLobby)
		{
			// The next-lobby button goes 100 past the last slot, then is shifted back 25. The
			// previous-lobby button uses the fixed x of 175.
			curPos += 100f;
			tk2dUIItem u = NextButtonInstance = Instantiate(NextLobbyButton, Vector3.zero, Quaternion.identity) as tk2dUIItem;
			u.transform.parent = MapContent.transform;
			u.transform.localPosition = new Vector3(curPos-25, 0, 0);
			u.OnClick += NextLobbyButton_OnClick;
		}

		if (LastLobbyButton != null && hasLastLobby)
		{
			tk2dUIItem u = LastButtonInstance = Instantiate(LastLobbyButton, Vector3.zero, Quaternion.identity) as tk2dUIItem;
			u.transform.parent = MapContent.transform;
			var offset = 175;
			u.transform.localPosition = new Vector3(offset, 0, 0);
			u.OnClick += LastLobbyButton_OnClick;
		}


		// LobbyBG is set only by an earlier LoadLobby, so the first lobby shown after launch has a
		// background only if something else assigned it.
		if (curLobby != null && !string.IsNullOrEmpty(curLobby.Filename) && LobbyBG != null)
		{
			LobbyBGInstance = Instantiate(LobbyBG, Vector3.zero, Quaternion.identity) as GameObject;
			LobbyBGInstance.transform.parent = MapContent.transform;
			
			UpdateLobbyMusicVolume();
		}


		// Handlers are attached after every card exists. Cards may also hold cards that were in
		// the list before SetupUI ran, and those are subscribed too.
		foreach (MapCard card in Cards)
		{
			card.OnPlayClicked+=CardPlayClicked;
		}

		MenuButton.OnClick += MenuButton_OnClick;

		MuteButton.OnClick += MuteButton_OnClick;
		MuteButton.gameObject.SetActive(false);

		this.LevelUI.Exp = UserManager.Instance.User.Exp;
		// These UI subscriptions are removed in OnDisable.
		UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
		UI.OnRewardRedeemed += UI_OnRewardRedeemed;

		// Since we can scroll to closer to the middle, make work the scroll logic
		var bundlesInLobby = UserManager.Instance.User.LastBundleConfig.Bundles;
		var machineCount = bundlesInLobby.FindAll(delegate(BundleDescription b)
		{
			return b.Lobby == UserManager.Instance.User.CurrentLobby;
	    }).Count - 1;

		ScrollButtonInterval = 1.0f/Math.Max(1, machineCount);
	}

	private void RefreshMuteButton()
	{
		// The gray chrome marks the muted state, and the on and off icons swap with it.
		MuteButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite(UserManager.Instance.User.MuteMusic ? "ui_button_chrome_gray" : "ui_button_chrome_blue");
		MuteOnSprite.gameObject.SetActive(!UserManager.Instance.User.MuteMusic);
		MuteOffSprite.gameObject.SetActive(UserManager.Instance.User.MuteMusic);
	}

	private void MuteButton_OnClick()
	{
		// Muting music also sets MuteSound to the same value, so one button controls both.
		UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
		UserManager.Instance.User.MuteSound = UserManager.Instance.User.MuteMusic;
		RefreshMuteButton();

		UI.NotifySoundSettingsChanged();

		UpdateLobbyMusicVolume();
	}

	private void RedeemedCreditsDialog_OnClose()
	{
		ModalBG.SetActive(false);
		// The clip is loaded from Resources on every call.
		SlotsAudioManager.Instance.Play((Resources.Load("Audio/CreditsRollUp") as AudioClip), 1.0f, 0.0f, -1.0f);
	}

	private void UI_OnDialogBlockComplete()
	{
		ModalBG.SetActive(false);
	}

	private void LastLobbyButton_OnClick()
	{
		// Lobby 1 has no previous lobby. Both lobby buttons also ignore clicks while a load is
		// under way.
		if (UserManager.Instance.User.CurrentLobby <= 1)
		{
			// Don't do anything as there isn't a LastLobby
			return;
		}
		if (Loader != null || LoadingLobby)
		{
			// Don't let the user click this button if we're in the middle of loading the lobby
			return;
		}

		StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby - 1));
	}

	private void UI_OnRewardRedeemed(string msg)
	{
		UpdateExp(UserManager.Instance.User.Exp);
	}

	private void NextLobbyButton_OnClick()
	{

		if (Loader != null || LoadingLobby)
		{
			// Don't let the user click this button if we're in the middle of loading the next lobby
			return;
		}
		StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby + 1));
	}

	private IEnumerator LoadLobby(int lobbyIndex)
	{
		// Get the lobby config
		LobbyConfig lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyIndex);

		// Decides whether the next or the previous button shows the loading bar.
		bool isLoadingNextLobby = lobbyIndex > UserManager.Instance.User.CurrentLobby;
		
		// Cleared first, so a missing config or a failed local load leaves the next scene without
		// a background.
		LobbyBG = null;
		if (lobbyConfig != null)
		{
			if (lobbyConfig.IsRemote)
			{
				// Remote Lobby
				Loader = new LobbyLoader(lobbyConfig);
				Debug.Log("Attempting to load remote lobby from: " + Loader.GetAssetUrl());
				
				// The loading bar is shown only when the bundle is not cached already.
				if (!Loader.IsCached())
				{
					ShowLoadingBar(isLoadingNextLobby);
				}

				// This will actually load the bundle and return when done
				yield return StartCoroutine(Loader.Load());
				LobbyBG = Loader.LobbyBG;
				Loader = null;
				// Clearing Loader stops Update from copying progress into the bars.
				HideLoadingBar();
			}
			else
			{
				// Local Lobby
				string lobbyBgPath = lobbyConfig.Filename;
				if (lobbyBgPath.EndsWith(".unity3d"))
				{
					// Resources.Load takes paths without an extension, so "bg.unity3d" becomes
					// "bg".
					lobbyBgPath = lobbyBgPath.Substring(0, lobbyBgPath.Length - ".unity3d".Length);
				}
				Debug.Log("Attempting to load local lobby from: " + lobbyBgPath);
				GameObject backgroundPrefab = Resources.Load(lobbyBgPath) as GameObject;
				
				if (backgroundPrefab != null)
				{
					LobbyBG = backgroundPrefab;
				}
			}
		}
		// The new scene's Start reads CurrentLobby and the static LobbyBG. Both are set before the
		// asynchronous load, which is started without waiting on it.
		LoadingLobby = true;

		// Set the lobby level
		UserManager.Instance.User.CurrentLobby = lobbyIndex;

		// Now do the actual loading of the level
		Application.LoadLevelAsync("Lobby1");
	}
	
	private void ShowLoadingBar(bool isLoadingNextLobby)
	{
		tk2dUIItem item = LastButtonInstance;
		if (isLoadingNextLobby)
        {
			item = NextButtonInstance;
		}
		if (item == null)
		{
			return;
		}
		
		// The bar is inactive until shown, so the lookup must include deactivated children.
		Transform progressBar = Radical.FindChildIncludingDeactivated(item.transform, "ProgressBar");
		if (progressBar == null)
		{
			Debug.Log("Couldnt find \"ProgressBar\" child in the next or last buttons");
			return;
		}
		progressBar.gameObject.SetActive(true);
	}
	
	private void HideLoadingBar()
	{
		List<tk2dUIItem> list = new List<tk2dUIItem>();
		if (NextButtonInstance != null)
		{
			list.Add(NextButtonInstance);
		}
		if (LastButtonInstance != null)
		{
			list.Add(LastButtonInstance);
		}
		
		foreach (tk2dUIItem item in list)
		{
			// Transform.FindChild looks only at direct children named "ProgressBar". An instance
			// without one is skipped.
			Transform progressBar = item.transform.FindChild("ProgressBar");
			if (progressBar == null)
			{
				continue;
			}
			
			progressBar.gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		// Unsubscribes the handlers that SetupUI attached to the UILogic events.
		UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;
		UI.OnRewardRedeemed -= UI_OnRewardRedeemed;
	}

	
	private void CardPlayClicked(object sender, MachineClickedEvent e)
	{
		// The sender is cast with as, so a sender that is not a DownloadableLobbyCard reaches
		// TransitionToSlot as null.
		TransitionToSlot(e.MachineName, e.LoadType, sender as DownloadableLobbyCard, e.MachineLevel);
	}

	public void UpdateExp(double value, bool instant = false)
	{
		// Sets the value directly with no animation. UI_OnRewardRedeemed calls it with the user's
		// current Exp.
		LevelUI.Exp = value;
	}
	
	private void MenuButton_OnClick()
	{
		var menuDialog = UI.OpenMenu("lobby");
		
		// Each opening of the menu subscribes the volume update to that dialog instance.
		menuDialog.OnSoundSettingsChanged += UpdateLobbyMusicVolume;
	}
}
