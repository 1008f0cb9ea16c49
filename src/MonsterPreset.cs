using System.Collections.Generic;
using UnityEngine;
using RangerNet;

public class MonsterPreset : MonoBehaviour
{
	public int monsterID;
	public CampType CampType;
	public UnitCategory UnitCategory;
	public bool isCall;
	public bool isUniversal;
	/// <summary>
	/// 最后到达的路线点
	/// </summary>
	public int step;
	public List<Transform> route;
	public float Life;
	public float speed;
	public GameControl gameControl;

	void Update()
	{
		Vector3 target = route[step + 1].position;
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, target) < 0.01f && ++step == route.Count - 1)
		{
			//走到终点，减血；竞技中对手一方的失血由对手客户端的SynchronousBlood同步
			if (CampType == CampType.玩家 || GlobalManager.gameMode != GameMode.竞技)
			{
				gameControl.BloodLoss(CampType);
			}
			gameControl.RemoveMonsters(monsterID);
		}
	}

	/// <summary>
	/// 集结
	/// </summary>
	public void Gathering(Vector3 point, int step)
	{
		transform.position = point;
		this.step = step;
	}
}
