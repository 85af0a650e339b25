/*
 * Holds placement settings only: which object to place, under which parent, how many, within what
 * radius and on which surfaces.
 */
using UnityEngine;

public class TerrainSettings : MonoBehaviour
{
    public GameObject obj;

    public Transform parent;
  
    public enum placeType
    {
        onTerrainOnly,
        onObjectsOnly,
        onTerrainAndObjects,
    }
    public bool placeAsNormals, centerObject = true, active;
    public placeType place;

    public int objectsAmount = 1;
    public float radius = 25;
}
