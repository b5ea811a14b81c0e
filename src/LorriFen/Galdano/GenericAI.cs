/*
 * Abstract WordEntityAI base whose initialize and finalize only forward to the base class.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public abstract class GenericAI : WordEntityAI {
		protected GenericAI() {}
	
		public override void initialize() {
			base.initialize();
			
		}
		
		public override void finalize() {
			base.finalize();
			
		}
	}
}
