/*
 * Tests the lobby carousel in two stages: parsing its config entries and building pages in the
 * lobby scene. Entries are built with Item, Data and MinLevel as the dictionaries the parser
 * takes. The parsed items replace LobbyCarouselManager's list, and ReloadLobby rebuilds the pages
 * from them. Other tests open the lobby with the shipped config and check page positions over
 * time, the shipped banners, and what the sale and purchase banners open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Lobby.LobbyTestSupport;

namespace Game.Tests.Game.Lobby
{
    public class LobbyCarouselTests
    {
        // A shipped placeholder banner image.
        private const string Image = "file://Data/Carousel/Sale.png";

        [Fact]
        public void ParseLobbyCarouselSkipsUnknownTypesAndBadEntriesAndReadsConditions()
        {
            // Console output is captured so the warning about an unknown type can be checked.
            string log = GameTestSupport.Logged(() => LobbyCarouselManager.Instance.ParseLobbyCarousel(new List<object>
            {
                Item("Machine", "MachineBanner", Data(("MachineName", "Cherries")), MinLevel(5)),
                Item("Jackpot", "JackpotBanner", Data()),
                Data(("Prefab", "NextLevelBanner")),
                "RateApp",
                Item("CrossPromo", "CrossPromoBanner", Data()),
            }));

            List<LobbyCarouselItem> items = LobbyCarouselManager.Instance.LobbyCarouselItems;
            // The Jackpot type is unknown, and the entry without a Type and the plain string are
            // dropped. The Machine and CrossPromo entries survive in their original order.
            Assert.Equal(new[] { CarouselType.Machine, CarouselType.CrossPromo }, items.Select(i => i.CarouselType));
            Assert.Equal("MachineBanner", items[0].CarouselPrefab);
            Assert.Equal("Cherries", items[0].Data["MachineName"]);
            Condition level = Assert.Single(items[0].Conditions);
            Assert.Equal("Level", level.Key);
            // MinLevel passes 5 as a double, and the parsed condition's Min still compares equal
            // to 5.
            Assert.Equal(5, level.Min);
            Assert.Empty(items[1].Conditions);
            Assert.Contains("Unknown LobbyCarousel type Jackpot", log);
        }

        [Fact]
        public void CarouselBuildsPagesFromItemsWhoseConditionsHoldAndDropsARememberedMachineWithoutACard()
        {
            // The shipped carousel's machine, Diamonds, is remembered: the scene opens with its banner.
            OpenLobby();
            // Of the two Machine items, only the Cherries one gets a page, since Treasure has no
            // card in the user's lobby. NextLevel needs level 5, and the Generic item yields no
            // page.
            LobbyCarouselManager.Instance.ParseLobbyCarousel(new List<object>
            {
                Item("Machine", "MachineBanner", Data(("ImageURL", Image), ("MachineName", "Cherries"), ("FriendlyName", "Cherry Charm"))),
                Item("Machine", "MachineBanner", Data(("ImageURL", Image), ("MachineName", "Treasure"), ("FriendlyName", "Treasure Cove"))),
                Item("Purchase", "PurchaseBanner", Data(("ImageURL", Image), ("PackageName", "credits_499"))),
                Item("Sales", "SaleBanner", Data(("ImageURL", Image))),
                Item("Challenges", "ChallengeBanner", Data(("ImageURL", Image))),
                Item("CrossPromo", "CrossPromoBanner", Data()),
                Item("RateApp", "RateAppBanner", Data(("ImageURL", "https://assets.example/rate.png"))),
                Item("NextLevel", "NextLevelBanner", Data(("ImageURL", Image)), MinLevel(5)),
                Item("Generic", "NextLevelBanner", Data()),
            });
            // Pages are built when the scene loads, so the lobby has to be reloaded to show the
            // newly parsed items.
            ReloadLobby();

            var expected = new List<string> { "ChallengeBanner", "CrossPromoBanner", "MachineBanner", "PurchaseBanner", "RateAppBanner" };
            // The sale banner appears only while a sale is active.
            if (SaleManager.Instance.ActiveSale != null)
            {
                expected.Add("SaleBanner");
            }
            Transform pages = Runtime.Find("Pages").transform;
            // Both lists are sorted before comparing, because the carousel shuffles its pages.
            Assert.Equal(expected.Select(n => n + "(Clone)").OrderBy(n => n),
                Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i).name).OrderBy(n => n));
            Assert.Equal("Cherries", UnityEngine.Object.FindObjectOfType<MachineCarouselLogic>().machineName);
            Assert.Equal("credits_499", UnityEngine.Object.FindObjectOfType<PurchaseCarouselLogic>().PurchasePackage.Name);
            // The local image loads, and its sprite shows on an Image object.
            Assert.Contains("Image  \"sprite: Image\"", Shown("Image"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CarouselPagesAdvanceByThemselvesAndLoop(bool fromTheLastPage)
        {
            OpenLobby();
            LobbyCarouselManager.Instance.ParseLobbyCarousel(new List<object>
            {
                Item("Challenges", "ChallengeBanner", Data(("ImageURL", Image))),
                Item("RateApp", "RateAppBanner", Data(("ImageURL", Image))),
            });
            ReloadLobby();
            // The pages are shuffled: the one at 0 shows first, the other waits one page on.
            GameObject[] banners = { Runtime.Find("ChallengeBanner(Clone)"), Runtime.Find("RateAppBanner(Clone)") };
            // Pages sit 18 units apart: the one shown is at x 0 and the other is at x 18.
            GameObject shown = banners.Single(b => b.transform.localPosition.x == 0f);
            GameObject next = banners.Single(b => b != shown);
            Assert.Equal(18f, next.transform.localPosition.x);
            // Only the page in view takes clicks.
            Assert.False(next.GetComponent<BoxCollider>().enabled);
            if (fromTheLastPage)
            {
                // Dragged to the last page, the carousel wraps to the first, which stays in view.
                Runtime.Find("Pages").transform.localPosition = new Vector3(-18f, 0f, 0f);
                (shown, next) = (next, shown);
            }

            // After 12.5 seconds the carousel has turned one page. The container is back at 0, the
            // two pages have swapped slots, and the newly shown page takes clicks.
            Runtime.RunFor(12.5f);
            Assert.Equal(0f, Runtime.Find("Pages").transform.localPosition.x);
            Assert.Equal(0f, next.transform.localPosition.x);
            Assert.Equal(18f, shown.transform.localPosition.x);
            Assert.True(next.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void TheShippedCarouselShowsItsBannersAndTheSaleRunsForYears()
        {
            // Started from another folder, as `dotnet run --project host` is.
            string folder = Directory.GetCurrentDirectory();
            // The current directory belongs to the whole process, so it is restored in finally.
            // This run checks that the lobby finds its shipped data from any folder.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                OpenLobby();
            }
            finally
            {
                Directory.SetCurrentDirectory(folder);
            }
            Transform pages = Runtime.Find("Pages").transform;
            Assert.Equal(new[] { "ChallengeBanner", "CrossPromoBanner", "MachineBanner", "NextLevelBanner", "PurchaseBanner", "RateAppBanner", "SaleBanner" },
                Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i).name.Replace("(Clone)", "")).OrderBy(n => n));
            // All seven shipped banners show the loaded image.
            Assert.Equal(7, Shown("Image").Count(l => l == "Image  \"sprite: Image\""));
            // The shipped sale must end more than five years from now.
            Assert.True(SaleManager.Instance.ActiveSale.End > DateTime.UtcNow.AddYears(5));
        }

        [Fact]
        public void TheSaleBannerOpensTheSaleAndThePurchaseBannerAnswersUnpaidThenOffersTheComeBackOffer()
        {
            OpenLobby();
            // Passing true enables the banner's collider, as if the carousel had turned to it.
            Click("SaleBanner(Clone)", true);
            SaleDialog sale = UnityEngine.Object.FindObjectOfType<SaleDialog>();
            Assert.Equal("25%", sale.PercentageDiscount.text);
            Assert.Equal(new[] { "30,000", "80,000", "200,000" }, sale.CreditAmount.Select(t => t.text));
            Assert.Equal(new[] { "$1.49", "$3.74", "$7.49" }, sale.PurchaseButtons.Select(b => b.GetComponent<GenericButton>().Label.text));
            sale.CloseButton.SimulateClick();

            Click("PurchaseBanner(Clone)", true);
            // GameTestSupport.Start makes purchases fail, so the purchase banner shows a failure
            // message and credits stay at 100000.
            Assert.Equal(new[] { "Message  \"The purchase of slots.credits.499 could not be completed.\"" }, Shown("Message"));
            Assert.Equal(100000, UserManager.Instance.User.Credits);
            // Closing the failure message leads on to the come-back special offer.
            Click("CloseButton");
            SpecialOfferDialog offer = UnityEngine.Object.FindObjectOfType<SpecialOfferDialog>();
            Assert.Equal(("70", "150,000", "$2"), (offer.PercentageDiscount.text, offer.CreditAmount.text, offer.NowDollarCost.text));
        }

        private static Dictionary<string, object> Item(string type, string prefab, Dictionary<string, object> data, params object[] conditions)
        {
            // Conditions is added only when some are given, so entries without the key are also
            // tested. The CrossPromo check relies on this.
            var item = new Dictionary<string, object> { { "Type", type }, { "Prefab", prefab }, { "Data", data } };
            if (conditions.Length > 0)
            {
                item["Conditions"] = conditions.ToList();
            }
            return item;
        }

        private static Dictionary<string, object> Data(params (string Key, object Value)[] entries)
        {
            // ToDictionary throws on duplicate keys, so each key may appear only once.
            return entries.ToDictionary(e => e.Key, e => e.Value);
        }

        private static Dictionary<string, object> MinLevel(double level)
        {
            // Only a Min bound is set on the Level key.
            return new Dictionary<string, object> { { "Key", "Level" }, { "Min", level } };
        }
    }
}
