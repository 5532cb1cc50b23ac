using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lays the road on a square grid ahead of the runner and frees it behind. Straights, obstacles,
/// L turns that alternate left and right, a T junction whose two branches grow straight until the
/// runner picks one, and a tunnel every numCellsToSwitchTheme cells in which the theme changes.
/// </summary>
public class RoadController : MonoBehaviour {

	public enum ThemeChangeState {
		NotChanging,
		TunnelAhead,	// the tunnel is laid, the runner is not inside yet
		InTunnel		// the runner is inside; the new theme starts on the way out
	}

	public static event Action<RoadTheme> OnThemeChangeCompleted;

	private const string TutorialMessage = "RoadTutorial";

	private static RoadController _instance;

	// placeholders set by the scene: the cell object, coin sets (with a CoinSetController), a bomb
	public GameObject cellPrefab;
	public GameObject[] coinSetPrefabs = new GameObject[0];
	public GameObject bombPrefab;

	public RoadTheme[] roadThemes = new RoadTheme[0];
	public int roadThemesIndex;
	public ThemeChangeState themeChangeState = ThemeChangeState.NotChanging;

	public bool initialized;
	public List<RoadCell> roadCells = new List<RoadCell>();

	public int cellsAhead = 10;
	public int cellsBehind = 2;
	public int startCells = 4;
	public int tunnelInteriorCells = 3;
	public float turnChance = 0.25f;
	public float tChance = 0.35f;
	public float obstacleChance = 0.5f;
	public float coinChance = 0.5f;
	public float bombChance = 0.08f;
	public float staminaChance = 0.08f;

	private class PlannedCell {
		public RoadCell.cellType type;
		public string message;
		public bool stamina;

		public PlannedCell(RoadCell.cellType t, string m, bool s) {
			type = t;
			message = m;
			stamina = s;
		}
	}

	private Dictionary<long, RoadCell> _occupied = new Dictionary<long, RoadCell>();
	private List<PlannedCell> _planned = new List<PlannedCell>();
	private RoadCell _tail;
	private RoadCell _tCell;
	// branches of the open T: [0] left, [1] right
	private List<RoadCell>[] _branches = { new List<RoadCell>(), new List<RoadCell>() };
	private int _created, _sinceTurn, _sinceObstacle, _sinceTunnel, _lastTurn, _buildTheme;
	private bool _filling;
	private PowerupsController _powerups;

	public bool hasTCell {
		get {
			return _tCell != null;
		}
	}

