/*
 * Holds the data for placing one element: the user ID, the battle grid cell, the element ID, the
 * camp and the view category.
 */
using UnityEngine;
using RangerNet;



public class ElementDataEstablish
{
    public string UserID { get; set; }
    public int battleGridID { get; set; }
    public int elementID { get; set; }
    public CampType campType { get; set; }
    public ViewCategory ViewCategory { get; set; }
}
