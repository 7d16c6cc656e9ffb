/*
 * Drives an AI car by turning a Rigidbody's position, heading and velocity into throttle, brake,
 * steering and handbrake values on each GetInput call. Init, or SetRacingLine, samples each racing
 * line into nodes spaced marginOfError apart and builds a KDTree over their positions, so GetInput
 * can find the nearest node, turn its index into a track percentage and look ahead along the line
 * for speed and steering targets. When OvrideDest is set, a simpler controller that aims straight
 * at that transform replaces the racing-line logic. Both controllers share drift compensation and
 * a stuck timer that can call Respawn, which puts the car back on the line and zeroes its motion.
 * Init must run first, because GetInput and Respawn read the transform and rigidbody it caches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[System.Serializable]
public class ProRacingAI
{
    /// <summary>
    /// Filled in by GetInput each call: throttle and brake come from interpolation bands in 0..1,
    /// while steering can leave -1..1 once track-limit, drift or handbrake terms are added.
    /// </summary>
    public class InputParameters
    {
        public float throttle;
        public float brake;
        public float steering;
		public float handBreak;
    }
    
    /// <summary>
    /// One racing line and its samples: nodes[i] lies at percentage i*step, and nodeTree is built
    /// from the node positions in the same order, so an index found in the tree indexes nodes and
    /// converts straight to a percentage.
    /// </summary>
    protected class RacingLineInformation
    {
        public BaseRacingLine	racingLine;
        public List<RacingLineNode>	nodes;
        public KDTree 			nodeTree;
        public float 			trackLength;		
        /// <summary>
        /// Percentage distance between nodes, marginOfError / trackLength; for example 1 / 500 =
        /// 0.002, which gives about 500 nodes.
        /// </summary>
        public float            step;      
    }
    
    /// <summary>
    /// Distance2D flattens positions and headings onto the car's own height before measuring angles
    /// and distances; Distance3D keeps the full positions.
    /// </summary>
    public enum Distance { Distance2D, Distance3D }

    //==============================================================================================
    public TextAsset[] racingLineFiles;			
    
    /// <summary>
    /// Serialized starting choice; the currentRacingLine setter clamps it to the loaded lines, or
    /// sets -1 when none are loaded.
    /// </summary>
    [SerializeField] protected int _currentRacingLine;
    public Distance distance = Distance.Distance2D;
    public DriverTraits traits;
    public RespawnParameters respawn;
	/// <summary>
	/// Scale of the car in world units; a quarter of it is the distance from the line at which
	/// track-limit correction may start, e.g. 5 gives 1.25.
	/// </summary>
	public float vehicleSize = 5;
	/// <summary>
	/// Spacing of the sampled nodes in world units; smaller values give more nodes and finer
	/// percentages.
	/// </summary>
	public float marginOfError = 1;    
    protected List<RacingLineInformation> racingLineInformation;       
    protected Transform transform;
    protected Rigidbody rigidbody;

    /// <summary>
    /// -1 means no position history: respawn then uses the nearest node, and the shortcut filter in
    /// _GetInput is skipped for that call.
    /// </summary>
    protected float previousTrackPercentage = -1;
    protected float timeStuck;
    [HideInInspector] public float timeWrongWay;
    protected bool _isOutOfTrack;
    protected float _racingLineDistance;
    protected float _driftingTime;
    /// <summary>
    /// Percentage from the previous call, compared with the new one to count laps.
    /// </summary>
    protected float _oldTrackPercentage;
    protected float _trackPercentage;
    protected int _lapNumber;
    protected int _wrongWayCount;
    protected Vector3 originPosition = Vector3.zero;
    protected Vector3 currentNodePosition = Vector3.zero;
    protected Vector3 destinationPosition = Vector3.zero;
    protected Quaternion originRotation = Quaternion.identity;
    protected Quaternion currentNodeRotation = Quaternion.identity;

    //==============================================================================================
    public int currentRacingLine
    { 
        get { 
            return _currentRacingLine; 
        }
        
        set {
            // Any assignment, even of the current value, clamps to the loaded lines (5 with three
            // lines becomes 2) and clears the percentage history, so the next GetInput starts from
            // the nearest node without shortcut filtering.
            _currentRacingLine = -1;
            if(racingLineInformation != null && racingLineInformation.Count > 0)
            {
                _currentRacingLine = Mathf.Clamp(value, 0, racingLineInformation.Count-1);
            }
            
            previousTrackPercentage = -1;
        }
    }
    
    public float driftingTime
    { 
        get { return _driftingTime; }
    }
    
    public bool isOutOfTrack
    { 
        get { return _isOutOfTrack; }
    }
    
    public float racingLineDistance
    {
        get { return _racingLineDistance;  }
    }
    
    public float trackPercentage
    { 
        get { return _trackPercentage; }
    }
    
    public int lapNumber
    { 
        get { return _lapNumber; }
    }

    public float TimeStuck
    {
        get { return timeStuck;  }
        set {timeStuck = value; }
    }
    
    public int wrongWayCount
    {
        get { return _wrongWayCount; }
    }
    
    //==============================================================================================
    protected BaseRacingLine racingLine
    {
        // Each line accessor below returns null or 0 when no valid line is selected; _GetInput
        // stops early on a null nodeTree.
        get {
            if(racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].racingLine;
            }
            return null;
        }
    }
    
    protected List<RacingLineNode> nodes
    {
        get {
            if(racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].nodes;
            }
            return null;
        }
    }
    
    protected KDTree nodeTree
    {
        get
        {
            if(racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].nodeTree;
            }
            return null;
        }
    }
    
    protected float step
    {
        get
        {
            if(racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].step;
            }
            return 0;
        }
    }
    
    protected float trackLength
    {
        get
        {
            if(racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].trackLength;
            }
            return 0;
        }
    }
    //==============================================================================================
    public void Draw()
    {
        _Draw();
    }
    
    public void Init(Rigidbody r)
    {
        _Init(r);    
    }

	public void Respawn()
	{
		_Respawn ();
	}
    
    public void GetInput(InputParameters input)
    {
        _GetInput(input);    
    }
    //==============================================================================================
    protected void _Draw()
    {
        // Override mode draws a line to the override target, plus one to nextcar when that is set;
        // otherwise the sampled line is drawn, with the look-ahead target in red and the current
        // node in blue, both from the last GetInput.
        if(OvrideDest)
        {
            if(nextcar != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position, nextcar.transform.position);
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, OvrideDest.position);
        }
        else
        if(racingLine != null && nodes != null && nodes.Count > 0)
        {
            Gizmos.color = Color.cyan;
            int		c = nodes.Count;
            if(this.distance == Distance.Distance3D)
            {
                for(int s = 0; s < c-1; ++s)
                {
                    Gizmos.DrawLine(nodes[s].position, nodes[s+1].position);
                }
            }
            else
            {
                // In 2D mode the line is drawn at the car height recorded by the last GetInput,
                // matching the flattened positions used for steering.
                Vector3	origin;
                Vector3	destination = nodes[0].position;
                destination.y = originPosition.y;
                for(int s = 1; s < c; ++s)
                {
                    origin = destination;
                    destination = nodes[s].position;
                    destination.y = originPosition.y;
                    Gizmos.DrawLine(origin, destination);
                }
            }
            
            Gizmos.color = Color.red;
            Gizmos.DrawLine(originPosition, destinationPosition);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(originPosition, currentNodePosition);
        }
    }
    
    protected void _Init(Rigidbody r)
    {
        rigidbody = r;
        transform = r.transform;
        
        racingLineInformation = new List<RacingLineInformation>();
        // Without racing line files, every BaseRacingLine found in the scene becomes a line;
        // otherwise each JSON file builds a line on a new GameObject named after the file.
        if(racingLineFiles == null || racingLineFiles.Length == 0)
        {
            BaseRacingLine[]	rls = UnityEngine.Object.FindObjectsOfType(typeof(BaseRacingLine)) as BaseRacingLine[];
            foreach(BaseRacingLine rl in rls)
            {
                RacingLineInformation	info = new RacingLineInformation();
                info.racingLine = rl;
                racingLineInformation.Add(info);
            }
        }
        else
        {
            foreach(TextAsset file in racingLineFiles)
            {                
                RacingLineInformation	info = new RacingLineInformation();
				info.racingLine = BaseRacingLine.FromJson(file.text, new GameObject(file.name));
                racingLineInformation.Add(info);
            }
        }
        foreach(RacingLineInformation info in racingLineInformation)
        {
            if(info != null && info.racingLine != null)
            {
                // Spline length over percentage 0 to 1, used to express the node spacing as a
                // percentage.
                info.trackLength	= Vector3Spline.instance.GetDistance(info.racingLine.racingLinePositionControlPoints, info.racingLine.closedPath, 0, 1);
                info.step			= marginOfError/ info.trackLength;
                
                info.nodes	= new List<RacingLineNode>();				
                // Accumulating step gives about 1/step nodes, e.g. 500 for step 0.002, with the
                // last node just under percentage 1.
                for(float percentage = 0; percentage < 1; percentage += info.step)
                {
                    info.nodes.Add(info.racingLine.GetNode(percentage));
                }
                
                List<Vector3>	positions = new List<Vector3>();	
                foreach(RacingLineNode node in info.nodes)
                {
                    positions.Add(node.position);
                }
                // Positions are added in node order so that tree indices and node indices match.
                info.nodeTree = KDTree.MakeFromPoints(positions.ToArray());
            }
        }

        // Self-assignment runs the setter, clamping the serialized index to the lines just loaded
        // and clearing the percentage history.
        currentRacingLine = currentRacingLine;
    }
    


    /// <summary>
    /// Override-mode respawn: the car stays where it is unless an object named AreanaCenter exists
    /// and the car is farther from it on the ground plane than that object's first child's local
    /// offset, in which case it moves to the center.
    /// </summary>
    protected void _RespawnO()
	{   
		Vector3	position = this.transform.position;

        GameObject go = GameObject.Find("AreanaCenter");
        if (go)
        {
            Vector3 pL = position - go.transform.position;
            pL.y = 0.0f;
            if (pL.magnitude > go.transform.GetChild(0).localPosition.magnitude)
            {
                position = go.transform.position;
            }
        }

        // 3D adds the height offset to the chosen position; 2D uses the car's current height plus
        // the offset.
        if(distance == Distance.Distance3D)
		{
			position.y += respawn.respawnHeightOffset;
		}
		else
		{
			position.y = this.transform.position.y + respawn.respawnHeightOffset;
		}
        timeStuck = 0;
        this.transform.position = position;
		// The car is set upright, and both velocities are cleared so it does not keep its old
		// motion.
		this.transform.up 				= Vector3.up;
        rigidbody.velocity				= Vector3.zero;
        rigidbody.angularVelocity		= Vector3.zero;
        
        // WakeUp makes a sleeping body respond to physics at once.
        rigidbody.WakeUp();

    }

    protected void _Respawn()
    {
        // In override mode there is no racing line to return to, so the in-place respawn is used.
        if(OvrideDest)
        {
            _RespawnO();
            return;
        }

        RacingLineNode	node;
        // With a history, the car goes back to the last accepted percentage on the line; without
        // one, to the nearest sampled node, which needs the nodeTree built by Init.
        if(previousTrackPercentage >= 0)
        {
            node = this.racingLine.GetNode(previousTrackPercentage);
        }
        else
        {
            int	nodeIndex = nodeTree.FindNearest(this.transform.position);
            node = nodes[nodeIndex];
        }   
        
        timeStuck = 0;
        timeWrongWay = 0;

        Vector3	position = node.position;
		// 3D uses the node height plus the offset; 2D keeps the car's current height plus the
		// offset.
		if(distance == Distance.Distance3D)
		{
			position.y += respawn.respawnHeightOffset;
		}
		else
		{
			position.y = this.transform.position.y + respawn.respawnHeightOffset;
		}
        this.transform.position = position;
        // Taking the node rotation points the car along the racing line.
        this.transform.rotation = node.rotation;    
        
        rigidbody.velocity				= Vector3.zero;
        rigidbody.angularVelocity		= Vector3.zero;
        
        rigidbody.WakeUp();
	}

    public Transform mOvrideDest;
    public NavMeshAgent navMeshAgent;
    public Transform OvrideDest
    {
        get
        {
            return mOvrideDest;
        }
        // Assigning looks up a NavMeshAgent on the car if none is set, points it at the target,
        // and sets directionTime past maxDirectionTime so the next override input restarts the
        // direction timer.
        set
        {
            mOvrideDest = value;
            if(navMeshAgent == null)
            {
                navMeshAgent = transform.GetComponent<NavMeshAgent>();
            }
            if(navMeshAgent && mOvrideDest)
            {
                navMeshAgent.destination = mOvrideDest.position + new Vector3(0, -105, 0);
            }
            directionTime = maxDirectionTime * 10;
        }
    }
    /// <summary>
    /// Finds the same node as _Respawn and clears both timers and the car's velocities, but leaves
    /// the car's position and rotation as they are; it still needs a loaded line for the node
    /// lookup.
    /// </summary>
    public void ResetRigid()
    {
        RacingLineNode	node;
        if(previousTrackPercentage >= 0)
        {
            node = this.racingLine.GetNode(previousTrackPercentage);
        }
        else
        {
            int	nodeIndex = nodeTree.FindNearest(this.transform.position);
            node = nodes[nodeIndex];
        }   
        
        timeStuck = 0;
        timeWrongWay = 0;

        Vector3	position = node.position;
        if(distance == Distance.Distance3D)
        {
            position.y += respawn.respawnHeightOffset;
        }
        else
        {
            position.y = this.transform.position.y + respawn.respawnHeightOffset;
        }

        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;

        rigidbody.WakeUp();
    }

    /// <summary>
    /// Timer in seconds for the override controller; currentDirection selects which speed-band
    /// table _GetInputO uses.
    /// </summary>
    private float maxDirectionTime = 10;
    private float directionTime = 0;
    private bool currentDirection = false;
    public MonoBehaviour[] allthecars = new MonoBehaviour[0];
    MonoBehaviour nextcar;
    protected void _GetInputO(InputParameters input)
    {
        Vector3 destination = OvrideDest.position;

        Vector3	velocity						= this.rigidbody.velocity;
        float	speed							= velocity.magnitude;

        // Aims straight at the override target; no racing line or nodes are used in this
        // controller.
        Vector3 dir                         = destination - transform.position;
        float dirM = dir.magnitude;

        Vector3 forw = transform.forward;
        Vector3 up = transform.up;

        float steeringAngle = MathHelper.GetAngle(
                transform.forward,
                dir,
                transform.up);

        float steeringDirection = Mathf.Sign(steeringAngle);

        float targetSpeed = 0;
        nextcar = null;
        float currentSin = Mathf.Sin(Mathf.Deg2Rad * traits.driftThreshold);
        float currentBraking = 0.5f * (1 + traits.driftBraking);
        float currentCounterSteering = 0.5f * (1 + traits.driftCounterSteering);

        float angleAbs = Mathf.Abs(steeringAngle);


        // Target speed is 100 when roughly facing the target, 7 past 20 degrees, and 5 when also
        // within 10 units.
        targetSpeed = 100;
        if (angleAbs > 20)
        {
            targetSpeed = 7;
        }
        if (dirM < 10 && angleAbs > 20)
        {
            targetSpeed = 5;
        }

        // Exponent for shaping the steering; a steeringSensibility of 1 gives 1, and 0.5 gives
        // 1.5, which softens small angles.
        float currentSteeringSensibility = 0.5f * (1 + 1f / traits.steeringSensibility);

        // The timer restarts once it passes maxDirectionTime or on the first call; directionTime
        // grows by deltaTime each call.
        if (directionTime > maxDirectionTime || !currentDirection)
        {
            currentDirection = true;
            directionTime = 0;
        }
                
        directionTime += Time.deltaTime;
        // Speed bands around the target, e.g. 7 gives 6.3, 7.35 and 7.7: full throttle below the
        // first, throttle fading to 0 up to the second, brake rising to 1 up to the third, full
        // brake above.
        float targetSpeed1 = 0.9f * targetSpeed;
        float targetSpeed2 = 1.05f * targetSpeed;
        float targetSpeed3 = 1.1f * targetSpeed;
        if (currentDirection)
        {
            if (speed < targetSpeed1)
            {
                input.throttle = 1;
                input.brake = 0;
            }
            else
            {
                if (targetSpeed1 <= speed && speed < targetSpeed2)
                {
                    input.throttle = Mathf.Lerp(1, 0, Mathf.InverseLerp(targetSpeed1, targetSpeed2, speed));
                    input.brake = 0;
                }
                else
                {
                    if (targetSpeed2 <= speed && speed < targetSpeed3)
                    {
                        input.throttle = 0;
                        input.brake = Mathf.Lerp(0, 1, Mathf.InverseLerp(targetSpeed2, targetSpeed3, speed));
                    }
                    else
                    {
                        input.throttle = 0;
                        input.brake = 1;
                    }
                }
            }
        } else
        {

            if (speed < targetSpeed1)
            {
                input.throttle = 0;
                input.brake = 1;
            }
            else
            {
                if (targetSpeed1 <= speed && speed < targetSpeed2)
                {
                    input.brake = Mathf.Lerp(1, 0, Mathf.InverseLerp(targetSpeed1, targetSpeed2, speed));
                    input.throttle = 0;
                }
                else
                {
                    if (targetSpeed2 <= speed && speed < targetSpeed3)
                    {
                        input.brake = 0;
                        input.throttle = Mathf.Lerp(0, 1, Mathf.InverseLerp(targetSpeed2, targetSpeed3, speed));
                    }
                    else
                    {
                        input.throttle = 1;
                        input.brake = 0;
                    }
                }
            }
            steeringDirection *= -1;
        }
        
        // Steering follows the sine of the angle to the target raised to the exponent, e.g. 30
        // degrees with exponent 1 gives 0.5 in the angle's direction.
        input.steering = steeringDirection * Mathf.Pow(Mathf.Abs(Mathf.Sin(steeringAngle*Mathf.Deg2Rad)), currentSteeringSensibility);

        input.handBreak = 0;
        
        // A close target off by more than 10 degrees, or any target more than 90 degrees away,
        // multiplies steering by 10 and pulls the handbrake for a tight turn.
        if ((dirM < 10 && angleAbs > 10) || angleAbs > 90)
        {
            input.steering *= 10;
            input.handBreak = 1;
        }


        if (speed > 4)
        { 
            // Sine of the angle between the car's heading and its velocity, measuring sideways
            // slide; only checked above 4 m/s.
            float slideAngle = Mathf.Sin(Mathf.Deg2Rad * MathHelper.GetAngle(forw, velocity, up));
            if (Mathf.Abs(slideAngle) > currentSin)
            {
                float currentCompensation = currentBraking * slideAngle;

                // With driftBraking and counter-steering traits of 1 and a 30 degree slide (0.5),
                // throttle is capped at 0.25, brake raised to at least 0.25 and steering gains
                // 0.5.
                input.throttle = Mathf.Min(input.throttle, 0.5f * Mathf.Abs(1 - currentCompensation));
                input.brake = Mathf.Max(input.brake, 0.5f * Mathf.Abs(currentCompensation));
                input.steering += currentCounterSteering * slideAngle;

                _driftingTime += Time.fixedDeltaTime;
            }
            else
            {
                _driftingTime = 0;
            }
        }
        else
        {
            _driftingTime = 0;
        }
        // This stuck timer does not read respawnOnStuck; maxRespawnSpeed is in km/h, so 5 becomes
        // about 1.39 m/s.
        if (speed < respawn.maxRespawnSpeed / 3.6f)
        {
            timeStuck += Time.fixedDeltaTime;
        }
        else
        {
            timeStuck = 0;
        }
        // The respawn goes to _RespawnO because an override is set, and this call's input is
        // forced to a full stop.
        if (timeStuck > respawn.timeStuckTillRespawn)
        {
            _Respawn();
            input.throttle = 0;
            input.brake = 1;
            input.steering = 0;
        }
    }

    protected void _GetInput(InputParameters input)
    {
        if(OvrideDest)
        {
            _GetInputO(input);
            return;
        }

        if(nodeTree == null)
        {
            return;
        }
        
        // Nearest node index times step gives the percentage, e.g. node 250 with step 0.002 gives
        // 0.5.
        int	index = nodeTree.FindNearest(transform.position);
        float	percentage = index*this.step;
        if(previousTrackPercentage >= 0)
        {            
            // The smaller of the forward and wrapped gaps is used, so 0.98 to 0.01 counts as 0.03
            // and is accepted across the start line.
            float	distance = Mathf.Abs(percentage-previousTrackPercentage);
            if(!respawn.allowShortcuts && Mathf.Min(distance, 1-distance) > 0.1)
            {
                // A jump over 0.1 is replaced by the distance the current speed covers, e.g. 20
                // m/s for 0.02 s on a 500 m line adds 0.0008.
                percentage = previousTrackPercentage + this.rigidbody.velocity.magnitude*Time.fixedDeltaTime/trackLength;
            }
        }
        previousTrackPercentage = percentage;

        RacingLineNode 	node = racingLine.GetNode(percentage); 

        TrackSector    	sector = this.racingLine.GetTrackInformation(percentage); 		
        // The sector at the current point gives a look-ahead, which then selects the sector range
        // ahead of the car; the 0.0001 floor keeps that range from being empty.
        sector = this.racingLine.GetTrackInformation(percentage, percentage + Mathf.Max(0.0001f, 0.5f*sector.lookAheadDistance*(1+traits.anticipation)));
                
        // Traits scale sector values by 0.5*(1+trait), so 1 keeps the value and 0 halves it, e.g.
        // gripModifier 40 with speed trait 0.5 gives 30; each result is floored at 0.0001.
        float	targetSpeed 				= 0.5f * sector.gripModifier*(1+traits.speed); 		
        targetSpeed = Mathf.Max(0.0001f, targetSpeed);
        float	targetAcceleration 			= 0.5f * sector.decelerationModifier*(1+traits.aggressiveness);
        targetAcceleration = Mathf.Max(0.0001f, targetAcceleration);
        float	lookAheadDistance			= 0.5f * sector.lookAheadDistance*(1+traits.anticipation);
        lookAheadDistance = Mathf.Max(0.0001f, lookAheadDistance);

        float	driftSin					= Mathf.Sin(Mathf.Deg2Rad*traits.driftThreshold);
        float	driftBraking				= 0.5f * (1+traits.driftBraking);
        float	driftCounterSteering		= 0.5f * (1+traits.driftCounterSteering);
       
        float	steeringSensibility			= 0.5f * (1+1/traits.steeringSensibility);
        float	gravity						= Physics.gravity.magnitude;
        
        
        
        // The look-ahead node is the steering and speed target.
        float percentage2 = percentage + lookAheadDistance;
        RacingLineNode 	node2 = racingLine.GetNode(percentage2); 
        
       

        this.originPosition					= transform.position;
        this.originRotation					= transform.rotation;
        this.destinationPosition			= node2.position;
        
        Vector3	velocity						= this.rigidbody.velocity;
        
        this.currentNodePosition			= node.position;
        this.currentNodeRotation				= node.rotation;
        Vector3	currentLeftPosition				= node.GetLeftBorderPosition();
        Vector3	currentRightPosition			= node.GetRightBorderPosition();
        Vector3 currentNodeLeftWall = node.GetLeftWallPosition();
        Vector3 currentNodeRightWall = node.GetRightWallPosition();


        // In 2D all points are moved to the car's height and both rotations keep only their
        // horizontal heading, so slopes do not change angles or distances.
        if (this.distance == Distance.Distance2D)
            {
                velocity							.y = 0;
                this.destinationPosition			.y = this.originPosition.y;
                this.currentNodePosition			.y = this.originPosition.y;
                currentLeftPosition					.y = this.originPosition.y;
                currentRightPosition				.y = this.originPosition.y;
                currentNodeLeftWall                .y = this.originPosition.y;
                currentNodeRightWall                .y = this.originPosition.y;
            
                Vector3	forward = transform.forward;
                this.originRotation = Quaternion.LookRotation(new Vector3(forward.x, 0, forward.z));  
            
                forward = this.currentNodeRotation*Vector3.forward;
                this.currentNodeRotation = Quaternion.LookRotation(new Vector3(forward.x, 0, forward.z));  
            }
        
        // In 2D this is the horizontal speed only, since velocity.y was zeroed.
        float	speed = velocity.magnitude;  

        // Speed Control
        
        float	maxSpeed		= MathHelper.GetMaxSpeed(
                                    this.originPosition, 
                                    this.originRotation, 
                                    this.destinationPosition,
                                    node2.maxSpeed, 
                                    targetSpeed, 
                                    targetAcceleration, 
                                    gravity);

        
        // Radius needed to reach the target from the car's heading, compared below with the radius
        // that MathHelper allows at the current speed.
        float	desiredRadius	= MathHelper.GetCircleRadius(
                                    this.originPosition, 
                                    this.originRotation, 
                                    this.destinationPosition);

        
        float	maximumRadius	= MathHelper.GetCircleRadius(
                                    speed, 
                                    targetSpeed, 
                                    gravity);

        Vector3	dir				= this.destinationPosition-this.originPosition;
        Vector3	u				= this.originRotation*Vector3.forward;
        Vector3	up				= this.originRotation*Vector3.up;

        // Signed angle from the car's forward to the look-ahead target about the car's up axis;
        // its sign picks the turn side.
        float	steeringAngle	= MathHelper.GetAngle(
                                    u, 
                                    dir, 
                                    up);
        
        float	steeringDirection = Mathf.Sign(steeringAngle);

        
        Vector3	nodeU			= this.currentNodeRotation*Vector3.forward;
        Vector3	nodeUp			= this.currentNodeRotation*Vector3.up;            

        Vector3	currentDir			= this.currentNodePosition-this.originPosition;
        Vector3	currentLeftDir		= currentLeftPosition-this.currentNodePosition;
        Vector3	currentRightDir		= currentRightPosition-this.currentNodePosition; 
        Vector3 currentNodeLeftDir = currentNodeLeftWall - this.currentNodePosition;
        Vector3 currentNodeRightDir = currentNodeRightWall - this.currentNodePosition;
                 
        // Signed angle between the node's forward and the car's offset from the node; negative is
        // paired with the left border and positive with the right below.
        float	currentAngle	= MathHelper.GetAngle(
            nodeU, 
            -currentDir,
            nodeUp);

        float	currentDistance				= currentDir.magnitude;			
        float	currentLeftDistance 		= currentLeftDir.magnitude;
        float	currentRightDistance		= currentRightDir.magnitude; 
        float currentNodeLeftDistance = currentNodeLeftDir.magnitude;
        float currentNodeRightDistance = currentNodeRightDir.magnitude;
       
        // Normal driving runs unless the target is 90 degrees or more away and the car is at or
        // below 10 km/h; in that case the turn-around branch runs.
        if(Mathf.Abs(steeringAngle) < 90 || speed*3.6>10)
        {
            // Same bands as the override controller, around maxSpeed: e.g. 30 gives 27, 31.5 and
            // 33, and 29.25 lies halfway into the throttle fade, giving 0.5.
            float targetSpeed1 = 0.9f * maxSpeed;
            float targetSpeed2 = 1.05f * maxSpeed;
            float targetSpeed3 = 1.1f * maxSpeed;
            if (speed< targetSpeed1)
            {
                input.throttle = 1;
                input.brake = 0;
            }
            else
            if (speed >= targetSpeed1 && speed < targetSpeed2)
            {
                input.throttle = Mathf.Lerp(1, 0, Mathf.InverseLerp(targetSpeed1, targetSpeed2, speed));
                input.brake = 0;
            }
            else
            if (speed >= targetSpeed2 && speed < targetSpeed3)
            {
                input.throttle = 0;
                input.brake = Mathf.Lerp(0, 1, Mathf.InverseLerp(targetSpeed2, targetSpeed3, speed));
            }
            else
            {
                input.throttle = 0;
                input.brake = 1;
            }
            
            // When the speed-based radius exceeds the radius needed, steering goes to full lock
            // toward the target.
            if (maximumRadius > desiredRadius )
            {
                input.steering = Mathf.Sign(steeringAngle);
            }
            else
            {
                input.steering = steeringDirection * Mathf.Pow(Mathf.Abs(Mathf.Sin(steeringAngle * Mathf.Deg2Rad)), steeringSensibility);
            }

                      
            // Correction starts at 0.75 of the border distance and grows to full at 0.75 of the
            // wall distance, e.g. border 4 and wall 8 give 3 to 6, so 4.5 gives 0.5.
            if(traits.avoidTrackLimits && currentDistance > vehicleSize / 4)
            {
                float	trackLimitsBraking		= 0.1f*traits.trackLimitsBraking;
                float	trackLimitsSteering		= traits.trackLimitsSteering;
                if(currentAngle < 0 && currentDistance > currentLeftDistance*0.75f)
                {
                    float deltaBrake = Mathf.InverseLerp(currentLeftDistance*0.75f, currentNodeLeftDistance*0.75f, currentDistance);
                                        
                    // Throttle is scaled down and brake scaled up by up to a tenth of
                    // trackLimitsBraking, and steering is pushed away from the side the car has
                    // drifted to.
                    input.throttle *= Mathf.Lerp(1, 1-trackLimitsBraking, deltaBrake);
                    input.brake *= Mathf.Lerp(1, 1+trackLimitsBraking, deltaBrake);
                    input.steering += Mathf.Lerp(0, trackLimitsSteering, deltaBrake);
                }
                else
                if(currentAngle > 0 && currentDistance > currentRightDistance*0.75f)
                {
                    float deltaBrake = Mathf.InverseLerp(currentRightDistance*0.75f, currentNodeRightDistance*0.75f, currentDistance);

                    input.throttle *= Mathf.Lerp(1, 1-trackLimitsBraking, deltaBrake);
                    input.brake *= Mathf.Lerp(1, 1+trackLimitsBraking, deltaBrake);
                    input.steering -= Mathf.Lerp(0, trackLimitsSteering, deltaBrake);
                }
            }
            
        }
        else
        {
            // Turn-around: if the nearest node lies within 40 degrees of the heading, drive
            // forward at full lock toward the target side; otherwise brake with the opposite lock.
            if(steeringAngle < 0)
            {
                if(Mathf.Abs(MathHelper.GetAngle(u, currentDir, up)) < 40)
                {
                    input.throttle = 1;
                    input.brake = 0;
                    input.steering = -1;
                }
                else
                {
                    input.throttle = 0;
                    input.brake = 1;
                    input.steering = 1;
                }
            }
            else if(steeringAngle > 0)
            {
                if(Mathf.Abs(MathHelper.GetAngle(u, currentDir, up)) < 40)
                {
                    input.throttle = 1;
                    input.brake = 0;
                    input.steering = 1;
                }
                else
                {
                    input.throttle = 0;
                    input.brake = 1;
                    input.steering = -1;
                }
            }
        }
             
        if(speed > 4)
        { 
            float	slideAngle = Mathf.Sin(Mathf.Deg2Rad*MathHelper.GetAngle(u, velocity, up));
            
            // Same slide compensation as the override controller, with the threshold given by
            // driftThreshold, e.g. 10 degrees gives about 0.174.
            if(Mathf.Abs(slideAngle) > driftSin)
            {
                float	currentCompensation = driftBraking * slideAngle;
                input.throttle 	= Mathf.Min(input.throttle, 0.5f*Mathf.Abs(1-currentCompensation));
				input.brake		= Mathf.Max(input.brake, 0.5f*Mathf.Abs(currentCompensation));
                input.steering += driftCounterSteering * slideAngle;

                _driftingTime += Time.fixedDeltaTime;
            }
            else
            {
                _driftingTime = 0;
            }
        }
        else
        {
            _driftingTime = 0;
        }

        // Speed here is in m/s, and maxRespawnSpeed is in km/h, hence the 3.6.
        if(respawn.respawnOnStuck && speed < respawn.maxRespawnSpeed/3.6f)
        {
            timeStuck += Time.fixedDeltaTime;
        }
        else
        {
            timeStuck = 0;
        }
        
        if(respawn.respawnOnWrongWay && Mathf.Abs(steeringAngle) > 90)
        {
            // A zero timer marks the start of a wrong-way spell, so _wrongWayCount rises once per
            // spell rather than once per call.
            if(timeWrongWay == 0)
            {
                _wrongWayCount += 1;
            }
            timeWrongWay += Time.fixedDeltaTime;
        }
        else
        {
            timeWrongWay = 0;
        }
               
        // Out-of-limits respawn uses the wall distances, while isOutOfTrack below uses the nearer
        // border distances.
        if((respawn.respawnOnStuck && timeStuck > respawn.timeStuckTillRespawn) || (respawn.respawnOnWrongWay && timeWrongWay > respawn.timeWrongWayTillRespawn) || (respawn.respawnOutOfLimits && ((currentAngle < 0 && currentDistance > currentNodeLeftDistance) || (currentAngle > 0 && currentDistance > currentNodeRightDistance))))
        {
            _Respawn();
        }
            

        _trackPercentage = percentage;
        _racingLineDistance = currentDistance;
        _isOutOfTrack = (currentAngle < 0 && currentDistance > currentLeftDistance) || 
                        (currentAngle > 0 && currentDistance > currentRightDistance);
        
        // An open path has no wrap, so near its end the car is sent back to the start, where the
        // percentage history restarts.
        if(_trackPercentage >= 0.98f && !racingLine.closedPath)
        {
            Debug.Log("Respawn Respawn Respawn");
            previousTrackPercentage = 0;
            _trackPercentage = -1;
            _Respawn();
        }

        // A jump over 0.1 from above 0.9 to below 0.1 counts a lap, e.g. 0.995 to 0.002, and any
        // other jump subtracts one; after an open-path respawn _trackPercentage is -1, so a jump
        // from 0.98 also counts as a lap.
        if (Mathf.Abs(_trackPercentage - _oldTrackPercentage) > 0.1f)
        {
            if (_oldTrackPercentage > 0.9f && _trackPercentage < 0.1f)
            {
                _lapNumber += 1;
            }
            else
            {
                _lapNumber -=1;
                Debug.LogWarning("There is wrong : may be you did not start driving car from start point or you drive in wrong way");
            }
        }
        
        

        _oldTrackPercentage = _trackPercentage;
    }

    public void SetRacingLine(BaseRacingLine racingLine)
    {
        // Replaces all loaded lines with this single line, samples it the same way as _Init does,
        // and clears the position history and timers.
        racingLineInformation = new List<RacingLineInformation>();
        RacingLineInformation info = new RacingLineInformation();
        info.racingLine = racingLine;
        racingLineInformation.Add(info);

        foreach (RacingLineInformation info1 in racingLineInformation)
        {
            if (info1 != null && info1.racingLine != null)
            {
                info1.trackLength = Vector3Spline.instance.GetDistance(info1.racingLine.racingLinePositionControlPoints, info1.racingLine.closedPath, 0, 1);
                info1.step = marginOfError / info1.trackLength;

                info1.nodes = new List<RacingLineNode>();
                for (float percentage = 0; percentage < 1; percentage += info1.step)
                {
                    info1.nodes.Add(info1.racingLine.GetNode(percentage));
                }

                List<Vector3> positions = new List<Vector3>();
                foreach (RacingLineNode node in info1.nodes)
                {
                    positions.Add(node.position);
                }
                info1.nodeTree = KDTree.MakeFromPoints(positions.ToArray());
            }
        }
        previousTrackPercentage = -1;
        _trackPercentage = -1;
        timeStuck = 0;
        timeWrongWay = 0;
        // The setter clamps the index to the one loaded line, giving 0.
        currentRacingLine = currentRacingLine;
        Debug.Log("Current Racing Line is : " + currentRacingLine+"  "+ racingLineInformation.Count);
    }
}
