using System.IO;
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
        Random.InitState(seed);
        Host = new Host(Output);
    }

    public Play Run(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
        return this;
    }

    public static T Field<T>(object target, string name) => (T)SceneBuilder.Get(target, name);
}
