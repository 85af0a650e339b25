/*
 * A component, nested in Item, that holds one Item on a game object.
 */
using UnityEngine;

public partial class Item
{
public class Object : MonoBehaviour
{
    public Item item;
}
}
