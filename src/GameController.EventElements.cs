/*
 * Holds the event editor's trigger and action definitions as one pipe-separated string per
 * element. Each GameController turns them at construction into arrays indexed by element ID: type,
 * name and description, plus three parallel lists per element with each variable's label, type
 * letter and slot. ElementColumn and ElementVars walk the same static table, so all six arrays
 * agree on which IDs exist and on variable order. IDs absent from the table are null in every
 * array. The editorHelp lists hold the help text of each editor section, one list per section.
 */
using System.Collections.Generic;

/// <summary>
/// The element definitions of the event editor and the editor's help pages. Element IDs 0-50 are
/// triggers and 200-260 actions; the other IDs are unused and stay null. Each variable is written
/// Label=TypeSlot, where the type is I, F, S, V or B and the slot (0-4) is the entry in the element's
/// value array of that type.
/// </summary>
public partial class GameController {
	/// <summary>
	/// Each entry is ID|Name|Variables|Description. Variables are separated by spaces and each is
	/// Label=, a type letter and a slot digit, so labels hold no space or equals sign, and no
	/// column holds a pipe. Slots count from 0 within each type: 243 reads ints 0 and 1, vector 0
	/// and bools 0 and 1. An empty variables column, as in 9 or 202, gives an element with no
	/// variables. IDs must stay below 261, the size of the tables, and a repeated ID overwrites the
	/// earlier entry.
	/// </summary>
	static readonly string[] elementDefinitions = {
		"0|Event Complete|EventID=I0|True when the event EventID is complete.",
		"1|Game Paused|Paused=B0|True when the game's paused state equals Paused.",
		"2|Player supply above value|Player=I0 Supply=I1|True when the player uses at least Supply command.",
		"3|Player supply below value|Player=I0 Supply=I1|True when the player uses at most Supply command.",
		"4|Planet destroyed|PlanetID=I0 Destroyed=B0|True when the planet's destroyed state equals Destroyed.",
		"5|Player owns X Systems|Player=I0 Systems=I1|True when the player owns exactly Systems star systems.",
		"6|Player owns star system|Player=I0 StarID=I1|True when the player owns the star system.",
		"7|Dialog panel active|Active=B0|True when the dialogue panel's shown state equals Active.",
		"8|Elapsed time reached|Time=F0|True once the mission clock reaches Time.",
		"9|Zoom level changed||True on a frame in which the camera zoom changed.",
		"10|Camera position changed||True on a frame in which the camera moved.",
		"11|Star(s) selected|Count=I0|True when at least Count stars are selected.",
		"12|Planet(s) selected|Count=I0|True when at least Count planets are selected.",
		"13|Module(s) selected|Count=I0|True when at least Count modules are selected.",
		"14|Unit(s) selected|Count=I0|True when at least Count ships are selected.",
		"15|Debris selected|Count=I0 DebrisType=I1|True when at least Count debris of DebrisType (0 asteroid, 1 moon, 2 debris) are selected.",
		"16|Player 1 unit created|Player=I0 Count=I1|True when at least Count of player 1's ships (not type 0) have an order. Player is used only in the objective text.",
		"17|Player 1 unit created and in star lane|Player=I0 Count=I1|As Player 1 unit created, counting only ships in a star lane.",
		"18|Event timer - Time below|Timer=I0 Time=F0|True when timer 0-9 is at or below Time.",
		"19|Event timer - Time above|Timer=I0 Time=F0|True when timer 0-9 is at or above Time.",
		"20|Keyboard input|Key=S0|True on a frame in which Key was typed.",
		"21|Game start||True once when the map starts or restarts.",
		"22|Camera position changed (old)||Old ID, loaded as Camera position changed.",
		"23|Camera zoom changed (old)||Old ID, loaded as Zoom level changed.",
		"24|Group at star above|Player=I0 StarID=I1 Count=I2|True when the player has at least Count ships at the star.",
		"25|Units of type at star above|Player=I0 StarID=I1 Count=I2 ShipType=I3|True when the player has at least Count ships of ShipType at the star.",
		"26|Group at star below|Player=I0 StarID=I1 Count=I2|True when the player has at most Count ships at the star.",
		"27|Units of type at star below|Player=I0 StarID=I1 Count=I2 ShipType=I3|True when the player has at most Count ships of ShipType at the star.",
		"28|Player metal above value|Player=I0 Metal=I1|True when the player has at least Metal metal.",
		"29|Player metal below value|Player=I0 Metal=I1|True when the player has at most Metal metal.",
		"30|Player research above value|Player=I0 Research=I1|True when the player has at least Research research.",
		"31|Player research below value|Player=I0 Research=I1|True when the player has at most Research research.",
		"32|Game over||True when the game is over.",
		"33|Player building module above value|Player=I0 ModuleType=I1 Count=I2|True when at least Count modules of ModuleType (0-20) of the player are under construction.",
		"34|Player completed module above value|Player=I0 ModuleType=I1 Count=I2|True when the player has at least Count finished modules of ModuleType (1-20).",
		"35|TechCapsule collected|TechCapsuleID=I0|True when the tech capsule has been collected.",
		"36|Player tech level above value|Player=I0 UpgradeID=I1 Level=I2|True when the player's upgrade UpgradeID (1-15) is at least Level.",
		"37|Event Not Complete|EventID=I0|True when the event EventID is not complete.",
		"38|Player unit count above|Player=I0 Count=I1|True when the player has at least Count ships.",
		"39|Player unit count of type above|Player=I0 Count=I1 ShipType=I2|True when the player has at least Count ships of ShipType.",
		"40|Research panel active|Shown=B0|True when the research panel's shown state equals Shown.",
		"41|Player unit count below|Player=I0 Count=I1|True when the player has at most Count ships.",
		"42|Player unit count of type below|Player=I0 Count=I1 ShipType=I2|True when the player has at most Count ships of ShipType.",
		"43|Player ally victory||True when no enemy of player 1 has command or owns a star.",
		"44|Player group above value|Player=I0 Group=I1 Count=I2|True when script group 0-9 of the player holds at least Count ships.",
		"45|Player group below value|Player=I0 Group=I1 Count=I2|True when script group 0-9 of the player holds at most Count ships.",
		"46|Player group equal to value|Player=I0 Group=I1 Count=I2|True when script group 0-9 of the player holds exactly Count ships.",
		"47|Module destroyed at coordinate|Player=I0 ModuleType=I1|True on a frame in which a module of the player of ModuleType (-1 any) is destroyed.",
		"48|Unit destroyed at coordinate|Player=I0 UnitType=I1|True on a frame in which a ship of the player of UnitType (-1 any) is destroyed.",
		"49|Manager panel active|Shown=B0|True when the autobuild panel's shown state equals Shown.",
		"50|Prompt panel result|Result=I0|True when the last prompt was answered with button Result (1-4).",
		"200|Event toggle|EventID=I0 Complete=B0|Sets the complete state of the event EventID.",
		"201|Destroy Planet|PlanetID=I0|Destroys the planet.",
		"202|Mission complete||Ends the mission as won.",
		"203|Mission failed||Ends the mission as lost.",
		"204|New Dialog Panel|Speaker=S0 Message=S1 Avatar=I0|Queues a dialogue panel with speaker, message and portrait 0-26. <name> becomes the player's name.",
		"205|Set Camera|Coordinate=V0 Zoom=F0 Duration=F1|Glides the camera to Coordinate and Zoom over Duration seconds.",
		"206|Create explosion|Coordinate=V0 ExplosionType=I0|Creates an explosion of size 0-5 at Coordinate.",
		"207|Set timer|Timer=I0 Time=F0|Sets timer 0-9 to Time; timers count down.",
		"208|Time adjust|Timer=I0 Time=F0|Adds Time (may be negative) to timer 0-9.",
		"209|Pause game|Pause=B0|Pauses or unpauses the game.",
		"210|Change Debris orbit distance over time|DebrisID=I0 Rate=F0|Changes the debris orbit distance by Rate per second while the event runs.",
		"211|Set Planet rotation|PlanetID=I0 Rotation=F0|Sets the planet's rotation in radians.",
		"212|Set Planet rotation speed|PlanetID=I0 Speed=F0|Sets the planet's rotation speed.",
		"213|Set Debris rotation|DebrisID=I0 Rotation=F0|Sets the debris rotation in radians.",
		"214|Set Debris rotation speed|DebrisID=I0 Speed=F0|Sets the debris rotation speed.",
		"215|Set Debris orbit distance|DebrisID=I0 Distance=F0|Sets the debris orbit distance.",
		"216|Set Debris orbit rotation|DebrisID=I0 OrbitRotation=F0|Sets the debris position on its orbit in radians.",
		"217|Destroy module|ModuleID=I0 NoAnimation=B0|Destroys the module, with an explosion unless NoAnimation.",
		"218|Create module|PlanetID=I0 Slot=I1 ModuleType=I2 Instant=B0|Creates a module of type 1-15 in the slot (-1 first free); Instant builds it at once.",
		"219|Set module production|ModuleID=I0 UnitType=I1|Sets the ship type the module builds (-1 none).",
		"220|Destroy floating units at coordinate|Range=F0 Coordinate=V0|Destroys the ships within Range of Coordinate.",
		"221|Destroy modules at coordinate|Range=F0 Coordinate=V0|Destroys the modules within Range of Coordinate.",
		"222|Set camera zoom AND position|Coordinate=V0 Zoom=F0|Moves the camera to Coordinate and Zoom at once.",
		"223|Set camera position|Coordinate=V0|Moves the camera to Coordinate at once.",
		"224|Set camera zoom|Zoom=F0|Sets the camera zoom at once.",
		"225|Move group to coordinate|Player=I0 StarID=I1 Coordinate=V0|Sends all the player's ships to the edge of the star system.",
		"226|Add star group to units group|Player=I0 Group=I1 StarID=I2|Adds the player's ships at the star to script group 0-9.",
		"227|Add area group to units group|Player=I0 Group=I1 Coordinate=V0 Range=F0|Adds the player's ships within Range of Coordinate to script group 0-9.",
		"228|Clear group|Player=I0 Group=I1|Empties script group 0-9.",
		"229|Log group size|Player=I0 Group=I1|Writes the size of script group 0-9 to the event log.",
		"230|Set formation target within planet range|Player=I0 Group=I1 Coordinate=V0 Range=F0 IdleOnly=B0|Sets the group's formation target to Coordinate; IdleOnly leaves busy ships alone.",
		"231|Set game speed|Speed=I0|Sets the game speed: 1, 2, 4, 8, or -1 for half speed.",
		"232|Move Group in Formation to Coordinate|Player=I0 Group=I1 Coordinate=V0 Range=F0|Moves script group 0-9 in formation to Coordinate inside a star system.",
		"233|Set units in group to formation type|Player=I0 Group=I1 Formation=I2|Sets the formation (0-4) of the ships in the group.",
		"234|Set units in group to behavior type|Player=I0 Group=I1 Behavior=I2|Sets the behaviour (0-2) of the ships in the group.",
		"235|Add type at star to group|Player=I0 Group=I1 StarID=I2 UnitType=I3|Adds the player's ships of UnitType at the star to script group 0-9.",
		"236|Add type to group within area|Player=I0 Group=I1 UnitType=I2 Range=F0 Coordinate=V0|Adds the player's ships of UnitType within Range of Coordinate to script group 0-9.",
		"237|Adjust player metal|Player=I0 Amount=F0|Adds Amount (may be negative) to the player's metal.",
		"238|Adjust player research|Player=I0 Amount=F0|Adds Amount (may be negative) to the player's research.",
		"239|Set player active state|Player=I0 Active=B0|Turns an AI player (2 and up) on or off.",
		"240|Set player AI aggressiveness|Player=I0 Aggressiveness=F0|Sets the AI player's aggressiveness (0-100).",
		"241|Set player AI time|Player=I0 AITime=F0|Sets the seconds between the AI player's turns (1 or more).",
		"242|Set range of events complete state|EventIDStart=I0 EventIDEnd=I1 Complete=B0|Sets the complete state of the events EventIDStart to EventIDEnd.",
		"243|Trigger ability 2 at coordinate|Player=I0 StarID=I1 Coordinate=V0 IgnoreCooldown=B0 OnlyThisStar=B1|The player's ship nearest Coordinate uses ability 2 (bombardment) there; OnlyThisStar searches only that star.",
		"244|Trigger ability 1 at coordinate|Player=I0 StarID=I1 Coordinate=V0 IgnoreCooldown=B0 OnlyThisStar=B1|The player's ship nearest Coordinate uses ability 1 (system bomb) there; OnlyThisStar searches only that star.",
		"245|Trigger ability 3 at planet|Player=I0 PlanetID=I1 IgnoreCooldown=B0 OnlyPlanetStar=B1|The player's ship nearest the planet uses ability 3 on it; OnlyPlanetStar searches only the planet's star.",
		"246|Hide Game Display toggle|Hide=B0|Hides or shows the game display.",
		"247|Update Tech unlocks||Sets player 1's tech unlocks from the capsules collected in earlier plays.",
		"248|Adjust Tech Level|Player=I0 Upgrade=I1 Change=I2|Adds Change to the player's level of upgrade 1-15.",
		"249|Log event progress|FileName=S0|Writes the events' state to a file in the data logs folder.",
		"250|Set custom star bonus rewards|Row0=B0 Row1=B1 Col0=B2 Col1=B3 Value0=F0 Value1=F1 Value2=F2 Value3=F3 Value4=F4|Sets the five star bonus values of the chosen sectors.",
		"251|Create tech capsule at last destroyed transport|TechType=I0|Creates a tech capsule where the last transport died: upgrade 1-15, or ship type -n.",
		"252|Camera to last destroyed transport|Zoom=F0 Duration=F1|Glides the camera to where the last transport died.",
		"253|Write timer message on screen|Timer=I0 Prefix=S0 Suffix=S1|Shows Prefix, timer 0-9 and Suffix on screen.",
		"254|Write capsule count message|Prefix=S0 Suffix=S1|Shows Prefix, the collected capsule count and Suffix on screen.",
		"255|Camera to last destroyed module of player|Player=I0 ModuleType=I1 Zoom=F0 Duration=F1|Glides the camera to the player's last destroyed module of ModuleType (-1 any).",
		"256|Camera to last destroyed unit of player|Player=I0 UnitType=I1 Zoom=F0 Duration=F1|Glides the camera to the player's last destroyed ship of UnitType (-1 any).",
		"257|Unlock Tech|Player=I0 Upgrade=I1 Change=I2|Adds Change to the player's maximum level of upgrade 1-15.",
		"258|Trigger achievement|Achievement=S0|Raises the achievement (campaign missions only).",
		"259|Prompt panel|Text=S0 Choice1=S1 Choice2=S2 Choice3=S3 Choice4=S4|Shows a prompt with up to four choices; Prompt panel result reads the answer.",
		"260|Set player team|Player=I0 Team=I1|Puts the player (1-6) in team 1-6."
	};

