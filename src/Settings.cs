/*
 * Scene-wide settings and pause controller, reachable through the singleton set in Awake. Escape
 * toggles the pause menu, F1 toggles background running, and F11 toggles fullscreen. UI callbacks
 * adjust sensitivity, quality, the FPS readout, post-processing, shadows, view distance and audio.
 * The opened and pause flags, with Time.timeScale, tie the menus together and gate the FPS text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Audio;

public class Settings : MonoBehaviour
{
    [Header("General")]
    public bool opened, pause;
    public GameObject Panel;

    [Header("Mouse sensitivity settings")]
    public Slider mouseSensitivitySlider;
    public TextMeshProUGUI mouseSensitivityText;

    [Header("Graphics quality settings")]
    public Slider GraphicsSlider;
    public TextMeshProUGUI GraphicsText;
    /// <summary>
    /// quality indexes Qualities, so the array needs an entry for every graphics slider value.
    /// </summary>
    public int quality; public string[] Qualities;

    [Header("FPS")]
    public Toggle FPSToggle;
    public TextMeshProUGUI FPSText;
    bool showFps; int fps;

    [Header("Pause")]
    public GameObject PauseMenuObject;

    [Header("Application")]
    [SerializeField] private bool RunInBackGround = false;
    [SerializeField] private bool FullScreen = false;
    /// <summary>
    /// Used only by the F11 fullscreen toggle, which keeps this size rather than the current screen
    /// size.
    /// </summary>
    [SerializeField] private Vector2Int Resolution;

    [Header("Resolution")]
    [SerializeField] private Toggle[] ResolutionArray;
    [SerializeField] private Vector2Int CurrentResolution;

    [Header("Post Processing")]
    public bool usePostProcessing;

    [Header("Shadow Type")]
    public bool realShadows = true;

    [Header("Distance of vision")]
    [SerializeField] private Slider distanceOfViewToggle;
    [SerializeField] private TextMeshProUGUI distanceOfViewText;

    [Header("Music")]
    [SerializeField] private AudioMixerGroup Mixer;
    [SerializeField] private bool Music = false;
    [SerializeField] private Slider VolumeSlider;
    [SerializeField] private TextMeshProUGUI VolumeText;

    public static Settings singleton { get; private set; }
    void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
        // Sensitivity is stored as the slider value over 16, so multiplying back shows the slider
        // scale: 0.5 displays as 8.
        mouseSensitivityText.text = (PlayerController.singleton.Sensitivity * 16).ToString();
        QualitySettings.SetQualityLevel(quality);
        GraphicsSlider.value = quality;
        GraphicsText.text = Qualities[quality];
        Application.runInBackground = false;

        Cursor.visible = false;
        // Time runs and the cursor is hidden at start, but the lock state is left unchanged here.
        Time.timeScale = 1;
    }

    void Update()
    {
        // Escape is checked first in this else-if chain, so only one of the three keys acts per
        // frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            pause = !pause;
            if (pause)
            {
                OpenPauseMenu();
            }
            else
            {
                ClosePauseMenu();
            }
        }
        else if (Input.GetKeyDown(KeyCode.F1))
        {
            RunInBackGround = !RunInBackGround;
            Application.runInBackground = RunInBackGround;
        }
        else if (Input.GetKeyDown(KeyCode.F11))
        {
            FullScreen = !FullScreen;
            // The size comes from the serialized Resolution field, not the screen's current size.
            Screen.SetResolution(Resolution.x, Resolution.y, FullScreen);
        }
    }

    /// <summary>
    /// After waiting 0.25 seconds of scaled time, it shows one frame's rate (deltaTime 0.02 reads
    /// "50 fps") and restarts itself. While timeScale is 0, the wait does not finish.
    /// </summary>
    IEnumerator ShowFpsTimer()
    {
        yield return new WaitForSeconds(0.25f);
        if (showFps && !opened && !pause)
        {
            FPSText.text = Mathf.RoundToInt(1.0f / Time.deltaTime) + " fps";
        }
        StartCoroutine(ShowFpsTimer());
    }

    /// <summary>
    /// Replaces the pause menu with the settings panel and keeps the game frozen with a free
    /// cursor.
    /// </summary>
    public void OpenSettings()
    {
        PauseMenuObject.SetActive(false);
        Panel.SetActive(true);
        opened = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Time.timeScale = 0;
    }

    public void CloseSettings()
    {
        // Time stays frozen because the pause menu comes back.
        Panel.gameObject.SetActive(false);
        PauseMenuObject.SetActive(true);
        opened = false;
    }

    public void MouseSensivityChange()
    {
        // The slider value is divided by 16, so a slider value of 8 gives sensitivity 0.5; the
        // label shows the slider value rounded.
        PlayerController.singleton.Sensitivity = mouseSensitivitySlider.value / 16;
        mouseSensitivityText.text = System.Math.Round(mouseSensitivitySlider.value, 0).ToString();
    }

    public void GraphicsChange()
    {
        // The slider value is truncated to an int, so the slider should stay within Qualities'
        // index range.
        quality = (int)GraphicsSlider.value;
        QualitySettings.SetQualityLevel(quality);
        GraphicsText.text = Qualities[quality];
    }

    public void ShowFPS()
    {
        showFps = FPSToggle.isOn;
        FPSText.gameObject.SetActive(showFps);
        // Starts another timer chain each time the toggle fires.
        StartCoroutine(ShowFpsTimer());
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void OpenPauseMenu()
    {
        // Closes the inventory with true and the container if it is open.
        void CloseInv()
        {
            Inventory.singleton.Close(true);
            if (ContainerManager.singleton.opened)
            {
                ContainerManager.singleton.Close();
            }
        }
        pause = true;
        PauseMenuObject.gameObject.SetActive(true);
        CloseInv();
        if (ContainerManager.singleton.opened)
        {
            ContainerManager.singleton.Close();
        }
        if (VendorManager.singleton.opened)
        {
            VendorManager.singleton.Close();
        }
        // Crafting closes both of its panels whenever it reports being open.
        if (CraftingManager.singleton.opened)
        {
            CraftingManager.singleton.CloseCT();
            CraftingManager.singleton.CloseBF();
        }
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Time.timeScale = 0;
    }

    /// <summary>
    /// Hides the settings panel too and clears opened, so Escape from settings goes straight back
    /// to play with a locked, hidden cursor.
    /// </summary>
    public void ClosePauseMenu()
    {
        pause = false;
        opened = false;
        PauseMenuObject.SetActive(false);
        Panel.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        Time.timeScale = 1;
    }

    public void SetPostProcessing()
    {
        // Toggles the main camera's PostProcessVolume. Unless Effects reports poisoning, lens
        // distortion and chromatic aberration are switched off in its profile, so those two show
        // only while poisoned.
        usePostProcessing = !usePostProcessing;
        UnityEngine.Rendering.PostProcessing.PostProcessVolume volume = Camera.main.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
        volume.enabled = usePostProcessing;
        if (!Effects.singleton.poisoned)
        {
            volume.profile.GetSetting<UnityEngine.Rendering.PostProcessing.LensDistortion>().active = false;
            volume.profile.GetSetting<UnityEngine.Rendering.PostProcessing.ChromaticAberration>().active = false;
        }
    }

    /// <summary>
    /// For every non-null enemy in the three Spawner collections, the fake shadow is shown only
    /// when real shadows are off. Skin renderers cast shadows only when they are on.
    /// </summary>
    public void ChangeShadowCastingType()
    {
        realShadows = !realShadows;
        foreach (Transform enemy in Spawner.singleton.Enemies)
        {
            if (enemy != null)
            {
                enemy.GetComponent<ZombieHealth>().FakeShadow.SetActive(!realShadows);

                foreach (var comp in enemy.GetComponent<ZombieHealth>().SkinComponents)
                {
                    comp.shadowCastingMode = realShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
        foreach (var enemy in Spawner.singleton.EnemiesCACHEinfected)
        {
            if (enemy != null)
            {
                enemy.GetComponent<ZombieHealth>().FakeShadow.SetActive(!realShadows);

                foreach (var comp in enemy.GetComponent<ZombieHealth>().SkinComponents)
                {
                    comp.shadowCastingMode = realShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
        foreach (var enemy in Spawner.singleton.EnemiesCACHEusual)
        {
            if (enemy != null)
            {
                enemy.GetComponent<ZombieHealth>().FakeShadow.SetActive(!realShadows);

                foreach (var comp in enemy.GetComponent<ZombieHealth>().SkinComponents)
                {
                    comp.shadowCastingMode = realShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
    }

    public void SetDistanceOfVision()
    {
        // The far clip plane takes the slider value directly in world units.
        Camera.main.farClipPlane = distanceOfViewToggle.value;
        distanceOfViewText.text = distanceOfViewToggle.value.ToString();
    }

    public void SetMusic()
    {
        // Toggles the main camera's AudioListener.
        Music = !Music;
        if (Music)
        {
            Camera.main.GetComponent<AudioListener>().enabled = true;
        }
        else
        {
            Camera.main.GetComponent<AudioListener>().enabled = false;
        }
    }

    public void SetVolume()
    {
        VolumeText.text = VolumeSlider.value.ToString();
        // Mixer volume is in decibels, so the slider is shifted down by 80: slider 80 gives 0 dB
        // and slider 0 gives -80 dB on "MusicVolume".
        Mixer.audioMixer.SetFloat("MusicVolume", VolumeSlider.value - 80);
    }
}
