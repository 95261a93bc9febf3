/*
 * Declares the static method PrintMonoHeapInfo, whose body is empty.
 */
using System;
using UnityEngine;

public class MonoHeap
{

    public static void PrintMonoHeapInfo(String ExtraInfo, bool CheckBreak, long breakPointValue)
    {
    }

}
