/*
 * Checks how ObbPathUtility validates an OBB file that WriteObb builds in a temp folder, which the
 * Android settings report as the OBB path. The layout is a big-endian total length and entry
 * count, then 1032-byte entries, each holding 1024 path bytes followed by an offset and a length.
 * After the entries come the payload and a four-byte end tag. Start parses the file. On success
 * isObbPathReady is set and GetEntry finds entries by normalized path; on any failure Update shows
 * the failure box once.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Issue 2: OBB validation (length header, end tag, entry index) on files the test writes.
public class ObbTests
{
    /// <summary>
    /// Writes v big-endian: 0x01020304 becomes bytes 01 02 03 04.
    /// </summary>
    static void PutInt(byte[] b, int at, int v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    // Header (big-endian total length, entry count), 1032-byte entries, payload, end tag 55 AA AA 55.
    static ObbPathUtility WriteObb(string name, string[] paths, int lengthDelta = 0, byte lastTagByte = 0x55, bool nulPath = true)
    {
        string dir = Path.Combine(Path.GetTempPath(), "i2_obb_" + name);
        Directory.CreateDirectory(dir);
        AndroidJavaObject.settings["UnityGetObbPath"] = dir;
        var util = new ObbPathUtility();
        // payload is where entry data begins: with two paths, 8 + 2 × 1032 = 2072. The 16 bytes
        // after it hold up to two 8-byte entries, and the last 4 bytes hold the tag.
        int payload = 8 + paths.Length * 1032;
        byte[] b = new byte[payload + 16 + 4];
        // A non-zero lengthDelta makes the header disagree with the real file size.
        PutInt(b, 0, b.Length + lengthDelta);
        PutInt(b, 4, paths.Length);
        for (int i = 0; i < paths.Length; i++)
        {
            int at = 8 + i * 1032;
            byte[] p = Encoding.UTF8.GetBytes(paths[i]);
            Array.Copy(p, 0, b, at, p.Length);
            // Without this fill, the path field keeps zero bytes after the path. With it, the rest
            // of the 1024 bytes is 'x', so the path has no terminating zero.
            if (!nulPath)
                for (int k = p.Length; k < 1024; k++) b[at + k] = (byte)'x';
            // Entry i points at payload + i × 8 with length 8. The second of two paths gets 2072 +
            // 8 = 2080.
            PutInt(b, at + 1024, payload + i * 8);
            PutInt(b, at + 1028, 8);
        }
        new byte[] { 0x55, 0xAA, 0xAA, lastTagByte }.CopyTo(b, b.Length - 4);
        File.WriteAllBytes(dir + util.ObbName, b);
        // The box starts hidden, so its activation by Update can be seen.
        util.ObbCheckFailedMsg = new GameObject("ObbCheckFailedMsg");
        util.ObbCheckFailedMsg.SetActive(false);
        return util;
    }

    [Fact]
    public void GoodObbIsIndexed()
    {
        // Paths are written in mixed case with a backslash. The lookups below find them only in
        // lower case with forward slashes.
        var util = WriteObb("good", new[] { "Data\\Config.TXT", "data/b.bin" });
        util.Start();
        Assert.True(ObbPathUtility.isObbPathReady);
        ObbFileEntry e = ObbPathUtility.GetEntry("data/config.txt");
        Assert.Equal(8 + 2 * 1032, e.offset);
        Assert.Equal(8, e.len);
        Assert.Equal(8 + 2 * 1032 + 8, ObbPathUtility.GetEntry("data/b.bin").offset);
        Assert.Null(ObbPathUtility.GetEntry("Data\\Config.TXT"));
        util.Update();
        Assert.False(util.ObbCheckFailedMsg.activeSelf);
        PlayerLoop.Quit();
    }

    [Fact]
    public void TheStartChecksTheObbAndUpdatesItsBox()
    {
        WriteObb("start", new[] { "start/a.txt" });
        TestData.Folder();
        TestData.Start();
        Assert.True(ObbPathUtility.isObbPathReady);
        Assert.NotNull(ObbPathUtility.GetEntry("start/a.txt"));
        PlayerLoop.Quit();

        // The box is assigned after the start, and Frames waits for the failed check to show it.
        GameObject box = WriteObb("startbad", new[] { "a" }, lastTagByte: 0x56).ObbCheckFailedMsg;
        TestData.Start(false).Obb.ObbCheckFailedMsg = box;
        Assert.True(TestData.Frames(() => box.activeSelf));
        Assert.False(ObbPathUtility.isObbPathReady);
        PlayerLoop.Quit();
    }

    [Fact]
    public void BadObbShowsFailureBoxOnce()
    {
        // The three faults are a length header one too large, a wrong last tag byte, and a path
        // field with no terminating zero.
        foreach (var util in new[] {
            WriteObb("badlen", new[] { "a" }, lengthDelta: 1),
            WriteObb("badtag", new[] { "a" }, lastTagByte: 0x56),
            WriteObb("nonul", new[] { "a" }, nulPath: false) })
        {
            util.Start();
            Assert.False(ObbPathUtility.isObbPathReady);
            // The first Update shows the box. After it is hidden, another Update does not show it
            // again.
            util.Update();
            Assert.True(util.ObbCheckFailedMsg.activeSelf);
            util.ObbCheckFailedMsg.SetActive(false);
            util.Update();
            Assert.False(util.ObbCheckFailedMsg.activeSelf);
        }
        PlayerLoop.Quit();
    }

    [Fact]
    public void MissingObbFileOrFolderIsAnError()
    {
        // A 7-byte file is shorter than the 8-byte header, the second file is deleted, and the
        // third case removes the folder setting.
        var small = WriteObb("small", new string[0]);
        File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "i2_obb_small") + small.ObbName, new byte[7]);
        var missing = WriteObb("missing", new string[0]);
        File.Delete(Path.Combine(Path.GetTempPath(), "i2_obb_missing") + missing.ObbName);
        missing.Start();
        small.Start();
        // isObbPathReady is static, so it reflects the latest Start.
        Assert.False(ObbPathUtility.isObbPathReady);
        var noFolder = WriteObb("nofolder", new string[0]);
        AndroidJavaObject.settings.Remove("UnityGetObbPath");
        noFolder.Start();
        foreach (var util in new[] { missing, small, noFolder })
        {
            util.Update();
            Assert.True(util.ObbCheckFailedMsg.activeSelf);
        }
        PlayerLoop.Quit();
    }
}
