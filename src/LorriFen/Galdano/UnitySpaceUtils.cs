using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Screen-to-world helpers for the levels, which are laid out for a 1920 pixel wide screen.
	/// </summary>
	public static class UnitySpaceUtils
	{
		private const float REFERENCE_WIDTH = 1920f;

		/// <summary>
		/// Screen width over the reference width: 1 at 1920 wide, 0.5 at 960.
		/// </summary>
		public static float getWidthRatio()
		{
			return Screen.width / REFERENCE_WIDTH;
		}
	}
}
