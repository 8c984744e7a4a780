/*
 * Each ragdoll segment reports to its Doll: collisions become damage, scores, sounds, a colour
 * flash and a brief bone view, and a broken CharacterJoint is reported once as a tear. A hold
 * target set by the Doll is pursued on each physics step with torque that turns the part's own
 * axis toward that target. Damage counts only after Doll.AllowDamage is set and while the game is
 * SIMULATING.
 */
using System.Globalization;
using UnityEngine;

public class DollPart : GroundDetector
{
    public Doll GDoll;
    public string partName = string.Empty;

    [SerializeField]
    private float m_PartScoreValue = 1;

    /// <summary>
    /// Acceleration-mode torque factor used by SpringHold.
    /// </summary>
    private float ForceToHoldPose = 5000f;

    /// <summary>
    /// A zero vector means no hold, and SpringHold then does nothing.
    /// </summary>
    public Vector3 HoldPose = Vector3.zero;
    private float HoldForce = 1;

    private CharacterJoint m_Joint;

    public CharacterJoint _Joint
    {
        get
        {
            return m_Joint;
        }

        set
        {
            m_Joint = value;
        }
    }

    private MeshRenderer meshRenderer;
    private float LastHitTime = 0;
    public bool PartFlag;
    /// <summary>
    /// Set to false in Start when a joint is found, and back to true once the joint's loss has been
    /// reported, so DollPartOnTear fires only once per part.
    /// </summary>
    private bool IsJointExist = true;

    private new RandomAudio audio;
    private RandomAudio soundBone;

    public GameObject skelObject;

    private Color OriginalColor;

    private void Awake()
    {
        // Expects the first child to hold two children carrying RandomAudio, which is the Audio
        // object that Doll.EditPart inserts.
        audio = transform.GetChild(0).GetChild(0).GetComponent<RandomAudio>();
        soundBone = transform.GetChild(0).GetChild(1).GetComponent<RandomAudio>();
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        CBD.maxAngularVelocity = 20f;
    }

    // Use this for initialization
    private void Start()
    {
        ChangePartColor(GDoll.NormalColor);
        _Joint = GetComponent<CharacterJoint>();

        if (_Joint != null)
        {
            _Joint.swingLimitSpring = new SoftJointLimitSpring { spring = GDoll.PartSpringForce, damper = GDoll.PartDamperForce };
            _Joint.twistLimitSpring = new SoftJointLimitSpring { spring = GDoll.PartSpringForce, damper = GDoll.PartDamperForce };
            _Joint.breakForce = GDoll.PartBreakForce;

            IsJointExist = false;
        }
    }

    /// <summary>
    /// The axis compared with HoldPose: up for spine and head, forward for feet, and down for every
    /// other part.
    /// </summary>
    private Vector3 _CurrentVector
    {
        get
        {
            if (partName.Contains("Spine") || partName.Contains("Head"))
            {
                return transform.up;
            }
            else if (partName.Contains("Foot"))
            { return transform.forward; }
            else
            {
                return -transform.up;
            }
        }
    }

    private void FixedUpdate()
    {
        SpringHold();

        // Unity destroys a joint that exceeds its breakForce, after which _Joint reads as null
        // here.
        if ((_Joint == null) && !IsJointExist)
        {
            GDoll.DollPartOnTear(this, m_PartScoreValue);
            IsJointExist = true;
        }

        if (LastHitTime <= 0)
        { return; }

        LastHitTime -= Time.deltaTime;
        // Lerp clamps t to 1, so the damage colour holds for the first 0.25 s of the 0.5 s timer
        // and then fades; with 0.125 s left, the colour is halfway between normal and damage.
        ChangePartColor(Color.Lerp(GDoll.NormalColor, OriginalColor, LastHitTime / 0.25f));
    }

