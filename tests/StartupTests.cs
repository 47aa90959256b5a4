using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void StartShowsTopMenuAndCharacterScreen()
	{
		Assert.True(DataGlobals.Instance.IsDataLoaded());
		Assert.True(Active("Container_Top/Panel_Menu"));
		Assert.True(Active(CharSelect + "Loading/StartButton"));
		Assert.False(Active(CharSelect + "LoadPopup"));
	}
}
