/*
 * Keeps one live instance per collectible power-up type and a set of object pools for stamina
 * tiles, and places both on road cells. attachPowerupToCell rolls a type and, when every condition
 * passes, placePowerup moves that type's single instance onto the cell and marks it in use;
 * powerupCollected or resetPowerup parks it at y = 1000 and clears the flag so it can be placed
 * again. Stamina tiles come from the pool matching the cell's shape. Start creates the instances
 * and pools, and each new run resets power-ups through GameController.OnPrepareRun.
 */
using UnityEngine;
using System;

public class PowerupsController : MonoBehaviour {
	
	/*** EVENTS ***/
	// Power Up collected event
	public delegate void PowerupEventHandler( PowerupType powerupType, Vector3 worldPos, float value );
	/// <summary>
	/// Raised by powerupCollected with the type, world position and value; it is null when nobody
	/// subscribes, which the raise checks for.
	/// </summary>
	public static PowerupEventHandler PowerupEvent;

	/// <summary>
	/// The numeric values matter: attachPowerupToCell casts a random int from 0 to 3 to this enum,
	/// so only Boost, Invisible, Magnet and MegaCoin can be rolled.
	/// </summary>
	public enum PowerupType {
		Boost = 0,
		Invisible = 1,
		Magnet = 2,
		MegaCoin = 3,
		CoinValue = 4,
		NONE = 5,
		ShortInvisible = 6,
		Stamina = 7
	}
	
	/*** STATIC VARS ***/
	private static PowerupsController _instance;
	
	/*** PUBLIC VARS ***/
	public GameObject 	prefabBoost;
	public GameObject	prefabCoinValue;
	public GameObject 	prefabInvisibilty;
	public GameObject 	prefabMagnet;
	public GameObject 	prefabMegaCoin;

	/// <summary>
	/// Scene copies made in Start, one per prefab; a type whose prefab is unset keeps a null
	/// instance, and placePowerup and resetPowerup then ignore that type.
	/// </summary>
	private GameObject _instanceBoost;
	private GameObject _instanceCoinValue;
	private GameObject _instanceInvisibilty;
	private GameObject _instanceMagnet;
	private GameObject _instanceMegaCoin;
	
	/// <summary>
	/// True while that type's instance is on the road and not collected; isActive reads these so
	/// only one of each type is placed at a time.
	/// </summary>
	private bool _inUse_Boost;
	private bool _inUse_CoinValue;
	private bool _inUse_Invisibility;
	private bool _inUse_Magnet;
	private bool _inUse_MegaCoin;
	
	/// <summary>
	/// Start runs its first reset only while this is false, then sets it.
	/// </summary>
	public bool				initialized;

	/// <summary>
	/// Number of items created in each stamina pool; with 13 pools and a count of 5, createPools
	/// makes 65 tile instances.
	/// </summary>
	public int poolInstanceCount;

	// Stamina Tiles
	public GameObject staminaTile_Switch;
	public GameObject staminaTile_I;
	public GameObject staminaTile_I_Half;
	public GameObject staminaTile_I_Half_Front;
	public GameObject staminaTile_I_Half_Rear;
	public GameObject staminaTile_I_Half_Both;
	public GameObject staminaTile_I_Half_Wide;
	public GameObject staminaTile_I_Broken;
	public GameObject staminaTile_I_Jump;
	public GameObject staminaTile_I_JumpDuck;
	public GameObject staminaTile_I_Duck;
	public GameObject staminaTile_L;
	public GameObject staminaTile_T;

	// Settings for each StaminaTile pool
	private StaticModel_Pool _staminaTiles_Switch;
	/// <summary>
	/// One pool per tile prefab above, all null until createPools runs in Start, so getPool returns
	/// null for every type before then.
	/// </summary>
	private StaticModel_Pool _staminaTiles_I;
	private StaticModel_Pool _staminaTiles_I_Half;
	private StaticModel_Pool _staminaTiles_I_Half_Front;
	private StaticModel_Pool _staminaTiles_I_Half_Rear;
	private StaticModel_Pool _staminaTiles_I_Half_Both;
	private StaticModel_Pool _staminaTiles_I_Half_Wide;
	private StaticModel_Pool _staminaTiles_I_Broken;
	private StaticModel_Pool _staminaTiles_I_Jump;
	private StaticModel_Pool _staminaTiles_I_JumpDuck;
	private StaticModel_Pool _staminaTiles_I_Duck;
	private StaticModel_Pool _staminaTiles_L;
	private StaticModel_Pool _staminaTiles_T;

