/*
 * Respawn settings read by ProRacingAI: the trigger flags, times in seconds, speed in km/h and the
 * height offset.
 */
using UnityEngine;

[System.Serializable]
public class RespawnParameters
{
    public bool allowShortcuts;
    public bool respawnOutOfLimits;
    public bool respawnOnStuck;
    public bool respawnOnWrongWay;
    public float timeStuckTillRespawn = 3;

    public float timeWrongWayTillRespawn = 3;
    public float maxRespawnSpeed = 5;
    public float respawnHeightOffset = 1;
}
