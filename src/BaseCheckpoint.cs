/*
 * Reports vehicles passing through a trigger: when a collider enters, it climbs from that collider
 * through its parents to the first Rigidbody, and if that body is listed in vehicles it passes the
 * body and this checkpoint's cached collider to BaseCheckpointManager.instance.RegisterCheckpoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseCheckpoint : MonoBehaviour 
{
    public List<Rigidbody>    vehicles;
    
    protected Collider _collider;

    protected void Awake()
    {
        _Awake();
    }
    
    protected void _Awake()
    {
        _collider = collider;
    }
    
    protected void OnTriggerEnter(Collider other)
    {
        _OnTriggerEnter(other);
    }
    
    protected void _OnTriggerEnter(Collider other)
    {
        Rigidbody rigidbody = other.rigidbody;
        for(Transform parent = other.transform.parent; rigidbody == null && parent != null; parent = parent.parent)
        {
            rigidbody = parent.rigidbody;
        }
        if(_collider != null && vehicles != null && vehicles.Contains(rigidbody))
        {            
            BaseCheckpointManager.instance.RegisterCheckpoint(rigidbody, _collider);
        }
    }
}
