// Stand-in for tolua#'s ToLua: reads arguments from the Lua stack and pushes results. C# objects
// cross as userdata bound to their class table, enums too; Vector2/Vector3 cross as tables.
using System;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        static LuaState State(IntPtr L)
        {
            return LuaState.Get(L);
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
            {
                string msg = string.Format("no overload for method takes '{0}' arguments", n);
                LuaDLL.Record(msg);
                throw new LuaException(msg);
            }
        }

        public static object ToObject(IntPtr L, int pos)
        {
            return State(L).ToObject(Lua.FromIntPtr(L), pos);
        }

        public static string ToString(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            return l.IsStringOrNumber(pos) ? l.ToString(pos, false) : null;
        }

        public static object CheckObject(IntPtr L, int pos, Type type)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsNoneOrNil(pos))
                return null;
            object o = l.Type(pos) == LuaType.UserData ? State(L).GetUserObject(l, l.AbsIndex(pos)) : null;
            if (o == null || !type.IsInstanceOfType(o))
                throw LuaDLL.ArgError(L, pos, type.Name);
            return o;
        }

        public static object CheckObject<T>(IntPtr L, int pos) where T : class
        {
            return CheckObject(L, pos, typeof(T));
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNoneOrNil(pos) && !l.IsStringOrNumber(pos))
                throw LuaDLL.ArgError(L, pos, "string");
            return ToString(L, pos);
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNoneOrNil(pos) && l.Type(pos) != LuaType.Function)
                throw LuaDLL.ArgError(L, pos, "function");
            return (LuaFunction)ToObject(L, pos);
        }

        public static LuaTable CheckLuaTable(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNoneOrNil(pos) && l.Type(pos) != LuaType.Table)
                throw LuaDLL.ArgError(L, pos, "table");
            return (LuaTable)ToObject(L, pos);
        }

        public static Delegate CheckDelegate<T>(IntPtr L, int pos)
        {
            object o = ToObject(L, pos);
            if (o is LuaFunction)
                return DelegateTraits<T>.Create((LuaFunction)o);
            if (o != null && !(o is T))
                throw LuaDLL.ArgError(L, pos, typeof(T).Name);
            return (Delegate)o;
        }

        // A Lua array (a table, or a C# array that crossed as an object) as T[].
        static T[] CheckArray<T>(IntPtr L, int pos)
        {
            object o = ToObject(L, pos);
            if (o == null || o is T[])
                return (T[])o;
            LuaTable table = o as LuaTable;
            if (table == null)
                throw LuaDLL.ArgError(L, pos, typeof(T).Name + "[]");
            Lua l = Lua.FromIntPtr(L);
            T[] array = new T[(int)l.RawLen(pos)];
            for (int i = 0; i < array.Length; i++)
                array[i] = (T)ChangeType(table[i + 1], typeof(T));
            table.Dispose();
            return array;
        }

        public static T[] CheckNumberArray<T>(IntPtr L, int pos) where T : struct
        {
            return CheckArray<T>(L, pos);
        }

        public static T[] CheckObjectArray<T>(IntPtr L, int pos) where T : class
        {
            return CheckArray<T>(L, pos);
        }

        // The arguments from pos on, count of them (none gives an empty array).
        public static object[] ToParamsObject(IntPtr L, int pos, int count)
        {
            return ToParamsObject<object>(L, pos, count);
        }

        public static T[] ToParamsObject<T>(IntPtr L, int pos, int count)
        {
            T[] list = new T[Math.Max(count, 0)];
            for (int i = 0; i < list.Length; i++)
                list[i] = (T)ChangeType(ToObject(L, pos + i), typeof(T));
            return list;
        }

        public static Vector3 ToVector3(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            return new Vector3(Field(l, pos, "x"), Field(l, pos, "y"), Field(l, pos, "z"));
        }

        public static Vector2 ToVector2(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            return new Vector2(Field(l, pos, "x"), Field(l, pos, "y"));
        }

        static float Field(Lua l, int pos, string key)
        {
            if (l.Type(pos) != LuaType.Table)
                return 0f;
            pos = l.AbsIndex(pos);
            l.PushString(key);
            l.RawGet(pos);
            float f = (float)l.ToNumber(-1);
            l.Pop(1);
            return f;
        }

        internal static void PushVector(Lua l, Vector3 v)
        {
            // This pushes a plain table with no metatable. Lua code gets the fields x, y and z but
            // none of the methods or operators of tolua#'s Lua-side Vector3.
            l.CreateTable(0, 3);
            SetField(l, "x", v.x);
            SetField(l, "y", v.y);
            SetField(l, "z", v.z);
        }

        internal static void PushVector(Lua l, Vector2 v)
        {
            l.CreateTable(0, 2);
            SetField(l, "x", v.x);
            SetField(l, "y", v.y);
        }

        static void SetField(Lua l, string key, float value)
        {
            l.PushString(key);
            l.PushNumber(value);
            l.RawSet(-3);
        }

        public static void Push(IntPtr L, object obj)
        {
            State(L).PushVariant(Lua.FromIntPtr(L), obj);
        }

        public static void PushObject(IntPtr L, object obj)
        {
            State(L).PushObject(Lua.FromIntPtr(L), obj);
        }

        public static void PushSealed<T>(IntPtr L, T obj)
        {
            Push(L, (object)obj);
        }

        // A value read from Lua as the C# type the caller wants.
        internal static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            if (value is double && type.IsPrimitive)
                return Convert.ChangeType(value, type);
            if (value is LuaTable && KeyField(type) != null)
                return FromTable((LuaTable)value, type);
            return value;
        }

        // Color32, TimeSpan and DateTime cross from Lua as tables: {r=, g=, b=, a=}, {seconds=} and
        // os.date("*t")'s {year=, month=, day=, hour=, min=, sec=} (local time).
        static string KeyField(Type type)
        {
            return type == typeof(Color32) ? "r" : type == typeof(TimeSpan) ? "seconds" : type == typeof(DateTime) ? "year" : null;
        }

        internal static bool HasKeyField(Lua l, int pos, Type type)
        {
            pos = l.AbsIndex(pos);
            l.PushString(KeyField(type));
            bool has = l.RawGet(pos) == LuaType.Number;
            l.Pop(1);
            return has;
        }

        static object FromTable(LuaTable t, Type type)
        {
            Func<string, double> num = key => t[key] is double ? (double)t[key] : 0;
            object o;
            if (type == typeof(Color32))
                o = new Color32((byte)num("r"), (byte)num("g"), (byte)num("b"), (byte)num("a"));
            else if (type == typeof(TimeSpan))
                o = TimeSpan.FromSeconds(num("seconds"));
            else
                o = new DateTime((int)num("year"), (int)num("month"), (int)num("day"), (int)num("hour"), (int)num("min"), (int)num("sec"), DateTimeKind.Local);
            t.Dispose();
            return o;
        }

        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, o == null ? "nil" : o.ToString());
            return 1;
        }

        internal static int op_Equality(IntPtr L)
        {
            LuaDLL.lua_pushboolean(L, Equals(ToObject(L, 1), ToObject(L, 2)));
            return 1;
        }

        // `ev + d` and `ev - d` on an EventObject.
        internal static int op_AddEvent(IntPtr L)
        {
            return ChangeEvent(L, EventOp.Add);
        }

        internal static int op_SubEvent(IntPtr L)
        {
            return ChangeEvent(L, EventOp.Sub);
        }

        static int ChangeEvent(IntPtr L, EventOp op)
        {
            EventObject ev = (EventObject)CheckObject(L, 1, typeof(EventObject));
            ev.func = (Delegate)CheckObject(L, 2, ev.type);
            ev.op = op;
            PushObject(L, ev);
            return 1;
        }

        // An array crossed as an object: arr[i] from 0 and arr.Length.
        internal static int op_ArrayIndex(IntPtr L)
        {
            Array array = (Array)CheckObject(L, 1, typeof(Array));
            if (Lua.FromIntPtr(L).IsNumber(2))
                Push(L, array.GetValue((int)LuaDLL.lua_tonumber(L, 2)));
            else if (ToString(L, 2) == "Length")
                LuaDLL.lua_pushinteger(L, array.Length);
            else
                LuaDLL.lua_pushstring(L, null);
            return 1;
        }
    }
}
