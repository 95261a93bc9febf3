/*
 * Tests the native file layer against a temp folder per test. It covers opening files by
 * GBK-encoded names, the ANativeRuntime code-page converters called by reflection with pinned
 * buffers, folder-backed packages mounted under a path prefix, and AIniFile reading, writing and
 * saving. The constructor makes the folder and sets it as Application.dataPath. Dispose quits the
 * player loop and deletes the folder, so the tests do not clean up themselves. Paths are given
 * with backslashes or forward slashes, and the tests expect both forms to reach the same file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

// Native file system, code-page conversion and INI files (issue 4).
public class FileTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "filetests_" + Guid.NewGuid().ToString("N"));

    public FileTests()
    {
        Directory.CreateDirectory(dir);
        Application.dataPath = dir;
    }

    public void Dispose()
    {
        // Quitting first ends any game a test started before its folder is deleted.
        PlayerLoop.Quit();
        Directory.Delete(dir, true);
    }

    static byte[] B(string s)
    {
        // ASCII bytes for the byte-string APIs. Only ASCII names and values go through it.
        return Encoding.ASCII.GetBytes(s);
    }

    [Fact]
    public void StartReadsFilesWithGbkNamesUnderTheDataFolder()
    {
        TestData.Write(Path.Combine(dir, "配置", "表.txt"), "内容");
        TestData.StartGame(dir, "function Main() end");
        // Forces a collection and a finalizer run between the start and the open, so the open
        // happens after any pending finalizers.
        GC.Collect();
        GC.WaitForPendingFinalizers();

        var file = new AFileImage();
        // The path uses a backslash, and the buffer holds the file's raw UTF-8 bytes.
        Assert.True(file.Open(new AString("配置\\表.txt", true), true));
        Assert.Equal("内容", Encoding.UTF8.GetString(file.GetBuffer()));
        file.Close();
    }

    /// <summary>
    /// Invokes a private static converter by name with pinned input and output arrays. The last
    /// argument is the output capacity in units: bytes for WcsToMbsConverter and two-byte
    /// characters otherwise, so a 6-byte array gives 3. A null output passes IntPtr.Zero with
    /// capacity 0, which the tests use as a size query.
    /// </summary>
    static int Convert(string name, int codePage, byte[] input, int inLen, byte[] output)
    {
        var method = typeof(ANativeRuntime).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
        var inHandle = GCHandle.Alloc(input, GCHandleType.Pinned);
        // A null output still gets an empty pinned array, so the finally block can free both
        // handles without a check.
        var outHandle = GCHandle.Alloc(output ?? new byte[0], GCHandleType.Pinned);
        try
        {
            IntPtr outPtr = output == null ? IntPtr.Zero : outHandle.AddrOfPinnedObject();
            return (int)method.Invoke(null, new object[] { codePage, inHandle.AddrOfPinnedObject(), inLen, outPtr, output == null ? 0 : output.Length / (name == "WcsToMbsConverter" ? 1 : 2) });
        }
        finally
        {
            inHandle.Free();
            outHandle.Free();
        }
    }

    [Fact]
    public void ConvertersSizeQueryWriteAndRefuseSmallBuffers()
    {
        // "数据a" is 3 UTF-16 units (6 bytes). In code page 936 each Chinese character takes two
        // bytes and 'a' one, so it is 5 bytes.
        byte[] wide = Encoding.Unicode.GetBytes("数据a");
        byte[] gbk = AOTEncoding936.GetEncoding().GetBytes("数据a");
        Assert.Equal(5, gbk.Length);

        // inLen counts UTF-16 units (3), and a null output returns the byte count needed.
        Assert.Equal(5, Convert("WcsToMbsConverter", 936, wide, 3, null));
        var mbs = new byte[5];
        Assert.Equal(5, Convert("WcsToMbsConverter", 936, wide, 3, mbs));
        Assert.Equal(gbk, mbs);
        // One byte short of the 5 needed gives -1 instead of a partial write.
        Assert.Equal(-1, Convert("WcsToMbsConverter", 936, wide, 3, new byte[4]));

        // In the other direction sizes are in characters, so 5 GBK bytes become 3.
        Assert.Equal(3, Convert("MbsToWcsConverter", 936, gbk, 5, null));
        var wcs = new byte[6];
        Assert.Equal(3, Convert("MbsToWcsConverter", 936, gbk, 5, wcs));
        Assert.Equal(wide, wcs);
        // A 4-byte array is a capacity of 2 characters, below the 3 needed.
        Assert.Equal(-1, Convert("MbsToWcsConverter", 936, gbk, 5, new byte[4]));

        // Code page 65001 is UTF-8, so 2 ASCII bytes become 2 characters.
        Assert.Equal(2, Convert("MbsToWcsConverter", 65001, B("ok"), 2, new byte[4]));
    }

    [Fact]
    public void PackagesAreFoldersMountedUnderAPrefix()
    {
        AFileWrapper.exp_af_Initialize();
        AFileWrapper.exp_af_SetBaseDir(dir);
        ANativeRuntime.Init();
        TestData.Write(Path.Combine(dir, "res.pck", "ui", "a.txt"), "in package");
        TestData.Write(Path.Combine(dir, "res", "ui", "a.txt"), "loose");
        TestData.Write(Path.Combine(dir, "res", "ui", "b.txt"), "loose b");
        // "res.pck" is a plain folder. Names go in as byte strings with their lengths (7 and 4),
        // and "res\" is the prefix under which the package contents appear.
        Assert.True(AFileWrapper.exp_af_OpenFilePackage(B("res.pck"), 7, B("res\\"), 4));

        // While the package is mounted, a file present in both places comes from the package. A
        // file that exists only loose is still found, with either slash.
        Assert.Equal("in package", UIText("res\\ui\\a.txt"));
        Assert.Equal("loose b", UIText("res/ui/b.txt"));
        Assert.True(AFileWrapper.exp_af_IsFileExist("res/ui/b.txt"));
        Assert.False(AFileWrapper.exp_af_IsFileExist("res/ui/c.txt"));
        Assert.False(new AFileImage().Open(B("res\\ui\\c.txt"), true));

        int inner;
        var pck = new StringBuilder(1024);
        // For a packaged file the call returns 0 with inner set to 1, and it fills the buffer with
        // the package folder path using forward slashes.
        Assert.Equal(0, AFileWrapper.exp_af_GetFileOffset("res\\ui\\a.txt", pck, 1024, out inner));
        Assert.Equal(1, inner);
        Assert.Equal(dir + "/res.pck/ui/a.txt", pck.ToString());

        AFileWrapper.exp_af_CloseAllFilePackages();
        // Once all packages are closed, the same path falls back to the loose file.
        Assert.Equal("loose", UIText("res\\ui\\a.txt"));
    }

    /// <summary>
    /// Reads a whole file, then checks that one more read at end of file returns false.
    /// </summary>
    static string UIText(string path)
    {
        var file = new AFileImage();
        Assert.True(file.Open(new AString(path, false), true));
        var buffer = new byte[file.GetFileLength()];
        int read;
        Assert.True(file.Read(buffer, 0, buffer.Length, out read));
        Assert.False(file.Read(buffer, 0, 1, out read));
        file.Close();
        return Encoding.UTF8.GetString(buffer);
    }

    /// <summary>
    /// Holds a GBK comment, padded keys and values, a value with inner spaces and a comma, a blank
    /// value, an unclosed section header and a trailing comment.
    /// </summary>
    const string Ini = "; 设置\n[Video]\nwidth = 1024\nscale= 1.5\nname =  低 , quality \nfull=1\nsize=3, 4,5\nrect=1 2 30 40\nempty=   \n[broken\n; tail\n";

    [Fact]
    public void IniFileReadsWritesAndSavesWithComments()
    {
        AFileWrapper.exp_af_SetBaseDir(dir);
        Encoding gbk = AOTEncoding936.GetEncoding();
        Directory.CreateDirectory(Path.Combine(dir, "cfg"));
        // orphan=1 sits before any section, so no section lookup finds it, and the expected save
        // drops it.
        File.WriteAllBytes(Path.Combine(dir, "cfg", "video.ini"), gbk.GetBytes("orphan=1\n" + Ini));
        var ini = new AIniFile();
        Assert.True(ini.Open(B("cfg\\video.ini")));

        // Section and key names match regardless of case.
        Assert.Equal(1024, ini.GetValueAsInt(B("video"), B("WIDTH"), 0));
        Assert.Equal(7, ini.GetValueAsInt(B("video"), B("orphan"), 7));
        Assert.Equal(1.5f, ini.GetValueAsFloat(B("Video"), B("scale"), 0));
        // Outer spaces are trimmed and inner spacing is kept.
        Assert.Equal("低 , quality", ini.GetValueAsString(B("Video"), B("name")).ToString());
        // A value of only spaces counts as missing, so the default comes back.
        Assert.Equal("def", ini.GetValueAsString(B("Video"), B("empty"), B("def")).ToString());
        Assert.True(ini.GetValueAsBoolean(B("Video"), B("full"), false));
        Assert.True(ini.GetValueAsBoolean(B("Video"), B("missing"), true));
        var ints = new int[3];
        Assert.True(ini.GetValueAsIntArray(B("Video"), B("size"), 3, ints));
        Assert.Equal(new[] { 3, 4, 5 }, ints);
        // Asking for more numbers than the value holds fails: size has 3 and 4 are asked for.
        Assert.False(ini.GetValueAsIntArray(B("Video"), B("size"), 4, new int[4]));
        var floats = new float[2];
        // rect has four space-separated numbers. Asking for 2 takes the first two, and
        // GetValueAsIntRect reads all four.
        Assert.True(ini.GetValueAsFloatArray(B("Video"), B("rect"), 2, floats));
        Assert.Equal(new[] { 1f, 2f }, floats);
        var rect = new ARectI();
        Assert.True(ini.GetValueAsIntRect(B("Video"), B("rect"), ref rect));
        Assert.Equal(new ARectI(1, 2, 30, 40), rect);

        // Numbers are written the way the readers take them whatever the locale.
        Assert.True(CoreTests.InCulture("sv-SE", () => ini.WriteIntValue(B("Video"), B("width"), -800)
            && ini.WriteFloatValue(B("Audio"), B("volume"), 0.5f)));
        Assert.True(ini.WriteStringValue(B("Audio"), B("device"), B("default")));
        Assert.Equal(-800, ini.GetValueAsInt(B("VIDEO"), B("width"), 0));

        // Each pair is rewritten as "key = value". The empty key and the broken header are left
        // out, and the Audio section, which did not exist before, is appended in write order.
        const string saved = "; 设置\n[Video]\nwidth = -800\nscale = 1.5\nname = 低 , quality\nfull = 1\nsize = 3, 4,5\nrect = 1 2 30 40\n\n; tail\n[Audio]\nvolume = 0.5\ndevice = default\n\n";
        string path = Path.Combine(dir, "saved.ini");
        // An existing longer file checks that Save truncates instead of writing over the start
        // only.
        File.WriteAllText(path, "old text that is longer than the new one......................................................................................................");
        Assert.True(ini.Save(path));
        Assert.Equal(saved, File.ReadAllText(path, gbk));

        var file = new AFile();
        file.Open(Path.Combine(dir, "afile.ini"));
        // Save also accepts an open AFile and produces the same text.
        Assert.True(ini.Save(file));
        file.Close();
        Assert.Equal(saved, File.ReadAllText(Path.Combine(dir, "afile.ini"), gbk));

        ini.Close();
        // After Close, lookups return their defaults, and opening a missing file fails.
        Assert.Equal(5, ini.GetValueAsInt(B("Video"), B("width"), 5));
        Assert.False(ini.Open(B("cfg\\none.ini")));
    }
}
