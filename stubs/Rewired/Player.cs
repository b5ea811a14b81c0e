// Stand-in for Rewired: Player (actions read from the stand-in input state by action name) and its controllers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace Rewired
{
	public class Player
	{
		public readonly int id;
		public string name;
		public readonly ControllerHelper controllers = new ControllerHelper();

		internal Player(int id, string name) { this.id = id; this.name = name; }

		/// <summary>
		/// GetAxis and GetAxisRaw return the same value here. Rewired applies the action's input
		/// sensitivity only to GetAxis.
		/// </summary>
		public float GetAxis(int actionId) { return Axis(ReInput.ActionName(actionId)); }
		public float GetAxisRaw(int actionId) { return Axis(ReInput.ActionName(actionId)); }
		public float GetAxisRaw(string actionName) { return Axis(actionName); }
		public bool GetButton(int actionId) { return GetButton(ReInput.ActionName(actionId)); }
		public bool GetButton(string actionName) { return actionName != null && InputState.GetButton(actionName); }
		public bool GetButtonDown(int actionId) { string n = ReInput.ActionName(actionId); return n != null && InputState.GetButtonDown(n); }
		public bool GetButtonUp(int actionId) { string n = ReInput.ActionName(actionId); return n != null && InputState.GetButtonUp(n); }
		public bool GetAnyButtonDown() { return ReInput.AnyButtonDown(); }

		// An action held as a button drives its axis fully positive, as a key mapped to the positive side.
		static float Axis(string action)
		{
			if (action == null) return 0f;
			float v = InputState.GetAxis(action);
			return v != 0f ? v : InputState.GetButton(action) ? 1f : 0f;
		}

		public sealed class ControllerHelper
		{
			internal readonly List<Controller> list = new List<Controller>();

			public IList<Joystick> Joysticks { get { return list.OfType<Joystick>().ToList(); } }

			public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
			{
				Controller c = ReInput.connected.FirstOrDefault(x => x.type == controllerType && x.id == controllerId);
				if (c != null && !list.Contains(c)) list.Add(c); // one player: there is no other player to take it from
			}

			public bool RemoveController(Controller controller) { return controller != null && list.Remove(controller); }

			public Controller GetLastActiveController(ControllerType controllerType)
			{
				return list.Where(c => c.type == controllerType).OrderByDescending(c => c.activeStamp).FirstOrDefault();
			}
		}
	}

	public enum ControllerType { Keyboard = 0, Joystick = 2 }

	public class Controller
	{
		public readonly int id;
		public readonly string name;
		public readonly ControllerType type;
		internal int activeStamp;

		internal Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }
	}

	public sealed class Joystick : Controller
	{
		public readonly bool supportsVibration;
		/// <summary>The motor values last set (what the pad would feel).</summary>
		public float vibrationLeftMotor { get; private set; }
		public float vibrationRightMotor { get; private set; }

		internal Joystick(int id, string name, bool supportsVibration) : base(id, name, ControllerType.Joystick) { this.supportsVibration = supportsVibration; }

		public void SetVibration(float leftMotorValue, float rightMotorValue)
		{
			if (!supportsVibration) return;
			vibrationLeftMotor = UnityEngine.Mathf.Clamp01(leftMotorValue);
			vibrationRightMotor = UnityEngine.Mathf.Clamp01(rightMotorValue);
		}

		public void StopVibration() { vibrationLeftMotor = vibrationRightMotor = 0f; }
	}

	public class InputAction
	{
		public readonly int id;
		public readonly string name;
		internal readonly string categoryName;

		internal InputAction(int id, string name, string categoryName) { this.id = id; this.name = name; this.categoryName = categoryName; }
	}

	public struct ControllerPollingInfo
	{
		public readonly bool success;
		public readonly int controllerId;
		public readonly string controllerName;
		public readonly ControllerType controllerType;

		internal ControllerPollingInfo(bool success, int controllerId, string controllerName, ControllerType controllerType)
		{
			this.success = success; this.controllerId = controllerId; this.controllerName = controllerName; this.controllerType = controllerType;
		}
	}

	public class ControllerStatusChangedEventArgs : System.EventArgs
	{
		public readonly int controllerId;

		internal ControllerStatusChangedEventArgs(int controllerId) { this.controllerId = controllerId; }
	}
}
