// Stand-in for Steamworks (the Steam API wrapper), written for this project. It answers as a machine
// with no Steam client: RestartAppIfNecessary is true and SteamManager.Initialized false. Only a
// test's own assignment to SteamAPI.ClientRunning changes that.
namespace Steamworks {

	public struct AppId_t {
		public AppId_t(uint value){}
	}

	public struct CSteamID {
		public ulong m_SteamID;
		public CSteamID(ulong id){ m_SteamID = id; }
		public override string ToString(){ return m_SteamID.ToString(); }
	}

	public static class SteamAPI {
		/// <summary>False: no Steam client. Only tests set it.</summary>
		public static bool ClientRunning = false;
		/// <summary>The user a running client reports (tests).</summary>
		public static ulong SteamId = 0;

		/// <summary>True when the game must quit to be relaunched by Steam.</summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID){ return !ClientRunning; }
	}

	public static class SteamFriends {
		public static string GetPersonaName(){ return ""; }
	}

	public static class SteamUser {
		public static CSteamID GetSteamID(){ return new CSteamID(SteamAPI.SteamId); }
	}
}

/// <summary>Stand-in of the Steam start-up component: Initialized only when a client runs.</summary>
public class SteamManager : UnityEngine.MonoBehaviour {
	public static bool Initialized { get { return Steamworks.SteamAPI.ClientRunning; } }
}
