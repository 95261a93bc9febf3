// Stand-in for tolua#'s TypeChecker: which overload's parameter types the Lua arguments fit.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class TypeChecker
    {
        internal static bool CheckType(Type t, IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(pos);
            if (t == typeof(object))
                return lt != LuaType.None;
            if (t == typeof(string))
                return lt == LuaType.String || lt == LuaType.Nil;
            if (t == typeof(bool))
                return lt == LuaType.Boolean;
            if (t.IsPrimitive)
                return lt == LuaType.Number;
            if (t == typeof(UnityEngine.Vector3) || t == typeof(UnityEngine.Vector2))
                return lt == LuaType.Table;
            if (t == typeof(UnityEngine.Color32) || t == typeof(TimeSpan) || t == typeof(DateTime))
                return lt == LuaType.Table ? ToLua.HasKeyField(l, pos, t) : lt == LuaType.UserData && t.IsInstanceOfType(LuaState.Get(L).GetUserObject(l, l.AbsIndex(pos)));
            if (t == typeof(LuaFunction) || t == typeof(LuaTable))
                return lt == (t == typeof(LuaFunction) ? LuaType.Function : LuaType.Table) || lt == LuaType.Nil;
            if (lt == LuaType.Nil)
                return !t.IsValueType;
            return lt == LuaType.UserData && t.IsInstanceOfType(LuaState.Get(L).GetUserObject(l, l.AbsIndex(pos)));
        }

        public static bool CheckEnumType(Type type, IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(pos) != LuaType.UserData)
                return false;
            object o = LuaState.Get(L).GetUserObject(l, l.AbsIndex(pos));
            return o != null && o.GetType() == type;
        }

        public static bool CheckParamsType<T>(IntPtr L, int begin, int count)
        {
            for (int i = 0; i < count; i++)
                if (!TypeTraits<T>.Check(L, begin + i))
                    return false;
            return true;
        }

        static bool Is<T>(IntPtr L, int pos)
        {
            return TypeTraits<T>.Check(L, pos);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5>(IntPtr L, int pos)
        {
            return Is<T1>(L, pos) && Is<T2>(L, pos + 1) && Is<T3>(L, pos + 2) && Is<T4>(L, pos + 3) && Is<T5>(L, pos + 4);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5>(L, pos) && Is<T6>(L, pos + 5);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6>(L, pos) && Is<T7>(L, pos + 6);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6, T7>(L, pos) && Is<T8>(L, pos + 7);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8>(L, pos) && Is<T9>(L, pos + 8);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9>(L, pos) && Is<T10>(L, pos + 9);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(L, pos) && Is<T11>(L, pos + 10);
        }

        public static bool CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(L, pos) && Is<T12>(L, pos + 11);
        }
    }
}
