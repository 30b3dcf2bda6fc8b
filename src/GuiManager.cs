using UnityEngine;

/// <summary>
/// The GUI of the shared scene: its popup and message managers register here when they start.
/// </summary>
public class GuiManager
{
	public PopupManager Popups;

	public MessageManager Messages;

	/// <summary>
	/// Grey of the hint text an empty label shows.
	/// </summary>
	public Color baseEmptyLabelTextColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
}
