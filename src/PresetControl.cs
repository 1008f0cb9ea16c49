using UnityEngine;

public class PresetControl : MonoBehaviour
{
	public static PresetControl pc;
	public GameControl gc;
	public GameUIController guic;

	void Awake()
	{
		pc = this;
	}

	/// <summary>
	/// 新一局清除共享状态
	/// </summary>
	public void InitData()
	{
		GlobalManager.IsItStrange = false;
	}
}
