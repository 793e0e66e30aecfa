/*
 * Builds the lobby's horizontal banner carousel from parsed carousel items and pages through it on
 * a timer. Populate is a coroutine that makes one card per item from a Resources prefab. It drops
 * each card whose type requirement or image download fails, then starts StartCarousel, which
 * orders and lays out the cards and hands off to the endless UpdateCarousel loop. TryAdvancePage
 * tweens the scroll container one page, and when the tween ends LoopCarousel rotates the card
 * list. A static record of the last valid machine card outlives the component, so a later
 * instance's Start can prebuild that banner for StartCarousel to put first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Engine;

public class LobbyCarousel : MonoBehaviour
{
	/// <summary>
	/// Pairs a carousel type with a prefab.
	/// </summary>
	[Serializable]
	public class CarouselPrefabMap
	{
		public CarouselType CarouselType;
		public GameObject Prefab;
	}

    /// <summary>
    /// Holds what Start needs to rebuild the last machine card: its names, its resource name under
    /// CarouselPrefabs, its image URL and the downloaded texture.
    /// </summary>
    [Serializable]
    public class LobbyCarouselBannerDataObj
	{
		public string Name;
		public string Image;
		public string Prefab;
        public string FriendlyName;
		/// <summary>
		/// Stays null until that card's image download succeeds, and Start builds nothing while it
		/// is null.
		/// </summary>
		public Texture2D ImageData;
	}

    public tk2dUIScrollableArea ScrollArea;
    /// <summary>
    /// Horizontal local distance between neighbouring cards; after layout card i sits at Spacing *
    /// i and the content length is Count * Spacing.
    /// </summary>
    public float Spacing = 18f;

    public GameObject InitialBanner;
    /// <summary>
    /// Static, so it survives this component being destroyed; Populate overwrites it and Start
    /// reads it in the next instance.
    /// </summary>
    static LobbyCarouselBannerDataObj s_LastMachineInCarousel;

    /// <summary>
    /// How long a card stays on screen; used both as the wait between checks and as the minimum
    /// time since the last advance.
    /// </summary>
    static TimeSpan DisplayDuration = TimeSpan.FromSeconds(12);
    public Action<CrossPromotion> OnCrossPromoClick { get; set; }

    /// <summary>
    /// True from the start of a page tween until LoopCarousel runs on its completion;
    /// TryAdvancePage ignores calls while it is set.
    /// </summary>
    bool IsScrolling { get; set; }
    /// <summary>
    /// Cards in display order; LoopCarousel keeps the visible card at index 0 between advances.
    /// </summary>
    List<GameObject> Cards { get; set; }
    CarouselCrossPromoLogic CrossPromoCard { get; set; }

    DateTime LastAdvanced { get; set; }
    /// <summary>
    /// The running StartCarousel enumerator, kept so a later Populate can stop the old cycle before
    /// starting a new one.
    /// </summary>
    IEnumerator CarouselCoroutine { get; set; }
    /// <summary>
    /// Set by Start only when it gets as far as building the sprite; otherwise null.
    /// </summary>
    GameObject m_InitialMachineBanner = null;
    
    
    
    /// <summary>
    /// Rebuilds the last machine card from the static record using the texture Populate saved, so
    /// no download is needed here.
    /// </summary>
    void Start () {

        // Without a previous machine record that has a loaded texture, or without a container to
        // parent to, no banner is prebuilt.
        if (s_LastMachineInCarousel == null || s_LastMachineInCarousel.ImageData == null || ScrollArea == null || ScrollArea.contentContainer == null) {
            return;
        }
        float offSet = Spacing;
       
        //instantiate the carouselprefab with image + onclick behavior
        GameObject carouselPrefab = Resources.Load<GameObject>("CarouselPrefabs/" + s_LastMachineInCarousel.Prefab);
        if (carouselPrefab == null) {
            return;
        }
        // This card is kept aside in m_InitialMachineBanner rather than added to Cards.
        // StartCarousel only moves it to the front if Populate produced a card for the same
        // machine, and destroys it otherwise.
        GameObject instance = Util.InstantiateOnParent(carouselPrefab, ScrollArea.contentContainer.transform);
        if (instance == null) {
            return;
        }
        instance.transform.localPosition = new Vector3(0f, 0f, 0f);
        var instanceButton = instance.GetComponent<tk2dUIItem>();
        if (instanceButton != null)
        {
          this.AddStats(s_LastMachineInCarousel.Prefab, instanceButton);
 
        }
        MachineCarouselLogic logic = instance.GetComponent<MachineCarouselLogic>();
        if (logic == null) {
            return;
        }
        logic.machineName = s_LastMachineInCarousel.Name;
        logic.friendlyName = s_LastMachineInCarousel.FriendlyName;
        tk2dSprite instanceSprite = instance.GetComponentInChildren<tk2dSprite>();

        //setup the image banner
        if (instanceSprite == null || s_LastMachineInCarousel.ImageData == null) {
                return;
        }

        //create a banner sprite and set it on the banner placeholder
        tk2dSpriteCollectionData promoSpriteData = tk2dSpriteCollectionData.CreateFromTexture(s_LastMachineInCarousel.ImageData, tk2dSpriteCollectionSize.PixelsPerMeter(32),
        new string[]{ "Image" }, 
        new Rect[]{ new Rect(0, 0, s_LastMachineInCarousel.ImageData.width, s_LastMachineInCarousel.ImageData.height) }, 
        new Vector2[]{ new Vector2(s_LastMachineInCarousel.ImageData.width / 2f, s_LastMachineInCarousel.ImageData.height / 2f) }
        );
        instanceSprite.SetSprite(promoSpriteData,"Image");
        m_InitialMachineBanner = instance;

        //Also set the first pos of carousel to the persisted machine

        if (InitialBanner == null) {
            return;
        }

        // This position is provisional, because StartCarousel later sets every card, InitialBanner
        // included, to Spacing * index.
        InitialBanner.transform.localPosition = new Vector3(offSet, 0f, 0f);
        InitialBanner.GetComponent<BoxCollider>().enabled = false;
    }

    //Initialize the carousel
    public IEnumerator Populate(List<LobbyCarouselItem> carouselItems) {

        // Coroutine; a null list leaves the current cards and cycle running untouched.
        if (carouselItems == null) {
            yield break;
        }

        // Destroy old carousel cards, but keep the scene's InitialBanner for the next carousel
        if (Cards != null) {
            // StartCarousel inserted the scene's InitialBanner into the old list, which is why it
            // can appear here.
            foreach (var card in Cards) {
                if (card != InitialBanner) {
                    Destroy(card);
                }
            }
        }

        if (ScrollArea == null) {
            yield break;
        }

        Cards = new List<GameObject>();
        // StartCarousel re-lays every card by index, so this running offset only feeds the check
        // before starting the cycle.
        float positionOffset = Spacing;
        foreach (var item in carouselItems) {

            if (item == null) {
                continue;
            }

            GameObject prefab = Resources.Load<GameObject>("CarouselPrefabs/" + item.CarouselPrefab);

            if (prefab == null) {
                Debug.LogWarning("Unable to find carousel prefab " + item.CarouselPrefab);
                continue;
            }

            // Check if carousel items meet conditions
            if (!Condition.AreConditionsValid(item.Conditions)) {
                continue;
            }

            // Set only for a Machine card, so that the image step below also stores its texture in
            // the static record.
            var saveMachineImg = false;
            GameObject instance = GameObject.Instantiate(prefab) as GameObject;
            instance.transform.parent = ScrollArea.contentContainer.transform;
            instance.transform.localPosition = new Vector3(positionOffset, 0f, 0f);
            instance.transform.localScale = new Vector3(1f, 1f);

            // Each branch destroys the fresh instance and skips the item when its requirement is
            // missing; surviving cards get a click-stats handler.
            if (item.CarouselType == CarouselType.CrossPromo) {
                
                // An experiment value of 0 hides cross-promotion cards.
                if (UserManager.Instance.GetExperiment("XPromoCarousel") == 0) {
                    Destroy(instance);
                    continue;
                }

                var xPromoConfig = CrossPromotionManager.GetCrossPromotion();
                if (xPromoConfig == null || !xPromoConfig.Placements.ContainsKey(CrossPromotion.Placement.CarouselTall)) {
                    Destroy(instance);
                    continue;
                }

                // The property keeps only the most recent CrossPromo card.
                CrossPromoCard = instance.GetComponent<CarouselCrossPromoLogic>();
                if (CrossPromoCard != null) {

                    AddStats(item.CarouselPrefab, CrossPromoCard.GetComponent<tk2dUIItem>());
                    CrossPromoCard.CrossPromotion = xPromoConfig;

                    // The image arrives through the SetSprite callback, which is why CrossPromo is
                    // exempt from the missing-URL check below.
                    CrossPromotionManager.GetCrossPromoImage(xPromoConfig, CrossPromotion.Placement.CarouselTall, CrossPromoCard.SetSprite);

                }
            }
            else if (item.CarouselType == CarouselType.Sales) 
            {
                if (SaleManager.Instance.ActiveSale == null ) {
                    Destroy(instance);
                    continue;
                }
                var saleLogic = instance.GetComponent<SaleLobbyLogic>();
                if (saleLogic != null && saleLogic.SaleButton != null  ){
                  AddStats(item.CarouselPrefab, saleLogic.SaleButton);
                }
            }
            else if (item.CarouselType == CarouselType.Challenges) 
            {
            
                if (ChallengeManager.Instance.ActiveChallenge == null) {
                    Destroy(instance);
                    continue;
                }
				
				tk2dUIItem button = instance.GetComponent<tk2dUIItem>();
				if( button != null )
				{
					AddStats(item.CarouselPrefab, button);
				}
            }
            else if (item.CarouselType == CarouselType.Machine) 
            {

                // Machine cards need all three keys; the values are read with as string, so a
                // non-string value becomes null.
                if (!item.Data.ContainsKey("ImageURL") || !item.Data.ContainsKey("MachineName") || !item.Data.ContainsKey("FriendlyName")) {
                    Debug.LogError("Machine Carousel Card: ImageURL, MachineName, and FriendlyName is required in the Data section");
                    Destroy(instance);
                    continue;
                }

                string imageURL = item.Data["ImageURL"] as string;
                string itemName = item.Data["MachineName"] as string;
                string friendlyName = item.Data["FriendlyName"] as string;
                var found = false;
                
                //check to see if the machine exists in lobby
                var cardlist = Util.FindAllLobbyCards();
                foreach (var card in cardlist) {
                    if (card.MachineName == itemName) {
                        found = true;
                        break;
                    }
                }

                if (!found) {
                    Debug.Log("lobbycard not found in lobby: " + itemName);
                    Destroy(instance);
                    continue;
                }

                // The last Machine card that passes validation overwrites this value. The next
                // scene's Start builds its banner from it.
                s_LastMachineInCarousel = new LobbyCarouselBannerDataObj();
                s_LastMachineInCarousel.Name = itemName;
                s_LastMachineInCarousel.Image = imageURL;
                s_LastMachineInCarousel.Prefab = item.CarouselPrefab;
                s_LastMachineInCarousel.FriendlyName = friendlyName;
                saveMachineImg = true;

                tk2dUIItem button = instance.GetComponent<tk2dUIItem>();
				if( button != null )
				{
					AddStats(item.CarouselPrefab, button);
                }
                
                MachineCarouselLogic logic = instance.GetComponent<MachineCarouselLogic>();
                // The prefab must carry MachineCarouselLogic, since it is used without a null
                // check; StartCarousel matches the prebuilt banner by this machineName.
                logic.machineName = itemName;
                logic.friendlyName = friendlyName;

            }
            else if (item.CarouselType == CarouselType.Purchase)
            {
                if (!item.Data.ContainsKey("ImageURL") || !item.Data.ContainsKey("PackageName")) {
                    Debug.LogError("Purchase Carousel Card: ImageURL and PackageName is required in the Data section");
                    Destroy(instance);
                    continue;
                }

                string packageName = item.Data["PackageName"] as string;
                // The package is looked up by its name; an unknown name drops the card.
                var purchasePackage = PlatformConstants.PurchaseManager.GetPackageByName(packageName);
                if (purchasePackage == null) {
                    Debug.LogError("Purchase Carousel Card: Cannot find package: " + packageName);
                    Destroy(instance);
                    continue;
                }

                tk2dUIItem button = instance.GetComponent<tk2dUIItem>();
				if( button != null )
				{
					AddStats(item.CarouselPrefab, button);
                }

                PurchaseCarouselLogic logic = instance.GetComponent<PurchaseCarouselLogic>();
                logic.PurchasePackage = purchasePackage;
            }

            else {
                tk2dUIItem button = instance.GetComponent<tk2dUIItem>();
				if( button != null )
				{
					AddStats(item.CarouselPrefab, button);
                }
            }

            // Getting image url
            if (item.Data.ContainsKey("ImageURL")) {
                var image = item.Data["ImageURL"] as string;
                Debug.Log("Attempting load of: " + image);
                var imageDownload = new WWW(image);
                // Downloads run one at a time: Populate waits here for each image before handling
                // the next item, so it ends only after every download.
                yield return imageDownload;
                if (string.IsNullOrEmpty(imageDownload.error)) {

                    // LoadImageIntoTexture resizes this texture to the downloaded image, so the
                    // sprite rect below uses the image's real width and height.
                    Texture2D formattedTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                    imageDownload.LoadImageIntoTexture(formattedTexture);

                    //check to make sure the sprite isn't null
                    tk2dSprite instanceSprite = instance.GetComponentInChildren<tk2dSprite>();
                    if (instanceSprite != null) {

                        tk2dSpriteCollectionData promoSpriteData = tk2dSpriteCollectionData.CreateFromTexture(formattedTexture, tk2dSpriteCollectionSize.PixelsPerMeter(32),
                        new string[]{ "Image" }, 
                        new Rect[]{ new Rect(0, 0, formattedTexture.width, formattedTexture.height) }, 
                        new Vector2[]{ new Vector2(formattedTexture.width / 2f, formattedTexture.height / 2f) }
                        );
                        instanceSprite.SetSprite(promoSpriteData,"Image");
                        if (saveMachineImg) {
                            // Gives a later Start the texture it requires; if this download fails
                            // the record keeps a null ImageData and Start builds nothing.
                            s_LastMachineInCarousel.ImageData = formattedTexture;
                        }
                    } else {
                        Debug.LogWarning("null sprite reference in carousel item, destroying item");
                        Destroy(instance);
                        continue;
                    }

                }
                else 
                {
                    Debug.LogWarning("Error loading carousel image: " + image);
                    if (item.CarouselType != CarouselType.RateApp) {  //a missing rate app image is ok. others are not.
                        Destroy(instance);
                        continue;
                    }

                }
            }
           
            // Non-image based carousel items 
            else if (item.CarouselType != CarouselType.RateApp && item.CarouselType != CarouselType.CrossPromo) { 
                // Only RateApp and CrossPromo cards may lack an ImageURL.
                Debug.LogWarning("Missing carousel image url");
                Destroy(instance);
                continue;
            }

            // Initially disable until the carousel scrolls to this card
            instance.GetComponent<BoxCollider>().enabled = false;
           
            //disable box colliders on children
            BoxCollider[] children = instance.GetAllComponentsInChildren<BoxCollider>();
            foreach( var box in children ) {
                box.enabled = false; 
            }

            // Only cards that passed every check reach the list.
            Cards.Add(instance);
            positionOffset += Spacing;
           
        }
        
        if (Cards.Count > 0 && ScrollArea != null) {

            // Stops a cycle left over from an earlier Populate, so two timers never advance the
            // same cards.
            if (CarouselCoroutine != null) {
                StopCoroutine(CarouselCoroutine);
                CarouselCoroutine = null;
            }

            // positionOffset starts at Spacing, so this holds whenever Spacing is positive.
            if (positionOffset > 0) {
                CarouselCoroutine = StartCarousel();
                StartCoroutine(CarouselCoroutine);
            }
        }
    }

    /// <summary>
    /// After Shuffle, InitialBanner goes in at index 0; the prebuilt machine banner then goes in
    /// ahead of it if its machine still has a card.
    /// </summary>
    IEnumerator StartCarousel() {

        if (Cards.Count > 0) {
            
            Cards.Shuffle();
            if (InitialBanner != null) {
                Cards.Insert(0, InitialBanner);
                InitialBanner.transform.parent = ScrollArea.contentContainer.transform;
            }
            
            if (m_InitialMachineBanner) {
                foreach(var card in Cards) {
                    var possibleMachineCard = card.GetComponent<MachineCarouselLogic>();
                    // The list is changed inside foreach, which only works because break leaves
                    // the loop at once; continuing would make the enumerator throw.
                    if (possibleMachineCard != null && possibleMachineCard.machineName == m_InitialMachineBanner.GetComponent<MachineCarouselLogic>().machineName) {
                        // With [InitialBanner, A, M, B] and a banner for M, the result is [banner,
                        // InitialBanner, A, B].
                        Cards.Remove(card);
                        Destroy(card);
                        Cards.Insert(0, m_InitialMachineBanner);
                        break;
                    }
                }
                // A remembered machine that no card shows any more is not shown either.
                if (!Cards.Contains(m_InitialMachineBanner)) {
                    Destroy(m_InitialMachineBanner);
                }
            }

            //Set the cards on the card position
            for (int i = 0; i < Cards.Count; i++) {
                // With the default Spacing, 5 cards sit at 0, 18, 36, 54 and 72, and ContentLength
                // becomes 90.
                Cards[i].transform.localPosition = new Vector3(Spacing * i, 0f, 0f);
            }

            ScrollArea.ContentLength = Cards.Count * Spacing;

            // The first card gets a full DisplayDuration before the first advance.
            yield return new WaitForSeconds((float)DisplayDuration.TotalSeconds);

            TryAdvancePage(1);
        }
        
        // Also reached with no cards; the loop then runs, and TryAdvancePage returns early on an
        // empty list.
        yield return UpdateCarousel();

    }
    

    /// <summary>
    /// Checks every DisplayDuration and advances only if the last advance is at least that old, so
    /// a recent advance postpones the automatic one.
    /// </summary>
    IEnumerator UpdateCarousel() {
       
        while (true) {

            yield return new WaitForSeconds((float)DisplayDuration.TotalSeconds);

            if (DateTime.Now - LastAdvanced >= DisplayDuration) {
                TryAdvancePage(1);
            }
        }
    }

    /// <summary>
    /// Scrolls one page in the given direction, wrapping at either end; it is the only method that
    /// sets LastAdvanced and sets IsScrolling.
    /// </summary>
    void TryAdvancePage(int direction) {

        if (IsScrolling) {
            return;
        }

        if (Cards == null || Cards.Count == 0 || ScrollArea == null) {
            return;
        }

        Transform contentContainer = ScrollArea.contentContainer.transform;
        // Page index from the container offset: x = -18 with PageSize 18 gives page 1.
        int curPage = (int)Mathf.Round(-contentContainer.localPosition.x / ScrollArea.PageSize);
        int targetPage = curPage + direction;
        // Wraps at both ends: with 4 cards, page 3 + 1 becomes 0 and page 0 - 1 becomes 3.
        if (targetPage >= Cards.Count) {
            targetPage = 0;
        }
        if (targetPage < 0) {
            targetPage = Cards.Count - 1;
        }

        // Disable colliders while animating
        Cards[curPage].GetComponent<BoxCollider>().enabled = false;

        //disable box colliders on children
        BoxCollider[] children = Cards[curPage].GetAllComponentsInChildren<BoxCollider>();
        foreach( var box in children ) {
            box.enabled = false; 
        }
        
        LastAdvanced = DateTime.Now;
        IsScrolling = true;
        Vector3 targetPos = new Vector3(-targetPage * ScrollArea.PageSize, contentContainer.localPosition.y, contentContainer.localPosition.z);
        // A 0.2-second tween of the container; the target card's colliders come back only when it
        // finishes, and LoopCarousel then rotates the list.
        Holoville.HOTween.HOTween.To(contentContainer, 0.2f, new Holoville.HOTween.TweenParms().Prop("localPosition", targetPos).OnComplete(
            () => {
                Cards[targetPage].GetComponent<BoxCollider>().enabled = true;
                BoxCollider[] childrenOnComplete = Cards[targetPage].GetAllComponentsInChildren<BoxCollider>();
                foreach( var box in childrenOnComplete ) {
                    box.enabled = true; 
                }
                LoopCarousel();
        }));

        // The view event's source is the GameObject's string form, unlike the click event, which
        // uses the prefab name.
        StatsManager.Instance.LogEvent("LobbyBannerView", new Dictionary<string, object>()
        {
            {"source", Cards[targetPage].ToString()},
        });
    }
    
    /// <summary>
    /// Moves the first card to the end, then shifts every card and the container by one Spacing.
    /// The visible card stays in place, and the current page index stays small however many times
    /// the carousel loops. For example, with 3 cards at 0, 18 and 36, card 0 moves to 54, then
    /// everything shifts to 0, 18 and 36 with the container moved +18. After a wrap back to page 0
    /// the first card is the one shown, so nothing moves.
    /// </summary>
    void LoopCarousel() {
        // Cleared first, so the next advance is accepted even when no rotation is needed.
        IsScrolling = false;
        if (Cards.Count > 1 && ScrollArea.contentContainer.transform.localPosition.x < 0) 
        {
            // Move the first card to the end
            Cards[0].transform.localPosition = new Vector3(ScrollArea.ContentLength, Cards[0].transform.localPosition.y, Cards[0].transform.localPosition.z);
            Cards.Add(Cards[0]);
            Cards.RemoveAt(0);

            // Shift the overall scroll position 
            var newPos = ScrollArea.contentContainer.transform.localPosition;
            newPos.x += Spacing;
            ScrollArea.contentContainer.transform.localPosition = newPos;
            foreach (var card in Cards) {
                var cardPos = card.transform.localPosition;
                cardPos.x -= Spacing;
                card.transform.localPosition = cardPos;
            }
        }
    }
    
    //Helper Methods

    void AddStats(string s, tk2dUIItem button) {
        // Adds a click handler that logs LobbyBannerClick with s as its source; each call adds
        // another handler, so a button passed twice logs twice. StatsManager.Instance is checked
        // at click time.
        if (button != null) {
            button.OnClick += () => {
                if(StatsManager.Instance != null) 
                {
                    StatsManager.Instance.LogEvent("LobbyBannerClick", new Dictionary<string, object>()
                    {
                        {"source", s},
                    });
                    Debug.Log("clicked "+s);
                }
            };
        }
    }
}
