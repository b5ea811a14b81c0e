/*
 * Holds optional animation-name overrides set in the inspector, where an empty name means no
 * override. The hasCustom properties test whether each name has text.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	[System.Serializable]
	public class PlayerCustomAnimationData {
		public string idleAnimation;
		public string runAnimation;
		public string usingAnimation;
		public string failAnimation;
		public string attackAnimation;
		public string launchAnimation;
		public string sniperModeIdleAnimation;
		public string sniperModeAttackAnimation;
		public string sniperModeDamageAnimation;
		public string sniperModeIdleUpAnim;
		public string sniperModeAttackUpAnim;

		/// <summary>
		/// These read Length directly, so each name must be non-null.
		/// </summary>
		public bool hasCustomIdleAnimation {get {return idleAnimation.Length > 0;}}
		public bool hasCustomRunAnimation {get {return runAnimation.Length > 0;}}
		public bool hasCustomUsingAnimation {get {return usingAnimation.Length > 0;}}
		public bool hasCustomAttackAnimation {get {return attackAnimation.Length > 0;}}
		public bool hasCustomFailAnimation {get {return failAnimation.Length > 0;}}
		public bool hasCustomLaunchAnimation {get {return launchAnimation.Length > 0;}}
		/// <summary>
		/// Only the idle-up name is checked, so a set attack-up name alone leaves this false.
		/// </summary>
		public bool hasCustomUpAnimation {get {return sniperModeIdleUpAnim.Length > 0;}}
	}
}