	// Methods to gain access to each pool
	public StaticModel_Pool staminaTiles_Switch{ get{ return _staminaTiles_Switch; } }
	public StaticModel_Pool staminaTiles_I{ get{ return _staminaTiles_I; } }
	public StaticModel_Pool staminaTiles_I_Half{ get{ return _staminaTiles_I_Half; } }
	public StaticModel_Pool staminaTiles_I_Half_Front{ get{ return _staminaTiles_I_Half_Front; } }
	public StaticModel_Pool staminaTiles_I_Half_Rear{ get{ return _staminaTiles_I_Half_Rear; } }
	public StaticModel_Pool staminaTiles_I_Half_Both{ get{ return _staminaTiles_I_Half_Both; } }
	public StaticModel_Pool staminaTiles_I_Half_Wide{ get{ return _staminaTiles_I_Half_Wide; } }
	public StaticModel_Pool staminaTiles_I_Broken{ get{ return _staminaTiles_I_Broken; } }
	public StaticModel_Pool staminaTiles_I_Jump{ get{ return _staminaTiles_I_Jump; } }
	public StaticModel_Pool staminaTiles_I_JumpDuck{ get{ return _staminaTiles_I_JumpDuck; } }
	public StaticModel_Pool staminaTiles_I_Duck{ get{ return _staminaTiles_I_Duck; } }
	public StaticModel_Pool staminaTiles_L{ get{ return _staminaTiles_L; } }
	public StaticModel_Pool staminaTiles_T{ get{ return _staminaTiles_T; } }


	/********************/
	/*** STATIC METHS ***/
	/********************/
	public static PowerupsController GetInstance(){
		// Logs an error when no instance has woken yet but still returns the null field, so
		// callers must check the result.
		if ( _instance == null ) {
			Debug.LogError( "PowerupsController uninitialized" );
		}
		return _instance;
	}
	
	/**************/
	/*** EVENTS ***/	
	/**************/
	
	/*** UNITY CALLBACKS ***/
	private void Awake(){
		_instance = this;

		// Subscribed here and removed in OnDestroy, so each run's preparation resets placed
		// power-ups.
		addListeners();
	}

	private void OnDestroy(){
		removeListeners();
	}

	/*** LISTENERS ***/
	private void addListeners(){
		GameController.OnPrepareRun += onPrepareRun;
	}

	private void removeListeners(){
		GameController.OnPrepareRun -= onPrepareRun;
	}

	private void onPrepareRun() 
	{
		reset();
	}
	
	/**************/
	/*** METHODS **/	
	/**************/

	private void Start(){
		
		if(!initialized)
		{
			// resetPowerup skips types with no instance, and none exist yet at this point, so this
			// call leaves the flags at their default false.
			reset();
			initialized = true;
		}
		
		if ( prefabBoost != null ) {
			// Each prefab is instantiated once; that copy is moved on and off the road rather than
			// recreated.
			_instanceBoost = (GameObject)GameObject.Instantiate(prefabBoost);
			wakeMaterials( _instanceBoost );
		}
		
		if ( prefabCoinValue != null ) {
			_instanceCoinValue = (GameObject)GameObject.Instantiate(prefabCoinValue);
			wakeMaterials( _instanceCoinValue );
		}
		
		if ( prefabInvisibilty != null ) {
			_instanceInvisibilty = (GameObject)GameObject.Instantiate(prefabInvisibilty);
			wakeMaterials( _instanceInvisibilty );
		}

		if ( prefabMagnet != null ) {
			_instanceMagnet = (GameObject)GameObject.Instantiate(prefabMagnet);
			wakeMaterials( _instanceMagnet );
		}
		
		if ( prefabMegaCoin != null ) {
			_instanceMegaCoin = (GameObject)GameObject.Instantiate(prefabMegaCoin);
			wakeMaterials( _instanceMegaCoin );
		}

		createPools();
	}
	
	private void Update(){
	}

		public void attachPowerupToCell( RoadCell cell ) {

		// Integer Random.Range excludes its maximum, giving 0 to 3: Boost, Invisible, Magnet or
		// MegaCoin.
		PowerupType type = (PowerupType)UnityEngine.Random.Range(0,4);
		// Placement needs all of these: that type not already on the road, a plain straight tile,
		// the player owning at least one of the type, a roll at or under powerupAppearChance (0.2
		// passes about one cell in five), and no coin or bomb on the cell. Failing any one leaves
		// the cell untouched.
		if ( !isActive( type ) &&  cell.type == RoadCell.cellType.I_Tile && isUnlocked(type) && UnityEngine.Random.Range(0f,1f) <= GlobalSettings.GetInstance().powerupAppearChance && type != PowerupType.CoinValue && cell.coinObject == null && cell.bombObject == null) {
				// Height above the tile mesh is 1 plus the jump height, so a jump height of 2
				// places the power-up 3 units up.
				placePowerup( type, cell.mesh.transform.position + Vector3.up * ( 1f + GlobalSettings.GetInstance().playerJumpHeight ) );
				cell.powerupType = type;
		}
	}

