/*
 * Recolours the player's clothes by writing to a shared clothes Material, and unlocks an
 * achievement once all seven named colours have been worn. The material's starting colour is read
 * in Awake and treated as white. Rebirth, destruction and quitting the application write that
 * colour back, so the material does not keep the last colour.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
    public class PlayerTailor : PlayerBase {

        public Material clothesMaterial;


        public Color red;

        public Color blue;

        public Color yellow;

        public Color purple;

        public Color orange;

        public Color green;

        public Color black;

        Color _initialColorWhite;

        ColorsClothes _currentColor;

        /// <summary>
        /// One flag per named colour, in the order red, blue, yellow, purple, orange, green, black.
        /// A flag is set when its colour is worn and never cleared, so progress lasts for this
        /// component's lifetime, across rebirths.
        /// </summary>
        private bool[] clothesAchivment= new bool[7];

        protected override void Awake() {
            base.Awake();
            _initialColorWhite = clothesMaterial.color;
            _currentColor = ColorsClothes.WHITE;
        }

        public override void showRebirth() {
            base.showRebirth();
            clothesMaterial.color = _initialColorWhite;
            _currentColor = ColorsClothes.WHITE;
        }

        /// <summary>
        /// White restores the starting colour without setting a flag, though it still rechecks the
        /// achievement.
        /// </summary>
        public void changeColorClothes(ColorsClothes color) {
            _currentColor = color;
            switch (color) {
                case ColorsClothes.RED:
                    clothesMaterial.color = red;
                    clothesAchivment[0] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.BLUE:
                    clothesMaterial.color = blue;
                    clothesAchivment[1] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.YELLOW:
                    clothesMaterial.color = yellow;
                    clothesAchivment[2] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.PURPLE:
                    clothesMaterial.color = purple;
                    clothesAchivment[3] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.ORANGE:
                    clothesMaterial.color = orange;
                    clothesAchivment[4] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.GREEN:
                    clothesMaterial.color = green;
                    clothesAchivment[5] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.BLACK:
                    clothesMaterial.color = black;
                    clothesAchivment[6] = true;
                    tryToDoAchivment();
                    break;
                case ColorsClothes.WHITE:
                    clothesMaterial.color = _initialColorWhite;
                    tryToDoAchivment();
                    break;
            }
        }

        /// <summary>
        /// The loop stops at the first unworn colour, so i reaches 7 only when every flag is set;
        /// for example, if only purple is missing, i stops at 3. The unlock is skipped if the
        /// achievement is already unlocked.
        /// </summary>
        private void tryToDoAchivment(){
            //Verifica si el logro correspondiente a los 7 colores a sido desbloqueado
            //contador
            int i = 0;
            for(i = 0; i < clothesAchivment.Length; i++){
                //verifica si alguno de los 7 colores no se ha usado
                if(!clothesAchivment[i])
                    break; 
            }
            //se desbloquea el logro si no esta desbloqueado y si se cumplieron todo los requisitos
            if(i == 7 && !GameController.instance.achievementsManager.isAchievementUnlocked(18))
                GameController.instance.achievementsManager.unlockAchievement(18);
        }

        /// <summary>
        /// Arbitrary colours are marked CUSTOM and do not count toward the achievement.
        /// </summary>
        public void changeColorClothes(Color color) {
            clothesMaterial.color = color;
            _currentColor = ColorsClothes.CUSTOM;
        }

        public ColorsClothes getCurrentColor() {
            return _currentColor;
        }

        /// <summary>
        /// Runs the base cleanup, then writes the starting colour back to the material.
        /// </summary>
        private void OnDestroy() {
            base.OnDestroy();
            clothesMaterial.color = _initialColorWhite;
        }

        void OnApplicationQuit() {
            clothesMaterial.color = _initialColorWhite;
        }
    }
}
