/*
 * Checks IniHelper's save and load and the wait cursor's turning, without a scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ScriptTests {
  [Fact]
  public void IniRoundTripsAndReadsLoosely() {
    string file = Path.GetTempFileName();
    IniHelper.SaveIni(file, new Dictionary<string, string> { { "MinX", "-0.5" }, { "Url", "a=b" } });
    // A value keeps any = after the first.
    Assert.Equal("a=b", IniHelper.LoadIni(file)["Url"]);
    Assert.Equal("-0.5", IniHelper.LoadIni(file)["MinX"]);

    File.WriteAllText(file, "no equals\nKey = 1\nKey=2\n");
    IDictionary<string, string> values = IniHelper.LoadIni(file);
    // The line without = is dropped, Key = 1 is trimmed to Key, and the later Key=2 wins.
    Assert.Single(values);
    Assert.Equal("2", values["Key"]);
    File.Delete(file);
  }

  [Fact]
  public void WaitCursorTurnsEachFrame() {
    OVRWaitCursor cursor = new GameObject("WaitCursor").AddComponent<OVRWaitCursor>();
    for (int i = 0; i < 10; i++) {
      MonoBehaviour.RunFrame(cursor);
    }
    // -60 degrees a second for ten 0.02 s frames is -12 degrees.
    Assert.Equal(-60 * 0.02 * 10, cursor.transform.eulerAngles.z, 3);
  }
}
