/*
 * A placed crystal or tower: ElemSetData loads its table row, InitialDisplay picks sprites from
 * the UI controller, and once it sits on a grid cell Update strikes its camp's front monster once
 * a second for damage equal to its level. RemoveDestroy unlinks it from cell and side before
 * destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

public class ElementPreset : MonoBehaviour
{
	//攻击间隔（秒）
	private const float attackInterval = 1f;
	private float attackTime;
	public int elementID;
	public ElementData elementData;
	public CampType CampType;
	public BattleGridPreset battleGridPreset;
	public GameUIController guic;
	public GameControl gameControl;
	public GameUIController gameUIController;
	public ComputerController computerController;
	public Image icon;
	public Image levelIcon;

	public void ElemSetData(int elementID, CampType camp)
	{
		this.elementID = elementID;
		elementData = GameData.getSingleData<ElementData>(elementID);
		CampType = camp;
	}

	/// <summary>
	/// 图标：元素系别与等级
	/// </summary>
	public void InitialDisplay()
	{
		icon.sprite = guic.spriteElement[elementData.ElementSystem[0]];
		// Levels start at 1, so level 1 uses levelElement[0].
		levelIcon.sprite = guic.levelElement[elementData.Level - 1];
	}

	public void RemoveDestroy()
	{
		if (battleGridPreset != null)
		{
			battleGridPreset.RemElement();
		}
		gameControl.GetUnitController(CampType).RemElement(this);
		Destroy(gameObject);
	}

	void Update()
	{
		//只有在格子上才攻击
		if (battleGridPreset == null)
		{
			return;
		}
		attackTime += Time.deltaTime;
		if (attackTime < attackInterval)
		{
			return;
		}
		// Reset to zero rather than reduced, so time past the full second is dropped: 1.02 s
		// accumulated starts the next wait at 0.
		attackTime = 0f;
		var unit = gameControl.GetTheMonster(AttackStrategy.前排, CampType);
		//没有目标时返回空
		if (unit == null)
		{
			return;
		}
		// A level 3 element takes a monster from 10 life to 7; at 0 or below it is removed from
		// the game and destroyed.
		unit.Life -= elementData.Level;
		if (unit.Life <= 0)
		{
			gameControl.RemoveMonster(unit);
			Destroy(unit.gameObject);
		}
	}
}
