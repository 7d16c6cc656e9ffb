// Plays the engine's part, and no more: builds what a scene file would, fills in what the
// inspector would, delivers the engine's messages and moves the car from its input.
using System;
using System.IO;
using UnityEngine;

string path = args.Length > 0 ? args[0] : "example/track.json";
TextAsset track = new TextAsset(File.ReadAllText(path));
track.name = Path.GetFileNameWithoutExtension(path);

BaseCheckpointManager manager = new GameObject("CheckpointManager").AddComponent<BaseCheckpointManager>();
GameObject car = new GameObject("Car");
Rigidbody body = car.AddComponent<Rigidbody>();
Collider carCollider = car.AddComponent<Collider>();
ProRacingAIController controller = car.AddComponent<ProRacingAIController>();
controller.ai.racingLineFiles = new TextAsset[] { track };
controller.ai.traits = new DriverTraits();
controller.ai.respawn = new RespawnParameters { respawnOnStuck = true, respawnOutOfLimits = true };
GameObject checkpoint = new GameObject("Checkpoint");
checkpoint.AddComponent<Collider>();
checkpoint.AddComponent<BaseCheckpoint>().vehicles = new() { body };

car.SendMessage("Start");
// The car starts on the line's node nearest the origin, and the checkpoint stands halfway round.
controller.ai.Respawn();
BaseRacingLine line = (BaseRacingLine)UnityEngine.Object.FindObjectsOfType(typeof(BaseRacingLine))[0];
checkpoint.transform.position = line.GetNode(0.5f).position;

ProRacingAI.InputParameters input = controller.input;
Transform transform = car.transform;
bool wasAtCheckpoint = false;
for(int step = 1; step <= 180 * 50 && controller.ai.lapNumber < 2; ++step)
{
    car.SendMessage("FixedUpdate");

    // The physics: throttle and brake change the speed; steering, capped to -1..1, turns the
    // heading as a car with a 2.5 m wheelbase and 30 degrees of lock.
    float speed = Math.Max(0, body.velocity.magnitude + (8 * input.throttle - 12 * input.brake) * Time.fixedDeltaTime);
    float yaw = speed * (float)Math.Tan(Mathf.Clamp(input.steering, -1, 1) * 30 * Mathf.Deg2Rad) / 2.5f * Time.fixedDeltaTime;
    transform.rotation = new Quaternion(0, Mathf.Sin(yaw / 2), 0, Mathf.Cos(yaw / 2)) * transform.rotation;
    body.velocity = transform.forward * speed;
    transform.position = transform.position + body.velocity * Time.fixedDeltaTime;

    bool atCheckpoint = (transform.position - checkpoint.transform.position).magnitude < 6;
    if(atCheckpoint && !wasAtCheckpoint)
    {
        checkpoint.SendMessage("OnTriggerEnter", carCollider);
        if(manager.lastCheckpoints.TryGetValue(body, out Collider passed))
        {
            Console.WriteLine("{0,4:F0} s  registered at {1}", step * Time.fixedDeltaTime, passed.gameObject.name);
        }
    }
    wasAtCheckpoint = atCheckpoint;

    if(step % 50 == 0 || controller.ai.lapNumber == 2)
    {
        car.SendMessage("OnDrawGizmos");
        Gizmos.lines.Clear();
        Console.WriteLine("{0,4:F0} s  position {1}  speed {2,4:F1} m/s  throttle {3:F2}  brake {4:F2}  steering {5,5:F2}  track {6,4:P0}  lap {7}",
            step * Time.fixedDeltaTime, transform.position, speed, input.throttle, input.brake, input.steering, controller.ai.trackPercentage, controller.ai.lapNumber);
    }
}