	public static RoadController GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
		for (int i = 0; i < roadThemes.Length; i++) {
			roadThemes[i].themeIndex = i;
		}
		GameController.OnPrepareRun += buildRoad;
		PlayerController.PlayerEvent += playerEvent;
		PowerupsController.PowerupEvent += powerupEvent;
	}

	void OnDestroy() {
		GameController.OnPrepareRun -= buildRoad;
		PlayerController.PlayerEvent -= playerEvent;
		PowerupsController.PowerupEvent -= powerupEvent;
		if (_instance == this) {
			_instance = null;
		}
	}

	void Start() {
		if (!initialized) {
			buildRoad();
		}
	}

	/// <summary>
	/// Throws the old road away and lays a new one from the origin heading north.
	/// </summary>
	void buildRoad() {
		foreach (RoadCell c in roadCells) {
			removeCell(c);
		}
		roadCells.Clear();
		for (int b = 0; b < 2; b++) {
			foreach (RoadCell c in _branches[b]) {
				removeCell(c);
			}
			_branches[b].Clear();
		}
		_occupied.Clear();
		_planned.Clear();
		_tail = _tCell = null;
		_created = _sinceTurn = _sinceObstacle = _sinceTunnel = _lastTurn = 0;
		roadThemesIndex = _buildTheme = 0;
		themeChangeState = ThemeChangeState.NotChanging;

		planTutorials();

		_filling = true;
		for (int i = 0; i <= cellsAhead; i++) {
			createRandomCell();
		}
		_filling = false;
		initialized = true;
	}

	/// <summary>
	/// Appends one cell ahead. While a T is open, both of its branches grow by one straight cell.
	/// </summary>
	public void createRandomCell() {
		if (_tCell != null) {
			for (int b = 0; b < 2; b++) {
				RoadCell last = _branches[b].Count > 0 ? _branches[b][_branches[b].Count - 1] : _tCell;
				RoadCell.cellDirection side = RoadCell.Turn(_tCell.entryDirection, b == 0 ? -1 : 1);
				addCell(last, side, RoadCell.cellType.I_Tile, side, _branches[b]);
			}
			return;
		}

		RoadCell.cellDirection heading = _tail != null ? _tail.exitDirection : RoadCell.cellDirection.north;
		int x = _tail != null ? _tail.gridX + dx(heading) : 0;
		int z = _tail != null ? _tail.gridZ + dz(heading) : 0;

		PlannedCell plan = null;
		if (_created >= startCells) {
			if (_planned.Count == 0 && _sinceTunnel >= GlobalSettings.GetInstance().numCellsToSwitchTheme
				&& themeChangeState == ThemeChangeState.NotChanging && rayFree(x, z, heading, tunnelInteriorCells + 3)) {
				planTunnel();
			}
			if (_planned.Count > 0) {
				plan = _planned[0];
				_planned.RemoveAt(0);
			}
		}

		RoadCell.cellType type = plan != null ? plan.type : RoadCell.cellType.I_Tile;
		bool straightFree = isFree(x, z, heading);
		if (plan == null && _created >= startCells) {
			if (!straightFree || (_sinceTurn >= 3 && UnityEngine.Random.Range(0f, 1f) < turnChance)) {
				type = UnityEngine.Random.Range(0f, 1f) < tChance && tFits(x, z, heading)
					? RoadCell.cellType.T_Tile : RoadCell.cellType.L_Tile;
			} else if (_sinceTurn >= 1 && _sinceObstacle >= 2 && UnityEngine.Random.Range(0f, 1f) < obstacleChance) {
				type = UnityEngine.Random.Range(0f, 1f) < 0.6f
					? (RoadCell.cellType)UnityEngine.Random.Range((int)RoadCell.cellType.I_Tile_Broken, (int)RoadCell.cellType.I_Tile_Duck + 1)
					: (RoadCell.cellType)UnityEngine.Random.Range((int)RoadCell.cellType.I_Tile_Half_L, (int)RoadCell.cellType.I_Tile_Half_Wide_R + 1);
			} else if (UnityEngine.Random.Range(0f, 1f) < 0.1f) {
				type = RoadCell.cellType.I_Tile_Switch;
			}
		}
		if (type != RoadCell.cellType.L_Tile && type != RoadCell.cellType.T_Tile && !straightFree) {
			type = RoadCell.cellType.L_Tile;
		}

		RoadCell.cellDirection exit = heading;
		if (type == RoadCell.cellType.T_Tile) {
			exit = RoadCell.Turn(heading, 1);
		} else if (type == RoadCell.cellType.L_Tile) {
			// turns alternate so the road does not wind back onto itself
			int sense = _lastTurn != 0 ? -_lastTurn : (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
			if (!isFree(x, z, RoadCell.Turn(heading, sense))) {
				sense = -sense;
			}
			if (isFree(x, z, RoadCell.Turn(heading, sense))) {
				exit = RoadCell.Turn(heading, sense);
				_lastTurn = sense;
			} else {
				Debug.LogWarning("RoadController: no free way out of " + x + "," + z);
				type = RoadCell.cellType.I_Tile;
			}
		}

		RoadCell cell = addCell(_tail, heading, type, exit, roadCells);
		_tail = cell;
		if (type == RoadCell.cellType.T_Tile) {
			_tCell = cell;
		}

		_sinceTurn = (type == RoadCell.cellType.L_Tile || type == RoadCell.cellType.T_Tile) ? 0 : _sinceTurn + 1;
		_sinceObstacle = isObstacle(type) ? 0 : _sinceObstacle + 1;
		_sinceTunnel++;
		dress(cell, plan);
	}

	private RoadCell addCell(RoadCell from, RoadCell.cellDirection heading, RoadCell.cellType type,
			RoadCell.cellDirection exit, List<RoadCell> into) {
		int x = from != null ? from.gridX + dx(heading) : 0;
		int z = from != null ? from.gridZ + dz(heading) : 0;

		GameObject go = cellPrefab != null ? (GameObject)Instantiate(cellPrefab) : new GameObject();
		go.name = "RoadCell " + _created + " " + type;
		go.transform.parent = transform;
		RoadCell cell = go.GetComponent<RoadCell>();
		if (cell == null) {
			cell = go.AddComponent<RoadCell>();
		}
		cell.init(type, heading, exit, x, z);
		cell.roadThemeSubSet = _buildTheme;

		GameObject prefab = roadThemes[_buildTheme].getTilePrefab(type);
		cell.mesh = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(type.ToString());
		cell.mesh.transform.parent = go.transform;
		cell.mesh.transform.position = cell.position;
		cell.mesh.transform.rotation = RoadCell.GetMeshOrientation(cell.direction, type, cell.roadThemeSubSet);

		if (from != null) {
			from.setNext(heading, cell);
		}
		_occupied[key(x, z)] = cell;
		into.Add(cell);
		_created++;
		return cell;
	}

	/// <summary>
	/// Coins, a bomb, a power-up or a stamina tile on plain straights; planned cells carry only
	/// their message and stamina tile.
	/// </summary>
	private void dress(RoadCell cell, PlannedCell plan) {
		if (plan != null) {
			if (plan.message != null) {
				cell.cellMessage = plan.message;
			}
			if (plan.stamina) {
				attachStamina(cell);
			}
			return;
		}
		if (_created <= startCells || cell.type != RoadCell.cellType.I_Tile) {
			return;
		}
		float r = UnityEngine.Random.Range(0f, 1f);
		if (coinSetPrefabs.Length > 0 && r < coinChance) {
			cell.coinObject = place((GameObject)Instantiate(coinSetPrefabs[UnityEngine.Random.Range(0, coinSetPrefabs.Length)]), cell);
			CoinSetController coinSet = cell.coinObject.GetComponent<CoinSetController>();
			if (coinSet != null) {
				coinSet.init(cell);
			}
		} else if (bombPrefab != null && r < coinChance + bombChance) {
			cell.bombObject = place((GameObject)Instantiate(bombPrefab), cell);
		} else {
			// power-ups are left out of the road laid for a new run, which PowerupsController resets
			if (!_filling && powerups() != null) {
				powerups().attachPowerupToCell(cell);
			}
			if (cell.powerupType == PowerupsController.PowerupType.NONE && UnityEngine.Random.Range(0f, 1f) < staminaChance) {
				attachStamina(cell);
			}
		}
	}

	private GameObject place(GameObject go, RoadCell cell) {
		go.transform.parent = cell.transform;
		go.transform.position = cell.position;
		go.transform.rotation = cell.transform.rotation;
		return go;
	}

	private void attachStamina(RoadCell cell) {
		GameController gc = GameController.GetInstance();
		if (gc != null && gc.checkStamina && powerups() != null && powerups().initialized) {
			powerups().attachStaminaToCell(cell, GlobalSettings.GetInstance().staminaPerPickup);
		}
	}

	private PowerupsController powerups() {
		if (_powerups == null) {
			_powerups = (PowerupsController)FindObjectOfType(typeof(PowerupsController));
		}
		return _powerups;
	}

	/// <summary>
	/// Frees the cells more than cellsBehind behind the given one.
	/// </summary>
	public void releaseCells(RoadCell current) {
		int count = roadCells.IndexOf(current) - cellsBehind;
		for (int i = 0; i < count; i++) {
			removeCell(roadCells[i]);
		}
		if (count > 0) {
			roadCells.RemoveRange(0, count);
		}
	}

	private void removeCell(RoadCell cell) {
		if (powerups() != null) {
			if (cell.staminaObject != null) {
				powerups().releaseStamina(cell);
			}
			if (cell.powerupType != PowerupsController.PowerupType.NONE) {
				powerups().resetPowerup(cell.powerupType);
			}
		}
		RoadCell o;
		if (_occupied.TryGetValue(key(cell.gridX, cell.gridZ), out o) && o == cell) {
			_occupied.Remove(key(cell.gridX, cell.gridZ));
		}
		Destroy(cell.gameObject);
	}

	public RoadCell.cellDirection getDirectionAfterT_Random(RoadCell cell) {
		if (cell.branchChosen) {
			return cell.exitDirection;
		}
		return RoadCell.Turn(cell.entryDirection, UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);
	}

	/// <summary>
	/// The runner has taken the T towards dir: the other branch goes, the chosen one becomes the
	/// road and building goes on from its end.
	/// </summary>
	public void markBranchVisited(RoadCell cell, RoadCell.cellDirection dir) {
		if (cell != _tCell || !cell.isValidTurnDirection(dir)) {
			return;
		}
		int chosen = dir == RoadCell.Turn(cell.entryDirection, -1) ? 0 : 1;
		foreach (RoadCell c in _branches[1 - chosen]) {
			removeCell(c);
		}
		cell.setNext(RoadCell.Turn(cell.entryDirection, chosen == 0 ? 1 : -1), null);
		cell.exitDirection = dir;
		cell.branchChosen = true;
		roadCells.AddRange(_branches[chosen]);
		_tail = roadCells[roadCells.Count - 1];
		_sinceTurn = _sinceObstacle = _branches[chosen].Count;
		_lastTurn = chosen == 0 ? -1 : 1;
		_branches[0].Clear();
		_branches[1].Clear();
		_tCell = null;
	}

	void playerEvent(PlayerController.playerEventType eventType, PlayerController player) {
		RoadCell cell = player.currentCell;
		if (cell == null) {
			return;
		}
		if (eventType == PlayerController.playerEventType.newCell) {
			// reaching a branch without a choice at the T (after a resurrection) takes that branch
			if (_tCell != null) {
				for (int b = 0; b < 2; b++) {
					if (_branches[b].Contains(cell)) {
						markBranchVisited(_tCell, RoadCell.Turn(_tCell.entryDirection, b == 0 ? -1 : 1));
						break;
					}
				}
			}
			if (cell.isTunnelInterior && themeChangeState == ThemeChangeState.TunnelAhead) {
				themeChangeState = ThemeChangeState.InTunnel;
			} else if (cell.type == RoadCell.cellType.I_Tile_Tunnel && themeChangeState == ThemeChangeState.InTunnel) {
				themeChangeState = ThemeChangeState.NotChanging;
				roadThemesIndex = _buildTheme;
				if (OnThemeChangeCompleted != null) {
					OnThemeChangeCompleted(roadThemes[roadThemesIndex]);
				}
			}
		} else if (eventType == PlayerController.playerEventType.CellMessage && cell.cellMessage.StartsWith(TutorialMessage)) {
			int index;
			if (int.TryParse(cell.cellMessage.Substring(TutorialMessage.Length), out index)) {
				RoadTutorialController.TriggerTutorialIfNotShownYet(index, tutorialDirection(cell));
			}
		}
	}

	// the way out of the next L within a few cells (the turn to show), else straight on
	private RoadCell.cellDirection tutorialDirection(RoadCell cell) {
		RoadCell c = cell;
		for (int i = 0; i < 4 && c != null; i++) {
			c = c.getNext(c.exitDirection);
			if (c != null && c.type == RoadCell.cellType.L_Tile) {
				return c.exitDirection;
			}
		}
		return cell.exitDirection;
	}

	void powerupEvent(PowerupsController.PowerupType powerupType, Vector3 worldPos, float value) {
		foreach (RoadCell c in roadCells) {
			if (c.powerupType == powerupType) {
				c.powerupType = PowerupsController.PowerupType.NONE;
			}
		}
	}

	/// <summary>
	/// For each road tutorial not shown yet: a hint cell, a straight, the cell it teaches (turn,
	/// jump, duck, stamina) and two straights.
	/// </summary>
	private void planTutorials() {
		for (int i = RoadTutorialController.LatestTutorialTriggered + 1; i <= RoadTutorialController.LastTutorialIndex; i++) {
			_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile, TutorialMessage + i, false));
			_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile, null, false));
			switch (i) {
			case 1:
				_planned.Add(new PlannedCell(RoadCell.cellType.L_Tile, null, false));
				break;
			case 2:
				_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile_Jump, null, false));
				break;
			case 3:
				_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile_Duck, null, false));
				break;
			default:
				_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile, null, true));
				break;
			}
			_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile, null, false));
			_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile, null, false));
		}
	}

	private void planTunnel() {
		_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile_Tunnel, null, false));
		for (int i = 0; i < tunnelInteriorCells; i++) {
			_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile_TunnelInterior, null, false));
		}
		_planned.Add(new PlannedCell(RoadCell.cellType.I_Tile_Tunnel, null, false));
		_sinceTunnel = 0;
		_buildTheme = (roadThemesIndex + 1) % roadThemes.Length;
		themeChangeState = ThemeChangeState.TunnelAhead;
	}

	// both branches of a T must have room to grow while the runner gets there
	private bool tFits(int x, int z, RoadCell.cellDirection heading) {
		return rayFree(x, z, RoadCell.Turn(heading, -1), cellsAhead + 2) && rayFree(x, z, RoadCell.Turn(heading, 1), cellsAhead + 2);
	}

	private bool rayFree(int x, int z, RoadCell.cellDirection d, int length) {
		for (int i = 1; i <= length; i++) {
			if (!isFree(x + dx(d) * i, z + dz(d) * i)) {
				return false;
			}
		}
		return true;
	}

	private bool isFree(int x, int z) {
		return !_occupied.ContainsKey(key(x, z));
	}

	// the cell next to (x, z) towards d
	private bool isFree(int x, int z, RoadCell.cellDirection d) {
		return isFree(x + dx(d), z + dz(d));
	}

	private static bool isObstacle(RoadCell.cellType t) {
		return t >= RoadCell.cellType.I_Tile_Half_L && t <= RoadCell.cellType.I_Tile_Duck;
	}

	private static long key(int x, int z) {
		return ((long)x << 32) ^ (uint)z;
	}

	private static int dx(RoadCell.cellDirection d) {
		return d == RoadCell.cellDirection.east ? 1 : d == RoadCell.cellDirection.west ? -1 : 0;
	}

	private static int dz(RoadCell.cellDirection d) {
		return d == RoadCell.cellDirection.north ? 1 : d == RoadCell.cellDirection.south ? -1 : 0;
	}
}
