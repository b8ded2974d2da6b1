// The start: runs the scripts in the example scene, with the Maps replacement answering their web requests unless
// WWW_BASE_URL already points elsewhere, and reads the user's commands from standard input, one a line.
using System;
using GoogleMaps;

public static class Program
{
    public static void Main()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WWW_BASE_URL")))
            Environment.SetEnvironmentVariable("WWW_BASE_URL", MapsServer.Start("http://127.0.0.1:0"));
        var app = new App();
        app.Settle();
        Console.Write(app.Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            app.Run(line);
            Console.Write(app.Show());
        }
    }
}
