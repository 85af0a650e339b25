using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: loads the scene, runs frames of simulated time (50 a second), turns typed
/// commands into input and prints what the screen shows.
/// </summary>
public class Host
{
    static Host current;
    readonly TextWriter output;
    public bool Quit { get; private set; }
    /// <summary>Errors and exceptions that the scripts logged.</summary>
    public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();

    static Host()
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (current == null) return;
            current.output.WriteLine(message);
            if (type == LogType.Error || type == LogType.Exception) current.Errors.Add(message);
        };
        Application.quitting += () => { if (current != null) current.Quit = true; };
    }

    public Host(TextWriter output)
    {
        this.output = output;
        current = this;
        Time.timeScale = 1;
        SceneBuilder.Register();
        SceneManager.LoadSceneNow(SceneBuilder.SceneName);
        Frames(1);
    }

    public const string Help = "commands: wait S | key K | hold K[+K...] S [command] | click B | press B S | turn X Y | scroll V | drag A B | drag A out | ui Component.Method | slider Name V | toggle Name | trade N | mousedrag X | screen | world | help";

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Quit; i++) Engine.Frame();
    }

    public void Seconds(float seconds) => Frames(Mathf.RoundToInt(seconds / Engine.FrameTime));

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed command; a bad one prints a line saying so.</summary>
    public void Run(string line)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        try
        {
            Execute(a);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is MissingMemberException)
        {
            output.WriteLine($"bad command '{line.Trim()}': {e.Message.TrimEnd('.')}. {Help}");
        }
    }

    void Execute(string[] a)
    {
        switch (a[0])
        {
            case "wait": Seconds(Number(a[1])); break;
            case "key": Press(0, new[] { Enum.Parse<KeyCode>(a[1], true) }); break;
            case "hold": Press(Number(a[2]), a[1].Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray(), a.Skip(3).ToArray()); break;
            case "click": Press(0, new[] { KeyCode.Mouse0 + Button(a[1]) }); break;
            case "press": Press(Number(a[2]), new[] { KeyCode.Mouse0 + Button(a[1]) }); break;
            case "turn":
                Input.SetAxis("Mouse X", Number(a[1]));
                Input.SetAxis("Mouse Y", Number(a[2]));
                Frames(1);
                break;
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(a[1]));
                Frames(1);
                break;
            case "drag": Drag(int.Parse(a[1]), a[2]); break;
            case "ui": Click(a[1]); break;
            case "slider": SetSlider(a[1], Number(a[2])); break;
            case "toggle": Toggle(string.Join(" ", a.Skip(1))); break;
            case "trade": Trade(int.Parse(a[1])); break;
            case "mousedrag": MouseDrag(Number(a[1])); break;
            case "screen": output.Write(Screen()); break;
            case "world": output.Write(World()); break;
            case "help": output.WriteLine(Help); break;
            default: throw new ArgumentException("unknown command");
        }
    }

    static int Button(string b)
    {
        int button = int.Parse(b);
        if (button < 0 || button > 2) throw new ArgumentException("mouse buttons are 0, 1 and 2");
        return button;
    }

    /// <summary>Holds the keys for a frame and the seconds, runs the command given after them while they
    /// are still held, then lets go.</summary>
    void Press(float seconds, KeyCode[] keys, string[] then = null)
    {
        foreach (KeyCode key in keys) Input.SetKey(key, true);
        try
        {
            Frames(1);
            Seconds(seconds);
            if (then != null && then.Length > 0) Execute(then);
        }
        finally
        {
            foreach (KeyCode key in keys) Input.SetKey(key, false);
        }
        Frames(1);
    }

    /// <summary>Drags the item of slot A onto slot B, or out of the panel.</summary>
    void Drag(int from, string to)
    {
        Slot[] slots = Inventory.singleton.slots;
        Slot source = slots[from];
        Slot target = to == "out" ? null : slots[int.Parse(to)];
        if (source.Empty || !source.Items.gameObject.activeInHierarchy)
        {
            output.WriteLine($"no item to drag in slot {from}");
            return;
        }
        if (target != null && !target.gameObject.activeInHierarchy)
        {
            output.WriteLine($"slot {to} is not on the screen");
            return;
        }
        Item item = source.Items;
        var e = new PointerEventData { button = PointerEventData.InputButton.Left, position = source.transform.position };
        item.OnBeginDrag(e);
        Frames(1);
        e.position = target == null ? new Vector2(-1000, -1000) : (Vector2)target.transform.position;
        item.OnDrag(e);
        e.pointerEnter = target?.gameObject;
        item.OnEndDrag(e);
        Frames(1);
    }

    /// <summary>Clicks the button on the screen that is bound to Component.Method.</summary>
    void Click(string binding)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == binding);
        if (button == null)
        {
            output.WriteLine($"button {binding} is not on the screen");
            return;
        }
        try
        {
            button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Frames(1);
    }

    void SetSlider(string name, float value)
    {
        if (!(SceneBuilder.Get(Settings.singleton, name) is Slider slider)) throw new ArgumentException(name + " is not a slider");
        if (!slider.gameObject.activeInHierarchy)
        {
            output.WriteLine($"slider {name} is not on the screen");
            return;
        }
        slider.value = value;
        Frames(1);
    }

    void Toggle(string name)
    {
        if (!SceneBuilder.Toggles.TryGetValue(name, out Toggle toggle)) throw new ArgumentException("toggles: " + string.Join(", ", SceneBuilder.Toggles.Keys));
        if (!toggle.gameObject.activeInHierarchy)
        {
            output.WriteLine($"toggle {name} is not on the screen");
            return;
        }
        toggle.isOn = !toggle.isOn;
        Frames(1);
    }

    void Trade(int row)
    {
        if (!VendorManager.singleton.opened || row < 0 || row >= VendorManager.singleton.allTransaction.Count)
        {
            output.WriteLine($"no trade row {row} on the screen");
            return;
        }
        VendorManager.singleton.allTransaction[row].GetComponent<Transaction>().OnPointerDown(new PointerEventData { button = PointerEventData.InputButton.Left });
        Frames(1);
    }

    void MouseDrag(float x)
    {
        GameObject model = Inventory.singleton.playerViz;
        if (!model.activeInHierarchy)
        {
            output.WriteLine("the player's model is not on the screen");
            return;
        }
        Input.SetMousePosition(new Vector3(500, 500, 0));
        Frames(1);
        Input.SetMousePosition(new Vector3(500 + x, 500, 0));
        model.SendMessage("OnMouseDrag");
        Frames(1);
    }

    static string Path(Transform t) => t.parent == null || t.parent.name == "Canvas" ? t.name : Path(t.parent) + "/" + t.name;

    static bool Under(Transform t, string name) => t != null && (t.name == name || Under(t.parent, name));

    /// <summary>The open panels and their buttons, every shown text, the filled slots, the time scale, the
    /// object in hand, the player's model, the compass and the map.</summary>
    public string Screen()
    {
        var s = new StringBuilder();
        Transform canvas = SceneBuilder.Canvas.transform;
        s.AppendLine($"time scale {Time.timeScale}");
        s.AppendLine("panels: " + string.Join(", ", Enumerable.Range(0, canvas.childCount).Select(canvas.GetChild).Where(c => c.gameObject.activeSelf && c.childCount > 0 && !c.name.EndsWith(" items")).Select(c => c.name)));
        string buttons = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name));
        if (buttons.Length > 0) s.AppendLine("buttons: " + buttons);
        foreach (var graphic in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            if (!Under(graphic.transform, "Canvas") || graphic.InItemCopy()) continue;
            string text = graphic is TextMeshProUGUI tmp ? tmp.text : graphic is Text t ? t.text : null;
            if (text != null && text.Length > 0) s.AppendLine($"  {Path(graphic.transform)}: {text}");
        }
        Slot[] slots = Inventory.singleton.slots;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].Empty) continue;
            string held = slots[i].Type == Slot.SlotType.Hotbar && HotBar.singleton.activeItem == slots[i].Items ? " (in hand)" : "";
            string shown = slots[i].gameObject.activeInHierarchy ? "" : " (hidden)";
            s.AppendLine($"  slot {i} {slots[i].Type} {slots[i].localID}: Item {slots[i].Items.ID} x{slots[i].amount}{held}{shown}");
        }
        Item.Object hand = HotBar.singleton.HandObjects.FirstOrDefault(h => h.gameObject.activeInHierarchy);
        if (hand != null) s.AppendLine("in hand: " + hand.name + HandState(hand));
        GameObject model = Inventory.singleton.playerViz;
        if (model.activeInHierarchy) s.AppendLine($"player model turned {Mathf.RoundToInt(model.transform.localEulerAngles.y)}");
        Transform arrows = UnityEngine.Object.FindObjectOfType<Compass>().transform.Find("Arrows");
        s.AppendLine("compass: " + string.Join(", ", arrows.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        Material map = UnityEngine.Object.FindObjectOfType<Map>().GetComponent<MeshRenderer>().material;
        s.AppendLine("map: " + (map == null ? "blank" : "shows " + map.name));
        return s.ToString();
    }

    /// <summary>A gun's reload bar, aim and lowered pose, or a flashlight's light.</summary>
    static string HandState(Item.Object hand)
    {
        if (hand.TryGetComponent(out ShootWeapon gun))
            return $", reload bar {Mathf.RoundToInt(100 * gun.LoadingTransform.localScale.x / gun.OriginLoadingLength)}%" + (gun.aim ? ", aimed" : "") + (hand.GetComponent<Animator>().GetBool("bothhandshandle") ? ", lowered" : "");
        Transform light = hand.transform.Find("Light");
        return light == null ? "" : light.gameObject.activeSelf ? ", light on" : ", light off";
    }

    static float Bearing(Transform from, Vector3 to)
    {
        Vector3 d = to - from.position, f = from.forward;
        float angle = (Mathf.Rad2Deg * (float)(Math.Atan2(d.x, d.z) - Math.Atan2(f.x, f.z)) + 540) % 360 - 180;
        return Mathf.RoundToInt(angle);
    }

    /// <summary>The player, and the active objects around the player with distance and bearing.</summary>
    public string World()
    {
        var s = new StringBuilder();
        Transform player = PlayerController.singleton.transform;
        int pitch = Mathf.RoundToInt(PlayerController.singleton.playerCameraParent.localEulerAngles.x) % 360;
        string look = pitch > 180 ? $"{360 - pitch} up" : pitch > 0 ? $"{pitch} down" : "level";
        s.AppendLine($"player at {player.position}, heading {Mathf.RoundToInt(player.eulerAngles.y)}, looking {look}, hp {PlayerHealth.singleton.hp}, feed {UnityEngine.Object.FindObjectOfType<Feed>().feed}, {(Lift.singleton.IsInBunker ? "in the bunker" : "out of the bunker")}");
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
        {
            if (go.name.StartsWith("Ground") || go.name == "Canvas" || go.name == "Managers" || go.name == "ItemBase" || go == player.gameObject || go.name == "Pole") continue;
            float distance = Vector3.Distance(player.position, go.transform.position);
            if (distance > 60) continue;
            string extra = go.TryGetComponent(out ZombieHealth z) ? $", hp {z.hp}" + (z.dead ? ", dead" : "") : "";
            if (go.TryGetComponent(out PickableObj p)) extra += $", item {p.ItemID} x{p.Amount}";
            s.AppendLine($"  {go.name} at {go.transform.position}, {distance:F1} away, bearing {Bearing(player, go.transform.position)}{extra}");
        }
        string Page(Transform[] page) => string.Join(" ", page.Select(t => t.childCount == 0 ? "-" : t.GetChild(0).GetComponent<SpriteRenderer>().sprite.name.Replace("Item ", "")));
        s.AppendLine($"  recipe book: left page [{Page(SceneBuilder.LeftPage)}], right page [{Page(SceneBuilder.RightPage)}]");
        return s.ToString();
    }
}

static class GraphicExtensions
{
    /// <summary>True for the amount texts of item copies, which the slots list already shows.</summary>
    public static bool InItemCopy(this Graphic g)
    {
        for (Transform t = g.transform.parent; t != null; t = t.parent)
            if (t.GetComponent<Item>() != null) return true;
        return false;
    }
}