	public void powerupCollected( PowerupType pT, Vector3 worldPos, float value ) {
		FlurryController.LogEvent("Power Up Collected", "Type" , pT.ToString());
		// Resetting first frees the type, so it can be placed again even before listeners handle
		// the event.
		resetPowerup( pT );
		if ( PowerupEvent != null ) {
			PowerupEvent( pT, worldPos, value );
		}
	}
	
	/// <summary>
	/// Types without a flag here, such as NONE, ShortInvisible and Stamina, report true and are
	/// always treated as active.
	/// </summary>
	public bool isActive( PowerupType pT ){
		switch( pT ) {
		case PowerupType.Boost:
			return _inUse_Boost;
		case PowerupType.CoinValue:
			return _inUse_CoinValue;
		case PowerupType.Invisible:
			return _inUse_Invisibility;
		case PowerupType.Magnet:
			return _inUse_Magnet;
		case PowerupType.MegaCoin:
			return _inUse_MegaCoin;
		}
		return true;
	}
	
	public void reset(){
		resetPowerup( PowerupType.Boost );
		resetPowerup( PowerupType.CoinValue );
		resetPowerup( PowerupType.Invisible );
		resetPowerup( PowerupType.Magnet );
		resetPowerup( PowerupType.MegaCoin );
	}
	
	/// <summary>
	/// Parks the instance at y = 1000 and clears its flag; nothing happens for a type whose
	/// instance is null or that has no case.
	/// </summary>
	public void resetPowerup( PowerupType pT ){
		switch( pT ) {
		case PowerupType.Boost:
			if ( _instanceBoost != null ) {
				_inUse_Boost = false;
				_instanceBoost.transform.position = new Vector3( 0, 1000, 0 );
			}
			break;
		case PowerupType.CoinValue:
			if ( _instanceCoinValue != null ) {
				_inUse_CoinValue = false;
				_instanceCoinValue.transform.position = new Vector3( 0, 1000, 0 );
			}
			break;
		case PowerupType.Invisible:
			if ( _instanceInvisibilty != null ) {
				_inUse_Invisibility = false;
				_instanceInvisibilty.transform.position = new Vector3( 0, 1000, 0 );
			}
			break;
		case PowerupType.Magnet:
			if ( _instanceMagnet != null ) {
				_inUse_Magnet = false;
				_instanceMagnet.transform.position = new Vector3( 0, 1000, 0 );
			}
			break;
		case PowerupType.MegaCoin:
			if ( _instanceMegaCoin != null ) {
				_inUse_MegaCoin = false;
				_instanceMegaCoin.transform.position = new Vector3( 0, 1000, 0 );
			}
			break;
		}
	}
	
	/// <summary>
	/// Mirror of resetPowerup: sets the flag, moves the instance to pos and calls init on its
	/// PowerupController, which must be on the instance's root object. Types without a case are
	/// ignored.
	/// </summary>
	public void placePowerup( PowerupType pT, Vector3 pos ){
		switch( pT ) {
		case PowerupType.Boost:
			if ( _instanceBoost != null ) {
				_inUse_Boost = true;
				_instanceBoost.transform.position = pos;
				_instanceBoost.GetComponent<PowerupController>().init();
			}
			break;
		case PowerupType.CoinValue:
			if ( _instanceCoinValue != null ) {
				_inUse_CoinValue = true;
				_instanceCoinValue.transform.position = pos;
				_instanceCoinValue.GetComponent<PowerupController>().init();
			}
			break;
		case PowerupType.Invisible:
			if ( _instanceInvisibilty != null ) {
				_inUse_Invisibility = true;
				_instanceInvisibilty.transform.position = pos;
				_instanceInvisibilty.GetComponent<PowerupController>().init();
			}
			break;
		case PowerupType.Magnet:
			if ( _instanceMagnet != null ) {
				_inUse_Magnet = true;
				_instanceMagnet.transform.position = pos;
				_instanceMagnet.GetComponent<PowerupController>().init();
			}
			break;
		case PowerupType.MegaCoin:
			if ( _instanceMegaCoin != null ) {
				_inUse_MegaCoin = true;
				_instanceMegaCoin.transform.position = pos;
				_instanceMegaCoin.GetComponent<PowerupController>().init();
			}
			break;
		}
	}
	
