/*
 * Drives one ragdoll through a launch-and-fly round. Start freezes every part as kinematic,
 * StartSimulate releases the parts and fires an impulse at the chest, and FixedUpdate then scores
 * air time, flips and speed while the GameplayController state is SIMULATING. ListPart[0] is
 * treated as the chest throughout, so its position in the array matters. Grip on a vehicle is
 * tracked through the FixedJoint list that CheckHolder fills from the DollPartHolders and that
 * Eject destroys; while any of those joints survives, the doll counts as driving. Pose holds go to
 * each DollPart as target vectors, and the tears and hits the parts report feed scores and sounds
 * back here.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Doll : MonoBehaviour
{
    /// <summary>
    /// Base air score for each half-second tick, multiplied by one plus the number of ticks already
    /// scored in the current airborne stretch.
    /// </summary>
    public const float SCORE_PER_SEC_IN_AIR = 100;
    /// <summary>
    /// Base flip score, multiplied by one plus the number of flips already counted, so the first
    /// three flips give 200, 400 and 600.
    /// </summary>
    public const float SCORE_PER_FLIP = 200;

    [SerializeField]
    private float PushForce = 5000f;

    public int DollID;

    public Color DamageColor = Color.red;
    public Color NormalColor = new Color(1, 1, 1, 1);

    public int MinDamage = 20;
    public float MinDamageToBreak = 50;

    public Transform PushStart;
    public Transform PushEnd;

    /// <summary>
    /// Element 0 must be the chest part, because velocity, grounding, flip counting, the launch
    /// impulse and the saved position all read it.
    /// </summary>
    public DollPart[] ListPart;
    public DollPartHolder[] ListHolder;

    public DollAnima AnimaC;

    public Transform FirstPersonView;

    /// <summary>
    /// Running total of the joints CheckHolder has created; it only grows.
    /// </summary>
    private int HolderCounter;
    public Vehicle DrivingVehicle;
    /// <summary>
    /// Names of parts whose joints have broken, filled by DollPartOnTear; a "Head" entry silences
    /// Scream and Ouch and makes _HasHead false.
    /// </summary>
    public List<string> ListTearedPart;

    /// <summary>
    /// Joints from CheckHolder that hold parts to the vehicle; an entry reads as null once Unity
    /// destroys a broken joint.
    /// </summary>
    private List<FixedJoint> ListHoldVehicleJoint;

    /// <summary>
    /// Stays off until 0.25 s after launch, so contacts during the push score no damage.
    /// </summary>
    public bool AllowDamage;

    public int PartSpringForce;
    public int PartDamperForce;
    public int PartBreakForce;

    private GameplayController gameplay;

    public DollPart _ChestPart
    {
        get
        {
            return ListPart[0];
        }

        private set
        {
        }
    }


    public Transform _ChestTransform
    {
        get
        {
            return ListPart[0].transform;
        }

        private set
        {
        }
    }

    /// <summary>
    /// Time.time of the last air score tick, or of the moment the doll left the ground.
    /// </summary>
    private float InAirTimer;

    private int FlipTotal;
    /// <summary>
    /// Sum of the chest's x angular velocity over physics steps, reset after each counted flip.
    /// </summary>
    private float RotationCounter;

    public int _FlipTotal
    {
        get
        {
            return FlipTotal;
        }

        private set
        {
            FlipTotal = value;
        }
    }

    public float _DistanceTravelled
    {
        get
        {
            return DistanceTravelled;
        }

        private set
        {
            DistanceTravelled = value;
        }
    }

    /// <summary>
    /// Grows by fixedDeltaTime on each airborne step, so it totals the seconds spent off the
    /// ground.
    /// </summary>
    private float DistanceTravelled;

    /// <summary>
    /// Air score ticks paid so far in the current airborne stretch; reset when the doll leaves the
    /// ground.
    /// </summary>
    private int LastInAirTime;

    private float TimeShowScream = 1;
    private float TimeShowOuch = 0.75f;

    /// <summary>
    /// Airborne seconds toward the next HOLDAIR daily goal unit; it keeps its value across
    /// landings.
    /// </summary>
    private float HoldAirTimer;

    public float _DistanceMeterCounter
    {
        get
        {
            return DistanceMeterCounter;
        }

        private set
        {
            DistanceMeterCounter = value;
        }
    }

    /// <summary>
    /// Grows by chest speed divided by 250 on every physics step, whether the doll is grounded or
    /// not.
    /// </summary>
    private float DistanceMeterCounter;



    private float MaximumVelocity;

    public float _MaximumVelocity
    {
        get
        {
            return MaximumVelocity;
        }

        set
        {
            MaximumVelocity = value;
        }
    }

    private bool GroundedPart;

    public bool _GroundedPart
    {
        get
        {
            return GroundedPart;
        }

        set
        {
            GroundedPart = value;
        }
    }

    public bool _HasHead
    {
        get
        {
            return !(ListTearedPart.Contains("Head"));
        }
    }

    public AudioClip ScreamClip;
    public AudioSource ScreamSound;
    public RandomAudio OuchSound;

    /// <summary>
    /// Parts stay kinematic until RemoveKinematicPart, so the posed doll does not fall before
    /// launch.
    /// </summary>
    private void Start()
    {
        foreach (DollPart p in ListPart)
        {
            p.CBD.isKinematic = true;
        }

        ListTearedPart = new List<string>();
        ListHoldVehicleJoint = new List<FixedJoint>();

        gameplay = GameplayController.Instance;
        _GroundedPart = true;

        AllowDamage = false;
    }

    /// <summary>
    /// Hides the get-in-vehicle button and clears DrivingVehicle once no grip joint remains. It
    /// then tells the controller whether the chest is still moving, using a speed of 5 as the
    /// cut-off.
    /// </summary>
    private void Update()
    {
        if (GameplayController.Instance._GameplayState != GAMEPLAYSTATE.SIMULATING)
        { return; }

        if ((DrivingVehicle != null) && !CheckJoiningHolder())
        {
            // Jika Sudah Bukan Driving Vehicle
            GameplayController.Instance.GamingUI.GetInVehicleButton.gameObject.SetActive(false);

            DrivingVehicle = null;
        }

        if (ListPart[0].CBD.velocity.magnitude < 5)
        { gameplay.EndMove(); }
        else
        {
            gameplay.StartMove();
        }

    }

    private void FixedUpdate()
    {
        if (GameplayController.Instance._GameplayState != GAMEPLAYSTATE.SIMULATING)
        { return; }

        // While the controller is ending the move, the doll is reported grounded and nothing is
        // scored. On the next scored step wasGrounded is therefore true, and a new airborne
        // stretch starts from zero.
        if (GameplayController.Instance.isEndingMove)
        {
            _GroundedPart = true;
            return;
        }

        bool wasGrounded = _GroundedPart;

        // Grounded if the chest, or any part joined to it through the GroundDetector links,
        // touches a Ground collider.
        _GroundedPart = ListPart[0].CheckGrounded(null);

        if (wasGrounded && !_GroundedPart)
        {
            InAirTimer = Time.time;
            LastInAirTime = 0;
        }

        // Pays one air tick per half second: 100 for the first, then 200, then 300, because
        // LastInAirTime grows after each payout.
        if (!_GroundedPart && Time.time - InAirTimer > 0.5f)
        {
            InAirTimer = Time.time;
            GameplayController.Instance.AddScore(Mathf.RoundToInt(SCORE_PER_SEC_IN_AIR * (1 + LastInAirTime)),
                SCORETYPE.AIR, _ChestTransform);

            LastInAirTime++;

            // Random.Range with ints excludes the upper bound, so this compares against 2 or 3,
            // drawn afresh on each tick.
            if (LastInAirTime == Random.Range(2, 4))
            { Scream(Random.Range(TimeShowOuch, TimeShowScream)); }
        }

        if (!_GroundedPart)
        {
            _DistanceTravelled += Time.fixedDeltaTime;
            HoldAirTimer += Time.fixedDeltaTime;

            GameplayController.Instance.AddGoal(Time.fixedDeltaTime, GOALTYPE.AIR);

            if (HoldAirTimer >= 1)
            {
                GameData.instance.AddDailyGoal(DAILYGOAL.HOLDAIR, 1);
                HoldAirTimer = 0;
            }
        }

        // Update Score
        RotationCounter += ListPart[0].CBD.angularVelocity.x;

        // The sum is not scaled by the step length, so 360 is a threshold on accumulated raw
        // velocity samples; spinning in either direction counts.
        if (Mathf.Abs(RotationCounter) > 360)
        {
            RotationCounter = 0;

            GameplayController.Instance.AddScore(Mathf.RoundToInt(SCORE_PER_FLIP * (1 + _FlipTotal)), SCORETYPE.FLIP,
                 _ChestTransform);

            _FlipTotal++;

            GameplayController.Instance.AddGoal(1f, GOALTYPE.FLIP);
            GameData.instance.AddDailyGoal(DAILYGOAL.MAKEFLIP, 1);
        }

        _DistanceMeterCounter += ListPart[0].CBD.velocity.magnitude / 250;
        GameplayController.Instance.AddGoal(ListPart[0].CBD.velocity.magnitude / 250, GOALTYPE.METER);

        if (ListPart[0].CBD.velocity.magnitude > _MaximumVelocity)
        { _MaximumVelocity = ListPart[0].CBD.velocity.magnitude; }

        // 2 means held by a vehicle joint, 0 means grounded, 1 means airborne.
        int toPoseCondition = 0;

        if (CheckJoiningHolder())
        { toPoseCondition = 2; }
        else if (_GroundedPart)
        { toPoseCondition = 0; }
        else
        { toPoseCondition = 1; }

        // Relax and fly are reapplied every step, so the fly targets follow the spine's current
        // axes. The vehicle pose is set only on entering that state, so BindToCurrent captures the
        // orientation the parts had at that moment.
        if (toPoseCondition != 2 || (toPoseCondition == 2 && toPoseCondition != preToPoseCondition))
        {
            preToPoseCondition = toPoseCondition;

            switch (preToPoseCondition)
            {
                case 0:
                    SetPoseRelax();
                    break;

                case 1:
                    SetPoseFly();
                    break;

                case 2:
                    SetPoseVehicle();
                    break;
            }
        }
    }

    /// <summary>
    /// Starts at -1 so that the first vehicle state always triggers SetPoseVehicle.
    /// </summary>
    private int preToPoseCondition = -1;

    /// <summary>
    /// Each part holds the axis it currently points along, which freezes the present shape.
    /// </summary>
    public void SetPoseVehicle()
    {
        foreach (DollPart part in ListPart)
        { part.BindToCurrent(); }
    }

    /// <summary>
    /// Aims the spine, arms and legs from Spine0's current up, right and forward axes; a zero
    /// vector clears a part's hold. Every named part must exist with a matching partName, because
    /// getPart returns null otherwise.
    /// </summary>
    public void SetPoseFly()
    {
        // Diving Pose
        DollPart part = getPart("Spine0");

        // Spine 0
        getPart("Spine0").SetHold(Vector3.zero, 1f);
        getPart("Spine1").SetHold(part.transform.up + part.transform.forward * 0.1f, 0.25f);
        getPart("Spine2").SetHold(part.transform.up + part.transform.forward * 0.2f, 0.25f);

        // Head
        getPart("Head").SetHold(Vector3.zero, 1f);

        // Arm
        getPart("RightArm").SetHold(part.transform.up + part.transform.right, 0.25f);
        getPart("LeftArm").SetHold(part.transform.up - part.transform.right, 0.25f);

        // Arm
        getPart("RightElbow").SetHold(Vector3.zero, 1f);
        getPart("RightHand").SetHold(Vector3.zero, 1f);
        getPart("LeftHand").SetHold(Vector3.zero, 1f);

        // Leg
        getPart("RightLeg").SetHold(-part.transform.up + (part.transform.right * 0.2f), 0.25f);
        getPart("LeftLeg").SetHold(-part.transform.up - (part.transform.right * 0.2f), 0.25f);

        // Leg
        getPart("RightKnee").SetHold(Vector3.zero, 1f);
        getPart("RightFoot").SetHold(Vector3.zero, 1f);

        getPart("LeftKnee").SetHold(Vector3.zero, 1f);
        getPart("LeftFoot").SetHold(Vector3.zero, 1f);
    }

    /// <summary>
    /// Zero targets turn off SpringHold in every part, leaving the joints limp.
    /// </summary>
    public void SetPoseRelax()
    {
        foreach (DollPart part in ListPart)
        {
            part.SetHold(Vector3.zero, 1f);
        }
    }

    /// <summary>
    /// Reparents every part to the doll, then clears kinematic before adding the impulse, because
    /// Unity ignores forces on kinematic bodies. The push runs along the unit vector from PushStart
    /// to PushEnd, scaled by PushForce times ForceMultiplier.
    /// </summary>
    public void StartSimulate(float ForceMultiplier)
    {
        foreach (DollPart part in ListPart)
        {
            part.transform.parent = transform;
        }

        Vector3 direction = PushEnd.transform.position - PushStart.transform.position;
        direction.Normalize();

        RemoveKinematicPart();

        _ChestPart.CBD.AddForce(direction * PushForce * ForceMultiplier, ForceMode.Impulse);

        Invoke("EnableDamage", 0.25f);
    }

    private void EnableDamage()
    {
        AllowDamage = true;
    }

    public void RemoveKinematicPart()
    {
        foreach (DollPart part in ListPart)
        {
            part.CBD.isKinematic = false;
        }
    }

    /// <summary>
    /// Each call adds one joint for every holder that touches a vehicle part, so repeated calls
    /// stack joints. Returns the running count, not the count from this call.
    /// </summary>
    public int CheckHolder()
    {
        foreach (DollPartHolder p in ListHolder)
        {
            FixedJoint resultCheck = p.CheckHolder();

            if (resultCheck != null)
            {
                HolderCounter++;
                ListHoldVehicleJoint.Add(resultCheck);
            }
        }

        return HolderCounter;
    }

    /// <summary>
    /// Destroyed joints compare equal to null in Unity, so this stays true while at least one grip
    /// joint survives.
    /// </summary>
    public bool CheckJoiningHolder()
    {
        if (ListHoldVehicleJoint.Count == 0)
        { return false; }

        foreach (Joint j in ListHoldVehicleJoint)
        {
            if (j != null)
            { return true; }
        }

        return false;
    }

    public void NextPose()
    {
        GameConfig.Instance.LastSelectPose++;
        LoadPose();
    }

    public void LoadPose()
    {
        AnimaC.PlayAnimation(GameConfig.Instance.LastSelectVehicle, GameConfig.Instance.LastSelectPose);
    }

    /// <summary>
    /// Destroys every grip joint and empties the list, so CheckJoiningHolder turns false. It then
    /// pushes the chest at 0.75 of PushForce along the PushStart-to-PushEnd vector at its full,
    /// unnormalized length.
    /// </summary>
    public void Eject()
    {
        if (!CheckJoiningHolder())
        { return; }

        foreach (FixedJoint j in ListHoldVehicleJoint)
        {
            if (j != null)
            {
                Destroy(j);
            }
        }

        ListHoldVehicleJoint.Clear();

        Vector3 direction = PushEnd.transform.position - PushStart.transform.position;

        _ChestPart.CBD.AddForce(direction * PushForce * 0.75f, ForceMode.Impulse);

        GameplayController.Instance.GamingUI.GetInVehicleButton.SetActive(false);
    }

    /// <summary>
    /// A repeated name is stored only once, but scoring still runs on every call. Example: a part
    /// value of 1, with this as the first torn part, gives 1 × 75 × (4 + 1) = 375.
    /// </summary>
    public void DollPartOnTear(DollPart DP, float _PartScoreValue)
    {
        if (!ListTearedPart.Contains(DP.name))
        { ListTearedPart.Add(DP.name); }

        // Get Score -- Clean Break
        float ScoreCounter = _PartScoreValue * 75 * (4 + ListTearedPart.Count);
        GameplayController.Instance.AddScore((int)ScoreCounter, SCORETYPE.TEAR, DP.transform);
    }

    public void Scream(float _Factor = 1)
    {
        if (!GameConfig.Instance.Sound)
        { return; }

        if (ScreamSound.isPlaying)
        { return; }

        if (ListTearedPart.Contains("Head"))
        { return; }

        ScreamSound.PlayOneShot(ScreamClip,
         GameData.instance.VOLUME_3D_MULTIPLIER);
    }

    public void StopScream()
    {
        ScreamSound.Stop();
    }

    public void Ouch(float _Factor = 1)
    {
        if (!GameConfig.Instance.Sound)
        { return; }

        if (ScreamSound.isPlaying)
        { return; }

        if (ListTearedPart.Contains("Head"))
        { return; }

        OuchSound.Play(GameData.instance.VOLUME_3D_MULTIPLIER);
    }

    /// <summary>
    /// Writes Arrow, the chest Position and each part's local angles as colon-separated invariant
    /// floats, the form DollAnima parses back; the result is only logged.
    /// </summary>
    public void GenerateDollPoseData()
    {
        SimpleJSON.JSONClass dollData = new SimpleJSON.JSONClass();

        string pushdata = PushEnd.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ":" + PushEnd.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + ":" + PushEnd.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);

        dollData.Add("Arrow", pushdata);

        string positionData = ListPart[0].transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ":" + ListPart[0].transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + ":" +
            ListPart[0].transform.localPosition.z.ToString(CultureInfo.InvariantCulture);

        dollData.Add("Position", positionData);

        foreach (DollPart p in ListPart)
        {
            dollData.Add(p.partName, p.ToString());
        }

        Debug.Log(dollData.ToString());
    }

    [SerializeField]
    private GameObject AudioObject;

    /// <summary>
    /// Skips the doll once part 0's first child has "Audio" in its name. Otherwise it gives every
    /// part except Spine0 a CharacterJoint, copies the part's name to partName, and puts an Audio
    /// child first, where DollPart.Awake looks for its sound sources.
    /// </summary>
    public void EditPart()
    {
        if (ListPart[0].transform.GetChild(0).name.Contains("Audio"))
        { return; }

        foreach (DollPart p in ListPart)
        {

            if (p.GetComponent<CharacterJoint>() == null && p.name != "Spine0")
            {
                p.gameObject.AddComponent<CharacterJoint>();
            }

            p.partName = p.name;

            GameObject go = Instantiate<GameObject>(AudioObject, p.transform);
            go.name = "Audio";
            go.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Linear search by partName; returns null when no part matches.
    /// </summary>
    private DollPart getPart(string name)
    {
        foreach (DollPart p in ListPart)
        {
            if (p.partName == name)
            { return p; }
        }
        return null;
    }
}
