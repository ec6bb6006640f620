/*
 * BepInEx entry point for the mod. Awake stores the static Instance that other code uses to start
 * coroutines and routes logging to the plugin logger. It then initializes each subsystem in a
 * fixed order, ending with content pack registration.
 */
using System.IO;
using BepInEx;

namespace CocoaBoss
{
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.recalculatestats", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(GUID, Name, Version)]
    public class CocoaPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.selrora.cocoaboss";
        public const string Name = "CocoaFinalBoss";
        public const string Version = "1.0.0";

        public static CocoaPlugin Instance { get; private set; }

        private void Awake()
        {
            // Instance must be set before the Init calls, because AutoTestRunner.Init starts a
            // coroutine through it.
            Instance = this;
            Log.Source = Logger;
            // Config is loaded first so that Init methods reading ModConfig values, such as
            // AutoTestRunner's, see them.
            ModConfig.Init(Config);
            Tokens.Register();
            Assets.Init(Path.GetDirectoryName(Info.Location));
            CocoaAudio.Init();
            NoFear.Init();
            Interactables.Init();
            CocoaBodyFactory.Init();
            CocoaPupFactory.Init();
            CocoaStage.Init();
            GoldenBoneRoute.Init();
            Compat.Init();
            QuickFight.Init();
            AutoTestRunner.Init();
            CocoaContentPack.Register();
            Log.Info(Name + " " + Version + " loaded. Cocoa is ready for pets.");
        }
    }
}
