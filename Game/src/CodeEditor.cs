/*
 * Loads a Lua skin script from the selected skin's folder, runs it through the LuaController once
 * the highway is built, and shows Lua errors and output on screen. Init resolves and reads the
 * script once. OnHighwayBuilt_ExtraEarlyLuaSkin calls Init again in case Start has not run yet,
 * then passes the text to ReloadCode. Update picks the text to show each frame and toggles the
 * editor with the backquote key. The static editorOpen flag is shared with other components, which
 * only hotload assets while it is set.
 */
using UnityEngine;
using System.IO;
using System;

public class CodeEditor : MonoBehaviour {
    public static string skinPath = null;
    public LuaController controller;

    public TextAsset luaScript;

    public GameObject outputMarker;
    public GameObject outputText;
    public GameObject outputTextMod;
    public GameObject lobbyWebWindow;

    private string liveCode;
    private string output = string.Empty;
    private string filePath;
    private DateTime luaWriteTime;
    private bool hasRun = false;
    /// <summary>
    /// Static so other components can read it; Loader_Hotload checks it before reloading changed
    /// files.
    /// </summary>
    public static bool editorOpen = false;
    private bool initialized = false;
    public static bool highwayBuilt = false;
    /// <summary>
    /// Starts empty, so an empty script compares equal in ReloadCode and is never passed to DoCode.
    /// </summary>
    private string prevLoadedCode = string.Empty;
    private float reloadTicker = 0;

    private string luaModError1 = null;
    private string luaSkinError1 = null;

    private Vector2 scrollPosition;

    private void Start() {
        Init();
    }

    /// <summary>
    /// Guarded by initialized so Start and the highway event can both call it and the file is read
    /// only once.
    /// </summary>
    private void Init() {
        if (!initialized) {
            int len = RingDesignManager.selectedSkinRelativePath.Length;
            int lastIndexOfSlash = RingDesignManager.selectedSkinRelativePath.LastIndexOf('/');
            // The last path segment names the script: "Skins/Neon" gives "Neon", so the file is
            // ".../Skins/Neon/Neon.lua". With no slash, LastIndexOf returns -1 and the whole path
            // is used.
            string skinDir = RingDesignManager.selectedSkinRelativePath.Substring(lastIndexOfSlash + 1);

            // Cuts the last segment off Application.dataPath, so the skin path is resolved from
            // the folder that holds the data folder.
            int lastIndexOfSlashGameRoot = Application.dataPath.LastIndexOf('/');           
            skinPath = Application.dataPath.Substring(0, lastIndexOfSlashGameRoot) + "/" + RingDesignManager.selectedSkinRelativePath + "/";
            filePath = skinPath.Replace("\\", "/");
            filePath = filePath + skinDir + ".lua";
            luaWriteTime = File.GetLastWriteTime(filePath);
            liveCode = File.ReadAllText(filePath);

            if (Game.Instance.loopGameplay) {
                editorOpen = true;
            }
            initialized = true;
        }
    }
    void OnEnable() {
        Messenger<TrackServer.Node[]>.AddListener(HighwayMsg.HighwayBuilt_ExtraEarlyLuaSkin, OnHighwayBuilt_ExtraEarlyLuaSkin);
        Messenger<string>.AddListener(LuaMsg.LuaModError, OnLuaModError);
        Messenger<string>.AddListener(LuaMsg.LuaSkinError, OnLuaSkinError);
    }

    void OnDisable() {
        Messenger<TrackServer.Node[]>.RemoveListener(HighwayMsg.HighwayBuilt_ExtraEarlyLuaSkin, OnHighwayBuilt_ExtraEarlyLuaSkin);
        Messenger<string>.RemoveListener(LuaMsg.LuaModError, OnLuaModError);
        Messenger<string>.RemoveListener(LuaMsg.LuaSkinError, OnLuaSkinError);
    }

    void OnHighwayBuilt_ExtraEarlyLuaSkin(TrackServer.Node[] rings) {
        Init();
        highwayBuilt = true;
        hasRun = true;
        bool firstRun = true;
        // Runs the script loaded by Init, with the first-run flag set.
        ReloadCode(liveCode, firstRun);
    }

    private void Update() {
        // Syntax errors take priority over runtime errors, and both take priority over normal Lua
        // output.
        if (!string.IsNullOrEmpty(controller.syntaxError)) {
            output = controller.syntaxError;
        }
        else if (!string.IsNullOrEmpty(controller.runtimeError)) {
            output = controller.runtimeError;
        }
        else {
            output = controller.luaOutput;
        }
        if (Input.GetKeyDown(KeyCode.BackQuote)) {
            editorOpen = !editorOpen;
            Screen.lockCursor = !editorOpen;
            Game.Instance.loopGameplay = editorOpen;            
        }
        ShowOutput();
    }

    private void ReloadCode(string code, bool isFirstRun) {
        Debug.Log("ReloadCode");
        // Set before the comparison, so SceneManager sees the flag even when the code is unchanged
        // and not rerun.
        SceneManager.instance.isFirstRun = isFirstRun;
        if (string.Compare(code, prevLoadedCode) != 0) {
            prevLoadedCode = string.Copy(code);
            controller.DoCode(code);
        };
    }

    void OnLuaModError(string luaModError) {
        // Only the first mod error is kept and shown; later ones are ignored while luaModError1 is
        // set.
        if (luaModError1 == null) {
            lobbyWebWindow.SetActive(false);
            luaModError1 = luaModError;
            outputTextMod.SetActive(true);
            outputTextMod.guiText.text = luaModError;
        }
    }

    void OnLuaSkinError(string luaSkinError) {
        if (luaSkinError1 == null) {
            lobbyWebWindow.SetActive(false);
            luaSkinError1 = luaSkinError;
            // ShowOutput runs on every Update and hides this marker again while the editor is
            // closed.
            outputMarker.SetActive(true);            
            outputText.SetActive(true);
            outputText.guiText.text = luaSkinError;
        }
    }

    private void ShowOutput() {
        if (!editorOpen) {
            outputMarker.SetActive(false);
        }
        else {
            outputMarker.SetActive(true);
        }
    }
}
