/*
 * Keeps, for each vehicle's rigidbody, the collider of the checkpoint it registered last, so a
 * later registration replaces an earlier one, and points the static instance at whichever manager
 * woke last.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseCheckpointManager : MonoBehaviour
{
    public static BaseCheckpointManager instance;

    /// <summary>
    /// The checkpoint that each vehicle passed last.
    /// </summary>
    public Dictionary<Rigidbody, Collider> lastCheckpoints = new Dictionary<Rigidbody, Collider>();

    protected void Awake()
    {
        _Awake();
    }

    protected void _Awake()
    {
        instance = this;
    }

    public void RegisterCheckpoint(Rigidbody vehicle, Collider checkpoint)
    {
        lastCheckpoints[vehicle] = checkpoint;
    }
}
