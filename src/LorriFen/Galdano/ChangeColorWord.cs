/*
 * Shows a word on a TextMesh and tints part of it with rich-text colour tags as it takes hits,
 * while moving an optional splash Animator along the text. init prepares a word for a fixed number
 * of uses, and initMob prepares it from a mob's hit points. One of them must run before any update
 * method, because they fetch the TextMesh and reset every counter. updateDamageWord and
 * updateUpWord then step through the word on each call, and updateDamageMobWord tints it by
 * remaining health. Both damage methods run the stored finish callback when the word is used up.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangeColorWord : MonoBehaviour
    {


        TextMesh _textWord;//para optimizar la memoria sin tener que crear un nuevo textmesh 
        /// <summary>
        /// The text given to init, or the cached name from initMob; every update rebuilds the
        /// displayed text from it.
        /// </summary>
        string _word;
        float _numberOfUseHigher;//numero de veces en el que se puede usar la palabra
        int _numberOfUse;//numero de veces en el que se puede usar la palabra
        /// <summary>
        /// Remaining length that sizes the next block; it starts at the word length and becomes the
        /// word length minus _tempNumber after each step.
        /// </summary>
        int _lengWord;

        //verifica cuanto se debe sumar
        int _tempNumber;

        int _numberOfLoop;//este verifica cuantas veces hace un letra naranuja

        /// <summary>
        /// One past the letter to mark in the per-letter branch of updateDamageWord, counting down
        /// from the word length; updateUpWord counts it up instead.
        /// </summary>
        int _indexToChange;

        int _useWordNumber;
        Color _fontColor;
        /// <summary>
        /// init and initMob overwrite this with a hex string built from FontColor; updateUpWord
        /// opens its colour span with it.
        /// </summary>
        string wordColor = "#A9C30";// esta puede ser cualquier color y sera el primer color que se le coloque a la palabra 

        /// <summary>
        /// Lets _tempNumberHigher grow by only one step per marked letter: it is cleared after a
        /// step is added and set again when a letter is marked.
        /// </summary>
        bool _canChange = true;




        /// <summary>
        /// Running sum of uses per letter; the next letter is marked on the call whose zero-based
        /// count equals the ceiling of this sum minus one.
        /// </summary>
        float _tempNumberHigher;


        System.Action _fuctionDelegate;



        WordEntity _entity;
        float _healthMob;//vida del mob osea la palabra

        float _actualHealth;//vida por cada click del mouse
        bool _firstTimeUpdate;//para saber la primera vez que se actualice osea que se sume un valor a la posicion de los splash
        Transform _spriteBG;
        /// <summary>
        /// Distance the splash moves left per step in updateDamageWord, or per attack point in
        /// updateDamageMobWord.
        /// </summary>
        float _distForSplash;

        public Animator splashBlood;
        public float offsetSplashPos;//compensador de posicion
        /// <summary>
        /// Text found on the TextMesh at the first initMob call, kept so later calls can restore it
        /// after updateDamageMobWord has emptied the text.
        /// </summary>
        string _initialNameMob;
        /// <summary>
        /// Splash local position recorded by initMob; Vector3.zero means it has not been recorded
        /// yet.
        /// </summary>
        Vector3 _initialPosSplash;


        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        /// <summary>
        /// inicializa el controlador / para las puertas
        /// </summary>
        /// <param name="word">palabra a cambiar</param>
        /// <param name="numberUse">cuantos veces se puede usar es el n del mouse</param>
        /// <param name="fuctionToFinish">si se termino, debe estar en el "Action<>"</param>
        public void init(string word, int numberUse, System.Action fuctionToFinish = null)
        {
            // Resets every counter so the component can be reused for a new word. _indexToChange
            // starts at the word length, so the first letter the per-letter branch marks is the
            // last one.
            _firstTimeUpdate = false;
            _canChange = true;
            _tempNumberHigher = 0;
            _tempNumber = 0;
            _numberOfLoop = 0;
            _indexToChange = word.Length;
            _useWordNumber = numberUse;
            _numberOfUse = numberUse;
            _numberOfUseHigher = numberUse;
            _word = word;
            _textWord = this.GetComponent<TextMesh>();
            // Builds a hex colour tag from FontColor. A zero channel becomes "00", while other
            // channels use two-digit hex. Example:
            // (255,0,128) gives #FF0080.
            int R = Mathf.CeilToInt(_fontColor.r * 255.0f);
            int G = Mathf.CeilToInt(_fontColor.g * 255.0f);
            int B = Mathf.CeilToInt(_fontColor.b * 255.0f);

            // The channels above were rounded up, so a value of 0.5 gives 127.5, then 128, written
            // as 80. A channel of exactly 0 takes the first branch.
            if (R.ToString("X") == "0")
            {
                wordColor = "#00";
            }
            else
            {
                wordColor = "#" + R.ToString("X2");
            }

            if (G.ToString("X") == "0")
            {
                wordColor = wordColor + "00";
            }
            else
            {
                wordColor = wordColor + G.ToString("X2");
            }

            if (B.ToString("X") == "0")
            {
                wordColor = wordColor + "00";
            }
            else
            {
                wordColor = wordColor + B.ToString("X2");
            }
            // Shows the whole word with no letter marked yet; the leading colour tag encloses no
            // characters.
            _textWord.text = "<color=RGB(255,255,0)>" + "</color>" + _word;
            _lengWord = _word.Length;
            // GetChild(0) needs the object to have at least one child transform.
            _spriteBG = this.transform.GetChild(0);
            if (_spriteBG != null && splashBlood != null)
            {
                MeshRenderer mesh = this.GetComponent<MeshRenderer>();
                // Puts the splash at the right edge of the text's rendered bounds, level with
                // their centre.
                splashBlood.transform.position = new Vector3(mesh.bounds.center.x + mesh.bounds.extents.x,
                                                            mesh.bounds.center.y,
                                                            mesh.bounds.center.z);
                // The step is letters per use plus the offset. For example, 6 letters over 3 uses
                // with an offset of 0 give 2, and the next line starts the splash half a step (1
                // unit) to the left.
                _distForSplash = ((_lengWord * 1f) / (numberUse * 1f)) + offsetSplashPos;
                splashBlood.transform.localPosition += new Vector3(-(_distForSplash / 2), 0, 0);
            }

            if (splashBlood != null)
            {
                // Clears the sprite of the first SpriteRenderer under the splash, so no image from
                // an earlier word is left showing before the first hit.
                splashBlood.GetComponentInChildren<SpriteRenderer>().sprite = null;
            }


            _fuctionDelegate = fuctionToFinish;
        }

        /// <summary>
        /// para el mob, osea lost bichitos esos, la puerta tambien es mob
        /// </summary>
        /// <param name="entity">entity entra ya que es el mob, y asi los puede comparar y alli entonces que se activen</param>
        /// <param name="fuctionToFinish">si se termino, debe estar en el "Action<>"</param>
        public void initMob(WordEntity entity,System.Action fuctionToFinish)
        {
            Debug.Log("---initMob---");
            _textWord = this.GetComponent<TextMesh>();
            // Caches the text on the first call only; later calls reuse it because
            // updateDamageMobWord empties the text when health runs out.
            if (_initialNameMob == null)
            {
                _initialNameMob = _textWord.text;
            }
            _firstTimeUpdate = false;
            _canChange = true;
            _word = _initialNameMob;
            // Reactivates the object that updateDamageMobWord hides at zero.
            this.gameObject.SetActive(true);
            _distForSplash = 0;
            _tempNumberHigher = 0;
            _tempNumber = 0;
            _numberOfLoop = 0;
            _indexToChange = _word.Length;
            _entity = entity;
            // Both the total and the remaining health start at the entity's hit points, and
            // updateDamageMobWord scales its tint by their ratio.
            _healthMob = _entity.hitPoints;//cuanto daño le hara
            _actualHealth = _healthMob;//cuanto daño le hara
            // Same colour-to-hex build as in init.
            int R = Mathf.CeilToInt(_fontColor.r * 255.0f);
            int G = Mathf.CeilToInt(_fontColor.g * 255.0f);
            int B = Mathf.CeilToInt(_fontColor.b * 255.0f);

            if (R.ToString("X") == "0")
            {
                wordColor = "#00";
            }
            else
            {
                wordColor = "#" + R.ToString("X2");
            }

            if (G.ToString("X") == "0")
            {
                wordColor = wordColor + "00";
            }
            else
            {
                wordColor = wordColor + G.ToString("X2");
            }

            if (B.ToString("X") == "0")
            {
                wordColor = wordColor + "00";
            }
            else
            {
                wordColor = wordColor + B.ToString("X2");
            }
            _textWord.text = "<color=RGB(255,255,0)>" + "</color>" + _word;
            _lengWord = _word.Length;
            _spriteBG = this.transform.GetChild(0);
            if (_spriteBG != null && splashBlood != null)
            {
                // Records the splash start position only once, so each later initMob puts the
                // splash back where it stood before any hit moved it.
                if (_initialPosSplash == Vector3.zero)
                {
                    _initialPosSplash = splashBlood.transform.localPosition;
                }
                // The step per attack point is letters per hit point plus the offset; for example,
                // 5 letters and 100 hit points with an offset of 0 give 0.05.
                _distForSplash = ((_lengWord * 1f) / (_healthMob * 1f)) + offsetSplashPos;
                Debug.Log("_initialPosSplash: "+_initialPosSplash);
                splashBlood.transform.localPosition = _initialPosSplash;
            }


            _fuctionDelegate = fuctionToFinish;
        }

        /// <summary>
        /// Tints letters from the end of the word in a fixed colour, one call per use. When the
        /// word is longer than the number of uses, each call tints a block; otherwise single
        /// letters are spread over several calls. After the last use the callback runs, and later
        /// calls change nothing because neither condition can hold again.
        /// </summary>
        public void updateDamageWord()
        {

            if (_word.Length > _useWordNumber && _numberOfUse > 0)
            {
                // The block is the remaining letters divided by the remaining uses, plus one, in
                // integer division. For "DRAGONS" with 3 uses, 7/3+1 gives _tempNumber 3, then
                // 4/2+1 gives 6, then 1/1+1 gives 8, so the tinted tail grows from 2 to 5 to 7
                // letters.
                _tempNumber += (_lengWord / _numberOfUse) + 1;

                int indexToUse = _word.Length - _tempNumber;
                _numberOfUse--;
                _lengWord = _word.Length - _tempNumber;
                _textWord.text = string.Empty;
                // Builds the text from the last letter back, so the opening tag lands before index
                // indexToUse + 1 and every letter after it falls inside the span closed below.
                for (int i = _word.Length - 1; i >= 0; i--)
                {
                    if (indexToUse + 1 == i)
                    {
                        _textWord.text = "<color=#64403455>" + _word[i] + _textWord.text;
                    }
                    else {
                        _textWord.text = _word[i] + _textWord.text;

                    }
                }
                _textWord.text = _textWord.text + "</color>";

                // The first hit leaves the splash where init put it, and each later hit moves it
                // one step left.
                if (splashBlood != null && _firstTimeUpdate)
                {
                    splashBlood.transform.localPosition += new Vector3(-_distForSplash, 0, 0);
                }

                if (splashBlood != null)
                {
                    // Restarts the HealthBlood state from its start on layer 0, so quick hits
                    // replay it.
                    splashBlood.Play("HealthBlood", 0, 0.0f);
                }

                _firstTimeUpdate = true;

                if (_numberOfUse <= 0)
                {
                    if (_fuctionDelegate != null)
                    {
                        _fuctionDelegate();
                    }
                }
            }
            else if (_word.Length <= _useWordNumber && _numberOfLoop < _useWordNumber)
            {
                // Per-letter branch. For "CAT" with 5 uses the step is 1.667, so letters are
                // marked on calls 1, 3 and 4 (the ceilings of 1.667, 3.333 and 5.0, minus one),
                // counting from 0.
                if (_canChange)
                {
                    _tempNumberHigher += (_numberOfUseHigher / _word.Length);
                    _canChange = false;
                }
                if (_numberOfLoop == Mathf.CeilToInt(_tempNumberHigher) - 1)
                {
                    _textWord.text = string.Empty;
                    for (int i = _word.Length - 1; i >= 0; i--)
                    {
                        if (_indexToChange - 1 == i)
                        {
                            _textWord.text = "<color=#64403455>" + _word[i] + _textWord.text;
                        }
                        else {
                            _textWord.text = _word[i] + _textWord.text;
                        }
                        // Rearms the step so the next call adds the next threshold.
                        _canChange = true;

                    }
                    _textWord.text = _textWord.text + "</color>";


                    // Moves the marker one letter to the left for the next mark.
                    _indexToChange--;

                    if (splashBlood != null && _firstTimeUpdate)
                    {
                        splashBlood.transform.localPosition += new Vector3(-_distForSplash, 0, 0);
                    }

                    if (splashBlood != null)
                    {
                        splashBlood.Play("HealthBlood", 0, 0.0f);
                    }

                    _firstTimeUpdate = true;
                }

                _numberOfLoop++;
                // After the last use the whole word is tinted and the callback runs; the loop
                // counter then blocks any further calls.
                if (_numberOfLoop >= _useWordNumber)
                {
                    _textWord.text = "<color=#64403455>" + _word + "</color>";
                    Debug.Log("_useWordNumber: "+_useWordNumber);
                    if (_fuctionDelegate != null)
                    {
                        _fuctionDelegate();
                    }
                }
            }
        }

        public void updateDamageMobWord(float pointsAttack)//actualiza por letra repartiendo la vida, 100 que seria  lavida de alguna forma vaya sumando y cuando llegue al mob algo tope se termine la letra y siga con la otra
        {
            Debug.Log("---updateDamageMobWord---");
            Debug.Log("pointsAttack: "+pointsAttack);
            Debug.Log(" _word.Length: " + _word.Length);
            _actualHealth -= pointsAttack;
            // Remaining health as a percentage, divided by each letter's share, gives how many
            // letters stay untinted. For "GOBLIN" with 100 hit points and a 30-point hit, 70 /
            // 16.67 = 4.2 rounds to 4, so "IN" is tinted.
            float percentVida = _actualHealth / _healthMob * 100f;
            float percentOneLeter = (100f) /_word.Length;
            Debug.Log("percentVida: "+percentVida);
            Debug.Log(" percentOneLeter: "+percentOneLeter);
            int tempIndex = Mathf.RoundToInt(percentVida/percentOneLeter);
            Debug.Log("tempIndex: " + tempIndex);

            _textWord.text = string.Empty;
            for (int i = _word.Length - 1; i >= 0; i--)
            {
                // The span opens and closes at this one letter, wrapping it and every letter after
                // it. When tempIndex is at or past the word length, no letter is tinted.
                if (tempIndex == i)
                {
                    _textWord.text = "<color=#64403455>" + _word[i] + _textWord.text + "</color>";
                }
                else {
                    _textWord.text = _word[i] + _textWord.text;

                }
            }

            if (splashBlood != null)
            {
                Debug.Log("splashBlood.transform.localPosition1: "+splashBlood.transform.localPosition);
                // Moves the splash left by the step times the attack, plus a fixed 0.5, on every
                // hit including the first; a step of 0.05 with 30 points moves it 2 units.
                splashBlood.transform.localPosition += new Vector3(-(_distForSplash * pointsAttack)-0.5f, 0, 0);
                Debug.Log("splashBlood.transform.localPosition2: " + splashBlood.transform.localPosition);
            }

            if (splashBlood != null)
            {
                splashBlood.Play("HealthBlood", 0, 0.0f);
            }

            // The callback runs before the object is hidden and its text cleared, and initMob
            // restores both. Rounding can end a word early: 5% health on a 6-letter word gives
            // 0.3, which rounds to 0.
            if (tempIndex <= 0)
            {
                if (_fuctionDelegate != null)
                {
                    _fuctionDelegate();
                }
                this.gameObject.SetActive(false);
                _textWord.text = string.Empty;
            }
        }

        /// <summary>
        /// Counterpart of updateDamageWord that tints a growing prefix in wordColor: the span opens
        /// before the first letter and closes after the last coloured one. It shares
        /// updateDamageWord's counters and never runs the finish callback.
        /// </summary>
        public void updateUpWord()
        {

            // The block branch runs while at least two uses remain. For "DRAGONS" with 3 uses it
            // closes the span after index 2, then after index 5, and the next call falls into the
            // per-letter branch.
            if (_word.Length >= _numberOfUse && _numberOfUse > 1)
            {
                _tempNumber += (_lengWord / _numberOfUse) + 1;
                _numberOfUse--;
                _lengWord = _word.Length - _tempNumber;
                _textWord.text = "<color=" + wordColor + ">";
                for (int i = 0; i < _word.Length; i++)
                {
                    if (_tempNumber - 1 == i)
                    {
                        _textWord.text = _textWord.text + _word[i] + "</color>";

                    }
                    else {
                        _textWord.text = _textWord.text + _word[i];
                    }
                }
                _textWord.text = _textWord.text;
            }
            else {

                if (_canChange)
                {
                    _tempNumberHigher += (_numberOfUseHigher / _word.Length);
                    _canChange = false;
                }
                if (_numberOfLoop == Mathf.CeilToInt(_tempNumberHigher) - 1)
                {

                    _textWord.text = "<color=" + wordColor + ">";
                    for (int i = 0; i < _word.Length; i++)
                    {
                        // _indexToChange starts at the word length, so the first marked call
                        // closes the span after index 0, and each later mark extends it by one
                        // letter.
                        if (_indexToChange - _word.Length == i)
                        {
                            _textWord.text = _textWord.text + _word[i] + "</color>";
                        }
                        else {

                            _textWord.text = _textWord.text + _word[i];
                        }
                        _canChange = true;
                    }
                    _textWord.text = _textWord.text;
                    _indexToChange++;
                }
                _numberOfLoop++;
            }
        }
    }
}
