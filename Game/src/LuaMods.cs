/*
 * Connects the game to a Lua mod script. When "BeforeBuildHighway" arrives, it forces the mode and
 * league, builds a fresh sandboxed Lua state, registers this component's public methods as Lua
 * globals, runs the script text in ModeSelect.liveCode, and initializes the puzzle. Later game
 * messages call optional Lua handlers by global name and hand them tables built from game data:
 * track built, traffic built, gameplay start, puzzle collecting and final scoring. Data the
 * handlers return is written back into the game. Each frame, Update calls the script's Update
 * global with time, track position, strafe and input. Indices are one-based on the Lua side and
 * zero-based in C#.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LuaInterface;

/// <summary>
/// Every Lua call made from a handler here is wrapped so that an exception is logged and
/// rebroadcast as "LuaModError" instead of escaping into the message dispatch.
/// </summary>
public class LuaMods : MonoBehaviour
{
	public static LuaMods instance = null;
	/// <summary>
	/// The current Lua state. InitLua replaces it each time, and OnDisable disposes it and sets it
	/// to null. Every message handler and registered function below reads it, so they all rely on
	/// BeforeBuildHighway having created it first.
	/// </summary>
	private Lua lua;
	/// <summary>
	/// Handle to the script's global Update function, looked up once at the end of DoCode. It is
	/// null when the script defines no Update, and then the per-frame Update below does nothing.
	/// </summary>
	private LuaFunction LuaUpdateFunction;

	/// <summary>
	/// Named per-frame batch renderers created from Lua, kept so UpdateBatchRenderer can find them
	/// again by uniqueName. The dictionary is created lazily on the first registration.
	/// </summary>
	private Dictionary<string, BatchRenderEveryFrame> batchRenderers;

	private string filePath;
	private System.DateTime luaWriteTime;
	
	public static bool hasReloadedOnFileChange = false;
	
	private void Awake()
	{
		// Keeps this object alive across scene loads, so the listeners registered in OnEnable
		// survive from one track to the next.
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Resets the per-run state and swaps in a new sandboxed Lua state. BeforeBuildHighway calls it
	/// before registering any function, so a new script never sees globals left by the previous
	/// one.
	/// </summary>
	private void InitLua()
	{
		// Re-enables the per-frame call that BlockLuaEventsWhileShuttingDownScene may have
		// switched off during the previous scene teardown.
		allowLuaUpdateFunction = true;
		// Forgets the clone names from the previous run. CreateClone rebuilds the dictionary on
		// its next call, and the name counter restarts at zero.
		clones = null;
		numClonesCreated = 0;
		
		if(lua != null)
		{
			// The old state is disposed before it is replaced, so only one Lua state exists at a
			// time.
			lua.Dispose();
		}
		
		lua = new Lua();
		// The state goes through LuaX.Sandboxify before any host function is registered on it.
		LuaX.Sandboxify(lua);
	}

	private void Start()
	{
	}

	// -------RegisterMessages-------
	
	private void OnEnable()
	{
		// Each listener added here has a matching RemoveListener in OnDisable with the same
		// message name and handler method.
		Messenger.AddListener("BeforeBuildHighway", new Callback(this.BeforeBuildHighway));
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_ModTime", new Callback<TrackServer.Node[]>(this.HighwayBuilt_ModTime));
		Messenger<TrafficGenerator.Block[]>.AddListener("TrafficBuilt_EarlyOne", new Callback<TrafficGenerator.Block[]>(this.OnTrafficBuilt_EarlyOne));
		Messenger.AddListener("GameplayStart_EarlyOne", new Callback(this.OnGameplayStart_EarlyOne));

		Messenger.AddListener("PuzzleCollectingMatches", new Callback(this.OnPuzzleCollectingMatches));
		Messenger.AddListener("RequestFinalScoring", new Callback(this.OnRequestFinalScoring));
	}

	private void OnDisable()
	{
		// A newly constructed delegate still removes the earlier one, because delegates compare
		// equal when their target and method match.
		Messenger.RemoveListener("BeforeBuildHighway", new Callback(this.BeforeBuildHighway));
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_ModTime", new Callback<TrackServer.Node[]>(this.HighwayBuilt_ModTime));
		Messenger<TrafficGenerator.Block[]>.RemoveListener("TrafficBuilt_EarlyOne", new Callback<TrafficGenerator.Block[]>(this.OnTrafficBuilt_EarlyOne));
		Messenger.RemoveListener("GameplayStart_EarlyOne", new Callback(this.OnGameplayStart_EarlyOne));

		Messenger.RemoveListener("PuzzleCollectingMatches", new Callback(this.OnPuzzleCollectingMatches));
		Messenger.RemoveListener("RequestFinalScoring", new Callback(this.OnRequestFinalScoring));
		
		// Disabling the component also tears down the Lua state. Only the next BeforeBuildHighway
		// builds a new one.
		if(lua != null)
		{
			lua.Dispose();
			lua = null;
		}
	}

	// -------Messages-------
	private void BeforeBuildHighway()
	{
		// The mode and league are forced before the Lua state exists, so a script runs against
		// Tricky mode and the Pro league.
		Game.Instance.mode = Game.Modes.Tricky;
		Game.Instance.SetLeague(Game.Leagues.Pro);
		
		InitLua();
		// Reset here on each run. Only SetRenderViewports turns it back on, and only when the
		// script defines at least one viewport table.
		Game.Instance.renderGameCamerasToTexture = false;
		
		// Each registration finds the C# method by name through reflection, so the method must
		// stay public and its name must match exactly. GetMethod throws AmbiguousMatchException if
		// a name becomes overloaded. Lua globals use the method names, except print.
		lua.RegisterFunction("GameplaySettings", this, this.GetType().GetMethod("GameplaySettings"));
		lua.RegisterFunction("SetRenderViewports", this, this.GetType().GetMethod("SetRenderViewports"));
		// Replaces Lua's print so script output goes to the Unity log through printFromLua.
		lua.RegisterFunction("print", this, this.GetType().GetMethod("printFromLua"));		
		lua.RegisterFunction("GetPuzzle", this, this.GetType().GetMethod("GetPuzzle"));
		lua.RegisterFunction("BatchRenderEveryFrame", this, this.GetType().GetMethod("BatchRenderEveryFrame"));
		lua.RegisterFunction("BatchRender", this, this.GetType().GetMethod("BatchRender"));
		lua.RegisterFunction("UpdateBatchRenderer", this, this.GetType().GetMethod("UpdateBatchRenderer"));
		lua.RegisterFunction("GetCurrentTrackLocation", this, this.GetType().GetMethod("GetCurrentTrackLocation"));
		lua.RegisterFunction("GetCurrentTrackWorldPosition", this, this.GetType().GetMethod("GetCurrentTrackWorldPosition"));
		lua.RegisterFunction("CreateClone", this, this.GetType().GetMethod("CreateClone"));
		lua.RegisterFunction("SendCommand", this, this.GetType().GetMethod("SendCommand"));
		lua.RegisterFunction("GetInput", this, this.GetType().GetMethod("GetInput"));
		lua.RegisterFunction("SetLocalScore", this, this.GetType().GetMethod("SetLocalScore"));
		lua.RegisterFunction("SetGlobalScore", this, this.GetType().GetMethod("SetGlobalScore"));
		lua.RegisterFunction("PlayBuiltInSound", this, this.GetType().GetMethod("PlayBuiltInSound"));
		lua.RegisterFunction("GetJumpHeights", this, this.GetType().GetMethod("GetJumpHeights"));
		lua.RegisterFunction("SetPuzzle", this, this.GetType().GetMethod("SetPuzzle"));
		lua.RegisterFunction("HideBuiltinPlayerObjects", this, this.GetType().GetMethod("HideBuiltinPlayerObjects"));
		lua.RegisterFunction("SetCamera", this, this.GetType().GetMethod("SetCamera"));
		lua.RegisterFunction("HideTraffic", this, this.GetType().GetMethod("HideTraffic"));
		lua.RegisterFunction("SetSkinProperties", this, this.GetType().GetMethod("SetSkinProperties"));
		lua.RegisterFunction("PlaySound", this, this.GetType().GetMethod("PlaySound"));
		lua.RegisterFunction("GetQualityLevel", this, this.GetType().GetMethod("GetQualityLevel"));
		lua.RegisterFunction("SetScoreboardNote", this, this.GetType().GetMethod("SetScoreboardNote"));
		
		// The script runs only after every function is registered, so its top-level code can
		// already call GameplaySettings, SetCamera and the rest while it loads.
		DoCode( ModeSelect.liveCode );

		// Runs after the script, so any settings the script applied while loading are already in
		// place when the puzzle initializes.
		Puzzle.instance.Init();
	}
	
	public int GetQualityLevel()
	{
		// Unity's quality index is zero-based, and Lua receives it plus one. Index 0 becomes 1,
		// and index 3 becomes 4.
		return QualitySettings.GetQualityLevel() + 1;
	}
	
	/// <summary>
	/// Reads optional skin keys from the Lua table. If lanedividers or shoulderlines is missing,
	/// the current array is kept, and trackwidth falls back to its current value. A missing
	/// prefersteep resets to false on every call.
	/// </summary>
	public void SetSkinProperties(LuaTable table)
	{
		//lanes
		object lanesTable = table["lanedividers"];
		if (lanesTable != null)
		{
			if (lanesTable is LuaTable)
			{
				LuaTable lanesLuaTable = (LuaTable)lanesTable;
				// The Lua list becomes an object array, and element i of that array becomes
				// divider i of the new strafe array.
				object[] lanes = LuaX.Table2Array(lanesLuaTable);
				float[] _laneDividerStrafes = new float[lanes.Length];
				for(int i = 0; i < lanes.Length; i++)
				{
					// Lua numbers arrive boxed as double, so each one is unboxed as double before
					// the narrowing cast to float. A non-number entry makes this cast throw.
					_laneDividerStrafes[i] = (float)(double)lanes[i];
				}
				// The whole array is replaced, never merged, so a shorter list removes the extra
				// dividers.
				SkinManager.laneDividerStrafes = _laneDividerStrafes;
			}
		}

		object shoulderTable = table["shoulderlines"];
		if (shoulderTable != null)
		{
			if (shoulderTable is LuaTable)
			{
				LuaTable shoulderLuaTable = (LuaTable)shoulderTable;
				object[] shoulders = LuaX.Table2Array(shoulderLuaTable);
				float[] _shoulderLineStrafes = new float[shoulders.Length];
				for(int i = 0; i < shoulders.Length; i++)
				{
					_shoulderLineStrafes[i] = (float)(double)shoulders[i];
				}
				SkinManager.shoulderLineStrafes = _shoulderLineStrafes;
			}
		}

		// When trackwidth is missing, the current width is kept. prefersteep has no such fallback
		// and returns to false.
		SkinManager.trackWidth = LuaX.OtoF( table["trackwidth"], SkinManager.trackWidth );
		SkinManager.preferSteep = LuaX.OtoB( table["prefersteep"], false );
	}

	/// <summary>
	/// Takes a Lua list of one-based node numbers and turns them into zero-based indices before
	/// broadcasting "HideBlocks".
	/// </summary>
	public void HideTraffic(LuaTable table)
	{
		int[] nodes = LuaX.TableToInts(table);
		for(int i = 0; i < nodes.Length; i++)
		{
			// Shifts each value to zero-based and clamps it at 0. For example, {1, 5, 0} becomes
			// {0, 4, 0}.
			nodes[i] = Mathf.Max( 0, nodes[i]-1);
		}
		Messenger<int[]>.Broadcast("HideBlocks", nodes);
	}

	// Moves CAMERA to position and rotation
	public void SetCamera(LuaTable table)
	{
		//orientation
		
		object currentTable = table["pos"];
		// A pos key switches to a fixed camera, and nearcam and farcam are then ignored. If pos is
		// present but is not a table, nothing is changed at all. Only when pos is missing are the
		// near and far follow-camera settings read.
		if(currentTable != null)
		{
			if(currentTable is LuaTable)
			{
				SkinManager.useModForcedCamera = true;
				// Both pos and rot fall back to the zero vector when missing or unreadable.
				SkinManager.modForcedPos = LuaX.TableToVector3( table["pos"], Vector3.zero );
				SkinManager.modForcedRot = LuaX.TableToVector3( table["rot"], Vector3.zero );
			}
		}
		else
		{
			//near cam
			currentTable = table["nearcam"];
			if(currentTable != null)
			{
				if(currentTable is LuaTable)
				{
					LuaTable nearTable = (LuaTable)currentTable;
					// The same near pos and rot go to the first-person camera and to the
					// third-person near camera.
					SkinManager.firstPersonPos = LuaX.TableToVector3( nearTable["pos"], Vector3.zero );
					SkinManager.ThirdPersonNearPos = LuaX.TableToVector3( nearTable["pos"], Vector3.zero );
					
					SkinManager.firstPersonRot = LuaX.TableToVector3( nearTable["rot"], Vector3.zero );
					SkinManager.ThirdPersonNearRot = LuaX.TableToVector3( nearTable["rot"], Vector3.zero );
					
					// A missing strafiness sets the strafe factor to 0.
					SkinManager.thirdPersonNearStrafeFactor = LuaX.OtoF( nearTable["strafiness"], 0f );
				}
			}
			
			//far cam
			currentTable = table["farcam"];
			if(currentTable != null)
			{
				if(currentTable is LuaTable)
				{
					LuaTable farTable = (LuaTable)currentTable;
					// The far camera pos and rot are read from the farcam table independently of
					// nearcam, so a script can set either one or both.
					SkinManager.ThirdPersonFarPos = LuaX.TableToVector3( farTable["pos"], Vector3.zero );
					SkinManager.ThirdPersonFarRot = LuaX.TableToVector3( farTable["rot"], Vector3.zero );
					
					SkinManager.thirdPersonFarStrafeFactor = LuaX.OtoF( farTable["strafiness"], 0f );
				}
			}
		}
	}

	public void HideBuiltinPlayerObjects()
	{
		// The surfer and the vehicle are hidden by message, and SkinManager.showSurfer is also
		// cleared.
		Messenger<bool>.Broadcast("HideSurfer", true);
		SkinManager.showSurfer = false;
		Messenger<bool>.Broadcast("HideVehicle", true);
	}

	public void SetScoreboardNote(LuaTable table)
	{
		// With no secondsvisible key, 0 is passed. With no text key, the text is empty.
		float secondsVisible = LuaX.OtoF(table["secondsvisible"], 0f);
		Color? color = LuaX.TableToColor( table["color"] );
		string noteText = LuaX.OtoS( table["text"], string.Empty );
		
		// A missing or unreadable color, which TableToColor reports as null, falls back to a light
		// grey.
		if(color == null)
		{
			// Color32 converts to Color by dividing each channel by 255, giving about 0.765 for
			// 195 and an alpha of 1.
			color = new Color32(195,195,195,255);
		}
		
		Messenger<string, float, Color>.Broadcast("AddScoreboardNote", noteText, secondsVisible, color.Value);
	}

	/// <summary>
	/// Builds a nested snapshot of the grid for Lua: cells[x][y], with both indices one-based. Each
	/// cell holds type, matched, matchsize and matchcols. C# cell [0,2] appears in Lua as
	/// cells[1][3].
	/// </summary>
	public LuaTable GetPuzzle()
	{
		// Match flags are refreshed before they are read, so matched and matchedcellscount
		// describe the grid as it is now.
		Puzzle.instance.MarkMatchedCells();
		
		LuaTable cells = lua.NewTable();
		
		int matchedCount = 0;
		
		//cells
		for(int x = 0; x < Puzzle.instance.width; x++)
		{
			LuaTable colTable = lua.NewTable();
			
			for(int y = 0; y < Puzzle.instance.height; y++)
			{
				LuaTable cellTable = lua.NewTable();
				cellTable["type"] = Puzzle.instance.cells[x,y].colorID;
				cellTable["matched"] = Puzzle.instance.cells[x,y].isMatched;
				if(Puzzle.instance.cells[x,y].isMatched)
				{
					// Counts the matched cells so the total can be returned alongside the grid,
					// which saves the script a second pass.
					matchedCount++;
				}
				cellTable["matchsize"] = Puzzle.instance.cells[x,y].matchSize;
				
				LuaTable intersectTable = lua.NewTable();
				for(int k = 0; k < Puzzle.instance.cells[x,y].colsTouched.Length; k++)
				{
					// colsTouched is copied into a one-based Lua list. Element 0 becomes
					// matchcols[1].
					intersectTable[k+1] = Puzzle.instance.cells[x,y].colsTouched[k];
				}
				cellTable["matchcols"] = intersectTable;
				
				// Row y is stored at key y+1, so Lua can walk the column with ipairs.
				colTable[y+1] = cellTable;
			}
			
			cells[x+1] = colTable;
		}
		
		LuaTable returnTable = lua.NewTable();
		// The count is cast to double so Lua receives it as an ordinary number.
		returnTable["matchedcellscount"] = (double)matchedCount;
		returnTable["cells"] = cells;
		
		return returnTable;
	}
	
	/// <summary>
	/// Applies up to three optional keys in this order: trackoffset, newblocks, then cells. Any key
	/// that is missing or of the wrong type is skipped.
	/// </summary>
	public void SetPuzzle(LuaTable table)
	{
		object currentTable = table["trackoffset"];
		if(currentTable != null)
		{
			if(currentTable is double)
			{
				// Only a Lua number is accepted. The double is narrowed to float for the puzzle.
				Puzzle.instance.SetTrackOffset( (float)(double)currentTable );
			}
		}
		
		currentTable = table["newblocks"];
		if(currentTable != null)
		{
			if(currentTable is LuaTable)
			{
				LuaTable newBlocksTable = (LuaTable)currentTable;
				
				// Walks integer keys from 1 to Keys.Count, so it expects a dense list. With keys
				// {1, 3}, only keys 1 and 2 are read, and entry 3 is never reached.
				for(int i = 1; i <= newBlocksTable.Keys.Count; i++)
				{
					if(newBlocksTable[i] != null && newBlocksTable[i] is LuaTable)
					{
						LuaTable blockTable = (LuaTable)newBlocksTable[i];
						 
						// Missing fields default to type 0, strafe 0, column 0 and add_top false.
						int blockType = LuaX.OtoI(blockTable["type"],0);
						float blockStrafe = LuaX.OtoF(blockTable["collision_strafe"], 0f);
						int blockPuzzleCol = LuaX.OtoI(blockTable["puzzle_col"], 0);
						bool blockTop = LuaX.OtoB(blockTable["add_top"], false);
						
						Puzzle.instance.LaunchTransitionBlock(blockType, blockStrafe, blockPuzzleCol, blockTop);
					}
				}
				
			}
		}
		
		currentTable = table["cells"];
		if(currentTable != null)
		{
			if(currentTable is LuaTable)
			{
				LuaTable cellsTable = (LuaTable)currentTable;
				// Column x of the Lua grid is written to the zero-based cells[x, y]. A grid larger
				// than the puzzle's width or height makes the index throw.
				object[] cols = LuaX.Table2Array(cellsTable);
				for(int x = 0; x < cols.Length; x++)
				{
					if(cols[x] is LuaTable)
					{
						object[] rows = LuaX.Table2Array((LuaTable)cols[x]);
						
						for(int y = 0; y < rows.Length; y++)
						{
							if(rows[y] is LuaTable)
							{
								LuaTable cellTable = (LuaTable)rows[y];
								
								// A cell table without a type sets colorID to -1. Rows and columns
								// that are not tables leave their cells unchanged.
								Puzzle.instance.cells[x,y].colorID = LuaX.OtoI( cellTable["type"], -1 );
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Calls the script's OnPuzzleCollecting with no arguments and ignores what it returns. The
	/// script can change the grid only through registered functions such as GetPuzzle and
	/// SetPuzzle.
	/// </summary>
	public void OnPuzzleCollectingMatches()
	{
		try
        {
			// update the luamod of the puzzle as it sees fit
            LuaFunction function = lua.GetFunction("OnPuzzleCollecting");
            if (function != null)
            {
				// the puzzle table should be constructed in lua as it wishes
                object[] ret = function.Call();
            }
        }
		catch (Exception e)
		{
			// The error is logged and rebroadcast instead of rethrown, so a broken handler does
			// not stop the sender of the message.
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
	}

	/// <summary>
	/// Asks the script's OnRequestFinalScoring for a table with rawscore, finalscore and bonuses,
	/// and passes it to the final scorecard. Nothing is applied when the handler is missing or its
	/// first result is not a table.
	/// </summary>
	public void OnRequestFinalScoring()
	{
		try
        {
            LuaFunction function = lua.GetFunction("OnRequestFinalScoring");
            if (function != null)
            {
                object[] ret = function.Call();
				
				if(ret != null && ret[0] != null)
				{
					if(ret[0] is LuaTable)
					{
						LuaTable returnTable = (LuaTable)ret[0];
						
						// rawscore and finalscore default to 0 when missing.
						int rawscore = LuaX.OtoI(returnTable["rawscore"], 0);
						int finalscore = LuaX.OtoI(returnTable["finalscore"], 0);
						

						// bonuses is read as a Lua list of strings. A non-string entry makes the
						// cast throw, which is caught below, and then no final score is applied.
						object[] bonuses = LuaX.Table2Array((LuaTable)returnTable["bonuses"]);
						string[] bonuslines = new string[bonuses.Length];
						for(int i = 0; i < bonuslines.Length; i++)
						{
							bonuslines[i] = (string)bonuses[i];
						}

						ScorecardFinal.FinalizeScoreFromMod(rawscore, bonuslines, finalscore);
					}
				}
            }
        }
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
	}

	
	/// <summary>
	/// Turns the highway nodes into a one-based Lua list. Each ring carries maxair, pos, seconds,
	/// color and jumpairtime, and ring i in C# becomes entry i+1.
	/// </summary>
	public static LuaTable BuildHighwayLuaTable(Lua luaState, TrackServer.Node[] rings, bool skin)
	{
		LuaTable returnTable = luaState.NewTable();
		for(int i = 0; i < rings.Length; i++)
		{
			LuaTable ringTable = luaState.NewTable();
			
			// The same value is written under two spellings, so scripts can use either maxair or
			// maxAir.
			ringTable["maxair"]   = rings[i].maxAir;
			ringTable["maxAir"]   = rings[i].maxAir;
			LuaTable posTable = luaState.NewTable();
			{
				// Position, and color below, are sent as named-field tables rather than as
				// vectors.
				posTable["x"] = rings[i].pos.x;
				posTable["y"] = rings[i].pos.y;
				posTable["z"] = rings[i].pos.z;
			}
			ringTable["pos"]      = posTable;
			ringTable["seconds"]  = rings[i].seconds;
			LuaTable colorTable = luaState.NewTable();
			{
				colorTable["r"] = rings[i].color.r;
				colorTable["g"] = rings[i].color.g;
				colorTable["b"] = rings[i].color.b;
				colorTable["a"] = rings[i].color.a;
			}
			ringTable["color"]    = colorTable;
			ringTable["jumpairtime"] = rings[i].jumpSeconds;
			
			returnTable[i+1] = ringTable;
		}
		
		return returnTable;
	}
	
	/// <summary>
	/// Sends the built track to the script's OnTrackCreated. Any ring tables it returns replace the
	/// highway's rings, with only their positions taken from Lua.
	/// </summary>
	private void HighwayBuilt_ModTime(TrackServer.Node[] rings)
	{
		// The table is built before the try block, so an exception thrown here is not turned into
		// a LuaModError broadcast.
		LuaTable highwayTable = BuildHighwayLuaTable( lua, rings, false );
		
		try
		{
            LuaFunction function = lua.GetFunction("OnTrackCreated");
            if (function != null)
            {
                object[] ret = function.Call(highwayTable);
				
				if(ret != null)
				{
					List<TrackServer.Node> returnedRing = new List<TrackServer.Node>();
					
					if(ret[0] != null && ret[0] is LuaTable)
					{
						TrackServer.Node toRing;
						
						LuaTable firstTable = (LuaTable)ret[0];
						int c = 0;
						// c advances for every visited key, even a skipped one, so Lua entry i
						// always pairs with original ring i-1. Returning 3 tables keeps rings 0 to
						// 2 with new positions and drops the rest. Returning more entries than
						// there are rings makes rings[c] throw.
						for(int i = 1; i <= firstTable.Keys.Count; i++)
						{
							if(firstTable[i] != null && firstTable[i] is LuaTable)
							{
								//if lua isn't going to return all our original rings, we need to copy the old rings somehow, because the new rings table will replace it.
								toRing = rings[c];
		
								LuaTable ringTable = (LuaTable)firstTable[i];
								LuaTable luaPosTable = (LuaTable)ringTable["pos"];
								
								// Each ring table must have a pos table with numeric x, y and z.
								// Anything else makes the cast throw.
								toRing.pos.x = (float)(double)luaPosTable["x"];
								toRing.pos.y = (float)(double)luaPosTable["y"];
								toRing.pos.z = (float)(double)luaPosTable["z"];

								returnedRing.Add(toRing);
							}
							else
							{
								// A non-table entry is logged and left out of the result, but it
								// still uses up its original ring.
								Debug.LogError("OnTrackCreation: iteration" + i + "failed");
							}
							c++;
						}
					}
					// An empty result leaves the highway as it was.
					if(returnedRing.Count > 0)
					{
						Highway.Instance.SetRingsFromMOD( returnedRing.ToArray() );
					}
				}
            }
        }
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
	}

	
	/// <summary>
	/// Builds a one-based Lua list of traffic blocks. Node indices are shifted to one-based, and
	/// strength is scaled by the largest strength in the set.
	/// </summary>
	public static LuaTable BuildTrafficLuaTable(Lua luaState, TrafficGenerator.Block[] blocks)
	{
		// find 1.0 strength block
		float maxstrength = -1f;
		// Finds the largest strength, which will map to 1.0. With strengths 2, 4 and 8, the
		// maximum is 8.
		for(int i = 0; i < blocks.Length; i++)
		{
			if(blocks[i].fStrength > maxstrength)
			{
				maxstrength = blocks[i].fStrength;
			}
		}

		// new table
		LuaTable returnTable = luaState.NewTable();
		
		for(int i = 0; i < blocks.Length; i++)
		{
			LuaTable blockTable = luaState.NewTable();
			// impactnode, chainstart and chainend are one-based in Lua. A zero-based impactNode of
			// 0 becomes 1.
			blockTable["impactnode"] = blocks[i].impactNode + 1;
			blockTable["chainstart"] = blocks[i].chainStart + 1;
			blockTable["chainend"] = blocks[i].chainEnd + 1;
			blockTable["type"] = blocks[i].iType;
			blockTable["lane"] = blocks[i].iLane;
			// Continuing the example, strengths 2, 4 and 8 are sent as 0.25, 0.5 and 1.0.
			blockTable["strength"] = blocks[i].fStrength / maxstrength;
			blockTable["strafe"] = blocks[i].strafe;
			
			returnTable[i+1] = blockTable;
		}
		
		return returnTable;
	}

	/// <summary>
	/// Copies Game.Instance.freqBlocks into a Lua list of one-based integer lists. When freqBlocks
	/// is null, it returns null, and Lua receives nil.
	/// </summary>
	public static LuaTable BuildFreqTrafficLuaTable(Lua luaState)
	{		
		// new table
		
		if(Game.Instance.freqBlocks != null)
		{
			List<List<int>> freqBlocks = Game.Instance.freqBlocks;
			
			LuaTable returnTable = luaState.NewTable();
			
			for(int i = 0; i < freqBlocks.Count; i++)
			{
				LuaTable blockTable = luaState.NewTable();
				
				List<int> binProfile = freqBlocks[i];
				
				// Inner list element x goes to key x+1, so bin profile [3, 7] becomes {3, 7}
				// indexed from 1.
				for(int x = 0; x < binProfile.Count; x++)
				{
					blockTable[x+1] = binProfile[x];
				}
				
				returnTable[i+1] = blockTable;
			}
			
			return returnTable;
		}
		
		return null;
	}

	/// <summary>
	/// Runs two handlers in separate try blocks: first OnFreqTrafficCreated, then OnTrafficCreated.
	/// A failure in the first does not prevent the second.
	/// </summary>
	private void OnTrafficBuilt_EarlyOne(TrafficGenerator.Block[] blocks)
	{
		// get freq generation over with first
        try
		{
            LuaFunction function = lua.GetFunction("OnFreqTrafficCreated");
            if (function != null)
            {
				
                // The frequency table is built only when the script defines the handler, and
                // whatever the handler returns is ignored.
                LuaTable blocksLuaTable = BuildFreqTrafficLuaTable(lua);
                object[] ret = function.Call(blocksLuaTable);
			}
        }
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
		
		// and then build the visible traffic
		
		LuaTable blocksLuaTable2 = BuildTrafficLuaTable(lua, blocks);
		
		// OnTrafficCreated may return a list of block tables. These replace the game's blocks
		// through Game.Instance.SetBlocks.
		try
        {
            LuaFunction function = lua.GetFunction("OnTrafficCreated");
            if (function != null)
            {
                object[] ret = function.Call(blocksLuaTable2);
				
				if(ret != null)
				{
					List<TrafficGenerator.Block> returnedBlocks = new List<TrafficGenerator.Block>();
					
					if(ret[0] != null && ret[0] is LuaTable)
					{
						TrafficGenerator.Block toBlock;
						
						LuaTable firstTable = (LuaTable)ret[0];
						int freqIdCounter = 0;
						// freqIdCounter advances for every visited key, so Lua entry i always
						// starts from original block i-1. Returning more entries than there are
						// blocks makes blocks[freqIdCounter] throw.
						for(int i = 1; i <= firstTable.Keys.Count; i++)
						{
							if(firstTable[i] != null && firstTable[i] is LuaTable)
							{
								//if lua isn't going to return all our original blocks, (like if it wants to shorten the traffic) we need to copy the old blocks somehow.
								toBlock = blocks[freqIdCounter];
			
								LuaTable blockTable = (LuaTable)firstTable[i];
								// One-based values go back to zero-based, clamped at 0, so
								// impactnode 1 and impactnode 0 both become 0. All seven fields
								// must be Lua numbers, or the cast throws.
								toBlock.impactNode = Mathf.Max(0, (int)(double)blockTable["impactnode"] - 1);
								toBlock.chainStart = Mathf.Max(0, (int)(double)blockTable["chainstart"] - 1);
								toBlock.chainEnd   = Mathf.Max(0, (int)(double)blockTable["chainend"] - 1);
								toBlock.iType      = (int)(double)blockTable["type"];
								toBlock.iLane      = (int)(double)blockTable["lane"];
								// The strength written back is whatever Lua returns. An untouched
								// block of original strength 8 in a set with maximum 8 comes back
								// as 1.0.
								toBlock.fStrength  = (float)(double)blockTable["strength"];
								toBlock.strafe     = (float)(double)blockTable["strafe"];
			
								returnedBlocks.Add(toBlock);
							}
							else
							{
								// A non-table entry is logged and dropped, but it still uses up
								// its original block.
								Debug.LogError("iteration" + i + "failed");
							}
							freqIdCounter++;
						}
					}
					// Unlike the track handler, this runs whenever the call returned anything. If
					// the first result is not a table, an empty array is passed.
					Game.Instance.SetBlocks( returnedBlocks.ToArray() );
				}
			}
        }
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
	}

	// OnGameplayStart_EarlyOne
	private void OnGameplayStart_EarlyOne()
	{
		try
        {
            // Calls the script's OnSkinLoaded, if it exists, with no arguments, and ignores its
            // result.
            LuaFunction function = lua.GetFunction("OnSkinLoaded");
            if (function != null)
            {
                object[] ret = function.Call();
            }
        }
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}
	}

	// -------Lua Calls-------
	public void DoCode(string code)
	{
		try
		{
			// Executes the whole script chunk. Its return values are not used.
			object[] ret = lua.DoString(code);
		}
		catch (Exception e)
		{
			Debug.LogError("LuaMod error: " + e.ToString());
			Messenger<string>.Broadcast("LuaModError", e.ToString());
		}

		// The lookup happens even after an error, so an Update defined before the failing line is
		// still picked up. Without an Update global, the handle stays null.
		LuaUpdateFunction = lua.GetFunction("Update");
	}

	/// <summary>
	/// Bound as Lua's print, with only the first argument reaching it. Tables are printed
	/// recursively, and nil prints nothing.
	/// </summary>
	public void printFromLua(object o)
	{
		if (o != null)
		{
			if (o is LuaTable)
			{
				Debug.Log("Lua:" + LuaX.TableToString_Recursive((LuaTable)o));
			}
			else
			{
				Debug.Log("Lua:" + o.ToString());
			}
		}
	}

	/// <summary>
	/// Settings follow two patterns. Keys read through a LuaX helper with a default are reset to
	/// that default on every call when missing. Keys read with an explicit type check leave the
	/// current value untouched when missing or of the wrong type. usetraffic becomes true when
	/// absent, while a missing gravity keeps the old gravity.
	/// </summary>
	public void GameplaySettings(LuaTable table)
	{
		Debug.Log ("GameplaySettings called in LuaMods");
		
		// Uses the current jump height scaler as the default, so a missing key keeps it.
		CharacterManager.Instance.postPhysicsJumpHeightScaler = LuaX.OtoF(table["jumpheightscaler"], CharacterManager.Instance.postPhysicsJumpHeightScaler);

		object obj = table["gravity"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.gravity = (float)(double)obj;
			}
		}
		
		// The following LuaX lines reset their fields when the key is absent: usetraffic and
		// automatic_traffic_collisions to true, and usejumpmarkers to false.
		CharacterManager.Instance.useTraffic = LuaX.OtoB( table["usetraffic"], true );

		obj = table["airstrafing"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.airStrafing = (bool)obj;
			}
		}
		
		CharacterManager.Instance.useJumpMarkers = LuaX.OtoB( table["usejumpmarkers"], false );
		
		CharacterManager.Instance.fullGrid_CollectionGraceTime = LuaX.OtoF( table["fullgrid_collectiongracetime"], 0f );
		
		CharacterManager.Instance.useAutomaticTrafficCollision = LuaX.OtoB( table["automatic_traffic_collisions"], true );
		
		CharacterManager.Instance.usePuzzleGrid = LuaX.OtoB(table["usepuzzlegrid"], true);
		// The grid size defaults to 7 rows by 3 columns when missing.
		CharacterManager.Instance.puzzleRows = LuaX.OtoI(table["puzzlerows"], 7);
		CharacterManager.Instance.puzzleCols = LuaX.OtoI(table["puzzlecols"], 3);
		
		
		obj = table["cleargridonlanding"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.clearGridOnLanding = (bool)obj;
			}
		}
		
		obj = table["forceclearsinglecolumns"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.onOverflow_CollectOnlyOneColumn = (bool)obj;
			}
		}
		
		obj = table["forcecollectiononoverfill"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.forceClear = (bool)obj;
			}
		}
		
		obj = table["show_x_in_a_row_text"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.useXInARowText = (bool)obj;
			}
		}
		
		CharacterManager.Instance.useBlockTrailToOptimalJumps = LuaX.OtoB( table["useBlockTrailToOptimalJumps"], false );

		// This is an integer setting. A Lua value of 2.7 arrives through OtoI rather than as a
		// float.
		CharacterManager.Instance.removeBlocksNearOptimalJumps = LuaX.OtoI( table["removeBlocksNearOptimalJumps"], 0 );
		
		//pinata casino
		CharacterManager.Instance.usePinatas = LuaX.OtoB( table["usePinatas"], false );
		
		CharacterManager.Instance.useAirBlocks = LuaX.OtoB( table["useAirBlocks"], false );
		
		CharacterManager.Instance.blocksInLanes = LuaX.OtoB( table["blocksInLanes"], true );

		obj = table["cancrash"];
		if (obj != null)
		{
			if (obj is bool)
			{
				// The meaning is inverted. cancrash = false sets safeTricksOnly to true.
				CharacterManager.Instance.safeTricksOnly = !((bool)obj);
			}
		}

		obj = table["canpush"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.canPush = (bool)obj;
			}
		}
		
		obj = table["canScoop"];
		if(obj != null)
		{
			if(obj is bool)
			{
				CharacterManager.Instance.canScoop = (bool)obj;
			}
		}

		obj = table["multilane"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.multiLane = (bool)obj;
			}
		}

		obj = table["colorcount"];
		if (obj != null)
		{
			if (obj is double)
			{
				// Truncated toward zero, so a colorcount of 4.9 becomes 4.
				CharacterManager.Instance.colorCount = (int)(double)obj;
			}
		}

		obj = table["greypercent"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.greyPercent = (float)(double)obj;
			}
		}

		obj = table["greyrandomdistribution"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.greyRandomDistribution = (bool)obj;
			}
		}

		obj = table["usecaterpillars"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.caterpillars = (bool)obj;
			}
		}

		obj = table["minimummultiplier"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.minimumMultiplier = (float)(double)obj;
			}
		}

		obj = table["jumpautofixscaler"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.jumpOptimizationFudge_Scaler = (float)(double)obj;
			}
		}

		obj = table["sideview"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.sideScroller = (bool)obj;
			}
		}

		obj = table["degreyatlandingzone"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.fixGreysAtLandingZone = (bool)obj;
			}
		}

		obj = table["launchtrickmultiplier"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.launchTrickMultiplier = (float)(double)obj;
			}
		}

		obj = table["autofinishgamepadjumps"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.autoFinishGamepadJumpStrafes = (bool)obj;
			}
		}

		obj = table["autofinishmousejumps"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.autoFinishMouseJumpStrafes = (bool)obj;
			}
		}
		
		obj = table["puzzlematchmultiplier"];
		if(obj != null)
		{
			if(obj is double)
			{
				CharacterManager.Instance.matchCollectionPointsMultiplier = (float)(double)obj;
			}
		}
		
		obj = table["stealthscoremultiplier"];
		if(obj != null)
		{
			if(obj is double)
			{
				CharacterManager.Instance.noGreysHit_MultiplierToFinalScore = (float)(double)obj;
			}
		}
		
		obj = table["secondstoblockjumpsafterlanding"];
		if(obj != null)
		{
			if(obj is double)
			{
				CharacterManager.Instance.secondsToBlockSquattingAfterLanding = (float)(double)obj;
			}
		}
		
		obj = table["easytraffic"];
		if(obj != null)
		{
			if(obj is bool)
			{
				CharacterManager.Instance.forceEasyTraffic = (bool)obj;
			}
		}

		obj = table["jumpmode"];
		if (obj != null)
		{
			if (obj is string)
			{
				string jmode = (string)obj;
				// The match is exact and case-sensitive, and an unknown string falls through to
				// "none". Every branch sets all five flags, so no earlier jump setting survives.
				// "ramps", "button" and "wake" set canJump, while "auto" leaves canJump false and
				// sets jumpAuto.
				switch (jmode)
				{
				default:
				case "none":
					CharacterManager.Instance.useRamps = false;
					CharacterManager.Instance.canJump = false;
					CharacterManager.Instance.jumpWake = false;
					CharacterManager.Instance.jumpButton = false;
					CharacterManager.Instance.jumpAuto = false;
					break;
				case "ramps":
					CharacterManager.Instance.useRamps = true;
					CharacterManager.Instance.canJump = true;
					CharacterManager.Instance.jumpWake = false;
					CharacterManager.Instance.jumpButton = false;
					CharacterManager.Instance.jumpAuto = false;
					break;
				case "button":
					CharacterManager.Instance.useRamps = false;
					CharacterManager.Instance.canJump = true;
					CharacterManager.Instance.jumpWake = false;
					CharacterManager.Instance.jumpButton = true;
					CharacterManager.Instance.jumpAuto = false;
					break;
				case "wake":
					CharacterManager.Instance.useRamps = false;
					CharacterManager.Instance.canJump = true;
					CharacterManager.Instance.jumpWake = true;
					CharacterManager.Instance.jumpButton = false;
					CharacterManager.Instance.jumpAuto = false;
					break;
				case "auto":
					CharacterManager.Instance.useRamps = false;
					CharacterManager.Instance.canJump = false;
					CharacterManager.Instance.jumpWake = false;
					CharacterManager.Instance.jumpButton = false;
					CharacterManager.Instance.jumpAuto = true;
					break;
				}
			}
		}

		obj = table["minimumjump_airtime"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.minimumJump_Time = (float)(double)obj;
			}
		}

		obj = table["minimumjump_height"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.minimumJump_MaxHeight = (float)(double)obj;
			}
		}

		obj = table["startingscore"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.startingscore = (float)(double)obj;
			}
		}

		obj = table["pointspergrey"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.pointspergrey = (float)(double)obj;
			}
		}

		obj = table["pointspercolor"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.pointspercolor = (float)(double)obj;
			}
		}

		obj = table["matchcollectionseconds"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.matchCollectionTime = (float)(double)obj;
			}
		}

		obj = table["minmatchsize"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.minMatchSize = (int)(double)obj;
			}
		}

		obj = table["greyaction"];
		if (obj != null)
		{
			if (obj is string)
			{
				// Lower-cased first, so "EraseColumn" and "erasecolumn" behave the same. Several
				// aliases map to each mode, and an unknown value falls back to stayingrid.
				string greyAction = ((string)obj).ToLower();
				switch (greyAction)
				{
					default:
					case "normal":
					CharacterManager.Instance.greyBlockMode = CharacterManager.GREYBLOCKMODE.stayingrid;
					break;
					
					case "eraseone":
					case "erasesingle":
					case "eraseblock":
					CharacterManager.Instance.greyBlockMode = CharacterManager.GREYBLOCKMODE.deletesingle;
					break;
					
					case "erasecolumn":
					CharacterManager.Instance.greyBlockMode = CharacterManager.GREYBLOCKMODE.deletecolumn;
					break;
					
					case "erasegrid":
					case "eraseall":
					CharacterManager.Instance.greyBlockMode = CharacterManager.GREYBLOCKMODE.deleteall;
					break;
				}
			}
		}

		obj = table["trickdurations"];
		// When TableToFloats returns null, the current trick durations are kept.
		float[] fl = LuaX.TableToFloats(obj);
		if(fl != null)
		{
			CharacterManager.Instance.trickDurations = fl;
		}

		obj = table["trickpoints"];
		float[] fl2 = LuaX.TableToFloats(obj);
		if(fl2 != null)
		{
			CharacterManager.Instance.trickPoints = fl2;
		}

		obj = table["playerminspeed"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.playerminspeed = (float)(double)obj;
			}
		}

		obj = table["playermaxspeed"];
		if (obj != null)
		{
			if (obj is double)
			{
				// playermaxspeed is stored in the field named playerspeed.
				CharacterManager.Instance.playerspeed = (float)(double)obj;
			}
		}

		obj = table["minimumbestjumptime"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.minimumBestJumpTime = (float)(double)obj;
			}
		}

		obj = table["uphilltiltscaler"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.exsteepUphillScaler = (float)(double)obj;
			}
		}

		obj = table["downhilltiltscaler"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.exsteepDownhillScaler = (float)(double)obj;
			}
		}

		obj = table["uphilltiltsmoother"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.fTiltSmootherUphill = (float)(double)obj;
			}
		}

		obj = table["downhilltiltsmoother"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.fTiltSmootherDownhill = (float)(double)obj;
			}
		}

		obj = table["useadvancedsteepalgorithm"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.useAveragedFlatSlopes = (bool)obj;
			}
		}

		obj = table["alldownhill"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.bDownhillOnly = (bool)obj;
			}
		}

		obj = table["railedblockscanbegrey"];
		if (obj != null)
		{
			if (obj is bool)
			{
				CharacterManager.Instance.allowRailedBlocksToGrey = (bool)obj;
			}
		}

		obj = table["trafficcompression"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.trafficCompression = (float)(double)obj;
			}
		}

		obj = table["watercompression"];
		if (obj != null)
		{
			if (obj is double)
			{
				CharacterManager.Instance.waterCompression = (float)(double)obj;
			}
		}
		
		obj = table["autocenter"];
		if(obj != null)
		{
			if(obj is bool)
			{
				// These three settings are broadcast at once instead of being stored on the
				// character manager.
				Messenger<bool>.Broadcast("SetSurferAutoCentering", (bool)obj);
			}
		}
		
		obj = table["maxstrafe"];
		if(obj != null)
		{
			if(obj is double)
			{
				Messenger<float>.Broadcast("SetSurferMaxStrafe", (float)(double)obj);
			}
		}
		
		obj = table["usesnowboardphysics"];
		if(obj != null)
		{
			if(obj is bool)
			{
				Messenger<bool>.Broadcast("SetUseSnowboardPhysics", (bool)obj);
			}
		}

		// The number of frequency bins defaults to 0 and is capped at 256. A request for 300 gives
		// 256, and values at or below 256 pass through unchanged.
		Game.Instance.numSeperateFrequenncyBinsToCalculateTrafficFor = LuaX.OtoI(table["freqtrafficbins"], 0);
		Game.Instance.numSeperateFrequenncyBinsToCalculateTrafficFor = Mathf.Min(256, Game.Instance.numSeperateFrequenncyBinsToCalculateTrafficFor);
	}

	/// <summary>
	/// Each table-valued entry of the argument becomes one viewport with pos, Euler rot and scale.
	/// Entries that are not tables are ignored. If there is at least one table entry, the game
	/// cameras render to texture.
	/// </summary>
	public void SetRenderViewports(LuaTable table)
	{
		List<NOTATRANSFORM> visualizerTransforms = new List<NOTATRANSFORM>();

		//"pos" 
		//"rot"
		//"scale"

		foreach (DictionaryEntry pair in table)
		{
			if (pair.Value is LuaTable)
			{
				Game.Instance.renderGameCamerasToTexture = true;

				LuaTable transformTable = (LuaTable)pair.Value;
				NOTATRANSFORM v;
				v.pos = LuaX.TableToVector3(transformTable["pos"]);
				Vector3 rot = LuaX.TableToVector3(transformTable["rot"]);
				// rot is read as Euler angles in degrees and stored as a quaternion.
				v.rot = Quaternion.Euler(rot);
				v.scale = LuaX.TableToVector3(transformTable["scale"]);

				visualizerTransforms.Add(v);

				// The same growing list is stored and broadcast after each entry is added.
				// Listeners receive it once per viewport, holding 1, then 2, and so on.
				Game.Instance.visualizerTransforms = visualizerTransforms;

				Messenger<List<NOTATRANSFORM>>.Broadcast("DefineVisualizerViewports", visualizerTransforms, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
	}

	// "PlaySound": {"name", "volume", "pitch", "loopseconds"}
	public void PlaySound( LuaTable table )
	{
		// Nothing plays without a name. Otherwise volume and pitch default to 1 and loopseconds to
		// 0.
		string soundName = LuaX.OtoS(table["name"], string.Empty);
		
		if(!string.IsNullOrEmpty(soundName))
		{
			float volume = LuaX.OtoF( table["volume"], 1f );
			float pitch = LuaX.OtoF( table["pitch"], 1f );
			float loopSeconds = LuaX.OtoF( table["loopseconds"], 0f );
			
			SoundEffectManager.instance.PlaySound(soundName, volume, pitch, loopSeconds);
		}
	}

	public void PlayBuiltInSound( LuaTable table )
	{
		string soundType = LuaX.OtoS(table["soundType"], "none");
		// Only the soundType "grunt" does anything, and it is matched case-insensitively. The
		// avatar name defaults to "na".
		if(string.Compare(soundType, "grunt", true) == 0)
		{
			// play grunt sound
			string avatarName = LuaX.OtoS(table["avatar"], "na");
			SoundEffectManager.instance.PlayGrunt(avatarName);
		}
		
		// Releases the host's reference to the Lua table once its fields have been read.
		table.Dispose();
	}

	/// <summary>
	/// A plain value holding a viewport's position, rotation and scale, used so a placement can be
	/// passed around without a Transform component.
	/// </summary>
	public struct NOTATRANSFORM
	{
		public Vector3 pos;
		public Quaternion rot;
		public Vector3 scale;
	}
	
	public LuaTable GetJumpHeights(LuaTable table)
	{
		// Starts from the playhead's current ring. A launchNode from Lua is used exactly as given,
		// without the one-based adjustment that other functions apply.
		int nodeIndex = SongSync.Playhead.iCurrentRing;
		
		// if the lua script passes a node argument, set the nodeIndex to that
		if(table != null)
		{
			nodeIndex = LuaX.OtoI( table["launchNode"], nodeIndex );
		}

		TrackServer.Node[] rings = Highway.Instance.rings;
		
		// The node that this search returns becomes the launch point for the height calculation
		// below.
		TrackServer.Node bestRing = Highway.Instance.FindBestJumpRing(nodeIndex, -0.3f, 0.2f, 999f);

		int bestGenericRingIndex = bestRing.index;

		// do jump calc using the GENERATED node this time, the previous input was the ThrusterSound's interpolated node.
		int bestGeneratedRingIndex = bestGenericRingIndex;

		float launchTime = rings[bestGeneratedRingIndex].seconds;

		//Calculate Height against End Node
		SongSync.HighwayPosition launchPosition = new SongSync.HighwayPosition();
		launchPosition.Init(bestGenericRingIndex);
		// Returns how many heights were calculated. The values themselves come from the shared
		// jumpHeightsLocalPlayer buffer, and only that many leading entries are copied.
		int numIterationsCalculated = FlightPathCalculator.Instance.CalculateJumpHeights(launchPosition, rings);
		float[] heights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;
		
		// output heights to lua

		LuaTable heightTable = lua.NewTable();

		for(int i = 0; i < numIterationsCalculated; i++)
		{
			// Height i is returned as entry i+1, so Lua receives a one-based list.
			heightTable[i + 1] = heights[i];
		}

		return heightTable;
	}

	// table: { "name", "prefabName", "attachToTrackWithNodeOffset", "transform", inheritAttachedRotation }
	public void CreateClone(LuaTable table)
	{
		// Clones are tracked by name. The stored value is the parent object, which is the one that
		// gets attached to the highway.
		if(clones == null)
		{
			clones = new Dictionary<string, GameObject>();
		}
		
		// Create our new GameObject
		string prefabName = LuaX.OtoS( table["prefabName"], "AvatarBot" );
		
		GameObject mainGo = null;
		GameObject clonedSource = null;
		GameObject cloneGo = null;
		GameObject cloneParent = null;
		
		bool isAttached = false;
		
		// "vehicle" is matched case-insensitively. It copies the scene vehicle under a new empty
		// parent, attaches that parent to the highway at the requested node offset, and copies the
		// source vehicle's tilt and rooster settings.
		if(prefabName.ToLower() == "vehicle")
		{
			cloneParent = new GameObject();
			cloneGo = (GameObject)GameObject.Instantiate(SceneManager.instance.vehicle);
			cloneGo.transform.parent = cloneParent.transform;
			
			AttachToHighway attach = cloneParent.AddComponent<AttachToHighway>();
			attach.ringOffset = LuaX.OtoF( table["attachToTrackWithNodeOffset"], 0f );
			
			Vehicle sourceVehicle = SceneManager.instance.vehicle.GetComponentInChildren<Vehicle>();
			Vehicle cloneVehicle = cloneGo.GetComponentInChildren<Vehicle>();
			
			if(sourceVehicle.vps.smoothTilting)
			{
				attach.smoothTilting = true;
				attach.smoothTiltSpeed = sourceVehicle.vps.tiltingSpeed;
				attach.smoothTilt_MaxOffset = sourceVehicle.vps.maxTiltingOffset;
			}
		
			//show rooster?
			if(sourceVehicle.vps.useRooster)
			{
				((MonoBehaviour)cloneVehicle.rooster).gameObject.SetActive( true );
				cloneVehicle.rooster.ringPositionOffset = sourceVehicle.vps.waterRoosterZOffset;
			}
			else
			{
				((MonoBehaviour)cloneVehicle.rooster).gameObject.SetActive( false );
			}
			
			isAttached = true;

			// Points the clone at the source vehicle's mesh object through MeshReferencer.
			MeshReferencer mr = cloneVehicle.vehicle.AddComponent<MeshReferencer>();
			mr.sourceGo = sourceVehicle.vehicle;

			// The surfer link on the cloned vehicle is cleared.
			cloneVehicle.surfer = null;
		}
		else if(SceneManager.instance.prototypes.ContainsKey(prefabName ))
		{
			//AvatarBot
			mainGo = SceneManager.instance.prototypes[prefabName].go;
			
			// For a prototype, the root is instantiated and activated, and its first child becomes
			// the clone. The original's first child is remembered as the mesh source. An unknown
			// prefab name creates nothing, and only the table is disposed.
			clonedSource = mainGo.transform.GetChild(0).gameObject;
			cloneParent = (GameObject)GameObject.Instantiate( mainGo );
			cloneParent.SetActive(true);
			
			cloneGo = cloneParent.transform.GetChild(0).gameObject;
		}

		if(cloneParent != null)
		{
			// Give it the mesh prefab instead of making a new one
			if(clonedSource != null)
			{
				MeshReferencer mr = cloneGo.AddComponent<MeshReferencer>();
				mr.sourceGo = clonedSource;
			}
			
			// Every clone gets PrototypeCommands, and Show is sent to all components on the clone
			// object.
			cloneGo.AddComponent<PrototypeCommands>();
			
			cloneGo.SendMessage("Show");
			
			object t;
			// A vehicle is already attached, so attachToTrackWithNodeOffset is read here only for
			// prototypes. It must be a number, and inheritAttachedRotation is read only when the
			// clone gets attached.
			if(isAttached == false)
			{
				t = table["attachToTrackWithNodeOffset"];
				if(t != null)
				{
					if(t is double)
					{
						isAttached = true;
						AttachToHighway_Custom attach = cloneParent.AddComponent<AttachToHighway_Custom>();
						attach.ringOffset = (float)(double)t;
					
						t = table["inheritAttachedRotation"];
						if(t != null)
						{
							if(t is bool)
							{
								attach.inheritHighwayRotation = (bool)t;
							}
						}
					}
				}
			}
			
			t = table["transform"];
			
			if(t != null)
			{
				if(t is LuaTable)
				{
					Transform cloneTransform = cloneGo.transform;
					// The transform is applied to the child clone, not to the parent that the
					// highway attachment moves.
					LuaX.ApplyTransform( (LuaTable)t, cloneTransform );
				}
			}

			string name = LuaX.OtoS( table["name"], null );
			if(name == null)
			{
				// Unnamed clones are called "clonename" plus the count of all clones created so
				// far. After one named clone, the next unnamed one is "clonename1".
				name = "clonename" + numClonesCreated;
			}

			if(clones.ContainsKey(name ))
			{
				// Reusing a name destroys the object previously stored under it before the new one
				// takes its place.
				UnityEngine.GameObject.Destroy(clones[name]);
			}
			clones[name ] = cloneParent;
			
			numClonesCreated++;
		}

		table.Dispose();
	}

	public LuaTable GetCurrentTrackWorldPosition()
	{
		// Uses the position interpolated between nodes at the playhead, not the nearest node.
		TrackServer.Node currentNode = Highway.Instance.GetInterpolatedNode(SongSync.Playhead);

		LuaTable movementTable = lua.NewTable();

		movementTable["x"] = currentNode.pos.x;
		movementTable["y"] = currentNode.pos.y;
		movementTable["z"] = currentNode.pos.z;

		// The same coordinates are also stored under keys 1 to 3, so Lua can read pos.x or pos[1].
		movementTable[1] = currentNode.pos.x;
		movementTable[2] = currentNode.pos.y;
		movementTable[3] = currentNode.pos.z;

		return movementTable;
	}
	public double GetCurrentTrackLocation()
	{
		// The playhead's ring position made one-based, so ringPos 10.25 is returned as 11.25.
		return 1.0 + SongSync.Playhead.ringPos;
	}

	public void BatchRender(LuaTable table)
	{
		LuaX.BatchRender( table );
	}
	
	public void UpdateBatchRenderer(LuaTable table)
	{
		string uniqueName = LuaX.OtoS( table["uniqueName"], null );
		// Does nothing when uniqueName is missing or empty, when no renderer has been registered
		// yet, or when no renderer exists under that name.
		if(!string.IsNullOrEmpty( uniqueName ) && batchRenderers != null)
		{
			BatchRenderEveryFrame bre;
			batchRenderers.TryGetValue(uniqueName, out bre);
			if(bre != null)
			{
				LuaX.UpdateBatchRenderer( bre, table );
			}
		}
	}

	/// <summary>
	/// Creates a per-frame batch renderer from the table. If uniqueName is given, the renderer is
	/// stored under it, replacing the dictionary entry for an earlier one of the same name. Without
	/// a name, the renderer is created but cannot be found later by UpdateBatchRenderer.
	/// </summary>
	public void BatchRenderEveryFrame(LuaTable table)
	{
		if(batchRenderers == null)
		{
			batchRenderers = new Dictionary<string, BatchRenderEveryFrame>();
		}

		string uniqueName = LuaX.OtoS( table["uniqueName"], null );
		BatchRenderEveryFrame br = LuaX.BatchRenderEveryFrame( table );

		if(uniqueName != null)
		{
			batchRenderers[ uniqueName ] = br;
		}
		
		table.Dispose();
	}

	public void SetGlobalScore(LuaTable table)
	{
		// The score defaults to 0 and showdelta to true.
		int score = LuaX.OtoI( table["score"], 0 );
		bool showdelta = LuaX.OtoB( table["showdelta"], true );
		
		Messenger<int, bool>.Broadcast( "SetScoreFromMod", score, showdelta );

		table.Dispose();
	}

	public void SetLocalScore(LuaTable table)
	{
		string name = LuaX.OtoS( table["name"], "nameless" );
		// The integer is cast to uint, so a negative score wraps around, and -1 becomes
		// 4294967295.
		uint score = (uint)LuaX.OtoI( table["score"], 0 );

		// displayScore is optional and passed as null when missing.
		LiveScoreboard.instance.SetScore(name, score, LuaX.OtoS( table["displayScore"], null ));
		
		table.Dispose();
	}

	/// <summary>
	/// Builds a new input table on each call: mouse, keyboard, and players[1] to players[4]. Update
	/// passes it to Lua every frame and disposes it afterwards.
	/// </summary>
	public LuaTable GetInput()
	{
		LuaTable returnTable = null; //Keys: 1-4 corresponding to player slots
		LuaTable mouseTable = null; //Mouse keys {"x","y","LMB","RMB","MMB"}
		LuaTable keyboardTable = null; //Keyboard keys
		LuaTable wrapperTable= null;
		LuaTable t1= null;
		LuaTable t2= null;
		LuaTable t3= null;
		LuaTable t4= null;
		
		
		if(returnTable == null)
		{
			returnTable = lua.NewTable();
		}

		if(mouseTable == null)
		{
			mouseTable = lua.NewTable();
		}

		if(keyboardTable == null)
		{
			keyboardTable = lua.NewTable();
		}

		if(wrapperTable == null)
		{
			wrapperTable = lua.NewTable();
		}

		if(t1 == null)
		{
			t1 = lua.NewTable();
		}

		if(t2 == null)
		{
			t2 = lua.NewTable();
		}

		if(t3 == null)
		{
			t3 = lua.NewTable();
		}

		if(t4 == null)
		{
			t4 = lua.NewTable();
		}

		// Mouse movement and scroll are read from Unity axes, and the three buttons report their
		// held state.
		mouseTable["x"] = Input.GetAxis("Mouse X");
		mouseTable["y"] = Input.GetAxis("Mouse Y");
		mouseTable["LMB"] = Input.GetMouseButton(0);
		mouseTable["RMB"] = Input.GetMouseButton(1);
		mouseTable["MMB"] = Input.GetMouseButton(2);
		mouseTable["wheel"] = Input.GetAxis("Mouse ScrollWheel");

		returnTable["mouse"] = mouseTable;
		
		// The keyboard table lists only letters, arrows and top-row digits that went down this
		// frame, each set to true. Keys not pressed are nil, not false. anykey can be true even
		// when the key pressed is not in this list, and nokeys is set only when nothing went down.
		if(Input.anyKeyDown == true)
		{
			keyboardTable["anykey"] = true;
			if(Input.GetKeyDown(KeyCode.A)== true)
			{
				keyboardTable["a"] = true;
			}
			if(Input.GetKeyDown(KeyCode.B)== true)
			{
				keyboardTable["b"] = true;
			}
			if(Input.GetKeyDown(KeyCode.C)== true)
			{
				keyboardTable["c"] = true;
			}
			if(Input.GetKeyDown(KeyCode.D)== true)
			{
				keyboardTable["d"] = true;
			}
			if(Input.GetKeyDown(KeyCode.E)== true)
			{
				keyboardTable["e"] = true;
			}
			if(Input.GetKeyDown(KeyCode.F)== true)
			{
				keyboardTable["f"] = true;
			}
			if(Input.GetKeyDown(KeyCode.G)== true)
			{
				keyboardTable["g"] = true;
			}
			if(Input.GetKeyDown(KeyCode.H)== true)
			{
				keyboardTable["h"] = true;
			}
			if(Input.GetKeyDown(KeyCode.I)== true)
			{
				keyboardTable["i"] = true;
			}
			if(Input.GetKeyDown(KeyCode.J)== true)
			{
				keyboardTable["j"] = true;
			}
			if(Input.GetKeyDown(KeyCode.K)== true)
			{
				keyboardTable["k"] = true;
			}
			if(Input.GetKeyDown(KeyCode.L)== true)
			{
				keyboardTable["l"] = true;
			}
			if(Input.GetKeyDown(KeyCode.M)== true)
			{
				keyboardTable["m"] = true;
			}
			if(Input.GetKeyDown(KeyCode.N)== true)
			{
				keyboardTable["n"] = true;
			}
			if(Input.GetKeyDown(KeyCode.O)== true)
			{
				keyboardTable["o"] = true;
			}
			if(Input.GetKeyDown(KeyCode.P)== true)
			{
				keyboardTable["p"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Q)== true)
			{
				keyboardTable["q"] = true;
			}
			if(Input.GetKeyDown(KeyCode.R)== true)
			{
				keyboardTable["r"] = true;
			}
			if(Input.GetKeyDown(KeyCode.S)== true)
			{
				keyboardTable["s"] = true;
			}
			if(Input.GetKeyDown(KeyCode.T)== true)
			{
				keyboardTable["t"] = true;
			}
			if(Input.GetKeyDown(KeyCode.U)== true)
			{
				keyboardTable["u"] = true;
			}
			if(Input.GetKeyDown(KeyCode.V)== true)
			{
				keyboardTable["v"] = true;
			}
			if(Input.GetKeyDown(KeyCode.W)== true)
			{
				keyboardTable["w"] = true;
			}
			if(Input.GetKeyDown(KeyCode.X)== true)
			{
				keyboardTable["x"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Y)== true)
			{
				keyboardTable["y"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Z)== true)
			{
				keyboardTable["z"] = true;
			}
			
			if(Input.GetKeyDown(KeyCode.UpArrow)== true)
			{
				keyboardTable["uparrow"] = true;
			}
			if(Input.GetKeyDown(KeyCode.DownArrow)== true)
			{
				keyboardTable["downarrow"] = true;
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow)== true)
			{
				keyboardTable["leftarrow"] = true;
			}
			if(Input.GetKeyDown(KeyCode.RightArrow)== true)
			{
				keyboardTable["rightarrow"] = true;
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha1)== true)
			{
				keyboardTable["1"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)== true)
			{
				keyboardTable["2"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)== true)
			{
				keyboardTable["3"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha4)== true)
			{
				keyboardTable["4"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha5)== true)
			{
				keyboardTable["5"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha6)== true)
			{
				keyboardTable["6"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha7)== true)
			{
				keyboardTable["7"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha8)== true)
			{
				keyboardTable["8"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha9)== true)
			{
				keyboardTable["9"] = true;
			}
			if(Input.GetKeyDown(KeyCode.Alpha0)== true)
			{
				keyboardTable["0"] = true;
			}
		}
		else
		{
			keyboardTable["nokeys"] = true;
		}
		
		returnTable["keyboard"] = keyboardTable;
		
		t1["Horizontal"] = Input.GetAxis ("Horizontal");
		t1["Vertical"] = Input.GetAxis ("Vertical");
		
		// These axis names must exist in Unity's input settings, or Input.GetAxis throws.
		t1["Horizontal2"] = Input.GetAxis ("Horizontal 2");
		t1["Vertical2"] = Input.GetAxis ("Vertical 2");
		
		// Player 1's first two buttons are also triggered by the up and down arrows or by the left
		// and right mouse buttons. These report held state, unlike the keyboard table.
		t1["button1"] = Input.GetButton("Button 1") || Input.GetKey(KeyCode.UpArrow) || Input.GetMouseButton(0);
		t1["button2"] = Input.GetButton("Button 2") || Input.GetKey(KeyCode.DownArrow) || Input.GetMouseButton(1);
		t1["button3"] = Input.GetButton("Button 3");
		t1["button4"] = Input.GetButton("Button 4");
		
		// All four players share the same mouse table.
		t1["mouse"] = mouseTable;
		
		wrapperTable[1] = t1;
		
		t2["Horizontal"] = Input.GetAxis ("Player 2 Horizontal");
		t2["Vertical"] = Input.GetAxis ("Player 2 Vertical");
		
		t2["button1"] = Input.GetButton("Player 2 Button 1");
		t2["button2"] = Input.GetButton("Player 2 Button 2");
		t2["button3"] = Input.GetButton("Player 2 Button 3");
		t2["button4"] = Input.GetButton("Player 2 Button 4");
		
		t2["mouse"] = mouseTable;

		wrapperTable[2] = t2;
		
		t3["Horizontal"] = Input.GetAxis ("Player 3 Horizontal");
		t3["Vertical"] = Input.GetAxis ("Player 3 Vertical");
		
		t3["button1"] = Input.GetButton("Player 3 Button 1");
		t3["button2"] = Input.GetButton("Player 3 Button 2");
		t3["button3"] = Input.GetButton("Player 3 Button 3");
		t3["button4"] = Input.GetButton("Player 3 Button 4");
		
		t3["mouse"] = mouseTable;

		wrapperTable[3] = t3;
		
		t4["Horizontal"] = Input.GetAxis ("Player 4 Horizontal");
		t4["Vertical"] = Input.GetAxis ("Player 4 Vertical");
		
		t4["button1"] = Input.GetButton("Player 4 Button 1");
		t4["button2"] = Input.GetButton("Player 4 Button 2");
		t4["button3"] = Input.GetButton("Player 4 Button 3");
		t4["button4"] = Input.GetButton("Player 4 Button 4");

		t4["mouse"] = mouseTable;
		
		wrapperTable[4] = t4;

		returnTable["players"] = wrapperTable;

		// The nested tables are now held by returnTable inside Lua, so their host references can go.
		mouseTable.Dispose();
		keyboardTable.Dispose();
		wrapperTable.Dispose();
		t1.Dispose();
		t2.Dispose();
		t3.Dispose();
		t4.Dispose();
		
		return returnTable;
	}
	
	/// <summary>
	/// Without a name, the command string is broadcast as a global Messenger message. With a name,
	/// it is sent to every component in that clone's hierarchy, together with param if one is
	/// given. An unknown clone name only logs a warning.
	/// </summary>
	public void SendCommand(LuaTable table)
	{
		string cloneName = LuaX.OtoS( table["name"], null);
		if(cloneName == null)
		{
			// no name found, do it from the main script
			string command = LuaX.OtoS( table["command"], null);
			if(command != null)
			{
				// DONT_REQUIRE_LISTENER is passed with the message, so a command with no listener
				// goes through Messenger without needing a receiver.
				Messenger.Broadcast(command, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
		else
		{
			// user requested to use a clone.
			
			if(clones != null && clones.ContainsKey(cloneName ))
			{
				string command = LuaX.OtoS( table["command"], null);
				if(command != null)
				{
					object parameter = table["param"];
					if(parameter != null)
					{
						// param arrives exactly as Lua supplied it, so numbers reach the receiving
						// method as double.
						clones[cloneName ].BroadcastMessage(command, parameter, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						clones[cloneName ].BroadcastMessage(command, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else
			{
				Debug.LogWarning("SendCommand: target Clone not found");
			}
		}

		//has to do this because of ipairs macross
		table.Dispose();
	}

	// -----------------------------------------------
	public static void BlockLuaEventsWhileShuttingDownScene()
	{
		// Stops the per-frame Lua call until InitLua sets the flag back to true on the next
		// BeforeBuildHighway.
		allowLuaUpdateFunction = false;
	}

	/// <summary>
	/// Static, so the flag is shared by every instance and can be cleared without a reference to
	/// one.
	/// </summary>
	public static bool allowLuaUpdateFunction = true;
	private Dictionary<string, GameObject> clones;
	private int numClonesCreated;
	
	/// <summary>
	/// Argument array reused every frame to hold the four Update arguments.
	/// </summary>
	private object[] args;
	
	void Update()
	{
		// Lua's Update runs only while the game is running and Lua events are allowed.
		if(Game.Instance.gameIsRunning == false)
		{
			return;
		}

		if(allowLuaUpdateFunction == false)
		{
			return;
		}
		
		if(args == null)
		{
			// time of last update, x track location, strafe, input
			args = new object[4];
		}
		
		if (LuaUpdateFunction != null)
		{
			try
			{
				double dtime = Time.deltaTime;
				// Below half speed the script receives zero time, so it gets 0 both when paused at
				// 0 and when slowed to 0.25.
				if(Time.timeScale < 0.5f)
				{
					dtime = 0f;
				}
				args[0] = dtime;
				// The one-based track position, the same value that GetCurrentTrackLocation gives
				// to scripts.
				args[1] = GetCurrentTrackLocation();
				args[2] = (double)Surfer.singlePlayerOnly_latestStrafe;
				args[3] = GetInput();
				
				try
				{
					// The finally block disposes the frame's input table even when the Lua call
					// throws, so one table reference is released every frame.
					LuaUpdateFunction.Call(args);
				}
				finally
				{
					((LuaTable)args[3]).Dispose();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("LuaMod update error: " + e.ToString());
				Messenger<string>.Broadcast("LuaModError", e.ToString());
			}
		}
	}
}
