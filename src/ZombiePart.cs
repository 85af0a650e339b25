/*
 * Ties a hit collider to its zombie's health and damage multiplier.
 */
using UnityEngine;

public class ZombiePart : MonoBehaviour
{
    public ZombieHealth zombieHealth;
    public float damageMod;
}
