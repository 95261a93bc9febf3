/*
 * Exposes the AudioManager MonoBehaviour to Lua through tolua. Register declares the class with
 * MonoBehaviour as its base and binds each Lua name to a static callback. Each callback reads its
 * arguments from the Lua stack, with the AudioManager instance at index 1 for colon-style calls.
 * It then forwards to the matching AudioManager member and returns how many values it pushed back.
 * Overloads are chosen by argument count, and C# exceptions are caught and turned into Lua errors
 * rather than escaping into native code.
 */
using System;
using LuaInterface;

public class AudioManagerWrap
{
	/// <summary>
	/// Must run between BeginClass and EndClass on the same LuaState, because every name registered
	/// in between becomes a member of the Lua-side AudioManager class. RegVar with a null setter
	/// makes Instance, BGMName and AMBName read-only from Lua.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(AudioManager), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Setup", new LuaCSFunction(AudioManagerWrap.Setup));
		L.RegFunction("SetLinster", new LuaCSFunction(AudioManagerWrap.SetLinster));
		L.RegFunction("Play3DSound", new LuaCSFunction(AudioManagerWrap.Play3DSound));
		L.RegFunction("is3DSoundPlaying", new LuaCSFunction(AudioManagerWrap.is3DSoundPlaying));
		L.RegFunction("Stop3DSound", new LuaCSFunction(AudioManagerWrap.Stop3DSound));
		L.RegFunction("PlayBGM", new LuaCSFunction(AudioManagerWrap.PlayBGM));
		L.RegFunction("StopBGM", new LuaCSFunction(AudioManagerWrap.StopBGM));
		L.RegFunction("PlayAmb", new LuaCSFunction(AudioManagerWrap.PlayAmb));
		L.RegFunction("StopAmb", new LuaCSFunction(AudioManagerWrap.StopAmb));
		L.RegFunction("PlayUISound", new LuaCSFunction(AudioManagerWrap.PlayUISound));
		L.RegFunction("StopUISound", new LuaCSFunction(AudioManagerWrap.StopUISound));
		L.RegFunction("Release", new LuaCSFunction(AudioManagerWrap.Release));
		// __eq and __tostring are Lua metamethods, so == and tostring on AudioManager userdata are
		// routed to these callbacks.
		L.RegFunction("__eq", new LuaCSFunction(AudioManagerWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("maxVolume", new LuaCSFunction(AudioManagerWrap.get_maxVolume), new LuaCSFunction(AudioManagerWrap.set_maxVolume));
		L.RegVar("Instance", new LuaCSFunction(AudioManagerWrap.get_Instance), null);
		L.RegVar("isMuteBGM", new LuaCSFunction(AudioManagerWrap.get_isMuteBGM), new LuaCSFunction(AudioManagerWrap.set_isMuteBGM));
		L.RegVar("BGMName", new LuaCSFunction(AudioManagerWrap.get_BGMName), null);
		L.RegVar("AMBName", new LuaCSFunction(AudioManagerWrap.get_AMBName), null);
		L.RegVar("isMuteSoundEffect", new LuaCSFunction(AudioManagerWrap.get_isMuteSoundEffect), new LuaCSFunction(AudioManagerWrap.set_isMuteSoundEffect));
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback marks the method as callable from native Lua code, which ahead-of-time
	/// builds need for reverse P/Invoke; every callback below carries it for the same reason. Setup
	/// takes only the instance and returns 0 because it pushes nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Setup(IntPtr L)
	{
		try
		{
			// CheckArgsCount raises a Lua error when the count differs, so the Lua call must be
			// audioManager:Setup() with no extra arguments.
			ToLua.CheckArgsCount(L, 1);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			audioManager.Setup();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetLinster(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			// The second argument must be a GameObject; CheckObject with that type rejects other
			// values before SetLinster is reached.
			UnityEngine.GameObject listenerOwner = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			audioManager.SetLinster(listenerOwner);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Chooses the AudioManager.Play3DSound overload by the number of Lua arguments. Three
	/// arguments pass name and position, 4 add a volume scale, 5 add a parent Transform and 6 add a
	/// lifetime. Each branch pushes the integer handle returned by AudioManager, so Lua can later
	/// pass it to is3DSoundPlaying or Stop3DSound.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Play3DSound(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 3)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				UnityEngine.Vector3 worldPos = ToLua.ToVector3(L, 3);
				int handle = audioManager.Play3DSound(name, worldPos);
				LuaDLL.lua_pushinteger(L, handle);
				return 1;
			}
			else if (count == 4)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				UnityEngine.Vector3 worldPos = ToLua.ToVector3(L, 3);
				// luaL_checknumber returns a double, which is narrowed to float for the volume
				// scale.
				float volumscale = (float)LuaDLL.luaL_checknumber(L, 4);
				int handle = audioManager.Play3DSound(name, worldPos, volumscale);
				LuaDLL.lua_pushinteger(L, handle);
				return 1;
			}
			else if (count == 5)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				UnityEngine.Vector3 worldPos = ToLua.ToVector3(L, 3);
				float volumscale = (float)LuaDLL.luaL_checknumber(L, 4);
				UnityEngine.Transform parent = (UnityEngine.Transform)ToLua.CheckObject<UnityEngine.Transform>(L, 5);
				int handle = audioManager.Play3DSound(name, worldPos, volumscale, parent);
				LuaDLL.lua_pushinteger(L, handle);
				return 1;
			}
			else
			{
				// Reaching this branch means the count was not 3, 4 or 5, so only exactly 6
				// arguments go on. Counts of 0 to 2, or 7 and above, raise the invalid-arguments
				// error.
				if (count != 6)
				{
					return LuaDLL.luaL_throw(L, "invalid arguments to method: AudioManager.Play3DSound");
				}
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				UnityEngine.Vector3 worldPos = ToLua.ToVector3(L, 3);
				float volumscale = (float)LuaDLL.luaL_checknumber(L, 4);
				UnityEngine.Transform parent = (UnityEngine.Transform)ToLua.CheckObject<UnityEngine.Transform>(L, 5);
				float lifetime = (float)LuaDLL.luaL_checknumber(L, 6);
				int handle = audioManager.Play3DSound(name, worldPos, volumscale, parent, lifetime);
				LuaDLL.lua_pushinteger(L, handle);
				return 1;
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Takes the instance and a handle obtained from Play3DSound and pushes one boolean. The handle
	/// is read as a Lua number and cast to int, so 3.7 becomes 3 by truncation.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int is3DSoundPlaying(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			int handle = (int)LuaDLL.luaL_checknumber(L, 2);
			bool playing = audioManager.is3DSoundPlaying(handle);
			LuaDLL.lua_pushboolean(L, playing);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Stops the 3D sound identified by a handle from Play3DSound, truncating the number to int the
	/// same way as is3DSoundPlaying. Pushes nothing.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Stop3DSound(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			int handle = (int)LuaDLL.luaL_checknumber(L, 2);
			audioManager.Stop3DSound(handle);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Dispatches on argument count. Two arguments call the one-parameter PlayBGM with just the
	/// name, 3 also pass a volume scale, and any other count raises an error. Neither branch pushes
	/// a result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayBGM(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 2)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				audioManager.PlayBGM(name);
				return 0;
			}
			else if (count == 3)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				float volumscale = (float)LuaDLL.luaL_checknumber(L, 3);
				audioManager.PlayBGM(name, volumscale);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AudioManager.PlayBGM");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopBGM(IntPtr L)
	{
		try
		{
			// Exactly two arguments are required, so Lua must pass the flag explicitly, as in
			// audioManager:StopBGM(true). A non-boolean second argument is rejected by
			// luaL_checkboolean.
			ToLua.CheckArgsCount(L, 2);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			bool resetBGM = LuaDLL.luaL_checkboolean(L, 2);
			audioManager.StopBGM(resetBGM);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Uses the same 2-or-3 argument dispatch as PlayBGM, forwarding name and optional volume scale
	/// to PlayAmb's overloads.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayAmb(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 2)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				audioManager.PlayAmb(name);
				return 0;
			}
			else if (count == 3)
			{
				AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
				string name = ToLua.CheckString(L, 2);
				float volumscale = (float)LuaDLL.luaL_checknumber(L, 3);
				audioManager.PlayAmb(name, volumscale);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AudioManager.PlayAmb");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopAmb(IntPtr L)
	{
		try
		{
			// Takes only the instance and pushes nothing.
			ToLua.CheckArgsCount(L, 1);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			audioManager.StopAmb();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayUISound(IntPtr L)
	{
		try
		{
			// Exactly two arguments: the instance and a sound name checked as a string.
			ToLua.CheckArgsCount(L, 2);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			string name = ToLua.CheckString(L, 2);
			audioManager.PlayUISound(name);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopUISound(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			audioManager.StopUISound();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Forwards to AudioManager.Release with only the instance; it takes no further arguments and
	/// returns no results.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Release(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			AudioManager audioManager = (AudioManager)ToLua.CheckObject<AudioManager>(L, 1);
			audioManager.Release();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// Both operands are fetched without a type check and cast to UnityEngine.Object. A value that
	/// is not a UnityEngine.Object makes the cast throw, and the catch turns that into a Lua error.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// Uses Unity's overloaded == on UnityEngine.Object, so a destroyed object compares
			// equal to null, not only by plain reference.
			bool b = x == y;
			LuaDLL.lua_pushboolean(L, b);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	/// <summary>
	/// obj is declared outside the try so the catch can pass it to toluaL_exception together with
	/// the "attempt to index ... on a nil value" message. Every getter and setter below follows
	/// this pattern, except get_Instance.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_maxVolume(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			float maxVolume = audioManager.maxVolume;
			// The float is widened to a Lua number when pushed.
			LuaDLL.lua_pushnumber(L, maxVolume);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index maxVolume on a nil value");
		}
	}

	/// <summary>
	/// Static property: reads nothing from the stack and pushes the shared instance. The cast
	/// selects the UnityEngine.Object overload of ToLua.Push.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Instance(IntPtr L)
	{
		try
		{
			ToLua.Push(L, (UnityEngine.Object)AudioManager.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_isMuteBGM(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			bool isMuteBGM = audioManager.isMuteBGM;
			LuaDLL.lua_pushboolean(L, isMuteBGM);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index isMuteBGM on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_BGMName(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			string bgmName = audioManager.BGMName;
			LuaDLL.lua_pushstring(L, bgmName);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index BGMName on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_AMBName(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			string ambName = audioManager.AMBName;
			LuaDLL.lua_pushstring(L, ambName);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index AMBName on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_isMuteSoundEffect(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			bool isMuteSoundEffect = audioManager.isMuteSoundEffect;
			LuaDLL.lua_pushboolean(L, isMuteSoundEffect);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index isMuteSoundEffect on a nil value");
		}
	}

	/// <summary>
	/// Index 1 is the instance and index 2 the new value. A non-number value raises an error before
	/// the field is written, and nothing is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_maxVolume(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			float maxVolume = (float)LuaDLL.luaL_checknumber(L, 2);
			audioManager.maxVolume = maxVolume;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index maxVolume on a nil value");
		}
	}

	/// <summary>
	/// The value at index 2 must be a boolean, otherwise luaL_checkboolean raises an error and
	/// isMuteBGM stays unchanged.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_isMuteBGM(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			bool isMuteBGM = LuaDLL.luaL_checkboolean(L, 2);
			audioManager.isMuteBGM = isMuteBGM;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index isMuteBGM on a nil value");
		}
	}

	/// <summary>
	/// Same setter pattern as set_isMuteBGM, writing isMuteSoundEffect instead.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_isMuteSoundEffect(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			AudioManager audioManager = (AudioManager)obj;
			bool isMuteSoundEffect = LuaDLL.luaL_checkboolean(L, 2);
			audioManager.isMuteSoundEffect = isMuteSoundEffect;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index isMuteSoundEffect on a nil value");
		}
	}
}
