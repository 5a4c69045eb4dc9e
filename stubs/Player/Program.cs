// Stand-in for the Unity player: runs the game's start, then frames, taking the typed commands of the README
// from standard input, one a line; Debug.Log and `show` print to standard output.
using System;
using UnityEngine;

Engine.Load(typeof(GridTest).Assembly);
string line;
while ((line = Console.ReadLine()) != null) Console.Write(Engine.Run(line));
