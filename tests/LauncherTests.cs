using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class LauncherTests {
  /// <summary>Makes a fresh game folder holding the launcher, the stand-in engine and the data files.</summary>
  static string Game() {
    // A GUID-named folder under the temp path keeps tests from sharing files.
    string dir=Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), built=AppDomain.CurrentDomain.BaseDirectory;
    Directory.CreateDirectory(Path.Combine(dir, "STALKERVR"));
    Directory.CreateDirectory(Path.Combine(dir, "bin_vr_release"));
    // Each data file holds "; " plus its own name, so echoed text or copied settings show which
    // file was read.
    foreach (string name in new[] { "gamedata.db0", "gamedata.dbb", "fsgame_vr.ltx", "STALKERVR/defaults.ltx" }) File.WriteAllText(Path.Combine(dir, name), "; "+name);
    File.Copy(Path.Combine(built, "VRLauncher.exe"), Path.Combine(dir, "VRLauncher.exe"));
    File.Copy(Path.Combine(built, "xrEngine.exe"), Path.Combine(dir, "bin_vr_release", "xrEngine.exe"));
    return dir;
  }

  /// <summary>Runs the launcher as a player does; returns its exit code and the lines the engine printed.</summary>
  static int Run(string dir, string args, out string[] lines, Action meanwhile=null) {
    var info=new ProcessStartInfo(Path.Combine(dir, "VRLauncher.exe"), args) { UseShellExecute=false, RedirectStandardOutput=true };
    using (Process launcher=Process.Start(info)) {
      // Reading output before waiting stops a full pipe from blocking the launcher and lets
      // meanwhile act while it runs.
      var output=launcher.StandardOutput.ReadToEndAsync();
      meanwhile?.Invoke();
      bool ended=launcher.WaitForExit(60000);
      // A message box nobody answers would otherwise hang the run.
      if (!ended) launcher.Kill();
      Assert.True(ended);
      lines=output.Result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      return launcher.ExitCode;
    }
  }

  [Fact]
  public void CheckTestsOnlyThatTheFilesArePresent() {
    string dir=Game();
    Assert.Equal(0, Run(dir, "--check", out _));
    // A check must not create the user data folder.
    Assert.False(Directory.Exists(Path.Combine(dir, "_userdata_vr")));
    File.Delete(Path.Combine(dir, "gamedata.dbb"));
    Assert.Equal(1, Run(dir, "--check", out _));
  }

  [Fact]
  public void LaunchPassesTheArgumentsAndKeepsTheSettings() {
    string dir=Game(), settings=Path.Combine(dir, "_userdata_vr", "user_ogsr.ltx");
    // Inside single quotes, spaces, backslashes and double quotes pass through literally, for
    // example 'c\' becomes c\.
    Assert.Equal(0, Run(dir, @"'a b' 'a\""b' 'c\'", out string[] lines));
    Assert.Equal(new[] { "-use-work-dir", "-fsltx", "fsgame_vr.ltx", "-vr-required", "-vr-steamvr-early-flush", "a b", "a\\\"b", "c\\", "; fsgame_vr.ltx" }, lines);
    Assert.Equal("; STALKERVR/defaults.ltx", File.ReadAllText(settings));
    File.WriteAllText(settings, "changed");
    // A second launch leaves existing settings untouched.
    Assert.Equal(0, Run(dir, "", out lines));
    Assert.Equal("changed", File.ReadAllText(settings));
  }

  [Fact]
  public void PlayerFsltxIsRefusedInAMessageBox() {
    // Uppercase -FSLTX is still refused, so the match ignores case.
    Assert.Equal(1, Run(Game(), "-FSLTX other.ltx", out string[] lines, () => {
      // Waits for a visible STALKERVR window and presses Return to close it.
      using (Process answer=Process.Start("timeout", "60 xdotool search --sync --onlyvisible --name STALKERVR key --window %1 Return")) {
        answer.WaitForExit();
        Assert.Equal(0, answer.ExitCode);
      }
    }));
    Assert.Empty(lines);
  }
}
