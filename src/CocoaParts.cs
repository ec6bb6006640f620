/*
 * Builds a boss fight and routes play into it. Init methods register text tokens, load an asset
 * bundle and a sound bank, and build prefabs for Cocoa, her pup, a Golden Bone and an arena scene
 * into shared CocoaContent fields, which the content pack provider reads when the game asks for
 * content, so those Inits must run first. Server stage-begin hooks then spawn a Golden Bone on
 * ordinary stages whose purchase jumps to the arena, summon both fighters in the arena, and let
 * the title-screen button skip straight there. A death whose master uses Cocoa's body prefab ends
 * the fight.
 */
using System.Collections;
using BepInEx.Configuration;
using BepInEx.Logging;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Networking;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static CocoaBoss.CocoaContent;
using static RoR2.CharacterAI.AISkillDriver.MovementType;

namespace CocoaBoss;

internal static class Log
{
    /// <summary>
    /// Must be set before Info or Warning runs, since both dereference it directly.
    /// </summary>
    public static ManualLogSource Source;
    public static void Info(object message) => Source.LogInfo(message);
    public static void Warning(object message) => Source.LogWarning(message);
}

internal static class ModConfig
{
    public static ConfigEntry<bool> AutoTest;
    /// <summary>
    /// Defaults to false, so the automatic test run stays off unless the config file turns it on.
    /// </summary>
    public static void Init(ConfigFile config) => AutoTest = config.Bind("Testing", "Automatic Test Run", false);
}

internal static class Tokens
{
    public static void Register()
    {
        LanguageAPI.Add("COCOA_BODY_NAME", "Cocoa");
        LanguageAPI.Add("COCOA_PUP_BODY_NAME", "Cocoa's Pup");
        LanguageAPI.Add("COCOA_ISLAND_TITLE", "Cocoa's Island");
        LanguageAPI.Add("COCOA_GOLDEN_BONE_NAME", "Golden Bone");
    }
}

internal static class Assets
{
    /// <summary>
    /// CocoaAudio.Init combines paths with this, so Init here must run first; while Folder is null,
    /// Path.Combine throws.
    /// </summary>
    public static string Folder;
    public static void Init(string folder)
    {
        Folder = folder;
        // A missing bundle only logs a warning and loading carries on.
        if (!AssetBundle.LoadFromFile(Path.Combine(folder, "cocoaboss"))) Log.Warning("cocoaboss bundle is missing");
    }
}

internal static class CocoaAudio
{
    public static void Init()
    {
        // The bank id is discarded; any result but AK_Success just logs a warning.
        if (AkSoundEngine.LoadBank(Path.Combine(Assets.Folder, "CocoaSounds.bnk"), out _) != AKRESULT.AK_Success) Log.Warning("CocoaSounds.bnk did not load");
    }
}

internal static class Compat
{
    /// <summary>
    /// The entry is the GUID and version joined by a semicolon; each call appends another entry.
    /// </summary>
    public static void Init() => NetworkModCompatibilityHelper.networkModList = NetworkModCompatibilityHelper.networkModList.Append(CocoaPlugin.GUID + ";" + CocoaPlugin.Version);
}

internal static class CocoaContent
{
    /// <summary>
    /// Null until CocoaStage, the two factories and Interactables have run their Init.
    /// </summary>
    public static SceneDef ArenaScene;
    public static GameObject CocoaBody, CocoaMaster, PupBody, PupMaster, GoldenBone;
}

internal static class CocoaBodyFactory
{
    public static void Init() => (CocoaBody, CocoaMaster) = Make("CocoaBody", "COCOA_BODY_NAME", 2500f);

    /// <summary>
    /// Clones two fresh GameObjects into a body prefab and a master prefab, gives the body its
    /// token and base health, and points the master's bodyPrefab at it. The AI gets one chasing
    /// skill driver. The master is named with "Master" appended, for example "CocoaPupBodyMaster"
    /// for the pup, whose 600 health compares with Cocoa's 2500.
    /// </summary>
    public static (GameObject, GameObject) Make(string name, string token, float health)
    {
        GameObject body = new GameObject(name).InstantiateClone(name), master = new GameObject(name).InstantiateClone(name + "Master");
        var stats = body.AddComponent<CharacterBody>();
        stats.baseNameToken = token;
        stats.baseMaxHealth = health;
        master.AddComponent<CharacterMaster>().bodyPrefab = body;
        master.AddComponent<BaseAI>();
        master.AddComponent<AISkillDriver>().movementType = ChaseMoveTarget;
        return (body, master);
    }
}

