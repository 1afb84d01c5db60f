/*
 * The start: plays the engine's part. It boots the game's Boot scene and reads the start's
 * commands (README) from standard input, one a line, until the input ends or "quit"; the driver
 * runs the frames that each command takes.
 */
using System;
using StandIn;

var driver = new GameDriver(typeof(Brimelin.Config).Assembly);
string line;
while ((line = Console.ReadLine()) != null)
{
    if (!driver.Execute(line, Console.Out)) break;
}
