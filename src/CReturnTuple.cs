/// <summary>
/// Generic mutable result holders with one to ten public fields, where value_N is typed TN. A
/// method can fill one and hand it back instead of using several out parameters. Every field is
/// explicitly set to default(TN), so a slot that is never written reads as null for reference types
/// and as zero or false for value types. The classes hold data only and have no methods.
/// </summary>
public class CReturnTuple<T0>
{
    public T0 value_0 = default(T0);
}

public class CReturnTuple<T0, T1>
{
    /// <summary>
    /// The two-slot form. Each larger arity repeats the same fields and adds one more at the end,
    /// so value_0 always has the first type argument.
    /// </summary>
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
}

public class CReturnTuple<T0, T1, T2>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
}

public class CReturnTuple<T0, T1, T2, T3>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
}

/// <summary>
/// A holder for five values of possibly different types. The generic parameters fix each field's
/// type, so no casting is needed when the caller reads them.
/// </summary>
public class CReturnTuple<T0, T1, T2, T3, T4>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
}

public class CReturnTuple<T0, T1, T2, T3, T4, T5>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
    public T5 value_5 = default(T5);
}

public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
    public T5 value_5 = default(T5);
    public T6 value_6 = default(T6);
}

public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
    public T5 value_5 = default(T5);
    public T6 value_6 = default(T6);
    public T7 value_7 = default(T7);
}

public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
    public T5 value_5 = default(T5);
    public T6 value_6 = default(T6);
    public T7 value_7 = default(T7);
    public T8 value_8 = default(T8);
}

/// <summary>
/// This is the largest arity declared, with slots value_0 to value_9.
/// </summary>
public class CReturnTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9>
{
    public T0 value_0 = default(T0);
    public T1 value_1 = default(T1);
    public T2 value_2 = default(T2);
    public T3 value_3 = default(T3);
    public T4 value_4 = default(T4);
    public T5 value_5 = default(T5);
    public T6 value_6 = default(T6);
    public T7 value_7 = default(T7);
    public T8 value_8 = default(T8);
    public T9 value_9 = default(T9);
}