    private void SpringHold()
    {
        if (HoldPose != Vector3.zero)
        {
            // The cross product gives the axis that turns the current axis toward the target, and
            // its length grows with the angle up to 90 degrees. Angular velocity is then cut by a
            // quarter each step to damp overshoot.
            Vector3 ImpulseDirection = Vector3.Cross(_CurrentVector, HoldPose);

            CBD.AddTorque(ImpulseDirection * ForceToHoldPose, ForceMode.Acceleration);
            CBD.angularVelocity *= 0.75f;
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        if (GDoll == null)
        {
            // First Initialized, No GDoll will exceptionally occur due to this code
            // Ignore it
            return;
        }

        // A relative speed of 20 gives 30, which then goes through DollPartOnHit's scaling and its
        // MinDamage test.
        int magnitude = (int)(collision.relativeVelocity.magnitude * 1.5f);

        DollPartOnHit(this, magnitude, m_PartScoreValue);

        if ((magnitude > GDoll.MinDamage) && collision.gameObject.GetComponent<VehiclePart>() != null)
        {
            collision.gameObject.GetComponent<VehiclePart>().hitAudio.Play(1f);
        }
    }

    public void DirectDamage(int collisionDamage)
    {
        DollPartOnHit(this, collisionDamage, m_PartScoreValue);
    }

    public void ShowDamage()
    {
        ChangePartColor(GDoll.DamageColor);
        OriginalColor = GDoll.DamageColor;

        GameplayController.Instance.ShowBloodParticle(transform.position);

        LastHitTime = 0.5f;
    }

    public void ShowBone()
    {
        // Hands and feet never show bones.
        if (partName.Contains("Foot") || partName.Contains("Hand"))
        { return; }

        GameplayController.Instance.RungRungRung();

        skelObject.GetComponent<MeshRenderer>().enabled = false;

        // Hides the skeleton's child renderers except those tagged Arrow. HideBone brings all of
        // them back after 0.8 s, and each new break restarts that timer.
        foreach (MeshRenderer mr in skelObject.GetComponentsInChildren<MeshRenderer>())
        {
            if (!mr.gameObject.CompareTag("Arrow"))
            {
                mr.enabled = false;
            }
        }

        CancelInvoke("HideBone");
        Invoke("HideBone", 0.8f);

        if ((partName.Contains("Spine") || partName.Equals("Head")) && GameConfig.Instance.Slow)
        {
            GameplayController.Instance.SlowTime();
        }
    }

    private void HideBone()
    {
        skelObject.GetComponent<MeshRenderer>().enabled = true;

        foreach (MeshRenderer mr in skelObject.GetComponentsInChildren<MeshRenderer>())
        {
            mr.enabled = true;
        }
    }

    public void ChangePartColor(Color i_Col)
    {
        meshRenderer.material.color = i_Col;
    }

    public override string ToString()
    {
        // Format --> RotationX, RotationY, RotationZ
        return string.Join(":",
            transform.localEulerAngles.x.ToString(CultureInfo.InvariantCulture),
            transform.localEulerAngles.y.ToString(CultureInfo.InvariantCulture),
            transform.localEulerAngles.z.ToString(CultureInfo.InvariantCulture));
    }

    public void DollPartOnHit(DollPart DP, int CollisionDamage, float _PartScoreValue)
    {
        if (!GDoll.AllowDamage)
        { return; }

        // Truncated after scaling: 30 × 1 gives 30, which is above a MinDamage of 20.
        int damage = (int)(CollisionDamage * _PartScoreValue);

        if (damage > GDoll.MinDamage && GameplayController.Instance._GameplayState == GAMEPLAYSTATE.SIMULATING)
        {
            Damage(damage);
        }
    }

    public void Damage(int amount, bool broke = true)
    {
        // Loudness relative to the break threshold: 30 damage with a multiplier of 1 and
        // MinDamageToBreak of 50 gives 0.6; below 0.1 nothing plays.
        float audiofac = amount * GameData.instance.VOLUME_3D_MULTIPLIER / GDoll.MinDamageToBreak;

        if (audiofac > 0.1f)
        { audio.Play(audiofac); }

        ShowDamage();

        // Tested against the GameObject name, not partName.
        if ((gameObject.name.Equals("Head") || gameObject.name.Equals("Spine2")))
        {
            GDoll.OuchSound.Play(GameData.instance.VOLUME_3D_MULTIPLIER);
            GDoll.StopScream();
        }

        // Torn parts still flash and make sound but score nothing. Above MinDamageToBreak, a hit
        // scores twice, once as BREAK and once as DAMAGE.
        if (!(GDoll.ListTearedPart.Contains(partName)))
        {
            if (amount > GDoll.MinDamageToBreak)
            {
                soundBone.Play(audiofac);
                ShowBone();

                GameplayController.Instance.AddScore(amount, SCORETYPE.BREAK, transform);
                GameplayController.Instance.AddGoal(1, GOALTYPE.BONE);
                GameData.instance.AddDailyGoal(DAILYGOAL.BREAKBONE, 1);
            }

            GameplayController.Instance.AddScore(amount, SCORETYPE.DAMAGE, transform);
        }
    }

    /// <summary>
    /// Holds the axis the part points along right now.
    /// </summary>
    public void BindToCurrent()
    {
        SetHold(_CurrentVector, 1f);
    }

    public void SetHold(Vector3 _hp, float _hf = 1f)
    {
        HoldPose = _hp;
        HoldForce = _hf;
    }
}
