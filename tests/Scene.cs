using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stand-in's scene is one static list.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds racing lines and cars on the stand-in's scene, and empties the scene after each test.
/// </summary>
public class Scene : IDisposable
{
    public void Dispose()
    {
        foreach(Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
        {
            UnityEngine.Object.DestroyImmediate(t.gameObject);
        }
        Gizmos.lines.Clear();
        BaseCheckpointManager.instance = null;
    }

    /// <summary>
    /// An open straight of 200 m along z from origin.
    /// </summary>
    protected static BaseRacingLine Straight(float x = 0)
    {
        List<Vector3> points = new List<Vector3>();
        for(int i = 0; i <= 4; ++i)
        {
            points.Add(new Vector3(x, 0, 50 * i));
        }
        return Line(points, false);
    }

    /// <summary>
    /// A closed circle of radius 50 that starts at the origin heading along z and bends right.
    /// </summary>
    protected static BaseRacingLine Loop()
    {
        List<Vector3> points = new List<Vector3>();
        for(int i = 0; i < 12; ++i)
        {
            float a = i * (float)Math.PI / 6;
            points.Add(new Vector3(50 - 50 * Mathf.Cos(a), 0, 50 * Mathf.Sin(a)));
        }
        return Line(points, true);
    }

    protected static BaseRacingLine Line(List<Vector3> points, bool closed)
    {
        BaseRacingLine line = new GameObject("line").AddComponent<BaseRacingLine>();
        line.racingLinePositionControlPoints = points;
        line.closedPath = closed;
        return line;
    }

    /// <summary>
    /// A car at position looking along forward, its AI initialised on the scene's lines.
    /// </summary>
    protected static ProRacingAI Car(Vector3 position, Vector3 forward, float speed = 0)
    {
        GameObject car = new GameObject("car");
        Rigidbody body = car.AddComponent<Rigidbody>();
        car.transform.position = position;
        car.transform.rotation = Quaternion.LookRotation(forward);
        body.velocity = car.transform.forward * speed;
        ProRacingAI ai = new ProRacingAI();
        ai.traits = new DriverTraits();
        ai.respawn = new RespawnParameters();
        ai.Init(body);
        return ai;
    }

    protected static ProRacingAI.InputParameters Input(ProRacingAI ai)
    {
        ProRacingAI.InputParameters input = new ProRacingAI.InputParameters();
        ai.GetInput(input);
        return input;
    }

    protected static Transform Body(string name = "car")
    {
        return GameObject.Find(name).transform;
    }
}
