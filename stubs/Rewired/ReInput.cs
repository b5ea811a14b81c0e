// Stand-in for Rewired: ReInput (players, controllers and polling, action mapping) over the stand-in input state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired.Dev;

namespace Rewired
{
	public static class ReInput
	{
		/// <summary>True while the InputManager that initialised Rewired is alive.</summary>
		public static bool isReady { get { Check(); return _owner != null; } }
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
		public static readonly MappingHelper mapping = new MappingHelper();
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		// The game's input configuration asset is not in the repository. Its category names are the ones
		// CategoryControl.Category spells; the exported constants carry the categories' descriptive names.
		static readonly Dictionary<string, string> categoryNames = new Dictionary<string, string> {
			{ "OPciones de menu", "Menu" }, { "inventory", "Inventory" }, { "Control Window Quest", "Quest" } };

		internal static Controller keyboard;
		internal static Controller lastActive;
		internal static readonly List<Controller> connected = new List<Controller>();
		internal static int nextJoystickId, activeStamp;
		static readonly Player[] _players = { new Player(0, "Player0") };
		static List<InputAction> _actions;
		static InputManager _owner;
		static bool _owned;

		static ReInput() { Reset(); }

		internal static void Init(InputManager owner)
		{
			Check();
			_owner = owner;
			_owned = true;
		}

		// Once the owning InputManager is destroyed (also by the stand-in engine's reset), Rewired is back to its start state.
		internal static void Check()
		{
			if (_owned && _owner == null) { _owned = false; Reset(); }
		}

		/// <summary>Fresh state: the keyboard only, assigned to player 0.</summary>
		static void Reset()
		{
			nextJoystickId = 0;
			keyboard = lastActive = new Controller(0, "Keyboard", ControllerType.Keyboard);
			connected.Clear();
			connected.Add(keyboard);
			_players[0].controllers.list.Clear();
			_players[0].controllers.list.Add(keyboard);
		}

		internal static void Raise(Controller c, bool connect)
		{
			(connect ? ControllerConnectedEvent : ControllerDisconnectedEvent)?.Invoke(new ControllerStatusChangedEventArgs(c.id));
		}

		/// <summary>The game's actions: constants marked with ActionIdFieldInfo in assemblies that use Rewired.</summary>
		internal static List<InputAction> actions
		{
			get
			{
				if (_actions != null && _actions.Count > 0) return _actions;
				_actions = new List<InputAction>();
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!asm.GetReferencedAssemblies().Any(a => a.Name == "Rewired")) continue;
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
						{
							var info = f.GetCustomAttribute<ActionIdFieldInfoAttribute>();
							if (info == null) continue;
							string category;
							_actions.Add(new InputAction(Convert.ToInt32(f.GetValue(null)), f.Name,
								categoryNames.TryGetValue(info.categoryName ?? "", out category) ? category : info.categoryName));
						}
				}
				return _actions;
			}
		}

		internal static string ActionName(int id)
		{
			foreach (InputAction a in actions) if (a.id == id) return a.name;
			return null;
		}

		internal static bool AnyButtonDown()
		{
			return actions.Any(a => UnityEngine.StandIn.InputState.GetButtonDown(a.name));
		}

		public sealed class PlayerHelper
		{
			public Player GetPlayer(int playerId) { Check(); return playerId >= 0 && playerId < _players.Length ? _players[playerId] : null; }
		}

		public sealed class ControllerHelper
		{
			public readonly PollingHelper polling = new PollingHelper();

			public sealed class PollingHelper
			{
				/// <summary>Succeeds when the last active device is of this type and a button went down this frame.</summary>
				public ControllerPollingInfo PollAllControllersOfTypeForFirstElementDown(ControllerType controllerType)
				{
					Check();
					Controller c = lastActive;
					if (c == null || c.type != controllerType || !connected.Contains(c) || !AnyButtonDown()) return new ControllerPollingInfo();
					return new ControllerPollingInfo(true, c.id, c.name, c.type);
				}
			}
		}

		public sealed class MappingHelper
		{
			public IEnumerable<InputAction> ActionsInCategory(string categoryName)
			{
				return actions.Where(a => a.categoryName == categoryName).ToList();
			}
		}
	}
}
