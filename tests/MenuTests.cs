using UnityEngine;
using Xunit;

public class MenuTests {

	[Fact]
	public void TheStartEndsAtTheSteamCheck(){
		Harness.Start(steamRunning: false);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ARunningSteamClientStoresTheSteamId(){
		Harness.Start();
		Harness.Frames(2);
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal("76561190000000042", Harness.Persist.gameKeyShort);
	}
}
