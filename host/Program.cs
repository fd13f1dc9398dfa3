using System;
using UnityEngine;

// Reads one command a line (wait SECONDS, tap OBJECT METHOD [ARG], show, quit) until the game has quit; data folder from --data or GAME_DATA.
int i = Array.IndexOf(args, "--data");
string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("GAME_DATA") ?? "save";
GameHost.Start(data);
string line;
while (!Engine.IsQuitting && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(GameHost.Execute(line));
}
// Where the game has quit itself, this does nothing: it does not quit a second time.
GameHost.Execute("quit");
