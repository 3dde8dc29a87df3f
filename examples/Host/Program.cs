// The host: does Unity's part for the game's scripts. It registers the scenes' builders, loads
// "MenuPrincipal", runs the player loop in real time and applies the player's actions read from
// standard input, one a line (see Commands), until the input ends or the game quits.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.Reset();
            Scenes.RegisterAll();
            Browser.Start();
            if (Engine.HasScene(Scenes.Menu)) Engine.LoadScene(Scenes.Menu);
            else Console.WriteLine("No scene registered; running the loop only.");

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!Engine.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    Console.WriteLine("> " + line);
                    Commands.Execute(line);
                }
                else if (lines.IsCompleted) break;
                else Engine.Step();
            }
            PlayerPrefs.Save();
            Console.WriteLine("End of input.");
            return 0;
        }
    }
}
