/*
 * Turns the lobby carousel section of parsed config data into LobbyCarouselItem objects held by a
 * shared manager that is created on first access. ParseLobbyCarousel replaces the whole list on
 * every call, and each entry that fails to parse is logged and left out, while the rest still
 * load.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Engine;

public class LobbyCarouselItem {

    public CarouselType CarouselType { get; set; }
    public List<Condition> Conditions { get; set; }
    public string CarouselPrefab { get; set; }
    /// <summary>
    /// Extra per-type settings read by LobbyCarousel, such as ImageURL, MachineName, FriendlyName
    /// or PackageName.
    /// </summary>
    public Dictionary<string, object> Data { get; set; }
}


public class LobbyCarouselManager {
    protected static LobbyCarouselManager instance = null;
    public static LobbyCarouselManager Instance {
        get {
            if (instance == null) {
                instance = new LobbyCarouselManager();
            }
            return instance;
        }
    }

    public List<LobbyCarouselItem> LobbyCarouselItems { get; private set; }

    public LobbyCarouselManager() {
        LobbyCarouselItems = new List<LobbyCarouselItem>();
    }

    public void ParseLobbyCarousel(List<object> lobbyCarouselData) {
        // Each entry needs a Type that Enum.Parse accepts for CarouselType, plus Prefab and Data
        // keys; a missing key, an unknown type or a non-dictionary entry throws inside the try and
        // is skipped.
        LobbyCarouselItems = new List<LobbyCarouselItem>();
        foreach (var carouselItemData in lobbyCarouselData) {

            var carouselItemDict = carouselItemData as Dictionary<string, object>;

            var carouselItem = new LobbyCarouselItem();

            string carouselTypeString = null;
            try {
                carouselTypeString = carouselItemDict["Type"] as string;
                CarouselType type = (CarouselType)Enum.Parse(typeof(CarouselType), carouselTypeString);
                carouselItem.CarouselType = type;

                // A missing Conditions key gives an empty list.
                carouselItem.Conditions = carouselItemDict.ContainsKey("Conditions") ? Condition.ParseConditions(carouselItemDict["Conditions"] as List<object>, string.Empty) : new List<Condition>();
                carouselItem.CarouselPrefab = carouselItemDict["Prefab"] as string;
                carouselItem.Data = carouselItemDict["Data"] as Dictionary<string, object>;

                LobbyCarouselItems.Add(carouselItem);

            }
            catch (Exception e) {
                Debug.LogError("Unknown LobbyCarousel type "+carouselTypeString+" found in config.txt. See CarouselType enum for valid entries. \n"+e.Message);

            }
        }
    }


}
