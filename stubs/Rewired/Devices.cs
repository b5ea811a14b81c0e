// Stand-in for Rewired: the stand-in's own device control (not Rewired API) for the host and tests.
namespace Rewired.StandIn
{
	/// <summary>Plug and unplug pads and choose which device the next button press comes from.</summary>
	public static class Devices
	{
		public static Controller keyboard { get { ReInput.Check(); return ReInput.keyboard; } }

		/// <summary>Plugs in a pad (e.g. "Sony DualShock 4", "XInput Gamepad") and raises ControllerConnectedEvent.</summary>
		public static Joystick Connect(string name, bool supportsVibration = true)
		{
			ReInput.Check();
			var j = new Joystick(ReInput.nextJoystickId++, name, supportsVibration);
			ReInput.connected.Add(j);
			ReInput.Raise(j, true);
			return j;
		}

		/// <summary>Unplugs a pad: every player loses it, input falls back to the keyboard, ControllerDisconnectedEvent is raised.</summary>
		public static void Disconnect(Joystick joystick)
		{
			if (!ReInput.connected.Remove(joystick)) return;
			for (int i = 0; ReInput.players.GetPlayer(i) != null; i++) ReInput.players.GetPlayer(i).controllers.RemoveController(joystick);
			if (ReInput.lastActive == joystick) ReInput.lastActive = ReInput.keyboard;
			ReInput.Raise(joystick, false);
		}

		/// <summary>Makes this device the one the input state's presses come from (polling and GetLastActiveController).</summary>
		public static void SetLastActive(Controller controller)
		{
			controller.activeStamp = ++ReInput.activeStamp;
			ReInput.lastActive = controller;
		}
	}
}
