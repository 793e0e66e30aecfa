using System;
using UnityEngine;

/// <summary>
/// Shows the time left until an end time as hours:minutes:seconds, stopping at 00:00:00.
/// </summary>
public class CountdownTimer : MonoBehaviour
{
	public tk2dTextMesh Text;

	private DateTime m_end;

	public void SetEnd(DateTime end)
	{
		m_end = end;
		UpdateTimer();
	}

	// The end is read in its own kind: a local time against local now, any other against UTC.
	public void UpdateTimer()
	{
		DateTime now = m_end.Kind == DateTimeKind.Local ? DateTime.Now : DateTime.UtcNow;
		TimeSpan left = m_end - now;
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		if (Text != null)
		{
			Text.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
	}
}
