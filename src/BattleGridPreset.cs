/*
 * One battlefield cell holding at most one element; AddElement and RemElement keep cell and
 * element pointing at each other, and a closed cell's image turns fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleGridPreset : MonoBehaviour
{
	public int latticeID;
	public int hID;
	public int wID;
	public bool isOpen;
	public ElementPreset elementPreset;
	public Image image;

	/// <summary>
	/// 格子表现，路线格子不显示
	/// </summary>
	public void GridDisplay(bool open)
	{
		isOpen = open;
		image.color = new Color(1, 1, 1, open ? 1 : 0);
	}

	public void AddElement(ElementPreset ep)
	{
		elementPreset = ep;
		ep.battleGridPreset = this;
		ep.transform.SetParent(transform, false);
	}

	public void RemElement()
	{
		if (elementPreset != null)
		{
			elementPreset.battleGridPreset = null;
		}
		elementPreset = null;
	}
}
