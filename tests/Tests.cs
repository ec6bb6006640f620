using System.Diagnostics;
using Xunit;

public class Tests
{
    static string plugin = typeof(CocoaBoss.CocoaPlugin).Assembly.Location;

    [Theory]
    [InlineData(true, "", "Fight Cocoa button.*cocoaisland.*Cocoa defeated.*\\(complete")]
    [InlineData(true, "-batchmode", "singleplayer.*launching.*jumping.*cocoaisland.*\\(timeout")]
    [InlineData(false, "", "^(?!.*autotest).*cocoaboss: 2 bodies, 2 masters, 1 objects, 1 scenes")]
    public void GamePlays(bool autoTest, string args, string output)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Directory.CreateDirectory(dir + "/BepInEx/config") + "/com.selrora.cocoaboss.cfg", "Automatic Test Run = " + autoTest);
        var game = new ProcessStartInfo("dotnet", $"{typeof(Host).Assembly.Location} {args} {plugin}") { WorkingDirectory = dir, RedirectStandardOutput = true };
        Assert.Matches("(?s)" + output, Process.Start(game).StandardOutput.ReadToEnd());
    }
}
