/*
 * Holds the data for spawning one monster: the owner user, unit category, ID, a boss ID with its
 * added HP, an IsCall flag, the camp and the view category.
 */
using UnityEngine;
using RangerNet;

public class MonsterDataEstablish
{
    public string UserID { get; set; }
    public UnitCategory unitCategory { get; set; }
    public int Id { get; set; }
    public int BossID { get; set; }
    public int BossAddHp { get; set; }
    public bool IsCall { get; set; }
    public CampType CampType { get; set; }
    public ViewCategory ViewCategory { get; set; }



}
