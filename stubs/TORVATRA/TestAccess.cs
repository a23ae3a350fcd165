// Stand-in for the TORVATRA platform SDK: lets tests/ (assembly Game.Tests) reach SdkPlugin.Paid; no setting, file or variable turns it on.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
