/*
 * Command-line holder: Init is empty, and ParseCommandLine only reads the process arguments into a
 * local.
 */
using System;

public class CCommandLine
{
    public  void Init()
    {
    }

    void ParseCommandLine()
    {
        string[] args = System.Environment.GetCommandLineArgs();
    }
}
