/*
 * Saves and loads flat key=value text files through a string dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class IniHelper {
  public static void SaveIni(string filename, IDictionary<string, string> values) {
    StringBuilder builder = new StringBuilder();
    foreach (var kvp in values) {
      builder.AppendLine(kvp.Key + "=" + kvp.Value);
    }
    File.WriteAllText(filename, builder.ToString());
  }

  public static IDictionary<string, string> LoadIni(string filename) {
    var inputLines = File.ReadAllLines(filename);
    var values = new Dictionary<string, string>();
    foreach (var line in inputLines) {    
        // Lines without '=' are skipped; splitting at the first '=' lets values hold more of them,
        // and a repeated key keeps its last value.
        if (line.Contains("=")) {
          var keyVal = line.Split(new char[] { '=' }, 2);
          values[keyVal[0].Trim()] = keyVal[1].Trim();
        }
    }

    return values;
  }
}
