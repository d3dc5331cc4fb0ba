// The host: builds the scene named on the command line, plays it with the given inputs on the
// engine stand-in's player loop and prints what happens.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Each argument is TIME or TIME:NAME. TIME is in seconds and becomes a frame index: with a 1/60 s
// step, 1.5:Space gives frame 90. A bare TIME leaves the name null.
Scenes.Register();
if (args.Length == 0 || !Scenes.Names.Contains(args[0]))
{
    Console.WriteLine("usage: dotnet run --project example -- level|tracker|control [TIME | TIME:KEY | TIME:BUTTON ...]");
    return 1;
}

var inputs = args.Skip(1).Select(arg => arg.Split(':')).Select(p => (frame: (int)MathF.Round(float.Parse(p[0], CultureInfo.InvariantCulture) / Time.deltaTime), name: p.ElementAtOrDefault(1))).ToList();
// The run goes on about three seconds past the latest input, or about three seconds in all when
// there are no inputs.
int last = inputs.Select(i => i.frame).DefaultIfEmpty(0).Max() + (int)(3 / Time.deltaTime);
Host.Load(args[0]);
for (int frame = 0; frame <= last && !Host.Quit; frame++)
{
    foreach (var (_, name) in inputs.Where(i => i.frame == frame))
    {
        // Inputs are sorted by type. No name clicks the mouse, and a KeyCode name presses that
        // key. Only other names are looked up as scene buttons, and a button's action runs at
        // once.
        if (name == null) Host.Click();
        else if (Enum.TryParse<KeyCode>(name, out var key)) Host.Press(key);
        else if (Scenes.Buttons.TryGetValue(name, out var button)) { Console.WriteLine($"[{Time.time:0.00}] button: {name}"); button(); }
        else Console.WriteLine($"unknown input {name}");
    }
    // A status line is printed every 30 frames, which is half a second at 60 frames per second.
    if (frame % 30 == 0)
    {
        var line = Scenes.Current.Line;
        Console.WriteLine($"t={Time.time:0.00}  line {line.position}  heading {line.eulerAngles.y:0}  {Scenes.Current.State()}");
    }
    Host.Step();
}
Console.WriteLine(Scenes.Current.Summary());
return 0;
