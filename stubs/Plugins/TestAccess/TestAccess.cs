// Lets tests/ (assembly Game.Tests) reach the internal "paid" switches of the payment SDK stand-ins; no setting, file or variable turns them on.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
