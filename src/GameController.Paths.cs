using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes over the star lanes, unit placement, targets and formations.
/// </summary>
public partial class GameController {

	// Formation ships stand this far apart; a placement is free when no ship is nearer than half.
	const float formationSpacing = 8f;

	// Breadth-first search over the lanes from fromStar: for each star the star before it on its
	// route with the fewest hops, fromStar for itself, -1 when no lanes lead there.
	int[] StarPathTree(int fromStar){
		int[] previous = new int[starCount];
		for (int i = 0; i < starCount; i++){
			previous[i] = -1;
		}
		previous[fromStar] = fromStar;
		Queue<int> open = new Queue<int>();
		open.Enqueue(fromStar);
		while (open.Count > 0){
			int a = open.Dequeue();
			for (int j = 0; j < 10; j++){
				int b = starLanePaths[a,j];
				if (b > -1 && previous[b] == -1){
					previous[b] = a;
					open.Enqueue(b);
				}
			}
		}
		return previous;
	}

	// Stars of the route, fromStar first and toStar last; null when no route.
	List<int> StarPath(int fromStar, int toStar){
		int[] previous = StarPathTree(fromStar);
		if (previous[toStar] == -1){
			return null;
		}
		List<int> path = new List<int>();
		for (int s = toStar; s != fromStar; s = previous[s]){
			path.Add(s);
		}
		path.Add(fromStar);
		path.Reverse();
		return path;
	}

	/// <summary>
	/// Star before toStar on the route from fromStar, -1 when there is no route.
	/// </summary>
	public int GetStarPathPrevious(int fromStar, int toStar){
		return StarPathTree(fromStar)[toStar];
	}

	/// <summary>
	/// Counts the stars of the route after fromStar as seen by the player: x hostile (other team),
	/// y neutral, z own team. w is the threat: the command of other teams' ships on the route plus
	/// the defense modules of hostile stars. No route gives 9999 in x and w.
	/// </summary>
	public Vector4 GetStarPathInfo(int player, int fromStar, int toStar){
		List<int> path = StarPath(fromStar, toStar);
		if (path == null){
			return new Vector4(9999, 0, 0, 9999);
		}
		Vector4 info = new Vector4(0, 0, 0, 0);
		for (int i = 1; i < path.Count; i++){
			int s = path[i];
			int owner = stars[s].player;
			if (owner == 0){
				info.y += 1;
			}else if (playerTeam[owner] == playerTeam[player]){
				info.z += 1;
			}else{
				info.x += 1;
				info.w += starDefense[s];
			}
			for (int p = 1; p <= players; p++){
				if (playerTeam[p] != playerTeam[player]){
					info.w += starPlayerCommand[s,p];
				}
			}
		}
		return info;
	}

	/// <summary>
	/// Waypoints from fromStar to coords in toStar, z holding the star of each: for every lane the
	/// entrance in the star left and the one in the star entered, then coords. Null when no route.
	/// </summary>
	public List<Vector3> GetWaypoints(int fromStar, int toStar, Vector3 coords){
		List<int> path = StarPath(fromStar, toStar);
		if (path == null){
			return null;
		}
		List<Vector3> waypoints = new List<Vector3>();
		for (int i = 1; i < path.Count; i++){
			Vector3 exit = starLaneStartB[path[i-1],path[i]];
			Vector3 entry = starLaneStartB[path[i],path[i-1]];
			waypoints.Add(new Vector3(exit.x, exit.y, path[i-1]));
			waypoints.Add(new Vector3(entry.x, entry.y, path[i]));
		}
		waypoints.Add(new Vector3(coords.x, coords.y, toStar));
		return waypoints;
	}

