/*
 * Tests the plugin by running the Host program. Three runs start it as a separate process with a
 * written config file and match its console output. One run in-process checks that buying the
 * Golden Bone leads to the arena and that fleeing turns to chasing only there.
 */
using System.Diagnostics;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine.Networking;
using static RoR2.CharacterAI.AISkillDriver.MovementType;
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
        // Uses the "key = value" line that Bind parses, so "Automatic Test Run = True" switches
        // the test run on.
        File.WriteAllText(Directory.CreateDirectory(dir + "/BepInEx/config") + "/com.selrora.cocoaboss.cfg", "Automatic Test Run = " + autoTest);
        var game = new ProcessStartInfo("dotnet", $"{typeof(Host).Assembly.Location} {args} {plugin}") { WorkingDirectory = dir, RedirectStandardOutput = true };
        Assert.Matches("(?s)" + output, Process.Start(game).StandardOutput.ReadToEnd());
    }

    [Fact]
    public void GoldenBoneLeadsToTheIslandWhereNoneFlee()
    {
        Host.Main([plugin]);
        RoR2.Console.instance.SubmitCmd(null, "host 0; pregame_start_run", false);
        var master = new UnityEngine.GameObject("m").AddComponent<CharacterMaster>();
        var driver = master.gameObject.AddComponent<AISkillDriver>();
        driver.movementType = FleeMoveTarget;
        CharacterMaster.onStartGlobal(master);
        // The run starts on an ordinary stage, so a fleeing driver is left alone until the bone's
        // purchase moves the run to cocoaisland.
        Assert.Equal(FleeMoveTarget, driver.movementType);
        NetworkServer.spawned.Single().GetComponent<PurchaseInteraction>().onPurchase.Invoke();
        Assert.Equal("cocoaisland", Stage.instance.sceneDef.cachedName);
        CharacterMaster.onStartGlobal(master);
        Assert.Equal(ChaseMoveTarget, driver.movementType);
    }
}
