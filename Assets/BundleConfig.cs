using System.Collections.Generic;
using Engine;

/// <summary>
/// The lobby's machines and lobbies, the ad placements and throttles, gifts and lobby card colours,
/// as loaded from the game config.
/// </summary>
public class BundleConfig
{
	public List<BundleDescription> Bundles { get; set; } = new List<BundleDescription>();

	/// <summary>
	/// Lobby n is at index n - 1.
	/// </summary>
	public List<LobbyConfig> Lobbies { get; set; } = new List<LobbyConfig>();

	/// <summary>
	/// By platform name (Engine.Platform).
	/// </summary>
	public Dictionary<string, List<AdPlacement>> AdPlacements { get; set; } = new Dictionary<string, List<AdPlacement>>();

	public List<AdThrottle> AdThrottles { get; set; } = new List<AdThrottle>();
	public List<Resource> Gifts { get; set; } = new List<Resource>();
	public List<LobbyCardColor> LobbyCardColors { get; set; } = new List<LobbyCardColor>();

	/// <summary>
	/// The platform's placements; empty when it has none.
	/// </summary>
	public List<AdPlacement> GetAdPlacements(Platform platform)
	{
		List<AdPlacement> placements;
		return AdPlacements.TryGetValue(platform.ToString(), out placements) ? placements : new List<AdPlacement>();
	}

	/// <summary>
	/// A copy of the named gift; an unknown gift has a count of 0.
	/// </summary>
	public Resource GetGift(string name)
	{
		Resource gift = Gifts.Find(g => g.Name == name);
		return gift != null ? gift.DeepCopy() : new Resource { Name = name, Count = 0 };
	}

	/// <summary>
	/// Null when there is no lobby with that number.
	/// </summary>
	public LobbyConfig GetLobbyConfig(int lobby)
	{
		return lobby >= 1 && lobby <= Lobbies.Count ? Lobbies[lobby - 1] : null;
	}
}
