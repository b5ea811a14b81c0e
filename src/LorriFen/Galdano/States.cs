/*
 * Holds animator state and parameter names as string constants, plus a static table that maps each
 * name's Animator hash back to its string. getHash turns a name into the int that Unity uses for
 * state short-name hashes and parameter hashes. getName reverses it through the table and builds
 * the table with init on first use. StateManager labels the state reported on entry with getName,
 * so a state with no constant here gets a null label.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class States
    {

        /// <summary>
        /// Values must match the animator asset exactly, including case, while the identifiers are
        /// free, so changing a value needs the matching change in the controller. Being const, each
        /// value is copied into the code that uses it when that code is compiled.
        /// </summary>
        public const string USE = "Using";
        public const string RUN = "Run";
        public const string WALK = "Walk";
        public const string IDLE = "Idle";
        public const string DOWN = "Down";
        /// <summary>
        /// DYING, DYING_1 and DEATH are distinct strings and so distinct hashes, and getName
        /// returns the exact spelling that was registered.
        /// </summary>
        public const string DYING = "Dying";
        public const string DEATH = "Death";
        public const string COVER = "Cover";
        public const string ATTACK = "Attack";
        public const string FAILED = "Failed";
        public const string THROW = "Throw";
        public const string DAMAGE = "Damage";
        public const string APPEAR = "Appear";
        public const string APPEAR_MASK = "Haimrik_appearMasks";
        /// <summary>
        /// Numbered attack names drop the underscore in their value (ATTACK_1 is "Attack1"), while
        /// IDLE_1, DYING_1 and DEAD_1 keep it ("Idle_1"), so copy the value pattern, not the
        /// identifier pattern, when adding a sibling.
        /// </summary>
        public const string ATTACK_1 = "Attack1";
        public const string ATTACK_2 = "Attack2";
        public const string ATTACK_3 = "Attack3";
        public const string JUMP_END = "JumpEnd";
        public const string REBIRTH = "Rebirth";
        public const string DASH_BACK = "DashBack";
        /// <summary>
        /// Identifier and value differ in wording here and for several names below, such as the
        /// SWIN_ group and MOUNT_RUN, and only the value reaches Animator.StringToHash.
        /// </summary>
        public const string FALL_FRONT = "Haimrik_dashF";
        public const string FAILED_MUD = "FailedMud";
        public const string JUMP_START = "JumpStart";
        public const string DASH_FRONT = "DashFront";
        /// <summary>
        /// StateAnimation.stop skips a parameter by the literal "CounterAttack", not by this
        /// constant, so renaming it here and in the animator without touching that literal would
        /// let stop clear it.
        /// </summary>
        public const string COUNTER = "CounterAttack";
        public const string ATTACK_HAND = "AttackHand";
        public const string ATTACK_HAND_1 = "AttackHand1";
        public const string ATTACK_HAND_2 = "AttackHand2";
        public const string ATTACK_HAND_3 = "AttackHand3";
        public const string FAILED_GUNPOWER = "FailedGunPower";
        /// <summary>
        /// The winch names use underscores, unlike the camel-cased crossbow names beside them, and
        /// each spelling has to match its animator name exactly.
        /// </summary>
        public const string WINCH_START = "Winch_Start";
        public const string WINCH_ACTIVATION = "Winch_Activation";
        public const string WINCH_END = "Winch_End";
        public const string IDLE_ITEM = "Idle_Item";
        public const string RUN_ITEM = "Run_Item";
        public const string APPEAR_ITEM = "Appear_Item";
        public const string CELEBRATION = "Celebration";
        public const string HUG_FINISH = "HugFinish";
        public const string HURT_FIRST_MASAMBA = "Haimrik_masambaDeath";
        public const string CROSSBOW_START = "CrossbowStart";
        public const string CROSSBOW_IDLE = "CrossbowIdle";
        public const string CROSSBOW_ATTACK = "CrossbowAttack";
        public const string CROSSBOW_END = "CrossbowEnd";
        public const string CROSSBOW_FRONT_ATTACK = "CrossbowFrontAttack";
        public const string CROSSBOW_FRONT_IDLE = "CrossbowFrontIdle";
        public const string CROSSBOW_UP_IDLE = "Haimrik_ballestaTopIdle";
        public const string CROSSBOW_UP_ATTACK = "Haimrik_ballestaTopShot";
        public const string CROSSBOW_DAMAGE = "CrossbowDamage";
        public const string FALLING = "Falling";
        public const string MINING = "Haimrik_mining";
        public const string MINING_FAIL = "Haimrik_PickaxeFail";
        public const string DROWNED = "Haimrik_drowned";
        public const string DROWNING = "Haimrik_drowning";
        public const string SWIN_SLOW = "Haimrik_swimSlow";
        public const string SWIN_FAST = "Haimrik_swimFast";
        public const string SWIN_IDLE = "Haimrik_swimIdle";
        public const string SWIN_APPEAR = "Haimrik_appear_swim";
        public const string SWIN_IDLE_ITEM = "Haimrik_swimIdleItem";
        public const string SWIN_FAST_ITEM = "Haimrik_swimFastItem";
        public const string SWIN_SLOW_ITEM = "Haimrik_swimSlowItem";
        public const string SLIDE_START_JUMP = "Slide_Start_Jump";
        public const string SLIDE_LOOP = "Slide_Loop";
        public const string SLIDE_JUMP_1 = "Slide_Jump_1";
        public const string SLIDE_JUMP_2 = "Slide_Jump_2";
        public const string SLIDE_END_JUMP = "Slide_End_Jump";
        public const string SLIDE_DEAD = "Slide_Dead";
        /// <summary>
        /// The value reverses the identifier's word order ("DrunkFalling"), so a lookup written
        /// from the identifier's wording would miss.
        /// </summary>
        public const string START_FALLING_DRUNK = "DrunkFalling";
        public const string DRUNK_HELP_START = "Haimrik_DrunkHelpStart";
        public const string HAIMRIK_FALLING_LOOP = "Haimrik_FallingLoop";
        public const string FALLING_HELP_DRUNK = "Haimrik_DrunkHelpFalling";
        public const string DRUNK_HANGING = "DrunkHanging";
        public const string HAIMRIK_RISING = "Haimrik_risingUp";
        public const string HAIMRIK_HANGING = "Haimrik_Hanging";
        public const string HAIMRIK_HANGING_IDLE = "Haimrik_HangingIdle";
        public const string HAIMRIK_HANGING_UP_HOR = "Haimrik_HangingPUpHoriz";
        public const string HAIMRIK_HANGING_UP_VER = "Haimrik_HangingPUpVert";
        /// <summary>
        /// MOUNT_IDLE's value "Mount_Idle" follows a different spelling pattern from the other
        /// MOUNT_ values, but each one is still its own key in the table.
        /// </summary>
        public const string MOUNT_IDLE = "Mount_Idle";
        public const string MOUNT_RUN = "Haimrik_upMasambaRide";
        public const string MOUNT_DOWN = "Haimrik_upMasambaRideDown";
        public const string MOUNT_AIM_FRONT = "Haimrik_upMasambaRideBallesta";
        public const string MOUNT_AIM_BACK = "Haimrik_upMasambaRideBallestaBack";
        public const string MOUNT_AIM_UP = "Haimrik_upMasambaRideBallestaUp";
        public const string MOUNT_DAMAGE = "Haimrik_upMasambaRideDamage";
        public const string MOUNT_DYING = "Haimrik_upMasambaRideDying";
        public const string MOUNT_DODGE_START = "Haimrik_MasambaRideDodgingStart";
        public const string MOUNT_DODGE_IDLE = "Haimrik_MasambaRideDodgingIdle";
        public const string MOUNT_DODGE_END = "Haimrik_MasambaRideDodgingEnd";
        public const string TORCH_AIM_IDLE = "Haimrik_torchIdle";
        public const string TORCH_AIM_ATTACK = "Haimrik_torchAttack";
        public const string MOUNT_AIM_DEPTH = "Haimrik_upMasambaRideBallestaDepth";
        public const string SLINGSHOTATTACK = "Haimrik_slingshotAttack";
        public const string HARPOON_ATTACK = "Haimrik_harpoonAttack";
        public const string PIRANHA_DEATH = "Haimrik_piranhaDeath";
        public const string DIGGING = "Haimrik_digging";
        public const string TORCH_USING = "Haimrik_torchUsing";
        /// <summary>
        /// IDLE_1 to IDLE_3, DYING_1 to DYING_3 and DEAD_1 to DEAD_3 are nine separate entries, so
        /// a fourth numbered state would need its own constant and its own Add to resolve through
        /// getName.
        /// </summary>
        public const string IDLE_1 = "Idle_1";
        public const string IDLE_2 = "Idle_2";
        public const string IDLE_3 = "Idle_3";
        public const string DYING_1 = "Dying_1";
        public const string DYING_2 = "Dying_2";
        public const string DYING_3 = "Dying_3";
        public const string DEAD_1 = "Dead_1";
        public const string DEAD_2 = "Dead_2";
        public const string DEAD_3 = "Dead_3";
        public const string LEECHES_DEATH = "Haimrik_LeechesDeath";
        public const string OPEN_PAUSE = "Open_Pause";
        /// <summary>
        /// The value is plural ("Open_Settings") while the identifier is singular, and only the
        /// value counts for hashing.
        /// </summary>
        public const string OPEN_SETTING = "Open_Settings";

        /// <summary>
        /// Shared by every caller in the process; null until the first getName or an explicit init,
        /// then holding one entry per Add in init.
        /// </summary>
        static private Dictionary<int, string> _listNames;

        /// <summary>
        /// Gives the same hash Unity stores in AnimatorStateInfo.shortNameHash and in a parameter's
        /// nameHash, so getHash(RUN) equals the short-name hash of a state named "Run" on any layer
        /// and the hash of a parameter named "Run".
        /// </summary>
        static public int getHash(string name)
        {
            // StringToHash is deterministic and case-sensitive, so "run" and "Run" give different
            // keys.
            return Animator.StringToHash(name);
        }

        /// <summary>
        /// Trace: getName(getHash(RUN)) finds the entry added for RUN and returns "Run", while
        /// getName(getHash("Jump")) finds nothing, logs and returns null. Only short names are
        /// hashed, so states with the same name on different layers resolve to the same string.
        /// </summary>
        static public string getName(int hash)
        {
            // The first call pays for the whole build, hashing and inserting each entry, and later
            // calls only look up.
            if (_listNames == null) init();
            string res = null;
            // TryGetValue writes null to res on a miss instead of throwing, so an unknown hash
            // never raises an exception here.
            _listNames.TryGetValue(hash, out res);

            // Every registered value is a non-empty literal, so this fires only on a miss, and the
            // caller still receives null, which StateManager stores as the current animation name.
            if (string.IsNullOrEmpty(res))
                Debug.Log("<color=red>AnimationNames.getName No se ha encontrado el hash</color>");
            return res;
        }

        /// <summary>
        /// Public and unguarded: each call replaces _listNames with a new dictionary, so a repeat
        /// call only costs the rebuild.
        /// </summary>
        static public void init()
        {
            // Only the constants added below can be looked up. Any other hash resolves to null.
            _listNames = new Dictionary<int, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so two constants with the
            // same value, or two values whose hashes collide, make init throw. _listNames is
            // assigned before the Adds, so after such a throw it stays non-null and partly filled,
            // and getName will not run init again.
            _listNames.Add(getHash(USE), USE); 
            _listNames.Add(getHash(RUN), RUN); 
            _listNames.Add(getHash(WALK), WALK); 
            _listNames.Add(getHash(DOWN), DOWN); 
            _listNames.Add(getHash(IDLE), IDLE); 
            _listNames.Add(getHash(DEATH), DEATH); 
            _listNames.Add(getHash(COVER), COVER); 
            _listNames.Add(getHash(THROW), THROW); 
            _listNames.Add(getHash(DYING), DYING); 
            _listNames.Add(getHash(FAILED), FAILED); 
            _listNames.Add(getHash(APPEAR), APPEAR); 
            _listNames.Add(getHash(APPEAR_MASK), APPEAR_MASK); 
            _listNames.Add(getHash(DAMAGE), DAMAGE); 
            _listNames.Add(getHash(ATTACK), ATTACK); 
            _listNames.Add(getHash(REBIRTH), REBIRTH); 
            _listNames.Add(getHash(ATTACK_1), ATTACK_1); 
            _listNames.Add(getHash(ATTACK_2), ATTACK_2); 
            _listNames.Add(getHash(ATTACK_3), ATTACK_3); 
            _listNames.Add(getHash(JUMP_END), JUMP_END); 
            _listNames.Add(getHash(DASH_BACK), DASH_BACK); 
            _listNames.Add(getHash(FALL_FRONT), FALL_FRONT); 
            _listNames.Add(getHash(FAILED_MUD), FAILED_MUD); 
            _listNames.Add(getHash(DASH_FRONT), DASH_FRONT); 
            _listNames.Add(getHash(JUMP_START), JUMP_START); 
            _listNames.Add(getHash(ATTACK_HAND_1), ATTACK_HAND_1); 
            _listNames.Add(getHash(ATTACK_HAND_2), ATTACK_HAND_2); 
            _listNames.Add(getHash(ATTACK_HAND_3), ATTACK_HAND_3); 
            _listNames.Add(getHash(FAILED_GUNPOWER), FAILED_GUNPOWER); 
            _listNames.Add(getHash(CROSSBOW_START), CROSSBOW_START); 
            _listNames.Add(getHash(CROSSBOW_IDLE), CROSSBOW_IDLE); 
            _listNames.Add(getHash(CROSSBOW_ATTACK), CROSSBOW_ATTACK); 
            _listNames.Add(getHash(CROSSBOW_END), CROSSBOW_END); 
            _listNames.Add(getHash(CROSSBOW_UP_IDLE), CROSSBOW_UP_IDLE); 
            _listNames.Add(getHash(CROSSBOW_UP_ATTACK), CROSSBOW_UP_ATTACK); 
            _listNames.Add(getHash(FALLING), FALLING); 
            // The order of the Adds has no effect on lookups, since the dictionary is keyed only
            // by hash.
            _listNames.Add(getHash(WINCH_START), WINCH_START);             
            _listNames.Add(getHash(WINCH_ACTIVATION), WINCH_ACTIVATION); 
            _listNames.Add(getHash(WINCH_END), WINCH_END); 
            _listNames.Add(getHash(CROSSBOW_FRONT_ATTACK), CROSSBOW_FRONT_ATTACK); 
            _listNames.Add(getHash(CROSSBOW_DAMAGE), CROSSBOW_DAMAGE); 
            _listNames.Add(getHash(CROSSBOW_FRONT_IDLE), CROSSBOW_FRONT_IDLE); 
            _listNames.Add(getHash(IDLE_ITEM), IDLE_ITEM); 
            _listNames.Add(getHash(RUN_ITEM), RUN_ITEM); 
            _listNames.Add(getHash(SLIDE_START_JUMP), SLIDE_START_JUMP); 
            _listNames.Add(getHash(SLIDE_LOOP), SLIDE_LOOP); 
            _listNames.Add(getHash(SLIDE_JUMP_1), SLIDE_JUMP_1); 
            _listNames.Add(getHash(SLIDE_JUMP_2), SLIDE_JUMP_2); 
            _listNames.Add(getHash(SLIDE_END_JUMP), SLIDE_END_JUMP); 
            _listNames.Add(getHash(SLIDE_DEAD), SLIDE_DEAD); 
            _listNames.Add(getHash(APPEAR_ITEM), APPEAR_ITEM); 
            _listNames.Add(getHash(CELEBRATION), CELEBRATION); 
            _listNames.Add(getHash(HUG_FINISH), HUG_FINISH); 
            _listNames.Add(getHash(START_FALLING_DRUNK), START_FALLING_DRUNK); 
            _listNames.Add(getHash(DRUNK_HELP_START), DRUNK_HELP_START); 
            _listNames.Add(getHash(HAIMRIK_FALLING_LOOP), HAIMRIK_FALLING_LOOP); 
            _listNames.Add(getHash(FALLING_HELP_DRUNK), FALLING_HELP_DRUNK); 
            _listNames.Add(getHash(DRUNK_HANGING), DRUNK_HANGING); 
            _listNames.Add(getHash(HAIMRIK_RISING), HAIMRIK_RISING); 
            _listNames.Add(getHash(HAIMRIK_HANGING), HAIMRIK_HANGING); 
            _listNames.Add(getHash(HAIMRIK_HANGING_UP_HOR), HAIMRIK_HANGING_UP_HOR); 
            _listNames.Add(getHash(HAIMRIK_HANGING_UP_VER), HAIMRIK_HANGING_UP_VER); 
            _listNames.Add(getHash(MOUNT_IDLE), MOUNT_IDLE); 
            _listNames.Add(getHash(MOUNT_RUN), MOUNT_RUN);
            _listNames.Add(getHash(MOUNT_DOWN), MOUNT_DOWN); 
            _listNames.Add(getHash(MOUNT_AIM_FRONT), MOUNT_AIM_FRONT); 
            _listNames.Add(getHash(MOUNT_AIM_BACK), MOUNT_AIM_BACK); 
            _listNames.Add(getHash(MOUNT_AIM_UP), MOUNT_AIM_UP); 
            _listNames.Add(getHash(MOUNT_DAMAGE), MOUNT_DAMAGE); 
            _listNames.Add(getHash(MOUNT_DYING), MOUNT_DYING); 
            _listNames.Add(getHash(MOUNT_DODGE_START), MOUNT_DODGE_START); 
            _listNames.Add(getHash(MOUNT_DODGE_IDLE), MOUNT_DODGE_IDLE); 
            _listNames.Add(getHash(MOUNT_DODGE_END), MOUNT_DODGE_END); 
            // Entries for one feature are spread across the table, so search the whole list before
            // concluding a constant is missing.
            _listNames.Add(getHash(HURT_FIRST_MASAMBA), HURT_FIRST_MASAMBA); 
            _listNames.Add(getHash(TORCH_AIM_IDLE), TORCH_AIM_IDLE); 
            _listNames.Add(getHash(TORCH_AIM_ATTACK), TORCH_AIM_ATTACK); 
            _listNames.Add(getHash(MOUNT_AIM_DEPTH), MOUNT_AIM_DEPTH); 
            _listNames.Add(getHash(SLINGSHOTATTACK), SLINGSHOTATTACK); 
            _listNames.Add(getHash(MINING), MINING); 
            _listNames.Add(getHash(MINING_FAIL), MINING_FAIL); 
            _listNames.Add(getHash(DIGGING), DIGGING); 
            _listNames.Add(getHash(DROWNED), DROWNED); 
            _listNames.Add(getHash(DROWNING), DROWNING); 
            _listNames.Add(getHash(SWIN_IDLE), SWIN_IDLE); 
            _listNames.Add(getHash(SWIN_SLOW), SWIN_SLOW); 
            _listNames.Add(getHash(SWIN_FAST), SWIN_FAST); 
            _listNames.Add(getHash(SWIN_APPEAR), SWIN_APPEAR); 
            _listNames.Add(getHash(PIRANHA_DEATH), PIRANHA_DEATH); 
            _listNames.Add(getHash(SWIN_FAST_ITEM), SWIN_FAST_ITEM); 
            _listNames.Add(getHash(HARPOON_ATTACK), HARPOON_ATTACK); 
            _listNames.Add(getHash(LEECHES_DEATH), LEECHES_DEATH); 
            _listNames.Add(getHash(IDLE_1), IDLE_1); 
            _listNames.Add(getHash(IDLE_2), IDLE_2); 
            _listNames.Add(getHash(IDLE_3), IDLE_3); 
            _listNames.Add(getHash(DYING_1), DYING_1); 
            _listNames.Add(getHash(DYING_2), DYING_2); 
            _listNames.Add(getHash(DYING_3), DYING_3); 
            _listNames.Add(getHash(DEAD_1), DEAD_1); 
            _listNames.Add(getHash(DEAD_2), DEAD_2); 
            _listNames.Add(getHash(DEAD_3), DEAD_3);
            _listNames.Add(getHash(OPEN_PAUSE), OPEN_PAUSE); 
            _listNames.Add(getHash(OPEN_SETTING), OPEN_SETTING); 
            // There are 107 constants above and 107 Adds in this method; a new constant needs its
            // own Add, or getName returns null for its hash.
            _listNames.Add(getHash(COUNTER), COUNTER);
            _listNames.Add(getHash(ATTACK_HAND), ATTACK_HAND);
            _listNames.Add(getHash(TORCH_USING), TORCH_USING);
            _listNames.Add(getHash(HAIMRIK_HANGING_IDLE), HAIMRIK_HANGING_IDLE);
            _listNames.Add(getHash(SWIN_IDLE_ITEM), SWIN_IDLE_ITEM);
            _listNames.Add(getHash(SWIN_SLOW_ITEM), SWIN_SLOW_ITEM);
        }
    }
}
