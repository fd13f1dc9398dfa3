using System;

// Reads one command a line (wait SECONDS, tap OBJECT METHOD [ARG], show, quit); data folder from --data or GAME_DATA.
int i = Array.IndexOf(args, "--data");
string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("GAME_DATA") ?? "save";
GameHost.Start(data);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(GameHost.Execute(line));
    if (line.Trim() == "quit")
    {
        return;
    }
}
GameHost.Execute("quit");
