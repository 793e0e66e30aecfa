using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Game helpers: credit formatting, bets, lobby cards, and the platform and ad SDKs the build has.
/// </summary>
public static class Util
{
	public enum DecimalFormat
	{
		NoDecimals
	}

	public static string CreditFormat(double credits)
	{
		return Astro.Util.CreditFormat(credits);
	}

	/// <summary>
	/// Its one caller asks for whole credits, neither abbreviated nor signed.
	/// </summary>
	public static string CreditFormat(double credits, bool abbreviate, bool showPlus, DecimalFormat decimals)
	{
		return Astro.Util.CreditFormat(credits);
	}

	/// <summary>
	/// The machine's bets open at the level, or the game's when the machine has none.
	/// </summary>
	public static List<Bet> GetBets(int level, SlotConfig config)
	{
		List<Bet> bets = config.GetBetsForLevel(level);
		return bets.Count > 0 ? bets : GameConfig.Instance.GetBetsForLevel(level);
	}

	/// <summary>
	/// The machine cards of the lobby on screen; none outside the lobby.
	/// </summary>
	public static List<MapCard> FindAllLobbyCards()
	{
		LobbyLogic lobby = UnityEngine.Object.FindObjectOfType<LobbyLogic>();
		return lobby != null && lobby.Cards != null ? lobby.Cards : new List<MapCard>();
	}

	/// <summary>
	/// A copy of the prefab under the parent, keeping the prefab's local position and scale.
	/// </summary>
	public static GameObject InstantiateOnParent(GameObject prefab, Transform parent)
	{
		GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
		instance.transform.parent = parent;
		instance.transform.localPosition = prefab.transform.localPosition;
		instance.transform.localScale = prefab.transform.localScale;
		return instance;
	}

	/// <summary>
	/// The platform whose ad placements and store apply: the web build in a WebGL player, else
	/// the Android build, with its SDKs (Google billing, AdMob, Chartboost, AppLovin).
	/// </summary>
	public static Platform GetPromoPlatform()
	{
		return Application.platform == RuntimePlatform.WebGLPlayer ? Platform.WebGL : Platform.Android;
	}

	// The mobile ad SDKs are in the app builds; the web build shows Lifestreet ads in its page.
	public static bool HasChartboost()
	{
		return !IsWebBuild();
	}

	public static bool HasApplovin()
	{
		return !IsWebBuild();
	}

	public static bool HasAdMobAds()
	{
		return !IsWebBuild();
	}

	public static bool HasAmazonAds()
	{
		return GetPromoPlatform() == Platform.Amazon;
	}

	public static bool HasLifestreetAds()
	{
		return IsWebBuild();
	}

	private static bool IsWebBuild()
	{
		Platform platform = GetPromoPlatform();
		return platform == Platform.Web || platform == Platform.WebGL;
	}
}
