/*
 * Empty component with no fields or methods, so it adds no behavior.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class Product : MonoBehaviour
{

}