	// Method to just make sure material textures are awake for loading screen display
	private void wakeMaterials( GameObject obj ){
		// object
		if (obj.renderer != null){
			// Walks the object and all its children, reading each shared material's main texture
			// and name; the empty comparison leaves these reads as the only effect.
			Material[] materials = obj.renderer.sharedMaterials;
			foreach( Material mat in materials ){
				if ( mat.mainTexture != null ) {
					Texture tex = mat.mainTexture;
					if(tex.name == string.Empty){}
				}
			}
		}
		// children
		foreach( Transform child in obj.transform){
			wakeMaterials(child.gameObject);
		}
	}
	
	/// <summary>
	/// Unlocked means the player's stored count for that type is above zero; any other type returns
	/// false.
	/// </summary>
	private bool isUnlocked( PowerupType pT ){
		
		if ( pT ==  PowerupType.Boost && PlayerData.powerupBoost > 0)
		{
			return true;
		}
		else if ( pT ==  PowerupType.CoinValue && PlayerData.powerupCoinValues > 0)
		{
			return true;
		}
		else if ( pT ==  PowerupType.Invisible && PlayerData.powerupInvisibility > 0)
		{
			return true;
		}
		else if ( pT ==  PowerupType.Magnet && PlayerData.powerupMagnet > 0)
		{
			return true;
		}
		else if ( pT ==  PowerupType.MegaCoin && PlayerData.powerupMegaCoin > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
		
	} /* isUnlocked() */

	/// <summary>
	/// val is written to the tile's PowerupController after init. If the cell type has no pool or
	/// its pool is exhausted, nothing is attached and the cell's staminaObject is left as it was.
	/// </summary>
	public void attachStaminaToCell( RoadCell cell , float val ) {
	
		// Fetch pool item based on RoadCell type
		StaticModel_PoolItem poolItem = fetchTile( cell.type );
		
		// Renderers are switched back on across the whole hierarchy, since a collected tile may
		// have had its renderer disabled.
		if ( poolItem != null ) {

			// Enable mesh renderer
			poolItem.SetRenderers(poolItem.prefabInstance, true);

			// Attach this item to the RoadCell instance
			cell.staminaObject = poolItem.prefabInstance;
			
			// Align it with original mesh (position is all the same as powerup)
			poolItem.prefabInstance.transform.position = cell.mesh.transform.position;
			// Rotation comes from the cell's direction, type and theme subset so the tile lines up
			// with the road mesh beneath it.
			poolItem.prefabInstance.transform.rotation = RoadCell.GetMeshOrientation( cell.direction, cell.type , cell.roadThemeSubSet);
			
			// Init to create attractor
			PowerupController script = poolItem.prefabInstance.GetComponentInChildren<PowerupController>();
			// A PowerupController must exist somewhere in the tile's hierarchy; init re-enables
			// its renderer and records its starting local position on first use.
			script.init();
			script.value = val;
			
		}else{

			// Pool should never be short !!
		}
		
	} /* attachStaminaToCell() */

	/// <summary>
	/// The cell's type must map to a pool. The item is found by comparing each pooled instance with
	/// cell.staminaObject; a cell whose object is not in that pool releases nothing.
	/// </summary>
	public void releaseStamina( RoadCell cell ) {

		// Find pool based on tile type
		StaticModel_Pool pool = getPool( cell.type );
		
		// Find the pool item based on instance gameObject
		IPoolItem item = pool.items.Find( (IPoolItem i) => { return i.prefabInstance == cell.staminaObject; } );
		
		// Double-check, then release back to pool
		if ( item != null ) {
			// StaticModel_Pool.release deactivates the instance before the base reset recounts
			// free items.
			pool.release( item );
		}
		
	} /* releaseStamina() */

	/**
	 * Create ALL pools for the different static model tile types
	 * Base class method overriden to define count for each. 
	 */
	public void createPools() {

		// Stamina Tiles pools
		
		_staminaTiles_Switch   = new StaticModel_Pool();
		// Every pool gets the same poolInstanceCount items, created and deactivated at once by
		// StaticModel_Pool.initialise.
		_staminaTiles_Switch.initialise( poolInstanceCount, staminaTile_Switch );
		
		_staminaTiles_I = new StaticModel_Pool();
		_staminaTiles_I.initialise( poolInstanceCount, staminaTile_I );

		_staminaTiles_I_Half = new StaticModel_Pool();
		_staminaTiles_I_Half.initialise( poolInstanceCount, staminaTile_I_Half );

		_staminaTiles_I_Half_Front = new StaticModel_Pool();
		_staminaTiles_I_Half_Front.initialise( poolInstanceCount, staminaTile_I_Half_Front );
		
		_staminaTiles_I_Half_Rear = new StaticModel_Pool();
		_staminaTiles_I_Half_Rear.initialise( poolInstanceCount, staminaTile_I_Half_Rear );
		
		_staminaTiles_I_Half_Both = new StaticModel_Pool();
		_staminaTiles_I_Half_Both.initialise( poolInstanceCount, staminaTile_I_Half_Both );

		_staminaTiles_I_Half_Wide = new StaticModel_Pool();
		_staminaTiles_I_Half_Wide.initialise( poolInstanceCount, staminaTile_I_Half_Wide );
		
		_staminaTiles_I_Broken = new StaticModel_Pool();
		_staminaTiles_I_Broken.initialise( poolInstanceCount, staminaTile_I_Broken );

		_staminaTiles_I_Jump = new StaticModel_Pool();
		_staminaTiles_I_Jump.initialise( poolInstanceCount, staminaTile_I_Jump );
		
		_staminaTiles_I_JumpDuck = new StaticModel_Pool();
		_staminaTiles_I_JumpDuck.initialise( poolInstanceCount, staminaTile_I_JumpDuck );

		_staminaTiles_I_Duck = new StaticModel_Pool();
		_staminaTiles_I_Duck.initialise( poolInstanceCount, staminaTile_I_Duck );
		
		_staminaTiles_L = new StaticModel_Pool();
		_staminaTiles_L.initialise( poolInstanceCount, staminaTile_L );
		
		_staminaTiles_T = new StaticModel_Pool();
		_staminaTiles_T.initialise( poolInstanceCount, staminaTile_T );
	}

	/**
	 * Fetch poolItem based on RoadCell type
	 */
	public StaticModel_PoolItem fetchTile( RoadCell.cellType cellType ) {

		// Get pool and attempt to fetch item
		StaticModel_Pool pool = getPool( cellType );
		
		// A null pool means either an unmapped cell type or pools not yet created; an exhausted
		// pool instead makes fetch return null.
		if ( pool == null ) {
			Debug.LogWarning( "CANNOT FETCH POOL: " + cellType );
			return null;
		}
		return (StaticModel_PoolItem)pool.fetch();
	}

	/**
	 * Fetchthe appropriate pool based on the cell type 
	 */
	private StaticModel_Pool getPool( RoadCell.cellType cellType ) {
		
		// Left and right variants of a tile share one pool.
		switch( cellType ) {
			
		case RoadCell.cellType.I_Tile_Switch:
			return staminaTiles_Switch;
			
		// I STRAIGHT
		case RoadCell.cellType.I_Tile:
			return staminaTiles_I;

		// I STRAIGHT HALF widths
		case RoadCell.cellType.I_Tile_Half_L:
			return staminaTiles_I_Half;
		case RoadCell.cellType.I_Tile_Half_R:
			return staminaTiles_I_Half;

		// I STRAIGHT LANE VARIATIONS
		case RoadCell.cellType.I_Tile_Half_Front_L:
			return staminaTiles_I_Half_Front;
		case RoadCell.cellType.I_Tile_Half_Front_R:
			return staminaTiles_I_Half_Front;
		case RoadCell.cellType.I_Tile_Half_Rear_L:
			return staminaTiles_I_Half_Rear;
		case RoadCell.cellType.I_Tile_Half_Rear_R:
			return staminaTiles_I_Half_Rear;
		case RoadCell.cellType.I_Tile_Half_Both_L:
			return staminaTiles_I_Half_Both;
		case RoadCell.cellType.I_Tile_Half_Both_R:
			return staminaTiles_I_Half_Both;
		case RoadCell.cellType.I_Tile_Half_Wide_L:
			return staminaTiles_I_Half_Wide;
		case RoadCell.cellType.I_Tile_Half_Wide_R:
			return staminaTiles_I_Half_Wide;

		// I STRAIGHT BROKEN
		case RoadCell.cellType.I_Tile_Broken:
			return staminaTiles_I_Broken;

		// I STRAIGHT (Itsy Bitsy)		
		case RoadCell.cellType.I_Tile_Jump:
			return staminaTiles_I_Jump;
		case RoadCell.cellType.I_Tile_JumpDuck:
			return staminaTiles_I_JumpDuck;
		case RoadCell.cellType.I_Tile_Duck:
			return staminaTiles_I_Duck;

		// L TILE
		case RoadCell.cellType.L_Tile:
			return staminaTiles_L;

		// T TILE
		case RoadCell.cellType.T_Tile:
			return staminaTiles_T;
		}
		// Any cell type not listed above has no stamina pool.
		return null;
	}

}
