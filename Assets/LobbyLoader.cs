using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads a remote lobby's asset bundle, whose main asset is the lobby's background.
/// </summary>
public class LobbyLoader
{
	private const string BundleExtension = ".unity3d";

	// The bundles downloaded this session.
	private static readonly HashSet<string> s_cached = new HashSet<string>();

	private readonly LobbyConfig m_config;

	public LobbyLoader(LobbyConfig config)
	{
		m_config = config;
	}

	/// <summary>
	/// The download under way or done; null before Load.
	/// </summary>
	public WWW Request { get; private set; }

	/// <summary>
	/// The background prefab; null until Load succeeds.
	/// </summary>
	public GameObject LobbyBG { get; private set; }

	/// <summary>
	/// The config's Filename when it is a full address, else the file under the lobbies folder.
	/// </summary>
	public string GetAssetUrl()
	{
		return m_config.Filename.Contains("://") ? m_config.Filename : SlotLoader.AssetBaseUrl + "Lobbies/" + m_config.Filename;
	}

	public bool IsCached()
	{
		return s_cached.Contains(GetAssetUrl());
	}

	/// <summary>
	/// Downloads the bundle and takes its background. On failure the lobby on screen hears of it
	/// through OnAssetBundleLoadError and LobbyBG stays null.
	/// </summary>
	public IEnumerator Load()
	{
		string url = GetAssetUrl();
		Request = new WWW(url);
		yield return Request;
		if (!string.IsNullOrEmpty(Request.error))
		{
			Debug.LogWarning("Lobby bundle " + url + " failed to download: " + Request.error);
			if (GameStateMachine.Instance.Lobby != null)
			{
				GameStateMachine.Instance.Lobby.OnAssetBundleLoadError();
			}
			yield break;
		}
		s_cached.Add(url);
		// This engine has no asset bundles: a bundle's main asset is the prefab registered
		// under the bundle's file name, without its extension.
		string name = System.IO.Path.GetFileName(m_config.Filename);
		if (name.EndsWith(BundleExtension))
		{
			name = name.Substring(0, name.Length - BundleExtension.Length);
		}
		LobbyBG = Resources.Load(name) as GameObject;
	}
}
