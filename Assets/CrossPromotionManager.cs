using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The cross-promotion from the config: fetches its images and opens it when the player clicks it.
/// </summary>
public static class CrossPromotionManager
{
	private static CrossPromotion s_promotion;

	/// <summary>
	/// Sets the promotion from the config's entry: Key, Url, and Placements mapping placement
	/// names (CrossPromotion.Placement) to image addresses. A null entry means no promotion.
	/// </summary>
	public static void ParseCrossPromotion(Dictionary<string, object> data)
	{
		s_promotion = null;
		if (data == null)
		{
			return;
		}
		var promotion = new CrossPromotion { Key = data["Key"] as string, Url = data["Url"] as string };
		var placements = data.ContainsKey("Placements") ? data["Placements"] as Dictionary<string, object> : null;
		if (placements != null)
		{
			foreach (KeyValuePair<string, object> placement in placements)
			{
				CrossPromotion.Placement parsed;
				if (Enum.TryParse(placement.Key, out parsed))
				{
					promotion.Placements[parsed] = placement.Value as string;
				}
				else
				{
					Debug.LogError("Unknown cross-promotion placement " + placement.Key + " in config.txt");
				}
			}
		}
		s_promotion = promotion;
	}

	/// <summary>
	/// The promotion running now, or null.
	/// </summary>
	public static CrossPromotion GetCrossPromotion()
	{
		return s_promotion;
	}

	/// <summary>
	/// Downloads the promotion's image for the placement and hands it to onLoaded as a sprite
	/// collection holding one sprite, "Image". onLoaded is not called when the image fails to load.
	/// </summary>
	public static void GetCrossPromoImage(CrossPromotion promotion, CrossPromotion.Placement placement, Action<tk2dSpriteCollectionData> onLoaded)
	{
		string url;
		if (promotion == null || !promotion.Placements.TryGetValue(placement, out url) || string.IsNullOrEmpty(url))
		{
			return;
		}
		UnityRunner.Instance.StartCoroutine(LoadImage(url, onLoaded));
	}

	/// <summary>
	/// Logs the click and opens the promotion's address in the page (web builds).
	/// </summary>
	public static void TriggerCrossPromo(CrossPromotion promotion, CrossPromotion.Placement placement)
	{
		StatsManager.Instance.LogEvent("crossPromoClick", new Dictionary<string, object>
		{
			{ "promotion", promotion.Key },
			{ "placement", placement.ToString() },
		});
		Application.ExternalEval("window.open(" + JsonSerializer.Serialize(promotion.Url) + ", '_blank');");
	}

	private static IEnumerator LoadImage(string url, Action<tk2dSpriteCollectionData> onLoaded)
	{
		using (var download = new WWW(url))
		{
			yield return download;
			if (!string.IsNullOrEmpty(download.error))
			{
				Debug.LogWarning("Error loading cross-promotion image " + url + ": " + download.error);
				yield break;
			}
			Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
			download.LoadImageIntoTexture(texture);
			// The pivot sits at the image centre, as for the carousel banners.
			onLoaded(tk2dSpriteCollectionData.CreateFromTexture(texture, tk2dSpriteCollectionSize.PixelsPerMeter(32),
				new string[] { "Image" },
				new Rect[] { new Rect(0, 0, texture.width, texture.height) },
				new Vector2[] { new Vector2(texture.width / 2f, texture.height / 2f) }));
		}
	}
}
