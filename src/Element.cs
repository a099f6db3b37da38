/*
 * Holds one event element: an ID into the GameController's element tables, plus ten slots each of
 * int, string, float, Vector2 and bool values. GetDescription reads the controller's per-element
 * variable tables to render every stored variable as "name: value" pairs. GetObjectiveDescription
 * switches on the ID to build a readable objective sentence from fixed slots. It checks player,
 * star, planet, event and type indexes against the controller's counts, and returns a "#...#"
 * marker string when a check fails. Both methods dereference game, so it must be assigned first;
 * Event.AddElement does this when it creates an element.
 */
using UnityEngine;
using System.Collections.Generic;

public class Element
{
    /// <summary>
    /// Shared controller that supplies the variable tables, name lists and counts read by both
    /// description methods.
    /// </summary>
    public GameController game;

    //Basic
    public string elementName;
    /// <summary>
    /// Indexes the controller's per-element tables (elementVarName, elementVarType,
    /// elementVarIndex) and selects the case in GetObjectiveDescription.
    /// </summary>
    public int elementID;
    /// <summary>
    /// Category string; Event.AddElement matches it against game.elementType when choosing the ID.
    /// </summary>
    public string type;

    //Custom
    public int[] vInt = new int[10];
    public string[] vString = new string[10];
    public float[] vFloat = new float[10];
    public Vector2[] vVector2 = new Vector2[10];
    public bool[] vBool = new bool[10];

    /// <summary>
    /// Walks the variable names listed for this element ID and appends each one's current value.
    /// For example, the names Player (type I, slot 0) and Time (type F, slot 0) with vInt[0] = 2
    /// give "Player: 2; Time: " followed by the formatted time. An element with no listed variables
    /// returns an empty string.
    /// </summary>
    public string GetDescription()
    {
        //List all variables in this elements
        string s = string.Empty;
        // foreach yields only the name, so i keeps the position in the parallel elementVarType and
        // elementVarIndex lists.
        int i = 0;
        foreach(string name in game.elementVarName[elementID])
        {
            // The separator goes before every entry except the first, so the result has no leading
            // "; ".
            if (s != string.Empty) s += "; ";
            s += name + ": ";
            // The type code picks the slot array and elementVarIndex picks the slot within it. A
            // code other than I, F, S, V or B appends nothing after "name: ".
            if (game.elementVarType[elementID][i] == "I") s += vInt[game.elementVarIndex[elementID][i]].ToString();
            else if (game.elementVarType[elementID][i] == "F")
            {
                // A float variable named exactly "Time" is formatted with GetTimeDisplay in "Full"
                // mode; any other float uses its plain ToString.
                if (game.elementVarName[elementID][i] == "Time") s += game.persistData.GetTimeDisplay(vFloat[game.elementVarIndex[elementID][i]], "Full");
                else s += vFloat[game.elementVarIndex[elementID][i]].ToString();
            }
            else if (game.elementVarType[elementID][i] == "S") s += vString[game.elementVarIndex[elementID][i]];
            else if (game.elementVarType[elementID][i] == "V") s += vVector2[game.elementVarIndex[elementID][i]].x.ToString () + "," + vVector2[game.elementVarIndex[elementID][i]].y.ToString();
            else if (game.elementVarType[elementID][i] == "B") s += vBool[game.elementVarIndex[elementID][i]].ToString();

            // Advances the index so the type and slot lookups stay in step with the next name.
            i++;
        }
        return s;
    }

