/*
 * The start: plays the engine's part. It boots the game's Boot scene and reads the commands of
 * shared/DESIGN.md from standard input, one a line, until the input ends or "quit"; after each
 * command it runs one frame.
 */
using System;
using StandIn;

var driver = new GameDriver(typeof(Brimelin.Config).Assembly);
string line;
while ((line = Console.ReadLine()) != null)
{
    if (!driver.Execute(line, Console.Out)) break;
}
