/*
 * Checks the MonoBehaviour entry points by sending Unity messages by name: a checkpoint's trigger
 * handler, and the controller's Start, FixedUpdate and OnDrawGizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests : Scene
{
    [Fact]
    public void CheckpointRegistersListedVehiclesOnly()
    {
        BaseCheckpointManager manager = new GameObject("manager").AddComponent<BaseCheckpointManager>();
        GameObject car = new GameObject("car");
        Rigidbody body = car.AddComponent<Rigidbody>();
        GameObject wheel = new GameObject("wheel");
        wheel.transform.parent = car.transform;
        Collider wheelCollider = wheel.AddComponent<Collider>();
        GameObject checkpoint = new GameObject("checkpoint");
        Collider checkpointCollider = checkpoint.AddComponent<Collider>();
        // Only body is listed, so only its colliders should register with the manager.
        checkpoint.AddComponent<BaseCheckpoint>().vehicles = new List<Rigidbody> { body };

        GameObject other = new GameObject("other");
        other.AddComponent<Rigidbody>();
        // A collider on an unlisted Rigidbody and a collider with no Rigidbody at all are both
        // ignored.
        checkpoint.SendMessage("OnTriggerEnter", other.AddComponent<Collider>());
        checkpoint.SendMessage("OnTriggerEnter", new GameObject("wall").AddComponent<Collider>());
        Assert.Empty(manager.lastCheckpoints);

        // The wheel's collider has no Rigidbody of its own but sits under the car. The hit is
        // recorded under the car's body, with the checkpoint's collider as the value.
        checkpoint.SendMessage("OnTriggerEnter", wheelCollider);
        Assert.Same(checkpointCollider, manager.lastCheckpoints[body]);
        Assert.Single(manager.lastCheckpoints);
    }

    [Fact]
    public void ControllerDrivesTheCarRoundTheLoop()
    {
        Loop();
        GameObject car = new GameObject("car");
        car.AddComponent<Rigidbody>();
        ProRacingAIController controller = car.AddComponent<ProRacingAIController>();
        // The AI's traits and respawn settings are assigned before the Start message, so they are
        // in place when the car is initialised.
        controller.ai.traits = new DriverTraits();
        controller.ai.respawn = new RespawnParameters();
        car.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        car.SendMessage("Start");
        car.SendMessage("FixedUpdate");
        Assert.Equal(1, controller.input.throttle);

        // At (3, 0, 20) the car is a little way round the loop from its start, so the percentage
        // is expected between 5% and 10%.
        car.transform.position = new Vector3(3, 0, 20);
        car.SendMessage("FixedUpdate");
        Assert.InRange(controller.ai.trackPercentage, 0.05f, 0.1f);
        car.SendMessage("OnDrawGizmos");
        Assert.NotEmpty(Gizmos.lines);
    }
}
