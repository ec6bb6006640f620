// Stand-ins of Unity, BepInEx, the game (RoR2), R2API and the sound engine, and the host program.
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
public class Object
{
public string name;
/// <summary>
/// Here an object tests false only when null; in Unity a destroyed object tests false as well.
/// </summary>
public static implicit operator bool(Object o) => o != null;
public static GameObject Instantiate(GameObject o)
{
// This stub copies components shallowly and keeps the name; Unity's Instantiate also copies child
// objects and adds "(Clone)" to the name.
var g = new GameObject(o.name);
foreach (var c in o.components) { var k = (Component)c.MemberwiseClone(); k.gameObject = g; g.components.Add(k); }
return g;
}
}
public class ScriptableObject : Object { public static T CreateInstance<T>() where T : ScriptableObject, new() => new(); }
public class GameObject : Object
{
public List<Component> components = [];
public GameObject(string name) => this.name = name;
public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
public T[] GetComponents<T>() => components.OfType<T>().ToArray();
}
public class Component : Object { public GameObject gameObject; }
public class MonoBehaviour : Component
{
public static List<Stack<IEnumerator>> running = [];
public void StartCoroutine(IEnumerator e) { running.Add(new([e])); Step(running[^1]); }
public static void Step(Stack<IEnumerator> s)
{
while (s.Count > 0 && !(s.Peek().Current is WaitForSeconds w && Time.time < w.end))
    if (!s.Peek().MoveNext()) s.Pop();
    else if (s.Peek().Current is IEnumerator e) s.Push(e);
    else if (s.Peek().Current == null) return;
}
}
public class WaitForSeconds(float s) { public float end = Time.time + s; }
public class WaitForSecondsRealtime(float s) : WaitForSeconds(s);
/// <summary>
/// Here realtimeSinceStartup equals time; in Unity it runs independent of the time scale.
/// </summary>
public static class Time { public static float time; public static float realtimeSinceStartup => time; }
public static class Application { public static bool isBatchMode, quit; public static void Quit() => quit = true; }
public class AssetBundle : Object { public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new() : null; }
}
namespace UnityEngine.SceneManagement
{
public struct Scene { public string name; }
public enum LoadSceneMode { Single }
/// <summary>
/// Here sceneLoaded fires inside LoadScene; in Unity a scene loaded this way finishes in the next
/// frame.
/// </summary>
public static class SceneManager { public static Action<Scene, LoadSceneMode> sceneLoaded; public static void LoadScene(string name) { Console.WriteLine("scene: " + name); sceneLoaded?.Invoke(new() { name = name }, 0); } }
}
namespace UnityEngine.Networking { public static class NetworkServer { public static bool active; public static List<GameObject> spawned = []; public static void Spawn(GameObject g) => spawned.Add(g); } }
namespace UnityEngine.Events { public struct UnityEvent { Action a; public void AddListener(Action l) => a += l; public void Invoke() => a?.Invoke(); } }
namespace UnityEngine.UI { public class Button : MonoBehaviour { public Events.UnityEvent onClick; } }
namespace BepInEx
{
public class BepInPlugin(string guid, string name, string version) : Attribute { public string GUID = guid, Name = name; }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency(string guid, BepInDependency.DependencyFlags flags) : Attribute { public enum DependencyFlags { HardDependency = 1 } }
public class PluginInfo { public string Location; }
public class BaseUnityPlugin : MonoBehaviour
{
BepInPlugin Plugin => GetType().GetCustomAttribute<BepInPlugin>();
public PluginInfo Info => new() { Location = GetType().Assembly.Location };
public Configuration.ConfigFile Config => new("BepInEx/config/" + Plugin.GUID + ".cfg");
public Logging.ManualLogSource Logger => new(Plugin.Name);
}
}
namespace BepInEx.Configuration
{
public class ConfigEntry<T> { public T Value; }
public class ConfigFile(string path)
{
/// <summary>
/// The section argument is ignored and the file is only read, never written; BepInEx keys entries
/// by section too.
/// </summary>
public ConfigEntry<T> Bind<T>(string section, string key, T value) =>
    new() { Value = File.Exists(path) && File.ReadLines(path).FirstOrDefault(l => l.StartsWith(key + " =")) is string l ? (T)Convert.ChangeType(l.Split('=')[1].Trim(), typeof(T)) : value };
}
}
namespace BepInEx.Logging
{
public class ManualLogSource(string source)
{
public void LogInfo(object o) => Console.WriteLine($"[Info   :{source}] {o}");
public void LogWarning(object o) => Console.WriteLine($"[Warning:{source}] {o}");
}
}
namespace RoR2
{
public class SceneDef : ScriptableObject { public string cachedName, nameToken; }
public class Stage : MonoBehaviour { public static Stage instance; public SceneDef sceneDef; public static Action<Stage> onServerStageBegin; }
public class Run : MonoBehaviour
{
public static Run instance;
public void AdvanceStage(SceneDef s) { SceneManager.LoadScene(s.cachedName); Stage.onServerStageBegin?.Invoke(Stage.instance = new() { sceneDef = s }); }
}
public class PreGameController : MonoBehaviour { public static PreGameController instance; internal void StartRun() => (Run.instance = new()).AdvanceStage(new() { cachedName = "golemplains" }); }
public class Console
{
public static Console instance = new();
public void SubmitCmd(NetworkUser sender, string cmd, bool recordSubmit)
{
if (cmd.Contains("host 0")) { UnityEngine.Networking.NetworkServer.active = true; PreGameController.instance = new(); SceneManager.LoadScene("lobby"); }
if (cmd.Contains("pregame_start_run")) PreGameController.instance.StartRun();
}
}
public class NetworkUser;
public enum TeamIndex { Monster = 2 }
public class CharacterBody : MonoBehaviour { public string baseNameToken; public float baseMaxHealth; }
public class CharacterMaster : MonoBehaviour { public GameObject bodyPrefab; public static Action<CharacterMaster> onStartGlobal; }
public class MasterSummon
{
public GameObject masterPrefab;
public TeamIndex? teamIndexOverride;
public CharacterMaster Perform()
{
var m = GameObject.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
CharacterMaster.onStartGlobal?.Invoke(m);
// In this stub a monster summon outside batch mode dies on its own, losing 50 health per step, so
// Cocoa's 2500 lasts 50 steps. The game's MasterSummon does not kill what it summons.
if (teamIndexOverride == TeamIndex.Monster && !Application.isBatchMode) m.StartCoroutine(HitByPlayer(m, m.bodyPrefab.GetComponent<CharacterBody>().baseMaxHealth));
return m;
}
static IEnumerator HitByPlayer(CharacterMaster m, float health) // the local player's hits, 100 a second
{
while ((health -= 50) > 0) yield return null;
GlobalEventManager.onCharacterDeathGlobal?.Invoke(new() { victimMaster = m });
}
}
public class DamageReport { public CharacterMaster victimMaster; }
public static class GlobalEventManager { public static Action<DamageReport> onCharacterDeathGlobal; }
public class PurchaseInteraction : MonoBehaviour { public string displayNameToken; public UnityEngine.Events.UnityEvent onPurchase; }
}
namespace RoR2.CharacterAI
{
public class BaseAI : MonoBehaviour;
public class AISkillDriver : MonoBehaviour { public enum MovementType { ChaseMoveTarget, FleeMoveTarget } public MovementType movementType; }
}
namespace RoR2.UI { public class HGButton : UnityEngine.UI.Button; }
namespace RoR2.ContentManagement
{
public class LoadStaticContentAsyncArgs;
public class GetContentPackAsyncArgs { public ContentPack output; }
public class FinalizeAsyncArgs;
public interface IContentPackProvider
{
string identifier { get; }
IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
}
public class ContentPack { public string identifier; public GameObject[] bodyPrefabs, masterPrefabs, networkedObjectPrefabs; public SceneDef[] sceneDefs; }
public static class ContentManager { public static Action<Action<IContentPackProvider>> collectContentPackProviders; }
}
namespace RoR2.Networking { public static class NetworkModCompatibilityHelper { public static IEnumerable<string> networkModList = []; } }
namespace R2API
{
public static class LanguageAPI { public static Dictionary<string, string> tokens = []; public static void Add(string key, string value) => tokens[key] = value; }
public static class PrefabAPI { public static GameObject InstantiateClone(this GameObject g, string name) { g = GameObject.Instantiate(g); g.name = name; return g; } }
}
public enum AKRESULT { AK_Success = 1, AK_Fail }
public static class AkSoundEngine { public static AKRESULT LoadBank(string path, out uint id) { id = 0; return File.Exists(path) ? AKRESULT.AK_Success : AKRESULT.AK_Fail; } }

public static class Host
{
public static void Main(string[] args)
{
Application.isBatchMode = args.Contains("-batchmode");
foreach (var t in args.Where(a => a[0] != '-').SelectMany(a => Assembly.LoadFrom(a).GetTypes()).Where(t => t.IsSubclassOf(typeof(BepInEx.BaseUnityPlugin))))
    t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(t), null);
RoR2.ContentManagement.ContentManager.collectContentPackProviders?.Invoke(p =>
{
    var c = new RoR2.ContentManagement.ContentPack();
    foreach (var e in new[] { p.LoadStaticContentAsync(new()), p.GenerateContentPackAsync(new() { output = c }), p.FinalizeAsync(new()) }) while (e.MoveNext()) ;
    Console.WriteLine($"content pack {c.identifier}: {c.bodyPrefabs.Length} bodies, {c.masterPrefabs.Length} masters, {c.networkedObjectPrefabs.Length} objects, {c.sceneDefs.Length} scenes");
});
SceneManager.LoadScene("title");
for (; !Application.quit && Time.time < 3600; Time.time += .5f) MonoBehaviour.running.ToList().ForEach(MonoBehaviour.Step);
}
}
