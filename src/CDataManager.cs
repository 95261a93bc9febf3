using UnityEngine;

/// <summary>
/// Hands the data folders to the native file system: the data folder for loose files and writes,
/// its "package" folder for the backup packages.
/// </summary>
public class CDataManager
{
    public void InitPaths()
    {
        AFileWrapper.exp_af_Initialize();
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        AFileWrapper.exp_af_SetBackupBaseDir(Application.dataPath + "/package");
    }
}