    /// <summary>
    /// Builds a sentence from the fixed slots for this element ID. In the player cases vInt[0] is
    /// the player, and the range check accepts 0 through game.players inclusive. Player 1 gets an
    /// imperative phrase addressed to the reader; any other player gets a third-person phrase
    /// naming the player. IDs with no case fall through to a generic marker.
    /// </summary>
    public string GetObjectiveDescription()
    {
        // These are reused as scratch values across cases. id holds an event or planet ID.
        int player;
        int id;
        switch (elementID)
        {
            case 0:
                id = vInt[0];
                // Event IDs are zero-based indexes into game.events, so the upper bound is
                // exclusive. Player IDs, by contrast, use an inclusive bound.
                if (id < 0 || id >= game.events.Count) return "#Invalid EventID#";
                return "Event " + id + " is completed";
            case 1:
                return (vBool[0] ? "Pause" : "Unpause") + " the game";
            case 2:
                player = vInt[0];
                // For example, vInt[0] = 2 and vInt[1] = 3 give "Player 2 uses at least 3
                // command", while vInt[0] = 1 gives "Use at least 3 command".
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Use at least " + vInt[1] + " command";
                return "Player " + vInt[0] + " uses at least " + vInt[1] + " command";
            case 3:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Use at most " + vInt[1] + " command";
                return "Player " + vInt[0] + " uses at most " + vInt[1] + " command";
            case 4:
                id = vInt[0];
                // The planet ID must be below game.planetCount. vBool[0] chooses between the
                // destroy wording and the not-destroyed wording.
                if (id < 0 || id >= game.planetCount) return "#Invalid PlanetID#";
                if (vBool[0]) return "Destroy planet " + vInt[0];
                return "Planet " + vInt[0] + " is not destoyed";
            case 5:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Capture " + vInt[1] + " star systems";
                return "Player " + vInt[0] + " captures " + vInt[1] + " star systems";
            case 6:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                // The star ID in vInt[1] must be below game.starCount, because it indexes
                // game.stars to fetch starName.
                if (vInt[1] < 0 || vInt[1] >= game.starCount) return "#Invalid StarID#";
                if (player == 1) return "Capture the " + game.stars[vInt[1]].starName + " star system";
                return "Player " + vInt[0] + " captures the " + game.stars[vInt[1]].starName + " star system";
            case 7:
                return (vBool[0] ? "Show" : "Close") + " dialogue";
            case 8:
                return "Survive " + game.persistData.GetTimeDisplay(vFloat[0], "Full");
            case 9:
                return "Change the camera zoom";
            case 10:
                return "Change the camera position";
            case 11:
                // The plural "s" is added for every count except exactly 1, so a count of 0 reads
                // "Select 0 stars".
                return "Select " + vInt[0] + " star" + (vInt[0] == 1 ? string.Empty : "s");
            case 12:
                return "Select " + vInt[0] + " planet" + (vInt[0] == 1 ? string.Empty : "s");
            case 13:
                return "Select " + vInt[0] + " module" + (vInt[0] == 1 ? string.Empty : "s");
            case 14:
                return "Select " + vInt[0] + " ship" + (vInt[0] == 1 ? string.Empty : "s");
            case 15:
                // vInt[1] chooses the noun: 0 is asteroid, 1 is moon, 2 is debris, and any other
                // value gives an error marker. For example, vInt[0] = 2 and vInt[1] = 1 give
                // "Select 2 moons".
                return "Select " + vInt[0] + " " + (vInt[1] == 0 ? "asteroid" : vInt[1] == 1 ? "moon" : vInt[1] == 2 ? "debris" : "#Error - Type#") + (vInt[0] == 1 ? string.Empty : "s");
            case 16:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Move " + vInt[1] + " ships";
                return "Player " + vInt[0] + " moves " + vInt[1] + " ships";
            case 17:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Move " + vInt[1] + " ships into a star lane";
                return "Player " + vInt[0] + " moves " + vInt[1] + " ships into a star lane";
            case 18:
                // Timer indexes 0 through 9 are accepted, and the time must not be negative.
                if (vInt[0] < 0 || vInt[0] > 9) return "#Invalid timer#";
                if (vFloat[0] < 0) return "#Invalid time#";
                return "Timer " + vInt[0] + " reaches " + game.persistData.GetTimeDisplay(vFloat[0], "Full");
            case 19:
                if (vInt[0] < 0 || vInt[0] > 9) return "#Invalid timer#";
                if (vFloat[0] < 0) return "#Invalid time#";
                return "Timer " + vInt[0] + " is at least " + game.persistData.GetTimeDisplay(vFloat[0], "Full");
            case 20:
                return "Press key: " + vString[0];
            case 21:
                return "Start the map";
            case 22:
                return "Move the camera";
            case 23:
                return "Zoom the camera";
            case 24:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[1] < 0 || vInt[1] >= game.starCount) return "#Invalid StarID#";
                // Slot layout for this case: vInt[0] is the player, vInt[1] the star and vInt[2]
                // the ship count.
                if (vInt[0] == 1) return "Bring at least " + vInt[2] + " ships to the " + game.stars[vInt[1]].starName + " system";
                return "Player " + vInt[0] + " brings at least " + vInt[2] + " ships to the " + game.stars[vInt[1]].starName + " system";
            case 25:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[1] < 0 || vInt[1] >= game.starCount) return "#Invalid StarID#";
                // This case adds vInt[3] as a ship type, bounded by game.units. The unit name is
                // pluralised by appending "s".
                if (vInt[3] < 0 || vInt[3] >= game.units) return "#Invalid Ship Type#";
                if (vInt[0] == 1) return "Bring at least " + vInt[2] + " " + game.unitName[vInt[3]] + "s to the " + game.stars[vInt[1]].starName + " system";
                return "Player " + vInt[0] + " brings at least " + vInt[2] + " " + game.unitName[vInt[3]] + "s to the " + game.stars[vInt[1]].starName + " system";
            case 26:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[1] < 0 || vInt[1] >= game.starCount) return "#Invalid StarID#";
                if (vInt[0] == 1) return "Bring at most " + vInt[2] + " ships to the " + game.stars[vInt[1]].starName + " system";
                return "Player " + vInt[0] + " brings at most " + vInt[2] + " ships to the " + game.stars[vInt[1]].starName + " system";
            case 27:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[1] < 0 || vInt[1] >= game.starCount) return "#Invalid StarID#";
                if (vInt[3] < 0 || vInt[3] >= game.units) return "#Invalid Ship Type#";
                if (vInt[0] == 1) return "Bring at most " + vInt[2] + " " + game.unitName[vInt[3]] + "s to the " + game.stars[vInt[1]].starName + " system";
                return "Player " + vInt[0] + " brings at most " + vInt[2] + " " + game.unitName[vInt[3]] + "s to the " + game.stars[vInt[1]].starName + " system";
            case 28:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Collect " + vInt[1] + " metal";
                return "Player " + vInt[0] + " collects " + vInt[1] + " metal";
            case 29:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Collect " + vInt[1] + " metal";
                return "Player " + vInt[0] + " collects " + vInt[1] + " metal";
            case 30:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Collect " + vInt[1] + " research";
                return "Player " + vInt[0] + " collects " + vInt[1] + " research";
            case 31:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (player == 1) return "Collect " + vInt[1] + " research";
                return "Player " + vInt[0] + " collects " + vInt[1] + " research";
            case 32:
                return "End the game";
            case 33:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                // The module type must be 1 through 20 because it indexes moduleName. An "s" is
                // added only when vInt[2] is above 1, so counts of 0 and 1 both read "module".
                if (vInt[1] < 1 || vInt[1] > 20) return "#Invalid ModuleType#";
                if (player == 1) return "Start building " + vInt[2] + " " + game.moduleName[vInt[1]] + " module" + (vInt[2] > 1 ? "s" : string.Empty);
                return "Player " + vInt[0] + " starts building " + vInt[2] + " " + game.moduleName[vInt[1]] + " module" + (vInt[2] > 1 ? "s" : string.Empty);
            case 34:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                if (vInt[1] < 1 || vInt[1] > 20) return "#Invalid ModuleType#";
                if (player == 1) return "Building " + vInt[2] + " " + game.moduleName[vInt[1]] + " module" + (vInt[2] > 1 ? "s" : string.Empty);
                return "Player " + vInt[0] + " builds " + vInt[2] + " " + game.moduleName[vInt[1]] + " module" + (vInt[2] > 1 ? "s" : string.Empty);
            case 35:
                // The capsule index must be below the length of game.techCapsules.
                if (vInt[0] < 0 || vInt[0] >= game.techCapsules.Count) return "#Invalid TechCapsuleID#";
                // The sign of techType chooses the name table. Positive values index upgradeNames,
                // and zero or negative values are negated to index unitName, so -3 reads
                // unitName[3].
                int type = game.techCapsules[vInt[0]].techType;
                if (type > 0) return "Collect the " + game.upgradeNames[type] + " tech capsule";
                return "Collect the " + game.unitName[-type] + " tech capsule";
            case 36:
                player = vInt[0];
                if (player < 0 || player > game.players) return "#Invalid Player#";
                // The upgrade ID must be 1 through 15 because it indexes upgradeNames, and vInt[2]
                // is the target level.
                if (vInt[1] < 1 || vInt[1] > 15) return "#Invalid UpgradeID#";
                if (player == 1) return "Upgrade " + game.upgradeNames[vInt[1]] + " to level " + vInt[2];
                return "Player " + vInt[0] + " upgrades " + game.upgradeNames[vInt[1]] + " to level " + vInt[2];
            case 37:
                id = vInt[0];
                if (id < 0 || id >= game.events.Count) return "#Invalid EventID#";
                return "Event " + id + " is not completed";
            case 38:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[0] == 1) return "Build at least " + vInt[1] + " ships";
                return "Player " + vInt[0] + " builds at least " + vInt[1] + " ships";
            case 39:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                // In this case the ship type is in vInt[2], not vInt[3] as in cases 25 and 27.
                if (vInt[2] < 0 || vInt[2] >= game.units) return "#Invalid Ship Type#";
                if (vInt[0] == 1) return "Build at least " + vInt[1] + " " + game.unitName[vInt[2]] + "s";
                return  "Player " + vInt[0] + " builds at least " + vInt[1] + " " + game.unitName[vInt[2]] + "s";
            case 40:
                return (vBool[0] ? "Show" : "Close") + " the upgrade panel";
            case 41:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[0] == 1) return "Control at most " + vInt[1] + " ships";
                // A zero limit is reworded as destroying all enemy ships, but only for players
                // other than 1. Player 1 always gets the "Control at most" form, even when the
                // limit is 0.
                if (vInt[1] == 0) return "Destroy all enemy ships";
                return "Player " + vInt[0] + " controls at most " + vInt[1] + " ships";
            case 42:
                if (vInt[0] < 0 || vInt[0] > game.players) return "#Invalid Player#";
                if (vInt[2] < 0 || vInt[2] >= game.units) return "#Invalid Ship Type#";
                if (vInt[0] == 1) return "Control at most " + vInt[1] + " " + game.unitName[vInt[2]] + "s";
                if (vInt[1] == 0) return "Destroy all enemy " + game.unitName[vInt[2]] + "s";
                return "Player " + vInt[0] + " controls at most " + vInt[1] + " " + game.unitName[vInt[2]] + "s";
            case 43:
                return "Destroy all enemies";
            case 49:
                return (vBool[0] ? "Show" : "Close") + " the Autobuild panel";
        }
        // Reached for every ID without a case, such as 44 to 48, anything above 49, and negative
        // IDs.
        return "#Description not available#";
    }
}
