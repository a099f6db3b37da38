/*
 * Checks at start-up that the game was launched through the Steamworks runtime and otherwise
 * quits. It then stores the user's Steam ID in the PersistData object. Awake runs the check, and
 * Start runs InitSteam.
 */
#define STEAM_ON

using Steamworks;
using System.Diagnostics;

public class SteamScript : UnityEngine.MonoBehaviour
{
    // Placeholder: set to the game's Steam App ID.
    private const uint SteamAppId = 0u;

    void Awake()
    {
        CheckSteam();
    }

    void Start()
    {
        InitSteam();
    }

    void CheckSteam()
    {
        UnityEngine.Debug.Log("Checking Steam...");
        try
        {
            // RestartAppIfNecessary returns true when the game must be relaunched through the
            // client, so this process quits.
            if (SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId)))
            {
                UnityEngine.Debug.Log("Steam not running. Restarting under Steam.");
                UnityEngine.Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e)
        { 
            // We catch this exception here, as it will be the first occurence of it.
            UnityEngine.Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib.\n" + e, this);
            // Without the native Steam library no further calls can work, so the game quits.
            UnityEngine.Application.Quit();
            return;
        }

        UnityEngine.Debug.Log("Steam is running.");
    }
    /// <summary>
    /// Calls to this method are compiled only where STEAM_ON is defined, as it is at the top of
    /// this file.
    /// </summary>
    [Conditional("STEAM_ON")]
    void InitSteam()
    {
        UnityEngine.Debug.Log("SteamScript Start");
        // Nothing is read unless SteamManager reports that it is initialised.
        if (SteamManager.Initialized)
        {
            string name = SteamFriends.GetPersonaName();
            UnityEngine.Debug.Log("Steam User: " + name);
            CSteamID steamId = SteamUser.GetSteamID();
            UnityEngine.Debug.Log("Steam UserID: " + steamId);
            var persistdata = UnityEngine.GameObject.FindGameObjectsWithTag("PersistData");
            if (persistdata.Length == 0)
            {
                UnityEngine.Debug.Log("Cannot find Persist Data");
            }
            else
            {
                // Only the first object tagged PersistData receives the ID.
                persistdata[0].GetComponent<PersistData>().gameKeyShort = steamId.ToString();
            }
        }
    }

}
