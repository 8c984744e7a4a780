/*
 * Drives the launch power meter. While the button is held, Update sweeps the fill back and forth
 * between 0 and 1. Releasing the button starts the simulation with the current fill. Gameplay
 * state changes show the matching phase UI, and the handler is unsubscribed on destroy.
 */
using UnityEngine;

public class PowerBar : MonoBehaviour {

    GameplayController m_gameplay;

    public UISprite FillImage;

	public GameObject ReadyPhase;
	public GameObject SimulatingPhase;
	public GameObject ObstaclePhase;

    public float value
    {
        get { return FillImage.fillAmount; }
        set
        {
            FillImage.fillAmount = Mathf.Clamp01(value);


            // The needle turns clockwise by the full circle times the fill; e.g. 0.25 points it to
            // -90 degrees about z.
            float new_angle = 360*this.value;
            rotFollow.transform.eulerAngles = new Vector3(0, 0, -new_angle);
        }
    }

    bool slideBarForward = false;

    int direction = 1;
    float speeded = 1.5f;

    public GameObject top;
    public GameObject rotFollow;
    // Use this for initialization
    void Awake () {
        m_gameplay = GameplayController.instance;
        m_gameplay.OnGameplayStateChange += OnGameplayStateChange;
	}

    void OnDestroy()
    {
        m_gameplay.OnGameplayStateChange -= OnGameplayStateChange;

    }
	// Update is called once per frame
	void Update () {
        if (slideBarForward){
            // At 1.5 per second, a sweep from 0 to 1 takes about 0.67 seconds. Reaching either end
            // clamps the value and reverses direction.
            float newvalue = value + Time.deltaTime * direction * speeded;
            if (newvalue < 0f) {
                newvalue = 0f;
                direction *= -1;
            }
            else if (newvalue > 1f) {
                newvalue = 1f;
                direction *= -1;
            }

            value = newvalue;
        }
    }

    public void OnButtonDown()
    {
        // direction is not reset between holds, so a new hold continues the sweep the way it last
        // went.
        slideBarForward = true;
    }


    public void OnButtonUp()
    {
        slideBarForward = false;


        m_gameplay.StartSimulate(Mathf.Clamp01(value));
    }

    void OnClickReset()
    {
        
        m_gameplay.ResetSimulate();
    }

    void OnClickReady()
    {
        m_gameplay.HideObstacles();
    }

    void OnGameplayStateChange(GAMEPLAYSTATE state)
    {
        switch(state)
        {
            case GAMEPLAYSTATE.READY:
                ReadyPhase.SetActive(true);
                SimulatingPhase.SetActive(false);
                ObstaclePhase.SetActive(false);
                // Ready and obstacle phases zero the meter, while simulating keeps the launched
                // value shown.
                value = 0;
                break;
			case GAMEPLAYSTATE.OBSTACLE:
				ReadyPhase.SetActive(false);
				SimulatingPhase.SetActive(false);
				ObstaclePhase.SetActive(true);
				value = 0;
				break;
            case GAMEPLAYSTATE.SIMULATING:
                ReadyPhase.SetActive(false);
                SimulatingPhase.SetActive(true);
				ObstaclePhase.SetActive(false);
                break;

            case GAMEPLAYSTATE.ENDGAME:
                break;
        }    
    }

}
