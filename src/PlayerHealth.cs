/*
 * Tracks the player's hit points, shows them as a text label and a horizontally scaled bar, and
 * handles death. Update picks a passive regeneration delay from the current health band. While no
 * regeneration coroutine is pending and hp is below max, it starts one that waits that delay and
 * heals one point. GetDamage and Heal move the bar by a fixed width per point relative to its
 * starting scale. Reaching zero freezes time and shows the death menu, and Respawn reloads the
 * active scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerHealth : MonoBehaviour
{
    public int hp;
    public int maxHP;
    public Image HPbar;
    public TextMeshProUGUI Hptext;
    float OriginScale;
    public GameObject DeathMenu;
    bool readyForHeal = true;
    public Vector2 TimeHeal;
    public float CurrentTimeHeal;
    /// <summary>
    /// The first placeholder takes current hp and the second takes max hp.
    /// </summary>
    string template = "<color=#231232ff><size=50><b>{0}</b></size></color>/<size=40>{1}</size>";
    public static PlayerHealth singleton{ get; private set; }
    Animator anim;
    [SerializeField]
    GameObject EffectHandler;
    Animator EffectAnimator;
    public enum DamageType{
        Damage,
        Poison
    }
    void Awake() {
        singleton = this;
    }
    void Start()
    {
        // The starting width is the full bar. Each point is OriginScale / maxHP wide, so scale 1
        // with maxHP 100 gives 0.01 per point.
        OriginScale = HPbar.rectTransform.localScale.x;
        Hptext.text = string.Format(template, hp, maxHP); 
        CurrentTimeHeal = TimeHeal.y;
        anim = GetComponent<Animator>();
        EffectAnimator = EffectHandler.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if(hp <= 0){
            Time.timeScale = 0;
        }
        // With maxHP 100, GetCondition's integer bands give hp 90 → 0, 70 → 1, 50 → 2, 40 → 3 and
        // 20 → 4. Any other value returns 5, the shortest delay TimeHeal.x.
        short healType = GetCondition();
        if(healType == 0 || PlayerController.singleton.sprinting){
            CurrentTimeHeal = TimeHeal.y;
        }
        else if(healType == 1){
            CurrentTimeHeal = TimeHeal.y /6 * 5;
        }
        else if(healType == 2){
            CurrentTimeHeal = TimeHeal.y /4;
        }
        else if(healType == 3){
            CurrentTimeHeal = TimeHeal.y / 3;
        }
        else if(healType == 4){
            CurrentTimeHeal = TimeHeal.y / 2;
        }
        else if(healType == 5){
            CurrentTimeHeal = TimeHeal.x;
        }
        // readyForHeal stays false for the whole wait, so only one regeneration coroutine runs at
        // a time.
        if(readyForHeal && hp + 1 <= maxHP)
        {
            StartCoroutine(Heal());
        }
    }
    public IEnumerator Heal(){
        this.readyForHeal = false;
        // The delay is read when the wait begins, so a band change applies to the next tick. The
        // scaled wait also halts during a pause.
        yield return new WaitForSeconds(CurrentTimeHeal);
        EffectAnimator.SetTrigger("heal");
        Heal(1);
        this.readyForHeal = true;
    }
    public void GetDamage(int damage, DamageType TypeOfDamage){
        anim.SetTrigger("getdamage");
        if(TypeOfDamage == DamageType.Damage)
            EffectAnimator.SetTrigger("getdamage");
        else if(TypeOfDamage == DamageType.Poison)
            EffectAnimator.SetTrigger("getpoison");
        hp -= damage;
        if(hp > 0)
        {   
            Hptext.text = string.Format(template, hp, maxHP);
            // The bar shrinks by damage times the per-point width. Taking 8 damage at hp 3 goes to
            // the else branch instead, which pins both hp and bar at zero.
            HPbar.rectTransform.localScale = new Vector3(HPbar.rectTransform.localScale.x - (OriginScale / maxHP) * damage, 
             HPbar.rectTransform.localScale.y, HPbar.rectTransform.localScale.z);
        }
        else if(hp <= 0)
        {
            hp = 0;
            Hptext.text = string.Format(template, hp, maxHP);
            HPbar.rectTransform.localScale = new Vector3(0, HPbar.rectTransform.localScale.y, HPbar.rectTransform.localScale.z);
            Time.timeScale = 0;
            DeathMenu.SetActive(true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
    public void Respawn(){
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void Heal(int n){
        EffectAnimator.SetTrigger("heal");
        hp += n;
        // Heal(5) at hp 98 of 100 is clamped to 100, and the bar then snaps to its full width
        // instead of growing.
        if(hp > maxHP) hp = maxHP;
        if(hp != maxHP)
        {
            Hptext.text = string.Format(template, hp, maxHP);
            HPbar.rectTransform.localScale = new Vector3(HPbar.rectTransform.localScale.x + (OriginScale / maxHP) * n, 
             HPbar.rectTransform.localScale.y, HPbar.rectTransform.localScale.z);
        }
        else
        {
            Hptext.text = string.Format(template, hp, maxHP);
            HPbar.rectTransform.localScale = new Vector3(OriginScale, HPbar.rectTransform.localScale.y, HPbar.rectTransform.localScale.z);
        }
    }
    public short GetCondition(){
        if(hp > maxHP / 5 * 4) return 0;
        else if(hp > maxHP / 5 * 3 && hp < maxHP / 5 * 4) return 1;
        else if(hp > maxHP / 5 * 2 && hp < maxHP / 5 * 3) return 2;
        else if(hp > maxHP / 3 && hp < maxHP / 2) return 3;
        else if(hp < maxHP / 4 && hp > maxHP / 6) return 4;
        else return 5;
    }

}
