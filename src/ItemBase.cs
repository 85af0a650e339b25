/*
 * Builds the item table from this object's children at Awake, giving each Item its child index as
 * ID so GetItem(id) reads it back directly.
 */
using UnityEngine;

public class ItemBase : MonoBehaviour
{
    public Item[] items;

    public static ItemBase singleton { get; private set; }

    void Awake()
    {
        singleton = this;
        items = new Item[transform.childCount];
        for (int i = 0; i < items.Length; i++)
        {
            // Every child needs an Item component, or the ID assignment fails.
            items[i] = transform.GetChild(i).GetComponent<Item>();
            items[i].ID = i;
        }
    }

    public Item GetItem(int id)
    {
        return items[id];
    }
}
