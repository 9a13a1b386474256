/*
 * Resets the game and feeds it command strings one by one through Game.Do. Tests run one at a time
 * because the engine's objects and input are static and shared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scenes as a player does, through its input commands.</summary>
internal static class Play
{
    public static void Start(params string[] commands)
    {
        Game.Start();
        Then(commands);
    }

    public static void Then(params string[] commands)
    {
        foreach (var command in commands)
        {
            Game.Do(command);
        }
    }

    public static List<T> All<T>() => Engine.Objects.SelectMany(o => o.GetComponents<T>()).ToList();

    /// <summary>
    /// First throws when there is none.
    /// </summary>
    public static T One<T>() => All<T>().First();

    public static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Enemy");
}