	/// <summary>
	/// These instance fields are filled from the static table, which is already initialized when an
	/// instance is constructed. Each GameController gets its own copies, indexed by element ID,
	/// with null where no element is defined.
	/// </summary>
	public string[] elementName = ElementColumn(1);
	/// <summary>
	/// Trigger for IDs below 200 and Action otherwise. The value comes from the ID, not from any
	/// text in the definition.
	/// </summary>
	public string[] elementType = ElementColumn(0);
	/// <summary>
	/// Column 3 of each entry, the text after the third pipe.
	/// </summary>
	public string[] elementDescription = ElementColumn(3);
	/// <summary>
	/// Labels, taken from the text before the equals sign: for 205 they are Coordinate, Zoom and
	/// Duration.
	/// </summary>
	public List<string>[] elementVarName = ElementVars(v => v.Split('=')[0]);
	/// <summary>
	/// Type letters, the first character after the equals sign: for 205 they are V, F and F.
	/// </summary>
	public List<string>[] elementVarType = ElementVars(v => v.Split('=')[1].Substring(0, 1));
	/// <summary>
	/// Slots, the digits after the type letter: for 205 they are 0, 0 and 1, meaning the first
	/// vector, the first float and the second float among the element's values.
	/// </summary>
	public List<int>[] elementVarIndex = ElementVars(v => int.Parse(v.Split('=')[1].Substring(1)));

