using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

static class VRLauncher {
  /// <summary>
  /// Wraps an argument in double quotes so the engine's command-line parser reads it back
  /// unchanged; backslashes are counted and written only once the next character is known.
  /// </summary>
  internal static string Quote(string value) {
    StringBuilder result=new StringBuilder("\"");
    int slashes=0;
    foreach (char ch in value) {
      if (ch=='\\') { slashes++; continue; }
      // Backslashes before a quote are doubled plus one, so a\"b becomes a\\\"b; elsewhere they
      // stay literal.
      result.Append('\\', ch=='"' ? slashes*2+1 : slashes);
      result.Append(ch);
      slashes=0;
    }
    // Trailing backslashes sit before the closing quote, so they are doubled: C:\dir\ becomes
    // "C:\dir\\".
    result.Append('\\', slashes*2);
    return result.Append('\"').ToString();
  }

  [STAThread]
  static int Main(string[] args) {
    // Only a single exact --check argument selects validation mode, which returns 0 or 1 with no
    // dialog and no launch.
    bool check=args.Length==1 && args[0]=="--check";
    try {
      string root=AppDomain.CurrentDomain.BaseDirectory;
      string engine=Path.Combine(root, "bin_vr_release", "xrEngine.exe");
      foreach (string required in new[] { "gamedata.db0", "gamedata.dbb", "fsgame_vr.ltx", "STALKERVR/defaults.ltx", "bin_vr_release/xrEngine.exe" }) {
        if (!File.Exists(Path.Combine(root, required))) throw new IOException("Missing STALKERVR/game file: "+required+
          "\nExtract the complete package into a compatible Shadow of Chernobyl game folder.");
      }
      if (check) return 0;
      string userData=Path.Combine(root, "_userdata_vr");
      Directory.CreateDirectory(userData);
      string userConfig=Path.Combine(userData, "user_ogsr.ltx");
      // Seeds the user config only when it is absent, so existing edits survive.
      if (!File.Exists(userConfig)) File.Copy(Path.Combine(root,"STALKERVR","defaults.ltx"),userConfig,false);
      var arguments=new StringBuilder("-use-work-dir -fsltx fsgame_vr.ltx -vr-required");
      arguments.Append(" -vr-steamvr-early-flush");
      foreach (string argument in args) {
        // Refused because a fixed -fsltx is always passed first.
        if (argument.Equals("-fsltx", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("Use fsgame_vr.ltx in this folder to configure this VR build's resource paths.");
        arguments.Append(' ').Append(Quote(argument));
      }
      var info=new ProcessStartInfo(engine, arguments.ToString()) { WorkingDirectory=root, UseShellExecute=false };
      // Blocks until the engine exits and returns its exit code.
      using (Process child=Process.Start(info)) { child.WaitForExit(); return child.ExitCode; }
    } catch (Exception ex) {
      if (!check) MessageBox.Show(ex.Message, "STALKERVR", MessageBoxButtons.OK, MessageBoxIcon.Error);
      return 1;
    }
  }
}
