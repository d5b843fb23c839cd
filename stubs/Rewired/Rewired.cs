// Stand-in for the Rewired input plug-in (not Rewired itself): players whose actions the host
// presses and releases by action id, and the controllers the host connects.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        public ControllerType type { get; set; }
        public bool isConnected { get; set; } = true;
        public string hardwareName { get; set; } = "";
        public System.Guid hardwareTypeGuid { get; set; }
    }

    public class Player
    {
        public class ControllerHelper
        {
            internal readonly List<Controller> list = new List<Controller>();
            internal Controller lastActive;
            public IEnumerable<Controller> Controllers => list;
            public Controller GetLastActiveController() => lastActive;
        }

        public readonly int id;
        public readonly ControllerHelper controllers = new ControllerHelper();
        readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), repeating = new HashSet<int>();
        HashSet<int> before = new HashSet<int>();
        readonly Dictionary<int, float> heldSince = new Dictionary<int, float>();

        /// <summary>Seconds a held button waits before repeating, then the gap between repeats.</summary>
        public float repeatDelay = 0.5f, repeatRate = 0.1f;

        internal Player(int id) { this.id = id; }

        /// <summary>The host holds or lets go of an action, from the given controller.</summary>
        public void SetButton(int actionId, bool pressed, Controller from = null)
        {
            if (pressed) held.Add(actionId); else held.Remove(actionId);
            if (from != null) Use(from);
        }

        /// <summary>Connects a controller if new and marks it as the last one used.</summary>
        public void Use(Controller controller)
        {
            if (!controllers.list.Contains(controller)) controllers.list.Add(controller);
            controllers.lastActive = controller;
        }

        public bool GetButton(int actionId) => held.Contains(actionId);
        public bool GetButtonDown(int actionId) => down.Contains(actionId);
        public bool GetButtonRepeating(int actionId) => down.Contains(actionId) || repeating.Contains(actionId);
        public bool GetAnyButtonDown() => down.Count > 0;

        internal void BeginFrame(float now)
        {
            down.Clear();
            down.UnionWith(held.Except(before));
            repeating.Clear();
            foreach (int action in held)
            {
                if (down.Contains(action)) { heldSince[action] = now; continue; }
                float since = now - heldSince[action] - repeatDelay;
                if (since >= 0f && since % repeatRate < UnityEngine.Time.unscaledDeltaTime) repeating.Add(action);
            }
            before = new HashSet<int>(held);
        }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
            /// <summary>
            /// In this stub any id gives a player, made on first request, unlike Rewired, which
            /// returns null and logs an error for an id that is not configured.
            /// </summary>
            public Player GetPlayer(int playerId) =>
                players.TryGetValue(playerId, out Player p) ? p : players[playerId] = new Player(playerId);
        }

        public class ControllerHelper
        {
            public Controller Mouse { get; set; }
            public Controller Keyboard { get; set; }
        }

        public static bool isReady { get; set; } = true;
        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        internal static void BeginFrame()
        {
            foreach (Player p in players.players.Values) p.BeginFrame(UnityEngine.Time.unscaledTime);
        }

        internal static void Reset()
        {
            isReady = true;
            players = new PlayerHelper();
            controllers = new ControllerHelper();
        }
    }
}

namespace Rewired.Dev
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : System.Attribute
    {
        public string friendlyName { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : System.Attribute
    {
        public string categoryName { get; set; }
        public string friendlyName { get; set; }
    }
}

namespace Rewired.Data.Mapping
{
    /// <summary>Where a controller's element map comes from; the stand-in keeps none.</summary>
    public enum MapSource { None }
}
