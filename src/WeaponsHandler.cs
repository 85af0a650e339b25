/*
 * Holds inspector-set weapon objects, shoulder and head transforms, and two rigidbody arrays.
 */
using UnityEngine;

public class WeaponsHandler : MonoBehaviour
{
    public GameObject[] Weapons;
    public Transform RightShoulder, LeftShoulder, HeadHandler;
    public Rigidbody[] Bones1, Bones2;
}
