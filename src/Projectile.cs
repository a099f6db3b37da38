using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A shot. It flies straight at its prefab's speed towards where the target will be when it
/// arrives and is spent once it has covered its range. targetType 2 is a planet module, 3 a unit,
/// 4 a star module: the target takes the stun and damage through its own Stun and Damage, so an
/// active shield blocks the stun and soaks the damage first. 0 is an area bomb that bursts at its
/// point; -1 is a mine that stops at its point and bursts when an enemy unit comes within
/// splashUnits. A burst, and the splash of a direct hit, strike every enemy unit within
/// splashUnits.
/// </summary>
public class Projectile : MonoBehaviour {

	public int weaponType; // 0: Laser, 1: Cannon, 2: Plasma, 3: Ion, 4: Torpedo, 5: Swarmer, 6: Cluster, 7: Missile, 8: Bomb, 9: ability bomb, 10: mine
	public float speed = 100f;

	public GameController game;
	public int player;
	public int starNumber;
	public Vector3 centerPoint;
	public Vector2 centerPoint2;

	public Vector3 targetCoords;
	public int targetType;
	public int targetID;
	public int targetPlayer;
	public Vector2 targetVelocity;

	public float range;
	public float damage;
	public float splashUnits;
	public float stunDuration;
	public float moveX;
	public float moveY;

	public ParticleSystem particles;

	public void CreateProjectile(GameController g, int p, int starnumber, Vector3 from, Vector3 target, int targettype, int targetid, int targetplayer, float r, float d, Vector2 velocity, float splash, float stun) {

		game = g;
		player = p;
		starNumber = starnumber;
		targetCoords = target;
		targetType = targettype;
		targetID = targetid;
		targetPlayer = targetplayer;
		range = r;
		damage = d;
		targetVelocity = velocity;
		splashUnits = splash;
		stunDuration = stun;

		transform.position = from;
		UpdateCenterPoint();

		// Leads the target by its velocity over the flight time to where it is now. A loaded shot
		// gets its saved moveX and moveY back afterwards.
		Vector2 aim = new Vector2(target.x, target.y);
		aim += velocity * (Vector2.Distance(centerPoint2, aim) / speed);
		float distance = Vector2.Distance(centerPoint2, aim);

		if (distance > 0) {
			moveX = (aim.x - centerPoint2.x) / distance * speed;
			moveY = (aim.y - centerPoint2.y) / distance * speed;
			transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(moveY, moveX) * Mathf.Rad2Deg);
		}

