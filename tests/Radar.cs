// Runs the scripts as the example does: its scene, the engine stand-in's frames, its commands, and the Maps
// replacement started once on 127.0.0.1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GoogleMaps;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Radar
{
    private static readonly string Maps = MapsServer.Start("http://127.0.0.1:0");

    /// <summary>A new scene with empty sector lists, not yet run.</summary>
    public static App New(string baseUrl = null)
    {
        Environment.SetEnvironmentVariable("WWW_BASE_URL", baseUrl ?? Maps);
        foreach (FieldInfo list in typeof(RadarSystem).GetFields(BindingFlags.Public | BindingFlags.Static)
                     .Concat(typeof(OpenPopUp).GetFields(BindingFlags.Public | BindingFlags.Static)))
            ((IList)list.GetValue(null)).Clear();
        return new App();
    }

    /// <summary>A new scene run until the first search has finished, then the given commands.</summary>
    public static App Start(params string[] commands)
    {
        App app = New();
        app.Settle();
        foreach (string command in commands) app.Run(command);
        return app;
    }

    /// <summary>The texts shown under an object, in order.</summary>
    public static string[] Texts(GameObject root) => root.GetComponentsInChildren<Text>()
        .Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text).ToArray();

    /// <summary>The names shown on the active sector canvases, by direction.</summary>
    public static Dictionary<string, string[]> Sectors(App app) => App.Directions.Zip(app.Canvases)
        .Where(d => d.Second.activeSelf).ToDictionary(d => d.First, d => Texts(d.Second).Where(t => !t.EndsWith(" Km")).ToArray());

    public static Vector3 Relative(App app, GameObject canvas) => canvas.transform.position - app.Player.transform.position;

    public static GameObject Icon(GameObject canvas) => canvas.transform.GetChild(0).GetChild(0).gameObject;
}
