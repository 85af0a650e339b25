using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started through the example's host, played by typed commands.</summary>
public class Play
{
    public readonly Host Host;
    public readonly StringWriter Output = new StringWriter();

    public Play(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Host = new Host(Output);
    }

    public Play Run(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
        return this;
    }

    public static Slot[] Slots => Inventory.singleton.slots;
    public static Transform Player => PlayerController.singleton.transform;
    public static Item ItemOf(int id) => ItemBase.singleton.GetItem(id);

    /// <summary>Turns the player to face the point, as a mouse move by its bearing.</summary>
    public Play Face(Vector3 target)
    {
        Vector3 d = target - Player.position, f = Player.forward;
        double bearing = (Mathf.Rad2Deg * (Math.Atan2(d.x, d.z) - Math.Atan2(f.x, f.z)) + 540) % 360 - 180;
        return Run("turn " + bearing.ToString(CultureInfo.InvariantCulture) + " 0");
    }

    /// <summary>Faces the point and walks toward it until about the given distance is left.</summary>
    public Play Approach(Vector3 target, float within)
    {
        Face(target);
        Vector3 d = target - Player.position;
        d.y = 0;
        float seconds = (d.magnitude - within) / PlayerController.singleton.maxSpeed - 0.04f;
        return seconds > 0 ? Run("hold W " + seconds.ToString(CultureInfo.InvariantCulture)) : this;
    }

    /// <summary>Puts items straight into a slot and lets the hotbar follow.</summary>
    public Play Put(int slot, int id, int amount)
    {
        Slots[slot].AddItem(ItemOf(id), amount);
        HotBar.singleton.UpdateActiveItem();
        return this;
    }

    public static T Field<T>(object target, string name) => (T)SceneBuilder.Get(target, name);

    /// <summary>How many of the script's running coroutines, or repeating invokes, run the named method, as a
    /// profiler lists them.</summary>
    public static int Running(MonoBehaviour owner, string method)
    {
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        int count = 0;
        foreach (string list in new[] { "coroutines", "invokes" })
            foreach (object entry in (System.Collections.IEnumerable)typeof(Engine).GetField(list, any).GetValue(null))
            {
                Type type = entry.GetType();
                object runs = list == "invokes" ? (type.GetField("method", any).GetValue(entry) as MethodInfo)?.Name : type.GetField("root", any).GetValue(entry).GetType().Name;
                if (type.GetField("owner", any).GetValue(entry) == owner && runs != null && runs.ToString().Contains(method)) count++;
            }
        return count;
    }
}

public static class Zombies
{
    /// <summary>A zombie made from the scene's prefab and registered with the spawner, as Spawner.Spawn does.</summary>
    public static ZombieHealth Place(Vector3 position, bool infected = false)
    {
        GameObject prefab = infected ? SceneBuilder.InfectedZombie : SceneBuilder.UsualZombie;
        GameObject zombie = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
        Transform[] enemies = Spawner.singleton.Enemies;
        int index = System.Array.IndexOf(enemies, null);
        enemies[index] = zombie.transform;
        zombie.GetComponent<ZombieHealth>().index = index;
        return zombie.GetComponent<ZombieHealth>();
    }
}