	/// <summary>
	/// One column of the definitions by element ID: 0 the type, 1 the name, 3 the description.
	/// </summary>
	static string[] ElementColumn(int column) {
		// 261 entries, so the highest ID, 260, fits. IDs 51-199 have no definition and stay null.
		string[] table = new string[261];
		// Each entry is written at its own ID, not at its position in the list: the 52nd
		// definition is ID 200.
		foreach (string d in elementDefinitions) {
			string[] part = d.Split('|');
			// The ID is parsed from the text, so the order of the definitions does not matter.
			// int.Parse throws on an ID that is not a number.
			int id = int.Parse(part[0]);
			// Column 0 ignores the text and tests the ID against 200: ID 50 gives Trigger and ID
			// 200 gives Action.
			table[id] = column == 0 ? (id < 200 ? "Trigger" : "Action") : part[column];
		}
		return table;
	}

	/// <summary>
	/// Reads one property of each variable, in display order, into a list per element ID.
	/// </summary>
	static List<T>[] ElementVars<T>(System.Func<string, T> read) {
		// Same size and ID indexing as ElementColumn, so the variable lists line up with the names
		// and types.
		List<T>[] table = new List<T>[261];
		foreach (string d in elementDefinitions) {
			// part[2] is the variables column, the third of the four.
			string[] part = d.Split('|');
			// A fresh list for each element, so no two elements share one.
			List<T> list = new List<T>();
			// RemoveEmptyEntries turns an empty variables column into an empty list and skips
			// doubled spaces. Only IDs with no definition are left null.
			foreach (string v in part[2].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)) {
				// read gets one token such as Zoom=F0. A token without an equals sign, or without
				// digits after the type letter, makes the index and slot readers throw.
				list.Add(read(v));
			}
			// The list is stored at the parsed ID, keeping the variables in the order they are
			// written, which is the order the editor shows.
			table[int.Parse(part[0])] = list;
		}
		return table;
	}

	/// <summary>
	/// Help pages of the editor, one list per editor section (0 map, 1 star, 2 planet, 3 module,
	/// 4 ship, 5 moon, 6 asteroid, 7 ring, 8 debris, 9 player, 10 tech capsule).
	/// </summary>
	public List<string>[] editorHelp = {
		new List<string> {
			"Map: width and height set the map size, background picks the backdrop, and the autobuild toggle lets the player use the manager. Verify actions asks before deleting.",
			"Map: add stars and place star lanes between them. The generator settings (system size, planets, asteroid belts, rings, moons) shape each new star. New ship type picks what Add ship creates.",
			"Events: open the event editor to script the map. Each event runs its actions once when all its triggers hold. Event 0 holds the objectives. Reset time, events or objectives here."
		},
		new List<string> {
			"Star: set its name, owner, radius, system size and ownership levels. Drag the star to move its system. Add planets, asteroid belts and star lanes from here.",
			"Solar module: the star's own module. Set its type, health, shield and the ship it builds with its progress."
		},
		new List<string> {
			"Planet: set its name, type, radius, rotation and rotation speed, bonus type and amount, and whether it is destroyed. Add modules, moons and asteroids around it."
		},
		new List<string> {
			"Module: set its type, level, health and shield, and the ship it builds with its progress. Move it to another slot, add harvesters to a refinery or select them."
		},
		new List<string> {
			"Ships: set the type, owner, health, shield, rotation, behaviour, formation and ability cooldown of the selected ships. Drag to move them; clear their orders or delete them."
		},
		new List<string> {
			"Moon: set its orbit distance, orbit speed, rotation speed, metal and colour."
		},
		new List<string> {
			"Asteroid: set its orbit distance, orbit speed, rotation speed and metal. Select its ring to edit the whole belt."
		},
		new List<string> {
			"Ring: set the orbit distance, orbit speed, rotation speed, metal, number of asteroids and thickness of the whole belt, or delete it."
		},
		new List<string> {
			"Debris: set its drift velocity, rotation speed and metal. Debris decays over time."
		},
		new List<string> {
			"Players: pick a player to edit, turn players on or off and set their teams. Set metal, research and their storage, base command, upgrade levels and maximums, colour and buildable ships.",
			"AI: module weights (relay, refinery, factory, research, turret) steer what it builds; processing frequency sets how often it thinks; aggressiveness, attack distance, strength ratio and ability chances steer its attacks."
		},
		new List<string> {
			"Tech capsule: pick the upgrade or ship it unlocks when a player 1 ship collects it, and whether it is already collected. Drag it to move it."
		}
	};
}
