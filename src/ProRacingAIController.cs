using UnityEngine;

/// <summary>
/// The car's component that holds its ProRacingAI: the engine calls it, and the car's vehicle
/// code reads input.
/// </summary>
public class ProRacingAIController : MonoBehaviour
{
    public ProRacingAI ai = new ProRacingAI();
    public ProRacingAI.InputParameters input = new ProRacingAI.InputParameters();

    protected void Start()
    {
        _Start();
    }

    protected void _Start()
    {
        ai.Init(rigidbody);
    }

    protected void FixedUpdate()
    {
        _FixedUpdate();
    }

    protected void _FixedUpdate()
    {
        ai.GetInput(input);
    }

    protected void OnDrawGizmos()
    {
        _OnDrawGizmos();
    }

    protected void _OnDrawGizmos()
    {
        ai.Draw();
    }
}
