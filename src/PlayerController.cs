/*
 * Moves a runner character along a chain of road cells, one cell at a time. Update subscribes to
 * input once the road and input controllers are initialized, and while the game is playing it runs
 * updateProgress. That method advances a 0–1 progress value through the current cell, checks
 * collisions and turns, moves on to the next cell when progress passes 1, and then places the
 * transform. Swipes reach InputEvent, which sets a pending turn or starts a jump or duck; jump,
 * duck and stumble are timers that count down from 1 to 0. A lethal hit goes through killPlayer,
 * where helmet, shield or boots health can absorb it, and then die, whose 2-second timeout Update
 * turns into either a resurrection or the dead state. Every animation change is copied to the
 * boots animations from index 1 upward and reported through OnStartAnimation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Cloud.Localization;

public class PlayerController : MonoBehaviour {

	/// <summary>
	/// Signature of the static PlayerEvent; raiseEvent always passes this controller as the player.
	/// </summary>
	public delegate void PlayerEventHandler(playerEventType eventType, PlayerController player);

	public enum playerAction {
		running,
		jumping,
		sliding,
		stumble,
		dying,
		dead
	}

	public enum playerEventType {
		playerDied,
		CellMessage,
		stateChange,
		newCell,
		playerStumbled
	}

	/// <summary>
	/// In updateProgress, NoJumpGapOnlyJust and noLeanStumble cause a stumble and any other result
	/// except none goes to killPlayer; noTurn is set directly by updateProgress when a turn is not
	/// allowed.
	/// </summary>
	public enum playerCollisionResult {
		none,
		noTurn,
		noJumpObstacle,
		noJumpGap,
		noJumpGapAlmost,
		NoJumpGapOnlyJust,
		noLean,
		noLeanStumble,
		noDuck,
		hitBomb,
		caughtByMonster,
		noStamina
	}
	
	/// <summary>
	/// Static, so subscribers receive events from every PlayerController; it is invoked only
	/// through raiseEvent.
	/// </summary>
	public static PlayerEventHandler PlayerEvent;
	
	// Call back event for custom character
	public static Action<string>	OnStartAnimation;
	/// <summary>
	/// Raised with true on every frame updateProgress runs on a tunnel-entry cell while the road
	/// theme is changing, and with false in changeCell when the player leaves a tunnel interior
	/// onto a tunnel cell.
	/// </summary>
	public static Action<bool>		OnTunnelEntered;
	/// <summary>
	/// Invoked at the end of each startBoost call that is not skipped.
	/// </summary>
	public static Action			OnBoostStarted;
	

	public bool debug;
	/// <summary>
	/// When true, killPlayer returns at once, cell collisions are not checked, and the branch at T
	/// cells is picked at random, as it is while boosting.
	/// </summary>
	public bool auto;
	
	public GameController gameController;
	public string playerCharacter;
	
	// main transform of character
	public Transform rootTransform;
	
	// possible default animations
	public List<AnimationClip> clipsRun;
	public List<AnimationClip> clipsJump;
	/// <summary>
	/// Evaluated at 1 - _playerJump, so the curve's x runs from 0 at takeoff to 1 at landing; the
	/// result is scaled by playerJumpHeight.
	/// </summary>
	public AnimationCurve curveJump;
	
	// flag to use new way to jump
	public bool hasCustomJumpCurve = false;
	
	public List<AnimationClip> clipsDuck;
	public List<AnimationClip> clipsStumble;
	
	public List<AnimationClip> clipsIdle;
	/// <summary>
	/// Pool of idle clips for playRandomIdleAnimation; the clip that is playing is held in
	/// _clipsCurrentIdle and is put back into the pool just before the next pick.
	/// </summary>
	private List<AnimationClip> _clipsRemainingIdle = new List<AnimationClip>();
	private AnimationClip _clipsCurrentIdle;
	public bool autoRandomPlayIdle = true;
	
	// these clips will play temporarily when players activated power ups (i.e. boost, invisibility,...)
	public List<AnimationClip> clipsActivated;
	
	/// <summary>
	/// die picks one of these by deathReason; noLean reuses clipDieGap and noJumpGapAlmost reuses
	/// clipDieJump.
	/// </summary>
	public AnimationClip clipDieGap, clipDieWall, clipDieDuck, clipDieJump, clipDieBomb, clipDieMonster;

	// standby clip 
	public AnimationClip clipStandby;
	
	// add alternate standby clip here
	public List<AnimationClip> clipsStandbyAlternate;
	
	// active clip
	public AnimationClip clipActive;
	
	// possible audio clips
	private AudioClip audioSlide, audioFall, audioJump, audioSplat, audioStumble, audioTurn, audioCaughtByBear, audioPickPowerup, audioShield;
	/// <summary>
	/// Read only once, in Start, so a change after Start does not change the sound.
	/// </summary>
	public string pickUpPowerUpSFXName = "penguin_yeah";
	public GameObject boostingBird;
	
	public EffectParticle effect_boost;
	public EffectParticle effect_magnet;
	public EffectParticle effect_invisible;
	
	public GameObject effect_slide;
	public GameObject effect_crash;
	public GameObject effect_splash;
	public GameObject effect_resurrection;
	public GameObject effect_enableWings;
	public GameObject effect_thruObstacleAtBoost;
	public GameObject effect_pickPowerup;
	public GameObject effect_pickStamina;
	
	public DynamicMat[] dynamicMats;
	public GameObject angelWings;
	
	public GameObject	p_helmetCollision;
	public GameObject	p_shieldCollision;
	public GameObject	p_bootsCollision;
	
	public Transform	parent_helmet;
	public Transform	parent_shield;
	public Transform	parent_boots;
	
	public List<Transform> helmetUpgrades;
	public List<Transform> shieldUpgrades;
	public List<Transform> bootsUpgrades;
	
	/// <summary>
	/// Weight of each extra run clip against weight 1 for clipsRun[0] in playRandomRunAnimation.
	/// </summary>
	public float alternativeRunAnimationWeight = 0.2f;
	
	/// <summary>
	/// Seconds after a hit on helmet, shield or boots, or a pass-through while protected, during
	/// which another such hit removes no more health and shows no effect.
	/// </summary>
	public float		upgradeInvincibleInterval = 0.2f;
	
	private GameObject	_bird;
	private GameObject	_helmet;
	private GameObject	_shield;
	private GameObject	_boots;
	
	private Animation _bootsAnimation;
	/// <summary>
	/// Every loop over this list starts at index 1, so entry 0 never gets speed, crossfade or
	/// enable changes.
	/// </summary>
	public List<Animation> bootsAnimation;
	
	/// <summary>
	/// Renderers from index 1 up; enableBoots turns on only the one whose index equals
	/// PlayerData.utilsBoots.
	/// </summary>
	public List<SkinnedMeshRenderer> boots;
	
	// internal vars
	private RoadCell.cellDirection
		_currentDirection,
		_pendingDirection,
		_nextPendingDirection;
	// direction stored to execute later than "pendingDirection"
	private bool			_isPendingNextDirection;
	
	private playerAction _currentAction;
	private playerCollisionResult _deathReason;
	
	/// <summary>
	/// Fraction of the current cell covered; past 0.5 the pending turn is committed, and on
	/// reaching 1.0 the excess carries into the next cell.
	/// </summary>
	private float			_cellProgress;
	private float			_cellProgressLastFrame;
	/// <summary>
	/// True only on the frame updateProgress moved to a new cell.
	/// </summary>
	private bool			_cellProgressAdvancedThisFrame;
	private RoadCell		_currentCell;
	/// <summary>
	/// _playerJump, _playerDuck and _playerStumble each fall from 1 to 0 while their move lasts,
	/// and 0 means the move is over; _playerVelocityY holds the height factor of the built-in jump
	/// parabola.
	/// </summary>
	private float			_playerJump,
							_playerDuck,
							_playerStumble,
							_playerVelocityY,
							_playerSpeed;
	/// <summary>
	/// Tilt mapping: acceleration.x 0.075 divided by 0.15 gives 0.5, times the 0.4 extent gives a
	/// target sideways offset of 0.2; readings beyond ±0.15 are clamped to the full ±0.4.
	/// </summary>
	private float			_xExtent = 0.4f,
							_maxMobileAccelerationX = 0.15f,
							_tilt;
	private Vector3			_targetPosition;

	private float			_targetTilt;
	
	/// <summary>
	/// Keeps Update from adding the input handler more than once.
	/// </summary>
	private bool			_eventsHooked;
	/// <summary>
	/// Set to 2 seconds by die and counted down by Update while dying.
	/// </summary>
	private float			_deathTimeOut;
	
	/// <summary>
	/// Swipes buffered while the same kind of move is already running; they fire once its timer
	/// reaches 0.
	/// </summary>
	private bool			_pendingJump;
	private bool			_pendingDuck;
	
	/// <summary>
	/// Cells entered since reset; together with _cellProgress it gives distanceTravelled.
	/// </summary>
	private int				_cellsTraversed;
	
	private bool			_isInvisible;
	/// <summary>
	/// Distance value at which invisibility began; updateInvisibility measures its remaining length
	/// from it.
	/// </summary>
	private int				_invisDistanceStart;
	
	private bool			_isBoosting;
	/// <summary>
	/// Distance value at which the current boost began; each new startBoost moves it forward.
	/// </summary>
	private int				_boostDistanceStart;
	
	private bool			_magnetActive;
	/// <summary>
	/// Distance value at which the magnet began.
	/// </summary>
	private int				_magnetDistanceStart;
	
	/// <summary>
	/// Holds at most one particle effect per powerup type; pickPowerup replaces an existing entry
	/// and removePowerupEffect disables and drops it.
	/// </summary>
	private Dictionary<PowerupsController.PowerupType, EffectParticle>
						_effects = new Dictionary<PowerupsController.PowerupType, EffectParticle>();
	
	/// <summary>
	/// Set to 1 by enableWings(true) and drained by 0.05 per second in updateWings, so wings last
	/// about 20 seconds; while above 0, the end of the dying timeout resurrects instead of killing.
	/// </summary>
	private float			_angelic;
	
	/// <summary>
	/// Time.time before which another hit on that item, or another pass-through effect while
	/// protected, is ignored.
	/// </summary>
	private float			_nextHelmVincibleTime,
							_nextShieldVincibleTime,
							_nextBootsVincibleTime,
							_nextBoostVincibleTime;

	
	// SHADOW
	public GameObject shadowProjector;
	public GameObject shadowPlane;
	public GameObject charPivotPoint;
	/// <summary>
	/// Multiplier on the shadow plane's scale while the projector is high; see updateShadow.
	/// </summary>
	public float _magicNumForProjection = 6.5f;
	public Vector3 orgShadowSize = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Zero means no position has been recorded yet, and the flight-mode height smoothing in
	/// updateProgress is skipped while it is zero.
	/// </summary>
	private Vector3 _positionLastFrame =  Vector3.zero;
	
	// skill bonus
	public PlayerSkill skill;
	
	
	public RoadCell.cellDirection currentDirection {
		get {
			return _currentDirection;
		}
		set {
			_currentDirection = value;
		}
	}
	
	public RoadCell.cellDirection pendingDirection {
		get {
			return _pendingDirection;
		}
		set {
			_pendingDirection = value;
		}
	}

	public playerAction currentAction {
		get {
			return _currentAction;
		}
		set {
			_currentAction = value;
		}
	}
	
	public playerCollisionResult deathReason {
		get {
			return _deathReason;
		}
		set {
			_deathReason = value;
		}
	}
	
	public float cellProgress {
		get {
			return _cellProgress;
		}
		set {
			_cellProgress = value;
		}
	}
	
	public float cellProgressLastFrame {
		get {
			return _cellProgressLastFrame;
		}
		set {
			_cellProgressLastFrame = value;
		}
	}
	
	public bool cellProgressAdvancedThisFrame {
		get {
			return _cellProgressAdvancedThisFrame;
		}
		set {
			_cellProgressAdvancedThisFrame = value;
		}
	}
	
	public RoadCell currentCell {
		get {
			return _currentCell;
		}
		set {
			_currentCell = value;
		}
	}
	
	public float playerSpeed {
		get {
			return _playerSpeed;
		}
	}
	
	public float tilt {
		get {
			return _tilt;
		}
	}
	
	/// <summary>
	/// Cells passed times roadDistancePerCell, plus the truncated share of the current cell; with
	/// 10 per cell, 3 cells and progress 0.46 this gives 30 + 4 = 34.
	/// </summary>
	public int distanceTravelled {
		get {
			return _cellsTraversed * GlobalSettings.GetInstance().roadDistancePerCell + (int)(_cellProgress * GlobalSettings.GetInstance().roadDistancePerCell);
		}
	}
	
	public bool isInvisible {
		get {
			return _isInvisible;
		}
	}
	
	public bool isBoosting {
		get {
			return _isBoosting;
		}
	}
	
	public bool magnetActive {
		get {
			return _magnetActive;
		}
	}
	
	private bool alreadyDead = false;

	/// <summary>
	/// Turns the body and boots animations back on; boots entry 0 is left as it is.
	/// </summary>
	void	OnEnable()
	{
		animation.enabled = true;
		for (int i = 1; i < bootsAnimation.Count; ++i)
		{
			bootsAnimation[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Removes the input handler so the static event keeps no reference to the destroyed object.
	/// </summary>
	void	OnDestroy()
	{
		InputController.InputEvent -= InputEvent;
	}
	
	void	OnDisable()
	{
		animation.enabled = false;
		for (int i = 1; i < bootsAnimation.Count; ++i)
		{
			if (bootsAnimation[i] == null)
				continue;
			bootsAnimation[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Audio clips are looked up by name, and configureAnimations sets wrap modes and speeds before
	/// any clip plays.
	/// </summary>
	void Start () {
		audioSlide = AudioContainer.getAudioClip("game_slide");
		audioFall = AudioContainer.getAudioClip("game_fall_hole");
		audioJump = AudioContainer.getAudioClip("game_jump");
		audioSplat = AudioContainer.getAudioClip("game_hit_obstacle");
		audioStumble = AudioContainer.getAudioClip("game_tripping");
		audioTurn = AudioContainer.getAudioClip("turn");
		audioCaughtByBear = AudioContainer.getAudioClip("game_chew");
		audioPickPowerup = AudioContainer.getAudioClip(pickUpPowerUpSFXName);
		audioShield = AudioContainer.getAudioClip("game_shield");
		
		configureAnimations();
		this.audio.volume = PlayerData.settingsSoundVolume;
		
		// Init clipsRemainingIdle
		_clipsRemainingIdle.Clear();
		// The pool holds every idle clip, the default idle clipsIdle[0] too.
		for (int i = 0; i < clipsIdle.Count; ++i)
		{
			_clipsRemainingIdle.Add(clipsIdle[i]);
		}
	}

	/// <summary>
	/// Input is hooked only after both the road and input singletons report initialized, so swipes
	/// cannot arrive before cells exist.
	/// </summary>
	void Update () {
		if (gameController!=null) {
			if (RoadController.GetInstance().initialized && InputController.GetInstance().initialized) {
				if (!_eventsHooked) {
					InputController.InputEvent += new InputController.InputEventHandler(InputEvent);
					_eventsHooked = true;
				}
				if (gameController.currentGameState == GameController.gameState.playing) {
					updateProgress();
				}
				
			}
			// The death countdown runs only while the game state is playing, so pausing also
			// pauses it.
			if (currentAction == playerAction.dying
				&& gameController.currentGameState == GameController.gameState.playing) {
				_deathTimeOut -= Time.deltaTime;
				if (_deathTimeOut <= 0) {
					// With wings left, the player comes back with a short invisibility
					// (makeInvisible(false)) instead of dying.
					if (_angelic > 0.0f) {
						makeInvisible(false);
						resurrect();
					}
					else {
						currentAction = playerAction.dead;
					
						raiseEvent(playerEventType.playerDied, this);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Brings the player back after a death by putting them at the start of the next cell reached
	/// through pendingDirection; as in updateProgress, one new cell is created and the cells behind
	/// are released before the cell change.
	/// </summary>
	public void resurrect()
	{
		angelWings.SetActiveRecursively(false);
		
		createEffect(effect_resurrection);
		
		_angelic = 0.0f;
		
		// Both values are zeroed so the next frame's progress step starts fresh in the new cell.
		_cellProgress = 0f;
		_cellProgressLastFrame = 0f;
		
		
		RoadController.GetInstance().createRandomCell();
		RoadController.GetInstance().releaseCells(_currentCell);
		
		changeCell(_currentCell.getNext(pendingDirection));
		
		currentAction = playerAction.running;
		if (!_isBoosting) {
			playAnimation(clipsRun[0].name);
		}
		// The chaser is set back to the run clip too, so it stops its catch animation.
		gameController.chaserController.animation.CrossFade(clipsRun[0].name);

		// Both directions are taken from the new cell's route at 0.75 progress, so no turn is left
		// pending.
		currentDirection = pendingDirection =
			_currentCell.getCellProgressDirection(0.75f, currentDirection, pendingDirection);
	}

	void LateUpdate()
	{
		// Shadow update
		if (gameController != null)
			updateShadow();
		
		
		// When a run clip at full weight finishes a cycle, another run clip is picked by weight.
		for (int i = 0; i < clipsRun.Count; i++)
		{
			if (animation[clipsRun[i].name].weight == 1.0f && animation[clipsRun[i].name].normalizedTime >= 1.0f)
			{
				playRandomRunAnimation();
				break;
			}
		}
		
		// A fully weighted idle clip at 90% hands over to the next idle; with random idles off,
		// only alternates return to clipsIdle[0], and the default keeps looping.
		for (int i = 0; i < clipsIdle.Count; i++)
		{
			if (animation[clipsIdle[i].name].weight == 1.0f && animation[clipsIdle[i].name].normalizedTime >= 0.9f)
			{
				if (autoRandomPlayIdle)
				{
					playRandomIdleAnimation();
				}
				else
				{
					// Return to the default idle animation
					if (i != 0)
						playDefaultIdleAnimation();
				}
				break;
			}
		}
		
		// Activated clips are checked without a weight test, and they return to idle at 90%.
		for (int i = 0; i < clipsActivated.Count; i++)
		{
			if (animation[clipsActivated[i].name].normalizedTime >= 0.9f)
			{
				if (autoRandomPlayIdle)
				{
					playRandomIdleAnimation();
				}
				else
				{
					playDefaultIdleAnimation();
				}
				break;
			}
		}
		
		if (clipsStandbyAlternate.Count != 0)
		{
			// Index -1 stands for clipStandby and 0..n-1 for the alternates. Shifting every draw
			// at or below i down by one gives a uniform pick that is never i: with n = 3 and i =
			// 1, the draws 0, 1, 2 become -1, 0, 2.
			for (int i = -1; i < clipsStandbyAlternate.Count; i++)
			{
				AnimationState anim = null;
				if (i == -1)
					anim = animation[clipStandby.name];
				else
					anim = animation[clipsStandbyAlternate[i].name];				
				if (anim.normalizedTime >= 0.9f)
				{
					// Play an other standby animation with different index
					int newIndex = UnityEngine.Random.Range(0, clipsStandbyAlternate.Count);
					newIndex = newIndex <= i ? newIndex - 1 : newIndex;
					if (newIndex == -1)
					{
						playAnimation(clipStandby.name);
					}
					else
					{
						playAnimation(clipsStandbyAlternate[newIndex].name);
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes without clearing _eventsHooked, so Update will not subscribe again.
	/// </summary>
	public void UnHook() {
		InputController.InputEvent -= new InputController.InputEventHandler(InputEvent);	
	}
	
	/// <summary>
	/// The player argument is ignored; this controller is always sent.
	/// </summary>
	private void raiseEvent(playerEventType eventType, PlayerController player) {
		if (PlayerEvent != null) {
			PlayerEvent(eventType, this);	
		}
	}
	
	/// <summary>
	/// Swipes count only while playing and when no utility button is pressed; inside a tunnel
	/// interior any swipe just resets the tilt.
	/// </summary>
	public void InputEvent(InputController.inputAction action) {
		if (gameController.currentGameState != GameController.gameState.playing
			|| gameController.isUtilButtonPressed)
			return;
		
		if (_currentCell.isTunnelInterior) {
			_tilt = 0;
			return;
		}

		switch (action) {

		// A left swipe turns the heading counterclockwise (north to west, west to south), and a
		// right swipe turns it clockwise.
		case InputController.inputAction.swipeLeft:
			if (currentAction != playerAction.dead
				&& currentAction != playerAction.dying) {

				if (currentDirection == RoadCell.cellDirection.north) {
					pendingDirection = RoadCell.cellDirection.west;
				}
				if (currentDirection == RoadCell.cellDirection.east) {
					pendingDirection = RoadCell.cellDirection.north;
				}
				if (currentDirection == RoadCell.cellDirection.south) {
					pendingDirection = RoadCell.cellDirection.east;
				}
				if (currentDirection == RoadCell.cellDirection.west) {
					pendingDirection = RoadCell.cellDirection.south;
				}

				// check if player turned in valid direction
				RoadCell nextCell = _currentCell.getNext(
					_currentCell.getCellProgressDirection(0.75f, _currentCell.direction, _currentCell.direction));
				// When this cell does not allow the turn but the next one does, the turn is stored
				// and applied after the next cell change; otherwise a running player stumbles. In
				// both cases pendingDirection goes back to the current heading.
				if (!_currentCell.isValidTurnDirection(pendingDirection)) {
					
					if (nextCell != null
						&& nextCell.isValidTurnDirection(pendingDirection)) {
						_isPendingNextDirection = true;
						_nextPendingDirection = pendingDirection;
					} else {
					
						// Fix bug #2638 - Fall
						if (currentAction == playerAction.running)
							stumble();
					}
					
					pendingDirection = currentDirection;
				}
			}
			break;
		case InputController.inputAction.swipeRight:
			if (currentAction != playerAction.dead
				&& currentAction != playerAction.dying) {
				if (currentDirection == RoadCell.cellDirection.north) {
					pendingDirection = RoadCell.cellDirection.east;
				}
				if (currentDirection == RoadCell.cellDirection.east) {
					pendingDirection = RoadCell.cellDirection.south;
				}
				if (currentDirection == RoadCell.cellDirection.south) {
					pendingDirection = RoadCell.cellDirection.west;
				}
				if (currentDirection == RoadCell.cellDirection.west) {
					pendingDirection = RoadCell.cellDirection.north;
				}

				// check if player turned in valid direction
				RoadCell nextCell = _currentCell.getNext(
					_currentCell.getCellProgressDirection(0.75f, _currentCell.direction, _currentCell.direction));
				// Same turn check and queuing as for the left swipe.
				if (!_currentCell.isValidTurnDirection(pendingDirection)) {
					
					if (nextCell != null
						&& nextCell.isValidTurnDirection(pendingDirection)) {
						_isPendingNextDirection = true;
						_nextPendingDirection = pendingDirection;
					} else {
					
						// Fix bug #2638 - Fall
						if (currentAction == playerAction.running)
							stumble();
					}
					
					pendingDirection = currentDirection;
				}
			}
			break;
		case InputController.inputAction.swipeUp:
			if (currentAction != playerAction.dead
				&& currentAction != playerAction.dying) {
				jump();
			}
			break;
		case InputController.inputAction.swipeDown:
			if (currentAction != playerAction.dead
				&& currentAction != playerAction.dying) {
				duck();
			}
			break;
		}
	}
	
	/// <summary>
	/// Puts the player on the first road cell heading north at starting speed, with invisibility,
	/// magnet, boost and wings cleared; the road must already hold its cells, since roadCells[0] is
	/// read.
	/// </summary>
	public void reset() {
		transform.position = new Vector3(0f, 0.8f, -3f);
		
		_playerSpeed = GlobalSettings.GetInstance().playerSpeedStart;
		
		configureAnimations();
		
		_currentCell = RoadController.GetInstance().roadCells[0];
		_cellProgress = 0f;
		_cellProgressLastFrame = 0f;
		_tilt = 0f;
		currentDirection = RoadCell.cellDirection.north;
		pendingDirection = RoadCell.cellDirection.north;
		
		transform.rotation = Quaternion.identity;
		
		currentAction = playerAction.running;
		
		// The floor is shown and moved under the cell only for themes that ask for it; changeCell
		// repeats this for every new cell.
		if (RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].needShowFloor) {
			gameController.floor.SetActive(true);
			gameController.floor.transform.position = _currentCell.position;
		} else {
			gameController.floor.SetActive(false);
		}
		
		_deathTimeOut = 0f;
		
		_cellsTraversed = 0;
		
		_isInvisible = false;
		// Switches every dynamic material back from its invisible version.
		for (int i = 0; i < dynamicMats.Length; i++)
			dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
			
		_magnetActive = false;
		
		_isBoosting = false;
		
		_angelic = 0.0f;
		
		enableWings(false);
	}
	
	/// <summary>
	/// Moves the visited and current flags from the old cell to the new one, raises newCell, and
	/// then counts the cell. Handlers of newCell therefore still see the old distance.
	/// </summary>
	public void changeCell(RoadCell newCell) {
		if (_currentCell != null) {
			_currentCell.visited = true;
			_currentCell.current = false;
		}
		
		if (_currentCell.isTunnelInterior
			&& newCell.type == RoadCell.cellType.I_Tile_Tunnel
			&& OnTunnelEntered != null) {
			OnTunnelEntered(false);
		}
		
		_currentCell = newCell;
		_currentCell.visited = true;
		_currentCell.current = true;
		
		if (RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].needShowFloor) {
			gameController.floor.SetActive(true);
			gameController.floor.transform.position = _currentCell.position;
		} else {
			gameController.floor.SetActive(false);
		}
		
		raiseEvent(playerEventType.newCell, this);
		
		_cellsTraversed++;
		
		// A cell with a non-empty message also raises CellMessage after newCell.
		if (_currentCell.cellMessage != string.Empty) {
			raiseEvent(playerEventType.CellMessage, this);
		}
				
	}
	
	/// <summary>
	/// Lets an upgrade absorb the hit before dying. An item is present while its health is above
	/// -0.9; each hit outside the invincible window removes 1, the effect plays only while health
	/// stays above -0.1, and the item is hidden at 0.1 or below. With HealthHelm 1, a noDuck hit
	/// leaves 0 and hides the helmet, a later hit leaves -1 and the player survives, and the next
	/// hit kills.
	/// </summary>
	public void killPlayer(playerCollisionResult dR) {
		if (auto)
			return;
		
		// Check helmet
		switch (dR)
		{
		// Being caught by the monster always kills, whatever the upgrades.
		case playerCollisionResult.caughtByMonster:
			break;
		case playerCollisionResult.noDuck:
			// If have helmet
			// Modified for helm health
			if (gameController.HealthHelm > -0.9f)
			{
				if (Time.time >= _nextHelmVincibleTime)
				{
					gameController.HealthHelm--;
					_nextHelmVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthHelm > -0.1f)
					{
						createEffect(p_helmetCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthHelm <= 0.1f)
				{
					enableHelmet(false);
				}
				return;
			}
			break;
		case playerCollisionResult.noJumpObstacle:
			// If have shield
			// Modified for helm health
			if (gameController.HealthShield > -0.9f)
			{
				if (Time.time >= _nextShieldVincibleTime)
				{
					gameController.HealthShield -= 1f;
					_nextShieldVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthShield > -0.1f)
					{
						createEffect(p_shieldCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthShield <= 0.1f)
				{
					enableShield(false);
				}
				return;
			}
			break;
		// A bomb uses up shield health first and uses boots only when no shield is left.
		case playerCollisionResult.hitBomb:
			// If have shield
			// Modified for helm health
			if (gameController.HealthShield > -0.9f)
			{
				if (Time.time >= _nextShieldVincibleTime)
				{
					gameController.HealthShield -= 1f;
					_nextShieldVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthShield > -0.1f)
					{
						createEffect(p_shieldCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthShield <= 0.1f)
				{
					enableShield(false);
				}
				return;
			}
			
			// If have boots
			// Modified for helm health
			if (gameController.HealthBoots > -0.9f)
			{
				if (Time.time >= _nextBootsVincibleTime)
				{
					gameController.HealthBoots -= 1f;
					_nextBootsVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthBoots > -0.1f)
					{
						createEffect(p_bootsCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthBoots <= 0.1f)
				{
					enableBoots(false);
				}
				return;
			}
			break;
		case playerCollisionResult.noJumpGapAlmost:
			// If have boots
			// Modified for helm health
			if (gameController.HealthBoots > -0.9f)
			{
				if (Time.time >= _nextBootsVincibleTime)
				{
					gameController.HealthBoots -= 1f;
					_nextBootsVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthBoots > -0.1f)
					{
						createEffect(p_bootsCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthBoots <= 0.1f)
				{
					enableBoots(false);
				}
				return;
			}
			break;
		// An unjumped gap or an unleaned lean is absorbed by boots.
		case playerCollisionResult.noJumpGap:
		case playerCollisionResult.noLean:
			// If have boots
			
			// Modified for helm health
			if (gameController.HealthBoots > -0.9f)
			{
				if (Time.time >= _nextBootsVincibleTime)
				{
					gameController.HealthBoots -= 1f;
					_nextBootsVincibleTime = Time.time + upgradeInvincibleInterval;
					if (gameController.HealthBoots > -0.1f)
					{
						createEffect(p_bootsCollision);
						audio.PlayOneShot(audioShield);
					}
				}
				if (gameController.HealthBoots <= 0.1f)
				{
					enableBoots(false);
				}
				return;
			}
			break;
		}
		
		// Logs a Game Over event with the death reason, then records the reason and starts dying.
		FlurryController.LogEvent("Game Over", "Death Reason", dR.ToString());
        
        deathReason = dR;
        die();	
	}
	
	/// <summary>
	/// Spawns the prefab at the player's pose and parents it to the player so it follows the
	/// runner.
	/// </summary>
	private GameObject createEffect (GameObject prefab) {
		GameObject instance = (GameObject) Instantiate(prefab,transform.position,transform.rotation);
		instance.transform.parent = this.transform;
		return instance;
	}
	
	public void makeInvisible(bool normalTime) {
		_isInvisible = true;
		
		// A full-length invisibility starts now. Otherwise the start is set back so that only 50
		// distance units remain: at distance 1000 with a 500 invisibility, the start becomes 550,
		// and updateInvisibility ends it at 1050.
		_invisDistanceStart = normalTime ? distanceTravelled : (distanceTravelled - StorePowerup.GetInvisibilityDistance() + 50);
		for (int i = 0; i < dynamicMats.Length; i++)
			dynamicMats[i].renderer.material = dynamicMats[i].matInvisible;
	}
	
	public void startBoost() {
		// Don't apply boost if it's currently boosting and boost ahead 1000 feet is active 
		if (_isBoosting && (gameController.ahead1000Active || gameController.ahead2500Active)) {
			return;
		}
		if (!_isBoosting) {
			_bird = (GameObject) Instantiate(boostingBird);
			_bird.transform.position = transform.position;
			_bird.transform.rotation = transform.rotation;
			_bird.transform.parent = this.transform;
		}
		_isBoosting = true;
		_boostDistanceStart = distanceTravelled;
		playAnimation("boost");
		
		if (OnBoostStarted != null)
		{
			OnBoostStarted();
		}
	}
	
	public void startMagnet() {
		_magnetActive = true;
		_magnetDistanceStart = distanceTravelled;
	}
	
	
	/// <summary>
	/// Each upgrade is shown only when its level is above 0 and it is equipped; the level is later
	/// used as the list index.
	/// </summary>
	public void checkAndEnableUpgrades()
	{
		
		enableHelmet(PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied);
		enableShield(PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied);
		enableBoots(PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied);
	}
	
	/// <summary>
	/// enableHelmet(true) swaps any existing helmet for a fresh instance of
	/// helmetUpgrades[utilsHelmet] at the mount point with zero local offset; enableHelmet(false)
	/// only deactivates the current one.
	/// </summary>
	public void enableHelmet(bool state)
	{
		if (state)
		{
			// Destroy helm
			if (_helmet)
				Destroy(_helmet);
			
			// Find the correct helm
			if (helmetUpgrades.Count != 0)
			if (helmetUpgrades[PlayerData.utilsHelmet] != null)
			if (helmetUpgrades[PlayerData.utilsHelmet])
			{
				Transform ins = (Transform)Instantiate(helmetUpgrades[PlayerData.utilsHelmet]);
				ins.parent = parent_helmet;
				ins.localPosition = Vector3.zero;
				ins.localEulerAngles = Vector3.zero;
				_helmet = ins.gameObject;
			}
		}
		
		if (_helmet)
			_helmet.SetActiveRecursively(state);
	}
	
	/// <summary>
	/// Works like enableHelmet, using shieldUpgrades and the shield mount.
	/// </summary>
	public void enableShield(bool state)
	{
		if (state)
		{
			// Destroy Shield
			if (_shield)
				Destroy(_shield);
			
			// Find the correct Shield
			if (shieldUpgrades.Count != 0)
			if (shieldUpgrades[PlayerData.utilsShield] != null)
			if (shieldUpgrades[PlayerData.utilsShield])
			{
				Transform ins = (Transform)Instantiate(shieldUpgrades[PlayerData.utilsShield]);
				ins.parent = parent_shield;
				ins.localPosition = Vector3.zero;
				ins.localEulerAngles = Vector3.zero;
				_shield = ins.gameObject;
			}
		}
		
		if (_shield)
			_shield.SetActiveRecursively(state);
	}
	
	/// <summary>
	/// Boots are not instantiated; this only switches which preset renderer is visible, and false
	/// hides all renderers from index 1.
	/// </summary>
	public void enableBoots(bool state)
	{
		if (state)
		{
			// Change Boots
			if (bootsUpgrades.Count != 0)
			if (bootsUpgrades[PlayerData.utilsBoots] != null)
			if (bootsUpgrades[PlayerData.utilsBoots])
			{
				int nextBoots = PlayerData.utilsBoots;
				for (int i = 1; i < boots.Count; ++i)
				{
					boots[i].enabled = (i == nextBoots);
				}
			}
		}
		else
		{
			for (int i = 1; i < boots.Count; ++i)
			{
				boots[i].enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Only true sets _angelic and spawns the effect; false just hides the wings model.
	/// </summary>
	public void enableWings(bool state)
	{
		if (state)
		{
			_angelic = 1.0f;
			createEffect(effect_enableWings);
		}
		if (angelWings != null)
		{
			angelWings.SetActiveRecursively(state);
		}
	}
	
	private void updateProgress() {
		if (gameController.currentGameState != GameController.gameState.playing) return;	
		
		// Fires every frame while the player stands on a tunnel-entry cell during a theme change,
		// before the null check below.
		if (_currentCell.type == RoadCell.cellType.I_Tile_Tunnel
			&& RoadController.GetInstance().themeChangeState != RoadController.ThemeChangeState.NotChanging
			&& OnTunnelEntered != null) {
			OnTunnelEntered(true);
		}
		
		if (_currentCell == null) return;
		// While dying or dead nothing below runs, so the position stays frozen where die left it.
		if (currentAction != playerAction.dead && currentAction != playerAction.dying) {
			raiseEvent(playerEventType.stateChange,this);
			
			updateInvisibility();
			updateBoost();
			updateMagnet();
			updateWings();
			
			if (_currentCell.cellCollider != null && !auto) {
				// A near-miss on a gap or lean only stumbles. Other hits kill unless the player is
				// invisible or boosting; then a pass-through effect plays at most once per
				// interval, and never while boosting in flight mode.
				playerCollisionResult collisionResult = _currentCell.cellCollider.getCollisionResult(this);					
				if (collisionResult != playerCollisionResult.none) {
					if (collisionResult == playerCollisionResult.NoJumpGapOnlyJust
						|| collisionResult == playerCollisionResult.noLeanStumble) {
						stumble(); // Fix bug #2638 - Fall	
					}
					else
					if (!_isInvisible && !_isBoosting) {
						killPlayer(collisionResult);
					} else {
						if (Time.time > _nextBoostVincibleTime)
						{
							if (!_isBoosting || !GlobalSettings.GetInstance().flightMode)
							{
								createEffect(effect_thruObstacleAtBoost);
								audio.PlayOneShot(audioShield);
								_nextBoostVincibleTime = Time.time + upgradeInvincibleInterval;
							}
						}
					}
				}
			}
			
			// Past the midpoint, the pending direction must be one the cell allows, or the player
			// hits the wall; before that, a turn can still be changed.
			if (_cellProgress > 0.5f) {
				if (!_currentCell.isValidTurnDirection(pendingDirection)) {
					deathReason = playerCollisionResult.noTurn;
					die();
					return;
				}
			}
			
			// Speed either eases toward the maximum (lerp factor playerSpeedLerp × deltaTime ×
			// 0.001) or grows linearly; in both cases it is clamped between start and maximum
			// speed.
			if (GlobalSettings.GetInstance().playerSpeedUseLerp) {
				_playerSpeed = Mathf.Lerp(_playerSpeed, GlobalSettings.GetInstance().playerSpeedMax,
										  GlobalSettings.GetInstance().playerSpeedLerp * Time.deltaTime * 0.001f);
			} else {
				_playerSpeed += Time.deltaTime * GlobalSettings.GetInstance().playerSpeedIncrement;
			}
			_playerSpeed = Mathf.Clamp(_playerSpeed, GlobalSettings.GetInstance().playerSpeedStart, GlobalSettings.GetInstance().playerSpeedMax);
			
			_cellProgressLastFrame = _cellProgress;
			
			// Progress is in cells per second. A stumble slows it by playerStumbleSlowFactor even
			// while boosting; otherwise a boost uses its fixed speed.
			_cellProgress += Time.deltaTime 
				* (_playerStumble > 0 ? _playerSpeed / GlobalSettings.GetInstance().playerStumbleSlowFactor
					: _isBoosting ? GlobalSettings.GetInstance().playerBoostingSpeed
						: _playerSpeed);
			_cellProgressAdvancedThisFrame = false;
			
			if (_cellProgress >= 1.0f) {
				
				RoadController.GetInstance().createRandomCell();
				RoadController.GetInstance().releaseCells(_currentCell);
				
				// Both values drop by one so their difference stays the same: progress 0.97 to
				// 1.05 becomes 0.05, with a last-frame value of -0.03.
				_cellProgress = _cellProgress - 1.0f;
				_cellProgressLastFrame = _cellProgressLastFrame - 1.0f;
				
				// The next cell is picked by pendingDirection; a turn queued by InputEvent for
				// this cell takes over only after the move.
				changeCell(_currentCell.getNext(pendingDirection));
				if (_isPendingNextDirection) {
					_isPendingNextDirection = false;
					
					pendingDirection = _nextPendingDirection;
				}
								
				// While in auto or boosting, the branch at a T cell is chosen at random when the
				// cell is entered.
				if ( auto || _isBoosting ) {
					if (_currentCell.type == RoadCell.cellType.T_Tile) {
						pendingDirection = RoadController.GetInstance().getDirectionAfterT_Random(_currentCell);
					}
				} 
			
				_cellProgressAdvancedThisFrame = true;
			}	
			
			// Past the midpoint the turn is committed, and at T cells the branch taken is marked
			// visited when the road has T cells.
			if (_cellProgress > 0.5f) {
				currentDirection = pendingDirection;
				
				if (_currentCell.type == RoadCell.cellType.T_Tile && RoadController.GetInstance().hasTCell) {
					RoadController.GetInstance().markBranchVisited(_currentCell,currentDirection);
				}
			}
			
			// Pose comes from the cell's path, raised 0.8 above the track.
			transform.position = _currentCell.getCellProgressPosition(_cellProgress, currentDirection, pendingDirection);
			transform.rotation =  _currentCell.getCellProgressRotation(_cellProgress, currentDirection, pendingDirection);
			
			transform.Translate(Vector3.up*0.8f);
			
			// In flight mode a boost holds a fixed height outside tunnels, and the jump timer does
			// not run.
			if (_isBoosting && GlobalSettings.GetInstance().flightMode) {
				// Only add flight height if not in tunnel
				if (currentCell.type != RoadCell.cellType.I_Tile_TunnelInterior
					&& currentCell.type != RoadCell.cellType.I_Tile_Tunnel) {
					transform.Translate (Vector3.up*GlobalSettings.GetInstance().flightHeight);
				}
			} else	
			if (_playerJump > 0) {
				
				// A jump lasts playerJumpTime × playerSpeedStart / speed seconds; with 0.8, 1 and
				// speed 2 that is 0.4 s. The 0.7 factor while boosting makes it 1/0.7 times
				// longer.
				_playerJump -= Time.deltaTime
					/ (GlobalSettings.GetInstance().playerJumpTime
						* GlobalSettings.GetInstance().playerSpeedStart
						/ _playerSpeed)
					* (_isBoosting ? 0.7f : 1.0f);
				
				_playerJump = Mathf.Clamp01(_playerJump);
				
				if (hasCustomJumpCurve) {
					
					transform.Translate(Vector3.up
						*	curveJump.Evaluate(1.0f - _playerJump)*GlobalSettings.GetInstance().playerJumpHeight);
				}
				else
				if (GlobalSettings.GetInstance().hasPlayerDefaultJumpCurve) {

					transform.Translate (Vector3.up
						* GlobalSettings.GetInstance().playerDefaultJumpCurve.Evaluate(1f-_playerJump)
						* GlobalSettings.GetInstance().playerJumpHeight);
				} else {
					// x runs from 1 at takeoff to -1 at landing, so 1 - x² rises from 0 to a peak
					// of 1 halfway through and falls back to 0; both branches compute the same
					// value.
					float	parabolaX = (_playerJump - 0.5f)*2;
					if (parabolaX > 0) {
						_playerVelocityY = 1 - parabolaX*parabolaX;
					} else {
						_playerVelocityY = 1 - Mathf.Abs(parabolaX)*Mathf.Abs(parabolaX);
					}
					transform.Translate(Vector3.up * _playerVelocityY*GlobalSettings.GetInstance().playerJumpHeight);
				}
			} else {
				// A buffered jump starts on the first frame with no jump running.
				if (_pendingJump) {
					_pendingJump = false;
					jump();
				}
			}
			
			// In flight mode, a height change of more than 0.01 since the last frame is eased from
			// the last height instead of snapping, including while boosting.
			if (GlobalSettings.GetInstance().flightMode &&
				(_playerJump <= 0 || _isBoosting) &&	// when boosting, player jump value is garanteed to be 0 
														// => need _isBoosting to force the prediction
				_positionLastFrame != Vector3.zero &&
				Mathf.Abs(_positionLastFrame.y - transform.position.y) > 0.01f) {
				transform.position = new Vector3 (transform.position.x, 
					Mathf.Lerp(_positionLastFrame.y, transform.position.y,
						Time.deltaTime * GlobalSettings.GetInstance()._playerFlightLerp), transform.position.z);
			}
			
			// Input.acceleration.x maps to a clamped target offset, and the tilt eases toward it
			// at playerTiltSensitivity per second.
			_targetTilt = Mathf.Clamp(Input.acceleration.x/_maxMobileAccelerationX,-1,1) * _xExtent;
			_tilt = Mathf.Lerp ( _tilt, _targetTilt, Time.deltaTime * GlobalSettings.GetInstance().playerTiltSensitivity);
			transform.Translate(Vector3.right * _tilt);
				
			if (_playerDuck > 0) {
				// Duck length scales with speed in the same way as jump length.
				_playerDuck -= Time.deltaTime 
					/ (GlobalSettings.GetInstance().playerDuckTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
				
				_playerDuck = Mathf.Clamp01(_playerDuck);
				
				// player camera lift up when fall in tunnel
				Vector3 newCamPos = Camera.main.transform.position;
				// While sliding, the main camera's height eases toward the player's at rate 5 per
				// second.
				newCamPos.y = Mathf.Lerp(newCamPos.y, transform.position.y, Time.deltaTime * 5.0f);
				Camera.main.transform.position = newCamPos;
			} else {
				if (_pendingDuck) {
					_pendingDuck = false;
					duck();					
				}
			}
			
			if (_playerStumble > 0) {
				// The stumble timer runs like the others, and the camera yaws by a random angle
				// that shrinks as the stumble ends.
				_playerStumble -= Time.deltaTime 
					/ (GlobalSettings.GetInstance().playerStumbleTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
				_playerStumble = Mathf.Clamp01(_playerStumble);
				
				Camera.mainCamera.transform.Rotate(Vector3.up, 
					UnityEngine.Random.Range(_playerStumble * -GlobalSettings.GetInstance().playerCameraWobbleFactor,
									_playerStumble * GlobalSettings.GetInstance().playerCameraWobbleFactor));
			}
			
			// Once no jump, duck or stumble is running, the state returns to running; the run clip
			// is skipped while boosting so the boost animation stays on.
			if (_playerJump <= 0 && _playerDuck <= 0 && _playerStumble <= 0
				&& currentAction != playerAction.running
				&& currentAction != playerAction.dead
				&& currentAction != playerAction.dying) {
				currentAction = playerAction.running;
				if (!_isBoosting) {
					playAnimation(clipsRun[0].name);
				}
			}
	
			// Apart from T cells, where the branch was already picked, auto and boost follow the
			// cell's own route.
			if ( auto || _isBoosting) {
				// set pendingDirection after T_Tile has been crossed
				if (_currentCell.type != RoadCell.cellType.T_Tile) {
					pendingDirection = _currentCell.getCellProgressDirection(0.75f, currentDirection, pendingDirection);					
				}
			}
		}
		
		// Recorded on every playing frame, dying ones included, for the flight smoothing above.
		_positionLastFrame = transform.position;
	}
	
	private void updateInvisibility() {
		if (_isInvisible) {
			int	activeInvisibilityTime = StorePowerup.GetInvisibilityDistance();	
			float	distancePlayerWillTravel = _invisDistanceStart + activeInvisibilityTime;	
			// The HUD countdown begins when the end is within playerSpeed × 30 distance units; at
			// speed 2, that is the last 60 units.
			if (distanceTravelled >= distancePlayerWillTravel - playerSpeed * 30) {
				gameController.countDownInvi();	
			}

			// When invisibility ends, the normal materials, the HUD icon and the particle effect
			// are all removed.
			if (distanceTravelled - _invisDistanceStart >= activeInvisibilityTime) {
				_isInvisible = false;
				for (int i = 0; i < dynamicMats.Length; i++) {
					dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
				}
				gameController.puInvis.gameObject.SetActiveRecursively(false);
				
				removePowerupEffect(PowerupsController.PowerupType.Invisible);
			}
		}
	}
	
	private void updateBoost() {
		if (_isBoosting) {
			int		activeBoostDistance = 0;
			// A boost covers 800 with the 2500 ahead item, 400 with the 1000 ahead item, and
			// otherwise the store distance.
			if (gameController.ahead2500Active) {
				activeBoostDistance = 800;	
			}
			else
			if (gameController.ahead1000Active) {
				activeBoostDistance = 400;	
			} else {
				activeBoostDistance = StorePowerup.GetBoostDistance();		
			}
			
			float	distancePlayerWillTravel = _boostDistanceStart + activeBoostDistance;	
			if (distanceTravelled >= distancePlayerWillTravel - playerSpeed * 30) {
				gameController.countDownBoost();
			}

			// A boost never ends inside a tunnel interior; when it ends it gives a short
			// invisibility through powerupEvent and clears both ahead flags.
			if (distanceTravelled - _boostDistanceStart >= activeBoostDistance
				&& currentCell.type != RoadCell.cellType.I_Tile_TunnelInterior) {
				_isBoosting = false;
				gameController.powerupEvent(PowerupsController.PowerupType.ShortInvisible, Vector3.zero, 0.0f);
				gameController.puBoost.gameObject.SetActiveRecursively(false);
				gameController.ahead1000Active = false;
				gameController.ahead2500Active = false;
				if (_bird) Destroy(_bird);
				
				removePowerupEffect(PowerupsController.PowerupType.Boost);
				playAnimation(clipsRun[0].name);
			}
		}
	}
	
	private void updateMagnet() {
		// Magnet (bonus)
		if (skill == PlayerSkill.Magnet) {
			_magnetActive = true;
			return;
		}
		if (_magnetActive) {
			int	activeMagnetTime = StorePowerup.GetMagnetDuration();
			float	distancePlayerWillTravel = _magnetDistanceStart + activeMagnetTime;	
			if (distanceTravelled >= distancePlayerWillTravel - playerSpeed * 30) {
				gameController.countDownMagnet();
			}

			if (distanceTravelled - _magnetDistanceStart >= activeMagnetTime) {
				_magnetActive = false;
				gameController.puMagnet.gameObject.SetActiveRecursively(false);
				gameController.resetMagnet();
				
				removePowerupEffect(PowerupsController.PowerupType.Magnet);
			}
		}
	}
	
	/// <summary>
	/// Drains the wings over about 20 seconds and hides them when empty; Update decides whether a
	/// death resurrects.
	/// </summary>
	private void updateWings()
	{
		if (_angelic > 0.0f)
		{
			_angelic -= Time.deltaTime * 0.05f;
			if (_angelic <= 0.0f)
			{
				angelWings.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Ignored while boosting in flight mode; during a jump the request is buffered. A new jump
	/// cancels any duck and plays a clip timed to the jump's length.
	/// </summary>
	private void jump() {
		if(GlobalSettings.GetInstance().flightMode && _isBoosting) {
			return;
		}
		if (_playerJump <= 0) {
			_playerJump = 1;
			_playerVelocityY = 0;
			_playerDuck = 0;
			currentAction = playerAction.jumping;

			// hide player if boost and only show boost-bird animation
			if (!_isBoosting) {
				playRandomAnimation(clipsJump, GlobalSettings.GetInstance().playerJumpTime 
					* GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
			}
			
			transform.audio.clip = audioJump;
			audio.Play();
		} else {
			_pendingJump = true;
		}
	}
	
	/// <summary>
	/// Starts only when neither a jump nor a duck is running; otherwise it is buffered until the
	/// duck ends.
	/// </summary>
	private void duck() {
		if (_playerJump <= 0 && _playerDuck <= 0) {
			_playerDuck = 1;
			currentAction = playerAction.sliding;
			
			if (!_isBoosting) {
				playRandomAnimation(clipsDuck, GlobalSettings.GetInstance().playerDuckTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
			}
			
			createEffect(effect_slide);
			
			audio.clip = audioSlide;
			audio.Play();
		} else {
			_pendingDuck = true;
		}
	}
	
	/// <summary>
	/// No stumble while boosting or invisible. With boots health above 0, and chaser deaths allowed
	/// by the settings, the boots absorb the stumble by the same health steps as in killPlayer.
	/// </summary>
	private void stumble() {
		if (_isBoosting || _isInvisible)
		{
			return;
		}
		
		// Check Boot with monster
		if (gameController.HealthBoots > 0
			&& !GlobalSettings.GetInstance().noChaserDeaths)
		{
			if (Time.time >= _nextBootsVincibleTime)
			{
				gameController.HealthBoots--;
				_nextBootsVincibleTime = Time.time + upgradeInvincibleInterval;
				if (gameController.HealthBoots > -0.1f)
				{
					createEffect(p_bootsCollision);
					audio.PlayOneShot(audioShield);
				}
			}
			if (gameController.HealthBoots <= 0.1f)
			{
				enableBoots(false);
			}
			return;
		}
		
		// A stumble that is already running is not restarted and does not raise another event.
		if (_playerStumble <= 0) {
			_playerStumble = 1;
			currentAction = playerAction.stumble;
			
			playRandomAnimation(clipsStumble);
			
			audio.clip = audioStumble;
			audio.Play();
			
			raiseEvent(playerEventType.playerStumbled,this);	
		}
		
	}
	
	/// <summary>
	/// Removes the powerup effects, starts the 2-second dying timeout read by Update, and sets the
	/// rotation from the cell at 0.49 progress. The animation, effect and sound then depend on
	/// deathReason; a bomb plays only its animation.
	/// </summary>
	private void die() {
		
		removeAllPowerupEffects();
		
		currentAction = playerAction.dying;
		_deathTimeOut = 2.0f;
		
		transform.rotation = _currentCell.getCellProgressRotation(0.49f, currentDirection, pendingDirection);
		
		switch (deathReason) {
		case playerCollisionResult.caughtByMonster:
		case playerCollisionResult.noStamina:
			playAnimation(clipDieMonster.name);
			audio.clip = audioCaughtByBear;
			audio.Play();
			break;
		case playerCollisionResult.noDuck:
			playAnimation(clipDieDuck.name);
			createEffect(effect_crash);
			
			// A collider's own splat sound is used when its name is not empty.
			if (_currentCell.cellCollider.splatSound != string.Empty) {
				audio.clip = AudioContainer.getAudioClip(_currentCell.cellCollider.splatSound);
			} else {
				audio.clip = audioSplat;
			}
			audio.Play();
			break;
		case playerCollisionResult.noJumpGap:
			playAnimation(clipDieGap.name);
			createEffect(effect_splash);
			
			audio.clip = audioFall;
			audio.Play();
			break;
		case playerCollisionResult.noJumpGapAlmost:
			playAnimation(clipDieJump.name);
			createEffect(effect_crash);

			// Shifts the body forward and down by 0.25 for the landing-short death pose.
			transform.Translate(Vector3.forward * 0.25f);
			transform.Translate(Vector3.down * 0.25f);
			
			if (_currentCell.cellCollider.splatSound != string.Empty) {
				audio.clip = AudioContainer.getAudioClip(_currentCell.cellCollider.splatSound);
			} else {
				audio.clip = audioSplat;
			}
			audio.Play();
			break;
		case playerCollisionResult.noJumpObstacle:
			playAnimation(clipDieJump.name);
			createEffect(effect_crash);
			
			if (_currentCell.cellCollider.splatSound != string.Empty) {
				audio.clip = AudioContainer.getAudioClip(_currentCell.cellCollider.splatSound);
			} else {
				audio.clip = audioSplat;
			}
			audio.Play();
			break;
		case playerCollisionResult.hitBomb:
			playAnimation(clipDieBomb.name);
			break;
		case playerCollisionResult.noLean:
			playAnimation(clipDieGap.name);
			createEffect(effect_splash);
			
			audio.clip = audioFall;
			audio.Play();
			break;
		case playerCollisionResult.noTurn:
			playAnimation(clipDieWall.name);
			createEffect(effect_crash);
			
			transform.Translate(Vector3.forward * 0.5f);
			
			audio.clip = audioTurn;
			audio.Play();
			break;
		}
		
	}
	
	// helper
	private string getRandomAnimation(List<AnimationClip> anims)
	{
		// Range with int bounds leaves out the upper bound, so every index 0..Count-1 can be
		// picked.
		return anims[UnityEngine.Random.Range(0,anims.Count)].name;
	}
	
	/// <summary>
	/// Sets the playback speed of every clip in the list on the body animation only.
	/// </summary>
	private void setAnimationSpeed(List<AnimationClip> anims, float speed) {
		foreach (AnimationClip clip in anims) {
			animation[clip.name].speed = speed;
		}
	}
	
	/// <summary>
	/// Run clips loop at speed 1, while jump, duck and stumble clips play once; jump and duck take
	/// their speed from the jump and duck times. The boots get only the speed.
	/// </summary>
	private void configureAnimations() {
		foreach (AnimationClip clip in clipsRun) {
			animation[clip.name].wrapMode = WrapMode.Loop;
			updateBootsAnimation(clip.name, 1.0f, WrapMode.Loop);
		}
		
		foreach (AnimationClip clip in clipsJump) {
			float speed = GlobalSettings.GetInstance().playerJumpTime;
			WrapMode wm = WrapMode.Once;
			animation[clip.name].wrapMode = wm;
			animation[clip.name].speed = speed;
			
			updateBootsAnimation(clip.name, speed, wm);
		}
		
		foreach (AnimationClip clip in clipsDuck) {
			float speed = GlobalSettings.GetInstance().playerDuckTime;
			WrapMode wm = WrapMode.Once;
			animation[clip.name].wrapMode = wm;
			animation[clip.name].speed = speed;
			
			updateBootsAnimation(clip.name, speed, wm);
		}
		
		foreach (AnimationClip clip in clipsStumble) {
			float speed = 1.0f;
			WrapMode wm = WrapMode.Once;
			animation[clip.name].wrapMode = wm;
			animation[clip.name].speed = speed;
			
			updateBootsAnimation(clip.name, speed, wm);
		}
	}
	
	private void updateBootsAnimation(string name, float speed, WrapMode wm) {
		for (int i = 1; i < bootsAnimation.Count; ++i) {
			// Assumes every boots animation has a state of the same name as the body clip.
			bootsAnimation[i][name].speed = speed;
		}
	}
	
	/// <summary>
	/// The current idle goes back into the pool, a clip is drawn at random, possibly the same one,
	/// and it is removed from the pool while it plays.
	/// </summary>
	public void playRandomIdleAnimation()
	{
		if (_clipsCurrentIdle != null)
			_clipsRemainingIdle.Add(_clipsCurrentIdle);
		
		_clipsCurrentIdle = animation.GetClip(getRandomAnimation(_clipsRemainingIdle));
		_clipsRemainingIdle.Remove(_clipsCurrentIdle);
		playAnimation(_clipsCurrentIdle.name);
	}
	
	public void playDefaultIdleAnimation()
	{
		playAnimation(clipsIdle[0].name);
	}
	
	/// <summary>
	/// True when no idle clip other than clipsIdle[0] has any blend weight.
	/// </summary>
	public bool isNotPlayingAlternateIdleAnimations()
	{
		for (int i = 1; i < clipsIdle.Count; i++)
		{
			if (animation[clipsIdle[i].name].weight > 0)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// With a time given, speed is clip length divided by that time, so the clip fills the move: a
	/// 1.2 s clip over 0.4 s plays at speed 3. Without one, a second independent random clip is
	/// played at its current speed.
	/// </summary>
	public void playRandomAnimation(List<AnimationClip> anims, float time = -1) {
		AnimationClip clip = animation.GetClip(getRandomAnimation(anims));
		float speed = 1f;

		if (time > 0) {
			speed = clip.length / time;
			playAnimation(clip.name,speed);
		} else {
			playAnimation(getRandomAnimation(anims));			
		}
	}
	
	public void playRandomRunAnimation()
	{
		// The draw covers [0, 1 + (n-1)·w]; with n = 3 and w = 0.2, a value below 1 picks clip 0,
		// below 1.2 picks clip 1, and below 1.4 picks clip 2.
		float	randValue = UnityEngine.Random.Range(0f, 1f + (clipsRun.Count - 1) * alternativeRunAnimationWeight);
		if (randValue < 1f)
		{
			
			playAnimation(clipsRun[0].name);
		}
		else
		{
			for (int i = 1; i < clipsRun.Count; i++)
			{
				float weight = 1f + alternativeRunAnimationWeight * i;
				if (randValue < weight)
				{
					
					playAnimation(clipsRun[i].name);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the speed, crossfades over 0.1 s on the body and boots, and then notifies
	/// OnStartAnimation.
	/// </summary>
	public void playAnimation(string clip, float speed)	
	{
		animation[clip].speed = speed;
		animation.CrossFade(clip, 0.1f);
		
		for (int i = 1; i < bootsAnimation.Count; ++i) {
			bootsAnimation[i][clip].speed = speed;
			bootsAnimation[i].CrossFade(clip, 0.1f);
		}
		
		if (OnStartAnimation != null)
		{
			OnStartAnimation(clip);
		}
	}
	
	public void playAnimation(string clip) {
		animation.CrossFade(clip,0.1f);
		for (int i = 1; i < bootsAnimation.Count; ++i) {
			bootsAnimation[i].CrossFade(clip,0.1f);
		}
		
		if (OnStartAnimation != null)
		{
			OnStartAnimation(clip);
		}
	}

	/// <summary>
	/// Queues a random clip after the current one on the body and boots; OnStartAnimation is not
	/// raised.
	/// </summary>
	public void playRandomAnimationQueued(List<AnimationClip> anims) {
		playAnimationQueued(getRandomAnimation(anims));
	}
	
	public void playAnimationQueued(string clip) {		
		animation.CrossFadeQueued(clip);
		for (int i = 1; i < bootsAnimation.Count; ++i)
		{
			bootsAnimation[i].CrossFadeQueued(clip);
		}
	}		
	
	/// <summary>
	/// Plays the pickup sound and a flash. For boost, magnet and invisibility it replaces that
	/// type's tracked particle effect, parented to the player so it follows.
	/// </summary>
	public void pickPowerup(PowerupsController.PowerupType powerupType) {
		// Remove if the effect already exist
		if (_effects.ContainsKey(powerupType)) {
			removePowerupEffect(powerupType);
		}
		
		audio.PlayOneShot(audioPickPowerup);
		
		// Power up picking effect
		GameObject instance = (GameObject) Instantiate(effect_pickPowerup,transform.position, transform.rotation);
		instance.transform.parent = this.transform;
		// New effect
		switch (powerupType) {
		case PowerupsController.PowerupType.Boost:
			_effects[powerupType] = (EffectParticle) Instantiate(effect_boost, transform.position, transform.rotation);
			break;
		case PowerupsController.PowerupType.Magnet:
			// With the magnet skill no magnet particle is created, since the magnet is always on.
			if (skill != PlayerSkill.Magnet) {
				_effects[powerupType] = (EffectParticle) Instantiate(effect_magnet, transform.position, transform.rotation);
			}
			break;
		case PowerupsController.PowerupType.Invisible:
			_effects[powerupType] = (EffectParticle) Instantiate(effect_invisible, transform.position, transform.rotation);
			break;
		case PowerupsController.PowerupType.Stamina:
			// The stamina effect is a one-off and is not tracked in _effects.
			instance = (GameObject) Instantiate(effect_pickStamina,transform.position, transform.rotation);
			instance.transform.parent = this.transform;
			break;
		}
		if (_effects.ContainsKey(powerupType)) {
			_effects[powerupType].transform.parent = this.transform;
		}		
	}
	
	/// <summary>
	/// Disables the tracked effect and forgets it; types without an entry are ignored.
	/// </summary>
	private void removePowerupEffect(PowerupsController.PowerupType powerupType) {
		if (_effects.ContainsKey(powerupType)) {
			_effects[powerupType].enable(false);
			_effects.Remove(powerupType);
		}
	}
	
	private void removeAllPowerupEffects() {
		removePowerupEffect(PowerupsController.PowerupType.Invisible);
		removePowerupEffect(PowerupsController.PowerupType.Magnet);
		removePowerupEffect(PowerupsController.PowerupType.Boost);
	}
	
	private void updateShadow()
	{
		float	height = shadowProjector.transform.position.y;
		GameObject	pivot = (charPivotPoint == null) ? shadowPlane : charPivotPoint; 
		
		// Above 2.8 the shadow shrinks linearly, reaching 0 at 5.6: a height of 4.2 gives 0.5 ×
		// 6.5 = 3.25 times the original size. The plane always stays at y 0.85 under the pivot.
		if (height > 2.8f) {
			float newScale = Mathf.Clamp(1f - (height - 2.8f)/(2.8f), 0f, 1f)*_magicNumForProjection;
			shadowPlane.transform.localScale = new Vector3(orgShadowSize.x*newScale, 1f, orgShadowSize.z*newScale);
			shadowPlane.transform.position = new Vector3(pivot.transform.position.x, 0.85f, pivot.transform.position.z);
		} else {
			shadowPlane.transform.localScale = orgShadowSize; 	
			shadowPlane.transform.position = new Vector3(pivot.transform.position.x,0.85f,pivot.transform.position.z);
		}
	}
}
