/*
 * Records which kind of thing a drag is carrying.
 */
using UnityEngine;

public class DragGridHelper : MonoBehaviour
{
	//拖拽的类型
	public DragDropType dragDropType;
}
