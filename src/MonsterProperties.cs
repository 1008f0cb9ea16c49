/*
 * Holds a monster's hit points and speed as plain settable integers.
 */
using UnityEngine;
public class MonsterProperties
{
    public int HP { get; set; }
    public int Speed { get; set; }
}
