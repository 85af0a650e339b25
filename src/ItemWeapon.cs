/*
 * Holds a weapon's BultsLeft count and its ready flag.
 */
using UnityEngine;

public class ItemWeapon : MonoBehaviour
{
    public short BultsLeft;
    public bool ready;
}