		if (weaponType == 9) {
			particles = GetComponent<ParticleSystem>();
		}

	}

	void Update () {

		if (game.paused) {
			return;
		}

		Vector2 step = new Vector2(moveX, moveY) * Time.deltaTime;
		float stepLength = Vector2.Distance(Vector2.zero, step);

		if (targetType >= 2) {
			// A target that died on the way is not hit; the shot flies on until it is spent.
			if (TargetInPath(step)) {
				Hit();
				return;
			}
		}
		else if (Vector2.Distance(centerPoint2, new Vector2(targetCoords.x, targetCoords.y)) <= stepLength) {
			// At its point a bomb bursts, while a mine stays there until an enemy unit comes near.
			transform.position = new Vector3(targetCoords.x, targetCoords.y, transform.position.z);
			UpdateCenterPoint();
			moveX = 0;
			moveY = 0;
			if (targetType == 0 || EnemyUnitsNear(null).Count > 0) {
				Splash(null);
				DestroyProjectile(true);
			}
			return;
		}

		transform.position += new Vector3(step.x, step.y, 0);
		UpdateCenterPoint();

		// The bomb swells as it flies; its size is saved with the game.
		if (weaponType == 9) {
			particles.startSize += stepLength / 10;
		}

		// Bombs are launched with range 0 and always reach their point.
		if (targetType != 0) {
			range -= stepLength;
			if (range <= 0) {
				DestroyProjectile(false);
			}
		}

	}

	void UpdateCenterPoint() {

		centerPoint = transform.position;
		centerPoint2 = new Vector2(centerPoint.x, centerPoint.y);

	}

	/// <summary>
	/// True when the live target comes within its size of this frame's step (half the selection
	/// box of a module or unit, the star radius for a star module); the shot is then moved there.
	/// </summary>
	bool TargetInPath(Vector2 step) {

		Vector3 point;
		float radius;

		if (targetType == 2) {
			if (!game.moduleActive[targetID]) {
				return false;
			}
			point = game.modules[targetID].transform.position;
			radius = game.modules[targetID].selectionBoxPadding / 2;
		}
		else if (targetType == 3) {
			if (!game.playerUnitActive[targetPlayer, targetID]) {
				return false;
			}
			point = game.playerUnits[targetPlayer, targetID].centerPoint;
			radius = game.playerUnits[targetPlayer, targetID].selectionBoxPadding / 2;
		}
		else {
			if (game.stars[targetID].modules == 0) {
				return false;
			}
			point = game.stars[targetID].centerPoint;
			radius = game.stars[targetID].starRadius;
		}

		// The closest point of the step to the target, so a fast shot cannot pass through it.
		Vector2 offset = new Vector2(point.x - centerPoint2.x, point.y - centerPoint2.y);
		float stepSquared = step.sqrMagnitude;
		float t = stepSquared > 0 ? Mathf.Clamp((offset.x * step.x + offset.y * step.y) / stepSquared, 0f, 1f) : 0f;

		if (Vector2.Distance(offset, step * t) > radius) {
			return false;
		}

		// The shot stops where it meets the target: the centre of its splash.
		transform.position += new Vector3(step.x * t, step.y * t, 0);
		UpdateCenterPoint();
		return true;

	}

	void Hit() {

		bool shielded;
		Unit unit = null;

		if (targetType == 2) {
			Module module = game.modules[targetID];
			shielded = module.shieldActive;
			module.Stun(stunDuration);
			module.Damage(damage);
		}
		else if (targetType == 3) {
			unit = game.playerUnits[targetPlayer, targetID];
			shielded = unit.shieldActive;
			unit.Stun(stunDuration);
			unit.Damage(damage);
		}
		else {
			SolarModule solarModule = game.stars[targetID].solarModule;
			shielded = solarModule.shieldActive;
			solarModule.Stun(stunDuration);
			solarModule.Damage(damage);
		}

		if (splashUnits > 0) {
			Splash(unit);
		}

		// A shield shows its own impact instead of the hit effect.
		DestroyProjectile(!shielded);

	}

	// Stuns and damages the enemy units within splashUnits, except the one given.
	void Splash(Unit except) {

		foreach (Unit u in EnemyUnitsNear(except)) {
			u.Stun(stunDuration);
			u.Damage(damage);
		}

	}

	/// <summary>
	/// Units of other teams in this star within splashUnits, except the one given. They are
	/// collected first, since a destroyed unit leaves the star's sets.
	/// </summary>
	List<Unit> EnemyUnitsNear(Unit except) {

		List<Unit> units = new List<Unit>();

		for (int p = 0; p <= game.players; p++) {
			if (game.playerTeam[p] != game.playerTeam[player]) {
				foreach (int id in game.starPlayerUnits[starNumber, p]) {
					Unit u = game.playerUnits[p, id];
					if (u != except && Vector2.Distance(u.centerPoint2, centerPoint2) <= splashUnits) {
						units.Add(u);
					}
				}
			}
		}

		return units;

	}

	/// <summary>
	/// animate shows the weapon's hit effect.
	/// </summary>
	public void DestroyProjectile(bool animate) {

		if (animate && game.prefabProjectileHit[weaponType] != null) {
			GameObject hit = Instantiate(game.prefabProjectileHit[weaponType], transform.position, transform.rotation);
			hit.transform.SetParent(game.folderSFX.transform);
		}

		game.selectedProjectiles.Remove(this);

		Destroy(gameObject);

	}

}
