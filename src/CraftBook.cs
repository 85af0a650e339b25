/*
 * Shows crafting-table recipes as a book with two facing pages: the left shows the current recipe
 * and the right shows the next one. NextPage and PrevPage move the page index, play an animation
 * and wait 0.2 seconds. They then replace the ten sprite objects in AllItems with ones built from
 * each recipe's Items. The leafed flag keeps a second turn from starting while one is in progress,
 * and the arrow keys start turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CraftBook : MonoBehaviour
{
    [SerializeField]
    private int CurrentPageIndex = -1;
    private Animator anim;
    /// <summary>
    /// Set by Craft to the number of recipes, so the last page index is one less.
    /// </summary>
    public int CraftsAmount;
    [SerializeField]
    private Sprite[] AllItemsImagies;
    [SerializeField]
    private Transform[] LeftPageSlots, RightPageSlots;
    [SerializeField]
    private GameObject Element;
    public GameObject[] AllItems;
    public static CraftBook singleton { get; private set; }

    private bool leafed = true;
    private WaitForSeconds AnimationDelay;
    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
        anim = GetComponent<Animator>();
        AnimationDelay = new WaitForSeconds(0.2f);
    }

    private void OnEnable()
    {
        // Also fetched here, before any Start runs, so that a turn started from another
        // component's Start finds the Animator.
        anim = GetComponent<Animator>();
        // A page turn cut off by disabling the book leaves the flag unset.
        leafed = true;
    }

    public IEnumerator NextPage()
    {
        if (CurrentPageIndex != CraftsAmount-1 && leafed)
        {
            leafed = false;

            CurrentPageIndex++;

            anim.SetTrigger("next");
            yield return AnimationDelay;
            // Entries 0-4 hold the left page's five items and entries 5-9 the right page's. Old
            // sprites are destroyed before new ones are placed, and an entry of -1 leaves its
            // place empty.
            for (int i = 0; i < 5; i++)
            {
                if (AllItems[i] != null)
                {
                    Destroy(AllItems[i]);
                    AllItems[i] = null;
                }
                if (AllItems[i + 5] != null)
                {
                    Destroy(AllItems[i + 5]);
                    AllItems[i + 5] = null;
                }
                if (Craft.singleton.CraftingTableRecipes[CurrentPageIndex].Items[i] != -1)
                {
                    AllItems[i] = Instantiate(Element, LeftPageSlots[i].transform.position, LeftPageSlots[i].transform.rotation, LeftPageSlots[i].transform);
                    AllItems[i].GetComponent<SpriteRenderer>().sprite = AllItemsImagies[Craft.singleton.CraftingTableRecipes[CurrentPageIndex].Items[i]];
                }
                // On the last page there is no next recipe, so the right page stays empty.
                if (CurrentPageIndex != CraftsAmount-1 && Craft.singleton.CraftingTableRecipes[CurrentPageIndex + 1].Items[i] != -1)
                {
                    AllItems[i + 5] = Instantiate(Element, RightPageSlots[i].transform.position, RightPageSlots[i].transform.rotation, RightPageSlots[i].transform);
                    AllItems[i + 5].GetComponent<SpriteRenderer>().sprite = AllItemsImagies[Craft.singleton.CraftingTableRecipes[CurrentPageIndex + 1].Items[i]];                    
                }
            }
            leafed = true;
        }
    }

    IEnumerator PrevPage()
    {
        if(CurrentPageIndex > 0 && leafed)
        {
            leafed = false;

            CurrentPageIndex--;

            anim.SetTrigger("prev");
            yield return AnimationDelay;
            for (int i = 0; i < 5; i++)
            {
                if (AllItems[i] != null)
                {
                    Destroy(AllItems[i]);
                    AllItems[i] = null;
                }
                if (AllItems[i + 5] != null)
                {
                    Destroy(AllItems[i + 5]);
                    AllItems[i + 5] = null;
                }
                if (Craft.singleton.CraftingTableRecipes[CurrentPageIndex].Items[i] != -1)
                {
                    AllItems[i] = Instantiate(Element, LeftPageSlots[i].transform.position, LeftPageSlots[i].transform.rotation, LeftPageSlots[i].transform);
                    AllItems[i].GetComponent<SpriteRenderer>().sprite = AllItemsImagies[Craft.singleton.CraftingTableRecipes[CurrentPageIndex].Items[i]];
                }
                // Index + 1 is in range here because PrevPage only lowers the index below the last
                // page.
                if (Craft.singleton.CraftingTableRecipes[CurrentPageIndex + 1].Items[i] != -1)
                {
                    AllItems[i + 5] = Instantiate(Element, RightPageSlots[i].transform.position, RightPageSlots[i].transform.rotation, RightPageSlots[i].transform);
                    AllItems[i + 5].GetComponent<SpriteRenderer>().sprite = AllItemsImagies[Craft.singleton.CraftingTableRecipes[CurrentPageIndex + 1].Items[i]];
                }
            }
            leafed = true;
        }
    }
  

    private void Update()
    {
        // Right arrow turns forward and left arrow turns back. While a turn is still running,
        // leafed is false, so a new turn does nothing.
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            StopCoroutine(PrevPage());
            StartCoroutine(NextPage());
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            StopCoroutine(NextPage());
            StartCoroutine(PrevPage());
        }
    }


}
