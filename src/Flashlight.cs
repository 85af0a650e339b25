using UnityEngine;

public class Flashlight : MonoBehaviour
{
    [SerializeField]
    private GameObject Light;
    [SerializeField]
    private bool on;
    [SerializeField]
    private Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Each left click flips the state. The light object and the animation trigger are driven
        // from that same toggle.
        if(Input.GetMouseButtonDown(0)){
            on = !on;
            Light.SetActive(on);
            anim.SetTrigger("click");
        }
    }

}
