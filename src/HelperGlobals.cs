using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void VoidCallback();
public delegate void ReturnIntCallback(int n);
public delegate void ReturnTwoIntCallback(int col, int row);
public delegate void ReturnStringCallback(string s);
public delegate void ReturnStringListCallback(List<PaneSlotItem> list);

/// <summary>
/// Lazily created singleton for saving heroes, equipment and unlocks to PlayerPrefs, achievements,
/// pooled effects and sharing.
/// </summary>
public class HelperGlobals
{
    static HelperGlobals instance;
    public static HelperGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HelperGlobals();
            }

            return instance;
        }
    }

    private Dictionary<string, List<EffectObject>> _effects = new Dictionary<string, List<EffectObject>>();

    public void Init()
    {
        if (PlayerPrefs.HasKey("Unlocked"))
        {
            foreach (string id in PlayerPrefs.GetString("Unlocked").Split(';'))
            {
                DataGlobals.Instance.AddUnlocked(id);
            }
            // The hair and bangs lists were filled before the unlocks were read; loading again adds them.
            DataGlobals.Instance.Init();
        }
    }

    /// <summary>
    /// Fields are escaped and joined with ';', so any text survives the round trip.
    /// </summary>
    private string _Join(params string[] fields)
    {
        for (int i = 0; i < fields.Length; i++)
        {
            fields[i] = Uri.EscapeDataString(fields[i] ?? string.Empty);
        }
        return string.Join(";", fields);
    }

    private string[] _Split(string saved)
    {
        string[] fields = saved.Split(';');
        for (int i = 0; i < fields.Length; i++)
        {
            fields[i] = Uri.UnescapeDataString(fields[i]);
        }
        return fields;
    }

    /// <summary>
    /// The label and level come first, then the looks in the order of CustomData's constructor. With
    /// record, the string is also kept as the mode's hall-of-fame entry.
    /// </summary>
    public string SaveHero(CustomData data, string label, string level, Constants.MODE mode, bool record)
    {
        string saved = _Join(label, level, data.name, data.bangs, data.hair, data.hairColor, data.headSprite,
                             data.clothingSprite, data.weaponSprite, data.skin.ToString(), data.gender);
        if (record)
        {
            PlayerPrefs.SetString("HallOfFame_" + mode.ToString(), saved);
        }
        return saved;
    }

    public CustomData QuickLoadHero(string saved, ref string label, ref string level)
    {
        string[] f = _Split(saved);
        label = f[0];
        level = f[1];
        return new CustomData(f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10]);
    }

    public CustomData LoadHero(Constants.MODE mode, ref string label, ref string level)
    {
        string key = "HallOfFame_" + mode.ToString();
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        return QuickLoadHero(PlayerPrefs.GetString(key), ref label, ref level);
    }

    /// <summary>
    /// Fields go in the order of EquipmentData's 15-string constructor; no item gives "".
    /// </summary>
    public string SaveEquipment(EquipmentData e)
    {
        if (e == null)
        {
            return string.Empty;
        }
        return _Join(e.attack.ToString(), e.classtype, e.cost.ToString(), e.defense.ToString(), e.female_sprite,
                     e.hide_f, e.hide_m, e.hp.ToString(), e.locked, e.male_sprite, e.name, e.part,
                     e.rating.ToString(), e.set_name, e.skill);
    }

    public EquipmentData LoadEquipment(string saved)
    {
        if (saved == null || saved == string.Empty)
        {
            return null;
        }
        string[] f = _Split(saved);
        return new EquipmentData(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12], f[13], f[14]);
    }

    public void SaveUnlocked(List<string> unlocked)
    {
        PlayerPrefs.SetString("Unlocked", string.Join(";", unlocked.ToArray()));
    }

    /// <summary>
    /// Each achievement is reported once; the PlayerPrefs key marks it as registered once the
    /// report succeeded, so one earned while signed out is reported when it is earned again.
    /// </summary>
    public void RegisterAchievement(string id)
    {
        if (PlayerPrefs.HasKey(id) || !Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportProgress(id, 100.0, (bool success) => {
            if (success) PlayerPrefs.SetInt(id, 1);
            Debug.Log("Achievement " + id + (success ? " registered" : " not registered"));
        });
    }

    public void PlayEffect(string path, Transform target)
    {
        PlayEffect(path, target, Constants.DefaultParticlePosition);
    }

    /// <summary>
    /// Reuses a free effect of the same path, or makes one from the prefab; EffectCleanup gives it
    /// back after its time, or when it is hidden before that.
    /// </summary>
    public void PlayEffect(string path, Transform target, Vector3 localPosition)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null || target == null)
        {
            return;
        }
        if (!_effects.ContainsKey(path))
        {
            _effects[path] = new List<EffectObject>();
        }
        List<EffectObject> pool = _effects[path];
        pool.RemoveAll(e => e.effect == null);

        EffectObject entry = pool.Find(e => !e.inUse);
        if (entry == null)
        {
            entry = new EffectObject();
            entry.effect = UnityEngine.Object.Instantiate(prefab) as GameObject;
            entry.effect.SetActive(false);
            entry.effect.AddComponent<EffectCleanup>();
            pool.Add(entry);
        }
        entry.inUse = true;
        entry.effect.transform.parent = target;
        entry.effect.transform.localPosition = localPosition;
        entry.effect.SetActive(true);
    }

    public void ReturnGameObject(GameObject go)
    {
        foreach (List<EffectObject> pool in _effects.Values)
        {
            EffectObject entry = pool.Find(e => e.effect == go && e.inUse);
            if (entry != null)
            {
                entry.inUse = false;
                go.SetActive(false);
                return;
            }
        }
    }

    public Color32 HexToColor(string hex)
    {
        byte r = Convert.ToByte(hex.Substring(0, 2), 16);
        byte g = Convert.ToByte(hex.Substring(2, 2), 16);
        byte b = Convert.ToByte(hex.Substring(4, 2), 16);
        return new Color32(r, g, b, 255);
    }

    public void ShareToTwitter(string text)
    {
        Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
    }
}
