// The start: does the engine's part. It makes the scene's object, adds GameControl with its
// settings from the command line (host port resourceUrl), and runs frames until it is stopped.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: Example <host> <port> <resourceUrl>");
            return;
        }
        GameControl control = new GameObject("GameControl").AddComponent<GameControl>();
        control.host = args[0];
        control.port = int.Parse(args[1]);
        control.resourceUrl = args[2];

        bool running = true;
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; running = false; };
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (running)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            Thread.Sleep(20);
        }
        Engine.Quit();
    }
}