	/// <summary>
	/// A random point within radius of point, kept 5 inside the edge of the star's system. Up to 10
	/// tries look for one off the star and clear of the ships there. z is kept.
	/// </summary>
	public Vector3 GetValidUnitPlacement(Vector3 point, float radius, int starNumber){
		StarPoint star = stars[starNumber];
		float edge = star.systemSize - 5;
		Vector2 p = Vector2.zero;
		for (int t = 0; t < 10; t++){
			p = new Vector2(point.x, point.y) + Random.insideUnitCircle * radius;
			float d = Vector2.Distance(p, star.centerPoint2);
			if (d > edge){
				p = star.centerPoint2 + (p - star.centerPoint2) / d * edge;
			}
			if (d >= star.starRadius && PlacementFree(p, starNumber)){
				break;
			}
		}
		return new Vector3(p.x, p.y, point.z);
	}

	bool PlacementFree(Vector2 p, int starNumber){
		for (int q = 0; q <= players; q++){
			foreach (int u in starPlayerUnits[starNumber,q]){
				if (Vector2.Distance(p, playerUnits[q,u].centerPoint) < formationSpacing / 2){
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Entrance of a random lane of the star; its center when it has no lanes.
	/// </summary>
	public Vector3 GetRandomStarLaneStart(int starNumber){
		List<int> lanes = new List<int>();
		for (int j = 0; j < 10; j++){
			if (starLanePaths[starNumber,j] > -1){
				lanes.Add(starLanePaths[starNumber,j]);
			}
		}
		if (lanes.Count == 0){
			return stars[starNumber].centerPoint;
		}
		return starLaneStartB[starNumber,lanes[Random.Range(0, lanes.Count)]];
	}

	public int GetClosestStar(Vector2 p){
		int closest = 0;
		for (int s = 1; s < starCount; s++){
			if (Vector2.Distance(p, stars[s].centerPoint2) < Vector2.Distance(p, stars[closest].centerPoint2)){
				closest = s;
			}
		}
		return closest;
	}

	// Players of another team are enemies; neutral player 0 is nobody's.
	bool IsEnemy(int player, int other){
		return other != 0 && playerTeam[other] != playerTeam[player];
	}

	/// <summary>
	/// Nearest enemy in the star, coded: x the kind (1 planet module, 2 unit, 3 star module),
	/// negative when it lies beyond range, 0 when there is none; y its owner; z its id (module id,
	/// unit id or star number). Units in the lanes are not in reach. mode is always "ship".
	/// </summary>
	public Vector3 GetClosestEnemyUnit(Vector3 position, float range, int starNumber, int player, string mode){
		Vector2 pos = new Vector2(position.x, position.y);
		Vector3 closest = Vector3.zero;
		float best = float.MaxValue;
		foreach (int p in starPlanetsList[starNumber]){
			for (int m = planets[p].moduleIndexStart; m <= planets[p].moduleIndexEnd; m++){
				if (moduleActive[m] && IsEnemy(player, modules[m].player)){
					float d = Vector2.Distance(pos, modules[m].transform.position);
					if (d < best){
						best = d;
						closest = new Vector3(1, modules[m].player, m);
					}
				}
			}
		}
		for (int q = 1; q <= players; q++){
			if (IsEnemy(player, q)){
				foreach (int u in starPlayerUnits[starNumber,q]){
					float d = Vector2.Distance(pos, playerUnits[q,u].centerPoint);
					if (d < best){
						best = d;
						closest = new Vector3(2, q, u);
					}
				}
			}
		}
		StarPoint star = stars[starNumber];
		if (star.modules > 0 && IsEnemy(player, star.solarModule.player)){
			float d = Vector2.Distance(pos, star.centerPoint);
			if (d < best){
				best = d;
				closest = new Vector3(3, star.solarModule.player, starNumber);
			}
		}
		if (best > range){
			closest.x = -closest.x;
		}
		return closest;
	}

	/// <summary>
	/// Nearest debris of the star that still holds metal, -1 when none.
	/// </summary>
	public int GetNearestDebri(int starNumber, Vector3 position){
		int nearest = -1;
		float best = float.MaxValue;
		foreach (int d in starDebri[starNumber]){
			if (debriActive[d] && debris[d].metal > 0){
				float dist = Vector2.Distance(position, debris[d].transform.position);
				if (dist < best){
					best = dist;
					nearest = d;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Debris of the star within range that needs the smallest turn from angle (radians), -1 when
	/// none.
	/// </summary>
	public int GetNearestDebriByAngle(int starNumber, Vector3 position, float angle, float range){
		int nearest = -1;
		float best = float.MaxValue;
		foreach (int d in starDebri[starNumber]){
			if (debriActive[d] && debris[d].metal > 0){
				Vector3 p = debris[d].transform.position;
				if (Vector2.Distance(position, p) < range){
					float turn = Mathf.Abs(Mathf.DeltaAngle(angle * Mathf.Rad2Deg, Mathf.Atan2(p.y - position.y, p.x - position.x) * Mathf.Rad2Deg));
					if (turn < best){
						best = turn;
						nearest = d;
					}
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Stars of the player (with withoutModule, only those without a star module): x the star, y its
	/// neighbours held by other teams, z enemy ships there and inbound. y + z is 0 for a safe star.
	/// </summary>
	public List<Vector3> GetPlayerStars(int player, bool withoutModule){
		List<Vector3> list = new List<Vector3>();
		for (int s = 0; s < starCount; s++){
			if (stars[s].player == player && (!withoutModule || stars[s].modules == 0)){
				int border = 0;
				for (int j = 0; j < 10; j++){
					int t = starLanePaths[s,j];
					if (t > -1 && IsEnemy(player, stars[t].player)){
						border++;
					}
				}
				list.Add(new Vector3(s, border, starPlayerTeamEnemies[s,player] + starPlayerTeamEnemiesInbound[s,player]));
			}
		}
		return list;
	}

	/// <summary>
	/// Sends the player's ships to target in the star, each kind of formation facing the way the
	/// group travels: 1 line abreast, 2 wedge, 3 ring; any other kind (0 none) a free spot near
	/// the target. Harvesters stay with their refinery.
	/// </summary>
	public void MoveUnitsInFormation(HashSet<int> units, int player, Vector2 target, int starNumber){
		Dictionary<int, List<Unit>> kinds = new Dictionary<int, List<Unit>>();
		Vector2 centre = Vector2.zero;
		int count = 0;
		foreach (int i in units){
			Unit u = playerUnits[player,i];
			if (playerUnitActive[player,i] && u.unitType != 0){
				if (!kinds.ContainsKey(u.formation)){
					kinds[u.formation] = new List<Unit>();
				}
				kinds[u.formation].Add(u);
				centre += new Vector2(u.centerPoint.x, u.centerPoint.y);
				count++;
			}
		}
		if (count == 0){
			return;
		}
		centre = centre / count;
		float length = Vector2.Distance(centre, target);
		Vector2 front = length > 0 ? (target - centre) / length : new Vector2(0, 1);
		Vector2 side = new Vector2(-front.y, front.x);
		foreach (KeyValuePair<int, List<Unit>> kind in kinds){
			int n = kind.Value.Count;
			for (int i = 0; i < n; i++){
				Vector3 point;
				if (kind.Key == 1){
					point = GetValidUnitPlacement(target + side * ((i - (n - 1) / 2f) * formationSpacing), 0, starNumber);
				}else if (kind.Key == 2){
					// The first ship leads, the others fall back a row at a time on alternate sides.
					int row = (i + 1) / 2;
					point = GetValidUnitPlacement(target + (side * (i % 2 == 0 ? row : -row) - front * row) * formationSpacing, 0, starNumber);
				}else if (kind.Key == 3){
					float a = 2 * Mathf.PI * i / n;
					float r = n == 1 ? 0 : Mathf.Max(formationSpacing, formationSpacing * n / (2 * Mathf.PI));
					point = GetValidUnitPlacement(target + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r, 0, starNumber);
				}else{
					// A lone ship goes to the point itself.
					point = GetValidUnitPlacement(target, formationSpacing * Mathf.Sqrt(n - 1), starNumber);
				}
				kind.Value[i].SetTarget(1, point, starNumber);
			}
		}
	}
}
