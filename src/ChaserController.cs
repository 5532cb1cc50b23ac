/*
 * Moves a pursuing monster along the same road cells as the player, a short distance behind, and
 * catches the player after stumbles. Each playing frame, updateProgress copies the player's cell
 * and progress, subtracts a smoothed gap and places the chaser using the cell's position and
 * rotation, adding height while jumping. The gap in steps recovers toward 2.2 over time and drops
 * by one on each stumble event; falling below 0.5 plays the catch animation and kills the player.
 * reset restores the start state through a coroutine that waits a series-dependent delay before
 * resuming the run animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ChaserController : MonoBehaviour
{
    public GameController gameController;
    public List<AnimationClip> clipsRun;
    public List<AnimationClip> clipsJump;
    public List<AnimationClip> clipsDuck;
    public List<AnimationClip> clipsEatPlayer;


    public enum chaserAction { running, jumping, sliding, caughtPlayer }
    private RoadCell.cellDirection _currentDirection = RoadCell.cellDirection.north;
    private RoadCell.cellDirection _pendingDirection = RoadCell.cellDirection.north;
    private chaserAction _currentAction = chaserAction.running;


    public RoadCell.cellDirection currentDirection {
        get { return _currentDirection; }
        set { _currentDirection = value; }
    }
    public RoadCell.cellDirection pendingDirection {
        get { return _pendingDirection; }
        set { _pendingDirection = value; }
    }
    public chaserAction currentAction { 
        get { return _currentAction; } 
        set { _currentAction = value; }
    }
    public float cellProgress { 
        get { return _cellProgress; } 
        set { _cellProgress = value; } 
    }
    public RoadCell currentCell { 
        get { return _currentCell; } 
        set { _currentCell = value; } 
    }

    private float _cellProgress = 0;
    private RoadCell _currentCell;
    /// <summary>
    /// Jump phase: -1 or below means not jumping; a jump sets it to 1 and it counts down past -1.
    /// </summary>
    private float _chaserJump = -1;
    /// <summary>
    /// Remaining duck time, counting from 1 down to 0; above 0 means ducking.
    /// </summary>
    private float _chaserDuck = 0;
    private float _chaserVelocityY = 0;

    /// <summary>
    /// Distance to the player counted in stumbles; below 1.5 a stumble plays the roar, and below
    /// 0.5 it is a catch.
    /// </summary>
    float _chaserStepsBehind;
    /// <summary>
    /// Smoothed gap in cell progress, tracking a quarter of the step count.
    /// </summary>
    float _chaserDistanceBehind;


    void Start() {
        // Loads the roar clip, which playerEvent plays on close stumbles.
        this.audio.clip = AudioContainer.getAudioClip("roar");
        configureAnimations();

        PlayerController.PlayerEvent += playerEvent;
        audio.volume = PlayerData.settingsSoundVolume;
    }

    void OnDestroy() {
        PlayerController.PlayerEvent -= playerEvent;
    }

    void Update() {
        // Progress runs only once the road and input controllers are initialized and the game is
        // playing.
        if (gameController != null
            && RoadController.GetInstance().initialized
            && InputController.GetInstance().initialized
            && gameController.currentGameState == GameController.gameState.playing) {
            updateProgress();
        }
    }


    public void reset() {
        StartCoroutine(resetAction());

    }
    /// <summary>
    /// Puts the chaser at the road start on cell 0 with 0.30 steps behind. Any stumble right after
    /// reset is therefore a catch: 0.30 - 1 = -0.70, below 0.5.
    /// </summary>
    public IEnumerator resetAction()
    {
        Debug.Log("resetting");
        transform.position = new Vector3(0, 0.8f, -3);
        configureAnimations();
        _currentCell = RoadController.GetInstance().roadCells[0];
        _cellProgress = 0;
        _chaserStepsBehind = .30f;
        _chaserDistanceBehind = 0;
        currentDirection = RoadCell.cellDirection.north;
        pendingDirection = RoadCell.cellDirection.north;
        transform.rotation = Quaternion.identity;
        currentAction = chaserAction.running;
        // Delay before the run animation: 0.5 s for the PRINCESS series, 0.1 s for GalroNia_Run
        // and none otherwise.
        float runDelay = 0f;
        if (GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType() == GameSeries.PRINCESS) {
            runDelay = 0.5f;
        }
        else if(GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType() == GameSeries.GalroNia_Run)
        {
            runDelay = 0.1f;
        }
        yield return new WaitForSeconds(runDelay);
        // The state is checked again after the wait because play may have ended during it.
        if (gameController.currentGameState == GameController.gameState.playing) {
            animation.CrossFade(getRandomAnimation(clipsRun));
        }
    }

    public void playerEvent(PlayerController.playerEventType eventType, PlayerController player) {
        // With noChaserDeaths set, stumbles neither move the chaser closer nor catch the player.
        if (GlobalSettings.GetInstance().noChaserDeaths) {
            return;
        }

        // Each stumble costs one step. From the full 2.2 gap, one stumble leaves 1.2 and roars; a
        // second one before much recovery leaves about 0.2, below 0.5, and catches the player.
        if (eventType == PlayerController.playerEventType.playerStumbled) {
            _chaserStepsBehind--;
            if (_chaserStepsBehind < 1.5f) {
                audio.Play();
            }
            if (_chaserStepsBehind < 0.5f) {
                animation.CrossFade(getRandomAnimation(clipsEatPlayer));
                gameController.playerController.killPlayer(PlayerController.playerCollisionResult.caughtByMonster);
            }
        }
    }

    void updateProgress() {
        if (gameController.currentGameState != GameController.gameState.playing) {
            return;
        }
        
        if (_currentCell == null) {
            return;
        }

        if (_currentCell.cellCollider != null) {
            _currentCell.cellCollider.getCollisionResult(this);
        }

        if (gameController.playerController != null) {
            // Steps ease toward 2.2 with a Lerp factor of deltaTime times 0.1, or times 1 while
            // boosting, so boosting restores the gap ten times faster. The distance then eases
            // toward a quarter of the steps at deltaTime times 5, so 2.2 steps become a gap of
            // 0.55 in cell progress.
            _chaserStepsBehind = Mathf.Lerp(_chaserStepsBehind, 2.2f, Time.deltaTime * ((gameController.playerController.isBoosting) ? 1 : 0.1f));
            _chaserDistanceBehind = Mathf.Lerp(_chaserDistanceBehind, _chaserStepsBehind * 0.25f, Time.deltaTime * 5f);

            // The chaser shares the player's cell and sits behind by subtracting the gap from the
            // player's progress.
            _cellProgress = gameController.playerController.cellProgress - _chaserDistanceBehind;
            _currentCell = gameController.playerController.currentCell;
        }

		
        // The upcoming turn direction is sampled at progress 0.75 on every cell type except T
        // tiles.
        if (_currentCell.type != RoadCell.cellType.T_Tile) {
            pendingDirection = _currentCell.getCellProgressDirection(0.75f, currentDirection, pendingDirection);
        }

        // Position and rotation are recomputed from the cell every frame, so the Translate calls
        // that follow add an offset above the path rather than accumulating.
        transform.position = _currentCell.getCellProgressPosition(_cellProgress, currentDirection, pendingDirection);
        transform.rotation = _currentCell.getCellProgressRotation(_cellProgress, currentDirection, pendingDirection);
        transform.Translate(Vector3.up * 0.8f);

        // Jump height is 1 minus j squared as j falls from 1 through 0 to -1: 0 at take-off, 0.75
        // at j = 0.5, 1 at j = 0, and 0 again at landing. Both branches give the same value.
        if (_chaserJump > -1) {
            _chaserJump -= Time.deltaTime * GlobalSettings.GetInstance().playerSpeedJump;

            if (_chaserJump > 0) {
                _chaserVelocityY = (1.0f - (_chaserJump * _chaserJump));
            }else {
                _chaserVelocityY = (1.0f - (Mathf.Abs(_chaserJump) * Mathf.Abs(_chaserJump)));
            }
            transform.Translate(Vector3.up * _chaserVelocityY);
        }

        if (_chaserDuck > 0) {
            _chaserDuck -= Time.deltaTime * GlobalSettings.GetInstance().playerSpeedDuck;
        }
        // Returns to running once jump and duck have both ended; the action check makes the run
        // crossfade happen once, not every frame.
        if (_chaserJump <= -1 && _chaserDuck <= 0 && currentAction != chaserAction.running) {
            currentAction = chaserAction.running;

            animation.CrossFade(getRandomAnimation(clipsRun));
        }
    }

    /// <summary>
    /// Starts a jump only when none is in progress, and cancels any duck.
    /// </summary>
    void jump() {
        if (_chaserJump <= -1) {

            _chaserJump = 1;
            _chaserVelocityY = 0;
            _chaserDuck = 0;
            currentAction = chaserAction.jumping;

            animation.CrossFade(getRandomAnimation(clipsJump));
        }
    }

    /// <summary>
    /// Ducking starts only when the chaser is neither jumping nor already ducking.
    /// </summary>
    void duck() {
        if (_chaserJump <= -1 && _chaserDuck <= 0) {
            _chaserDuck = 1;
            currentAction = chaserAction.sliding;

            animation.CrossFade(getRandomAnimation(clipsDuck));
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
    /// picked; the list must not be empty.
    /// </summary>
    string getRandomAnimation(List<AnimationClip> anims) {
        return anims[UnityEngine.Random.Range(0, anims.Count)].name;
    }

    /// <summary>
    /// Jump and duck clips play once, at 1.25 and 0.75 speed, so they end and updateProgress can
    /// crossfade back to the looping run clips.
    /// </summary>
    void configureAnimations() {
        foreach (AnimationClip clip in clipsJump) {
            animation[clip.name].wrapMode = WrapMode.Once;
            animation[clip.name].speed = 1.25f;
        }
        foreach (AnimationClip clip in clipsDuck) {
            animation[clip.name].wrapMode = WrapMode.Once;
            animation[clip.name].speed = .75f;
        }
        foreach (AnimationClip clip in clipsRun) {
            animation[clip.name].wrapMode = WrapMode.Loop;
        }
    }
}
