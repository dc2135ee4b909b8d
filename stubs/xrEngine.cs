// Stand-in for the game engine xrEngine.exe, a host program not rebuilt here. It prints each
// argument on a line, then the file named after -fsltx, read from its working directory.
using System;
using System.IO;

static class XrEngine {
  static int Main(string[] args) {
    foreach (string argument in args) Console.WriteLine(argument);
    Console.WriteLine(File.ReadAllText(args[Array.IndexOf(args, "-fsltx")+1]));
    return 0;
  }
}
