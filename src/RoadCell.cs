using UnityEngine;
using System;

/// <summary>
/// One square of road. A runner crosses it with a progress from 0 (entry edge) to 1 (exit edge);
/// the first half runs along entryDirection and the turn, if any, happens at the middle.
/// </summary>
public class RoadCell : MonoBehaviour {

	public enum cellType {
		I_Tile,
		I_Tile_Switch,
		I_Tile_Half_L,
		I_Tile_Half_R,
		I_Tile_Half_Front_L,
		I_Tile_Half_Front_R,
		I_Tile_Half_Rear_L,
		I_Tile_Half_Rear_R,
		I_Tile_Half_Both_L,
		I_Tile_Half_Both_R,
		I_Tile_Half_Wide_L,
		I_Tile_Half_Wide_R,
		I_Tile_Broken,
		I_Tile_Jump,
		I_Tile_JumpDuck,
		I_Tile_Duck,
		L_Tile,
		T_Tile,
		I_Tile_Tunnel,
		I_Tile_TunnelInterior
	}

	// north = +z, east = +x, south = -z, west = -x; +1 is a right turn
	public enum cellDirection {
		north,
		east,
		south,
		west
	}

	/// <summary>
	/// Tells what the cell's obstacle does to a runner at its progress: jump barrier, duck bar,
	/// gap, half-width lane, bomb.
	/// </summary>
	[Serializable]
	public class CellCollider {
		public RoadCell cell;
		// audio clip name for crashing into this cell's obstacle; empty uses the default splat
		public string splatSound = string.Empty;

		public CellCollider(RoadCell owner) {
			cell = owner;
		}

		public PlayerController.playerCollisionResult getCollisionResult(PlayerController player) {
			return cell.collide(player.cellProgressLastFrame, player.cellProgress,
				player.transform.position.y - cell.position.y - 0.8f,
				player.currentAction == PlayerController.playerAction.sliding, player.tilt);
		}

		// The chaser runs centred and only knows its progress of this frame.
		public PlayerController.playerCollisionResult getCollisionResult(ChaserController chaser) {
			return cell.collide(chaser.cellProgress - 0.05f, chaser.cellProgress,
				chaser.transform.position.y - cell.position.y - 0.8f,
				chaser.currentAction == ChaserController.chaserAction.sliding, 0f);
		}
	}

	public cellType type;
	// orientation of the mesh: the heading in for straights and T tiles; for L tiles the heading
	// from which the L turns right (a left turn uses the same mesh entered from its other leg)
	public cellDirection direction;
	// heading of a runner entering the cell
	public cellDirection entryDirection;
	// heading of a runner leaving the cell; for a T tile the default branch until one is chosen
	public cellDirection exitDirection;
	public Vector3 position;
	public int gridX, gridZ;

	public GameObject mesh;
	public GameObject coinObject;
	public GameObject bombObject;
	public GameObject staminaObject;
	public PowerupsController.PowerupType powerupType = PowerupsController.PowerupType.NONE;
	public int roadThemeSubSet;
	public string cellMessage = string.Empty;

	public bool visited;
	public bool current;
	public bool isTunnelInterior;
	public bool branchChosen;

	public CellCollider cellCollider;

	private RoadCell[] _next = new RoadCell[4];

	public void init(cellType t, cellDirection entry, cellDirection exit, int x, int z) {
		type = t;
		entryDirection = entry;
		exitDirection = exit;
		direction = entry;
		if (t == cellType.L_Tile && exit != Turn(entry, 1)) {
			direction = Turn(entry, 1);
		}
		gridX = x;
		gridZ = z;
		position = new Vector3(x, 0f, z) * GlobalSettings.GetInstance().cellSize;
		isTunnelInterior = t == cellType.I_Tile_TunnelInterior;
		powerupType = PowerupsController.PowerupType.NONE;
		cellMessage = string.Empty;
		visited = current = branchChosen = false;
		coinObject = bombObject = staminaObject = null;
		_next = new RoadCell[4];
		cellCollider = new CellCollider(this);

		transform.position = position;
		transform.rotation = Quaternion.Euler(0f, 90f * (int)entry, 0f);
	}

	public void setNext(cellDirection d, RoadCell cell) {
		_next[(int)d] = cell;
	}

	/// <summary>
	/// The cell reached when leaving in direction d; a direction the cell does not lead to gives the
	/// cell on its default way out.
	/// </summary>
	public RoadCell getNext(cellDirection d) {
		RoadCell n = _next[(int)d];
		if (n == null) {
			n = _next[(int)exitDirection];
		}
		return n;
	}

	public bool isValidTurnDirection(cellDirection d) {
		if (type == cellType.T_Tile) {
			if (branchChosen) {
				return d == exitDirection;
			}
			return d == Turn(entryDirection, 1) || d == Turn(entryDirection, -1);
		}
		return d == exitDirection;
	}

	private cellDirection exitFor(cellDirection pendingDir) {
		return isValidTurnDirection(pendingDir) ? pendingDir : exitDirection;
	}

	public cellDirection getCellProgressDirection(float progress, cellDirection currentDir, cellDirection pendingDir) {
		return progress < 0.5f ? entryDirection : exitFor(pendingDir);
	}

	// Progress below 0 or above 1 extends the entry or exit line, as the chaser behind needs.
	public Vector3 getCellProgressPosition(float progress, cellDirection currentDir, cellDirection pendingDir) {
		cellDirection d = getCellProgressDirection(progress, currentDir, pendingDir);
		return position + DirectionVector(d) * ((progress - 0.5f) * GlobalSettings.GetInstance().cellSize);
	}

