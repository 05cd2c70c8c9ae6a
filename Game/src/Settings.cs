/*
 * Settings menu with sliders for music and SFX volume and a vibration checkbox, each seeded from
 * Game.Instance.settings. Callbacks write straight into those settings, so changes take effect at
 * once, but they are saved only on back, and only if a callback ran.
 */
using UnityEngine;

public class Settings : Menu {

    /// <summary>
    /// Set by any change callback so that onBack saves only when something was touched.
    /// </summary>
    bool changed = false;

    public override void Start() {
        base.Start();

        Item[] settings = new Item[] {
            new SliderItem("Music Volume", changeMusicVolume, Game.Instance.settings.musicVolume),
            new SliderItem("SFX Volume", changeSFXVolume, Game.Instance.settings.sfxVolume),
            new CheckItem("Vibration", changeVibration, Game.Instance.settings.vibration)
        };

        setContents(settings);
    }

    public override void onBack() {
        if (changed) {
            Game.Instance.settings.save();
        }
        base.onBack();
    }

    public void changeVibration(float state) {
        Logger.Log("changeVibration" + state);
        changed = true;
        // Any nonzero state turns vibration on; 0 turns it off.
        Game.Instance.settings.vibration = (state != 0);
    }

    public void changeMusicVolume(float x) {
        Logger.Log("changeVolume" + x);
        changed = true;
        Game.Instance.settings.musicVolume = x;
    }

    public void changeSFXVolume(float x) {
        Logger.Log("changeVolume" + x);
        changed = true;
        Game.Instance.settings.sfxVolume = x;
    }
}
