/*
 * Models one star system: its visuals, its screen-space UI and the contest for who owns it.
 * SetStarPoint must run before Start, because Start depends on game, the radius and the centre.
 * Start spawns the star, a glow light, an ownership ring, a name label, a system circle, a hidden
 * battle alert and seven info icons. Each frame, LateUpdate keeps the UI aligned with the camera,
 * flashes the circle red during fights and fills in the icon counts. Unless the game is paused, it
 * also shifts ownershipLevel by every player's command power and, once a neutral star is fully
 * taken, hands its modules and units to the new owner. UpdateOwner then pushes the owner's colour
 * and light out to the planets and icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StarPoint : MonoBehaviour
{
    public GameController game;
    public CameraController cameraController;
    public int starNumber;
    public int player;
    public string starName;
    public Vector3 centerPoint;
    public Vector2 centerPoint2;
    public float starRadius;
    public float starDiameter;
    public float systemSize;
    public float systemSizeMagnitude;

    public Light starLight;
    public Transform ownershipRingTransform;
    public RectTransform ownershipRingRectTransform;
    public Image ownershipRingImage;
    public RectTransform starNameTextRectTransform;
    public Circle starCircle;
    public RectTransform battleAlert;
    public AlertButton battleAlertScript;
    public Image battleAlertImage;
    public GameObject selectionBox;
    public float selectionBoxPadding = 8;
    public float selectionDoubleClickTime = 0.5f;

    public Color grey = new Color(0.6f, 0.6f, 0.6f, 0.6f);

    public float selectionLastClick;
    public GameObject[] icon = new GameObject[7];
    public RectTransform[] iconRectTransform = new RectTransform[7];
    public Text[] iconText = new Text[7];
    public Button[] iconButton = new Button[7];
    public Vector3[] iconCenterPoint = new Vector3[7];
    public Vector3[] iconOffset = new Vector3[7];

    /// <summary>
    /// Ownership progress from 0 to ownershipLevelMax, held by ownershipPlayer, who can differ from
    /// player while the star is contested.
    /// </summary>
    public float ownershipLevel;
    public float ownershipLevelMax;
    public int ownershipPlayer;
    /// <summary>
    /// Battle flash timer. A value of -1 or below means no flash is running; a flash counts down
    /// from 1 to -1.
    /// </summary>
    public float alertRingTime;
    public int alertRingAttacker;

    public int modules;
    public int moduleType;
    public SolarModule solarModule;

    private void Start()
    {
        cameraController = game.cameraController;
        transform.SetParent(game.folderStars.transform);
        // The diameter is taken before the radius is clamped, so the ring keeps the full size
        // while the star's scale uses the clamped radius. A radius of 30 gives a diameter of 60
        // but a scale of 48.
        starDiameter = starRadius * 2;
        transform.position = centerPoint;

        if (starRadius > 24) { starRadius = 24; }
        transform.localScale = new Vector3(starRadius * 2, starRadius * 2, starRadius * 2);

        GameObject newStar = Instantiate(game.prefabStar);
        newStar.transform.SetParent(gameObject.transform);
        newStar.transform.position = transform.position;
        newStar.transform.localScale = new Vector3(1, 1, 1);

        GameObject newStarGlow = Instantiate(game.prefabGlow);
        newStarGlow.transform.SetParent(gameObject.transform);
        newStarGlow.transform.position = new Vector3(transform.position.x, transform.position.y, starRadius * 2 + 1);
        starLight = newStarGlow.GetComponent<Light>();
        

        GameObject newOwnershipRing = Instantiate(game.prefabOwnershipRing);
        ownershipRingTransform = newOwnershipRing.transform;
        ownershipRingTransform.SetParent(game.canvasOwnershipRings.transform);
        // This is only an initial position. LateUpdate moves the ring through cameraController
        // every frame.
        ownershipRingTransform.position = Camera.main.WorldToScreenPoint(centerPoint);
        ownershipRingImage = newOwnershipRing.GetComponent<Image>();
        ownershipRingRectTransform = newOwnershipRing.GetComponent<RectTransform>();
        UpdateOwnershipRingSize();
        UpdateOwnershipRingPlayer();

        GameObject newStarName = Instantiate(game.prefabStarName);
        Text text = newStarName.GetComponent<Text>();
        text.text = starName;
        text.transform.SetParent(game.canvasStarNames.transform);
        starNameTextRectTransform = text.rectTransform;


        GameObject newStarCircle = Instantiate<GameObject>(game.prefabCircle, transform.position, transform.rotation);
        newStarCircle.transform.localScale = new Vector3(1, 1, 1);
        newStarCircle.transform.SetParent(game.folderStars.transform);
        starCircle = newStarCircle.GetComponent<Circle>();
        starCircle.size = systemSize;
        starCircle.game = game;

        alertRingTime = -1;

        GameObject newBattleAlert = Instantiate(game.prefabBattleAlert);

        battleAlert = newBattleAlert.GetComponent<RectTransform>();
        battleAlert.transform.SetParent(game.canvasStarIcons.transform);
        // The battle alert is created inactive, and nothing in this class shows it.
        newBattleAlert.SetActive(false);
        battleAlertImage = newBattleAlert.GetComponent<Image>();

        battleAlertScript = newBattleAlert.GetComponent<AlertButton>();
        battleAlertScript.game = game;
        battleAlertScript.starNumber = starNumber;

        for (int i = 0; i <= 6; i ++)
        {
            icon[i] = Instantiate(game.prefabIcon[i]);
            icon[i].transform.SetParent(game.canvasStarIcons.transform);
            icon[i].SetActive(true);
            iconRectTransform[i] = icon[i].GetComponent<RectTransform>();
            iconText[i] = icon[i].GetComponentInChildren<Text>();
            iconButton[i] = icon[i].GetComponentInChildren<Button>();
            // The seven icons are spread evenly around the rim at angle 2πi/7, measured clockwise
            // from straight up, because sin gives x and cos gives y. Icon 0 sits at centre plus
            // (0, starRadius). iconOffset then pushes each one a further 40 screen units outward
            // in the same direction.
            iconCenterPoint[i] = centerPoint + new Vector3(Mathf.Sin((2 * Mathf.PI * i) / 7) * (starRadius), Mathf.Cos((2 * Mathf.PI * i) / 7) * (starRadius), 0);
            iconOffset[i] = new Vector3(Mathf.Sin((2 * Mathf.PI * i) / 7) * 40, Mathf.Cos((2 * Mathf.PI * i) / 7) * 40, 0);
            icon[i].GetComponent<StarIcon>().type = i;
            icon[i].GetComponent<StarIcon>().starNumber = starNumber;
            icon[i].GetComponent<StarIcon>().game = game;
        }


        // UpdateOwner runs last because it needs starLight and iconButton, which are assigned
        // above.
        UpdateOwner();
    }

    public void SetStarPoint(GameController g, int starnumber, int playernumber, Vector3 centerpoint, float starradius, float systemsize,
        int ownershiplevelmax)
    {
        game = g;
        starNumber = starnumber;
        player = playernumber;
        centerPoint = centerpoint;
        centerPoint2 = new Vector2(centerpoint.x, centerpoint.y);
        starRadius = starradius;
        systemSize = systemsize;
        // The size is also stored squared, which allows a comparison against a squared distance.
        systemSizeMagnitude = systemsize * systemsize;
        ownershipLevelMax = ownershiplevelmax;
        // The star begins fully held by its starting player.
        ownershipLevel = ownershipLevelMax;
        ownershipPlayer = player;
    }



    private void LateUpdate()
    {
        if (game.debugMode == 1) { CodeProfiler.Begin("Star"); }

        ownershipRingTransform.position = cameraController.WorldToScreenPoint(centerPoint);
        // The ring follows the star's unclamped diameter plus 5 units, divided by the camera's
        // gameUnitToPixel factor.
        float size = (starDiameter + 5) / cameraController.gameUnitToPixel;
        ownershipRingRectTransform.sizeDelta = new Vector2(size, size);

        starNameTextRectTransform.position = cameraController.WorldToScreenPoint(centerPoint + new Vector3(0, -starRadius * 1.75f, 0));
        starNameTextRectTransform.gameObject.SetActive(!game.persistData.hideStarDisplay);

        // A new flash can start only once the last one has run out. It picks the first player,
        // from 0 upward, who is on another team and has units here; setting i to game.players ends
        // the search.
        if (alertRingTime <= -1)
        {
            if (game.starPlayerTeamEnemies[starNumber, player] > 0)
            {
                for (int i = 0; i <= game.players; i++)
                {
                    if (game.playerTeam[i] != game.playerTeam[player] && game.starPlayerUnits[starNumber,i].Count > 0)
                    {
                        alertRingAttacker = i;
                        i = game.players;
                        alertRingTime = 1;
                    }
                }
            }
            else
            {
                alertRingTime = -1;
            }
        }

        bool circleChange = cameraController.zoomChanged;
        if (alertRingTime > -1 && game.persistData.battleAlerts)
        {
            // Dividing by timeScale makes the flash run at real-time speed rather than game speed.
            alertRingTime -= Time.deltaTime / Time.timeScale;
            if (alertRingTime > 0)
            {
                // Alpha rises from 0.5 to 1 while the timer runs 1 to 0, then falls back from 1 to
                // 0.5 while it runs 0 to -1. Timers of 0.5 and -0.5 both give 0.75.
                starCircle.lineColor = new Color(1, 0, 0, 1 - alertRingTime/2);
                circleChange = true;
            }
            else if (alertRingTime > -1)
            {
                starCircle.lineColor = new Color(1, 0, 0, 1 + alertRingTime/2);
                circleChange = true;
            }
        }
        else
        {
            // Outside a flash, or with battle alerts off, the circle goes back to grey, but only
            // once, to avoid re-rendering every frame.
            if (starCircle.lineColor != grey)
            {
                starCircle.lineColor = grey;
                circleChange = true;
            }
        }
        // The circle is rebuilt only when its colour changed or the zoom changed.
        if (circleChange == true)
        {
            starCircle.RenderCircle();
        }

        if ((game.cameraController.cameraAtMaxZoom == true || game.cameraController.zoom >= 750.0f) && game.persistData.hideStarDisplay == false)
        {
            for (int i = 0; i <= 6; i++)
            {
                icon[i].SetActive(true);
                iconRectTransform[i].position = cameraController.WorldToScreenPoint(iconCenterPoint[i]) + iconOffset[i];
            }
            iconText[0].text = game.starPlanets[starNumber].ToString();
            // Harvesters are taken off the enemy count when the star is not player 1's, and off
            // player 1's unit count when it is.
            iconText[1].text = (game.starPlayerEnemies[starNumber, 1] - ((player == 1) ? 0 : game.starHarvesters[starNumber])).ToString();
            iconText[2].text = game.starDefense[starNumber].ToString();
            iconText[3].text = game.starFactory[starNumber].ToString();
            iconText[4].text = game.starEconomy[starNumber].ToString();
            iconText[5].text = game.starOpenModules[starNumber].ToString();
            iconText[6].text = (game.starPlayerUnits[starNumber, 1].Count - ((player == 1) ? game.starHarvesters[starNumber] : 0)).ToString();
        }
        else
        {
            for (int i = 0; i <= 6; i++)
            {
                icon[i].SetActive(false);
            }
        }

        // When paused, the UI above still follows the camera, but target timing and ownership stop
        // changing.
        if (game.paused == true)
        {
            if (game.debugMode == 1) { CodeProfiler.End("Star"); }
            return;
        }

        game.starTargetDelay[starNumber] -= Time.deltaTime;

        // Ownership is contested only where game.systemModules is 0 or the star is neutral.
        if (game.systemModules[starNumber] == 0 || player == 0)
        {
            int possibleOwnershipPlayer = ownershipPlayer;

            for (int i = 1; i <= game.players; i++)
            {
                // Allies of the current leader raise the level and everyone else lowers it. When
                // the level goes below zero, it is mirrored and that player becomes the leader,
                // and later players in the loop are measured against the new leader's team. With
                // dt 0.5 and an enemy command of 1, power is 10, so a level of 5 becomes -5, then
                // 5 for the enemy.
                float commandPower = game.starPlayerCommand[starNumber, i] * Time.deltaTime * 20;

                if (game.playerTeam[i] == game.playerTeam[possibleOwnershipPlayer])
                {
                    ownershipLevel += commandPower;
                }
                else
                {
                    ownershipLevel -= commandPower;
                }
                if (ownershipLevel < 0) 
                {
                    ownershipLevel *= -1;
                    possibleOwnershipPlayer = i;
                }
            }
            
            UpdateOwnershipRingSize();

            if (possibleOwnershipPlayer != ownershipPlayer)
            {
                // The capture message is raised only when player 1 loses the ring to someone else.
                if (ownershipPlayer == 1 && possibleOwnershipPlayer != 1)
                {
                    game.AddAlert(starName + " has been captured", Color.red, 10);
                }

                ownershipPlayer = possibleOwnershipPlayer;
                UpdateOwnershipRingPlayer();
            }

            // A held star whose level drops below max falls neutral at once.
            if (ownershipLevel < ownershipLevelMax)
            {
                if(player != 0)
                {                    
                    player = 0;
                    UpdateOwner();
                }
            }
            else if (ownershipLevel >=  ownershipLevelMax && player == 0)
            {
                ownershipLevel = ownershipLevelMax;

                if (player == 0)
                {
                    foreach (int p in game.starPlanetsList[starNumber])
                    {
                        for (int m = game.planets[p].moduleIndexStart; m <= game.planets[p].moduleIndexEnd; m++)
                        {
                            if (game.moduleActive[m])
                            {
                                // Stats are removed before the owner changes and added back after,
                                // so totals move from the old owner to the new one. Production is
                                // reset as well.
                                game.modules[m].RemoveModuleStats();
                                game.modules[m].player = possibleOwnershipPlayer;
                                game.modules[m].UpdateColor();
                                game.modules[m].AddModuleStats();
                                if (game.modules[m].shieldRadius > 0)
                                {
                                    game.modules[m].shield.GetComponent<Renderer>().material.color = game.color[possibleOwnershipPlayer];
                                }
                                if (game.modules[m].buildUnit > 0)
                                {
                                    game.modules[m].UpdateUnitProduction(-1);
                                }
                            }
                        }
                    }
                    if (game.stars[starNumber].modules > 0)
                    {
                        game.stars[starNumber].solarModule.RemoveModuleStats();
                        game.stars[starNumber].solarModule.player = possibleOwnershipPlayer;
                        game.stars[starNumber].solarModule.UpdateColor();
                        game.stars[starNumber].solarModule.AddModuleStats();
                        if (game.stars[starNumber].solarModule.shieldRadius > 0)
                        {
                            game.stars[starNumber].solarModule.shield.GetComponent<Renderer>().material.color = game.color[possibleOwnershipPlayer];
                        }
                    }

                    // player is still 0 here, so these are the neutral units present. The ids are
                    // copied into a set before UpdatePlayer runs, so the updates walk a fixed
                    // snapshot rather than the live per-star collection.
                    HashSet<int> unitsToUpdate = new HashSet<int>();
                    foreach (int s in game.starPlayerUnits[starNumber, player])
                    {
                        if (game.playerUnitActive[player,s] && game.playerUnits[player, s].unitType == 0)
                        {
                            unitsToUpdate.Add(s);
                        }
                    }
                    foreach (int u in unitsToUpdate)
                    {
                        game.playerUnits[player, u].UpdatePlayer(possibleOwnershipPlayer);
                    }

                    game.gameAI.UpdateStats();
                    game.UpdateResourceDisplay();
                    game.UpdateDisplay();

                    // This second pass catches the remaining neutral units, skipping any that are
                    // already inactive.
                    HashSet<int> unitsToRemove = new HashSet<int>();
                    foreach (int s in game.starPlayerUnits[starNumber, player])
                    {
                        unitsToRemove.Add(s);
                    }

                    foreach (int r in unitsToRemove)
                    {
                        if (game.playerUnitActive[player, r] == true)
                        {
                            game.playerUnits[player, r].UpdatePlayer(possibleOwnershipPlayer);
                        }
                    }
                }

                // The owner changes only after the transfer, because the loops above index by the
                // old owner, 0.
                player = possibleOwnershipPlayer;
                UpdateOwner();
            }
            else if (ownershipLevel >= ownershipLevelMax)
            {
                ownershipLevel = ownershipLevelMax;
            }
        }

        if (game.debugMode == 1) { CodeProfiler.End("Star"); }
    }

    public void AddSelectionBox()
    {
        selectionBox = Instantiate(game.prefabSelectionBox, transform.position, game.prefabSelectionBox.transform.rotation);
        // The box is the star's clamped diameter plus padding. Parenting it makes it follow the
        // star.
        selectionBox.transform.localScale = new Vector3(starRadius * 2 + selectionBoxPadding, starRadius * 2 + selectionBoxPadding, starRadius * 2 + selectionBoxPadding);
        selectionBox.transform.SetParent(gameObject.transform);
    }
    public void UpdateOwner()
    {
        float range;
        float intensity;

        // A neutral star gives no light. An owned star gets range 200 and intensity 8, and its
        // planets receive the same values.
        if (player == 0)
        {
            starLight.color = game.color[player];
            starLight.range = 0;
            starLight.intensity = 0;
            range = 0;
            intensity = 0;
        }
        else
        {
            starLight.color = game.color[player];
            starLight.range = 200;
            starLight.intensity = 8;
            range = 200;
            intensity = 8;
        }

        for (int p = 0; p < game.planetCount; p++)
        {
            if (game.planets[p].starNumber == starNumber)
            {
                game.planets[p].UpdateOwner(player, range, intensity);
            }
        }
        // Any target chosen earlier is cleared, because the owner changed.
        game.starTarget[starNumber] = -1;
        game.starTargetLane[starNumber] = -1;
        iconButton[0].image.color = game.color[player];
        // Only icons 0 and 2 to 5 take the owner's colour. Icons 1 and 6 keep their own.
        for (int i = 2; i <= 5; i++)
        {
            iconButton[i].image.color = game.color[player];
        }
    }

    public void UpdateOwnershipRingSize()
    {
        // A fully held star shows an empty ring. Otherwise the fill is the held fraction, so 30 of
        // 60 gives 0.5.
        if (ownershipLevel >= ownershipLevelMax)
        {
            ownershipRingImage.fillAmount = 0.0f;
        }
        else
        {
            ownershipRingImage.fillAmount = ownershipLevel / ownershipLevelMax;
        }
    }

    public void UpdateOwnershipRingPlayer()
    {
        ownershipRingImage.color = game.color[ownershipPlayer];
    }

    public void AddModule(int type, bool startbuilding)
    {
        moduleType = type;
        GameObject newModule = Instantiate(game.prefabModule[type]);
        solarModule = newModule.GetComponent<SolarModule>();
        newModule.transform.SetParent(game.folderStars.transform);
        // The module is sized to the star's clamped diameter and placed 40 units along -z from the
        // centre.
        newModule.transform.localScale = Vector3.one * starRadius *2;
        newModule.transform.position = centerPoint + new Vector3(0, 0, -40);
        solarModule.player = player;
        solarModule.game = game;
        solarModule.starNumber = starNumber;
        solarModule.star = this;
        // modules counts how many were added, but solarModule keeps only the latest one, which is
        // the one a capture transfers.
        modules += 1;
        if (startbuilding)
        {
            solarModule.StartBuilding();
        }
    }

}
