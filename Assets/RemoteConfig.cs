using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Engine;
using UnityEngine;

// The game config, config.txt: one JSON object. Every section may be left out.
//   "Version": a number, shown as LastLoadedVersion.
//   "GameConfig": Engine.GameConfig's properties: Levels, Bets, MachineLevels, Achievements,
//       AchievementGroupRewards, ProgressiveJackpotConfigs, ManagedGameConfig.
//   "StartingUser": a new user, in the user's save format (UserManager), e.g. Credits,
//       CurrentLobby, DailyBonusMinuteDuration.
//   "BundleConfig": BundleConfig's properties (Bundles, Lobbies, AdPlacements by platform name,
//       AdThrottles, Gifts, LobbyCardColors), plus "LobbyCarousel", the list that
//       LobbyCarouselManager.ParseLobbyCarousel reads.
//   "Experiments": experiment name to variant.
//   "Challenges": the list that ChallengeManager.ParseChallenges reads; "CrossPromotion": the
//       entry that CrossPromotionManager.ParseCrossPromotion reads.
//   "PlatformConfigs": config type name (AdMobConfig, LifestreetConfig, GooglePaymentConfig,
//       SweepstakesConfig, ResourceConfig, VIPConfig) to that config's properties.
//   "Packages", "PackagePages", "PiggyBanks", "SpecialOffers", "Sales", "Incentives", "Stages":
//       what the purchase, piggy bank, offer, sale, incentive and stage managers parse.
// Enums are written by name. Sections that a manager parses arrive as Dictionary<string, object>,
// List<object>, string, double and bool.

/// <summary>
/// Loads the game config, from the web or from Data/config.txt beside the game, and hands its
/// sections to the classes that use them.
/// </summary>
public class RemoteConfig
{
	public const string CONFIG_URL = "https://config.example/slots/config.txt";

