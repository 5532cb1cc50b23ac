/*
 * Drives one collectable coin: it spins when visible, rises to flight height while the player
 * boosts in flight mode, and is collected through player state-change events. On such an event
 * near the coin, three points along the runner are tested against the collect distance, and a
 * magnet can pull the coin toward the runner until it arrives. Collection hides the coin and its
 * shadow, raises the static CoinEvent with the coin's value and world position, and snaps the coin
 * back to its recorded local position. init and the CoinsController event restore that position
 * for reuse.
 */
using UnityEngine;

public class CoinController : MonoBehaviour
{
    public enum CoinValue { One, Two, Three }

    /// <summary>
    /// Raised once per collected coin with its value and world position.
    /// </summary>
    public delegate void CoinEventHandler(CoinValue coinValue, Vector3 worldPos);
    public static CoinEventHandler CoinEvent;

    public CoinValue coinValue;
    public GameObject shadow;

    /// <summary>
    /// Cell the coin was placed on; a player on this cell passes the range check regardless of
    /// distance.
    /// </summary>
    private RoadCell _belongedTo;
    /// <summary>
    /// Added to the pull speed on each attracted pass, so the step grows 0.01, 0.02, 0.03 and so
    /// on.
    /// </summary>
    private float acceleration = 0.01f;
    /// <summary>
    /// Local position recorded by the first init call.
    /// </summary>
    private Vector3 _originalPos;
    private bool attracted = false;
    private float currentVelocity;
    private bool inited = false;
    private bool _hooked = false;

    void Start()
    {
        transform.rotation = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
        // The CoinsController event is held from Start to OnDestroy, while the player event is
        // held only while the coin is enabled. A disabled coin therefore ignores the player but
        // can still be reset.
        CoinsController.CoinControllerEvent += CoinControllerEvent;
    }

    void OnEnable()
    {
        PlayerController.PlayerEvent += playerEvent;
    }

    void OnDisable()
    {
        PlayerController.PlayerEvent -= playerEvent;
    }

    void OnDestroy()
    {
        CoinsController.CoinControllerEvent -= CoinControllerEvent;
    }

    void Update()
    {
        if (renderer.isVisible)
        {
            transform.RotateAround(Vector3.up, Time.deltaTime * 5);
        }
        if (!attracted)
        {
            // In flight mode the coin eases toward flightHeight + 1.13 while boosting and back to
            // its recorded height otherwise; attracted coins are left to the magnet.
            if (GlobalSettings.GetInstance().flightMode && GameController.GetInstance().playerController.isBoosting)
            {
                if (transform.localPosition.y != GlobalSettings.GetInstance().flightHeight + 1.13f)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x,
                        Mathf.Lerp(transform.localPosition.y, GlobalSettings.GetInstance().flightHeight + 1.13f, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp),
                        transform.localPosition.z);
                }
            }
            else if (GlobalSettings.GetInstance().flightMode && !GameController.GetInstance().playerController.isBoosting)
            {
                // The 0.01 tolerance stops the easing once the coin is close enough to its
                // original height.
                if (Mathf.Abs(transform.localPosition.y - _originalPos.y) > 0.01f)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x,
                        Mathf.Lerp(transform.localPosition.y, _originalPos.y, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp),
                        transform.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// Binds the coin to a cell and clears any magnet state. Only the first call records the
    /// position, so later calls keep the original height even if the coin was raised.
    /// </summary>
    public void init(RoadCell cell)
    {
        if (!inited)
        {
            _originalPos = transform.localPosition;
            inited = true;
        }
        _belongedTo = cell;
        attracted = false;
        currentVelocity = 0;
        // A coin placed during a flight boost starts at flight height instead of easing up to it.
        if (GlobalSettings.GetInstance().flightMode && GameController.GetInstance().playerController.isBoosting)
        {
            transform.localPosition = new Vector3(transform.localPosition.x,
                        GlobalSettings.GetInstance().flightHeight + 1.13f,
                        transform.localPosition.z);
        }
    }

    /// <summary>
    /// Snaps back to the recorded position, or to flight height if a flight boost is on.
    /// </summary>
    public void CoinControllerEvent()
    {
        transform.localPosition = _originalPos;
        if (GlobalSettings.GetInstance().flightMode && GameController.GetInstance().playerController.isBoosting)
        {
            transform.localPosition = new Vector3(transform.localPosition.x,
                        GlobalSettings.GetInstance().flightHeight + 1.13f,
                        transform.localPosition.z);
        }
    }

    public void playerEvent(PlayerController.playerEventType eventType, PlayerController player)
    {
        // Squared distances avoid a square root; the coin reacts when the player is on its cell or
        // within the attract radius.
        if ((player.currentCell == _belongedTo ||
            (player.transform.position - transform.position).sqrMagnitude < (GlobalSettings.GetInstance().coinMagnetAttractDistance * GlobalSettings.GetInstance().coinMagnetAttractDistance)))
        {
            // A disabled renderer marks a coin that was already collected, so it is skipped.
            if (eventType == PlayerController.playerEventType.stateChange && renderer.enabled)
            {
                if (shadow && !shadow.active)
                {
                    shadow.active = true;
                }

                // collectDistance is compared with a squared distance, so it acts as a squared
                // radius: a value of 4 collects within 2 units.
                float collectDistance = (player.magnetActive) ? GlobalSettings.GetInstance().coinMagnetCollectDistance : GlobalSettings.GetInstance().coinCollectDistance;
                Vector3 playerPosition;
                float sqrMagnitude;
                float collectDistanceMultiply = 0;
                // Loop runs for i = 0, 1, 2, testing points 0.3 ahead of, at and 0.5 behind the
                // runner's root.
                for (int i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        collectDistanceMultiply = -0.3f;
                    }
                    if (i == 1)
                    {
                        collectDistanceMultiply = 0;
                    }
                    if (i == 2)
                    {
                        collectDistanceMultiply = 0.5f;
                    }
                    playerPosition = player.rootTransform.position - player.transform.forward * collectDistanceMultiply;
                    sqrMagnitude = Vector3.SqrMagnitude(transform.position - playerPosition);

                    // Once set, the attracted flag stays until init clears it.
                    if (player.magnetActive && sqrMagnitude < GlobalSettings.GetInstance().coinMagnetAttractDistance * GlobalSettings.GetInstance().coinMagnetAttractDistance && !attracted)
                    {
                        attracted = true;
                        currentVelocity = 0;
                    }
                    bool reachedRunner = false;
                    if (attracted)
                    {
                        // Each attracted pass shrinks the threshold by a quarter and moves the
                        // coin one step toward the runner's root. The arrival test is true when
                        // that step is at least as long as the remaining distance to the player.
                        collectDistance *= 0.75f;
                        currentVelocity += acceleration;
                        Vector3 pos = transform.position;
                        transform.position = transform.position + Vector3.Normalize(GameController.GetInstance().playerController.rootTransform.position - transform.position) * currentVelocity;
                        if (currentVelocity * currentVelocity >= Vector3.SqrMagnitude(pos - GameController.GetInstance().playerController.transform.position))
                        {
                            reachedRunner = true;
                        }

                    }
                    if (sqrMagnitude < collectDistance || reachedRunner)
                    {
                        renderer.enabled = false;
                        if (shadow && shadow.active)
                        {
                            shadow.active = false;
                        }

                        // The null check skips raising the event when nothing has subscribed.
                        if (CoinEvent != null)
                        {
                            CoinEvent(coinValue, transform.position);
                        }

                        // break ends the loop, so the coin is counted once per event.
                        transform.localPosition = _originalPos;
                        break;
                    }
                }
            }
        }
    }
}
