using UnityEngine;

/// <summary>
/// Drives one collectable bonus: spins while placed, follows flight height while boosting, and is
/// collected by proximity.
/// </summary>
public class PowerupController : MonoBehaviour {
	
	/*** PUBLIC VARS ***/
	public PowerupsController.PowerupType	powerupType;
	public string audioCollectBonus;

	/*** PRIVATE VARS ***/
	private PowerupsController _powerupsController;
	private Vector3 _originalPos;
	private bool inited = false;
	public float value;

	/*** INIT ***/
	private void Start(){

		// Add random rotation for humanity
		transform.rotation = Quaternion.Euler( 0f, Random.Range( 0f, 360f ), 0f );

		// Listen for player events
		PlayerController.PlayerEvent += playerEvent;
		// Subscribed in Start; every instance adds a handler to the static events, removed in OnDestroy.
		PlayerData.OnSoundVolumeChanged += onSoundVolumeChanged;

		// Get reference to Powerups controller
		_powerupsController = (PowerupsController)FindObjectOfType( typeof( PowerupsController ) );

		audio.volume = PlayerData.settingsSoundVolume;

	}

	private void OnDestroy(){
		PlayerController.PlayerEvent -= playerEvent;
		PlayerData.OnSoundVolumeChanged -= onSoundVolumeChanged;
	}

	private void onSoundVolumeChanged(float v)
	{
		audio.volume = v;
	}

	/*** UPDATE ***/
	private void Update(){

		// Only animates while the manager marks this type as placed; isActive returns true for
		// unlisted types such as Stamina.
		if ( _powerupsController != null && _powerupsController.isActive( powerupType ) ) {

			// Rotate coin
			transform.RotateAround( Vector3.up, Time.deltaTime * 5 );

			if (GlobalSettings.GetInstance().flightMode && GameController.GetInstance().playerController.isBoosting)
			{
				//bounce in air
				if(transform.localPosition.y != GlobalSettings.GetInstance().flightHeight+0.33f)
				{
					transform.localPosition = new Vector3( transform.localPosition.x, Mathf.Lerp(transform.localPosition.y, GlobalSettings.GetInstance().flightHeight+0.33f, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp ) , transform.localPosition.z );
				// Early return skips the return-to-ground branch for this frame.
				return;
				}
			}

			if (GlobalSettings.GetInstance().flightMode && !GameController.GetInstance().playerController.isBoosting)
			{
				//return to original Y position
				if(Mathf.Abs(transform.localPosition.y - _originalPos.y) > 0.01f)
					transform.localPosition = new Vector3( transform.localPosition.x, Mathf.Lerp(transform.localPosition.y, _originalPos.y, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp ) , transform.localPosition.z );

				
			}
		}
	}
	
	/*** PLAYER EVENTS ***/
	public void playerEvent( PlayerController.playerEventType eventType, PlayerController player ){
		
		if ( _powerupsController == null ) return;

		// If been collected don't bother
		if(this.renderer.enabled == false) return;

		if ( eventType == PlayerController.playerEventType.stateChange && _powerupsController.isActive( powerupType ) ) {

			// 0.5 world units sufficiently close to player to assume that this power up has been collected
			if ( Vector3.Distance( transform.position, player.transform.position ) < 0.5f ) {

				//do stuff
				_powerupsController.powerupCollected( powerupType, transform.position, value );

				// Remove powerup from the stage and the game
				this.renderer.enabled = false;

				// Audio
				if(audioCollectBonus != null && this.audio != null){
					audio.clip = AudioContainer.getAudioClip( audioCollectBonus );
					audio.Play();
				}
			}
		}
	}

	/*** INIT ***/
	public void init(){
		renderer.enabled = true;
		// The resting position is captured only on the first init, so later placements reuse that
		// first local position.
		if(!inited)
		{
			_originalPos = transform.localPosition;
			inited = true;
		}

		if (GlobalSettings.GetInstance().flightMode && GameController.GetInstance().playerController.isBoosting)
		{
			// Placed at flight height when spawned during a boost so it is reachable in the air.
			transform.localPosition = new Vector3( transform.localPosition.x, GlobalSettings.GetInstance().flightHeight+0.33f, transform.localPosition.z );

		}
	}
	
	public void init( Vector3 position ){
		transform.position = position;
		init();
	}
}
