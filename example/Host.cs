using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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

    public const string Help = "commands: wait S | key K | hold K S | click B | press B S | turn X Y | scroll V | drag A B | drag A out | ui Component.Method | slider Name V | toggle Name | trade N | mousedrag X | screen | world | help";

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
            case "key": Press(Enum.Parse<KeyCode>(a[1], true), 0); break;
            case "hold": Press(Enum.Parse<KeyCode>(a[1], true), Number(a[2])); break;
            case "click": Press(KeyCode.Mouse0 + Button(a[1]), 0); break;
            case "press": Press(KeyCode.Mouse0 + Button(a[1]), Number(a[2])); break;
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
            case "toggle":
                if (!SceneBuilder.Toggles.TryGetValue(string.Join(" ", a.Skip(1)), out Toggle toggle)) throw new ArgumentException("toggles: " + string.Join(", ", SceneBuilder.Toggles.Keys));
                toggle.isOn = !toggle.isOn;
                Frames(1);
                break;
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

    void Press(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Frames(1);
        Seconds(seconds);
        Input.SetKey(key, false);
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

    /// <summary>Clicks the menu button bound to Component.Method.</summary>
    void Click(string binding)
    {
        string[] parts = binding.Split('.');
        Type type = typeof(Item).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no component " + parts[0]);
        MethodInfo method = type.GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes) ?? throw new ArgumentException("no button method " + binding);
        var component = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType() == type);
        if (component == null) throw new ArgumentException("nothing on the screen runs " + parts[0]);
        try
        {
            method.Invoke(component, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        Frames(1);
    }

    void SetSlider(string name, float value)
    {
        if (!(SceneBuilder.Get(Settings.singleton, name) is Slider slider)) throw new ArgumentException(name + " is not a slider");
        slider.value = value;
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

    /// <summary>The open panels, every shown text, the filled slots and the time scale.</summary>
    public string Screen()
    {
        var s = new StringBuilder();
        Transform canvas = SceneBuilder.Canvas.transform;
        s.AppendLine($"time scale {Time.timeScale}");
        s.AppendLine("panels: " + string.Join(", ", Enumerable.Range(0, canvas.childCount).Select(canvas.GetChild).Where(c => c.gameObject.activeSelf && c.childCount > 0 && !c.name.EndsWith(" items")).Select(c => c.name)));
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
        return s.ToString();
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
        s.AppendLine($"player at {player.position}, heading {Mathf.RoundToInt(player.eulerAngles.y)}, hp {PlayerHealth.singleton.hp}, {(Lift.singleton.IsInBunker ? "in the bunker" : "out of the bunker")}");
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
