// The start. Unity is the host and is not in this repo, so this program does the host's part and no
// more: it creates the boot object "GameLoader" with GameInit and DebugGUI (as the boot scene does),
// runs frames, sends pause and focus, and quits.
using UnityEngine;

var loader = new GameObject("GameLoader");
loader.AddComponent<GameInit>();
loader.AddComponent<DebugGUI>();
for (int i = 0; i < 3; i++)
{
    EngineHost.RunFrame();
}
loader.SendMessage("OnApplicationPause", true);
loader.SendMessage("OnApplicationFocus", false);
loader.SendMessage("OnApplicationPause", false);
loader.SendMessage("OnApplicationFocus", true);
EngineHost.RunFrame();
bool started = APP.GameInit;
loader.SendMessage("OnApplicationQuit");
Object.Destroy(loader);
return started ? 0 : 1;
