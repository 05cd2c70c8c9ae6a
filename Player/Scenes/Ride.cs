// The start's builders of the ride (GameplayTricky), its restart and its summary.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		// Each object of the gameplay scene and the components it holds (components that find each other by GetComponent share one).
		static readonly (string name, Type[] components)[] rideRigs =
		{
			("Rider/Surfer", new[] { typeof(Surfer), typeof(SurferTricks), typeof(AttachToHighway), typeof(SurferCollision), typeof(SurferAnimator), typeof(SurferCharacter), typeof(ArmMover), typeof(LegMover), typeof(SpecialPurpose) }),
			("Rider/GroundSpray", new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Toggle_OnJumpLand) }),
			("Rider/Vehicle", new[] { typeof(Vehicle), typeof(AudioSource), typeof(AttachToHighway), typeof(Rooster), typeof(Thruster), typeof(TronTrail) }),
			("SurferWake", new[] { typeof(WakeWaves) }),
			("Boat", new[] { typeof(Boat), typeof(AttachToHighway_ManualUpdate), typeof(Rope_SpheresSlack) }),
			("BoatWake", new[] { typeof(WakeWaves) }),
			("CameraRig", new[] { typeof(AttachToHighway_NoRotation) }),
			("CameraRig/Camera", new[] { typeof(Camera), typeof(CameraTricky), typeof(MotionBlur), typeof(MotionBlurAmountSetter) }),
			("Camera/FarCam", new[] { typeof(Camera) }), ("Camera/NearCam", new[] { typeof(Camera) }), ("Camera/HudCam", new[] { typeof(Camera) }),
			("SkyCam", new[] { typeof(UniskyCamera) }), ("SkyCamInverted", new[] { typeof(UniskyCamera) }),
			("Puzzle", new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Puzzle), typeof(PuzzleRenderer), typeof(PuzzleTransitionBlocks), typeof(BlockStash), typeof(SetMaterialRenderQueue) }),
			("Traffic", new[] { typeof(TrafficManager) }), ("TrafficXInARow", new[] { typeof(TrafficXInARow) }),
			("TrickHUD", new[] { typeof(TrickHUD) }),
			("FlightPlan", new[] { typeof(FlightPlan), typeof(FlightTargets) }),
			("Water", new[] { typeof(WaterSurface), typeof(WavingWaterHeightEarlyCaller), typeof(Enable_OnGameplayStart) }),
			("WaterCubes", new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(CubeCacheWaterSurfacePreBuilt), typeof(WaterSurfaceCubes) }),
			("WaterRolling", new[] { typeof(WaterSurfaceRolling), typeof(WaterSurfaceRollingColorShift) }),
			("Rail", new[] { typeof(Rail) }),
			("RailRepeater", new[] { typeof(Rail_MeshRepeater) }),
			("RailWavingWater", new[] { typeof(Rail_WavingWater) }),
			("RailJump", new[] { typeof(RailJump) }),
			("JumpRamps", new[] { typeof(JumpRamps), typeof(JumpCloud) }),
			("LaneLines", new[] { typeof(LaneLines) }),
			("Chainspans", new[] { typeof(Chainspans) }),
			("City", new[] { typeof(CityManager) }),
			("Forest", new[] { typeof(Forest) }),
			("Mountains", new[] { typeof(MountainManager) }),
			("AirDebris", new[] { typeof(AirDebris) }),
			("Tunnel", new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(TunnelSprites) }),
			("Pinatas", new[] { typeof(Pinatas) }),
			("Yardsticks", new[] { typeof(YardstickManager), typeof(WavetopMarkers) }),
			("TrackEnd", new[] { typeof(LookAtTrackEnd), typeof(MoveToTrackEnd) }),
			("Track3D", new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Track_3DModelMaker) }),
			("Minimap", new[] { typeof(MinimapTexture), typeof(MinimapJumpMarkers) }), ("MinimapHistory", new[] { typeof(GUITexture), typeof(MinimapHistory) }),
			("MinimapMarker", new[] { typeof(MinimapMarker) }),
			("Light", new[] { typeof(Light), typeof(LightColorSetter) }),
			("RenderSettings", new[] { typeof(Skybox), typeof(RenderSettingsSetter), typeof(SkyboxColorSetter) }),
			("SongName", new[] { typeof(SpriteText), typeof(PutSongNameInText) }),
			("Tutorial", new[] { typeof(TutorialPopups) }),
			("Trial", new[] { typeof(TrialTimoutChecker) }),
			("Flyups", new[] { typeof(Flyups), typeof(MeshFilter), typeof(MeshRenderer) }),
			// Last, so the ride is launched from its Start after every other object of the scene has started.
			("SceneManager", new[] { typeof(ScoreManager), typeof(LuaController), typeof(CodeEditor), typeof(SongLoader), typeof(TrickHUD_Manager), typeof(SoundEffectManager), typeof(AudioSource), typeof(LiveScoreboard), typeof(BeatFlashes), typeof(VisualizerScreens), typeof(RideStatsRecorder), typeof(SceneManager) }),
		};

		static void GameplayTricky()
		{
			var ui = Ui();
			var made = new System.Collections.Generic.Dictionary<string, GameObject>();
			foreach (var (name, components) in rideRigs)
			{
				var path = name.Split('/');
				// The table names an object by its last path part, so "Rider/Surfer" makes one
				// shared "Rider" root on first use and hangs Surfer under it, a plain name has no
				// parent, and "Camera/FarCam" finds "Camera" already made by "CameraRig/Camera"
				// and so nests FarCam under the rig's camera.
				var parent = path.Length < 2 ? null : made.TryGetValue(path[0], out var p) ? p : made[path[0]] = Go(path[0]);
				// Objects are keyed by their last name only; a name repeated in the table would
				// replace the earlier entry here.
				made[path[path.Length - 1]] = Go(path[path.Length - 1], parent, components);
			}
			// Only the table's entries, in table order, so SceneManager stays last; the bare
			// "Rider" parent is not among them.
			var rigs = rideRigs.Select(r => made[r.name.Split('/').Last()]).ToList();
			var pause = Obj<PauseScreenManager>("Pause", null, p => p.backgroundPrefab = Prefab("PauseBackground"));
			Add<ControllerDisconnect>(pause.gameObject, c => c.pauser = pause);
			// The Pause button also answers the BACK hotkey; PauseKey hides it while a menu
			// backdrop with its own Back button is up.
			Add<PauseKey>(ui.gameObject, k => k.button = Button(ui.gameObject, "Pause", pause, "TogglePauseMenu", "BACK").gameObject);
			// The tutorial popup's yes/no buttons, which it labels (SetText) and aims at its steps.
			var tut = made["Tutorial"].GetComponent<TutorialPopups>();
			// Fields filled before Wire runs are left alone by it, because Wire only fills empty
			// ones; this is why the popup, its buttons, the render texture and both templates are
			// set up first.
			tut.popup = Placeholder("popup", tut.gameObject);
			var yesNo = Column(false, Button(tut.popup, "Yes", tut, ""), Button(tut.popup, "No", tut, ""));
			foreach (var b in yesNo) Add<TextSetter>(b.gameObject, t => t.staticMessage = "");
			tut.popup_YesButton = yesNo[0].gameObject;
			tut.popup_NoButton = yesNo[1].gameObject;
			// The live scoreboard's row (name and score texts the script finds by their text) and the visualizer's screen, whose
			// material shows the texture the cameras render into when a mod defines viewports.
			var screen = new RenderTexture(512, 512, 24);
			// The same texture is the camera's target and the main texture of each visualizer
			// screen built below.
			made["Camera"].GetComponent<CameraTricky>().visualizerModeRenderTexture = screen;
			var board = made["SceneManager"].GetComponent<LiveScoreboard>();
			board.rowSpacing = new Vector3(0, -1, 0);
			// The builder runs when Resources.Load asks for the name, so the row is a template
			// outside the scene rather than an object in it.
			board.scoreboardRow = Asset("ScoreboardRow", () =>
			{
				var row = Go("ScoreboardRow");
				Add<TextMesh>(Go("name", row), t => t.text = "username");
				Add<TextMesh>(Go("score", row), t => { t.text = "score"; t.transform.localPosition = new Vector3(4, 0, 0); });
				return row;
			});
			made["SceneManager"].GetComponent<VisualizerScreens>().screenPrefab = Asset("VisualizerScreen", () =>
			{
				var go = Go("VisualizerScreen", null, typeof(MeshFilter));
				go.GetComponent<MeshFilter>().mesh = new Mesh();
				Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Diffuse")) { mainTexture = screen });
				return go;
			});
			// The component list is taken in full before wiring starts, since Wire adds
			// placeholder children and components while it runs.
			foreach (var c in rigs.Concat(new[] { pause.gameObject }).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList()) Wire(c);
			// First throws when no rig object has that name.
			Func<string, GameObject> find = n => rigs.First(g => g.name == n);
			// Renderers the table added without art, such as the ground spray's, get a blank
			// material so they can draw.
			foreach (var r in rigs.SelectMany(g => g.GetComponents<Renderer>())) if (r.sharedMaterial == null) r.material = Blank();
			find("RenderSettings").GetComponent<Skybox>().material = Blank();
			find("Camera").tag = "MainCamera";
			var cam = find("Camera").GetComponent<CameraTricky>();
			cam.followedPlayerNum = 1;
			// Set after wiring, so these hand-picked references replace whatever Wire chose by
			// type.
			cam.root = find("CameraRig");
			cam.uniCam2 = find("SkyCamInverted").GetComponent<UniskyCamera>();
			cam.uniCam2.isInverted = true;
			Set<WaterSurface>(find("Water"), w => { w.numRows = 60; w.rowsPerRing = 2; w.fallRate = 0.95f; w.startHeightScaler = 1f; w.minRenderedHeight = 0.05f; });
			Set<YardstickManager>(find("Yardsticks"), y => y.offsets = new[] { new Vector3(-14, 0, 0), new Vector3(14, 0, 0) });
			Set<Forest>(find("Forest"), f => f.offsetPairs = new System.Collections.Generic.List<V3Pair> { new V3Pair { v1 = new Vector3(-60, 0, 0), v2 = new Vector3(-30, 0, 0) }, new V3Pair { v1 = new Vector3(30, 0, 0), v2 = new Vector3(60, 0, 0) } });
			Set<SoundEffectManager>(find("SceneManager"), m => { m.hitColor = Obj<AudioSource>("HitColor", m.gameObject); m.jumpLoop = Obj<AudioSource>("JumpLoop", m.gameObject).gameObject; });
			// Relies on exampleMaterial being filled by now, by the component or by Wire's blank
			// material.
			find("WaterCubes").GetComponent<WaterSurfaceCubes>().exampleMaterial.SetTexture("_PosTex", new Texture2D(32, 256));
			find("SceneManager").GetComponent<SceneManager>().vehicle = find("Vehicle");
			find("Surfer").GetComponent<Surfer>().myWake = find("SurferWake").GetComponent<WakeWaves>();
			find("Surfer").GetComponent<Surfer>().boatWake = find("BoatWake").GetComponent<WakeWaves>();
			tut.psm = pause;
			var said = Add<TextMesh>(tut.popup);
			Add<TextSetter>(tut.popup, t => { t.staticMessage = ""; t.textMesh = said; });
			var editor = find("SceneManager").GetComponent<CodeEditor>();
			// The output fields are objects, filled by Wire with placeholder children when empty;
			// each gets a GUIText here.
			foreach (var o in new[] { editor.outputText, editor.outputTextMod }) o.AddComponent<GUIText>();
			var marks = find("Minimap").GetComponent<MinimapJumpMarkers>();
			marks.headingText = Text("Heading", marks.gameObject).gameObject;
			Obj<SpriteText>("Text", marks.airTimeTextPrefab);
			var grid = find("Puzzle").GetComponent<PuzzleRenderer>();
			grid.laneSpacing = 1f;
			// The checks keep a component that is already there from being added a second time.
			if (grid.gridMatchRenderer.GetComponent<SetMaterialRenderQueue>() == null) grid.gridMatchRenderer.gameObject.AddComponent<SetMaterialRenderQueue>();
			var row = grid.prefabPuzzleRow;
			if (row.GetComponent<AttachToHighway_ManualUpdate>() == null) row.AddComponent<AttachToHighway_ManualUpdate>();
		}

		// Fills the inspector fields a scene file would have set and that are still empty: references to the scene's
		// components by type (arrays: all of them), blank placeholders for art (objects, materials, meshes, textures).
		static void Wire(MonoBehaviour c)
		{
			// A snapshot of every component at this call, so each call also sees the placeholders
			// made by earlier calls.
			var scene = UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>().ToList();
			// Walks from the component's own type up through its base types and stops at the
			// engine's assembly; DeclaredOnly lists each field once, on the type that declares it.
			for (var t = c.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					// Fields the inspector would not show or save are not touched.
					if (f.IsInitOnly || f.IsDefined(typeof(HideInInspector), false) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					var v = f.GetValue(c);
					// A Unity object counts as empty when it is null or destroyed, so a field
					// holding a destroyed object gets refilled; any other non-null value is kept.
					if (v is UnityEngine.Object o ? o : v != null) continue;
					var ft = f.FieldType;
					// Only plain values and one-dimensional arrays are filled.
					if (ft.IsArray && ft.GetArrayRank() != 1) continue;
					var et = ft.IsArray ? ft.GetElementType() : ft;
					object value = null;
					if (typeof(Component).IsAssignableFrom(et))
					{
						// Transforms are never taken from the scene, since every object has one;
						// any other type gets each matching component, so a Camera[] field gets
						// every Camera, the rig's camera and the far, near and hud cameras among
						// them.
						var all = et == typeof(Transform) ? new Component[0] : scene.Where(x => et.IsInstanceOfType(x)).ToArray();
						if (ft.IsArray) { var a = Array.CreateInstance(et, all.Length); Array.Copy(all, a, all.Length); value = a; }
						else value = all.FirstOrDefault() ?? (et.Assembly == typeof(SceneManager).Assembly ? null : et == typeof(Transform) ? Placeholder(f.Name, c.gameObject).transform : Placeholder(f.Name, c.gameObject).GetComponent(et) ?? Placeholder(f.Name, c.gameObject).AddComponent(et));
					}
					else if (ft == typeof(UnityEngine.Object)) value = Placeholder(f.Name, c.gameObject);
					else if (et == typeof(GameObject)) value = ft.IsArray ? new GameObject[0] : Placeholder(f.Name, c.gameObject);
					else if (et == typeof(Material)) value = ft.IsArray ? new[] { Blank() } : Blank();
					else if (ft == typeof(Mesh)) value = new Mesh();
					else if (ft == typeof(Texture) || ft == typeof(Texture2D)) value = new Texture2D(2, 2);
					else if (ft.IsArray) value = Array.CreateInstance(et, 0);
					else if (ft == typeof(System.Collections.Generic.List<GameObject>)) value = new System.Collections.Generic.List<GameObject> { Placeholder(f.Name, c.gameObject) };
					// Types that none of the cases match keep their empty value.
					if (value != null) f.SetValue(c, value);
				}
		}

		// A template the scene refers to, kept out of the scene as a prefab asset is.
		static GameObject Asset(string name, Func<GameObject> build)
		{
			// The name is registered before the load, so Resources.Load finds the builder.
			Engine.RegisterPrefab(name, build);
			return Prefab(name);
		}

		static void Set<T>(GameObject go, Action<T> set) where T : Component { set(go.GetComponent<T>()); }

		/// <summary>
		/// Reuses a child of that name, so two empty fields with the same name on components of one
		/// object share one placeholder; a new one is a mesh object with a blank material, so it
		/// can stand in for art or an object.
		/// </summary>
		static GameObject Placeholder(string name, GameObject parent)
		{
			var old = parent.transform.Find(name);
			if (old != null) return old.gameObject;
			var go = Go(name, parent, typeof(MeshFilter));
			go.GetComponent<MeshFilter>().mesh = new Mesh();
			Add<MeshRenderer>(go, r => r.material = Blank());
			return go;
		}

		/// <summary>
		/// The scene is only the RestartGameplay object, whose component does the work.
		/// </summary>
		static void RestartGameplay()
		{
			Obj<RestartGameplay>("RestartGameplay");
		}

		static void RideSummary()
		{
			var bs = MenuScene();
			var root = bs.gameObject;
			var summary = Obj<RideSummaryManager>("RideSummary", null, r => r.summaryText = Text("Summary", r.gameObject));
			// One button, clicked or by BACK, calls the summary's CloseMe, and the column gives it
			// the focus at the start.
			Column(true, Button(root, "Continue", summary, "CloseMe", "BACK"));
		}
	}
}
