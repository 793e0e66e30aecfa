using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The lobby's level display: the level the experience reaches and the fill toward the next one.
/// </summary>
public class LobbyLevelUI : MonoBehaviour
{
	public tk2dTextMesh LevelText;
	public tk2dUIProgressBar ProgressBar;

	private double m_exp;

	/// <summary>
	/// The experience shown; setting it refreshes the level and the fill (full at the highest level).
	/// </summary>
	public double Exp
	{
		get { return m_exp; }
		set
		{
			m_exp = value;
			List<Level> levels = GameConfig.Instance.Levels.OrderBy(l => l.RequiredExp).ToList();
			if (levels.Count == 0)
			{
				return;
			}
			Level reached = levels.LastOrDefault(l => l.RequiredExp <= value) ?? levels[0];
			Level next = levels.FirstOrDefault(l => l.RequiredExp > reached.RequiredExp);
			if (LevelText != null)
			{
				LevelText.text = reached.LevelNum.ToString();
				LevelText.Commit();
			}
			if (ProgressBar != null)
			{
				ProgressBar.Value = next == null ? 1f : (float)Math.Max(0, Math.Min(1, (value - reached.RequiredExp) / (next.RequiredExp - reached.RequiredExp)));
			}
		}
	}
}
