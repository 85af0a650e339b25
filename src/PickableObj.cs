/*
 * Dropped world items react to collisions and get a randomized throw along the camera's facing.
 */
using UnityEngine;

public class PickableObj : MonoBehaviour
{
    public int ItemID;
    public int Amount = 1;
    public bool AbleToPick = true;
    public bool JustDropped;

    void OnCollisionEnter(Collision other)
    {
        // Item 8 reports its position to Gap.singleton.Check instead of changing layer.
        if (ItemID == 8)
        {
            Gap.singleton.Check(ItemID, transform.position);
        }
        else
        {
            if (AbleToPick)
            {
                // Touching any of these five layers moves a pickable item to layer 13.
                if (other.gameObject.layer == 0 || other.gameObject.layer == 18 || other.gameObject.layer == 12 || other.gameObject.layer == 19 || other.gameObject.layer == 23)
                {
                    gameObject.layer = 13;
                }
            }
        }
    }

    public void AddForceToDrop()
    {
        // The force is random between 3/4 and 5/4 of the item's ObjectForce, so 100 gives roughly
        // 75 to 125.
        GetComponent<Rigidbody>().AddForce(PlayerController.singleton.playerCameraParent.transform.forward * Random.Range(ItemBase.singleton.GetItem(ItemID).ObjectForce * 3 / 4, ItemBase.singleton.GetItem(ItemID).ObjectForce * 5 / 4));
    }
}
