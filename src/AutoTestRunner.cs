/*
 * Runs an unattended test session when the AutoTest config option is on. Scene loads drive the
 * first part: the title screen starts a run and the lobby launches it. The first server stage
 * begin then sends the run to the Cocoa arena scene. Static flags are shared across the coroutines
 * so no step repeats: runStarted guards the title start, jumped guards the stage jump, and
 * quitting guards the exit. The game quits 25 real seconds after OnFightOver, or when a watchdog
 * sees 1500 real seconds pass since Init.
 */
using System.Collections;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace CocoaBoss
{
    internal static class AutoTestRunner
    {
        private static bool runStarted, jumped, quitting;
        private static float startedAt;

        public static void Init()
        {
            // When the option is off nothing is hooked and no watchdog starts; OnFightOver checks
            // the option again on its own.
            if (!ModConfig.AutoTest.Value) return;
            Log.Warning("[autotest] Automatic Test Run is ON: the game will play the Cocoa fight by itself and then quit.");
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
            Stage.onServerStageBegin += OnServerStageBegin;
            // The watchdog measures its time limit from this moment, in unscaled real time.
            startedAt = UnityEngine.Time.realtimeSinceStartup;
            CocoaPlugin.Instance.StartCoroutine(Watchdog());
        }

        private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            Log.Info("[autotest] scene loaded: " + scene.name);
            // StartRun waits 6 s and then rechecks runStarted, so repeated title loads start at
            // most one run, while every lobby load starts a new launch attempt.
            if (scene.name == "title" && !runStarted) CocoaPlugin.Instance.StartCoroutine(StartRun());
            if (scene.name == "lobby") CocoaPlugin.Instance.StartCoroutine(Launch());
        }

        private static IEnumerator StartRun()
        {
            yield return new WaitForSecondsRealtime(6f);
            if (runStarted) yield break;
            runStarted = true;
            bool byMenuButton = false;   // the real "Fight Cocoa" route; falls back to command
            // An exception from the menu route counts as false, so the console command below still
            // runs.
            try { byMenuButton = QuickFight.TestStart(); } catch (System.Exception ex) { Log.Warning("[autotest] Fight Cocoa button failed: " + ex); }
            if (byMenuButton)
            {
                Log.Info("[autotest] started through the Fight Cocoa button");
                yield break;
            }
            Log.Info("[autotest] starting a singleplayer run");
            RoR2.Console.instance.SubmitCmd(null, "transition_command \"gamemode ClassicRun; host 0;\"", false);
        }

        private static IEnumerator Launch()
        {
            // Polls up to 60 times at 0.5 s each, so it waits at most 30 real seconds for the
            // lobby controller, then 4 s more.
            for (int i = 0; i < 60 && !PreGameController.instance; i++) yield return new WaitForSecondsRealtime(0.5f);
            yield return new WaitForSecondsRealtime(4f);

            PreGameController pre = PreGameController.instance;
            if (!pre)
            {
                Log.Warning("[autotest] no PreGameController in the lobby");
                yield break;
            }
            // StartRun is looked up by reflection, including non-public members; if it isn't
            // found, the pregame_start_run console command is used instead.
            System.Reflection.MethodInfo m = typeof(PreGameController).GetMethod("StartRun",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            Log.Info("[autotest] launching the run (" + (m != null ? "StartRun" : "console") + ")");
            if (m != null) m.Invoke(pre, null);
            else RoR2.Console.instance.SubmitCmd(null, "pregame_start_run", false);
        }

        private static void OnServerStageBegin(Stage stage)
        {
            // Only the host with a live run acts, and only once per session, because jumped is
            // never reset.
            if (!NetworkServer.active || !Run.instance || jumped) return;
            // the Quick Fight already dropped you on Cocoa's Island: receive that, not stage 1
            if (CocoaContent.ArenaScene && stage.sceneDef == CocoaContent.ArenaScene)
            {
                jumped = true;
                return;
            }
            // a Quick Fight in flight owns the transition, don't race its interrupt
            if (QuickFight.Pending)
            {
                jumped = true;
                return;
            }
            CocoaPlugin.Instance.StartCoroutine(JumpToCocoa());
        }

        private static IEnumerator JumpToCocoa()
        {
            // This wait uses scaled game time, unlike the realtime waits elsewhere. jumped is
            // rechecked afterwards because another stage begin may have set it meanwhile.
            yield return new WaitForSeconds(3f);
            if (!Run.instance || jumped) yield break;
            jumped = true;
            Log.Info("[autotest] jumping to Cocoa's Island");
            Run.instance.AdvanceStage(CocoaContent.ArenaScene);
        }

        public static void OnFightOver()
        {
            if (!ModConfig.AutoTest.Value || quitting) return;
            quitting = true;
            Log.Info("[autotest] Cocoa defeated - the fight completed. Quitting in 25 s.");
            CocoaPlugin.Instance.StartCoroutine(QuitAfter(25f, "complete"));
        }

        private static IEnumerator Watchdog()
        {
            while (UnityEngine.Time.realtimeSinceStartup - startedAt < 1500f) yield return new WaitForSecondsRealtime(5f);
            if (!quitting)
            {
                Log.Warning("[autotest] time limit reached before the fight finished.");
                quitting = true;
                // QuitAfter runs inline rather than as a new coroutine, so the watchdog itself
                // performs the quit.
                yield return QuitAfter(1f, "timeout");
            }
        }

        private static IEnumerator QuitAfter(float seconds, string why)
        {
            yield return new WaitForSecondsRealtime(seconds);
            Log.Info("[autotest] quitting (" + why + ").");
            UnityEngine.Application.Quit();
        }
    }
}
