// The start: registers the four scenes, starts the loader scene and plays the input script
// named by the argument (standard input without one).
using System;
using System.IO;
using UnityEngine;

Scenes.Register();
Host.Run("loader", args.Length > 0 ? File.OpenText(args[0]) : Console.In);
