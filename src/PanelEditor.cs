/*
 * Holds the state of an editor and the scene references to its UI controls, grouped by the kind of
 * object being edited: game settings, stars, star modules, planets, modules, units, moons,
 * asteroids, rings, debris, players, tech, and events with their triggers and actions. Nearly
 * every member is a public field, so Unity serializes it and fills it from the Inspector. Start
 * runs once, before the component's first frame update, and puts the editor into its closed
 * starting state. In that state the panel is hidden, section 0 and page 1 are selected, each
 * section's tab and help page are reset, and the confirmation and events panels are hidden.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour
{
    public GameController game;

    public Text editorTitle;
    /// <summary>
    /// Start sets this to 0 and editorPage to 1, whatever value the Inspector holds.
    /// </summary>
    public int editorSection;
    public int editorPage;
    /// <summary>
    /// Holds one entry per section. Start fills it with i * 10 + 1: section 0 gets 1, section 3
    /// gets 31 and section 10 gets 101, so each section starts on the first number of its own block
    /// of ten. Because the field is public and serialized, the Inspector's saved array replaces
    /// this 11-element one, and Start writes indexes 0 to 10 of whatever array is there.
    /// </summary>
    public int[] editorTab = new int[11];
    /// <summary>
    /// Each section's help page is set back to 0 in Start, in the same loop as editorTab.
    /// </summary>
    public int[] editorHelpPage = new int[11];

    public int i, ip;

    public Text errorText;
    public float errorTimer;

    /// <summary>
    /// These three arrays are declared with 100 slots each. As public fields, their sizes can also
    /// be changed by the Inspector's saved data.
    /// </summary>
    public GameObject[] pages = new GameObject[100];
    public Image[] navigationButtons = new Image[100];
    public string[] pageNames = new string[100];

    public GameObject mapBorder;
    public RectTransform mapBorderRectTransform;
    public GameObject mapBorderPrefab;

    public Text[] helpText;

    /// <summary>
    /// Unity does not serialize private fields like these two, so the initializers always apply.
    /// Start then assigns the same 50 and 10 again, so a change to either value has to be made in
    /// both places.
    /// </summary>
    private float systemSpacing = 50;
    private float planetSpacing = 10;

    public bool movingEvents;
    public Vector3 eventsOffsetStart = Vector3.zero;

    public Text gameLabelWidth;
    public Text gameLabelHeight;
    public Slider gameWidth;
    public Slider gameHeight;
    public Dropdown gameBackground;
    public Toggle gameAutobuildAvailable;
    public Toggle settingVerifyActions;
    public Dropdown settingNewUnitType;
    public Text settingLabelSystemSize;
    public Text settingLabelPlanets;
    public Slider settingSystemSize;
    public Slider settingPlanets;
    public Toggle settingAsteroidBelts;
    public Toggle settingRings;
    public Toggle settingMoons;

    public Text starID;
    public Text starLabelRadius;
    public Text starLabelSystemSize;
    public Text starLabelOwnershipLevelMax;
    public Text starLabelOwnershipLevel;
    public InputField starName;
    public Dropdown starPlayer;
    public Slider starRadius;
    public Slider starSystemSize;
    public Slider starOwnershipLevelMax;
    public Slider starOwnershipLevel;
    public Dropdown starOwnershipPlayer;

    public Text smoduleLabelHealth;
    public Text smoduleLabelShield;
    public Text smoduleLabelBuildUnitProgress;
    public Dropdown smoduleType;
    public Slider smoduleHealth;
    public Slider smoduleShield;
    public Dropdown smoduleBuildUnit;
    public Slider smoduleBuildUnitProgress;

    public Text planetLabelID;
    public Text planetLabelRadius;
    public Text planetLabelRotation;
    public Text planetLabelRotationSpeed;
    public Text planetLabelBonusAmount;
    public InputField planetName;
    public Dropdown planetType;
    public Slider planetRadius;
    public Slider planetRotation;
    public Slider planetRotationSpeed;
    public Dropdown planetBonusType;
    public Slider planetBonusAmount;
    public Toggle planetDestroyed;

    public Text moduleLabelID;
    public Text moduleLabelLevel;
    public Text moduleLabelHealth;
    public Text moduleLabelShield;
    public Text moduleLabelBuildUnitProgress;
    public Dropdown moduleType;
    public Slider moduleLevel;
    public Slider moduleHealth;
    public Slider moduleShield;
    public Dropdown moduleBuildUnit;
    public Slider moduleBuildUnitProgress;

    public Text unitLabelHealth;
    public Text unitLabelShield;
    public Text unitLabelRotation;
    public Text unitLabelAbilityCooldown;
    public Dropdown unitType;
    public Dropdown unitPlayer;
    public Slider unitHealth;
    public Slider unitShield;
    public Slider unitRotation;
    public Dropdown unitBehavior;
    public Dropdown unitFormation;
    public Slider unitAbilityCooldown;

    public Text moonLabelID;
    public Text moonLabelOrbitDistance;
    public Text moonLabelOrbitSpeed;
    public Text moonLabelRotationSpeed;
    public Text moonLabelMetal;
    public Text moonLabelColorR;
    public Text moonLabelColorG;
    public Text moonLabelColorB;
    public Slider moonOrbitDistance;
    public Slider moonOrbitSpeed;
    public Slider moonRotationSpeed;
    public Slider moonMetal;
    public Slider moonColorR;
    public Slider moonColorG;
    public Slider moonColorB;

    public Text asteroidLabelID;
    public Text asteroidLabelOrbitDistance;
    public Text asteroidLabelOrbitSpeed;
    public Text asteroidLabelRotationSpeed;
    public Text asteroidLabelMetal;
    public Slider asteroidOrbitDistance;
    public Slider asteroidOrbitSpeed;
    public Slider asteroidRotationSpeed;
    public Slider asteroidMetal;

    public Text ringLabelID;
    public Text ringLabelOrbitDistance;
    public Text ringLabelOrbitSpeed;
    public Text ringLabelRotationSpeed;
    public Text ringLabelMetal;
    public Text ringLabelAsteroids;
    public Text ringLabelThickness;
    public Slider ringOrbitDistance;
    public Slider ringOrbitSpeed;
    public Slider ringRotationSpeed;
    public Slider ringMetal;
    public Slider ringAsteroids;
    public Slider ringThickness;

    public Text debrisLabelID;
    public Text debrisLabelVelocityX;
    public Text debrisLabelVelocityY;
    public Text debrisLabelRotationSpeed;
    public Text debrisLabelMetal;
    public Slider debrisVelocityX;
    public Slider debrisVelocityY;
    public Slider debrisRotationSpeed;
    public Slider debrisMetal;
    public int lastDebriAdded;

    public Text[] playerLabel;
    public Button[] playerEdit;
    public Toggle[] playerActive;
    public Dropdown[] playerTeam;
    public Text playerLabelDisplay;
    public Text playerLabelBaseMetalStorage;
    public Text playerLabelMetal;
    public Text playerLabelBaseResearchStorage;
    public Text playerLabelResearch;
    public Text playerLabelBaseCommand;
    public Text playerLabelRelayModules;
    public Text playerLabelRefineryModules;
    public Text playerLabelFactoryModules;
    public Text playerLabelResearchModules;
    public Text playerLabelTurretModules;
    public Text playerLabelProcessingFrequency;
    public Text playerLabelProcessingTimeRemaining;
    public Text playerLabelAggressiveness;
    public Text playerLabelSystemAttackDistance;
    public Text playerLabelStrengthRatio;
    public Text playerLabelAbilityCheckChance;
    public Text playerLabelAbilityUsageChance;
    public Slider playerBaseMetalStorage;
    public Slider playerMetal;
    public Slider playerBaseResearchStorage;
    public Slider playerResearch;
    public Slider playerBaseCommand;
    public Slider playerRelayModules;
    public Slider playerRefineryModules;
    public Slider playerFactoryModules;
    public Slider playerResearchModules;
    public Slider playerTurretModules;
    public Slider playerProcessingFrequency;
    public Slider playerProcessingTimeRemaining;
    public Slider playerAggressiveness;
    public Slider playerSystemAttackDistance;
    public Slider playerStrengthRatio;
    public Slider playerAbilityCheckChance;
    public Slider playerAbilityUsageChance;
    public InputField[] playerUpgradeLevel;
    public InputField[] playerUpgradeMax;
    public Text playerLabelColorR;
    public Text playerLabelColorG;
    public Text playerLabelColorB;
    public Slider playerColorR;
    public Slider playerColorG;
    public Slider playerColorB;

    public Text[] playerLabelUnit;
    public Toggle[] playerUnit;

    public Text techLabelTechID;
    public Toggle techCollected;
    public Dropdown techTechType;

    public GameObject verificationPanel;
    public Text verificationText;
    public Text verificationYes, verificationNo;
    /// <summary>
    /// This string goes with verificationPanel, which Start hides so that no confirmation prompt is
    /// showing at startup.
    /// </summary>
    public string verificationType;

    /// <summary>
    /// currentElement and currentElementID start at -1, which is not an index into any array.
    /// currentEvent starts at 0.
    /// </summary>
    public int currentElement = -1;
    public int currentEvent;
    public int currentElementID = -1;

    public GameObject panelEvents;
    public RectTransform panelEventsRectTransform;

    public Dropdown eventDropdown;
    public InputField eventName;
    public Toggle eventComplete;
    public Toggle eventLog;

    public RectTransform elementScrollMask;
    public RectTransform elementScrollContent;
    public Scrollbar elementScrollBar;
    public RectTransform elementList;
    public GameObject prefabElementButton;

    public RectTransform labelTriggers;
    public RectTransform labelActions;

    public Text elementType;
    public Dropdown elementDropdown;
    public Text[] elementVariableLabel;
    public Text elementDescription;

    public InputField[] varInt;
    public InputField[] varFloat;
    public InputField[] varString;
    public RectTransform[] varVector2;
    public InputField[] varVector2X;
    public InputField[] varVector2Y;
    public Toggle[] varBool;

    public Text EventDeleteText;
    public Text EventCopyText;

    public int[] planetTypeIndex = new int[100];
    public int[] planetIndexType = new int[100];

    public ElementButton[] buttons;
    public float buttonPressTime;

    public int selectLastObject;

    /// <summary>
    /// Start clears this flag. The start and end fields below begin at -1, so no lane endpoints are
    /// recorded at the outset.
    /// </summary>
    public bool placingStarLane;
    public StarLane placingStarLaneObject;
    public int placingStarLaneStart = -1, placingStarLaneEnd = -1;

    public int copyX;
    public int copyY;

    void Start()
    {
        // Deactivating its own GameObject hides the whole editor until something activates it
        // again. The remaining lines of Start still run in this same call, so the fields below are
        // set even though the object is now inactive.
        gameObject.SetActive(false);
        editorSection = 0;
        editorPage = 1;
        // The bound of 11 matches the declared length of editorTab and editorHelpPage. If the
        // Inspector stores either array with fewer than 11 entries, this loop throws an
        // IndexOutOfRangeException partway through Start.
        for (int i = 0; i < 11; i++)
        {
            editorTab[i] = (i * 10) + 1;
            editorHelpPage[i] = 0;
        }

        // Along with hiding the confirmation prompt, star-lane placement is turned off, so no
        // half-finished action is carried into the first frame.
        verificationPanel.SetActive(false);
        placingStarLane = false;

        systemSpacing = 50;
        planetSpacing = 10;

        // The events panel is hidden separately from the editor's own GameObject. It therefore
        // stays hidden even after the editor panel is shown again.
        panelEvents.SetActive(false);
    }
}