internal static class CocoaPupFactory
{
    public static void Init() => (PupBody, PupMaster) = CocoaBodyFactory.Make("CocoaPupBody", "COCOA_PUP_BODY_NAME", 600f);
}

internal static class Interactables
{
    public static void Init()
    {
        // A prefab only; GoldenBoneRoute spawns a copy per stage, each with its own purchase
        // listener.
        GoldenBone = new GameObject("GoldenBone").InstantiateClone("GoldenBone");
        GoldenBone.AddComponent<PurchaseInteraction>().displayNameToken = "COCOA_GOLDEN_BONE_NAME";
    }
}

internal class CocoaContentPack : IContentPackProvider
{
    public string identifier => CocoaPlugin.GUID;
    /// <summary>
    /// A new provider instance is added each time providers are collected.
    /// </summary>
    public static void Register() => ContentManager.collectContentPackProviders += add => add(new CocoaContentPack());
    public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args) { yield break; }
    public IEnumerator FinalizeAsync(FinalizeAsyncArgs args) { yield break; }

    public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
    {
        var pack = args.output;
        pack.identifier = identifier;
        // Reads the CocoaContent fields when the pack is generated, so an Init that has not yet
        // run leaves a null entry.
        pack.bodyPrefabs = [CocoaBody, PupBody];
        pack.masterPrefabs = [CocoaMaster, PupMaster];
        pack.networkedObjectPrefabs = [GoldenBone];
        pack.sceneDefs = [ArenaScene];
        yield break;
    }
}

internal static class CocoaStage
{
    public static void Init()
    {
        ArenaScene = ScriptableObject.CreateInstance<SceneDef>();
        ArenaScene.cachedName = "cocoaisland";
        ArenaScene.nameToken = "COCOA_ISLAND_TITLE";
        Stage.onServerStageBegin += stage =>
        {
            // Each arena start summons one Cocoa and one pup on the monster team.
            if (stage.sceneDef == ArenaScene)
                foreach (var master in new[] { CocoaMaster, PupMaster }) new MasterSummon { masterPrefab = master, teamIndexOverride = TeamIndex.Monster }.Perform();
        };
        GlobalEventManager.onCharacterDeathGlobal += report =>
        {
            // Matches on body prefab, so only a Cocoa death ends the fight and the pup's death
            // does not.
            if (report.victimMaster && report.victimMaster.bodyPrefab == CocoaBody) AutoTestRunner.OnFightOver();
        };
    }
}

internal static class NoFear
{
    public static void Init() => CharacterMaster.onStartGlobal += master =>
    {
        // Only while the current stage is the arena: every fleeing skill driver on any master that
        // starts there, summoned or not, is switched to chasing.
        if (Stage.instance && Stage.instance.sceneDef == ArenaScene)
            foreach (var driver in master.gameObject.GetComponents<AISkillDriver>())
                if (driver.movementType == FleeMoveTarget) driver.movementType = ChaseMoveTarget;
    };
}

internal static class GoldenBoneRoute
{
    public static void Init() => Stage.onServerStageBegin += stage =>
    {
        // The arena gets no bone, so the route only leads into it.
        if (stage.sceneDef == ArenaScene) return;
        var bone = GameObject.Instantiate(GoldenBone);
        bone.GetComponent<PurchaseInteraction>().onPurchase.AddListener(() => Run.instance.AdvanceStage(ArenaScene));
        NetworkServer.Spawn(bone);
    };
}

internal static class QuickFight
{
    /// <summary>
    /// While true, every server stage that begins is skipped on to the arena, until the arena
    /// itself clears it.
    /// </summary>
    public static bool Pending;
    private static HGButton button;

    public static void Init()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Built only on the title scene and never in batch mode, so TestStart returns false
            // there.
            if (scene.name != "title" || Application.isBatchMode) return;
            button = new GameObject("Fight Cocoa").AddComponent<HGButton>();
            button.onClick.AddListener(() =>
            {
                Pending = true;
                // Pending is set first so that the first stage of the new run already redirects.
                RoR2.Console.instance.SubmitCmd(null, "transition_command \"gamemode ClassicRun; host 0;\"", false);
            });
        };
        Stage.onServerStageBegin += stage =>
        {
            if (stage.sceneDef == ArenaScene) Pending = false;
            else if (Pending) Run.instance.AdvanceStage(ArenaScene);
        };
    }

    /// <summary>
    /// Presses the quick-fight button as a player would, and returns false when no button exists.
    /// </summary>
    public static bool TestStart()
    {
        if (!button) return false;
        button.onClick.Invoke();
        return true;
    }
}
