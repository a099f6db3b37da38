/*
 * Gives each prefab the components, tags, children and inspector values the game code expects of
 * it. The prefab is chosen by the name of the field that holds it and, for prefab arrays, by the
 * entry's index. Scenes.Prefab calls Build once per field and index on a fresh object and then
 * wires the game scripts added here; wiring fills only unset engine references, so values set here
 * stand. Every prefab starts with a RectTransform and a MeshRenderer, and a field with no case
 * gets an Image as well.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs the scripts instantiate, by the field that holds them: the components, children,
/// tags and inspector values the code expects of each. Blank art: a prefab with no entry here is a
/// plain object with a RectTransform, an Image and a Renderer.
/// </summary>
public static class Prefabs {

	/// <summary>
	/// Tier by unit type, read at the prefabUnit index. Its 11 entries match the 11 unit prefabs
	/// Scenes sizes, so an index of 11 or more would throw.
	/// </summary>
	static readonly int[] unitTier = { 0, 1, 1, 2, 2, 3, 3, 2, 3, 3, 4 };

	public static void Build(GameObject p, string field, int i){
		// Added before the switch so the cases below can read them: the move cursor takes this
		// RectTransform, and debris takes the MeshRenderer as its Renderer.
		p.AddComponent<RectTransform>();
		p.AddComponent<MeshRenderer>();
		switch (field) {
		case "persistDataPrefab":
			p.tag = "PersistData";
			p.AddComponent<PersistData>();
			p.AddComponent<AudioSource>();
			p.AddComponent<Music>();
			return;
		case "fileButtonPrefab":
			p.AddComponent<Image>();
			p.AddComponent<Button>();
			p.AddComponent<FileButton>();
			return;
		case "levelButtonPrefab":
			p.AddComponent<Button>();
			p.AddComponent<LevelButton>();
			return;
		case "mapStarPreviewPrefab":
		case "mapLanePreviewPrefab":
			p.AddComponent<Image>();
			p.tag = "StarMapPreview";
			return;
		case "objectiveTogglePrefab":
			p.tag = "ObjectiveToggle";
			p.AddComponent<Toggle>();
			Scenes.Make("Label", p, typeof(Text));
			return;
		case "colorBoxPrefab":
			p.AddComponent<Image>();
			Scenes.Make("Swatch", p, typeof(Image), typeof(ColorBox));
			return;
		case "prefabStarPoint":
			p.AddComponent<StarPoint>();
			return;
		case "prefabPlanetPoint":
			p.AddComponent<PlanetPoint>();
			return;
		case "prefabStarLane":
			p.tag = "StarLane";
			p.AddComponent<StarLane>();
			return;
		case "prefabWormhole":
			Scenes.Make("WormholeB", p, typeof(MeshRenderer));
			return;
		case "prefabTechCapsule":
			p.AddComponent<TechCapsule>();
			return;
		case "prefabGlow":
			p.AddComponent<Light>();
			return;
		case "prefabStarName":
			p.AddComponent<Text>();
			return;
		case "prefabBattleAlert":
			p.AddComponent<Image>();
			p.AddComponent<AlertButton>();
			return;
		case "prefabCircle":
			p.AddComponent<Circle>();
			return;
		case "prefabIcon":
			p.AddComponent<Image>();
			p.AddComponent<StarIcon>();
			Scenes.Make("Text", p, typeof(Text));
			Scenes.Make("Button", p, typeof(Image), typeof(Button));
			return;
		case "prefabMoveCursor":
			MoveCursor cursor = p.AddComponent<MoveCursor>();
			cursor.rectTransform = p.GetComponent<RectTransform>();
			cursor.image = p.AddComponent<Image>();
			return;
		case "prefabElementButton":
			p.AddComponent<ElementButton>();
			return;
		case "prefabUnit":
			p.tag = "Unit";
			Unit unit = p.AddComponent<Unit>();
			unit.unitType = i;
			unit.tier = unitTier[i];
			// Build time grows by 5 per tier from 10: unit type 4 has tier 2, so 10 + 5 * 2 = 20.
			unit.buildTime = 10 + 5 * unitTier[i];
			unit.inStarLaneSpeed = 3;
			Scenes.Make("Weapon", p, typeof(RectTransform)).tag = "Weapon";
			return;
		case "prefabModule":
			p.tag = "Module";
			// Entries up to 15 get Module; the rest of the 21 slots Scenes gives prefabModule
			// (16-20) get SolarModule.
			if (i <= 15) {
				Module module = p.AddComponent<Module>();
				module.moduleType = i;
				// Five types per level: 1-5 give level 1, 6-10 level 2 and 11-15 level 3. Entry 0
				// gives (-1)/5 + 1 = 1, because integer division rounds toward zero.
				module.moduleLevel = (i - 1) / 5 + 1;
				module.healthBarDistance = 1;
				// No production until built: completion picks the unit.
				module.buildUnit = -1;
				return;
			}
			SolarModule solar = p.AddComponent<SolarModule>();
			solar.moduleType = i;
			solar.moduleLevel = 3;
			solar.colorShade = 1;
			solar.buildUnit = -1;
			// A nested chain: Component2 hangs under Component1 and Muzzle under Component2.
			solar.Component1 = Scenes.Make("Component1", p, typeof(MeshRenderer));
			solar.Component2 = Scenes.Make("Component2", solar.Component1, typeof(MeshRenderer));
			Scenes.Make("Muzzle", solar.Component2, typeof(RectTransform));
			return;
		case "prefabDebris":
			p.tag = "Debri";
			// The Renderer found here is the MeshRenderer added at the top of Build.
			p.AddComponent<Debris>().debriRenderer = p.GetComponent<Renderer>();
			return;
		case "prefabProjectile":
			// 0 is the harvest beam, which is shown, not fired.
			if (i == 0) {
				return;
			}
			p.tag = "Projectile";
			Projectile projectile = p.AddComponent<Projectile>();
			projectile.weaponType = i;
			// Only weapon type 9 carries a particle system.
			if (i == 9) {
				p.AddComponent<ParticleSystem>();
			}
			return;
		case "prefabProjectileLaunch":
		case "prefabProjectileHit":
		case "prefabExplosion":
		case "prefabShieldImpact":
		case "effectMenuShow":
		case "effectDialogue":
			p.tag = "Effect";
			// Every effect prefab gets the same sound effect, with destroy set and a time and
			// sound scale of 1.
			SoundEffect effect = p.AddComponent<SoundEffect>();
			effect.sound = p.AddComponent<AudioSource>();
			effect.destroy = true;
			effect.time = 1;
			effect.soundScale = 1;
			return;
		}
		// Reached only by fields with no case, such as mapBoxColor. Every case above returns
		// first, so those prefabs get no Image unless their case adds one.
		p.AddComponent<Image>();
	}
}
