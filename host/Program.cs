/*
 * Builds the game's scenes and prefabs as object trees made in code, loads the boot scene, then
 * drives the running game from standard input, one command per line. Scenes are registered by name
 * with the method that builds them, and prefabs under resource paths the scene builders load, so
 * registration must precede the first LoadScene. Bind fills a component's public fields by
 * reflection with child objects named after them.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Payments;
using UnityEngine;

/// <summary>
/// Does the engine's part: registers the game's scenes and prefabs, built in code with blank
/// placeholder art, loads the boot scene and runs frames as the typed commands ask.
/// </summary>
public static class Program
{
    /// <summary>
    /// The same number of frames runs after loading Boot and after each click, so the game has
    /// moved on by that much before the next command is read.
    /// </summary>
    private const int FramesPerClick = 30;

    public static void Main()
    {
        // Registration comes first: LoadScene can only find Boot once its builder is registered,
        // and later scenes load prefabs registered here.
        RegisterScenesAndPrefabs();
        Runtime.LoadScene("Boot");
        Runtime.RunFrames(FramesPerClick);
        // The screen is printed once here; afterwards only the screen command prints it, clicks
        // and frames do not.
        Console.Write(Runtime.DumpScreen());

        string line;
        // The loop ends at end of input, when ReadLine returns null, as well as on quit.
        while ((line = Console.ReadLine()) != null)
        {
            // At most two parts, so a name may hold spaces: 'click Spin Button' looks up 'Spin
            // Button'.
            string[] words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "click":
                    GameObject target = Runtime.Find(argument);
                    tk2dUIItem button = target == null ? null : target.GetComponent<tk2dUIItem>();
                    // A name not found, or an object with no tk2dUIItem, prints this message and
                    // runs no frames.
                    if (button == null)
                    {
                        Console.WriteLine("No active button named '" + argument + "'.");
                        break;
                    }
                    button.SimulateClick();
                    Runtime.RunFrames(FramesPerClick);
                    break;
                case "frames":
                    int count;
                    // A missing or non-numeric count runs one frame: 'frames' and 'frames x' each
                    // run 1.
                    Runtime.RunFrames(int.TryParse(argument, out count) ? count : 1);
                    break;
                case "screen":
                    Console.Write(Runtime.DumpScreen());
                    break;
                case "quit":
                    return;
                // A blank or all-space line trims to an empty first word and is skipped without
                // the help text.
                case "":
                    break;
                default:
                    Console.WriteLine("Commands: click <object name>, frames <count>, screen, quit.");
                    break;
            }
        }
    }

    // The tests open the same scenes.
    public static void RegisterScenesAndPrefabs()
    {
        Runtime.RegisterScene("Boot", BuildBootScene);
        Runtime.RegisterScene("Lobby1", BuildLobbyScene);
        Runtime.RegisterScene(SlotLoader.MachineScene, BuildMachineScene);
        RegisterPrefabs();
    }

    private static void BuildBootScene()
    {
        Add<AdmobCustomEventListener>("AdmobCustomEventListener");
        Add<Boot>("Boot");
    }

    private static void BuildLobbyScene()
    {
        // The card art holds a sprite for every bundle of the config, ComingSoon included.
        string[] cards = RemoteConfig.BundleConfig.Bundles.Select(b => b.Name).ToArray();
        // One 1x1 texture backs a sprite for each bundle name, each covering the whole texture
        // with a zero anchor; the name, rect and anchor arrays line up by index.
        LobbyLogic.LobbyCardData = tk2dSpriteCollectionData.CreateFromTexture(new Texture2D(1, 1, TextureFormat.RGB24, false),
            tk2dSpriteCollectionSize.PixelsPerMeter(32), cards, cards.Select(c => new Rect(0, 0, 1, 1)).ToArray(), cards.Select(c => new Vector2(0, 0)).ToArray());

        BuildUI();
        Add<GUIText>("ConfigLabel").gameObject.AddComponent<ConfigTracker>();

        LobbyCarousel carousel = Add<LobbyCarousel>("Carousel");
        carousel.ScrollArea = Add<tk2dUIScrollableArea>("CarouselArea", carousel);
        // The scroll area sits under the carousel and its new Pages container under the scroll
        // area; PageSize copies the carousel's Spacing as it stands here.
        carousel.ScrollArea.contentContainer = new GameObject("Pages");
        carousel.ScrollArea.contentContainer.transform.parent = carousel.ScrollArea.transform;
        carousel.ScrollArea.PageSize = carousel.Spacing;

        // Each listed name becomes a child of the Lobby object, set into the LobbyLogic field of
        // that name.
        LobbyLogic lobby = Bind(Add<LobbyLogic>("Lobby"), "MapScroll", "ScrollLeftButton", "ScrollRightButton", "LevelUI", "CreditView",
            "MenuButton", "MuteButton", "MuteOnSprite", "MuteOffSprite", "CrossPromoSprite", "ModalBG", "ModNotif", "Music");
        // Made by hand because Bind only puts children directly under its owner; this goes under
        // MapScroll as its content container.
        lobby.MapContent = new GameObject("MapContent");
        lobby.MapContent.transform.parent = lobby.MapScroll.transform;
        lobby.MapScroll.contentContainer = lobby.MapContent;
        lobby.Cards = new System.Collections.Generic.List<MapCard>();
        // These loads find what RegisterPrefabs registered under the Lobby/ paths, so prefabs must
        // be registered before this scene is built.
        lobby.MapCardPrefab = Resources.Load<GameObject>("Lobby/MapCard").GetComponent<MapCard>();
        lobby.MapDotPrefab = Resources.Load<GameObject>("Lobby/MapDot").GetComponent<MapDot>();
        lobby.NextLobbyButton = Resources.Load<GameObject>("Lobby/NextLobbyButton").GetComponent<tk2dUIItem>();
        lobby.LastLobbyButton = Resources.Load<GameObject>("Lobby/LastLobbyButton").GetComponent<tk2dUIItem>();
        lobby.WelcomeAudio = new AudioClip();
        lobby.BonusReadyAudio = new AudioClip();
        Bind(lobby.LevelUI, "LevelText", "ProgressBar");
        Bind(lobby.CreditView, "CreditsText");
        Add<tk2dSlicedSprite>("Chrome", lobby.MuteButton);
        lobby.CrossPromoSprite.gameObject.AddComponent<tk2dSprite>();
        lobby.CrossPromoSprite.gameObject.SetActive(false);
        Bind(lobby.ModNotif, "Text", "CloseButton").gameObject.SetActive(false);
        lobby.ModalBG.SetActive(false);
    }

    // The machine screen that a lobby card opens: the machine's view and its own UI.
    private static void BuildMachineScene()
    {
        BuildUI();
        GameLogic root = Add<GameLogic>("Machine");
        SimpleMachineView view = root.gameObject.AddComponent<SimpleMachineView>();
        view.Root = root;
        BaseMachineSpecificUI machineUI = Bind(Add<BaseMachineSpecificUI>("MachineUI"), "CreditsText", "BetText", "ChallengeText", "ProgressivePanel", "ProgressiveText", "Toaster", "ToasterText");
        // ToasterText is moved under Toaster, so hiding Toaster hides the text with it.
        machineUI.ToasterText.transform.parent = machineUI.Toaster.transform;
        machineUI.Toaster.SetActive(false);
        view.SpinButton = Add<tk2dUIItem>("SpinButton", machineUI);
    }

    private static void BuildUI()
    {
        UILogic ui = Add<UILogic>("UI");
        ui.Camera = Add<Camera>("UICamera", ui);
    }

    private static void RegisterPrefabs()
    {
        DownloadableLobbyCard card = Prefab<DownloadableLobbyCard>("Lobby/MapCard", "MapCard", "DescriptionText", "HeaderSprite", "Background", "ProgressiveBackground", "PlayButton", "DownloadProgress");
        card.DownloadProgress.gameObject.SetActive(false);
        Prefab<MapDot>("Lobby/MapDot", "MapDot");
        foreach (string name in new[] { "NextLobbyButton", "LastLobbyButton" })
        {
            // Prefab returns the button component, which Add takes as parent; each arrow button
            // thus gets an inactive ProgressBar child.
            Add<tk2dUIProgressBar>("ProgressBar", Prefab<tk2dUIItem>("Lobby/" + name, name)).gameObject.SetActive(false);
        }
        foreach (string name in new[] { "Lobby1BG", "Lobby2BG" })
        {
            Prefab<AudioSource>(name, name);
        }

        Prefab<MenuDialog>("MenuDialog", "MenuDialog", "MusicButton", "SoundButton", "CloseButton", "MusicText", "SoundText");
        Prefab<PurchaseDialog>("PurchaseDialog", "PurchaseDialog", "CloseButton", "BuyButtons", "CreditAmount", "Price");
        SaleDialog saleDialog = Prefab<SaleDialog>("SaleDialog", "SaleDialog", "scaleRoot", "PercentageDiscount", "EndsInText", "SaleTimer", "CloseButton", "SaleText",
            "PurchaseButtons", "CreditAmount", "WasCost", "VIPPointText");
        // PurchaseButtons is an array field, so Bind made three buttons, PurchaseButtons0 to
        // PurchaseButtons2; each gets a GenericButton bound to its own Label child.
        foreach (tk2dUIItem button in saleDialog.PurchaseButtons)
        {
            Bind(button.gameObject.AddComponent<GenericButton>(), "Label");
        }
        Prefab<SpecialOfferDialog>("SpecialOfferDialog", "SpecialOfferDialog", "scaleRoot", "PercentageDiscount", "PercentageDiscountShadow", "CloseButton", "PurchaseButton",
            "CreditAmount", "WasDollarCost", "WasCentCost", "NowDollarCost", "NowCentCost");
        Prefab<VIPMemberDialog>("VIPMemberDialog", "VIPMemberDialog", "TierName", "DailyBonus", "CreditPurchases", "NewTierBadge", "CloseButton");
        Prefab<NetworkIssuesDialog>("NetworkIssuesDialog", "NetworkIssuesDialog", "CloseButton");
        Prefab<ChallengeDialog>("ChallengeDialog", "ChallengeDialog", "TitleText", "BodyText", "CloseButton");
        SimpleProgressiveBetDialog betDialog = Prefab<SimpleProgressiveBetDialog>("SimpleProgressiveBetDialog", "SimpleProgressiveBetDialog", "QualifyingBtn", "NonQualifyingBtn", "GrandJackpotText");
        Add<tk2dTextMesh>("BetText", betDialog.QualifyingBtn);
        Add<tk2dTextMesh>("BetText", betDialog.NonQualifyingBtn);
        PurchaseExecutor executor = Prefab<PurchaseExecutor>("PurchaseExecutor", "PurchaseExecutor", "MessageDialog", "CelebrationDialog");
        Bind(executor.MessageDialog, "Message", "CloseButton");
        Bind(executor.CelebrationDialog, "CreditsText", "VIPPointsText", "CloseButton");

        // The lobby carousel's banners, by the Prefab names in config.txt: a button showing one image.
        Banner<MachineCarouselLogic>("MachineBanner");
        Banner<PurchaseCarouselLogic>("PurchaseBanner");
        Banner<CarouselCrossPromoLogic>("CrossPromoBanner");
        SaleLobbyLogic sale = Banner<SaleLobbyLogic>("SaleBanner");
        sale.SaleButton = sale.GetComponent<tk2dUIItem>();
        Banner<tk2dUIItem>("ChallengeBanner");
        Banner<tk2dUIItem>("RateAppBanner");
        Banner<tk2dUIItem>("NextLevelBanner");

        foreach (string sound in new[] { "CreditsRollUp", "PayoutSound", "Diamonds_Collect" })
        {
            Runtime.RegisterResource("Audio/" + sound, new AudioClip());
        }
    }

    // A new object holding a T, under parent or at the top of the scene.
    private static T Add<T>(string name, Component parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go.AddComponent<T>();
    }

    // A prefab registered under path: an object holding a T, kept out of the scene, with its fields bound.
    private static T Prefab<T>(string path, string name, params string[] fields) where T : Component
    {
        var go = new GameObject(name);
        Runtime.RegisterResource(path, go);
        return Bind(go.AddComponent<T>(), fields);
    }

    private static T Banner<T>(string name) where T : Component
    {
        // Every banner is a tk2dUIItem prefab under CarouselPrefabs/<name>, with a BoxCollider and
        // an Image child holding a tk2dSprite.
        GameObject banner = Prefab<tk2dUIItem>("CarouselPrefabs/" + name, name).gameObject;
        banner.AddComponent<BoxCollider>();
        Add<tk2dSprite>("Image", banner.transform);
        // When T is tk2dUIItem the existing component is returned; any other T is added beside it,
        // so SaleBanner holds both a tk2dUIItem and a SaleLobbyLogic.
        return banner.GetComponent<T>() ?? banner.AddComponent<T>();
    }

    // Gives each named field of the owner a child object of its own name holding the field's type;
    // an array field gets three, numbered. The tests bind their dialog prefabs with it too.
    public static T Bind<T>(T owner, params string[] fields) where T : Component
    {
        foreach (string name in fields)
        {
            // GetField finds public fields only; any other name leaves field null and the next
            // line throws, so each name must match a public field of the owner's runtime type.
            FieldInfo field = owner.GetType().GetField(name);
            if (!field.FieldType.IsArray)
            {
                field.SetValue(owner, Child(owner, name, field.FieldType));
                continue;
            }
            // An array always gets three elements named after the field plus the index, so a field
            // X gets children X0, X1 and X2.
            Array children = Array.CreateInstance(field.FieldType.GetElementType(), 3);
            for (int i = 0; i < children.Length; i++)
            {
                children.SetValue(Child(owner, name + i, field.FieldType.GetElementType()), i);
            }
            field.SetValue(owner, children);
        }
        return owner;
    }

    private static object Child(Component owner, string name, Type type)
    {
        var child = new GameObject(name);
        child.transform.parent = owner.transform;
        // GameObject and Transform cannot be added as components, so the child itself or its
        // transform is returned.
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            return type == typeof(GameObject) ? child : child.transform;
        }
        // Any other type is known only at run time, so the generic AddComponent is built for it by
        // reflection and invoked on the child, returning the new component.
        return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(child, null);
    }
}
