/*
 * Runs timed poison and healing-over-time effects as coroutines, which callers start through the
 * two public entry points; each tick calls into the player health singleton. Start caches the lens
 * distortion and chromatic aberration settings from the main camera's post-processing volume, and
 * poison turns them on only when the settings singleton allows post-processing. Effects of the
 * same kind can overlap: each coroutine increments its counter on entry, and decrements it on
 * exit. Awake publishes the instance as the static singleton, so callers need Awake to have run
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
public class Effects : MonoBehaviour
{
    [SerializeField]
    private GameObject PoisonPanel;
    [SerializeField]
    private GameObject RegenerationPanel;
    Camera camera;
    PostProcessVolume PPV;
    LensDistortion lensDistortion;
    ChromaticAberration chromaticAberration;

    public bool poisoned = false;
    int poisons, regenerations;
    public static Effects singleton { get; private set; }
    private void Awake() {
        singleton = this;
    }
    void Start()
    {

        camera = Camera.main;
        PPV = camera.GetComponent<PostProcessVolume>();
        lensDistortion = PPV.profile.GetSetting<LensDistortion>();
        chromaticAberration = PPV.profile.GetSetting<ChromaticAberration>();
    }
    public void Poison(short time = 10, float step = 1, short damage = 2){
        StartCoroutine(poison(time, step, damage));
    }
    public void Regeneration(short time = 10, float step = 1, short heal = 2){
        StartCoroutine(regeneration(time, step, heal));
    }
    IEnumerator poison(short time, float step, short damage){
        poisons++;
        poisoned = true;
        if(Settings.singleton.usePostProcessing){
            lensDistortion.active = true;
            chromaticAberration.active = true;
        }
        PoisonPanel.SetActive(true);
        // One wait object is reused for every tick.
        WaitForSeconds wait = new WaitForSeconds(step);
        // The tick count is time / step truncated to short. The defaults 10 / 1 give 10 ticks and
        // 20 damage in total, while time 10 with step 3 gives 3 ticks. The damage lands before
        // each wait, so the first hit is immediate.
        for (short i = 0; i < (short) (time / step); i++){
            PlayerHealth.singleton.GetDamage(damage, PlayerHealth.DamageType.Poison);
            yield return wait; 
        }
        // Overlapping poisons share this flag and these panels, so only the last one to end
        // clears them.
        if (--poisons > 0) yield break;
        PoisonPanel.SetActive(false);
        if(Settings.singleton.usePostProcessing){

            lensDistortion.active = false;
            chromaticAberration.active = false;
        }
        poisoned = false;
    }
    IEnumerator regeneration(short time, float step, short heal){
        regenerations++;
        RegenerationPanel.SetActive(true);
        WaitForSeconds wait = new WaitForSeconds(step);
        for (short i = 0; i < (short) (time / step); i++){
            PlayerHealth.singleton.Heal(heal);
            yield return wait; 
        }
        if (--regenerations > 0) yield break;
        RegenerationPanel.SetActive(false);

    }
}
