/*
 * Clicks the character screen's arrow, gender and colour buttons. It then checks which sprite each
 * part of the hero shows and the weapon name and hair colour that DataGlobals records.
 */
using UnityEngine;
using Xunit;

public class CharacterTests : GameTest
{
	const string Hero = CharSelect + "HeroContainer/Hero/";
	const string Buttons = CharSelect + "Buttons/";

	[Fact]
	public void GenderSwitchesHairListAndArmourSprite()
	{
		Click(Buttons + "ClothingR");
		Assert.Equal("cloth1b_m", Sprite(Hero + "Custom/Clothing"));
		Click(Buttons + "Toggle/ToggleFemale");
		Assert.False(Go(Buttons + "Toggle/ToggleMale").GetComponent<UIToggle>().value);
		// Switching to female keeps the chosen armour but swaps its _m suffix for _f.
		Assert.Equal("cloth1b_f", Sprite(Hero + "Custom/Clothing"));
		Click(Buttons + "HairR");
		Assert.Equal("hair03", Sprite(Hero + "Custom/Hair"));
		Click(Buttons + "Toggle/ToggleMale");
		// Switching back to male resets the hair to hair00, so HairR then gives hair01 rather than
		// continuing from hair03.
		Assert.Equal("hair00", Sprite(Hero + "Custom/Hair"));
		Click(Buttons + "HairR");
		Assert.Equal("hair01", Sprite(Hero + "Custom/Hair"));
	}

	[Fact]
	public void ArrowsWrapAtBothEnds()
	{
		// From the default pieces, a left arrow jumps to the last entry and the right arrow then
		// wraps back to the first.
		Click(Buttons + "BangsL");
		Assert.Equal("bangs01", Sprite(Hero + "Custom/Bangs"));
		Click(Buttons + "BangsR");
		Assert.Equal("bangs00", Sprite(Hero + "Custom/Bangs"));
		Click(Buttons + "HairL");
		Assert.Equal("hair02", Sprite(Hero + "Custom/Hair"));
		Click(Buttons + "HeadL");
		Assert.Equal("helm4c_m", Sprite(Hero + "Custom/Head"));
		Click(Buttons + "HeadR");
		Assert.Equal("helm1a_m", Sprite(Hero + "Custom/Head"));
		Click(Buttons + "WeaponL");
		Assert.Equal("sword5e_m", Sprite(Hero + "Custom/Weapon"));
		// The last weapon also becomes the one whose name DataGlobals reports.
		Assert.Equal("Dragon Slayer", DataGlobals.Instance.GetWeaponName());
		Click(Buttons + "SkinL");
		Assert.Equal("idle_d_00", Sprite(Hero + "Body"));
		Click(Buttons + "SkinR");
		Assert.Equal("idle_l_00", Sprite(Hero + "Body"));
	}

	[Fact]
	public void HairColourPopupTintsHairBangsAndButton()
	{
		Click(Buttons + "HairP");
		Assert.True(Active(CharSelect + "Popup"));
		// The colour button is named by the hex value it applies, the same bytes as the Color32
		// built below.
		Click(CharSelect + "Popup/2c52e1");
		Assert.False(Active(CharSelect + "Popup"));
		Color32 blue = new Color32(0x2c, 0x52, 0xe1, 255);
		Assert.Equal(blue, (Color32)Go(Hero + "Custom/Hair").GetComponent<UISprite>().color);
		Assert.Equal(blue, (Color32)Go(Hero + "Custom/Bangs").GetComponent<UISprite>().color);
		Assert.Equal(blue, (Color32)Go(Buttons + "HairP/Sprite").GetComponent<UISprite>().color);
		// The chosen colour is saved in the custom data as the same six-digit hex string.
		Assert.Equal("2c52e1", DataGlobals.Instance.GetCustomData().hairColor);
	}
}
