/*
 * Turns the object around its vertical axis by horizontal mouse movement while dragging on it.
 */
using UnityEngine;

public class PlayerRotation : MonoBehaviour
{
    float mousePos, mousePosDelta;

    void OnMouseDrag()
    {
        // The delta is measured from the position Update stored last.
        mousePosDelta = Input.mousePosition.x - mousePos;
        transform.Rotate(Vector3.down * mousePosDelta);
    }

    private void Update() {
        mousePos = Input.mousePosition.x;
    }
}
