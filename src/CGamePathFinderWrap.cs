/*
 * Exposes the static pathfinding API of CGamePathFinder to Lua scripts through ToLua. Register
 * must run first; between BeginStaticLibs and EndStaticLibs it binds each Lua name to one of the
 * private callbacks below and adds a read-only IMPORT_NAME field. Most callbacks follow the same
 * path: check the Lua argument count, read arguments from stack slot 1 upward, call the matching
 * CGamePathFinder method, push its results and return how many values were pushed. Every callback
 * catches exceptions and hands them to toluaL_exception, so a failure surfaces as a Lua error. The
 * wrapper keeps no state of its own and only passes values between Lua and CGamePathFinder.
 */
using System;
using LuaInterface;
using UnityEngine;

public class CGamePathFinderWrap
{
	/// <summary>
	/// Binds each Lua-visible name to its callback inside the CGamePathFinder static table. The
	/// quoted strings are what Lua scripts call, so renaming one breaks every script that uses the
	/// old name, while the C# method names can change freely.
	/// </summary>
	public static void Register(LuaState L)
	{
		// Opens the static library table; the RegFunction and RegVar calls below land in it only
		// until EndStaticLibs closes it, so new registrations must stay between these two calls.
		L.BeginStaticLibs("CGamePathFinder");
		// The API_PathFinder_ group places walls and doors by MapWallPos. It is separate from
		// AddWall and AddDoor further down, which take a pair of cell ids instead.
		L.RegFunction("API_PathFinder_IsCellReachable", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_IsCellReachable));
		L.RegFunction("API_PathFinder_GetCellId", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_GetCellId));
		L.RegFunction("API_PathFinder_PlaceWall", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_PlaceWall));
		L.RegFunction("API_PathFinder_RemoveWall", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_RemoveWall));
		L.RegFunction("API_PathFinder_PlaceDoor", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_PlaceDoor));
		L.RegFunction("API_PathFinder_RemoveDoor", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_RemoveDoor));
		L.RegFunction("API_PathFinder_OpenDoor", new LuaCSFunction(CGamePathFinderWrap.API_PathFinder_OpenDoor));
		L.RegFunction("InitMapDataPool", new LuaCSFunction(CGamePathFinderWrap.InitMapDataPool));
		L.RegFunction("Release", new LuaCSFunction(CGamePathFinderWrap.Release));
		L.RegFunction("LoadMapData", new LuaCSFunction(CGamePathFinderWrap.LoadMapData));
		L.RegFunction("FindPath", new LuaCSFunction(CGamePathFinderWrap.FindPath));
		L.RegFunction("FindPathV3", new LuaCSFunction(CGamePathFinderWrap.FindPathV3));
		L.RegFunction("GetReachablePos", new LuaCSFunction(CGamePathFinderWrap.GetReachablePos));
		L.RegFunction("isInObstacle", new LuaCSFunction(CGamePathFinderWrap.isInObstacle));
		L.RegFunction("LinkCheck", new LuaCSFunction(CGamePathFinderWrap.LinkCheck));
		L.RegFunction("SkillLinkCheck", new LuaCSFunction(CGamePathFinderWrap.SkillLinkCheck));
		L.RegFunction("SkillLinkCheckEx", new LuaCSFunction(CGamePathFinderWrap.SkillLinkCheckEx));
		L.RegFunction("AddBuilding", new LuaCSFunction(CGamePathFinderWrap.AddBuilding));
		L.RegFunction("RemoveBuilding", new LuaCSFunction(CGamePathFinderWrap.RemoveBuilding));
		L.RegFunction("AddBoard", new LuaCSFunction(CGamePathFinderWrap.AddBoard));
		L.RegFunction("RemoveBoardBuilding", new LuaCSFunction(CGamePathFinderWrap.RemoveBoardBuilding));
		L.RegFunction("AddWall", new LuaCSFunction(CGamePathFinderWrap.AddWall));
		L.RegFunction("RemoveWall", new LuaCSFunction(CGamePathFinderWrap.RemoveWall));
		L.RegFunction("AddDoor", new LuaCSFunction(CGamePathFinderWrap.AddDoor));
		L.RegFunction("RemoveDoor", new LuaCSFunction(CGamePathFinderWrap.RemoveDoor));
		L.RegFunction("GetMapWidth", new LuaCSFunction(CGamePathFinderWrap.GetMapWidth));
		L.RegFunction("GetMapHeight", new LuaCSFunction(CGamePathFinderWrap.GetMapHeight));
		L.RegFunction("AddMine", new LuaCSFunction(CGamePathFinderWrap.AddMine));
		L.RegFunction("RemoveMine", new LuaCSFunction(CGamePathFinderWrap.RemoveMine));
		L.RegFunction("GetAllRedCells", new LuaCSFunction(CGamePathFinderWrap.GetAllRedCells));
		L.RegFunction("GetAllBlueAndRedCells", new LuaCSFunction(CGamePathFinderWrap.GetAllBlueAndRedCells));
		L.RegFunction("ReleasePtr", new LuaCSFunction(CGamePathFinderWrap.ReleasePtr));
		L.RegFunction("GetRegionID", new LuaCSFunction(CGamePathFinderWrap.GetRegionID));
		// Passing null as the setter makes IMPORT_NAME readable but not assignable from Lua.
		L.RegVar("IMPORT_NAME", new LuaCSFunction(CGamePathFinderWrap.get_IMPORT_NAME), null);
		L.EndStaticLibs();
	}

	/// <summary>
	/// MonoPInvokeCallback lets this static method be handed to native Lua as a function pointer in
	/// ahead-of-time builds, and every callback in this class carries it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_IsCellReachable(IntPtr L)
	{
		try
		{
			// CheckArgsCount raises a Lua error unless exactly one argument was passed, so a call
			// with extra or missing arguments fails before any pathfinder call runs.
			ToLua.CheckArgsCount(L, 1);
			// The Lua number is cast to int, which truncates toward zero. A cell id passed as 12.9
			// becomes 12, and -0.5 becomes 0.
			int cellId = (int)LuaDLL.luaL_checknumber(L, 1);
			bool result = CGamePathFinder.API_PathFinder_IsCellReachable(cellId);
			LuaDLL.lua_pushboolean(L, result);
			// Returning 1 tells Lua that one value, the boolean, was pushed.
			return 1;
		}
		catch (Exception e)
		{
			// toluaL_exception turns the C# exception into a Lua error. The same catch block
			// appears in every callback, so a managed exception is not left to unwind into the
			// native Lua runtime.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_GetCellId(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// StackTraits<Pos2D>.Check reads slot 1 as a Pos2D and raises an error if the value
			// there cannot be converted.
			Pos2D position = StackTraits<Pos2D>.Check(L, 1);
			int result = CGamePathFinder.API_PathFinder_GetCellId(position);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_PlaceWall(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// The position is read as a MapWallPos struct, while the template id in slot 2 is a
			// plain number truncated to int.
			MapWallPos wallPosition = StackTraits<MapWallPos>.Check(L, 1);
			int wallTemplateId = (int)LuaDLL.luaL_checknumber(L, 2);
			int result = CGamePathFinder.API_PathFinder_PlaceWall(wallPosition, wallTemplateId);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_RemoveWall(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int wallId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.API_PathFinder_RemoveWall(wallId);
			// Returning 0 pushes nothing, so the Lua call yields no value. Removals give no
			// feedback on whether the id existed.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_PlaceDoor(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			MapWallPos doorPosition = StackTraits<MapWallPos>.Check(L, 1);
			int doorTemplateId = (int)LuaDLL.luaL_checknumber(L, 2);
			// luaL_checkboolean requires a real boolean in slot 3, so passing nil or a number
			// raises a Lua error.
			bool bOpen = LuaDLL.luaL_checkboolean(L, 3);
			int result = CGamePathFinder.API_PathFinder_PlaceDoor(doorPosition, doorTemplateId, bOpen);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_RemoveDoor(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int doorId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.API_PathFinder_RemoveDoor(doorId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int API_PathFinder_OpenDoor(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			int doorId = (int)LuaDLL.luaL_checknumber(L, 1);
			// Opening or closing needs only the door id and the flag, and both arguments are
			// required.
			bool isOpen = LuaDLL.luaL_checkboolean(L, 2);
			CGamePathFinder.API_PathFinder_OpenDoor(doorId, isOpen);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int InitMapDataPool(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// InitMapDataPool takes no arguments and reports its outcome as a boolean. Lua callers
			// must test that value, because a false result does not raise an error.
			bool result = CGamePathFinder.InitMapDataPool();
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Release(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// Release takes and returns nothing from Lua's point of view.
			CGamePathFinder.Release();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadMapData(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int mapTemplateId = (int)LuaDLL.luaL_checknumber(L, 1);
			// The map template id is truncated to int like every other numeric id in this class,
			// and success comes back as a boolean rather than an error.
			bool result = CGamePathFinder.LoadMapData(mapTemplateId);
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FindPath(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Pos2D start = StackTraits<Pos2D>.Check(L, 1);
			Pos2D end = StackTraits<Pos2D>.Check(L, 2);
			// is4Owner is passed straight through to CGamePathFinder.FindPath. Lua must supply an
			// actual boolean here or the check raises an error.
			bool is4Owner = LuaDLL.luaL_checkboolean(L, 3);
			Pos2D[] result = CGamePathFinder.FindPath(start, end, is4Owner);
			// The cast to Array selects the Push overload that sends the whole Pos2D result to Lua
			// as a single value.
			ToLua.Push(L, (Array)result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FindPathV3(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			// FindPathV3 mirrors FindPath but takes and returns Vector3 values instead of Pos2D,
			// with the same boolean third argument.
			Vector3 startPosition = ToLua.ToVector3(L, 1);
			Vector3 endPosition = ToLua.ToVector3(L, 2);
			bool is4Owner = LuaDLL.luaL_checkboolean(L, 3);
			Vector3[] result = CGamePathFinder.FindPathV3(startPosition, endPosition, is4Owner);
			ToLua.Push(L, (Array)result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetReachablePos(IntPtr L)
	{
		try
		{
			// The overload is chosen from the raw stack height rather than CheckArgsCount. Three
			// arguments call the GetReachablePos with one out vector, and five arguments call the
			// one with three out vectors. Any other count falls through to the error below.
			int count = LuaDLL.lua_gettop(L);
			if (count == 3)
			{
				Vector3 inputPosition = ToLua.ToVector3(L, 1);
				Vector3 targetPosition = ToLua.ToVector3(L, 2);
				Vector3 reachablePosition;
				bool result = CGamePathFinder.GetReachablePos(inputPosition, targetPosition, out reachablePosition);
				LuaDLL.lua_pushboolean(L, result);
				// Two values come back to Lua in this order: the success flag, then the reachable
				// position.
				ToLua.Push(L, reachablePosition);
				return 2;
			}
			if (count == 5)
			{
				Vector3 inputPosition = ToLua.ToVector3(L, 1);
				Vector3 targetPosition = ToLua.ToVector3(L, 2);
				Vector3 reachablePosition;
				Vector3 stoplt;
				Vector3 stoprb;
				// The five-argument form fills three out vectors from a single native call.
				bool result = CGamePathFinder.GetReachablePos(inputPosition, targetPosition, out reachablePosition, out stoplt, out stoprb);
				LuaDLL.lua_pushboolean(L, result);
				ToLua.Push(L, reachablePosition);
				ToLua.Push(L, stoplt);
				ToLua.Push(L, stoprb);
				// Four values reach Lua in this order: the flag, the reachable position, stoplt,
				// then stoprb.
				return 4;
			}
			// For any other argument count, for example 4, luaL_throw raises a Lua error carrying
			// this message.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: CGamePathFinder.GetReachablePos");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int isInObstacle(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Vector3 position = ToLua.ToVector3(L, 1);
			bool result = CGamePathFinder.isInObstacle(position);
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LinkCheck(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Vector3 startPosition = ToLua.ToVector3(L, 1);
			Vector3 endPosition = ToLua.ToVector3(L, 2);
			// Both endpoints are Vector3 values, and the only result is the boolean from
			// CGamePathFinder.LinkCheck.
			bool result = CGamePathFinder.LinkCheck(startPosition, endPosition);
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SkillLinkCheck(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Vector3 startPosition = ToLua.ToVector3(L, 1);
			Vector3 endPosition = ToLua.ToVector3(L, 2);
			// maxLength is narrowed from Lua's double to float before the check; for example, 2.5
			// stays exactly 2.5.
			float maxLength = (float)LuaDLL.luaL_checknumber(L, 3);
			bool result = CGamePathFinder.SkillLinkCheck(startPosition, endPosition, maxLength);
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SkillLinkCheckEx(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			Vector3 startPosition = ToLua.ToVector3(L, 1);
			Vector3 endPosition = ToLua.ToVector3(L, 2);
			Vector3 hitPosition;
			// hitPosition is pushed whether the result is true or false, so Lua always receives
			// two values.
			bool result = CGamePathFinder.SkillLinkCheckEx(startPosition, endPosition, out hitPosition);
			LuaDLL.lua_pushboolean(L, result);
			ToLua.Push(L, hitPosition);
			return 2;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddBuilding(IntPtr L)
	{
		try
		{
			// Buildings and mines take their left-top cell index, a template id and a direction;
			// walls take the ids of the two cells they stand between and a template id. The integer
			// returned is the id that the matching Remove call expects later.
			ToLua.CheckArgsCount(L, 3);
			int leftTopIndex = (int)LuaDLL.luaL_checknumber(L, 1);
			int templateId = (int)LuaDLL.luaL_checknumber(L, 2);
			int dir = (int)LuaDLL.luaL_checknumber(L, 3);
			int result = CGamePathFinder.AddBuilding(leftTopIndex, templateId, dir);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveBuilding(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int buildingId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.RemoveBuilding(buildingId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddBoard(IntPtr L)
	{
		try
		{
			// A board takes no direction; only its left-top cell index and template id are passed.
			ToLua.CheckArgsCount(L, 2);
			int leftTopIndex = (int)LuaDLL.luaL_checknumber(L, 1);
			int templateId = (int)LuaDLL.luaL_checknumber(L, 2);
			// The returned integer is pushed back to Lua unchanged.
			int result = CGamePathFinder.AddBoard(leftTopIndex, templateId);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveBoardBuilding(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int boardId = (int)LuaDLL.luaL_checknumber(L, 1);
			// Boards are removed through their own entry point rather than RemoveBuilding.
			CGamePathFinder.RemoveBoardBuilding(boardId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddWall(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			// The cell ids one and another are passed in the order Lua gave them. The template id
			// comes third.
			int one = (int)LuaDLL.luaL_checknumber(L, 1);
			int another = (int)LuaDLL.luaL_checknumber(L, 2);
			int templateId = (int)LuaDLL.luaL_checknumber(L, 3);
			int result = CGamePathFinder.AddWall(one, another, templateId);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveWall(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int wallId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.RemoveWall(wallId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddDoor(IntPtr L)
	{
		try
		{
			// AddDoor takes the same three numbers as AddWall plus a required boolean fourth
			// argument, so it checks for four arguments instead of three.
			ToLua.CheckArgsCount(L, 4);
			int one = (int)LuaDLL.luaL_checknumber(L, 1);
			int another = (int)LuaDLL.luaL_checknumber(L, 2);
			int templateId = (int)LuaDLL.luaL_checknumber(L, 3);
			bool bOpen = LuaDLL.luaL_checkboolean(L, 4);
			int result = CGamePathFinder.AddDoor(one, another, templateId, bOpen);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveDoor(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int doorId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.RemoveDoor(doorId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetMapWidth(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// Width and height each take no arguments and push a single integer.
			int result = CGamePathFinder.GetMapWidth();
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetMapHeight(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			int result = CGamePathFinder.GetMapHeight();
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddMine(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			int leftTopCellId = (int)LuaDLL.luaL_checknumber(L, 1);
			int templateId = (int)LuaDLL.luaL_checknumber(L, 2);
			int dir = (int)LuaDLL.luaL_checknumber(L, 3);
			// Mines use the same left-top cell, template id and direction triple as AddBuilding,
			// each truncated to int.
			int result = CGamePathFinder.AddMine(leftTopCellId, templateId, dir);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveMine(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			int mineId = (int)LuaDLL.luaL_checknumber(L, 1);
			CGamePathFinder.RemoveMine(mineId);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetAllRedCells(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// The cell ids arrive as an int array and are pushed to Lua as one array value through
			// the Array overload of Push.
			int[] result = CGamePathFinder.GetAllRedCells();
			ToLua.Push(L, (Array)result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetAllBlueAndRedCells(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// Same shape as GetAllRedCells: no arguments, and one int array pushed back.
			int[] result = CGamePathFinder.GetAllBlueAndRedCells();
			ToLua.Push(L, (Array)result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ReleasePtr(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// ReleasePtr is a separate native call from Release, and like Release it takes no
			// arguments and pushes nothing.
			CGamePathFinder.ReleasePtr();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetRegionID(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// The region lookup takes x and z as two separate floats rather than a Vector3, so no
			// y coordinate is passed.
			float x = (float)LuaDLL.luaL_checknumber(L, 1);
			float z = (float)LuaDLL.luaL_checknumber(L, 2);
			int result = CGamePathFinder.GetRegionID(x, z);
			LuaDLL.lua_pushinteger(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_IMPORT_NAME(IntPtr L)
	{
		try
		{
			// Reading IMPORT_NAME from Lua pushes this fixed string. With no setter registered,
			// Lua cannot change it at run time.
			LuaDLL.lua_pushstring(L, "AngelicaMobile");
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