	public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "Data", "config.txt");

	private static readonly Type[] PlatformConfigTypes =
	{
		typeof(AdMobConfig), typeof(LifestreetConfig), typeof(GooglePaymentConfig),
		typeof(SweepstakesConfig), typeof(ResourceConfig), typeof(VIPConfig)
	};

	private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
	{
		Converters = { new JsonStringEnumConverter() }
	};

	/// <summary>
	/// "Web" or "Disk" once a config is loaded.
	/// </summary>
	public static string CONFIG_LOADED_FROM { get; private set; } = "None";
	public static int LastLoadedVersion { get; private set; }

	public static BundleConfig BundleConfig { get; private set; }
	public static Dictionary<string, int> Experiments { get; private set; } = new Dictionary<string, int>();

	/// <summary>
	/// The StartingUser section as JSON text, or null.
	/// </summary>
	public static string StartingUser { get; private set; }

	public bool Loaded { get; private set; }

	/// <summary>
	/// Set to drop the web load's result, e.g. once it has timed out.
	/// </summary>
	public bool CancelWebLoad { get; set; }

	public IEnumerator LoadFromWeb()
	{
		CancelWebLoad = false;
		using (WWW request = new WWW(CONFIG_URL))
		{
			// Polled, so that a timeout's cancel also ends a load that never answers.
			while (!request.isDone && !CancelWebLoad)
			{
				yield return null;
			}

			if (CancelWebLoad)
			{
				Debug.Log("The web config load was cancelled.");
			}
			else if (!string.IsNullOrEmpty(request.error))
			{
				Debug.Log("The config could not be loaded from the web: " + request.error);
			}
			else
			{
				Apply(request.text, "Web");
			}
		}
	}

	public void LoadFromDisk()
	{
		if (!File.Exists(ConfigPath))
		{
			Debug.LogError("There is no game config at " + ConfigPath);
			return;
		}
		Apply(File.ReadAllText(ConfigPath), "Disk");
	}

	private void Apply(string text, string source)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				JsonElement root = document.RootElement;
				JsonElement section;

				// The typed sections are all read before anything is replaced.
				GameConfig gameConfig = root.TryGetProperty("GameConfig", out section) ? section.Deserialize<GameConfig>(JsonOptions) : new GameConfig();
				string startingUser = root.TryGetProperty("StartingUser", out section) ? section.GetRawText() : null;
				var experiments = root.TryGetProperty("Experiments", out section) ? section.Deserialize<Dictionary<string, int>>(JsonOptions) : new Dictionary<string, int>();
				List<object> platformConfigs = root.TryGetProperty("PlatformConfigs", out section) ? ReadPlatformConfigs(section) : new List<object>();
				int version = root.TryGetProperty("Version", out section) ? section.GetInt32() : 0;

				BundleConfig bundleConfig = new BundleConfig();
				List<object> carousel = new List<object>();
				if (root.TryGetProperty("BundleConfig", out section))
				{
					bundleConfig = section.Deserialize<BundleConfig>(JsonOptions);
					JsonElement carouselSection;
					if (section.TryGetProperty("LobbyCarousel", out carouselSection))
					{
						carousel = (List<object>)ToPlain(carouselSection);
					}
				}

				GameConfig.Instance = gameConfig;
				StartingUser = startingUser;
				Experiments = experiments;
				PlatformConstants.SetConfigs(platformConfigs);
				LastLoadedVersion = version;
				BundleConfig = bundleConfig;
				LobbyCarouselManager.Instance.ParseLobbyCarousel(carousel);

				if (root.TryGetProperty("Packages", out section))
					PlatformConstants.PurchaseManager.ParsePackages((List<object>)ToPlain(section));
				if (root.TryGetProperty("PackagePages", out section))
					PlatformConstants.PurchaseManager.ParsePages((Dictionary<string, object>)ToPlain(section));
				if (root.TryGetProperty("PiggyBanks", out section))
					PiggyBankManager.Instance.ParsePiggyBanks((List<object>)ToPlain(section));
				if (root.TryGetProperty("SpecialOffers", out section))
					SpecialOfferManager.Instance.ParseOffers((List<object>)ToPlain(section));
				if (root.TryGetProperty("Sales", out section))
					SaleManager.Instance.ParseSales((List<object>)ToPlain(section));
				if (root.TryGetProperty("Incentives", out section))
					IncentiveManager.Instance.ParseIncentives((List<object>)ToPlain(section));
				if (root.TryGetProperty("Challenges", out section))
					ChallengeManager.Instance.ParseChallenges((List<object>)ToPlain(section));
				if (root.TryGetProperty("CrossPromotion", out section))
					CrossPromotionManager.ParseCrossPromotion((Dictionary<string, object>)ToPlain(section));
				if (root.TryGetProperty("Stages", out section))
					StageManager.Instance.ParseStages((List<object>)ToPlain(section));
			}
		}
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is InvalidCastException || e is FormatException || e is ArgumentException || e is KeyNotFoundException)
		{
			Debug.LogError("The game config from " + source + " could not be read: " + e.Message);
			return;
		}

		if (UserManager.Instance.User != null)
		{
			UserManager.Instance.User.LastBundleConfig = BundleConfig;
		}
		CONFIG_LOADED_FROM = source;
		Loaded = true;
		Debug.Log("Loaded the game config from " + source + ", version " + LastLoadedVersion);
	}

	private static List<object> ReadPlatformConfigs(JsonElement section)
	{
		var configs = new List<object>();
		foreach (JsonProperty property in section.EnumerateObject())
		{
			Type type = PlatformConfigTypes.FirstOrDefault(t => t.Name == property.Name);
			if (type == null)
			{
				Debug.LogWarning("Unknown platform config " + property.Name + " in the game config.");
				continue;
			}
			configs.Add(property.Value.Deserialize(type, JsonOptions));
		}
		return configs;
	}

	// A JSON value as plain objects: objects become Dictionary<string, object>, arrays
	// List<object>, numbers double.
	private static object ToPlain(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				return element.EnumerateObject().ToDictionary(p => p.Name, p => ToPlain(p.Value));
			case JsonValueKind.Array:
				return element.EnumerateArray().Select(ToPlain).ToList();
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
