/*
 * Holds a fill sprite reference for a panel with no behaviour of its own.
 */
using UnityEngine;

public class PanelWaitingForServer : RGUIPanel
{
	public UISprite Fill;
	
}