	public Quaternion getCellProgressRotation(float progress, cellDirection currentDir, cellDirection pendingDir) {
		return Quaternion.Euler(0f, 90f * (int)getCellProgressDirection(progress, currentDir, pendingDir), 0f);
	}

	/// <summary>
	/// Right-hand variants use the left-hand mesh turned round. subSet is the theme the mesh comes
	/// from; every theme's meshes are laid the same way.
	/// </summary>
	public static Quaternion GetMeshOrientation(cellDirection direction, cellType type, int subSet) {
		float yaw = 90f * (int)direction;
		if (isRightHand(type)) {
			yaw += 180f;
		}
		return Quaternion.Euler(0f, yaw, 0f);
	}

	// the half-width lanes that keep the road on the right
	private static bool isRightHand(cellType type) {
		switch (type) {
		case cellType.I_Tile_Half_R:
		case cellType.I_Tile_Half_Front_R:
		case cellType.I_Tile_Half_Rear_R:
		case cellType.I_Tile_Half_Both_R:
		case cellType.I_Tile_Half_Wide_R:
			return true;
		}
		return false;
	}

	public static cellDirection Turn(cellDirection d, int quarters) {
		return (cellDirection)(((int)d + quarters + 4) % 4);
	}

	public static Vector3 DirectionVector(cellDirection d) {
		switch (d) {
		case cellDirection.east: return Vector3.right;
		case cellDirection.south: return Vector3.back;
		case cellDirection.west: return Vector3.left;
		}
		return Vector3.forward;
	}

	/// <summary>
	/// Obstacle check over the progress moved since the last check (last, cur]. h is the height
	/// above running height; lateral is the sideways offset, right positive (about ±0.4 at most).
	/// Obstacles sit in the middle of the cell (0.45-0.55); a gap spans 0.3-0.7: landing in its
	/// first half falls, in 0.5-0.6 hits the far edge ("almost"), past 0.6 only just makes it.
	/// </summary>
	public PlayerController.playerCollisionResult collide(float last, float cur, float h, bool sliding, float lateral) {
		float jumpHeight = GlobalSettings.GetInstance().playerJumpHeight;
		bool high = h > jumpHeight * 0.3f;
		bool air = h > jumpHeight * 0.05f;

		if (bombObject != null && over(last, cur, 0.45f, 0.55f) && !high) {
			return PlayerController.playerCollisionResult.hitBomb;
		}

		switch (type) {
		case cellType.I_Tile_Jump:
			if (over(last, cur, 0.45f, 0.55f) && !high) {
				return PlayerController.playerCollisionResult.noJumpObstacle;
			}
			break;
		case cellType.I_Tile_Duck:
			if (over(last, cur, 0.45f, 0.55f) && !sliding) {
				return PlayerController.playerCollisionResult.noDuck;
			}
			break;
		case cellType.I_Tile_JumpDuck:
			// a hurdle with room below: jump over it or slide under it
			if (over(last, cur, 0.45f, 0.55f) && !high && !sliding) {
				return PlayerController.playerCollisionResult.noJumpObstacle;
			}
			break;
		case cellType.I_Tile_Broken:
			if (!air && over(last, cur, 0.3f, 0.7f)) {
				float p = cur > 0.7f ? 0.3f : cur;
				if (p < 0.5f) {
					return PlayerController.playerCollisionResult.noJumpGap;
				}
				if (p < 0.6f) {
					return PlayerController.playerCollisionResult.noJumpGapAlmost;
				}
				return PlayerController.playerCollisionResult.NoJumpGapOnlyJust;
			}
			break;
		case cellType.I_Tile_Half_L:
		case cellType.I_Tile_Half_R:
			return lean(last, cur, 0f, 1f, air, lateral, 0.1f, 0.25f);
		case cellType.I_Tile_Half_Front_L:
		case cellType.I_Tile_Half_Front_R:
			return lean(last, cur, 0f, 0.5f, air, lateral, 0.1f, 0.25f);
		case cellType.I_Tile_Half_Rear_L:
		case cellType.I_Tile_Half_Rear_R:
			return lean(last, cur, 0.5f, 1f, air, lateral, 0.1f, 0.25f);
		case cellType.I_Tile_Half_Both_L:
		case cellType.I_Tile_Half_Both_R:
			PlayerController.playerCollisionResult r = lean(last, cur, 0f, 0.3f, air, lateral, 0.1f, 0.25f);
			return r != PlayerController.playerCollisionResult.none ? r : lean(last, cur, 0.7f, 1f, air, lateral, 0.1f, 0.25f);
		case cellType.I_Tile_Half_Wide_L:
		case cellType.I_Tile_Half_Wide_R:
			return lean(last, cur, 0f, 1f, air, lateral, 0.25f, 0.35f);
		}
		return PlayerController.playerCollisionResult.none;
	}

	private static bool over(float last, float cur, float from, float to) {
		return last < to && cur >= from;
	}

	/// <summary>
	/// Half-width lanes keep the road on the side their name says (L/R); leaning towards the
	/// missing side past stumbleAt trips the runner, past fallAt it falls. In the air it is safe.
	/// </summary>
	private PlayerController.playerCollisionResult lean(float last, float cur, float from, float to, bool air,
			float lateral, float stumbleAt, float fallAt) {
		if (air || !over(last, cur, from, to)) {
			return PlayerController.playerCollisionResult.none;
		}
		float towardsHole = isRightHand(type) ? -lateral : lateral;
		if (towardsHole > fallAt) {
			return PlayerController.playerCollisionResult.noLean;
		}
		if (towardsHole > stumbleAt) {
			return PlayerController.playerCollisionResult.noLeanStumble;
		}
		return PlayerController.playerCollisionResult.none;
	}
}
