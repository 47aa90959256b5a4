// The start: does the engine host's part. It registers the scene loader, loads the scene and reads
// commands from standard input, one a line: wait SECONDS, click PATH, drag PATH VALUE, show [PATH],
// pause, quit. End of input quits too; '#' starts a comment.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const string CharSelect = "UI Root/Camera/Container_Center/Container_CharSelect";

	public static void Main()
	{
		Host.RegisterScene(LoadScene);
		Host.LoadScene();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			int hash = line.IndexOf('#');
			string command = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
			if (command.Length == 0) continue;
			string[] parts = command.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : null;
			Console.WriteLine("> " + command);
			switch (parts[0])
			{
				case "wait": Host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "click": if (!Host.Click(arg)) Console.WriteLine("(nothing to click at " + arg + ")"); break;
				case "drag":
					int space = arg.LastIndexOf(' ');
					Host.Drag(arg.Substring(0, space), float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture));
					break;
				case "show": Console.Write(Host.Show(arg)); break;
				case "pause": Host.Pause(); break;
				case "quit": Host.Quit(); return;
				default: Console.WriteLine("unknown command: " + parts[0]); break;
			}
		}
		Host.Quit();
	}

	/// <summary>
	/// What the game's scene holds: the Game and SoundGlobal objects and the few starting values
	/// that the scripts read but never set.
	/// </summary>
	public static void LoadScene()
	{
		new GameObject("Game").AddComponent<Game>();
		new GameObject("SoundGlobal").AddComponent<SoundGlobal>();

		Transform hero = GameObject.Find(CharSelect + "/HeroContainer/Hero").transform;
		hero.FindChild("Body").GetComponent<UISprite>().spriteName = "idle_l_00";
		hero.FindChild("Custom/Bangs").GetComponent<UISprite>().spriteName = "bangs00";
		hero.FindChild("Custom/Hair").GetComponent<UISprite>().spriteName = "hair00";

		UIToggle male = GameObject.Find(CharSelect + "/Buttons/Toggle/ToggleMale").GetComponent<UIToggle>();
		UIToggle female = GameObject.Find(CharSelect + "/Buttons/Toggle/ToggleFemale").GetComponent<UIToggle>();
		male.group = female.group = 1;
		male.value = true;

		Transform menu = GameObject.Find("UI Root/Camera/Container_Top/Panel_Menu").transform;
		menu.FindChild("ContainerSettings/ToggleSound/BackgroundBox").GetComponent<UIToggle>().value = true;
		menu.FindChild("ContainerSettings/HelpPopup").gameObject.SetActive(false);
		menu.FindChild("Label/Tokens").GetComponent<UILabel>().text = "0";
		menu.FindChild("Label/Level").GetComponent<UILabel>().text = "1";

		// The endless routes' difficulty sliders: difficulty 1 at 0, the tables' highest (6) at 1.
		Transform map = GameObject.Find("UI Root/Camera/Container_Center/Container_Map/Map").transform;
		map.FindChild("MapTopSlider/DifficultyM").GetComponent<UISlider>().numberOfSteps = 5;
		map.FindChild("MapBotSlider/DifficultyM").GetComponent<UISlider>().numberOfSteps = 5;

		Host.Prefab("CardObject").transform.FindChild("Held").gameObject.SetActive(false);
		Host.Prefab("MapItem").transform.FindChild("X").gameObject.SetActive(false);
	}
}
