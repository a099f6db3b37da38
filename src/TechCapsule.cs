/*
 * Represents a collectible tech reward at a star. While it is uncollected and the game is not
 * paused, it spins and checks player 1's units at that star. The first unit within
 * selectionBoxPadding of it collects it: the capsule is hidden, an alert is raised, and either an
 * upgrade cap is raised or a unit type is unlocked.
 */
using UnityEngine;

public class TechCapsule : MonoBehaviour {

    public int starNumber;
    public Vector3 centerPoint;
    public Vector2 centerPoint2;
    public bool collected;
    public int techType;
    public int techID;

    public GameController game;
    public float distanceMagnitude;

    public GameObject selectionBox;
    public float selectionBoxPadding = 5;

    public void Start ()
    {
        // The padding is stored squared so it can be compared with SqrMagnitude without a square
        // root. A padding of 5 gives 25, which means within 5 units.
        distanceMagnitude = selectionBoxPadding * selectionBoxPadding;
        // A capsule that is already flagged as collected when Start runs is hidden straight away.
        gameObject.SetActive(!collected);
    }
    
    // Update is called once per frame
    public void Update ()
    {
	    if (collected == false && game.paused == false)
        {
            transform.Rotate(0, 0, Time.deltaTime * 10);
            if (game.starPlayerUnits[starNumber,1].Count > 0)
            {
                foreach (int u in game.starPlayerUnits[starNumber, 1])
                {
                    if (Vector2.SqrMagnitude(centerPoint2 - game.playerUnits[1, u].centerPoint2) < distanceMagnitude)
                    {
                        collected = true;
                        game.AddAlert(GetTechName() + " Collected!", Color.green, 10);
                        gameObject.SetActive(!collected);

                        // Types above 5 raise the cap up to 10, and types 1 to 5 up to 4. Zero or
                        // negative types unlock the unit at index -techType, so -3 unlocks unit 3.
                        if (techType > 5)
                        {
                            game.upgradeMaxLevel[techType, 1] = Mathf.Clamp(game.upgradeMaxLevel[techType, 1] + 1, 0, 10);
                        }
                        else if (techType > 0)
                        {
                            game.upgradeMaxLevel[techType,1] = Mathf.Clamp(game.upgradeMaxLevel[techType,1] + 1, 0, 4);
                        }
                        else if (techType <= 0)
                        {
                            game.unitBuildable[1, -techType] = true;
                        }
                        // Stopping at the first collecting unit makes sure the reward is granted
                        // once.
                        break;
                    }
                }
            }
        }
    }

    public void AddSelectionBox()
    {
        selectionBox = Instantiate(game.prefabSelectionBox, transform.position, game.prefabSelectionBox.transform.rotation);
        // The box is moved one unit along -z from the capsule, and its rotation is copied so it
        // matches the current spin.
        selectionBox.transform.position -= new Vector3(0, 0, 1);
        selectionBox.transform.localScale = new Vector3(selectionBoxPadding, selectionBoxPadding, selectionBoxPadding);
        selectionBox.transform.SetParent(gameObject.transform);
        selectionBox.transform.rotation = transform.rotation;
    }

    public string GetTechName()
    {
        string name;
        // The name branches match the rewards: positive types are upgrades, and zero or negative
        // types name the unit at index -techType.
        if (techType > 0)
        {
            name = game.upgradeNames[techType] + " Tech Upgrade";
        }
        else
        {
            name = game.unitName[-techType] + " Tech";
        }
        return name;
    }
}
