/*
 * Integration tests for the shop opened from the arcade map. The constructor presets a
 * SeenTutorial pref, starts arcade, wins a battle, leaves the bonus screen and clicks the first
 * map icon. It waits between these steps so each test begins with the shop open. The tests cover
 * page wrapping, buying and equipping an item, and a purchase refused when no tokens are left.
 */
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	const string Shop = Cam + "Container_Center/Container_Shop/";

	public ShopTests() : base(prefs: "SeenTutorial\t1\n")
	{
		StartArcade();
		WinBattle();
		Click(Bonus + "ExitButton");
		Host.Wait(2);
		Click(Map + "ProgressSlider/MapIcons/" + Go(Map + "ProgressSlider/MapIcons").transform.GetChild(0).name);
		Host.Wait(1);
	}

	[Fact]
	public void PagesWrapAndOkBuysAndEquipsTheComparedItem()
	{
		Assert.True(Active(Shop));
		string first = Label(Shop + "TopItem/LabelName");
		Click(Shop + "PrevPage");
		string last = Label(Shop + "TopItem/LabelName");
		Click(Shop + "NextPage");
		// PrevPage from the first page must show a different item and NextPage must come back, so
		// paging wraps in both directions.
		Assert.Equal(first, Label(Shop + "TopItem/LabelName"));
		Assert.NotEqual(first, last);

		int cost = int.Parse(Label(Shop + "TopItem/LabelCost"));
		// Granting exactly the item's cost makes the purchase affordable whatever the starting
		// balance, and lets the deduction be checked exactly.
		DataGlobals.Instance.IncreaseTokens((ulong)cost);
		ulong tokens = DataGlobals.Instance.GetTokens();
		EquipmentData item = Go(Shop + "TopItem").GetComponent<PaneSellItem>().GetEquipmentData();
		Click(Shop + "TopItem/Button");
		Assert.True(Active(Shop + "Popup"));
		// The popup's attack label may be white or green; swapping white for green lets one
		// expected string match either case.
		Assert.Equal("[00ff00]" + item.attack + "[-]", Label(Shop + "Popup/Atk2").Replace("[ffffff]", "[00ff00]"));
		Click(Shop + "Popup/OkButton");
		Assert.False(Active(Shop + "Popup"));
		Assert.Equal(tokens - (ulong)cost, DataGlobals.Instance.GetTokens());
		Assert.Same(item, DataGlobals.Instance.GetEquipped(item.part));
		// The bought item's buy button stays disabled.
		Assert.False(Go(Shop + "TopItem/Button").GetComponent<UIButton>().isEnabled);

		Click(Shop + "ExitButton");
		Assert.False(Active(Shop));
		Assert.True(Active(Map + "ProgressSlider/MapIcons"));
	}

	[Fact]
	public void APurchaseIsRefusedWithoutTheTokens()
	{
		// With no tokens, clicking buy must not open the confirm popup, and nothing is equipped in
		// that item's slot.
		DataGlobals.Instance.DepleteTokens();
		EquipmentData item = Go(Shop + "BotItem").GetComponent<PaneSellItem>().GetEquipmentData();
		Click(Shop + "BotItem/Button");
		Assert.False(Active(Shop + "Popup"));
		Assert.Null(DataGlobals.Instance.GetEquipped(item.part));
	}
}
